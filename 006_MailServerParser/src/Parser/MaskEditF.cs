using System;
using System.Text.RegularExpressions;

namespace MailServer.Parser
{
    /// <summary>
    /// File names of outgoing makets.
    /// </summary>
    static class MaskEditF
    {
        /// <summary>
        /// The file name a mask gives for a day: each &lt;...&gt; holds a date format of the day
        /// ("&lt;yyMMdd&gt;") or OBJ for the object code; the rest stays as written.
        /// </summary>
        public static string GetFileNameByMask(string mask, DateTime date, string objectId, bool fiderListFromReport)
        {
            return Regex.Replace(mask ?? "", "<([^<>]*)>", m => m.Groups[1].Value == "OBJ" ? objectId : date.ToString(m.Groups[1].Value));
        }
    }
}
