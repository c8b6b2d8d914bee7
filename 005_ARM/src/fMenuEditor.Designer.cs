namespace ARM
{
  partial class fMenuEditor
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fMenuEditor));
      this.grImg = new ComponentFactory.Krypton.Toolkit.KryptonDataGridView();
      this.id = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.elRef = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.val = new System.Windows.Forms.DataGridViewComboBoxColumn();
      this.fVal = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.img = new System.Windows.Forms.DataGridViewImageColumn();
      this.menuTree = new ComponentFactory.Krypton.Toolkit.KryptonTreeView();
      this.edDenom = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
      this.kryptonLabel3 = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
      this.leftPan = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.btNewGroup = new System.Windows.Forms.ToolStripButton();
      this.btNewItem = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.btEditTreeNode = new System.Windows.Forms.ToolStripButton();
      this.btDelTreeNode = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.btLibExport = new System.Windows.Forms.ToolStripButton();
      this.btLibImport = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.btObjEditor = new System.Windows.Forms.ToolStripButton();
      this.RightPan = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
      this.p2 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
      this.sControl = new ARM.SchemeControl();
      this.picInDB = new System.Windows.Forms.PictureBox();
      this.kryptonBorderEdge1 = new ComponentFactory.Krypton.Toolkit.KryptonBorderEdge();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.btNewImg = new System.Windows.Forms.ToolStripButton();
      this.btEditImg = new System.Windows.Forms.ToolStripButton();
      this.btDelImg = new System.Windows.Forms.ToolStripButton();
      ((System.ComponentModel.ISupportInitialize)(this.grImg)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.leftPan)).BeginInit();
      this.leftPan.SuspendLayout();
      this.toolStrip.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.RightPan)).BeginInit();
      this.RightPan.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.p2)).BeginInit();
      this.p2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.picInDB)).BeginInit();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // grImg
      //
      this.grImg.AllowUserToAddRows = false;
      this.grImg.AllowUserToDeleteRows = false;
      this.grImg.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.id,
            this.elRef,
            this.val,
            this.fVal,
            this.img});
      this.grImg.Dock = System.Windows.Forms.DockStyle.Top;
      this.grImg.Location = new System.Drawing.Point(0, 25);
      this.grImg.Name = "grImg";
      this.grImg.ReadOnly = true;
      this.grImg.RowHeadersWidth = 22;
      this.grImg.RowTemplate.Height = 44;
      this.grImg.Size = new System.Drawing.Size(341, 177);
      this.grImg.TabIndex = 10;
      this.grImg.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.grImg_DataError);
      this.grImg.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.grImg_RowEnter);
      // 
      // id
      //
      this.id.DataPropertyName = "idImage";
      this.id.HeaderText = "id";
      this.id.Name = "id";
      this.id.ReadOnly = true;
      this.id.Visible = false;
      // 
      // elRef
      //
      this.elRef.DataPropertyName = "ElementRef";
      this.elRef.HeaderText = "elRef";
      this.elRef.Name = "elRef";
      this.elRef.ReadOnly = true;
      this.elRef.Visible = false;
      // 
      // val
      //
      this.val.DataPropertyName = "val";
      this.val.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
      this.val.HeaderText = "Тип";
      this.val.Name = "val";
      this.val.ReadOnly = true;
      this.val.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.val.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
      this.val.Width = 130;
      // 
      // fVal
      //
      this.fVal.DataPropertyName = "val";
      this.fVal.HeaderText = "Знач.";
      this.fVal.Name = "fVal";
      this.fVal.ReadOnly = true;
      this.fVal.Width = 40;
      // 
      // img
      //
      this.img.DataPropertyName = "img";
      this.img.HeaderText = "Зображення";
      this.img.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Zoom;
      this.img.Name = "img";
      this.img.ReadOnly = true;
      this.img.Width = 120;
      // 
      // menuTree
      //
      this.menuTree.Dock = System.Windows.Forms.DockStyle.Fill;
      this.menuTree.Location = new System.Drawing.Point(0, 25);
      this.menuTree.Name = "menuTree";
      this.menuTree.Size = new System.Drawing.Size(271, 418);
      this.menuTree.TabIndex = 9;
      this.menuTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.menuTree_AfterSelect);
      // 
      // edDenom
      //
      this.edDenom.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
      this.edDenom.Location = new System.Drawing.Point(114, 14);
      this.edDenom.Name = "edDenom";
      this.edDenom.Size = new System.Drawing.Size(120, 23);
      this.edDenom.TabIndex = 8;
      // 
      // kryptonLabel3
      //
      this.kryptonLabel3.Location = new System.Drawing.Point(31, 13);
      this.kryptonLabel3.Name = "kryptonLabel3";
      this.kryptonLabel3.Size = new System.Drawing.Size(88, 36);
      this.kryptonLabel3.TabIndex = 7;
      this.kryptonLabel3.Values.Text = "Деном \r\n(назва файлу)";
      // 
      // leftPan
      //
      this.leftPan.Controls.Add(this.menuTree);
      this.leftPan.Controls.Add(this.toolStrip);
      this.leftPan.Dock = System.Windows.Forms.DockStyle.Left;
      this.leftPan.Location = new System.Drawing.Point(0, 0);
      this.leftPan.Name = "leftPan";
      this.leftPan.Size = new System.Drawing.Size(271, 443);
      this.leftPan.TabIndex = 16;
      // 
      // toolStrip
      //
      this.toolStrip.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btNewGroup,
            this.btNewItem,
            this.toolStripSeparator2,
            this.btEditTreeNode,
            this.btDelTreeNode,
            this.toolStripSeparator1,
            this.btLibExport,
            this.btLibImport,
            this.toolStripSeparator3,
            this.btObjEditor});
      this.toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
      this.toolStrip.Location = new System.Drawing.Point(0, 0);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.Size = new System.Drawing.Size(271, 25);
      this.toolStrip.TabIndex = 16;
      this.toolStrip.Text = "toolStrip";
      // 
      // btNewGroup
      //
      this.btNewGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btNewGroup.Image = global::ARM.Properties.Resources.add_folder16;
      this.btNewGroup.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btNewGroup.Name = "btNewGroup";
      this.btNewGroup.Size = new System.Drawing.Size(23, 22);
      this.btNewGroup.Text = "Нова група";
      this.btNewGroup.Click += new System.EventHandler(this.btNewGroup_Click);
      // 
      // btNewItem
      //
      this.btNewItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btNewItem.Image = global::ARM.Properties.Resources.new16;
      this.btNewItem.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btNewItem.Name = "btNewItem";
      this.btNewItem.Size = new System.Drawing.Size(23, 22);
      this.btNewItem.Text = "Новий елемент";
      this.btNewItem.Click += new System.EventHandler(this.btNewItem_Click);
      // 
      // toolStripSeparator2
      //
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
      // 
      // btEditTreeNode
      //
      this.btEditTreeNode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btEditTreeNode.Image = global::ARM.Properties.Resources.edit16;
      this.btEditTreeNode.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btEditTreeNode.Name = "btEditTreeNode";
      this.btEditTreeNode.Size = new System.Drawing.Size(23, 22);
      this.btEditTreeNode.Text = "Редагувати вузол";
      this.btEditTreeNode.Click += new System.EventHandler(this.btEditTreeNode_Click);
      // 
      // btDelTreeNode
      //
      this.btDelTreeNode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btDelTreeNode.Image = global::ARM.Properties.Resources.delete16_2;
      this.btDelTreeNode.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btDelTreeNode.Name = "btDelTreeNode";
      this.btDelTreeNode.Size = new System.Drawing.Size(23, 22);
      this.btDelTreeNode.Text = "Видалити вузол";
      this.btDelTreeNode.Click += new System.EventHandler(this.btDelTreeNode_Click);
      // 
      // toolStripSeparator1
      //
      this.toolStripSeparator1.AutoSize = false;
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(20, 25);
      // 
      // btLibExport
      //
      this.btLibExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btLibExport.Image = global::ARM.Properties.Resources.export16;
      this.btLibExport.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btLibExport.Name = "btLibExport";
      this.btLibExport.Size = new System.Drawing.Size(23, 22);
      this.btLibExport.Text = "Експорт бібліотеки елементів";
      this.btLibExport.Click += new System.EventHandler(this.btLibExport_Click);
      // 
      // btLibImport
      //
      this.btLibImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btLibImport.Image = global::ARM.Properties.Resources.import16;
      this.btLibImport.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btLibImport.Name = "btLibImport";
      this.btLibImport.Size = new System.Drawing.Size(23, 22);
      this.btLibImport.Text = "Імпорт бібліотеки елементів";
      this.btLibImport.Click += new System.EventHandler(this.btLibImport_Click);
      // 
      // toolStripSeparator3
      //
      this.toolStripSeparator3.AutoSize = false;
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(20, 25);
      // 
      // btObjEditor
      //
      this.btObjEditor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btObjEditor.Image = global::ARM.Properties.Resources.objects16;
      this.btObjEditor.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btObjEditor.Name = "btObjEditor";
      this.btObjEditor.Size = new System.Drawing.Size(23, 22);
      this.btObjEditor.Text = "Редактор  об'єктів користувача";
      this.btObjEditor.Click += new System.EventHandler(this.btObjEditor_Click);
      // 
      // RightPan
      //
      this.RightPan.Controls.Add(this.p2);
      this.RightPan.Controls.Add(this.kryptonBorderEdge1);
      this.RightPan.Controls.Add(this.grImg);
      this.RightPan.Controls.Add(this.toolStrip1);
      this.RightPan.Dock = System.Windows.Forms.DockStyle.Fill;
      this.RightPan.Location = new System.Drawing.Point(271, 0);
      this.RightPan.Name = "RightPan";
      this.RightPan.Size = new System.Drawing.Size(341, 443);
      this.RightPan.TabIndex = 17;
      // 
      // p2
      //
      this.p2.Controls.Add(this.edDenom);
      this.p2.Controls.Add(this.sControl);
      this.p2.Controls.Add(this.kryptonLabel3);
      this.p2.Controls.Add(this.picInDB);
      this.p2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.p2.Location = new System.Drawing.Point(0, 203);
      this.p2.Name = "p2";
      this.p2.Size = new System.Drawing.Size(341, 240);
      this.p2.TabIndex = 20;
      // 
      // sControl
      //
      this.sControl.A4 = true;
      this.sControl.Active = false;
      this.sControl.AllowDrop = true;
      this.sControl.BackColor = System.Drawing.SystemColors.Control;
      this.sControl.BackGroundColor = System.Drawing.SystemColors.Control;
      this.sControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.sControl.CanResize = true;
      this.sControl.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
      this.sControl.dx = 0;
      this.sControl.dy = 0;
      this.sControl.Frozen = false;
      this.sControl.HistoryDate = new System.DateTime(0L);
      this.sControl.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
      this.sControl.IsEmbedded = false;
      this.sControl.Location = new System.Drawing.Point(103, 58);
      this.sControl.Name = "sControl";
      this.sControl.RefreshInterval = 1000;
      this.sControl.SchemeName = "noName";
      this.sControl.SchemeSize = new System.Drawing.Size(175, 170);
      this.sControl.SchemeType = ARM.eSchemeType.None;
      this.sControl.ShowDebug = false;
      this.sControl.ShowTransparant = true;
      this.sControl.Size = new System.Drawing.Size(175, 170);
      this.sControl.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
      this.sControl.TabIndex = 19;
      this.sControl.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
      this.sControl.Visible = false;
      this.sControl.Zoom = 1F;
      // 
      // picInDB
      //
      this.picInDB.BackColor = System.Drawing.Color.Transparent;
      this.picInDB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.picInDB.Location = new System.Drawing.Point(83, 55);
      this.picInDB.Name = "picInDB";
      this.picInDB.Size = new System.Drawing.Size(170, 170);
      this.picInDB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.picInDB.TabIndex = 0;
      this.picInDB.TabStop = false;
      // 
      // kryptonBorderEdge1
      //
      this.kryptonBorderEdge1.Dock = System.Windows.Forms.DockStyle.Top;
      this.kryptonBorderEdge1.Location = new System.Drawing.Point(0, 202);
      this.kryptonBorderEdge1.Name = "kryptonBorderEdge1";
      this.kryptonBorderEdge1.Size = new System.Drawing.Size(341, 1);
      this.kryptonBorderEdge1.Text = "kryptonBorderEdge1";
      // 
      // toolStrip1
      //
      this.toolStrip1.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btNewImg,
            this.btEditImg,
            this.btDelImg});
      this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
      this.toolStrip1.Location = new System.Drawing.Point(0, 0);
      this.toolStrip1.Name = "toolStrip1";
      this.toolStrip1.Size = new System.Drawing.Size(341, 25);
      this.toolStrip1.TabIndex = 17;
      this.toolStrip1.Text = "toolStrip1";
      // 
      // btNewImg
      //
      this.btNewImg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btNewImg.Image = ((System.Drawing.Image)(resources.GetObject("btNewImg.Image")));
      this.btNewImg.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btNewImg.Name = "btNewImg";
      this.btNewImg.Size = new System.Drawing.Size(23, 22);
      this.btNewImg.Text = "Додати зображення";
      this.btNewImg.Click += new System.EventHandler(this.btAdd_Click);
      // 
      // btEditImg
      //
      this.btEditImg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btEditImg.Image = global::ARM.Properties.Resources.edit16;
      this.btEditImg.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btEditImg.Name = "btEditImg";
      this.btEditImg.Size = new System.Drawing.Size(23, 22);
      this.btEditImg.Text = "Редагувати зображення";
      this.btEditImg.Click += new System.EventHandler(this.btEdit_Click);
      // 
      // btDelImg
      //
      this.btDelImg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.btDelImg.Image = global::ARM.Properties.Resources.delete16_2;
      this.btDelImg.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.btDelImg.Name = "btDelImg";
      this.btDelImg.Size = new System.Drawing.Size(23, 22);
      this.btDelImg.Text = "Видалити зображення";
      this.btDelImg.Click += new System.EventHandler(this.btDel_Click);
      // 
      // fMenuEditor
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(612, 443);
      this.Controls.Add(this.RightPan);
      this.Controls.Add(this.leftPan);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "fMenuEditor";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Редактор бібліотеки об\'єктів";
      this.Load += new System.EventHandler(this.menuForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.grImg)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.leftPan)).EndInit();
      this.leftPan.ResumeLayout(false);
      this.leftPan.PerformLayout();
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.RightPan)).EndInit();
      this.RightPan.ResumeLayout(false);
      this.RightPan.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.p2)).EndInit();
      this.p2.ResumeLayout(false);
      this.p2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.picInDB)).EndInit();
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private ComponentFactory.Krypton.Toolkit.KryptonLabel kryptonLabel3;
    private System.Windows.Forms.PictureBox picInDB;
    private ComponentFactory.Krypton.Toolkit.KryptonTextBox edDenom;
    private ComponentFactory.Krypton.Toolkit.KryptonTreeView menuTree;
    private ComponentFactory.Krypton.Toolkit.KryptonDataGridView grImg;
    private ComponentFactory.Krypton.Toolkit.KryptonPanel leftPan;
    private ComponentFactory.Krypton.Toolkit.KryptonPanel RightPan;
    protected System.Windows.Forms.ToolStrip toolStrip;
    private System.Windows.Forms.ToolStripButton btNewGroup;
    private System.Windows.Forms.ToolStripButton btNewItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripButton btEditTreeNode;
    private System.Windows.Forms.ToolStripButton btDelTreeNode;
    protected System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton btNewImg;
    private System.Windows.Forms.ToolStripButton btEditImg;
    private System.Windows.Forms.ToolStripButton btDelImg;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton btLibExport;
    private System.Windows.Forms.ToolStripButton btLibImport;
    private ComponentFactory.Krypton.Toolkit.KryptonBorderEdge kryptonBorderEdge1;
    private SchemeControl sControl;
    private ComponentFactory.Krypton.Toolkit.KryptonPanel p2;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripButton btObjEditor;
    private System.Windows.Forms.DataGridViewTextBoxColumn id;
    private System.Windows.Forms.DataGridViewTextBoxColumn elRef;
    private System.Windows.Forms.DataGridViewComboBoxColumn val;
    private System.Windows.Forms.DataGridViewTextBoxColumn fVal;
    private System.Windows.Forms.DataGridViewImageColumn img;
  }
}
