using System;
using System.Globalization;

namespace ARM
{
    /// <summary>
    /// Расширения строк
    /// </summary>
    public static class StringExt
    {
        public static string[] SplitRemoveEmpty(this string s, params string[] separators)
        {
            return s.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// В одинарных кавычках, кавычки внутри удвоены
        /// </summary>
        public static string Qt(this string s)
        {
            return "'" + (s ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Десятичный разделитель числа (sep; пусто - и точка, и запятая) заменяется на разделитель текущей культуры
        /// </summary>
        public static string ReplaceDecSeparator(this string s, string sep = "")
        {
            string cur = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (!string.IsNullOrEmpty(sep)) return s.Replace(sep, cur);
            return s.Replace(".", cur).Replace(",", cur);
        }

        public static string AddColon(this string s)
        {
            return s == null || s.EndsWith(":") ? s : s + ":";
        }
    }
}
