namespace ARM.Common
{
    partial class TreeFinder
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeFinder));
            this.HGFinde = new ComponentFactory.Krypton.Toolkit.KryptonHeaderGroup();
            this.BTShowFinde = new ComponentFactory.Krypton.Toolkit.ButtonSpecHeaderGroup();
            this.kryptonPanel12 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.kryptonPanel14 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.btFind = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.kryptonPanel15 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.edFind = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.HGFinde)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.HGFinde.Panel)).BeginInit();
            this.HGFinde.Panel.SuspendLayout();
            this.HGFinde.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel12)).BeginInit();
            this.kryptonPanel12.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel14)).BeginInit();
            this.kryptonPanel14.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel15)).BeginInit();
            this.kryptonPanel15.SuspendLayout();
            this.SuspendLayout();
            // 
            // HGFinde
            // 
            this.HGFinde.ButtonSpecs.AddRange(new ComponentFactory.Krypton.Toolkit.ButtonSpecHeaderGroup[] {
            this.BTShowFinde});
            this.HGFinde.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HGFinde.HeaderVisibleSecondary = false;
            this.HGFinde.Location = new System.Drawing.Point(0, 0);
            this.HGFinde.Name = "HGFinde";
            // 
            // HGFinde.Panel
            // 
            this.HGFinde.Panel.Controls.Add(this.kryptonPanel12);
            this.HGFinde.Size = new System.Drawing.Size(518, 55);
            this.HGFinde.StateDisabled.HeaderPrimary.Content.ShortText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.HGFinde.StateNormal.HeaderPrimary.Content.ShortText.Font = new System.Drawing.Font("Times New Roman", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.HGFinde.TabIndex = 4;
            this.HGFinde.ValuesPrimary.Heading = global::ARM.Properties.CommonResource.cSearch;
            this.HGFinde.ValuesPrimary.Image = ((System.Drawing.Image)(resources.GetObject("HGFinde.ValuesPrimary.Image")));
            // 
            // BTShowFinde
            // 
            this.BTShowFinde.Type = ComponentFactory.Krypton.Toolkit.PaletteButtonSpecStyle.ArrowDown;
            this.BTShowFinde.UniqueName = "5DA101E852084AD95DA101E852084AD9";
            this.BTShowFinde.Click += new System.EventHandler(this.BTShowFinde_Click);
            // 
            // kryptonPanel12
            // 
            this.kryptonPanel12.Controls.Add(this.kryptonPanel14);
            this.kryptonPanel12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel12.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel12.Name = "kryptonPanel12";
            this.kryptonPanel12.Size = new System.Drawing.Size(516, 31);
            this.kryptonPanel12.TabIndex = 0;
            // 
            // kryptonPanel14
            // 
            this.kryptonPanel14.Controls.Add(this.btFind);
            this.kryptonPanel14.Controls.Add(this.kryptonPanel15);
            this.kryptonPanel14.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel14.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel14.Name = "kryptonPanel14";
            this.kryptonPanel14.Padding = new System.Windows.Forms.Padding(5);
            this.kryptonPanel14.Size = new System.Drawing.Size(516, 31);
            this.kryptonPanel14.TabIndex = 32;
            // 
            // btFind
            // 
            this.btFind.Location = new System.Drawing.Point(5, 3);
            this.btFind.Name = "btFind";
            this.btFind.Size = new System.Drawing.Size(57, 25);
            this.btFind.TabIndex = 33;
            this.btFind.Values.Text = "Искать";
            this.btFind.Click += new System.EventHandler(this.btFind_Click);
            // 
            // kryptonPanel15
            // 
            this.kryptonPanel15.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.kryptonPanel15.Controls.Add(this.edFind);
            this.kryptonPanel15.Location = new System.Drawing.Point(62, 4);
            this.kryptonPanel15.Name = "kryptonPanel15";
            this.kryptonPanel15.Padding = new System.Windows.Forms.Padding(1);
            this.kryptonPanel15.Size = new System.Drawing.Size(449, 24);
            this.kryptonPanel15.TabIndex = 33;
            // 
            // edFind
            // 
            this.edFind.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edFind.Location = new System.Drawing.Point(1, 1);
            this.edFind.Name = "edFind";
            this.edFind.Size = new System.Drawing.Size(447, 23);
            this.edFind.TabIndex = 0;
            this.edFind.TextChanged += new System.EventHandler(this.edFind_TextChanged);
            this.edFind.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edFind_KeyPress);
            // 
            // TreeFinder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.HGFinde);
            this.Name = "TreeFinder";
            this.Size = new System.Drawing.Size(518, 55);
            ((System.ComponentModel.ISupportInitialize)(this.HGFinde.Panel)).EndInit();
            this.HGFinde.Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.HGFinde)).EndInit();
            this.HGFinde.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel12)).EndInit();
            this.kryptonPanel12.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel14)).EndInit();
            this.kryptonPanel14.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel15)).EndInit();
            this.kryptonPanel15.ResumeLayout(false);
            this.kryptonPanel15.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private ComponentFactory.Krypton.Toolkit.KryptonHeaderGroup HGFinde;
        private ComponentFactory.Krypton.Toolkit.ButtonSpecHeaderGroup BTShowFinde;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel12;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel14;
        private ComponentFactory.Krypton.Toolkit.KryptonButton btFind;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel15;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox edFind;
    }
}
