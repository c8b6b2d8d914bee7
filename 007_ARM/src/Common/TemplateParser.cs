/*
 * Turns a maket template into filled text in three steps that must run in order. ParseTemplate
 * splits the tag text into a body part and nested group parts, each holding format text with {n}
 * placeholders bound to its tag list. GetFullData reads from the shared database connection only
 * the value kinds those tags use. GetFinalText then fills the body placeholders from that data,
 * narrowing the data to each group value as it goes down. Queries lock the shared connection
 * object, so calls from several threads run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DBProcessTypeEnum = global::Common.DBProcessTypeEnum;
using EnergyUnits = global::Common.EnergyUnits;

namespace ARM.Common
{
    /// <summary>
    /// ParseTemplate creates exactly one C_Body part, first in the list, and one C_Group part for
    /// each Group tag.
    /// </summary>
    public enum WPTemplateType { C_Body, C_Group }

    public enum ERoundType { NOTHING }

    /// <summary>Kinds of data a maket template asks for.</summary>
    public enum ElemType { Gr30, Gr60, AutoreadZn1, AutoreadZn2, AutoreadZn3, AutoreadZn4 }

    /// <summary>Options of a template tag (name=value, names in lower case).</summary>
    public class TagOptions : Dictionary<string, string>
    {
        /// <summary>
        /// A missing or null option gives defaultVal. A flag written without a value is stored as
        /// "1", so it reads as true. A value that cannot convert also gives the default, so
        /// "days=abc" read with Get("days", 0) gives 0.
        /// </summary>
        public T Get<T>(string name, T defaultVal = default(T))
        {
            if (!TryGetValue(name, out var s) || s == null) return defaultVal;
            if (typeof(T) == typeof(bool)) return (T)(object)(s == "1" || s.ToLower() == "true");
            try { return (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture); }
            catch { return defaultVal; }
        }
    }

    /// <summary>One placeholder of a template part: a tag (Key, Options) or a nested part.</summary>
    public class TagInfo
    {
        /// <summary>
        /// "Group" for a nested part; otherwise the tag name in the spelling Render compares
        /// against.
        /// </summary>
        public string Key;
        /// <summary>
        /// Null for a group tag; Render checks Part, not Options, to tell the two kinds apart.
        /// </summary>
        public TagOptions Options;
        public TemplateWorkingPart Part;

        /// <summary>
        /// Used for a nested group: Options stays null and Part carries the group's own text and
        /// tags.
        /// </summary>
        public TagInfo(TemplateWorkingPart part)
        {
            Key = "Group";
            Part = part;
        }

        public TagInfo(string key, TagOptions options)
        {
            Key = key;
            Options = options;
        }
    }

    /// <summary>A piece of template text with {n} placeholders filled from ArgList.</summary>
    public class TemplateWorkingPart
    {
        public WPTemplateType TemplateType;
        public TemplateWorkingPart Parent;
        public string GroupingType;
        /// <summary>
        /// Holds escaped literal text plus {n} placeholders indexing ArgList. It stays null until
        /// its EndGroup, or for the body until parsing ends.
        /// </summary>
        public string Template;
        public List<TagInfo> ArgList = new List<TagInfo>();

        public TemplateWorkingPart(WPTemplateType type, TemplateWorkingPart parent, string groupingType, string template)
        {
            TemplateType = type;
            Parent = parent;
            GroupingType = groupingType;
            Template = template;
        }
    }

    /// <summary>The parts of a parsed template; the first is the body.</summary>
    public class TemplateWorkingParts : List<TemplateWorkingPart>
    {
        public TemplateWorkingPart GetBody()
        {
            // First throws when no body exists, which a list from ParseTemplate cannot be.
            return this.First(p => p.TemplateType == WPTemplateType.C_Body);
        }
    }

    public class ElemValue
    {
        public bool DataPresent;
        public double Val;
    }

    /// <summary>Node parameters of a point and of the nodes above it, by node type and name.</summary>
    public class NodeParams : Dictionary<string, string>
    {
        public T Get<T>(string nodeDenom, string paramName)
        {
            // Keys look like "FIDER|PARAMNAME" in upper case, and a null node type means FIDER. A
            // missing value gives default(T), but a value that does not convert throws.
            if (!TryGetValue((nodeDenom ?? "FIDER").ToUpper() + "|" + paramName.ToUpper(), out var s) || s == null) return default(T);
            return (T)Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>One value of one point, channel and moment.</summary>
    public class DataElem
    {
        public ElemType Type;
        public int Fider;
        public int Dr;
        public DateTime Dt;
        public string Eic;
        public ElemValue Val = new ElemValue();
        public NodeParams AddParams = new NodeParams();
    }

    /// <summary>
    /// The maket text engine. A template is text with tags <c>&lt;%Name;option=value;...%&gt;</c>:
    /// value tags Gr30, Gr60, Gr (the profile at the interval given to ParseTemplate) and
    /// AutoreadZn1..AutoreadZn4 print the sum of the values in scope; Dt (option format), Fider, Dr, EIC
    /// print the moment or point in scope; Unit prints kWh/MWh; ObjectId the object id given;
    /// Node_Param (options paramname, nodedenom, suppressemptyrows) a node parameter of the point.
    /// <c>&lt;%Group;by=fider|dr|eic|day|dt%&gt; ... &lt;%EndGroup%&gt;</c> repeats its text for each
    /// value of the grouping. Directives: <c>&lt;%ShiftDays;days=N%&gt;</c> moves the data period,
    /// <c>&lt;%Attribs%&gt;</c> keeps only present values.
    /// </summary>
    public static class TemplateParser
    {
        /// <summary>
        /// Matches "&lt;%" and a word name, then an optional ";..." option list that cannot contain
        /// '%', then "%&gt;". For example, "&lt;%Dt;format=HH:mm%&gt;" gives name "Dt" and options
        /// ";format=HH:mm".
        /// </summary>
        private static readonly Regex TagRx = new Regex(@"<%\s*(\w+)\s*((?:;[^%]*)?)%>", RegexOptions.Compiled);

        public static TemplateWorkingParts ParseTemplate(string template, bool hideH25, string objectId, EnergyUnits unit,
            bool strict, int interval, out int shiftDays, out DBProcessTypeEnum dbProcessType, out bool existsSubGroup,
            out bool attribs, out string strResult)
        {
            // A part and its text builder are pushed and popped together, so the top of each stack
            // always belongs to the innermost open group.
            var parts = new TemplateWorkingParts();
            var stack = new Stack<TemplateWorkingPart>();
            var text = new Stack<StringBuilder>();
            var unknown = new List<string>();
            shiftDays = 0;
            attribs = false;
            existsSubGroup = false;

            var body = new TemplateWorkingPart(WPTemplateType.C_Body, null, null, null);
            parts.Add(body);
            stack.Push(body);
            text.Push(new StringBuilder());
            int pos = 0;
            foreach (Match m in TagRx.Matches(template))
            {
                // Escapes the literal text since the previous tag so that string.Format later sees
                // only the placeholders.
                text.Peek().Append(Escape(template.Substring(pos, m.Index - pos)));
                pos = m.Index + m.Length;
                string key = m.Groups[1].Value;
                var options = new TagOptions();
                foreach (var o in m.Groups[2].Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Names are trimmed and lower-cased and values trimmed. A later option with
                    // the same name replaces an earlier one.
                    int eq = o.IndexOf('=');
                    if (eq > 0) options[o.Substring(0, eq).Trim().ToLower()] = o.Substring(eq + 1).Trim();
                    else if (o.Trim().Length > 0) options[o.Trim().ToLower()] = "1";
                }
                switch (key.ToLower())
                {
                    case "shiftdays":
                        // Directives add no placeholder; if ShiftDays appears more than once, the
                        // last one wins.
                        shiftDays = options.Get("days", 0);
                        continue;
                    case "attribs":
                        attribs = true;
                        continue;
                    case "objectid":
                        // ObjectId and Unit become literal text at parse time, not placeholders.
                        text.Peek().Append(Escape(objectId ?? string.Empty));
                        continue;
                    case "unit":
                        text.Peek().Append(unit == EnergyUnits.MWt ? "MWh" : "kWh");
                        continue;
                    case "group":
                        // The group's placeholder goes into the enclosing part before the push, so
                        // its rendered text lands where the Group tag stood. Grouping defaults to
                        // "fider".
                        var gr = new TemplateWorkingPart(WPTemplateType.C_Group, stack.Peek(), options.Get("by", "fider").ToLower(), null);
                        AddArg(stack.Peek(), text.Peek(), new TagInfo(gr));
                        parts.Add(gr);
                        stack.Push(gr);
                        text.Push(new StringBuilder());
                        existsSubGroup = true;
                        continue;
                    case "endgroup":
                        // A count of 1 means only the body is open.
                        if (stack.Count == 1) throw new Exception("EndGroup without Group");
                        stack.Pop().Template = text.Pop().ToString();
                        continue;
                }
                // Interval 60 maps Gr to Gr60; any other interval maps it to Gr30.
                if (key.ToLower() == "gr") key = interval == 60 ? "Gr60" : "Gr30";
                // Value tags take the enum's own spelling, so "gr30" becomes "Gr30" and matches
                // e.Type.ToString() in Render.
                if (Enum.TryParse(key, true, out ElemType et)) key = et.ToString();
                else if (!new[] { "Dt", "Fider", "Dr", "EIC", "Node_Param" }.Any(k => k.Equals(key, StringComparison.OrdinalIgnoreCase)))
                {
                    // In non-strict mode an unknown tag stays in the output as literal text and is
                    // listed in strResult.
                    if (strict) throw new Exception("Unknown tag " + m.Value);
                    unknown.Add(m.Value);
                    text.Peek().Append(Escape(m.Value));
                    continue;
                }
                AddArg(stack.Peek(), text.Peek(), new TagInfo(key, options));
            }
            if (stack.Count > 1) throw new Exception("Group without EndGroup");
            // The text after the last tag belongs to the body, which is the only part still open
            // here.
            text.Peek().Append(Escape(template.Substring(pos)));
            body.Template = text.Pop().ToString();

            var types = parts.SelectMany(p => p.ArgList).Select(t => t.Key).ToList();
            // Autoread only when AutoreadZn tags appear without Gr30 or Gr60. Any other mix,
            // including no value tags at all, gives Graph.
            dbProcessType = types.Any(k => k.StartsWith("AutoreadZn")) && !types.Any(k => k == "Gr30" || k == "Gr60")
                ? DBProcessTypeEnum.Autoread : DBProcessTypeEnum.Graph;
            strResult = unknown.Count == 0 ? string.Empty : "Unknown tags: " + string.Join(", ", unknown);
            return parts;
        }

        private static string Escape(string s)
        {
            // Doubled braces print as single braces through string.Format, so "{x}" becomes
            // "{{x}}".
            return s.Replace("{", "{{").Replace("}", "}}");
        }

        private static void AddArg(TemplateWorkingPart part, StringBuilder text, TagInfo tag)
        {
            // The index is the count before adding, so the first tag of a part becomes {0} and the
            // next {1}.
            text.Append("{" + part.ArgList.Count + "}");
            part.ArgList.Add(tag);
        }

        /// <summary>
        /// Reads the values the tags of the template need for the points and channels in the period
        /// (profile values are stamped at the start of their interval: dtStart &lt;= dt &lt; dtEnd;
        /// readings: dtStart &lt;= dt &lt;= dtEnd).
        /// </summary>
        public static List<DataElem> GetFullData(TemplateWorkingParts wp, List<int> fiders, List<int> drs, DateTime dtStart, DateTime dtEnd,
            bool hideH25, bool useLoss, bool lossOnly, bool useKoef, ERoundType roundType, int roundPlace, EnergyUnits unit)
        {
            var result = new List<DataElem>();
            // Without points there is nothing to query, and the result is empty.
            if (fiders == null || fiders.Count == 0) return result;
            var dm = MainVar.localDM;
            var tags = wp.SelectMany(p => p.ArgList).ToList();
            var keys = new HashSet<string>(tags.Select(t => t.Key));
            // Stored values are divided by k, so 2500 becomes 2.5 in MWh.
            double k = unit == EnergyUnits.MWt ? 1000.0 : 1.0;

            var pars = new List<KeyValuePair<string, object>>();
            // Builds names like "@f0, @f1" and adds their values to pars, which every later query
            // shares.
            string fIn = InList("f", fiders.Cast<object>(), pars);
            // Without channels the condition "1 = 1" keeps every channel.
            string dIn = drs == null || drs.Count == 0 ? "1 = 1" : "dr IN (" + InList("d", drs.Cast<object>(), pars) + ")";
            pars.Add(new KeyValuePair<string, object>("@b", dtStart));
            pars.Add(new KeyValuePair<string, object>("@e", dtEnd));
            // A null eiccode turns into an empty string through DBNull.ToString, not into null.
            var eic = Query(dm, "SELECT idfiders, eiccode FROM t_fiders WHERE idfiders IN (" + fIn + ")", pars).Rows.Cast<DataRow>()
                .ToDictionary(r => Convert.ToInt32(r["idfiders"]), r => r["eiccode"]?.ToString());

            if (keys.Contains("Gr30") || keys.Contains("Gr60"))
            {
                // Half-hour values fall in [dtStart, dtEnd). With hideH25, rows whose h25 is
                // nonzero are dropped.
                var rows = Query(dm, "SELECT idfiders, dt, dr, val, h25 FROM d_gr30 WHERE idfiders IN (" + fIn + ") AND " + dIn +
                                     " AND dt >= @b AND dt < @e ORDER BY idfiders, dr, dt, h25", pars).Rows.Cast<DataRow>()
                    .Where(r => !hideH25 || Convert.ToInt32(r["h25"]) == 0)
                    .Select(r => Elem(ElemType.Gr30, r, r["val"], k, eic)).ToList();
                if (keys.Contains("Gr30")) result.AddRange(rows);
                // Hourly values sum the half-hours of each hour: 10:00 and 10:30 give one value at
                // 10:00. The hour is present if any half is present, and a missing half adds 0.
                if (keys.Contains("Gr60"))
                    result.AddRange(rows.GroupBy(e => new { e.Fider, e.Dr, Dt = e.Dt.Date.AddHours(e.Dt.Hour) })
                        .Select(g => new DataElem
                        {
                            Type = ElemType.Gr60, Fider = g.Key.Fider, Dr = g.Key.Dr, Dt = g.Key.Dt, Eic = g.First().Eic,
                            Val = new ElemValue { DataPresent = g.Any(e => e.Val.DataPresent), Val = g.Sum(e => e.Val.Val) }
                        }));
            }
            // Each autoread row yields one element per requested zone, read over [dtStart, dtEnd]
            // with both ends included.
            var zones = Enumerable.Range(1, 4).Where(z => keys.Contains("AutoreadZn" + z)).ToList();
            if (zones.Count > 0)
            {
                foreach (DataRow r in Query(dm, "SELECT idfiders, dt, dr, zn1, zn2, zn3, zn4 FROM d_autoread WHERE idfiders IN (" + fIn + ") AND " + dIn +
                                               " AND dt >= @b AND dt <= @e ORDER BY idfiders, dr, dt", pars).Rows)
                    foreach (int z in zones)
                        result.Add(Elem((ElemType)Enum.Parse(typeof(ElemType), "AutoreadZn" + z), r, r["zn" + z], k, eic));
            }

            if (keys.Contains("Node_Param"))
            {
                // Every element of a point shares one NodeParams object, taken at dtEnd.
                var prm = NodeParamsOf(dm, fiders, dtEnd);
                foreach (var e in result)
                    if (prm.TryGetValue(e.Fider, out var np)) e.AddParams = np;
            }
            return result;
        }

        private static DataElem Elem(ElemType type, DataRow r, object val, double k, Dictionary<int, string> eic)
        {
            int fid = Convert.ToInt32(r["idfiders"]);
            return new DataElem
            {
                Type = type, Fider = fid, Dr = Convert.ToInt32(r["dr"]), Dt = Convert.ToDateTime(r["dt"]),
                Eic = eic.TryGetValue(fid, out var code) ? code : null,
                Val = new ElemValue { DataPresent = val != DBNull.Value, Val = val == DBNull.Value ? 0 : Convert.ToDouble(val) / k }
            };
        }

        /// <summary>Parameters of each point's node and of the nodes above it (latest value not after dt).</summary>
        private static Dictionary<int, NodeParams> NodeParamsOf(DM dm, List<int> fiders, DateTime dt)
        {
            var pars = new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("@e", dt) };
            var nodes = Query(dm, "SELECT idnode, parentref, typedenom, objref FROM t_conftree", pars).Rows.Cast<DataRow>()
                .ToDictionary(r => Convert.ToInt32(r["idnode"]));
            // Rows are ordered by dateval, so for a given key later dated rows overwrite earlier
            // ones.
            var values = Query(dm, "SELECT idnode, paramdenom, paramval, dateval FROM t_nodeparam WHERE dateval IS NULL OR dateval <= @e ORDER BY dateval", pars)
                .Rows.Cast<DataRow>().GroupBy(r => Convert.ToInt32(r["idnode"])).ToDictionary(g => g.Key, g => g.ToList());
            var result = new Dictionary<int, NodeParams>();
            // Only tree nodes of type FIDER whose objref is one of the requested points are used.
            foreach (var n in nodes.Values.Where(n => n["typedenom"].ToString() == "FIDER" && n["objref"] != DBNull.Value && fiders.Contains(Convert.ToInt32(n["objref"]))))
            {
                var np = new NodeParams();
                // Walks from the point's node up through parentref. It stops at a missing parent,
                // a null parentref or a node that names itself as its parent.
                for (DataRow cur = n; cur != null; cur = cur["parentref"] != DBNull.Value && nodes.TryGetValue(Convert.ToInt32(cur["parentref"]), out var p) && p != cur ? p : null)
                    if (values.TryGetValue(Convert.ToInt32(cur["idnode"]), out var list))
                        foreach (var v in list)
                        {
                            var key = cur["typedenom"].ToString().ToUpper() + "|" + v["paramdenom"].ToString().ToUpper();
                            // A dated value always overwrites, while an undated one only fills a
                            // key that is still empty.
                            if (!np.ContainsKey(key) || v["dateval"] != DBNull.Value) np[key] = v["paramval"]?.ToString();
                        }
                // Keyed by the point id in objref, so two FIDER nodes for one point leave the last
                // one found.
                result[Convert.ToInt32(n["objref"])] = np;
            }
            return result;
        }

        private static string InList(string prefix, IEnumerable<object> values, List<KeyValuePair<string, object>> pars)
        {
            // Select is lazy, so ToList runs it once. Each parameter is then added to pars exactly
            // once.
            var names = values.Select((v, i) => { var n = "@" + prefix + i; pars.Add(new KeyValuePair<string, object>(n, v)); return n; });
            return string.Join(", ", names.ToList());
        }

        private static DataTable Query(DM dm, string sql, List<KeyValuePair<string, object>> pars)
        {
            var table = new DataTable();
            // Locking the shared DM object serializes use of its connection across threads.
            lock (dm)
            {
                using (var cmd = DM.getNewDbCommand(sql, dm.DBCon))
                {
                    // Only parameters whose name occurs in the SQL text are bound, so one shared
                    // list serves several queries.
                    foreach (var p in pars.Where(p => sql.Contains(p.Key)))
                        MainVar.AddParameter(cmd, p.Key, p.Value);
                    using (var rdr = cmd.ExecuteReader())
                        table.Load(rdr);
                }
            }
            return table;
        }

        /// <summary>
        /// Fills the template with the data: each group repeats its text per value of its grouping
        /// (followed by a line break when crAfterData; the last one too only when lastDots).
        /// </summary>
        public static string GetFinalText(List<DataElem> data, TemplateWorkingParts wp, bool crAfterData, bool lastDots, bool hideH25,
            bool useKoef, string zeroMask, string nullMask, string numberMask, char decSeparator)
        {
            return Render(wp.GetBody(), data, crAfterData, lastDots, zeroMask, nullMask, numberMask, decSeparator);
        }

        private static string Render(TemplateWorkingPart part, List<DataElem> scope, bool cr, bool lastDots,
            string zeroMask, string nullMask, string numberMask, char decSeparator)
        {
            // Each placeholder is evaluated against the current scope: the whole data set for the
            // body, or one group's elements inside a group.
            var args = part.ArgList.Select(t =>
            {
                if (t.Part != null)
                {
                    // Zero-padded keys make string order follow numeric order: point 9 gives
                    // "0000000009" and sorts before 10.
                    var items = scope.GroupBy(e => GroupKey(e, t.Part.GroupingType)).OrderBy(g => g.Key)
                        .Select(g => Render(t.Part, g.ToList(), cr, lastDots, zeroMask, nullMask, numberMask, decSeparator)).ToList();
                    string sep = cr ? Environment.NewLine : string.Empty;
                    // With cr and lastDots set, three groups give "a", newline, "b", newline, "c",
                    // newline. Without lastDots the final newline is left off.
                    return string.Join(sep, items) + (items.Count > 0 && lastDots ? sep : string.Empty);
                }
                // Point, channel, moment and EIC come from the first element of the scope, so
                // inside a group by day, Dt shows the first moment of that day.
                var first = scope.FirstOrDefault();
                switch (t.Key)
                {
                    case "Dt":
                        return first == null ? string.Empty : first.Dt.ToString(t.Options.Get("format", "dd.MM.yyyy HH:mm"));
                    case "Fider":
                        return first?.Fider.ToString() ?? string.Empty;
                    case "Dr":
                        return first?.Dr.ToString() ?? string.Empty;
                    case "EIC":
                        return first?.Eic ?? string.Empty;
                    case "Node_Param":
                        return first?.AddParams.Get<string>(t.Options.Get<string>("nodedenom"), t.Options.Get<string>("paramname")) ?? string.Empty;
                    default:
                        var vals = scope.Where(e => e.Type.ToString() == t.Key && e.Val.DataPresent).ToList();
                        // When no present values of this kind are in scope, nullMask is printed; a
                        // sum of exactly 0 prints zeroMask.
                        if (vals.Count == 0) return nullMask;
                        double sum = vals.Sum(e => e.Val.Val);
                        // With a sum of 12.5, numberMask "0.000" and separator ',', the output is
                        // "12,500".
                        return sum == 0 ? zeroMask : sum.ToString(numberMask, CultureInfo.InvariantCulture).Replace('.', decSeparator);
                }
            }).Cast<object>().ToArray();
            // The arguments line up with ArgList, so {n} receives the rendering of the n-th tag.
            return string.Format(part.Template, args);
        }

        private static string GroupKey(DataElem e, string grouping)
        {
            switch (grouping)
            {
                case "fider": return e.Fider.ToString("D10");
                case "dr": return e.Dr.ToString("D6");
                case "eic": return e.Eic ?? string.Empty;
                case "day": return e.Dt.ToString("yyyyMMdd");
                case "dt": return e.Dt.ToString("yyyyMMddHHmm");
                // An unknown grouping puts the whole scope into one group with key "".
                default: return string.Empty;
            }
        }
    }
}
