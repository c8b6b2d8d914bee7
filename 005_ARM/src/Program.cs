/*
 * Prepares Windows Forms, reloads Config, then applies the configured language and creates the
 * file logger from it. It then logs the version and runs MainF until that form closes.
 */
using System;
using System.Windows.Forms;

namespace ARM
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainVar.CurrentAppName = AppList.selteLix;
            Config.Reload();
            MainVar.SetLanguage(Config.Instance.activeLanguage);
            // The log goes to a log folder under the startup path, at TRACE level when detailed
            // logging or debug is on and at MSG otherwise.
            MainVar.Logger = new ecLogger(Application.StartupPath + System.IO.Path.DirectorySeparatorChar + "log", "ARM.log",
                Config.Instance.UseLogDetail || Config.Instance.UseDebug ? MsgType.TRACE : MsgType.MSG);
            MainVar.Logger.ToLog(Properties.CommonResource.logRunProgramVersion + " " + Application.ProductVersion, MsgType.MSG);
            Application.Run(new MainF());
        }
    }
}
