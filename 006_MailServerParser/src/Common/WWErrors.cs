using System;
using ARM;

namespace Common
{
    /// <summary>
    /// Messages of the mail server: to the console and, once the host has set one, to its log.
    /// Level 1 is an error, 2 a warning, 3 a message, 4 and 5 debugging; id is the transport or
    /// task the message is about.
    /// </summary>
    public static class WWErrors
    {
        public static ecLogger Logger;

        public static void ToConsole(int level, int id, string format, params object[] args)
        {
            string text = format ?? String.Empty;
            if (args != null && args.Length > 0)
            {
                try
                {
                    text = String.Format(text, args);
                }
                catch (FormatException)
                {
                }
            }
            text = "[" + id + "] " + text;
            Console.WriteLine(text);
            if (Logger != null)
                Logger.ToLog(text, (MsgType)Math.Max(1, Math.Min(5, level)));
        }
    }
}
