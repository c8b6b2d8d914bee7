namespace ARM
{
    partial class DbStatesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DbStatesForm));
            this.gridState = new ComponentFactory.Krypton.Toolkit.KryptonDataGridView();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btAddOn = new System.Windows.Forms.ToolStripButton();
            this.btEditOn = new System.Windows.Forms.ToolStripButton();
            this.btDeleteOn = new System.Windows.Forms.ToolStripButton();
            this.labelState = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.kryptonPanel1 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.kryptonPanel2 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.cbState = new ComponentFactory.Krypton.Toolkit.KryptonComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.gridState)).BeginInit();
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel1)).BeginInit();
            this.kryptonPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel2)).BeginInit();
            this.kryptonPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbState)).BeginInit();
            this.SuspendLayout();
            // 
            // gridState
            // 
            this.gridState.AllowUserToAddRows = false;
            this.gridState.AllowUserToDeleteRows = false;
            this.gridState.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridState.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridState.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.gridState.Location = new System.Drawing.Point(0, 55);
            this.gridState.Name = "gridState";
            this.gridState.RowHeadersWidth = 20;
            this.gridState.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridState.Size = new System.Drawing.Size(641, 412);
            this.gridState.TabIndex = 13;
            this.gridState.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.gridState_CellFormatting);
            // 
            // toolStrip
            // 
            this.toolStrip.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btAddOn,
            this.btEditOn,
            this.btDeleteOn});
            this.toolStrip.Location = new System.Drawing.Point(0, 30);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(641, 25);
            this.toolStrip.TabIndex = 12;
            this.toolStrip.Text = "toolStrip1";
            // 
            // btAddOn
            // 
            this.btAddOn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btAddOn.Image = ((System.Drawing.Image)(resources.GetObject("btAddOn.Image")));
            this.btAddOn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btAddOn.Name = "btAddOn";
            this.btAddOn.Size = new System.Drawing.Size(23, 22);
            this.btAddOn.Tag = "gridState";
            this.btAddOn.Text = "Додати";
            this.btAddOn.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // btEditOn
            // 
            this.btEditOn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btEditOn.Image = ((System.Drawing.Image)(resources.GetObject("btEditOn.Image")));
            this.btEditOn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btEditOn.Name = "btEditOn";
            this.btEditOn.Size = new System.Drawing.Size(23, 22);
            this.btEditOn.Tag = "gridState";
            this.btEditOn.Text = "Редагувати";
            this.btEditOn.Click += new System.EventHandler(this.btEdit_Click);
            // 
            // btDeleteOn
            // 
            this.btDeleteOn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btDeleteOn.Image = ((System.Drawing.Image)(resources.GetObject("btDeleteOn.Image")));
            this.btDeleteOn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btDeleteOn.Name = "btDeleteOn";
            this.btDeleteOn.Size = new System.Drawing.Size(23, 22);
            this.btDeleteOn.Tag = "gridState";
            this.btDeleteOn.Text = "Видалити";
            this.btDeleteOn.Click += new System.EventHandler(this.btDelete_Click);
            // 
            // labelState
            // 
            this.labelState.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelState.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.TitlePanel;
            this.labelState.Location = new System.Drawing.Point(12, 4);
            this.labelState.Name = "labelState";
            this.labelState.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.labelState.Size = new System.Drawing.Size(51, 20);
            this.labelState.StateNormal.ShortText.Font = new System.Drawing.Font("MS Reference Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelState.StateNormal.ShortText.TextH = ComponentFactory.Krypton.Toolkit.PaletteRelativeAlign.Center;
            this.labelState.TabIndex = 2;
            this.labelState.Values.Text = "Стан:";
            // 
            // kryptonPanel1
            // 
            this.kryptonPanel1.Controls.Add(this.gridState);
            this.kryptonPanel1.Controls.Add(this.toolStrip);
            this.kryptonPanel1.Controls.Add(this.kryptonPanel2);
            this.kryptonPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel1.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel1.Name = "kryptonPanel1";
            this.kryptonPanel1.Size = new System.Drawing.Size(641, 467);
            this.kryptonPanel1.TabIndex = 14;
            // 
            // kryptonPanel2
            // 
            this.kryptonPanel2.Controls.Add(this.cbState);
            this.kryptonPanel2.Controls.Add(this.labelState);
            this.kryptonPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.kryptonPanel2.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel2.Name = "kryptonPanel2";
            this.kryptonPanel2.Size = new System.Drawing.Size(641, 30);
            this.kryptonPanel2.TabIndex = 14;
            // 
            // cbState
            // 
            this.cbState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbState.DropDownWidth = 178;
            this.cbState.Location = new System.Drawing.Point(110, 4);
            this.cbState.Name = "cbState";
            this.cbState.Size = new System.Drawing.Size(178, 21);
            this.cbState.TabIndex = 3;
            this.cbState.SelectedValueChanged += new System.EventHandler(this.cbState_SelectedValueChanged);
            // 
            // DbStatesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(641, 467);
            this.Controls.Add(this.kryptonPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DbStatesForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Блокування";
            ((System.ComponentModel.ISupportInitialize)(this.gridState)).EndInit();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel1)).EndInit();
            this.kryptonPanel1.ResumeLayout(false);
            this.kryptonPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel2)).EndInit();
            this.kryptonPanel2.ResumeLayout(false);
            this.kryptonPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbState)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private ComponentFactory.Krypton.Toolkit.KryptonLabel labelState;
        public ComponentFactory.Krypton.Toolkit.KryptonDataGridView gridState;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btAddOn;
        private System.Windows.Forms.ToolStripButton btEditOn;
        private System.Windows.Forms.ToolStripButton btDeleteOn;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel1;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel2;
        private ComponentFactory.Krypton.Toolkit.KryptonComboBox cbState;
    }
}
