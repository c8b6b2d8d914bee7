/*
 * Shows a fixed-size about box with the title, the program and database versions, and the server,
 * database and user name from Config, closed by a single OK button.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// О программе: название (LangTitle), версия программы и БД, сервер и пользователь
    /// </summary>
    public class AboutW : Form
    {
        public static string LangTitle;

        public AboutW()
        {
            // When no LangTitle has been set, the app domain's friendly name is used.
            string title = string.IsNullOrEmpty(LangTitle) ? AppDomain.CurrentDomain.FriendlyName : LangTitle;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(380, 200);
            Label l = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = title + "\r\nver. " + Assembly.GetEntryAssembly()?.GetName().Version + "\r\nDB ver. " + MainVar.DB_VERS +
                    "\r\n" + Config.Instance.Server + " / " + Config.Instance.DataBase + "\r\n" + Config.Instance.UserName,
            };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // The Fill label is added before the Bottom button, so the button is docked first and
            // the label takes the rest.
            Controls.Add(l);
            Controls.Add(ok);
            // Enter and Esc both close the dialog with OK.
            AcceptButton = CancelButton = ok;
        }
    }
}
