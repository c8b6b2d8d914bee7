/*
 * Starts the data view: it loads the configuration, opens a log at trace level when detail or
 * debug logging is set, asks for the login, and only then opens fViewGr with the first
 * command-line argument as its line list.
 */
using System;
using System.Windows.Forms;

namespace ARM
{
    static class Program
    {
        public static ecLogger Logger;

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainVar.CurrentAppName = AppList.ARM;
            Config.Reload();
            MsgType MsgT = (Config.Instance.UseLogDetail || Config.Instance.UseDebug) ? MsgType.TRACE : MsgType.MSG;
            Logger = new ecLogger(Application.StartupPath + System.IO.Path.DirectorySeparatorChar + "log", "fViewGr.log", MsgT, IntPtr.Zero, null);
            MainVar.Logger = Logger;
            // A non-zero login result ends the program before the data module or any window is
            // made.
            if (Pwd.CheckPwd(Properties.CommonResource.cUserIdent, "", true, 5, true) != 0)
                return;
            MainVar.localDM = new DM();
            Application.Run(new fViewGr(MainVar.localDM, args.Length > 0 ? args[0] : "", 1));
        }
    }
}
