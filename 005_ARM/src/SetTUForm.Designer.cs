namespace ARM
{
    partial class SetTUForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.kryptonPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.lPwd = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.edTUPassw = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.lCurVal = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.labName = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.labCur = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.cbVal = new ComponentFactory.Krypton.Toolkit.KryptonComboBox();
            this.lPromt = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.btnCancel = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.btnOk = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.lName = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.tbValue = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).BeginInit();
            this.kryptonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbVal)).BeginInit();
            this.SuspendLayout();
            // 
            // kryptonPanel
            // 
            this.kryptonPanel.Controls.Add(this.lPwd);
            this.kryptonPanel.Controls.Add(this.edTUPassw);
            this.kryptonPanel.Controls.Add(this.lCurVal);
            this.kryptonPanel.Controls.Add(this.labName);
            this.kryptonPanel.Controls.Add(this.labCur);
            this.kryptonPanel.Controls.Add(this.cbVal);
            this.kryptonPanel.Controls.Add(this.lPromt);
            this.kryptonPanel.Controls.Add(this.btnCancel);
            this.kryptonPanel.Controls.Add(this.btnOk);
            this.kryptonPanel.Controls.Add(this.lName);
            this.kryptonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel.Name = "kryptonPanel";
            this.kryptonPanel.Size = new System.Drawing.Size(345, 182);
            this.kryptonPanel.TabIndex = 0;
            // 
            // lPwd
            // 
            this.lPwd.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lPwd.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.lPwd.Location = new System.Drawing.Point(32, 122);
            this.lPwd.Name = "lPwd";
            this.lPwd.Size = new System.Drawing.Size(49, 15);
            this.lPwd.Text = "Пароль";
            this.lPwd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lPwd.Visible = false;
            // 
            // edTUPassw
            // 
            this.edTUPassw.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.edTUPassw.Location = new System.Drawing.Point(85, 118);
            this.edTUPassw.MaxLength = 25;
            this.edTUPassw.Name = "edTUPassw";
            this.edTUPassw.PasswordChar = '*';
            this.edTUPassw.Size = new System.Drawing.Size(231, 23);
            this.edTUPassw.TabIndex = 9;
            this.edTUPassw.Visible = false;
            // 
            // lCurVal
            // 
            this.lCurVal.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lCurVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.lCurVal.Location = new System.Drawing.Point(33, 34);
            this.lCurVal.Name = "lCurVal";
            this.lCurVal.Size = new System.Drawing.Size(58, 30);
            this.lCurVal.Text = "Поточне\r\nзначення";
            this.lCurVal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labName
            // 
            this.labName.AutoSize = false;
            this.labName.Font = new System.Drawing.Font("Segoe UI", 13.5F, System.Drawing.FontStyle.Bold);
            this.labName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.labName.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.TitlePanel;
            this.labName.Location = new System.Drawing.Point(105, 5);
            this.labName.Name = "labName";
            this.labName.Size = new System.Drawing.Size(211, 27);
            this.labName.Text = "-";
            this.labName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labCur
            // 
            this.labCur.AutoSize = false;
            this.labCur.Font = new System.Drawing.Font("Segoe UI", 13.5F, System.Drawing.FontStyle.Bold);
            this.labCur.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.labCur.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.TitlePanel;
            this.labCur.Location = new System.Drawing.Point(105, 33);
            this.labCur.Name = "labCur";
            this.labCur.Size = new System.Drawing.Size(211, 27);
            this.labCur.Text = "-";
            this.labCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbVal
            // 
            this.cbVal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbVal.DropDownWidth = 241;
            this.cbVal.Location = new System.Drawing.Point(32, 90);
            this.cbVal.Name = "cbVal";
            this.cbVal.Size = new System.Drawing.Size(284, 21);
            this.cbVal.TabIndex = 4;
            // 
            // lPromt
            // 
            this.lPromt.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lPromt.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.lPromt.Location = new System.Drawing.Point(32, 72);
            this.lPromt.Name = "lPromt";
            this.lPromt.Size = new System.Drawing.Size(133, 15);
            this.lPromt.Text = "Oберіть нове значення";
            this.lPromt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(208, 149);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(108, 24);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Values.ExtraText = " ";
            this.btnCancel.Values.Text = "Відміна";
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(32, 149);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(108, 24);
            this.btnOk.TabIndex = 2;
            this.btnOk.Values.ExtraText = " ";
            this.btnOk.Values.Text = "Надіслати";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lName
            // 
            this.lName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.lName.Location = new System.Drawing.Point(33, 11);
            this.lName.Name = "lName";
            this.lName.Size = new System.Drawing.Size(42, 15);
            this.lName.Text = "Назва:";
            this.lName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbValue
            // 
            this.tbValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbValue.Location = new System.Drawing.Point(33, 88);
            this.tbValue.MaxLength = 20;
            this.tbValue.Name = "tbValue";
            this.tbValue.Size = new System.Drawing.Size(283, 26);
            this.tbValue.StateActive.Content.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tbValue.StateNormal.Content.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tbValue.TabIndex = 2;
            this.tbValue.Visible = false;
            // 
            // SetTUForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(345, 182);
            this.Controls.Add(this.tbValue);
            this.Controls.Add(this.kryptonPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetTUForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Сигнал керування";
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).EndInit();
            this.kryptonPanel.ResumeLayout(false);
            this.kryptonPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbVal)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
