namespace ARM
{
    partial class TreeControl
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeControl));
            this.timDrop = new System.Windows.Forms.Timer(this.components);
            this.split = new System.Windows.Forms.Splitter();
            this.tree = new BelleTor.MWTreeView();
            this.pFilter = new ARM.Common.ParamFilter();
            this.SuspendLayout();
            // 
            // timDrop
            // 
            this.timDrop.Interval = 1000;
            this.timDrop.Tick += new System.EventHandler(this.timDrop_Tick);
            // 
            // split
            // 
            this.split.Dock = System.Windows.Forms.DockStyle.Top;
            this.split.Location = new System.Drawing.Point(0, 24);
            this.split.MinSize = 70;
            this.split.Name = "split";
            this.split.Size = new System.Drawing.Size(263, 2);
            this.split.TabIndex = 40;
            this.split.TabStop = false;
            this.split.Visible = false;
            this.split.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.split_SplitterMoved);
            // 
            // tree
            // 
            this.tree.CheckedNodes = ((System.Collections.Hashtable)(resources.GetObject("tree.CheckedNodes")));
            this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tree.HideSelection = false;
            this.tree.Indent = 27;
            this.tree.ItemHeight = 24;
            this.tree.Location = new System.Drawing.Point(0, 26);
            this.tree.MultiSelect = BelleTor.TreeViewMultiSelect.Classic;
            this.tree.Name = "tree";
            this.tree.PathSeparator = "/";
            this.tree.SelNodes = ((System.Collections.Hashtable)(resources.GetObject("tree.SelNodes")));
            this.tree.ShowNodeToolTips = true;
            this.tree.Size = new System.Drawing.Size(263, 337);
            this.tree.TabIndex = 38;
            this.tree.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_BeforeCheck);
            this.tree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterCheck);
            this.tree.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_BeforeCollapse);
            this.tree.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterCollapse);
            this.tree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_BeforeExpand);
            this.tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterSelect);
            this.tree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tree_NodeMouseClick);
            this.tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tree_MouseDown);
            // 
            // pFilter
            // 
            this.pFilter.BackColor = System.Drawing.Color.Transparent;
            this.pFilter.Collapsed = true;
            this.pFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.pFilter.Location = new System.Drawing.Point(0, 0);
            this.pFilter.Name = "pFilter";
            this.pFilter.ShowSortButton = true;
            this.pFilter.Size = new System.Drawing.Size(263, 24);
            this.pFilter.TabIndex = 39;
            this.pFilter.SizeChanged += new System.EventHandler(this.pFilter_SizeChanged);
            // 
            // TreeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tree);
            this.Controls.Add(this.split);
            this.Controls.Add(this.pFilter);
            this.Name = "TreeControl";
            this.Size = new System.Drawing.Size(263, 363);
            this.Load += new System.EventHandler(this.TreeControl_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private BelleTor.MWTreeView tree;
        private System.Windows.Forms.Timer timDrop;
        private ARM.Common.ParamFilter pFilter;
        private System.Windows.Forms.Splitter split;
    }
}
