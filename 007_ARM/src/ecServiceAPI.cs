/*
 * Hosts the application as a Windows service. OnStart spawns a background thread that calls
 * Program.Init, runs Program.BaseUpdate and then runs the Main form's message loop. If Init fails,
 * the thread ends without showing the form. OnStop clicks the form's stop button in code, waits
 * three seconds, closes and disposes the form, then aborts the thread.
 */
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
namespace ARM {
    internal class ecServiceAPI : ServiceBase {
        private Thread thread;
        private Main frm;
        private IContainer components = null;
        public ecServiceAPI() {
            this.InitializeComponent();
        }
        protected override void OnStart(string[] args) {
            // Set before the thread starts, so it is already true when Program.Init runs.
            MainVar.isService = true;
            this.thread = new Thread(ExecRequest);
            this.thread.IsBackground = true;
            this.thread.Start();
        }
        private void ExecRequest() {
            try {
                    if (!Program.Init()) return;
                    Program.BaseUpdate();
                    frm = new Main();
                    Application.Run(frm);
            }
            catch {
            }
        }

        protected override void OnStop() {
            try {
                if (frm != null) {
                    frm.btnStop.PerformClick();
                    // Gives the stop handler three seconds to finish before the form is closed.
                    Thread.Sleep(3000);
                    frm.Close();
                    frm.Dispose();
                    frm = null;
                }
                thread.Abort();
            }
            catch {
            }
        }
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "ecServiceInspector";
        }

        #endregion
    }
}
