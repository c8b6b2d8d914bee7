/*
 * Shows a progress bar and a read-only log box fed by window messages from ecLogger. The form
 * closes itself once progress reaches the bar's maximum.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Окно хода операции: получает сообщения ecLogger (строки журнала и ход выполнения) и
    /// закрывается, когда ход доходит до 100
    /// </summary>
    public class ProgressForm : Form
    {
        private readonly ProgressBar pb;
        private readonly TextBox tbLog;

        public ProgressForm(string title)
        {
            Text = title;
            Size = new Size(520, 320);
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            pb = new ProgressBar { Dock = DockStyle.Top, Height = 20, Maximum = 100 };
            tbLog = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            Controls.Add(tbLog);
            Controls.Add(pb);
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case ecLogger.WM_ecLOGGER:
                    // The WParam of this message carries a BSTR. It is read into the box and then
                    // freed here.
                    tbLog.AppendText(Marshal.PtrToStringBSTR(m.WParam));
                    Marshal.FreeBSTR(m.WParam);
                    return;
                case ecLogger.WM_ecLOGGER_Progress:
                    SetProgress((int)m.WParam);
                    return;
                case ecLogger.WM_ecLOGGER_MaxProgress:
                    // Kept at 1 or more, so the bar always has a nonzero range.
                    pb.Maximum = Math.Max(1, (int)m.WParam);
                    return;
                case ecLogger.WM_ecLOGGER_StepProgress:
                    // Each step message advances the bar by one; for example, with Maximum 4, the
                    // fourth step closes the form.
                    SetProgress(pb.Value + 1);
                    return;
            }
            base.WndProc(ref m);
        }

        private void SetProgress(int v)
        {
            // The value is clamped to the bar's range. The close test uses the unclamped v, so
            // overshooting the maximum still closes the form.
            pb.Value = Math.Max(pb.Minimum, Math.Min(pb.Maximum, v));
            if (v >= pb.Maximum && Visible) Close();
        }
    }
}
