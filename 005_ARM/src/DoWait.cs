/*
 * Shows a small owned dialog with an optional icon, a text line and a progress bar while long work
 * runs on the UI thread. Busy updates the text and title, sets the wait cursor, shows the form
 * once (over the owner's form when there is one) and forces it to paint. NotBusy restores the
 * cursor and hides the form. The same instance can then be shown again with another call to Busy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Окно ожидания: текст и индикатор на время долгой операции (Busy ... NotBusy)
    /// </summary>
    public class DoWait : Form
    {
        public enum Style { Blocks, Continuous, Marquee }

        private readonly Label lbText;
        private readonly ProgressBar pb;
        private readonly Control owner;
        private Style formStyle = Style.Blocks;

        public DoWait(Control owner, Image image, string text, string title = null)
        {
            this.owner = owner;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(360, 110);
            Text = title ?? string.Empty;
            PictureBox pic = new PictureBox { Image = image, Location = new Point(8, 8), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.Zoom, Visible = image != null };
            // With an image the label starts right of the 32-pixel icon at 48 and narrows to 290,
            // so it ends at 338 like the progress bar (8 + 330).
            lbText = new Label { Text = text, Location = new Point(image != null ? 48 : 8, 8), Size = new Size(image != null ? 290 : 330, 32) };
            pb = new ProgressBar { Location = new Point(8, 46), Size = new Size(330, 18) };
            Controls.AddRange(new Control[] { pic, lbText, pb });
        }

        public Style FormStyle
        {
            get { return formStyle; }
            set
            {
                formStyle = value;
                // Maps the form's own style onto the progress bar; Marquee makes the bar animate
                // without a value.
                pb.Style = value == Style.Marquee ? ProgressBarStyle.Marquee : value == Style.Continuous ? ProgressBarStyle.Continuous : ProgressBarStyle.Blocks;
            }
        }

        public void Busy()
        {
            Busy(null);
        }

        public void Busy(string text, string title = null)
        {
            if (text != null) lbText.Text = text;
            if (title != null) Text = title;
            Cursor.Current = Cursors.WaitCursor;
            // Only the first call shows the form; later calls just change text and title. Showing
            // it with the owner's form as owner keeps it above that form.
            if (!Visible)
            {
                if (owner != null && owner.FindForm() != null) Show(owner.FindForm());
                else Show();
            }
            Refresh();
            // Refresh and DoEvents paint the form and the new text now; without them nothing would
            // appear until the message loop ran again.
            Application.DoEvents();
        }

        public void NotBusy()
        {
            Cursor.Current = Cursors.Default;
            Hide();
        }
    }
}
