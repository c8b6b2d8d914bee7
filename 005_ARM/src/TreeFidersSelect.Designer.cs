namespace ARM
{
    
    partial class TreeFidersSelect
    {
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel1;
        private ComponentFactory.Krypton.Toolkit.KryptonButton btOK;
        private ComponentFactory.Krypton.Toolkit.KryptonButton btCancel;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel panMain;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel3;
        private ARM.Common.SchemeSelect schemeSelect;
        private ComponentFactory.Krypton.Toolkit.KryptonHeaderGroup hgrFidersSelect;
        private ARM.Common.TreeFinder trfFidersSelect;
        private ARM.Common.SortButton sortBtn;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lCapt;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel panDop;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox cbAll;
        public ARM.TreeControl Tree;
        private System.Windows.Forms.ContextMenuStrip mnNode;
        private System.Windows.Forms.ToolStripMenuItem pmnRefresh;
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeFidersSelect));
            this.kryptonPanel1 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.panMain = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.lCapt = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.panDop = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.cbAll = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.hgrFidersSelect = new ComponentFactory.Krypton.Toolkit.KryptonHeaderGroup();
            this.kryptonPanel3 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.btOK = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.btCancel = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.mnNode = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pmnRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.Tree = new ARM.TreeControl();
            this.trfFidersSelect = new ARM.Common.TreeFinder();
            this.sortBtn = new ARM.Common.SortButton();
            this.schemeSelect = new ARM.Common.SchemeSelect();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnClearChecked = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel1)).BeginInit();
            this.kryptonPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panMain)).BeginInit();
            this.panMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panDop)).BeginInit();
            this.panDop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hgrFidersSelect)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hgrFidersSelect.Panel)).BeginInit();
            this.hgrFidersSelect.Panel.SuspendLayout();
            this.hgrFidersSelect.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel3)).BeginInit();
            this.kryptonPanel3.SuspendLayout();
            this.mnNode.SuspendLayout();
            this.SuspendLayout();
            // 
            // kryptonPanel1
            // 
            this.kryptonPanel1.Controls.Add(this.panMain);
            this.kryptonPanel1.Controls.Add(this.kryptonPanel3);
            this.kryptonPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel1.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel1.Name = "kryptonPanel1";
            this.kryptonPanel1.PanelBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.FormMain;
            this.kryptonPanel1.Size = new System.Drawing.Size(403, 470);
            this.kryptonPanel1.TabIndex = 0;
            // 
            // panMain
            // 
            this.panMain.Controls.Add(this.Tree);
            this.panMain.Controls.Add(this.lCapt);
            this.panMain.Controls.Add(this.panDop);
            this.panMain.Controls.Add(this.hgrFidersSelect);
            this.panMain.Controls.Add(this.schemeSelect);
            this.panMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panMain.Location = new System.Drawing.Point(0, 0);
            this.panMain.Name = "panMain";
            this.panMain.PanelBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.ControlClient;
            this.panMain.Size = new System.Drawing.Size(403, 429);
            this.panMain.TabIndex = 3;
            // 
            // lCapt
            // 
            this.lCapt.Dock = System.Windows.Forms.DockStyle.Top;
            this.lCapt.Location = new System.Drawing.Point(0, 77);
            this.lCapt.Name = "lCapt";
            this.lCapt.Size = new System.Drawing.Size(403, 20);
            this.lCapt.StateNormal.ShortText.ImageStyle = ComponentFactory.Krypton.Toolkit.PaletteImageStyle.Stretch;
            this.lCapt.StateNormal.ShortText.TextH = ComponentFactory.Krypton.Toolkit.PaletteRelativeAlign.Center;
            this.lCapt.StateNormal.ShortText.Trim = ComponentFactory.Krypton.Toolkit.PaletteTextTrim.Inherit;
            this.lCapt.TabIndex = 38;
            this.lCapt.Values.Text = "Выберите точки учета";
            // 
            // panDop
            // 
            this.panDop.Controls.Add(this.cbAll);
            this.panDop.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panDop.Location = new System.Drawing.Point(0, 406);
            this.panDop.Name = "panDop";
            this.panDop.Size = new System.Drawing.Size(403, 23);
            this.panDop.TabIndex = 40;
            this.panDop.Visible = false;
            // 
            // cbAll
            // 
            this.cbAll.Location = new System.Drawing.Point(62, 2);
            this.cbAll.Name = "cbAll";
            this.cbAll.Size = new System.Drawing.Size(43, 20);
            this.cbAll.TabIndex = 0;
            this.cbAll.Values.Text = "Все";
            this.cbAll.CheckedChanged += new System.EventHandler(this.cbAll_CheckedChanged);
            // 
            // hgrFidersSelect
            // 
            this.hgrFidersSelect.AutoSize = true;
            this.hgrFidersSelect.Dock = System.Windows.Forms.DockStyle.Top;
            this.hgrFidersSelect.GroupBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.FormMain;
            this.hgrFidersSelect.HeaderVisiblePrimary = false;
            this.hgrFidersSelect.HeaderVisibleSecondary = false;
            this.hgrFidersSelect.Location = new System.Drawing.Point(0, 52);
            this.hgrFidersSelect.Margin = new System.Windows.Forms.Padding(0);
            this.hgrFidersSelect.Name = "hgrFidersSelect";
            // 
            // hgrFidersSelect.Panel
            // 
            this.hgrFidersSelect.Panel.Controls.Add(this.trfFidersSelect);
            this.hgrFidersSelect.Panel.Controls.Add(this.sortBtn);
            this.hgrFidersSelect.Size = new System.Drawing.Size(403, 25);
            this.hgrFidersSelect.TabIndex = 37;
            this.hgrFidersSelect.ValuesPrimary.Heading = " ";
            this.hgrFidersSelect.ValuesPrimary.Image = ((System.Drawing.Image)(resources.GetObject("hgrFidersSelect.ValuesPrimary.Image")));
            this.hgrFidersSelect.ValuesSecondary.Heading = " ";
            // 
            // kryptonPanel3
            // 
            this.kryptonPanel3.Controls.Add(this.btOK);
            this.kryptonPanel3.Controls.Add(this.btCancel);
            this.kryptonPanel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.kryptonPanel3.Location = new System.Drawing.Point(0, 429);
            this.kryptonPanel3.Name = "kryptonPanel3";
            this.kryptonPanel3.PanelBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.ControlClient;
            this.kryptonPanel3.Size = new System.Drawing.Size(403, 41);
            this.kryptonPanel3.TabIndex = 5;
            // 
            // btOK
            // 
            this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btOK.Location = new System.Drawing.Point(200, 9);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(90, 25);
            this.btOK.TabIndex = 2;
            this.btOK.Values.Image = ((System.Drawing.Image)(resources.GetObject("btOK.Values.Image")));
            this.btOK.Values.Text = "Выбрать";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(301, 9);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(90, 25);
            this.btCancel.TabIndex = 1;
            this.btCancel.Values.Image = ((System.Drawing.Image)(resources.GetObject("btCancel.Values.Image")));
            this.btCancel.Values.Text = "Отмена";
            // 
            // mnNode
            // 
            this.mnNode.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.mnNode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pmnRefresh,
            this.toolStripMenuItem1,
            this.mnClearChecked});
            this.mnNode.Name = "shinaMenu";
            this.mnNode.Size = new System.Drawing.Size(181, 76);
            // 
            // pmnRefresh
            // 
            this.pmnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("pmnRefresh.Image")));
            this.pmnRefresh.Name = "pmnRefresh";
            this.pmnRefresh.Size = new System.Drawing.Size(180, 22);
            this.pmnRefresh.Text = "Оновити";
            this.pmnRefresh.Click += new System.EventHandler(this.pmnRefresh_Click);
            // 
            // Tree
            // 
            this.Tree.AllowNodeDragDrop = false;
            this.Tree.BackColor = System.Drawing.Color.Transparent;
            this.Tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Tree.FilterNodes = null;
            this.Tree.Location = new System.Drawing.Point(0, 97);
            this.Tree.Name = "Tree";
            this.Tree.NodeHintText = "";
            this.Tree.OnFilterMode = false;
            this.Tree.SelectedNode = null;
            this.Tree.SelectType = ARM.TreeControl.eSelectType.None;
            this.Tree.ShowFilter = false;
            this.Tree.Size = new System.Drawing.Size(403, 309);
            this.Tree.sortBtn = null;
            this.Tree.TabIndex = 42;
            this.Tree.TreeDM = null;
            this.Tree.Type = ARM.TreeControl.eTreeType.ConfTree;
            this.Tree.UseMultiSelect = false;
            // 
            // trfFidersSelect
            // 
            this.trfFidersSelect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.trfFidersSelect.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.trfFidersSelect.Collapsed = true;
            this.trfFidersSelect.Location = new System.Drawing.Point(-1, -1);
            this.trfFidersSelect.Name = "trfFidersSelect";
            this.trfFidersSelect.Size = new System.Drawing.Size(377, 23);
            this.trfFidersSelect.TabIndex = 31;
            this.trfFidersSelect.Tree = null;
            // 
            // sortBtn
            // 
            this.sortBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.sortBtn.Location = new System.Drawing.Point(376, 0);
            this.sortBtn.Margin = new System.Windows.Forms.Padding(0);
            this.sortBtn.Name = "sortBtn";
            this.sortBtn.Size = new System.Drawing.Size(26, 22);
            this.sortBtn.SortOrder = ARM.TreeSortOrder.Number;
            this.sortBtn.TabIndex = 30;
            this.sortBtn.BtnSortClickEvent += new System.EventHandler(this.sortBtn_BtnSortClickEvent);
            // 
            // schemeSelect
            // 
            this.schemeSelect.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.schemeSelect.Collapsed = false;
            this.schemeSelect.Dock = System.Windows.Forms.DockStyle.Top;
            this.schemeSelect.Location = new System.Drawing.Point(0, 0);
            this.schemeSelect.Name = "schemeSelect";
            this.schemeSelect.SelectedIndex = -1;
            this.schemeSelect.SelectedValue = 0;
            this.schemeSelect.Size = new System.Drawing.Size(403, 52);
            this.schemeSelect.TabIndex = 14;
            this.schemeSelect.CbbChangeIndexEvent += new System.EventHandler(this.schemeSelect_CbbChangeIndexEvent);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(177, 6);
            // 
            // mnClearChecked
            // 
            this.mnClearChecked.Name = "mnClearChecked";
            this.mnClearChecked.Size = new System.Drawing.Size(180, 22);
            this.mnClearChecked.Text = "Зняти всі";
            this.mnClearChecked.Click += new System.EventHandler(this.mnClearChecked_Click);
            // 
            // TreeFidersSelect
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(403, 470);
            this.Controls.Add(this.kryptonPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TreeFidersSelect";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "s";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.TreeFidersSelect_FormClosed);
            this.Load += new System.EventHandler(this.TreeFidersSelect_Load);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel1)).EndInit();
            this.kryptonPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panMain)).EndInit();
            this.panMain.ResumeLayout(false);
            this.panMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panDop)).EndInit();
            this.panDop.ResumeLayout(false);
            this.panDop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hgrFidersSelect.Panel)).EndInit();
            this.hgrFidersSelect.Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.hgrFidersSelect)).EndInit();
            this.hgrFidersSelect.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel3)).EndInit();
            this.kryptonPanel3.ResumeLayout(false);
            this.mnNode.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mnClearChecked;
    }
}
