namespace ARM
{
    partial class PasswF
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswF));
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.keysPic = new System.Windows.Forms.PictureBox();
            this.TC = new System.Windows.Forms.TabControl();
            this.tabUser = new System.Windows.Forms.TabPage();
            this.edDbName1 = new System.Windows.Forms.TextBox();
            this.LDBName1 = new System.Windows.Forms.Label();
            this.cbUseLDAP = new System.Windows.Forms.CheckBox();
            this.cbStorePwd = new System.Windows.Forms.CheckBox();
            this.Pwdlab = new System.Windows.Forms.Label();
            this.Userlab = new System.Windows.Forms.Label();
            this.edPwd = new System.Windows.Forms.TextBox();
            this.edUser = new System.Windows.Forms.TextBox();
            this.tabDB = new System.Windows.Forms.TabPage();
            this.lTypeDB = new System.Windows.Forms.Label();
            this.edTypeDB = new System.Windows.Forms.ComboBox();
            this.lDBName = new System.Windows.Forms.Label();
            this.lServ = new System.Windows.Forms.Label();
            this.edDBName = new System.Windows.Forms.TextBox();
            this.edServ = new System.Windows.Forms.TextBox();
            this.cbSchema = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.keysPic)).BeginInit();
            this.TC.SuspendLayout();
            this.tabUser.SuspendLayout();
            this.tabDB.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOk
            // 
            this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOk.Image = ((System.Drawing.Image)(resources.GetObject("btOk.Image")));
            this.btOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btOk.Location = new System.Drawing.Point(77, 218);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(110, 25);
            this.btOk.TabIndex = 0;
            this.btOk.Text = "Подключиться";
            this.btOk.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Image = ((System.Drawing.Image)(resources.GetObject("btCancel.Image")));
            this.btCancel.Location = new System.Drawing.Point(211, 218);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(110, 25);
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "Отмена";
            this.btCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // keysPic
            // 
            this.keysPic.Image = ((System.Drawing.Image)(resources.GetObject("keysPic.Image")));
            this.keysPic.Location = new System.Drawing.Point(5, 58);
            this.keysPic.Name = "keysPic";
            this.keysPic.Size = new System.Drawing.Size(56, 65);
            this.keysPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.keysPic.TabIndex = 6;
            this.keysPic.TabStop = false;
            // 
            // TC
            // 
            this.TC.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.TC.Controls.Add(this.tabUser);
            this.TC.Controls.Add(this.tabDB);
            this.TC.Location = new System.Drawing.Point(63, -1);
            this.TC.Name = "TC";
            this.TC.SelectedIndex = 0;
            this.TC.Size = new System.Drawing.Size(270, 215);
            this.TC.TabIndex = 7;
            this.TC.SelectedIndexChanged += new System.EventHandler(this.TC_SelectedIndexChanged);
            // 
            // tabUser
            // 
            this.tabUser.Controls.Add(this.edDbName1);
            this.tabUser.Controls.Add(this.LDBName1);
            this.tabUser.Controls.Add(this.cbUseLDAP);
            this.tabUser.Controls.Add(this.cbStorePwd);
            this.tabUser.Controls.Add(this.Pwdlab);
            this.tabUser.Controls.Add(this.Userlab);
            this.tabUser.Controls.Add(this.edPwd);
            this.tabUser.Controls.Add(this.edUser);
            this.tabUser.Location = new System.Drawing.Point(4, 22);
            this.tabUser.Name = "tabUser";
            this.tabUser.Padding = new System.Windows.Forms.Padding(3);
            this.tabUser.Size = new System.Drawing.Size(262, 189);
            this.tabUser.TabIndex = 0;
            this.tabUser.Text = "Пользователь";
            this.tabUser.UseVisualStyleBackColor = true;
            // 
            // edDbName1
            // 
            this.edDbName1.Location = new System.Drawing.Point(11, 29);
            this.edDbName1.MaxLength = 50;
            this.edDbName1.Name = "edDbName1";
            this.edDbName1.ReadOnly = true;
            this.edDbName1.Size = new System.Drawing.Size(231, 20);
            this.edDbName1.TabIndex = 15;
            this.edDbName1.TabStop = false;
            // 
            // LDBName1
            // 
            this.LDBName1.AutoSize = true;
            this.LDBName1.Location = new System.Drawing.Point(14, 11);
            this.LDBName1.Name = "LDBName1";
            this.LDBName1.Size = new System.Drawing.Size(72, 13);
            this.LDBName1.TabIndex = 14;
            this.LDBName1.Text = "База данных";
            // 
            // cbUseLDAP
            // 
            this.cbUseLDAP.AutoSize = true;
            this.cbUseLDAP.Location = new System.Drawing.Point(149, 160);
            this.cbUseLDAP.Name = "cbUseLDAP";
            this.cbUseLDAP.Size = new System.Drawing.Size(54, 17);
            this.cbUseLDAP.TabIndex = 11;
            this.cbUseLDAP.Text = "LDAP";
            this.cbUseLDAP.UseVisualStyleBackColor = true;
            this.cbUseLDAP.Visible = false;
            this.cbUseLDAP.CheckedChanged += new System.EventHandler(this.cbUseLDAP_CheckedChanged);
            // 
            // cbStorePwd
            // 
            this.cbStorePwd.AutoSize = true;
            this.cbStorePwd.Location = new System.Drawing.Point(11, 160);
            this.cbStorePwd.Name = "cbStorePwd";
            this.cbStorePwd.Size = new System.Drawing.Size(118, 17);
            this.cbStorePwd.TabIndex = 10;
            this.cbStorePwd.Text = "Сохранять пароль";
            this.cbStorePwd.UseVisualStyleBackColor = true;
            // 
            // Pwdlab
            // 
            this.Pwdlab.AutoSize = true;
            this.Pwdlab.Location = new System.Drawing.Point(14, 105);
            this.Pwdlab.Name = "Pwdlab";
            this.Pwdlab.Size = new System.Drawing.Size(45, 13);
            this.Pwdlab.TabIndex = 9;
            this.Pwdlab.Text = "Пароль";
            // 
            // Userlab
            // 
            this.Userlab.AutoSize = true;
            this.Userlab.Location = new System.Drawing.Point(14, 58);
            this.Userlab.Name = "Userlab";
            this.Userlab.Size = new System.Drawing.Size(80, 13);
            this.Userlab.TabIndex = 8;
            this.Userlab.Text = "Пользователь";
            // 
            // edPwd
            // 
            this.edPwd.Location = new System.Drawing.Point(11, 125);
            this.edPwd.MaxLength = 50;
            this.edPwd.Name = "edPwd";
            this.edPwd.PasswordChar = '*';
            this.edPwd.Size = new System.Drawing.Size(231, 20);
            this.edPwd.TabIndex = 7;
            this.edPwd.TextChanged += new System.EventHandler(this.edUser_TextChanged);
            this.edPwd.KeyDown += new System.Windows.Forms.KeyEventHandler(this.enterPressed);
            // 
            // edUser
            // 
            this.edUser.Location = new System.Drawing.Point(11, 77);
            this.edUser.MaxLength = 50;
            this.edUser.Name = "edUser";
            this.edUser.Size = new System.Drawing.Size(231, 20);
            this.edUser.TabIndex = 6;
            this.edUser.TextChanged += new System.EventHandler(this.edUser_TextChanged);
            // 
            // tabDB
            // 
            this.tabDB.Controls.Add(this.lTypeDB);
            this.tabDB.Controls.Add(this.edTypeDB);
            this.tabDB.Controls.Add(this.lDBName);
            this.tabDB.Controls.Add(this.lServ);
            this.tabDB.Controls.Add(this.edDBName);
            this.tabDB.Controls.Add(this.edServ);
            this.tabDB.Controls.Add(this.cbSchema);
            this.tabDB.Location = new System.Drawing.Point(4, 22);
            this.tabDB.Name = "tabDB";
            this.tabDB.Padding = new System.Windows.Forms.Padding(3);
            this.tabDB.Size = new System.Drawing.Size(262, 189);
            this.tabDB.TabIndex = 1;
            this.tabDB.Text = "База данных";
            this.tabDB.UseVisualStyleBackColor = true;
            // 
            // lTypeDB
            // 
            this.lTypeDB.AutoSize = true;
            this.lTypeDB.Location = new System.Drawing.Point(14, 12);
            this.lTypeDB.Name = "lTypeDB";
            this.lTypeDB.Size = new System.Drawing.Size(45, 13);
            this.lTypeDB.TabIndex = 15;
            this.lTypeDB.Text = "Тип БД";
            // 
            // edTypeDB
            // 
            this.edTypeDB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.edTypeDB.FormattingEnabled = true;
            this.edTypeDB.Location = new System.Drawing.Point(11, 29);
            this.edTypeDB.Name = "edTypeDB";
            this.edTypeDB.Size = new System.Drawing.Size(139, 21);
            this.edTypeDB.TabIndex = 14;
            this.edTypeDB.SelectedIndexChanged += new System.EventHandler(this.edTypeDB_SelectedIndexChanged);
            // 
            // lDBName
            // 
            this.lDBName.AutoSize = true;
            this.lDBName.Location = new System.Drawing.Point(14, 108);
            this.lDBName.Name = "lDBName";
            this.lDBName.Size = new System.Drawing.Size(98, 13);
            this.lDBName.TabIndex = 13;
            this.lDBName.Text = "Имя базы данных";
            // 
            // lServ
            // 
            this.lServ.AutoSize = true;
            this.lServ.Location = new System.Drawing.Point(14, 59);
            this.lServ.Name = "lServ";
            this.lServ.Size = new System.Drawing.Size(44, 13);
            this.lServ.TabIndex = 12;
            this.lServ.Text = "Сервер";
            // 
            // edDBName
            // 
            this.edDBName.Location = new System.Drawing.Point(11, 125);
            this.edDBName.MaxLength = 100;
            this.edDBName.Name = "edDBName";
            this.edDBName.Size = new System.Drawing.Size(215, 20);
            this.edDBName.TabIndex = 11;
            this.edDBName.TextChanged += new System.EventHandler(this.edUser_TextChanged);
            // 
            // edServ
            // 
            this.edServ.AcceptsReturn = true;
            this.edServ.Location = new System.Drawing.Point(11, 77);
            this.edServ.MaxLength = 100;
            this.edServ.Name = "edServ";
            this.edServ.Size = new System.Drawing.Size(231, 20);
            this.edServ.TabIndex = 10;
            this.edServ.TextChanged += new System.EventHandler(this.edUser_TextChanged);
            // 
            // cbSchema
            // 
            this.cbSchema.DropDownWidth = 300;
            this.cbSchema.FormattingEnabled = true;
            this.cbSchema.Location = new System.Drawing.Point(11, 124);
            this.cbSchema.Name = "cbSchema";
            this.cbSchema.Size = new System.Drawing.Size(231, 21);
            this.cbSchema.TabIndex = 16;
            // 
            // PasswF
            // 
            this.AcceptButton = this.btOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(331, 247);
            this.Controls.Add(this.TC);
            this.Controls.Add(this.keysPic);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswF";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Идентификация пользователя";
            this.Load += new System.EventHandler(this.PasswF_Load);
            this.Shown += new System.EventHandler(this.PasswF_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.keysPic)).EndInit();
            this.TC.ResumeLayout(false);
            this.tabUser.ResumeLayout(false);
            this.tabUser.PerformLayout();
            this.tabDB.ResumeLayout(false);
            this.tabDB.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.PictureBox keysPic;
        private System.Windows.Forms.TabControl TC;
        private System.Windows.Forms.TabPage tabUser;
        private System.Windows.Forms.Label Pwdlab;
        private System.Windows.Forms.Label Userlab;
        private System.Windows.Forms.TextBox edPwd;
        private System.Windows.Forms.TabPage tabDB;
        private System.Windows.Forms.Label lDBName;
        private System.Windows.Forms.Label lServ;
        private System.Windows.Forms.TextBox edDBName;
        private System.Windows.Forms.TextBox edServ;
        private System.Windows.Forms.CheckBox cbStorePwd;
        private System.Windows.Forms.Label lTypeDB;
        private System.Windows.Forms.ComboBox edTypeDB;
        public System.Windows.Forms.TextBox edUser;
        public System.Windows.Forms.CheckBox cbUseLDAP;
        public System.Windows.Forms.TextBox edDbName1;
        private System.Windows.Forms.Label LDBName1;
        public System.Windows.Forms.ComboBox cbSchema;
    }
}
