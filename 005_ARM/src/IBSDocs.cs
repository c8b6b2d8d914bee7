/*
 * Holds fixed tables that map document keys to short display codes, grouped by document kind.
 * Helpers merge chosen tables and render their keys or values as a quoted, comma-separated string.
 * A second class maps a mail-state code to a highlight colour.
 */
using System.Collections.Generic;
using System.Linq;

namespace ARM
{
    public class IBSDocs
    {
        public static readonly Dictionary<string, string> Bills = new Dictionary<string, string>() { { "IBS_BA1", "1" }, { "IBS_BA2", "2" }, { "IBS_BA3", "3" }, { "IBS_BA4", "4" }, { "IBS_BA5", "5" } };
        public static readonly Dictionary<string, string> DistrBills = new Dictionary<string, string>() { { "IBS_BR", "1Р" }, { "IBS_BR2", "2Р" }, { "IBS_BR3", "3Р" }, { "IBS_BR4", "4Р" }, { "IBS_BR5", "5Р" }, { "IBS_BRI", "1РП" } };
        public static readonly Dictionary<string, string> FinalBills = new Dictionary<string, string>() { { "IBS_BI", "1П" } };
        public static readonly Dictionary<string, string> AdjBills = new Dictionary<string, string>() { { "IBS_BK", "1К" }, { "IBS_BK2", "2К" }, { "IBS_BK3", "3К" }, { "IBS_BK4", "4К" }, { "IBS_BK5", "5К" } };
        public static readonly Dictionary<string, string> Acts = new Dictionary<string, string>() { { "IBS_A1", "А1" }, { "IBS_A2", "А2" }, { "IBS_D", "Д" }, { "IBS_ACT", "АК" } };

        /// <summary>
        /// Merges the given tables into one new dictionary; with no arguments it merges all five
        /// static tables, 21 entries in all. Passing tables that share a key, or the same table
        /// twice, makes ToDictionary throw ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetBills(params Dictionary<string, string>[] bills)
        {
            return (bills.Length == 0 ? new Dictionary<string, string>[] { IBSDocs.Bills, IBSDocs.DistrBills, IBSDocs.FinalBills, IBSDocs.AdjBills, IBSDocs.Acts } : bills).SelectMany(d => d).ToDictionary(d => d.Key, d => d.Value);
        }
        /// <summary>
        /// Wraps each merged key in single quotes and joins them with ", "; for example
        /// GetBillKeysList(IBSDocs.FinalBills) returns 'IBS_BI'.
        /// </summary>
        public static string GetBillKeysList(params Dictionary<string, string>[] bills)
        {
            return string.Join(", ", GetBills(bills).Select(b => "'" + b.Key + "'").ToArray());
        }
        /// <summary>
        /// Same as the key list but over the values, so GetBillValuesList(IBSDocs.FinalBills)
        /// returns '1П'.
        /// </summary>
        public static string GetBillValuesList(params Dictionary<string, string>[] bills)
        {
            return string.Join(", ", GetBills(bills).Select(b => "'" + b.Value + "'").ToArray());
        }
    }
    public class IBSMaleSate
    {
        public enum MailStateCode { msNone, msCheckMail, msSendOk, msSendWrong }
        /// <summary>
        /// Values outside the four enum members fall through the switch and return Color.Empty, the
        /// same as msNone.
        /// </summary>
        public static System.Drawing.Color IBSMailStateColor(MailStateCode code)
        {
            System.Drawing.Color c = System.Drawing.Color.Empty;
            switch (code)
            {
                case MailStateCode.msNone:
                    c = System.Drawing.Color.Empty;
                    break;
                case MailStateCode.msCheckMail:
                    c = System.Drawing.Color.Yellow;
                    break;
                case MailStateCode.msSendOk:
                    c = System.Drawing.Color.LightGreen;
                    break;
                case MailStateCode.msSendWrong:
                    c = System.Drawing.Color.LightSalmon;
                    break;                
            }
            return c;
        }
    }
}
