/*
 * Interprets object scripts by recursive descent. ExecuteObjectScript splits the text into
 * statements and feeds them all to one Run, so a variable set by one statement is seen by the
 * later ones; Evaluate runs a single expression. Run reads each statement as an if, an assignment
 * or a bare expression. It parses expressions by precedence from or down to literals and names,
 * finds names among its variables and the captions of nearby elements, and calls Func functions by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace ARM
{
    /// <summary>
    /// Runs the scripts of scheme objects. A script is a list of statements separated by ';' or
    /// line breaks: "if (condition) statement", "name = expression" (a variable, or a property of
    /// this / of a primitive named by its caption: "Rect1.fillColor = Red"), or an expression such
    /// as a call of a Func function: "SetTI(this, GetVal('12') * 2)". Expressions have numbers,
    /// 'strings' or "strings", + - * / % comparisons, and or not (&& || !), and parentheses.
    /// </summary>
    public static class scCalc
    {
        /// <summary>
        /// Returns false with no error for an empty script, true once every statement has run, and
        /// false with the message of the first exception; statements before the failing one have
        /// already taken effect.
        /// </summary>
        public static bool ExecuteObjectScript(Ele obj, string script, object args, out string error)
        {
            error = null;
            if (string.IsNullOrEmpty(script)) return false;
            try
            {
                Run run = new Run(obj, args);
                foreach (string st in Split(script))
                    run.Statement(st);
                return true;
            }
            catch (Exception ex)
            {
                // An exception thrown inside a Func function reaches here wrapped by reflection,
                // so the message is the wrapper's, not the function's own.
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The value of an expression for obj (used for element conditions).
        /// </summary>
        public static object Evaluate(Ele obj, string expression)
        {
            // Unlike ExecuteObjectScript, nothing is caught here: parse errors and unknown names
            // reach the caller. args is null for a condition.
            return new Run(obj, null).Expr(expression);
        }

        /// <summary>
        /// Cuts at ';', CR or LF outside quotes and trims each piece, dropping empty ones. "a = 1;;
        /// b = 'x;y'" gives "a = 1" and "b = 'x;y'". After an unclosed quote, all the rest of the
        /// text is one statement.
        /// </summary>
        private static IEnumerable<string> Split(string script)
        {
            StringBuilder sb = new StringBuilder();
            char q = '\0';
            foreach (char c in script)
            {
                // Inside a quote, only the same quote character ends it, so "it's" may stand in
                // double quotes.
                if (q != '\0') { if (c == q) q = '\0'; sb.Append(c); continue; }
                if (c == '\'' || c == '"') { q = c; sb.Append(c); continue; }
                if (c == ';' || c == '\n' || c == '\r')
                {
                    if (sb.ToString().Trim().Length > 0) yield return sb.ToString().Trim();
                    sb.Length = 0;
                    continue;
                }
                sb.Append(c);
            }
            if (sb.ToString().Trim().Length > 0) yield return sb.ToString().Trim();
        }

        /// <summary>
        /// State of one script run. src and pos are the text being parsed and the read position;
        /// Expr and the if branch of Statement reset them for each new text.
        /// </summary>
        private class Run
        {
            private readonly Ele self;
            /// <summary>
            /// Names are case-insensitive, so "X" and "x" are one variable; this and args are
            /// preset but can be assigned over.
            /// </summary>
            private readonly Dictionary<string, object> vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            private string src;
            private int pos;

            public Run(Ele obj, object args)
            {
                self = obj;
                vars["this"] = obj;
                vars["args"] = args;
            }

            public void Statement(string st)
            {
                // Splitting happens first, so such a comment ends at the next ';' or line break,
                // and text after that runs.
                if (st.StartsWith("//")) return;
                // The third character must be '(' or a space, so a name such as "iffy = 1" is an
                // assignment, not an if. There is no else.
                if (st.StartsWith("if", StringComparison.OrdinalIgnoreCase) && st.Length > 2 && (st[2] == '(' || st[2] == ' '))
                {
                    src = st; pos = 2;
                    Skip(); Expect('(');
                    object c = Or();
                    Expect(')');
                    string rest = src.Substring(pos).Trim();
                    // The text after ')' is a whole statement run recursively, so "if (a > 1) if
                    // (b) c = 2" nests. The condition is always evaluated, with its function
                    // calls, even when the rest is empty.
                    if (Bool(c) && rest.Length > 0) Statement(rest);
                    return;
                }
                // The value is evaluated before the target is looked up, so "Rect1.x = Rect1.x +
                // 1" reads the old value first.
                int eq = AssignPos(st);
                if (eq > 0)
                {
                    string target = st.Substring(0, eq).Trim();
                    object v = Expr(st.Substring(eq + 1));
                    int dot = target.LastIndexOf('.');
                    // A target with no dot sets a variable; "Rect1.fillColor" resolves "Rect1" and
                    // sets fillColor on it.
                    if (dot < 0) vars[target] = v;
                    else SetProp(Resolve(target.Substring(0, dot)), target.Substring(dot + 1), v);
                    return;
                }
                Expr(st);
            }

            /// <summary>
            /// Finds the first '=' outside quotes that is not part of ==, !=, &lt;= or &gt;= and
            /// has text before it. It gives -1 once a '(' comes first, so "SetTI(this, a = 1)" is
            /// an expression, while "x = f(1)" is an assignment since its '=' comes first.
            /// </summary>
            private static int AssignPos(string st)
            {
                char q = '\0';
                for (int i = 0; i < st.Length; i++)
                {
                    char c = st[i];
                    if (q != '\0') { if (c == q) q = '\0'; continue; }
                    if (c == '\'' || c == '"') { q = c; continue; }
                    if (c == '(') return -1;
                    // In "a == b" the first '=' is followed by '=' and the second follows '=', so
                    // neither counts.
                    if (c == '=' && (i + 1 >= st.Length || st[i + 1] != '=') && i > 0 && "!<>=".IndexOf(st[i - 1]) < 0) return i;
                }
                return -1;
            }

            /// <summary>
            /// The whole text must be consumed: "1 2" parses 1, then throws on the leftover "2".
            /// </summary>
            public object Expr(string e)
            {
                src = e; pos = 0;
                object v = Or();
                Skip();
                if (pos < src.Length) throw new FormatException("Unexpected '" + src.Substring(pos) + "'");
                return v;
            }

            private void Skip() { while (pos < src.Length && char.IsWhiteSpace(src[pos])) pos++; }
            private bool Eat(string t)
            {
                Skip();
                // Matches ordinally at the current position after whitespace; it does not check
                // what follows, which is why callers try longer operators first.
                if (string.CompareOrdinal(src, pos, t, 0, t.Length) == 0) { pos += t.Length; return true; }
                return false;
            }
            private void Expect(char c) { if (!Eat(c.ToString())) throw new FormatException("'" + c + "' expected"); }

            /// <summary>
            /// Precedence from loosest to tightest: or, and, one comparison, + and -, * / %, unary,
            /// then primaries.
            /// </summary>
            private object Or()
            {
                object a = And();
                // The right operand is parsed and evaluated before the test, so there is no
                // short-circuit: in "a or SetTI(...)" the call runs even when a is true. And
                // behaves alike.
                while (Eat("||") || EatWord("or")) { object b = And(); a = Bool(a) || Bool(b); }
                return a;
            }
            private object And()
            {
                object a = Cmp();
                while (Eat("&&") || EatWord("and")) { object b = Cmp(); a = Bool(a) && Bool(b); }
                return a;
            }
            private bool EatWord(string w)
            {
                Skip();
                // The word must be followed by a character that is neither letter nor digit, so
                // "orange" is a name, not "or" plus "ange"; a word ending the text is never
                // matched.
                if (pos + w.Length < src.Length && string.Compare(src, pos, w, 0, w.Length, true) == 0 && !char.IsLetterOrDigit(src[pos + w.Length]))
                { pos += w.Length; return true; }
                return false;
            }
            private object Cmp()
            {
                object a = Add();
                // Two-character operators are tried first so "<=" is not read as "<". Only one
                // comparison is taken; in "a < b < c" the leftover "< c" makes Expr throw.
                foreach (string op in new[] { "==", "!=", "<>", ">=", "<=", ">", "<" })
                    if (Eat(op))
                    {
                        object b = Add();
                        if (a is string || b is string)
                        {
                            // If either side is text, both become invariant strings compared
                            // ordinally: 5 == '5' is true, and '10' < '9' is true.
                            int c = string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.Ordinal);
                            return Compare(op, c);
                        }
                        double x = Num(a), y = Num(b);
                        // Any NaN side makes every comparison false except != and <>, which are
                        // then true: x = NaN, y = 1 gives c = 1, the first term fails on NaN, and
                        // only != or <> passes.
                        return Compare(op, x == y ? 0 : x < y ? -1 : 1) && !(double.IsNaN(x) || double.IsNaN(y)) || (op == "!=" || op == "<>") && (double.IsNaN(x) || double.IsNaN(y));
                    }
                return a;
            }
            private static bool Compare(string op, int c)
            {
                switch (op)
                {
                    case "==": return c == 0;
                    case "!=": case "<>": return c != 0;
                    case ">=": return c >= 0;
                    case "<=": return c <= 0;
                    case ">": return c > 0;
                    default: return c < 0;
                }
            }
            private object Add()
            {
                object a = Mul();
                while (true)
                {
                    // + joins text when either side is a string ('T' + 1 gives "T1"); otherwise
                    // both become doubles, so 'a' - 1 is NaN.
                    if (Eat("+")) { object b = Mul(); a = a is string || b is string ? (object)(Str(a) + Str(b)) : Num(a) + Num(b); }
                    else if (Eat("-")) a = Num(a) - Num(Mul());
                    else return a;
                }
            }
            private object Mul()
            {
                object a = Unary();
                while (true)
                {
                    // All arithmetic is in doubles: 7 / 2 is 3.5, and dividing by zero gives
                    // infinity or NaN rather than an error.
                    if (Eat("*")) a = Num(a) * Num(Unary());
                    else if (Eat("/")) a = Num(a) / Num(Unary());
                    else if (Eat("%")) a = Num(a) % Num(Unary());
                    else return a;
                }
            }
            private object Unary()
            {
                // Unary operators nest by recursion, so "2 - -3" is 5 and "not not x" is Bool(x).
                if (Eat("-")) return -Num(Unary());
                if (Eat("!") || EatWord("not")) return !Bool(Unary());
                return Primary();
            }
            private object Primary()
            {
                Skip();
                if (pos >= src.Length) throw new FormatException("Expression expected");
                char c = src[pos];
                if (c == '(') { pos++; object v = Or(); Expect(')'); return v; }
                if (c == '\'' || c == '"')
                {
                    // The string runs to the next same quote and has no escapes, so a string
                    // cannot hold its own quote character.
                    int end = src.IndexOf(c, pos + 1);
                    if (end < 0) throw new FormatException("Unclosed string");
                    string s = src.Substring(pos + 1, end - pos - 1);
                    pos = end + 1;
                    return s;
                }
                if (char.IsDigit(c) || c == '.')
                {
                    int st = pos;
                    while (pos < src.Length && (char.IsDigit(src[pos]) || src[pos] == '.')) pos++;
                    // Only digits and dots are read, always with '.' as decimal point; "1.2.3"
                    // makes double.Parse throw, and there is no exponent or sign here.
                    return double.Parse(src.Substring(st, pos - st), CultureInfo.InvariantCulture);
                }
                if (char.IsLetter(c) || c == '_')
                {
                    int st = pos;
                    while (pos < src.Length && (char.IsLetterOrDigit(src[pos]) || src[pos] == '_' || src[pos] == '.')) pos++;
                    string name = src.Substring(st, pos - st);
                    // A name followed by '(' is a call of that whole name, dots included, with the
                    // arguments parsed as full expressions.
                    if (Eat("("))
                    {
                        List<object> a = new List<object>();
                        if (!Eat(")"))
                        {
                            do { a.Add(Or()); } while (Eat(","));
                            Expect(')');
                        }
                        return Call(name, a.ToArray());
                    }
                    return Resolve(name);
                }
                throw new FormatException("Unexpected '" + c + "'");
            }

            /// <summary>
            /// A variable, true/false, this, a primitive of this object by caption, or a property
            /// path on one of them.
            /// </summary>
            private object Resolve(string name)
            {
                string[] parts = name.Split('.');
                object o;
                // Order of lookup: variables first (a variable that holds null is returned as
                // null), then true and false, then an element by caption.
                if (vars.TryGetValue(parts[0], out o)) { }
                else if (string.Equals(parts[0], "true", StringComparison.OrdinalIgnoreCase)) o = true;
                else if (string.Equals(parts[0], "false", StringComparison.OrdinalIgnoreCase)) o = false;
                else if ((o = Child(parts[0])) == null) throw new MissingMemberException("Unknown name " + parts[0]);
                // Each later part is a public instance property, or if none a field, matched
                // without case. A null along the path ends with "Unknown member".
                for (int i = 1; i < parts.Length; i++)
                {
                    PropertyInfo pi = o == null ? null : o.GetType().GetProperty(parts[i], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (pi != null) { o = pi.GetValue(o, null); continue; }
                    FieldInfo fi = o == null ? null : o.GetType().GetField(parts[i], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (fi == null) throw new MissingMemberException("Unknown member " + parts[i]);
                    o = fi.GetValue(o);
                }
                return o;
            }

            /// <summary>
            /// Looks first among the members of this element when it is a Group, then among the
            /// elements of its owner; the first caption match, ignoring case, wins.
            /// </summary>
            private Ele Child(string caption)
            {
                Group g = self as Group;
                if (g != null)
                    foreach (Ele e in g.objs) if (string.Equals(e.Caption, caption, StringComparison.OrdinalIgnoreCase)) return e;
                if (self != null && self.owner != null)
                    foreach (Ele e in self.owner.List) if (string.Equals(e.Caption, caption, StringComparison.OrdinalIgnoreCase)) return e;
                return null;
            }

            private static void SetProp(object o, string name, object v)
            {
                if (o == null) throw new NullReferenceException(name);
                PropertyInfo pi = o.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // A read-only property falls through to the field lookup, so assigning one without
                // a same-named field throws "Unknown member".
                if (pi != null && pi.CanWrite) { pi.SetValue(o, To(v, pi.PropertyType), null); return; }
                FieldInfo fi = o.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (fi == null) throw new MissingMemberException("Unknown member " + name);
                fi.SetValue(o, To(v, fi.FieldType));
            }

            /// <summary>
            /// Converts a script value to the type of a property or parameter. A value already of
            /// that type, or null, passes unchanged.
            /// </summary>
            private static object To(object v, Type t)
            {
                if (v == null || t.IsInstanceOfType(v)) return v;
                // Text starting with '#' is an HTML color, other text a color name ("Red"), and a
                // number a packed ARGB value, truncated to int first.
                if (t == typeof(Color)) return v is string ? (((string)v).StartsWith("#") ? ColorTranslator.FromHtml((string)v) : Color.FromName((string)v)) : Color.FromArgb((int)Num(v));
                if (t.IsEnum) return v is string ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, (int)Num(v));
                if (t == typeof(bool)) return Bool(v);
                // true and false become 1 and 0 before Convert.ChangeType. ChangeType rounds
                // rather than truncates, so 2.7 set on an int member gives 3.
                return Convert.ChangeType(v is bool ? ((bool)v ? 1 : 0) : v, t, CultureInfo.InvariantCulture);
            }

            /// <summary>
            /// A public static function of Func, by name and number of arguments.
            /// </summary>
            private static object Call(string name, object[] a)
            {
                // Of overloads such as SetTS(id, val) and SetTS(id, denom), the one whose text parameters get the text arguments comes first.
                foreach (MethodInfo m in typeof(Func).GetMethods(BindingFlags.Public | BindingFlags.Static).OrderBy(x => x.GetParameters()
                    .Count(p => p.Position < a.Length && p.ParameterType != typeof(object) && (a[p.Position] is string) != (p.ParameterType == typeof(string)))))
                {
                    // Methods come sorted by how many non-object parameters disagree with their
                    // argument on being text; OrderBy keeps reflection order on ties. For a text
                    // id and a number, an overload with a string second parameter scores 1 and one
                    // with a numeric second parameter 0, so the latter is tried first. The first
                    // method with the same name, ignoring case, and the same parameter count is
                    // called.
                    if (!string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != a.Length) continue;
                    object[] conv = new object[a.Length];
                    for (int i = 0; i < a.Length; i++) conv[i] = ps[i].ParameterType == typeof(object) ? a[i] : To(a[i], ps[i].ParameterType);
                    return m.Invoke(null, conv);
                }
                throw new MissingMethodException("Unknown function " + name);
            }

            private static double Num(object o)
            {
                // null counts as NaN, so it fails every comparison but != and makes arithmetic
                // NaN.
                if (o == null) return double.NaN;
                if (o is bool) return (bool)o ? 1 : 0;
                if (o is string)
                {
                    double d;
                    // Text is parsed invariantly with no thousands separator: '2.5' gives 2.5, but
                    // '2,5' and 'abc' give NaN.
                    return double.TryParse((string)o, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : double.NaN;
                }
                return Convert.ToDouble(o, CultureInfo.InvariantCulture);
            }
            private static string Str(object o) { return Convert.ToString(o, CultureInfo.InvariantCulture); }
            private static bool Bool(object o)
            {
                if (o is bool) return (bool)o;
                // Any non-empty text except "false" (any case) is true, so '0' is true while the
                // number 0 is false.
                if (o is string) return ((string)o).Length > 0 && !string.Equals((string)o, "false", StringComparison.OrdinalIgnoreCase);
                double d = Num(o);
                // Numbers are true when non-zero and not NaN, so null is false.
                return !double.IsNaN(d) && d != 0;
            }
        }
    }
}
