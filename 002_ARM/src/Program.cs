/*
 * Starts the database backup tool: it loads the configuration, opens a log at trace or message
 * level, records the program version, asks for the login, and only then builds the main window and
 * the data module and runs the window.
 */
using System;
using System.Windows.Forms;
using ARM;

namespace calriVex
{
    public static class Program
    {
        public static MainForm mainForm;
        public static ecLogger Logger;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainVar.CurrentAppName = AppList.BACKUP_DB;
            Config.Reload();
            MsgType MsgT = (Config.Instance.UseLogDetail || Config.Instance.UseDebug) ? MsgType.TRACE : MsgType.MSG;
            Logger = new ecLogger(Application.StartupPath + System.IO.Path.DirectorySeparatorChar + "log", "calriVex.log", MsgT, IntPtr.Zero, null);
            MainVar.Logger = Logger;
            Logger.ToLog(ARM.Properties.CommonResource.logRunProgramVersion + " " + Application.ProductVersion, MsgType.MSG);
            // Any non-zero login result ends the program with no window shown.
            if (Pwd.CheckPwd(ARM.Properties.CommonResource.cUserIdent, "", true, 5, true) != 0)
                return;
            // Built after the login: its title shows the database logged into.
            mainForm = new MainForm();
            MainVar.mainForm = mainForm;
            // The data module is made after the main window, and both are kept in MainVar for the
            // rest of the program.
            MainVar.localDM = new DM();
            Application.Run(mainForm);
        }
    }
}
