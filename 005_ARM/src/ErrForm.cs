/*
 * Shows an error dialog with a short message, a title prefixed by the application name, and a
 * collapsible detail box. The parameterised constructors build the controls, then Init fills the
 * texts and shrinks the form so the details start hidden. The details button toggles the box and
 * grows or shrinks the form by the box height. The Resize handler then fits the message panel
 * above the buttons and centres the OK button.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    public partial class ErrForm : KryptonForm 
    {
        public ErrForm()
        {
            this.InitializeComponent();
            this.SetLang();
        }

        public ErrForm(string title, string errmsg, string detailmsg, bool showFullStack, string btOkText = "")
        {
            Init(title, errmsg, detailmsg, showFullStack, btOkText);
        }

        public ErrForm(string title, string errmsg, string detailmsg)
        {
            Init(title, errmsg, detailmsg, true);
        }

        private void Init(string title, string errmsg, string detailmsg, bool showFullStack, string btOkText = "")
        {
            this.InitializeComponent();
            this.SetLang();
            if (!string.IsNullOrEmpty(btOkText))
                this.btOk.Text = btOkText;
            // Uses AboutW.LangTitle when it is set, otherwise the process's friendly name.
            this.Text = (string.IsNullOrEmpty(AboutW.LangTitle) ? AppDomain.CurrentDomain.FriendlyName : AboutW.LangTitle) + " : " + title;
            this.errMsg.Text = errmsg;
            if (detailmsg != null)
            {
                // The check ignores case, so "Permission Denied" also adds the not-enough-rights
                // note.
                if (detailmsg.ToLower().Contains("permission denied"))
                {
                    errMsg.Text = errMsg.Text + " " + Properties.CommonResource.mNotEnoughRight;
                }
            }
            // The details gain a header with the application name, product version and DB version.
            // When showFullStack is true, the current call stack is appended.
            detailmsg = string.Format("{0} v.{1} (DB v.{2})\r\n\r\n{3}\r\n{4}", string.IsNullOrEmpty(AboutW.LangTitle)?AppDomain.CurrentDomain.FriendlyName: AboutW.LangTitle, Application.ProductVersion, MainVar.DB_VERS, detailmsg, showFullStack ? "Full stack: " + Environment.NewLine + Environment.StackTrace : string.Empty);
            this.detailMsg.Text = detailmsg;

            // The form is built with the box visible, so hiding it here also takes its height off
            // the form to keep the layout tight.
            this.detailMsg.Visible = false;
            Height = Height - detailMsg.Height;
            this.btDetail.Visible = !string.IsNullOrEmpty(detailmsg);
        }

        private void SetLang()
        {
            this.btOk.Text = Properties.CommonResource.btApply2;
        }

        private void btDetail_Click(object sender, EventArgs e)
        {
            if (detailMsg.Visible)
            {
                detailMsg.Visible = false;
                Height = Height - detailMsg.Height;
            }
            else
            {
                Height = Height + detailMsg.Height;
                detailMsg.Visible = true;
            }
            // The layout is reapplied by hand, because the height change alone may not reposition
            // the panels as needed.
            this.ErrForm_Resize(null, null);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ErrForm_Resize(object sender, EventArgs e)
        {
            // The message panel fills everything above the button strip, whatever the form's
            // current height.
            this.ErrPan.Height = this.panBtn.Top;
            this.btOk.Left = this.panBtn.Width / 2 - this.btOk.Width / 2;
        }

        private void ErrForm_Load(object sender, EventArgs e)
        {
            // Centres the form on the first screen in AllScreens, using that screen's full bounds.
            Screen sc = Screen.AllScreens[0];
            Point p = default(Point);
            p.X =  sc.Bounds.Width / 2 - this.Width / 2;
            p.Y = sc.Bounds.Height / 2 - this.Height / 2; 
            this.Location = p;
        }
    }
}
