/*
 * Lets a property grid edit a string in a modal window with a monospaced multiline text box. The
 * edited text is returned only when the window closes with OK; otherwise the original object comes
 * back unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Property-grid editor for scripts: a window with the script text (Ctrl+Enter or OK applies,
    /// Esc cancels). The syntax is the one scCalc runs.
    /// </summary>
    public class ScriptEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal style makes the grid show a button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (Form f = new Form())
            using (TextBox tb = new TextBox())
            using (Button ok = new Button())
            using (Button cancel = new Button())
            {
                f.Text = context != null && context.PropertyDescriptor != null ? context.PropertyDescriptor.DisplayName : "Script";
                f.ClientSize = new Size(520, 360);
                f.StartPosition = FormStartPosition.CenterParent;
                f.ShowInTaskbar = false;
                tb.Multiline = true;
                tb.AcceptsTab = true;
                tb.ScrollBars = ScrollBars.Both;
                tb.WordWrap = false;
                tb.Font = new Font(FontFamily.GenericMonospace, 9f);
                // Line ends are normalised in two steps, so "a\nb\r\nc" ends up with
                // Environment.NewLine between each line, and a null value starts as empty text.
                tb.Text = (value as string ?? "").Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                tb.SetBounds(6, 6, 508, 314);
                tb.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(352, 328, 78, 26);
                ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(436, 328, 78, 26);
                cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                f.Controls.AddRange(new Control[] { tb, ok, cancel });
                // With no accept button, Enter inserts a new line in the text box instead of
                // closing the window.
                f.AcceptButton = null;
                f.CancelButton = cancel;
                // Ctrl+Enter closes the modal window as OK by setting its DialogResult.
                tb.KeyDown += (s, e) => { if (e.Control && e.KeyCode == Keys.Enter) { f.DialogResult = DialogResult.OK; e.Handled = true; } };
                // The returned text keeps the Environment.NewLine line ends set above.
                return f.ShowDialog() == DialogResult.OK ? tb.Text : value;
            }
        }
    }
}
