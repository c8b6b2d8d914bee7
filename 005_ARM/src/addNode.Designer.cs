namespace ARM
{
    partial class addNode
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.kryptonPanel2 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.TC = new ComponentFactory.Krypton.Navigator.KryptonNavigator();
            this.tsMain = new ComponentFactory.Krypton.Navigator.KryptonPage();
            this.kryptonPanel1 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.grbMain = new ComponentFactory.Krypton.Toolkit.KryptonGroupBox();
            this.lDescr = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.lbName = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.lbNP = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.edName = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.edSort = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.edDescr = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.tsParam = new ComponentFactory.Krypton.Navigator.KryptonPage();
            this.kryptonPanel4 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.grdParam = new ComponentFactory.Krypton.Toolkit.KryptonDataGridView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btSave = new System.Windows.Forms.ToolStripButton();
            this.btCancel = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel2)).BeginInit();
            this.kryptonPanel2.SuspendLayout();
            this.TC.SuspendLayout();
            this.tsMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel1)).BeginInit();
            this.kryptonPanel1.SuspendLayout();
            this.grbMain.SuspendLayout();
            this.tsParam.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel4)).BeginInit();
            this.kryptonPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdParam)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // kryptonPanel2
            // 
            this.kryptonPanel2.Controls.Add(this.TC);
            this.kryptonPanel2.Controls.Add(this.toolStrip1);
            this.kryptonPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel2.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel2.Name = "kryptonPanel2";
            this.kryptonPanel2.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.kryptonPanel2.PanelBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.FormMain;
            this.kryptonPanel2.Size = new System.Drawing.Size(425, 257);
            this.kryptonPanel2.TabIndex = 4;
            // 
            // TC
            // 
            this.TC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TC.Location = new System.Drawing.Point(0, 25);
            this.TC.Pages.AddRange(new ComponentFactory.Krypton.Navigator.KryptonPage[] {
            this.tsMain,
            this.tsParam});
            this.TC.Name = "TC";
            this.TC.SelectedIndex = 0;
            this.TC.Size = new System.Drawing.Size(425, 232);
            this.TC.TabIndex = 29;
            // 
            // tsMain
            // 
            this.tsMain.Controls.Add(this.kryptonPanel1);
            this.tsMain.Location = new System.Drawing.Point(4, 29);
            this.tsMain.Margin = new System.Windows.Forms.Padding(0);
            this.tsMain.Name = "tsMain";
            this.tsMain.Size = new System.Drawing.Size(417, 199);
            this.tsMain.TabIndex = 0;
            this.tsMain.Tag = (object)false;
            this.tsMain.Text = "Основная";
            // 
            // kryptonPanel1
            // 
            this.kryptonPanel1.Controls.Add(this.grbMain);
            this.kryptonPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel1.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel1.Name = "kryptonPanel1";
            this.kryptonPanel1.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.kryptonPanel1.PanelBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.FormMain;
            this.kryptonPanel1.Size = new System.Drawing.Size(417, 199);
            this.kryptonPanel1.TabIndex = 3;
            // 
            // grbMain
            // 
            this.grbMain.Controls.Add(this.lDescr);
            this.grbMain.Controls.Add(this.lbName);
            this.grbMain.Controls.Add(this.lbNP);
            this.grbMain.Controls.Add(this.edName);
            this.grbMain.Controls.Add(this.edSort);
            this.grbMain.Controls.Add(this.edDescr);
            this.grbMain.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(66)))), ((int)(((byte)(139)))));
            this.grbMain.Location = new System.Drawing.Point(8, 3);
            this.grbMain.Name = "grbMain";
            this.grbMain.Size = new System.Drawing.Size(401, 189);
            this.grbMain.TabIndex = 0;
            this.grbMain.TabStop = false;
            this.grbMain.Text = "Основные параметры";
            // 
            // lDescr
            // 
            this.lDescr.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalControl;
            this.lDescr.Location = new System.Drawing.Point(6, 46);
            this.lDescr.Name = "lDescr";
            this.lDescr.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.lDescr.Size = new System.Drawing.Size(67, 20);
            this.lDescr.TabIndex = 38;
            this.lDescr.Text = "Описание";
            this.lDescr.Values.Image = null;
            this.lDescr.Values.Text = "Описание";
            this.lDescr.Visible = false;
            // 
            // lbName
            // 
            this.lbName.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalControl;
            this.lbName.Location = new System.Drawing.Point(6, 19);
            this.lbName.Name = "lbName";
            this.lbName.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.lbName.Size = new System.Drawing.Size(65, 20);
            this.lbName.TabIndex = 37;
            this.lbName.Text = "Название";
            this.lbName.Values.Image = null;
            this.lbName.Values.Text = "Название";
            // 
            // lbNP
            // 
            this.lbNP.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalControl;
            this.lbNP.Location = new System.Drawing.Point(149, 89);
            this.lbNP.Name = "lbNP";
            this.lbNP.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.lbNP.Size = new System.Drawing.Size(47, 20);
            this.lbNP.TabIndex = 36;
            this.lbNP.Text = "№ п/п";
            this.lbNP.Values.Image = null;
            this.lbNP.Values.Text = "№ п/п";
            this.lbNP.Visible = false;
            // 
            // edName
            // 
            this.edName.BackColor = System.Drawing.SystemColors.Window;
            this.edName.InputControlStyle = ComponentFactory.Krypton.Toolkit.InputControlStyle.Standalone;
            this.edName.Location = new System.Drawing.Point(112, 19);
            this.edName.Name = "edName";
            this.edName.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.edName.Size = new System.Drawing.Size(278, 20);
            this.edName.TabIndex = 34;
            // 
            // edSort
            // 
            this.edSort.BackColor = System.Drawing.SystemColors.Window;
            this.edSort.InputControlStyle = ComponentFactory.Krypton.Toolkit.InputControlStyle.Standalone;
            this.edSort.Location = new System.Drawing.Point(227, 89);
            this.edSort.Name = "edSort";
            this.edSort.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.edSort.Size = new System.Drawing.Size(100, 20);
            this.edSort.TabIndex = 33;
            this.edSort.Visible = false;
            // 
            // edDescr
            // 
            this.edDescr.BackColor = System.Drawing.SystemColors.Window;
            this.edDescr.InputControlStyle = ComponentFactory.Krypton.Toolkit.InputControlStyle.Standalone;
            this.edDescr.Location = new System.Drawing.Point(112, 45);
            this.edDescr.Multiline = true;
            this.edDescr.Name = "edDescr";
            this.edDescr.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.edDescr.Size = new System.Drawing.Size(278, 130);
            this.edDescr.TabIndex = 35;
            this.edDescr.Visible = false;
            // 
            // tsParam
            // 
            this.tsParam.Controls.Add(this.kryptonPanel4);
            this.tsParam.Location = new System.Drawing.Point(4, 29);
            this.tsParam.Margin = new System.Windows.Forms.Padding(0);
            this.tsParam.Name = "tsParam";
            this.tsParam.Size = new System.Drawing.Size(417, 199);
            this.tsParam.TabIndex = 1;
            this.tsParam.Tag = (object)false;
            this.tsParam.Text = "Доп. параметры";
            // 
            // kryptonPanel4
            // 
            this.kryptonPanel4.Controls.Add(this.grdParam);
            this.kryptonPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel4.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel4.Name = "kryptonPanel4";
            this.kryptonPanel4.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.kryptonPanel4.PanelBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.FormMain;
            this.kryptonPanel4.Size = new System.Drawing.Size(417, 199);
            this.kryptonPanel4.TabIndex = 25;
            // 
            // grdParam
            // 
            this.grdParam.AllowUserToAddRows = false;
            this.grdParam.AllowUserToDeleteRows = false;
            this.grdParam.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdParam.GridStyles.Style = ComponentFactory.Krypton.Toolkit.DataGridViewStyle.List;
            this.grdParam.GridStyles.StyleBackground = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.ControlClient;
            this.grdParam.GridStyles.StyleColumn = ComponentFactory.Krypton.Toolkit.GridStyle.List;
            this.grdParam.GridStyles.StyleDataCells = ComponentFactory.Krypton.Toolkit.GridStyle.List;
            this.grdParam.GridStyles.StyleRow = ComponentFactory.Krypton.Toolkit.GridStyle.List;
            this.grdParam.Location = new System.Drawing.Point(0, 0);
            this.grdParam.Name = "grdParam";
            this.grdParam.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.grdParam.RowHeadersWidth = 20;
            this.grdParam.RowTemplate.Height = 29;
            this.grdParam.Size = new System.Drawing.Size(417, 199);
            this.grdParam.StateCommon.BackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.ControlClient;
            this.grdParam.TabIndex = 83;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btSave,
            this.btCancel});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(425, 25);
            this.toolStrip1.TabIndex = 30;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btSave
            // 
            this.btSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btSave.Image = global::ARM.Properties.Resources.save16;
            this.btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btSave.Name = "btSave";
            this.btSave.Size = new System.Drawing.Size(23, 22);
            this.btSave.Text = "Сохранить";
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // btCancel
            // 
            this.btCancel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btCancel.Image = global::ARM.Properties.Resources.cancel16;
            this.btCancel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(23, 22);
            this.btCancel.Text = "Отмена";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // addNode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(425, 257);
            this.Controls.Add(this.kryptonPanel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "addNode";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Добавление элемента";
            this.Load += new System.EventHandler(this.formLoad);
            this.Shown += new System.EventHandler(this.addNode_Shown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.addNode_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel2)).EndInit();
            this.kryptonPanel2.ResumeLayout(false);
            this.kryptonPanel2.PerformLayout();
            this.TC.ResumeLayout(false);
            this.tsMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel1)).EndInit();
            this.kryptonPanel1.ResumeLayout(false);
            this.grbMain.ResumeLayout(false);
            this.grbMain.PerformLayout();
            this.tsParam.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel4)).EndInit();
            this.kryptonPanel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdParam)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel2;
        private ComponentFactory.Krypton.Navigator.KryptonNavigator TC;
        private ComponentFactory.Krypton.Navigator.KryptonPage tsMain;
        private ComponentFactory.Krypton.Navigator.KryptonPage tsParam;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel4;
        private ComponentFactory.Krypton.Toolkit.KryptonDataGridView grdParam;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btSave;
        private System.Windows.Forms.ToolStripButton btCancel;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel1;
        private ComponentFactory.Krypton.Toolkit.KryptonGroupBox grbMain;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lDescr;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lbName;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lbNP;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox edName;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox edSort;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox edDescr;
    }
}
