/*
 * Edits the name and description of a DbScheme in a modal dialog. A caller must call SetScheme
 * before showing the form: it stores the object and mode, fills both text boxes and sets the
 * title. While the user types a name, the title is rebuilt from the scheme's Caption. OK copies
 * both texts into the same object and closes with DialogResult.OK, which DbScheme.Edit and
 * DbScheme.New test before committing.
 */
using System;
using System.Windows.Forms;
using ARM.Properties;
using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    public class SchemeEditor : KryptonForm
    {
        #region Элементы формы
        private KryptonPanel kryptonPanel;
        private KryptonButton btnCancel;
        private KryptonLabel kryptonLabel2;
        private KryptonTextBox tbDescription;
        private KryptonLabel kryptonLabel1;
        private KryptonTextBox tbName;
        private KryptonButton btnOk;
        #endregion Элементы формы

        /// <summary>
        /// The object being edited, held by reference and shared with the caller, so the values
        /// written in BtnOkOnClick are the ones DbScheme then commits; it stays null until
        /// SetScheme runs.
        /// </summary>
        private DbScheme scheme;

        /// <summary>
        /// Affects only the title prefix chosen in SetSelfName; both modes otherwise behave the
        /// same.
        /// </summary>
        private SchemeEditorMode mode;

        public SchemeEditor()
        {
            kryptonPanel = new KryptonPanel();
            tbName = new KryptonTextBox();
            kryptonLabel1 = new KryptonLabel();
            kryptonLabel2 = new KryptonLabel();
            tbDescription = new KryptonTextBox();
            btnCancel = new KryptonButton();
            btnOk = new KryptonButton();
            ((System.ComponentModel.ISupportInitialize)kryptonPanel).BeginInit();
            // Layout is held while the controls are sized and placed, and resumed at the end of
            // the constructor so the anchors are applied once.
            kryptonPanel.SuspendLayout();
            SuspendLayout();
            // 
            // kryptonPanel
            // 
            kryptonPanel.Controls.Add(btnOk);
            kryptonPanel.Controls.Add(btnCancel);
            kryptonPanel.Controls.Add(kryptonLabel2);
            kryptonPanel.Controls.Add(tbDescription);
            kryptonPanel.Controls.Add(kryptonLabel1);
            kryptonPanel.Controls.Add(tbName);
            kryptonPanel.Dock = DockStyle.Fill;
            kryptonPanel.Location = new System.Drawing.Point(0, 0);
            kryptonPanel.Name = "kryptonPanel";
            kryptonPanel.PaletteMode = PaletteMode.Global;
            kryptonPanel.PanelBackStyle = PaletteBackStyle.FormMain;
            kryptonPanel.Size = new System.Drawing.Size(414, 178);
            kryptonPanel.TabIndex = 0;
            // 
            // tbName
            // 
            tbName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbName.InputControlStyle = InputControlStyle.Standalone;
            tbName.Location = new System.Drawing.Point(113, 12);
            tbName.Name = "tbName";
            tbName.PaletteMode = PaletteMode.Global;
            tbName.Size = new System.Drawing.Size(286, 21);
            tbName.TabIndex = 0;
            // The handler is attached here, so setting tbName.Text in SetScheme also raises it;
            // SetScheme assigns scheme first, so the handler can read it.
            tbName.TextChanged += TbNameOnTextChanged;
            // 
            // kryptonLabel1
            // 
            kryptonLabel1.LabelStyle = LabelStyle.NormalControl;
            kryptonLabel1.Location = new System.Drawing.Point(12, 14);
            kryptonLabel1.Name = "kryptonLabel1";
            kryptonLabel1.PaletteMode = PaletteMode.Global;
            kryptonLabel1.Size = new System.Drawing.Size(95, 19);
            kryptonLabel1.TabIndex = 1;
            kryptonLabel1.Text = CommonResource.cName;
            kryptonLabel1.Values.ExtraText = "";
            kryptonLabel1.Values.Image = null;
            kryptonLabel1.Values.Text = CommonResource.cName;
            // 
            // kryptonLabel2
            // 
            kryptonLabel2.LabelStyle = LabelStyle.NormalControl;
            kryptonLabel2.Location = new System.Drawing.Point(12, 41);
            kryptonLabel2.Name = "kryptonLabel2";
            kryptonLabel2.PaletteMode = PaletteMode.Global;
            kryptonLabel2.Size = new System.Drawing.Size(95, 19);
            kryptonLabel2.TabIndex = 3;
            kryptonLabel2.Text = CommonResource.lblDescr;
            kryptonLabel2.Values.ExtraText = "";
            kryptonLabel2.Values.Image = null;
            kryptonLabel2.Values.Text = CommonResource.lblDescr;
            // 
            // tbDescription
            // 
            tbDescription.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbDescription.InputControlStyle = InputControlStyle.Standalone;
            tbDescription.Location = new System.Drawing.Point(113, 39);
            // Multiline, together with its anchor on all four sides, lets the description box grow
            // with the form in both directions, while the name box only widens.
            tbDescription.Multiline = true;
            tbDescription.Name = "tbDescription";
            tbDescription.PaletteMode = PaletteMode.Global;
            tbDescription.Size = new System.Drawing.Size(286, 87);
            tbDescription.TabIndex = 2;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.ButtonStyle = ButtonStyle.Standalone;
            // Closes with Cancel without copying the name or the description.
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(279, 138);
            btnCancel.Name = "btnCancel";
            btnCancel.PaletteMode = PaletteMode.Global;
            btnCancel.Size = new System.Drawing.Size(120, 30);
            btnCancel.TabIndex = 6;
            btnCancel.Text = CommonResource.btCancel;
            btnCancel.Values.ExtraText = "";
            btnCancel.Values.Image = null;
            btnCancel.Values.ImageStates.ImageCheckedNormal = null;
            btnCancel.Values.ImageStates.ImageCheckedPressed = null;
            btnCancel.Values.ImageStates.ImageCheckedTracking = null;
            btnCancel.Values.Text = CommonResource.btCancel;
            // 
            // btnOk
            // 
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOk.ButtonStyle = ButtonStyle.Standalone;
            // Besides this property, BtnOkOnClick also sets DialogResult.OK explicitly; callers
            // compare the ShowDialog result with OK to decide whether to commit.
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new System.Drawing.Point(154, 138);
            btnOk.Name = "btnOk";
            btnOk.PaletteMode = PaletteMode.Global;
            btnOk.Size = new System.Drawing.Size(119, 30);
            btnOk.TabIndex = 5;
            btnOk.Text = @"Ок";
            btnOk.Values.ExtraText = "";
            btnOk.Values.Image = null;
            btnOk.Values.ImageStates.ImageCheckedNormal = null;
            btnOk.Values.ImageStates.ImageCheckedPressed = null;
            btnOk.Values.ImageStates.ImageCheckedTracking = null;
            btnOk.Values.Text = @"Ок";
            btnOk.Click += BtnOkOnClick;
            // 
            // SchemeEditor
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(414, 178);
            Controls.Add(kryptonPanel);
            Name = "SchemeEditor";
            // This title is only shown until SetScheme calls SetSelfName, which replaces it.
            Text = @"Створити нову схему";
            StartPosition = FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)kryptonPanel).EndInit();
            kryptonPanel.ResumeLayout(false);
            kryptonPanel.PerformLayout();
            ResumeLayout(false);

        }

        /// <summary>При редактировании имени - менять заголовок окна</summary>
        private void TbNameOnTextChanged(object sender, EventArgs eventArgs)
        {
            // The typed name is set on the scheme only while the title is built from Caption, so
            // the window title follows the typed text; the previous name is then put back.
            var oldName = scheme.Name;
            scheme.Name = tbName.Text;
            SetSelfName();
            scheme.Name = oldName;
        }

        /// <summary>при нажатии окей</summary>
        private void BtnOkOnClick(object sender, EventArgs eventArgs)
        {
            // With no scheme there is nothing to copy the texts into.
            if (scheme == null) return;
            // Name and description reach the object only here, so a cancelled dialog leaves it
            // unchanged; DbScheme.Edit then calls CommitUpdate and DbScheme.New calls
            // CommitInsert.
            scheme.Name = tbName.Text;
            scheme.Description = tbDescription.Text;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Must run before ShowDialog, and s must be non-null because its Name is read at once;
        /// DbScheme.New first sets Denom so that Caption already reflects the element type.
        /// </summary>
        public void SetScheme(DbScheme s, SchemeEditorMode m)
        {
            scheme = s;
            mode = m;
            tbName.Text = scheme.Name;
            tbDescription.Text = scheme.Description;
            SetSelfName();
        }

        /// <summary>
        /// The title is a mode prefix, ". ", then Caption, which depends on the scheme's Type and
        /// Name; for example, editing a group named A gives the edit prefix, ". ", the group label
        /// and 'A' in quotes.
        /// </summary>
        private void SetSelfName()
        {
            if (mode == SchemeEditorMode.Edit)
                Text = CommonResource.cEdit + @". " + scheme.Caption;
            else
                Text = CommonResource.mnCreate + @". " + scheme.Caption;
        }

        /// <summary>
        /// Passed to SetScheme; the value selects only which title prefix is shown.
        /// </summary>
        public enum SchemeEditorMode
        {
            New,
            Edit
        }
    }
}
