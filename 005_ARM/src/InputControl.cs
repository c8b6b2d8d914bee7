/*
 * Builds a modal prompt dialog in code from Krypton toolkit controls, shows it, and returns the
 * button result. The caller passes the starting text by ref and gets the text box contents back
 * through the same variable whichever button closed the form. Callers must therefore check the
 * returned DialogResult before using the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ARM
{
    public static class InputControl
    {
        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            ComponentFactory.Krypton.Toolkit.KryptonForm form = new ComponentFactory.Krypton.Toolkit.KryptonForm();
            ComponentFactory.Krypton.Toolkit.KryptonLabel label = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            ComponentFactory.Krypton.Toolkit.KryptonTextBox textBox = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            ComponentFactory.Krypton.Toolkit.KryptonButton buttonOk = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            ComponentFactory.Krypton.Toolkit.KryptonButton buttonCancel = new ComponentFactory.Krypton.Toolkit.KryptonButton();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;
            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";

            // Giving each button a DialogResult means a click closes the modal form and makes
            // ShowDialog return that result, with no click handlers needed.
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            label.SetBounds(9, 15, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 25);
            buttonCancel.SetBounds(309, 72, 75, 25);

            label.AutoSize = true;
            textBox.Anchor = textBox.Anchor | AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new System.Drawing.Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // Width is recomputed after the controls are added so that a long auto-sized prompt
            // widens the form. For example, a label ending at x=450 gives 460, while one ending at
            // 200 gives the floor of 300, replacing the earlier 396.
            form.ClientSize = new System.Drawing.Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // These let Enter act as OK and Esc act as Cancel.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            // A form shown with ShowDialog is hidden, not disposed, when it closes, so the text
            // box can still be read here.
            value = textBox.Text;
            return dialogResult;
        }
    }
}
