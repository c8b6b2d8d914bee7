using System;
using System.Windows.Forms;

namespace ARM
{
    static class Program
    {
        public static ecLogger Logger;

        // Sends the text given on the command line to the configured chat and prints the outcome.
        [STAThread]
        static int Main(string[] args)
        {
            Config.Reload();
            Logger = new ecLogger(Application.StartupPath + System.IO.Path.DirectorySeparatorChar + "log", "TelegramTest.log", MsgType.MSG);
            string result = TelegramClass.SendMessagebyBot(Config.Instance.Last_User_ID, string.Join(" ", args), Logger).Result;
            Console.WriteLine(result);
            return result == "OK" ? 0 : 1;
        }
    }
}
