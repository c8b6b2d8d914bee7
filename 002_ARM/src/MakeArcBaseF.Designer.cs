namespace ARM
{
    partial class MakeArcBaseF
    {
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MakeArcBaseF));
            this.panCon = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.cbTheSameDB = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.edDbServer = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.edDbName = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.edUser = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.edPwd = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.lPwd = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.lUser = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.lName = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.lServer = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.btCheckConnect = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.btCreateUpdate = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.errorProv = new System.Windows.Forms.ErrorProvider(this.components);
            this.panLog = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.txtLog = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.panCreateUpdate = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.cbAlreadyPrepare = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.btPrepareArc = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.cbFastCreateMode = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.lServerDir = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.edServerDir = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.cbCopy = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.cbVacuum = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.edArcDate = new ComponentFactory.Krypton.Toolkit.KryptonDateTimePicker();
            this.lDtArc = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.pLeft = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            ((System.ComponentModel.ISupportInitialize)(this.panCon)).BeginInit();
            this.panCon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProv)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panLog)).BeginInit();
            this.panLog.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panCreateUpdate)).BeginInit();
            this.panCreateUpdate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pLeft)).BeginInit();
            this.pLeft.SuspendLayout();
            this.SuspendLayout();
            // 
            // panCon
            // 
            this.panCon.AutoScroll = true;
            this.panCon.Controls.Add(this.cbTheSameDB);
            this.panCon.Controls.Add(this.edDbServer);
            this.panCon.Controls.Add(this.edDbName);
            this.panCon.Controls.Add(this.edUser);
            this.panCon.Controls.Add(this.edPwd);
            this.panCon.Controls.Add(this.lPwd);
            this.panCon.Controls.Add(this.lUser);
            this.panCon.Controls.Add(this.lName);
            this.panCon.Controls.Add(this.lServer);
            this.panCon.Controls.Add(this.btCheckConnect);
            this.panCon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panCon.Location = new System.Drawing.Point(0, 0);
            this.panCon.Name = "panCon";
            this.panCon.Size = new System.Drawing.Size(279, 260);
            this.panCon.TabIndex = 5;
            // 
            // cbTheSameDB
            // 
            this.cbTheSameDB.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalPanel;
            this.cbTheSameDB.Location = new System.Drawing.Point(24, 15);
            this.cbTheSameDB.Name = "cbTheSameDB";
            this.cbTheSameDB.Size = new System.Drawing.Size(240, 20);
            this.cbTheSameDB.TabIndex = 36;
            this.cbTheSameDB.Values.Text = "Архів у тій же БД (рекомендується)";
            this.cbTheSameDB.CheckedChanged += new System.EventHandler(this.cbTheSameDB_CheckedChanged);
            // 
            // edDbServer
            // 
            this.edDbServer.Location = new System.Drawing.Point(24, 68);
            this.edDbServer.Name = "edDbServer";
            this.edDbServer.Size = new System.Drawing.Size(231, 23);
            this.edDbServer.TabIndex = 22;
            this.edDbServer.TextChanged += new System.EventHandler(this.edPwd_TextChanged);
            // 
            // edDbName
            // 
            this.edDbName.Location = new System.Drawing.Point(24, 112);
            this.edDbName.Name = "edDbName";
            this.edDbName.Size = new System.Drawing.Size(231, 23);
            this.edDbName.TabIndex = 24;
            this.edDbName.TextChanged += new System.EventHandler(this.edPwd_TextChanged);
            // 
            // edUser
            // 
            this.edUser.Location = new System.Drawing.Point(24, 155);
            this.edUser.Name = "edUser";
            this.edUser.Size = new System.Drawing.Size(231, 23);
            this.edUser.TabIndex = 26;
            this.edUser.TextChanged += new System.EventHandler(this.edPwd_TextChanged);
            // 
            // edPwd
            // 
            this.edPwd.Location = new System.Drawing.Point(24, 194);
            this.edPwd.Name = "edPwd";
            this.edPwd.PasswordChar = '*';
            this.edPwd.Size = new System.Drawing.Size(231, 23);
            this.edPwd.TabIndex = 28;
            this.edPwd.TextChanged += new System.EventHandler(this.edPwd_TextChanged);
            // 
            // lPwd
            // 
            this.lPwd.Location = new System.Drawing.Point(24, 176);
            this.lPwd.Name = "lPwd";
            this.lPwd.Size = new System.Drawing.Size(53, 20);
            this.lPwd.TabIndex = 29;
            this.lPwd.Values.Text = "Пароль";
            // 
            // lUser
            // 
            this.lUser.Location = new System.Drawing.Point(24, 136);
            this.lUser.Name = "lUser";
            this.lUser.Size = new System.Drawing.Size(141, 20);
            this.lUser.TabIndex = 27;
            this.lUser.Values.Text = "Системний користувач";
            // 
            // lName
            // 
            this.lName.Location = new System.Drawing.Point(24, 92);
            this.lName.Name = "lName";
            this.lName.Size = new System.Drawing.Size(112, 20);
            this.lName.TabIndex = 25;
            this.lName.Values.Text = "Назва архівної БД";
            // 
            // lServer
            // 
            this.lServer.Location = new System.Drawing.Point(22, 47);
            this.lServer.Name = "lServer";
            this.lServer.Size = new System.Drawing.Size(121, 20);
            this.lServer.TabIndex = 23;
            this.lServer.Values.Text = "Сервер архівної БД";
            // 
            // btCheckConnect
            // 
            this.btCheckConnect.Enabled = false;
            this.btCheckConnect.Location = new System.Drawing.Point(24, 227);
            this.btCheckConnect.Name = "btCheckConnect";
            this.btCheckConnect.Size = new System.Drawing.Size(231, 30);
            this.btCheckConnect.TabIndex = 0;
            this.btCheckConnect.Values.Text = "Перевірка";
            this.btCheckConnect.Click += new System.EventHandler(this.btCheckConnect_Click);
            // 
            // btCreateUpdate
            // 
            this.btCreateUpdate.Enabled = false;
            this.btCreateUpdate.Location = new System.Drawing.Point(22, 257);
            this.btCreateUpdate.Name = "btCreateUpdate";
            this.btCreateUpdate.Size = new System.Drawing.Size(233, 30);
            this.btCreateUpdate.TabIndex = 30;
            this.btCreateUpdate.Values.Text = "Створити архівну БД";
            this.btCreateUpdate.Click += new System.EventHandler(this.btCreateUpdate_Click);
            // 
            // errorProv
            // 
            this.errorProv.ContainerControl = this;
            // 
            // panLog
            // 
            this.panLog.Controls.Add(this.txtLog);
            this.panLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panLog.Location = new System.Drawing.Point(279, 0);
            this.panLog.Name = "panLog";
            this.panLog.Size = new System.Drawing.Size(732, 560);
            this.panLog.TabIndex = 6;
            // 
            // txtLog
            // 
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLog.Location = new System.Drawing.Point(0, 0);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.Size = new System.Drawing.Size(732, 560);
            this.txtLog.TabIndex = 0;
            // 
            // panCreateUpdate
            // 
            this.panCreateUpdate.Controls.Add(this.cbAlreadyPrepare);
            this.panCreateUpdate.Controls.Add(this.btPrepareArc);
            this.panCreateUpdate.Controls.Add(this.btCreateUpdate);
            this.panCreateUpdate.Controls.Add(this.cbFastCreateMode);
            this.panCreateUpdate.Controls.Add(this.lServerDir);
            this.panCreateUpdate.Controls.Add(this.edServerDir);
            this.panCreateUpdate.Controls.Add(this.cbCopy);
            this.panCreateUpdate.Controls.Add(this.cbVacuum);
            this.panCreateUpdate.Controls.Add(this.edArcDate);
            this.panCreateUpdate.Controls.Add(this.lDtArc);
            this.panCreateUpdate.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panCreateUpdate.Enabled = false;
            this.panCreateUpdate.Location = new System.Drawing.Point(0, 260);
            this.panCreateUpdate.Name = "panCreateUpdate";
            this.panCreateUpdate.Size = new System.Drawing.Size(279, 300);
            this.panCreateUpdate.TabIndex = 31;
            // 
            // cbAlreadyPrepare
            // 
            this.cbAlreadyPrepare.Enabled = false;
            this.cbAlreadyPrepare.Location = new System.Drawing.Point(24, 229);
            this.cbAlreadyPrepare.Name = "cbAlreadyPrepare";
            this.cbAlreadyPrepare.Size = new System.Drawing.Size(161, 20);
            this.cbAlreadyPrepare.TabIndex = 40;
            this.cbAlreadyPrepare.Values.Text = "Бекап вже підготовлено";
            // 
            // btPrepareArc
            // 
            this.btPrepareArc.Enabled = false;
            this.btPrepareArc.Location = new System.Drawing.Point(172, 181);
            this.btPrepareArc.Name = "btPrepareArc";
            this.btPrepareArc.Size = new System.Drawing.Size(83, 42);
            this.btPrepareArc.TabIndex = 39;
            this.btPrepareArc.Values.Text = "Підготувати\r\nбекап";
            this.btPrepareArc.Click += new System.EventHandler(this.btCreateUpdate_Click);
            // 
            // cbFastCreateMode
            // 
            this.cbFastCreateMode.Enabled = false;
            this.cbFastCreateMode.Location = new System.Drawing.Point(22, 175);
            this.cbFastCreateMode.Name = "cbFastCreateMode";
            this.cbFastCreateMode.Size = new System.Drawing.Size(145, 52);
            this.cbFastCreateMode.TabIndex = 38;
            this.cbFastCreateMode.Values.Text = "Швидке створення \r\n(архівна БД вже існує\r\nвідновлена з бекапу)";
            this.cbFastCreateMode.CheckedChanged += new System.EventHandler(this.cbFastCreateMode_CheckedChanged);
            // 
            // lServerDir
            // 
            this.lServerDir.Location = new System.Drawing.Point(22, 99);
            this.lServerDir.Name = "lServerDir";
            this.lServerDir.Size = new System.Drawing.Size(125, 20);
            this.lServerDir.TabIndex = 37;
            this.lServerDir.Values.Text = "Директорій сервера";
            // 
            // edServerDir
            // 
            this.edServerDir.Enabled = false;
            this.edServerDir.Location = new System.Drawing.Point(22, 121);
            this.edServerDir.Name = "edServerDir";
            this.edServerDir.Size = new System.Drawing.Size(233, 23);
            this.edServerDir.TabIndex = 36;
            // 
            // cbCopy
            // 
            this.cbCopy.Location = new System.Drawing.Point(22, 78);
            this.cbCopy.Name = "cbCopy";
            this.cbCopy.Size = new System.Drawing.Size(152, 20);
            this.cbCopy.TabIndex = 35;
            this.cbCopy.Values.Text = "COPY (обмін файлами)";
            this.cbCopy.CheckedChanged += new System.EventHandler(this.cbCopy_CheckedChanged);
            // 
            // cbVacuum
            // 
            this.cbVacuum.Location = new System.Drawing.Point(22, 151);
            this.cbVacuum.Name = "cbVacuum";
            this.cbVacuum.Size = new System.Drawing.Size(183, 20);
            this.cbVacuum.TabIndex = 30;
            this.cbVacuum.Values.Text = "Робити VACUUM + REINDEX";
            // 
            // edArcDate
            // 
            this.edArcDate.CalendarTodayDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.edArcDate.CustomFormat = "dd.MM.yyyy";
            this.edArcDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.edArcDate.Location = new System.Drawing.Point(22, 49);
            this.edArcDate.Name = "edArcDate";
            this.edArcDate.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.edArcDate.Size = new System.Drawing.Size(95, 21);
            this.edArcDate.TabIndex = 33;
            this.edArcDate.ValueNullable = new System.DateTime(2025, 1, 1, 0, 0, 0, 0);
            this.edArcDate.ValueChanged += new System.EventHandler(this.edArcDate_ValueChanged);
            // 
            // lDtArc
            // 
            this.lDtArc.AutoSize = false;
            this.lDtArc.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalPanel;
            this.lDtArc.Location = new System.Drawing.Point(22, 8);
            this.lDtArc.Name = "lDtArc";
            this.lDtArc.Size = new System.Drawing.Size(187, 42);
            this.lDtArc.TabIndex = 34;
            this.lDtArc.Values.Text = "Дата розподілу архівної\r\nта основної БД  ";
            // 
            // pLeft
            // 
            this.pLeft.Controls.Add(this.panCon);
            this.pLeft.Controls.Add(this.panCreateUpdate);
            this.pLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pLeft.Location = new System.Drawing.Point(0, 0);
            this.pLeft.Name = "pLeft";
            this.pLeft.Size = new System.Drawing.Size(279, 560);
            this.pLeft.TabIndex = 32;
            // 
            // MakeArcBaseF
            // 
            this.ClientSize = new System.Drawing.Size(1011, 560);
            this.Controls.Add(this.panLog);
            this.Controls.Add(this.pLeft);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 400);
            this.Name = "MakeArcBaseF";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Створення архівної БД";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MakeArcBaseF_FormClosing);
            this.Load += new System.EventHandler(this.ArcBaseConnectF_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panCon)).EndInit();
            this.panCon.ResumeLayout(false);
            this.panCon.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProv)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panLog)).EndInit();
            this.panLog.ResumeLayout(false);
            this.panLog.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panCreateUpdate)).EndInit();
            this.panCreateUpdate.ResumeLayout(false);
            this.panCreateUpdate.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pLeft)).EndInit();
            this.pLeft.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private ComponentFactory.Krypton.Toolkit.KryptonPanel panCon;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lPwd;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox edPwd;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lUser;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox edUser;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lName;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox edDbName;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lServer;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox edDbServer;
        private ComponentFactory.Krypton.Toolkit.KryptonButton btCheckConnect;
        private System.Windows.Forms.ErrorProvider errorProv;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel panLog;
        private ComponentFactory.Krypton.Toolkit.KryptonButton btCreateUpdate;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox txtLog;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel panCreateUpdate;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel pLeft;
        private ComponentFactory.Krypton.Toolkit.KryptonDateTimePicker edArcDate;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lDtArc;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox cbVacuum;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox cbCopy;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lServerDir;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox edServerDir;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox cbFastCreateMode;
        private ComponentFactory.Krypton.Toolkit.KryptonButton btPrepareArc;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox cbAlreadyPrepare;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox cbTheSameDB;
    }
}
