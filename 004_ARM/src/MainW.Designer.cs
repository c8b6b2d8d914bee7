namespace ARM
{
    partial class MainW
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private static System.Windows.Forms.DataGridView NewGrid(string name)
        {
            return new System.Windows.Forms.DataGridView { Name = name, Dock = System.Windows.Forms.DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersWidth = 24 };
        }

        private static System.Windows.Forms.FlowLayoutPanel NewBar(params System.Windows.Forms.Control[] controls)
        {
            var p = new System.Windows.Forms.FlowLayoutPanel { Dock = System.Windows.Forms.DockStyle.Top, AutoSize = true, WrapContents = true };
            p.Controls.AddRange(controls);
            return p;
        }

        private static ComponentFactory.Krypton.Navigator.KryptonPage NewPage(string name, string text, System.Windows.Forms.Control grid, System.Windows.Forms.Control bar)
        {
            var p = new ComponentFactory.Krypton.Navigator.KryptonPage(text) { Name = name };
            p.Controls.Add(grid);
            p.Controls.Add(bar);
            return p;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.mnMassOperations = new System.Windows.Forms.ToolStripMenuItem();
            this.split = new System.Windows.Forms.SplitContainer();
            this.Tree = new ARM.TreeControl();
            this.TCData = new ComponentFactory.Krypton.Navigator.KryptonNavigator();
            this.sfdTemplate = new System.Windows.Forms.SaveFileDialog();
            // 
            // tabAuto: daily readings
            // 
            this.dtAuto = new System.Windows.Forms.DateTimePicker { Name = "dtAuto", Width = 110, Format = System.Windows.Forms.DateTimePickerFormat.Short };
            this.clcDr = new ARM.ChannelSelect { Name = "clcDr" };
            this.grbSourceTypePokaz = new System.Windows.Forms.GroupBox { Name = "grbSourceTypePokaz", Text = "Джерело", Width = 170, Height = 45, Visible = false };
            this.cbbSourceTypePokaz = new System.Windows.Forms.ComboBox { Name = "cbbSourceTypePokaz", Left = 5, Top = 16, Width = 160, DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList };
            this.grbSourceTypePokaz.Controls.Add(this.cbbSourceTypePokaz);
            this.cbUseZone = new System.Windows.Forms.CheckBox { Name = "cbUseZone", Text = "Зони", AutoSize = true };
            this.edPik = new System.Windows.Forms.TextBox { Name = "edPik", Width = 60, Visible = false };
            this.edPoluPik = new System.Windows.Forms.TextBox { Name = "edPoluPik", Width = 60, Visible = false };
            this.edNight = new System.Windows.Forms.TextBox { Name = "edNight", Width = 60, Visible = false };
            this.btPostAutoread = new System.Windows.Forms.Button { Name = "btPostAutoread", Text = "Зберегти", Enabled = false, AutoSize = true };
            this.gridAuto = NewGrid("gridAuto");
            this.gridAuto.Columns.Add("edName", "Точка обліку");
            this.gridAuto.Columns.Add("edDr", "Напрямок");
            this.gridAuto.Columns.Add("edZn1", "Загальне");
            this.gridAuto.Columns.Add("edZn2", "Пік");
            this.gridAuto.Columns.Add("edZn3", "Напівпік");
            this.gridAuto.Columns.Add("edZn4", "Ніч");
            this.gridAuto.Columns.Add("edFider", "idFiders");
            this.gridAuto.Columns.Add("edDrId", "dr");
            this.gridAuto.Columns.Add("edRcode", "rcode");
            this.gridAuto.Columns[6].Visible = this.gridAuto.Columns[7].Visible = this.gridAuto.Columns[8].Visible = false;
            this.gridAuto.Columns[0].ReadOnly = this.gridAuto.Columns[1].ReadOnly = true;
            this.gridAuto.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.grid_CellBeginEdit);
            this.btPostAutoread.Click += new System.EventHandler(this.btPostAutoread_Click);
            this.tabAuto = NewPage("tabAuto", "Показання", this.gridAuto, NewBar(this.dtAuto, this.clcDr, this.grbSourceTypePokaz, this.cbUseZone, this.edPik, this.edPoluPik, this.edNight, this.btPostAutoread));
            // 
            // tabGr: hourly profile
            // 
            this.dtGr = new System.Windows.Forms.DateTimePicker { Name = "dtGr", Width = 110, Format = System.Windows.Forms.DateTimePickerFormat.Short };
            this.clcDrGr = new ARM.ChannelSelect { Name = "clcDrGr" };
            this.chbMonthGrForecast = new System.Windows.Forms.CheckBox { Name = "chbMonthGrForecast", Text = "Прогноз", AutoSize = true };
            this.cbUseEmpty60 = new System.Windows.Forms.CheckBox { Name = "cbUseEmpty60", Text = "Пусті = 0", AutoSize = true };
            this.cb60Koef = new System.Windows.Forms.CheckBox { Name = "cb60Koef", Text = "З коефіцієнтом", AutoSize = true };
            this.cb25h = new System.Windows.Forms.CheckBox { Name = "cb25h", Text = "25 год", AutoSize = true, Enabled = false };
            this.btPostGr = new System.Windows.Forms.Button { Name = "btPostGr", Text = "Зберегти", Enabled = false, AutoSize = true };
            this.btCancel = new System.Windows.Forms.Button { Name = "btCancel", Text = "Скасувати", Enabled = false, AutoSize = true };
            this.gridGr = NewGrid("gridGr");
            this.gridGr.Columns.Add("edNameGr", "Точка обліку");
            this.gridGr.Columns.Add("edSumGr", "Сума");
            for (int h = 1; h <= 25; h++)
                this.gridGr.Columns.Add("ed" + h, h.ToString());
            this.gridGr.Columns.Add("koef60", "koef");
            this.gridGr.Columns.Add("edFiderGr", "idFiders");
            this.gridGr.Columns["ed25"].Visible = this.gridGr.Columns["koef60"].Visible = this.gridGr.Columns["edFiderGr"].Visible = false;
            this.gridGr.Columns[0].ReadOnly = this.gridGr.Columns[1].ReadOnly = true;
            this.gridGr.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.grid_CellBeginEdit);
            this.btPostGr.Click += new System.EventHandler(this.btPostGr_Click);
            this.tabGr = NewPage("tabGr", "Погодинні", this.gridGr, NewBar(this.dtGr, this.clcDrGr, this.chbMonthGrForecast, this.cbUseEmpty60, this.cb60Koef, this.cb25h, this.btPostGr, this.btCancel));
            // 
            // tabGr30: half-hour profile
            // 
            this.dtGr30 = new System.Windows.Forms.DateTimePicker { Name = "dtGr30", Width = 110, Format = System.Windows.Forms.DateTimePickerFormat.Short };
            this.clcDrGr30 = new ARM.ChannelSelect { Name = "clcDrGr30" };
            this.cbUseEmpty30 = new System.Windows.Forms.CheckBox { Name = "cbUseEmpty30", Text = "Пусті = 0", AutoSize = true };
            this.cb30Koef = new System.Windows.Forms.CheckBox { Name = "cb30Koef", Text = "З коефіцієнтом", AutoSize = true };
            this.cb25h30 = new System.Windows.Forms.CheckBox { Name = "cb25h30", Text = "25 год", AutoSize = true, Enabled = false };
            this.btPostGr30 = new System.Windows.Forms.Button { Name = "btPostGr30", Text = "Зберегти", Enabled = false, AutoSize = true };
            this.btGenerateGr30 = new System.Windows.Forms.Button { Name = "btGenerateGr30", Text = "Нульовий профіль на рік", AutoSize = true };
            this.gridGr30 = NewGrid("gridGr30");
            this.gridGr30.Columns.Add("edNameGr30", "Точка обліку");
            this.gridGr30.Columns.Add("edSumGr30", "Сума");
            for (int h = 1; h <= 48; h++)
                this.gridGr30.Columns.Add("ed" + h + "_30", System.TimeSpan.FromMinutes(h * 30).ToString(@"hh\:mm"));
            this.gridGr30.Columns.Add("ed49_30", "02:30*");
            this.gridGr30.Columns.Add("ed50_30", "03:00*");
            this.gridGr30.Columns.Add("koef30", "koef");
            this.gridGr30.Columns.Add("edFiderGr30", "idFiders");
            this.gridGr30.Columns["ed49_30"].Visible = this.gridGr30.Columns["ed50_30"].Visible = this.gridGr30.Columns["koef30"].Visible = this.gridGr30.Columns["edFiderGr30"].Visible = false;
            this.gridGr30.Columns[0].ReadOnly = this.gridGr30.Columns[1].ReadOnly = true;
            this.gridGr30.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.gridGr30_CellBeginEdit);
            this.gridGr30.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridGr30_CellEndEdit);
            this.btGenerateGr30.Click += new System.EventHandler(this.btGenerateGr30_Click);
            this.btPostGr30.Click += new System.EventHandler(this.btPostGr30_Click);
            this.tabGr30 = NewPage("tabGr30", "Півгодинні", this.gridGr30, NewBar(this.dtGr30, this.clcDrGr30, this.cbUseEmpty30, this.cb30Koef, this.cb25h30, this.btPostGr30, this.btGenerateGr30));
            // 
            // tcPotr: consumption for a period
            // 
            this.dtPotrB = new System.Windows.Forms.DateTimePicker { Name = "dtPotrB", Width = 110, Format = System.Windows.Forms.DateTimePickerFormat.Short };
            this.dtPotrE = new System.Windows.Forms.DateTimePicker { Name = "dtPotrE", Width = 110, Format = System.Windows.Forms.DateTimePickerFormat.Short };
            this.clcDrPotr = new ARM.ChannelSelect { Name = "clcDrPotr" };
            this.cbPotrKoef = new System.Windows.Forms.CheckBox { Name = "cbPotrKoef", Text = "З коефіцієнтом", AutoSize = true };
            this.cbPotrPrognosis = new System.Windows.Forms.CheckBox { Name = "cbPotrPrognosis", Text = "Прогноз", AutoSize = true };
            this.cbPrognosisFillType = new System.Windows.Forms.ComboBox { Name = "cbPrognosisFillType", Width = 150, DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList };
            this.cbPrognosisFillType.Items.AddRange(new object[] { "За фактом тижня", "За наявним прогнозом" });
            this.cbAutoFill = new System.Windows.Forms.CheckBox { Name = "cbAutoFill", Text = "Заповнення", AutoSize = true, Checked = true };
            this.cbPotrFillType = new System.Windows.Forms.ComboBox { Name = "cbPotrFillType", Width = 170, DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList };
            this.cbPotrFillType.Items.AddRange(new object[] { "Рівномірно", "За профілем точки", "За власним профілем", "За профілем тижня", "За планом", "Лише пусті інтервали" });
            this.cbbPotrFillParam = new System.Windows.Forms.ComboBox { Name = "cbbPotrFillParam", Width = 170, DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList };
            this.grbSourceTypeCons = new System.Windows.Forms.GroupBox { Name = "grbSourceTypeCons", Text = "Джерело", Width = 170, Height = 45, Visible = false };
            this.cbbSourceTypeCons = new System.Windows.Forms.ComboBox { Name = "cbbSourceTypeCons", Left = 5, Top = 16, Width = 160, DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList };
            this.grbSourceTypeCons.Controls.Add(this.cbbSourceTypeCons);
            this.chbFixDataPotr = new System.Windows.Forms.CheckBox { Name = "chbFixDataPotr", Text = "Інтелектуальне", AutoSize = true };
            this.chkNedoOblik = new System.Windows.Forms.CheckBox { Name = "chkNedoOblik", Text = "Недооблік", AutoSize = true };
            this.uBH = new System.Windows.Forms.NumericUpDown { Name = "uBH", Width = 40, Maximum = 23 };
            this.uBM = new System.Windows.Forms.NumericUpDown { Name = "uBM", Width = 40, Maximum = 59 };
            this.uEH = new System.Windows.Forms.NumericUpDown { Name = "uEH", Width = 40, Maximum = 23 };
            this.uEM = new System.Windows.Forms.NumericUpDown { Name = "uEM", Width = 40, Maximum = 59 };
            this.uDigits = new System.Windows.Forms.NumericUpDown { Name = "uDigits", Width = 40, Maximum = 6, Value = 3 };
            this.btPostPotr = new System.Windows.Forms.Button { Name = "btPostPotr", Text = "Зберегти", Enabled = false, AutoSize = true };
            this.btnDownloadTemplateConsumption = new System.Windows.Forms.Button { Name = "btnDownloadTemplateConsumption", Text = "Шаблон", AutoSize = true };
            this.gridPotr = NewGrid("gridPotr");
            this.cbAutoFill.CheckedChanged += new System.EventHandler(this.cbAutoFill_CheckedChanged);
            this.gridPotr.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.gridPotr_CellBeginEdit);
            this.btPostPotr.Click += new System.EventHandler(this.btPostPotr_Click);
            this.btnDownloadTemplateConsumption.Click += new System.EventHandler(this.btnDownloadTemplateConsumption_Click);
            this.btImportConsumption = new System.Windows.Forms.Button { Name = "btImportConsumption", Text = "Імпорт", AutoSize = true };
            this.btImportConsumption.Click += new System.EventHandler(this.btImportConsumption_Click);
            this.ofdImport = new System.Windows.Forms.OpenFileDialog { Filter = "*.xlsx|*.xlsx" };
            this.tcPotr = NewPage("tcPotr", "Споживання", this.gridPotr, NewBar(this.dtPotrB, this.dtPotrE, this.clcDrPotr, this.cbPotrKoef, this.cbPotrPrognosis, this.cbPrognosisFillType,
                this.cbAutoFill, this.cbPotrFillType, this.cbbPotrFillParam, this.grbSourceTypeCons, this.chbFixDataPotr, this.chkNedoOblik, this.uBH, this.uBM, this.uEH, this.uEM, this.uDigits, this.btPostPotr, this.btnDownloadTemplateConsumption, this.btImportConsumption));
            // 
            // tabNoBalance: gaps in the profile
            // 
            this.dtB = new System.Windows.Forms.DateTimePicker { Name = "dtB", Width = 110, Format = System.Windows.Forms.DateTimePickerFormat.Short };
            this.dtE = new System.Windows.Forms.DateTimePicker { Name = "dtE", Width = 110, Format = System.Windows.Forms.DateTimePickerFormat.Short };
            this.clcDrTn = new ARM.ChannelSelect { Name = "clcDrTn" };
            this.btFind = new System.Windows.Forms.Button { Name = "btFind", Text = "Пошук", AutoSize = true };
            this.btTnPost = new System.Windows.Forms.Button { Name = "btTnPost", Text = "Зберегти", Enabled = false, AutoSize = true };
            this.grTn = NewGrid("grTn");
            foreach (var c in new[] { "Точка обліку", "Період", "Хвилин", "Значення", "Нове значення", "idFiders", "dr", "dtB", "dtE", "interval" })
                this.grTn.Columns.Add("grTn" + this.grTn.Columns.Count, c);
            for (int c = 0; c < 10; c++)
                this.grTn.Columns[c].ReadOnly = c != 4;
            for (int c = 5; c < 10; c++)
                this.grTn.Columns[c].Visible = false;
            this.dtB.ValueChanged += new System.EventHandler(this.dtB_ValueChanged);
            this.dtE.ValueChanged += new System.EventHandler(this.dtB_ValueChanged);
            this.btFind.Click += new System.EventHandler(this.btFind_Click);
            this.grTn.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.grid_CellBeginEdit);
            this.btTnPost.Click += new System.EventHandler(this.btTnPost_Click);
            this.tabNoBalance = NewPage("tabNoBalance", "Пропуски", this.grTn, NewBar(this.dtB, this.dtE, this.clcDrTn, this.btFind, this.btTnPost));
            // 
            // tabFix: fixing
            // 
            this.FixForm = new ARM.FixForm { Name = "FixForm", Dock = System.Windows.Forms.DockStyle.Fill };
            this.tabFix = NewPage("tabFix", "Фіксація", this.FixForm, NewBar());
            // 
            // TCData
            // 
            this.TCData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TCData.Name = "TCData";
            this.TCData.Pages.AddRange(new ComponentFactory.Krypton.Navigator.KryptonPage[] { this.tabAuto, this.tabGr, this.tabGr30, this.tcPotr, this.tabNoBalance, this.tabFix });
            this.TCData.SelectedPageChanged += new System.EventHandler(this.Data_Changed);
            foreach (var d in new[] { this.dtAuto, this.dtGr, this.dtGr30, this.dtPotrB, this.dtPotrE })
                d.ValueChanged += new System.EventHandler(this.Data_Changed);
            foreach (var c in new[] { this.clcDr, this.clcDrGr, this.clcDrGr30, this.clcDrPotr, this.clcDrTn })
                c.SelectedIndexChanged += new System.EventHandler(this.Data_Changed);
            // 
            // Tree
            // 
            this.Tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Tree.Name = "Tree";
            this.Tree.Visible = false;
            this.Tree.AfterSelect += new System.EventHandler(this.Data_Changed);
            // 
            // split
            // 
            this.split.Dock = System.Windows.Forms.DockStyle.Fill;
            this.split.Name = "split";
            this.split.Size = new System.Drawing.Size(1200, 726);
            this.split.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.split.SplitterDistance = 300;
            this.split.Panel1.Controls.Add(this.Tree);
            this.split.Panel2.Controls.Add(this.TCData);
            // 
            // mainMenu
            // 
            this.mnMassOperations.Name = "mnMassOperations";
            this.mnMassOperations.Text = "Масові операції з лічильниками";
            this.mnMassOperations.Click += new System.EventHandler(this.mnMassOperations_Click);
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.mnMassOperations });
            this.mainMenu.Name = "mainMenu";
            // 
            // sfdTemplate
            // 
            this.sfdTemplate.Filter = "*.xlsx|*.xlsx|*.ods|*.ods|*.*|*.*";
            // 
            // MainW
            // 
            this.ClientSize = new System.Drawing.Size(1200, 750);
            this.Controls.Add(this.split);
            this.Controls.Add(this.mainMenu);
            this.MainMenuStrip = this.mainMenu;
            this.Name = "MainW";
            this.Text = "ecManual";
            this.Load += new System.EventHandler(this.MainW_Load);
        }

        private System.Windows.Forms.MenuStrip mainMenu;
        private System.Windows.Forms.ToolStripMenuItem mnMassOperations;
        private System.Windows.Forms.SplitContainer split;
        private ARM.TreeControl Tree;
        private ComponentFactory.Krypton.Navigator.KryptonNavigator TCData;
        private ComponentFactory.Krypton.Navigator.KryptonPage tabAuto, tabGr, tabGr30, tcPotr, tabNoBalance, tabFix;
        private System.Windows.Forms.DataGridView gridAuto, gridGr, gridGr30, gridPotr, grTn;
        private System.Windows.Forms.DateTimePicker dtAuto, dtGr, dtGr30, dtPotrB, dtPotrE, dtB, dtE;
        private ARM.ChannelSelect clcDr, clcDrGr, clcDrGr30, clcDrPotr, clcDrTn;
        private System.Windows.Forms.GroupBox grbSourceTypePokaz, grbSourceTypeCons;
        private System.Windows.Forms.ComboBox cbbSourceTypePokaz, cbbSourceTypeCons, cbPrognosisFillType, cbPotrFillType, cbbPotrFillParam;
        private System.Windows.Forms.CheckBox cbUseZone, chbMonthGrForecast, cbUseEmpty60, cb60Koef, cb25h, cbUseEmpty30, cb30Koef, cb25h30,
            cbPotrKoef, cbPotrPrognosis, cbAutoFill, chbFixDataPotr, chkNedoOblik;
        private System.Windows.Forms.TextBox edPik, edPoluPik, edNight;
        private System.Windows.Forms.NumericUpDown uBH, uBM, uEH, uEM, uDigits;
        private System.Windows.Forms.Button btPostAutoread, btPostGr, btCancel, btPostGr30, btGenerateGr30, btPostPotr, btnDownloadTemplateConsumption, btImportConsumption, btFind, btTnPost;
        private System.Windows.Forms.OpenFileDialog ofdImport;
        private System.Windows.Forms.SaveFileDialog sfdTemplate;
        private ARM.FixForm FixForm;
    }
}
