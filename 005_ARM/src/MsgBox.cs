/*
 * Builds a dialog showing an optional system icon, a message that wraps at 500 pixels and a row of
 * buttons whose captions and results the caller chooses. The constructor lays out a two-column
 * table with the icon and text on top and the button panel spanning both columns below. SetButtons
 * fills that panel and clears any earlier buttons first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Окно сообщения со значком и кнопками с произвольным текстом
    /// </summary>
    public class MsgBox : Form
    {
        private readonly FlowLayoutPanel pButtons;

        public MsgBox(string message, string title, MessageBoxIcon icon)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(10);

            // Any icon value other than these four gives no image, leaving the picture box empty.
            Icon sys = icon == MessageBoxIcon.Question ? SystemIcons.Question
                : icon == MessageBoxIcon.Hand ? SystemIcons.Error
                : icon == MessageBoxIcon.Exclamation ? SystemIcons.Warning
                : icon == MessageBoxIcon.Asterisk ? SystemIcons.Information : null;
            TableLayoutPanel t = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, RowCount = 2 };
            t.Controls.Add(new PictureBox { Image = sys == null ? null : sys.ToBitmap(), Size = new Size(40, 40), SizeMode = PictureBoxSizeMode.CenterImage }, 0, 0);
            t.Controls.Add(new Label { Text = message, AutoSize = true, MaximumSize = new Size(500, 0), Margin = new Padding(6, 12, 6, 12) }, 1, 0);
            pButtons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
            t.Controls.Add(pButtons, 0, 1);
            t.SetColumnSpan(pButtons, 2);
            Controls.Add(t);
        }

        /// <summary>
        /// Кнопки с текстами texts и результатами results (по умолчанию OK), defaultButton - номер
        /// кнопки по умолчанию, с 1
        /// </summary>
        public void SetButtons(string[] texts, DialogResult[] results = null, int defaultButton = 1)
        {
            pButtons.Controls.Clear();
            // Buttons are added last to first into a right-to-left panel, so they read in array
            // order; texts {"Yes","No"} shows Yes, then No.
            for (int i = texts.Length - 1; i >= 0; i--)
            {
                Button b = new Button { Text = texts[i], AutoSize = true, MinimumSize = new Size(80, 0) };
                // Without results, or past their end, a button returns OK.
                b.DialogResult = results != null && i < results.Length ? results[i] : DialogResult.OK;
                pButtons.Controls.Add(b);
                // defaultButton counts from 1; a value out of range leaves AcceptButton unset.
                if (i == defaultButton - 1) AcceptButton = b;
                // Escape goes to a Cancel or No button, or to a sole button; if several match, the
                // lowest index wins, being added last.
                if (b.DialogResult == DialogResult.Cancel || b.DialogResult == DialogResult.No || texts.Length == 1) CancelButton = b;
            }
        }
    }
}
