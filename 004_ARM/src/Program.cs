/*
 * Starts the desktop program: loads the configuration, creates a logger whose detail level depends
 * on the configuration, logs the product version, then runs the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace ARM {
    static class Program {
        public static MainW mainW;
        public static ecLogger Logger;

        private static void RealMain() {
            System.Windows.Forms.Application.EnableVisualStyles();
            // This must run before any window is created; WinForms throws otherwise.
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            MainVar.CurrentAppName = AppList.MANUAL;
            MainVar.cConfFileName = "\\ecManual.cfg";
            Config.Reload();
            MsgType MsgT = MsgType.MSG;
            // Either setting switches logging to trace detail; with both off only normal messages
            // are logged.
            if (Config.Instance.UseLogDetail || Config.Instance.UseDebug)
                MsgT = MsgType.TRACE;
            Logger = new ecLogger(Application.StartupPath + System.IO.Path.DirectorySeparatorChar + "log", "ecManual.log", MsgT);
            Logger.ToLog(Properties.CommonResource.logRunProgramVersion + " " + Application.ProductVersion, MsgType.MSG);
            mainW = new MainW();
            System.Windows.Forms.Application.Run(mainW);
        }
        /// <summary>
        /// WinForms and its COM-based dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main() {
            RealMain();
        }
    }
}
