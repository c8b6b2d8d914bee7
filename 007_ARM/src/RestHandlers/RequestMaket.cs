/*
 * Turns stored "maket" templates and raw SQL into report text. MaketGet loads a template by id,
 * parses it with TemplateParser and can wrap its body in a grouping part. It then fetches data for
 * the fiders and directions over a period moved by the template's day shift, filters that data and
 * renders the final text. MaketGetSAP resolves fiders from EIC codes and node or parameter
 * filters, then calls MaketGet with fixed defaults. SQL makets, from ms_template or from a file,
 * go through MaketGetSQLMaket, which fills four query arguments and serialises the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ARM.RestHandlers
{
    internal class RequestMaket
    {
        /// <summary>
        /// Shared DM instance used for every query; the constructor does not check it, so each
        /// method dereferences it as given.
        /// </summary>
        private DM _dm;

        public RequestMaket(DM dm)
        {
            _dm = dm;
        }

        /// <summary>
        /// Only the first matching row is used. A missing row or empty template throws, and so does
        /// a maket whose is_sql column equals 1. The method returns the rendered text, or the raw
        /// template when no parsed part has any argument.
        /// </summary>
        public string MaketGet(
            int maketId, List<int> fiders, List<int> drs, string objectId, bool hideH25,
            DateTime dtStart, DateTime dtEnd, bool useLoss, bool lossOnly, bool useKoef,
            Common.ERoundType roundType, int roundPlace, global::Common.EnergyUnits unit, bool crAfterData, bool lastDots,
            string zeroMask, string zeroMaskAutoread,
            string nullMask, string nullMaskAutoread,
            string numberMask, string numberMaskAutoread,
            char decSeparator, char decSeparatorAutoread,
            string strGroupBy)
        {
            var qry = $"SELECT t.templatemaket, m.* FROM ms_template t, ms_maket m WHERE m.idmaket = t.idmaket AND t.idmaket = {maketId}";
            // ExecQryNE may give null; the null-conditional chain then yields a null row and an
            // empty template, which throws below.
            var row = _dm.ExecQryNE(qry)?.Rows.Cast<DataRow>().FirstOrDefault();
            var sTemplate = row?["templatemaket"].ToString() ?? string.Empty;
            if (string.IsNullOrEmpty(sTemplate)) {
                throw new Exception($"Wrong maket id: {maketId}");
            }

            // The flag is read only when the result set has an is_sql column, so schemas without
            // it skip this check.
            if (row.Table.Columns.Contains("is_sql") && Convert.ToInt32(row["is_sql"]) == 1) {
                throw new Exception("Maket type is SQL");
            }

            // Besides the parts, the out values steer the rest: shiftDays moves the period,
            // dbProcessType chooses the autoread masks, and attribs enables the filtering below.
            var wp = Common.TemplateParser.ParseTemplate(
                sTemplate, hideH25, objectId, unit, false, 30, out var shiftDays, out var dbProcessType, 
                out var existsSubGroup, out var attribs, out var strResult);

            // Добавляем группировки при переданных параметрах
            if((!string.IsNullOrEmpty(strGroupBy)) && (!wp.Any(w => w.TemplateType == Common.WPTemplateType.C_Group && w.GroupingType == strGroupBy)))
            {
                // The wrap is skipped when a C_Group part with the same grouping type already
                // exists, so the body is never wrapped twice for one strGroupBy.
                Program.Logger.ToLogDebug("Grouping by '{0}' will be added.", strGroupBy);
                // оборачиваем в группировку
                var gr = new Common.TemplateWorkingPart(Common.WPTemplateType.C_Group, null, strGroupBy, wp.GetBody().Template);
                // The group takes over the body's template and arguments. For example, body "A {0}
                // B" with one tag becomes a group "A {0} B" holding that tag.
                gr.ArgList.AddRange(wp.GetBody().ArgList);

                wp.Add(gr);

                // The body is reduced to "{0}" with one tag that points at the group, so the body
                // now outputs exactly what the group renders.
                wp.GetBody().Template = "{0}";
                wp.GetBody().ArgList.Clear();
                wp.GetBody().ArgList.Add(new Common.TagInfo(gr));
            }

            Program.Logger.ToLogDebug("Template was parsed ({0})", wp?.Count ?? 0);

            // Both ends move by the same shiftDays; for example, -1 moves a one-day request back
            // by one day while keeping its length.
            var data = Common.TemplateParser.GetFullData(wp, fiders, drs, dtStart.AddDays(shiftDays), dtEnd.AddDays(shiftDays),
                                                        hideH25, useLoss, lossOnly, useKoef, roundType, roundPlace, unit);

            Program.Logger.ToLogDebug("Data elements count: {0}", data?.Count);

            // Because && binds tighter than ||, Gr30/Gr60 elements are dropped only when they have
            // no data, while autoread zone elements are dropped when they have no data or a
            // negative value.
            if (attribs)
            {
                // отбрасываем промежуточные значения всегда, т.к. Gr30 на каждый 30 мин - а в атрибутах 1 значение нужно на весь день
                data.RemoveAll(d => new[] { Common.ElemType.Gr30, Common.ElemType.Gr60 }.Contains(d.Type) && !d.Val.DataPresent ||
                                    new[] { Common.ElemType.AutoreadZn1, Common.ElemType.AutoreadZn2, Common.ElemType.AutoreadZn3, Common.ElemType.AutoreadZn4 }.Contains(d.Type) && (!d.Val.DataPresent || d.Val.Val < 0));
            }

            // Добавить в техрежиме возможность исключить пустые каналы по определенному параметру
            // suppressemptyrows="1". В тегах Node_Param, если для такой строки в d_calcvalues нет записи с значением, отличным от NULL для дат начала и дат конца, то эти теги удаляются из запроса
            wp.SelectMany(w => w.ArgList)
              .Where(t => t.Key == "Node_Param" && t.Options?.Get("suppressemptyrows", false) == true)
              .Select(t => new { ParamName = t.Options?.Get<string>("paramname"), NodeDenom = t.Options?.Get<string>("nodedenom") })
              .Where(p => !string.IsNullOrEmpty(p.ParamName))
              .ToList()
              .ForEach(p => { data.RemoveAll(d => string.IsNullOrEmpty(d.AddParams.Get<string>(p.NodeDenom, p.ParamName))); });

            // The autoread process type selects the four *Autoread mask and separator settings
            // from Config; otherwise the plain settings are used.
            var autoread = dbProcessType == global::Common.DBProcessTypeEnum.Autoread;
            // Counts tags across all parts; with none the template has no placeholders to fill.
            if (wp.SelectMany(w => w.ArgList).Count() > 0) {
                return Common.TemplateParser.GetFinalText(data, wp, crAfterData, lastDots, hideH25, useKoef,
                                                        autoread ? Config.Instance.ZeroMaskAutoread : Config.Instance.ZeroMask,
                                                        autoread ? Config.Instance.NullMaskAutoread : Config.Instance.NullMask,
                                                        autoread ? Config.Instance.NumberMaskAutoread : Config.Instance.NumberMask,
                                                        autoread ? Config.Instance.DecSeparatorAutoread : Config.Instance.DecSeparator);
            }

            // The template comes back verbatim, and the data fetched above is not used.
            return sTemplate;
        }

        /// <summary>
        /// The query is a format string passed to ExecQryCommon with four arguments in this order:
        /// fider id list, direction list, start and end in date-time format.
        /// </summary>
        public string MaketGetSQLMaket(string query, List<int> fiders, List<string> eicCodes, List<int> drs, DateTime dtStart, DateTime dtEnd, ResultType type)
        {
            var alias = "SQLMaket";
            var ds = new DataSet();

            try
            {
                // Ids found for the EIC codes are appended to the caller's fiders list in place.
                if (eicCodes?.Count > 0)
                {
                    fiders.AddRange(_dm.GetIdsByEICCodes(eicCodes) ?? new List<int>());
                }

                // An empty fider list is sent as "-1" so the list argument is never empty.
                // ThrowException makes database errors reach the catch below.
                _dm.ExecQryCommon(ds, alias, query, false, DM.ExceptionAction.ThrowException, 
                                  fiders.Count == 0 ? "-1" : string.Join(", ", fiders), 
                                  string.Join(", ", drs), 
                                  MainVar.DateToDateTimeFormat(dtStart), 
                                  MainVar.DateToDateTimeFormat(dtEnd));
            }
            catch (Exception e)
            {
                // Any failure, including a failed EIC lookup, is logged and reported as null
                // instead of being rethrown.
                Program.Logger.ToLogError("Error in SQL Maket : {0}", e);
                return null;
            }

            // Json serialises the whole DataSet with indentation inside a success reply. CSV
            // converts only the table stored under the alias. Xml and any other value return an
            // empty string.
            switch (type)
            {
                case ResultType.Json: return JsonReply.GetSuccessReply(Newtonsoft.Json.JsonConvert.SerializeObject(ds, Newtonsoft.Json.Formatting.Indented));
                case ResultType.CSV: return MainVar.DataTableToCSV(ds.Tables[alias]);

                case ResultType.Xml:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Fills defaults in the caller's lists: an empty drs becomes [1]. When paramDenom is given
        /// with no node denominators, nodeDenoms becomes ["FIDER"].
        /// </summary>
        public string MaketGetSAP(int maketId, List<string> eicCodes, List<int> drs, DateTime dt, int days, string strGroupBy,
                                  List<string> nodeDenoms, string paramDenom, List<string> paramValues)
        {
            if (drs.Count == 0)
            {
                drs.Add(1);
                Program.Logger.ToLogDebug("Drs is empty, '1' will be used.");
            }

            if (!string.IsNullOrEmpty(paramDenom) && nodeDenoms.Count == 0)
            {
                nodeDenoms.Add("FIDER");
                Program.Logger.ToLogDebug("NodeDenoms is empty, 'FIDER' will be used.");
            }

            // A null result is passed on unchanged. A non-empty result has its duplicates removed,
            // for example [3, 3, 5] becomes [3, 5].
            var fiders = _dm.FilterFiders(eicCodes, nodeDenoms, paramDenom, paramValues, dt);
            if (fiders != null && fiders.Count > 0)
            {
                fiders = fiders.Distinct().ToList();
            }

            // The period runs from dt to dt plus days, for example one day for days = 1. It uses
            // no losses, coefficients or rounding, the KWt unit, and hideH25 set to the inverse of
            // Show25h.
            return MaketGet(
                maketId, fiders, drs, string.Empty, !Config.Instance.Show25h, dt, dt.AddDays(days), false, false, false,
                Common.ERoundType.NOTHING, 0, global::Common.EnergyUnits.KWt, false, false,
                Config.Instance.ZeroMask, Config.Instance.ZeroMaskAutoread, 
                Config.Instance.NullMask, Config.Instance.NullMaskAutoread, 
                Config.Instance.NumberMask, Config.Instance.NumberMaskAutoread, 
                Config.Instance.DecSeparator, Config.Instance.DecSeparatorAutoread, strGroupBy
            );
        }

        /// <summary>
        /// Looks the maket up by name first, then by id, and accepts it only when is_sql is
        /// non-zero. Here any non-zero value counts as SQL, whereas MaketGet checks for exactly 1.
        /// </summary>
        public string MaketGetSQLFromTemplate(string maketIdOrName, List<int> fiders, List<string> eicCodes, 
                                     List<int> drs, DateTime dtStart, DateTime dtEnd, ResultType type)
        {
            // Single quotes in the name are doubled so the value stays inside the string literal.
            var qry = $"SELECT t.templatemaket, m.* FROM ms_template t, ms_maket m WHERE m.idmaket = t.idmaket AND m.maketname = '{maketIdOrName?.Replace("'", "''")}'";
            var templateInfo = _dm.ExecQryNE(qry)?.Rows.Cast<DataRow>()
                                  .Select(r => new { IsSql = r.Table.Columns.Contains("is_sql") && Convert.ToInt32(r["is_sql"]) != 0, Template = r["templatemaket"].ToString() })
                                  .FirstOrDefault();
            // The id lookup runs when the name gave no SQL maket and the text parses as an int.
            // For example, "42" with no SQL maket named "42" is retried as idmaket 42, and that
            // result replaces the first one.
            if (!(templateInfo?.IsSql == true) && int.TryParse(maketIdOrName, out var maketId))
            {
                qry = $"SELECT t.templatemaket, m.* FROM ms_template t, ms_maket m WHERE m.idmaket = t.idmaket AND t.idmaket = {maketId}";
                templateInfo = _dm.ExecQryNE(qry)?.Rows.Cast<DataRow>()
                                      .Select(r => new { IsSql = r.Table.Columns.Contains("is_sql") && Convert.ToInt32(r["is_sql"]) != 0, Template = r["templatemaket"].ToString() })
                                      .FirstOrDefault();
            }
            // Reached with null when neither lookup found a row, which also throws here.
            if (!(templateInfo?.IsSql == true))
            {
                throw new Exception("Maket type is not SQL");
            }

            return MaketGetSQLMaket(templateInfo.Template, fiders, eicCodes, drs, dtStart, dtEnd, type);
        }

        /// <summary>
        /// Reads the whole file as the query; a missing file or empty content throws before any
        /// database call.
        /// </summary>
        public string MaketGetSQLFromFile(string fileName, List<int> fiders, List<string> eicCodes,
                                     List<int> drs, DateTime dtStart, DateTime dtEnd, ResultType type)
        {
            if (!System.IO.File.Exists(fileName)) {
                throw new Exception($"File {fileName} is not found");
            }

            var sql = System.IO.File.ReadAllText(fileName);
            if (string.IsNullOrEmpty(sql))
            {
                throw new Exception($"Wrong maket content");
            }

            return MaketGetSQLMaket(sql, fiders, eicCodes, drs, dtStart, dtEnd, type);
        }
    }
}
