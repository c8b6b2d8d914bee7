/*
 * A user control that shows DbScheme records (schemes, groups and projects) in a sorted TreeView.
 * A toolbar adds, edits and deletes them, and drag-and-drop moves one under another. The tree is
 * filled by LoadSchemeTree in the Load event, so LocalDm must be set before the control loads, and
 * a FltType other than All then filters the tree. New items get their ParentRef from
 * GetActiveGroup and are added to the collection from GetActiveSons, so the stored parent and the
 * visible position agree. The drag handlers share state through sourceNode and lastNode.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ARM
{
    public class TreeSchemes : UserControl
    {
        public DM LocalDm { get; set; }

        /// <summary>
        /// The node being dragged. It is set only while DoDragDrop runs in tree_ItemDrag and is
        /// null otherwise.
        /// </summary>
        private SchemeTreeNode sourceNode = null;
        /// <summary>
        /// The node last hovered during a drag, so hover handling runs only when the pointer
        /// reaches a different node.
        /// </summary>
        private SchemeTreeNode lastNode = null;
        public DbScheme.ElemType FltType;

        private TreeView tree;
        private ToolStrip toolStrip;
        private ToolStripButton btEdit;
        private ToolStripButton btDelete;
        public ToolStripSplitButton btAdd;
        public ToolStripMenuItem btNewScheme;
        public ToolStripMenuItem btNewGroup;
        public ToolStripMenuItem btNewProject;
        private Timer timDrop;
        private IContainer components = null;

        /// <summary>
        /// The menu is stored on the tree itself, so TreeSchemes_Load passes it on through
        /// tree.ContextMenuStrip.
        /// </summary>
        public ContextMenuStrip TreeMenu { get => Tree.ContextMenuStrip;
            set { Tree.ContextMenuStrip = value;} }

        public SelectionMode SelectionMode { get; set; }
        public DbScheme.ElemType SelectionType { get; set; }

        public string SelectedSchemes
        {
            get { return LoadSchemeTree.GetSelected(tree); }
            set { LoadSchemeTree.SetSelected(tree, value); }
        }

        public TreeView Tree
        {
            get { return tree; }
        }

        public bool EnebleEditPanel
        {
            get { return toolStrip.Visible; }
            set { toolStrip.Visible = value; }
        }

        /// <summary>
        /// The edit toolbar starts hidden. With NodeSorter assigned, Sorted orders nodes by type
        /// and then by name.
        /// </summary>
        public TreeSchemes()
        {
            InitializeComponent();
            EnebleEditPanel = false;
            this.Tree.TreeViewNodeSorter = new NodeSorter();
            this.Tree.Sorted = true;
            SelectionMode = SelectionMode.None;
            SelectionType = DbScheme.ElemType.Scheme;
            this.tree.AllowDrop = true;
        }

        public event TreeNodeMouseClickEventHandler NodeDoubleClick;
        public event TreeViewEventHandler NodeAfterSelect;

        private void TreeSchemes_Load(object sender, EventArgs e)
        {
            if (LocalDm != null) {
                LoadSchemeTree.LoadTree(tree, LocalDm, tree.ContextMenuStrip, MainVar.ilConfTree, SelectionMode, SelectionType, AllowedSchemes);
                if (FltType != DbScheme.ElemType.All) LoadSchemeTree.FilterTree(tree.Nodes, FltType);
            }
        }

        public string AllowedSchemes { get; set; }

        /// <summary>
        /// Returns the Id of the selected group, or else the Id of the selected node's parent. With
        /// no selection, or with a top-level non-group selected, it returns 0.
        /// </summary>
        public int GetActiveGroup()
        {
            int res = 0;
            if (tree.SelectedNode != null)
            {
                SchemeTreeNode node = tree.SelectedNode as SchemeTreeNode;
                if (node.Scheme.Type == DbScheme.ElemType.Group)
                {
                    res = node.Scheme.Id;
                }
                else if (tree.SelectedNode.Parent !=null)
                {
                    res = (tree.SelectedNode.Parent as SchemeTreeNode).Scheme.Id;
                }
            }
            return res;
        }

        /// <summary>
        /// Mirrors GetActiveGroup: it returns the selected group's children, the selected node's
        /// siblings, or the top-level nodes.
        /// </summary>
        public TreeNodeCollection GetActiveSons()
        {
            if (tree.SelectedNode != null)
            {
                SchemeTreeNode node = tree.SelectedNode as SchemeTreeNode;
                if (node.Scheme.Type == DbScheme.ElemType.Group)
                    return node.Nodes;
                if (tree.SelectedNode.Parent != null)
                    return tree.SelectedNode.Parent.Nodes;
            }
            return tree.Nodes;
        }
        
        /// <summary>
        /// A node is added only when scheme.New returns true. For example, with a scheme selected
        /// inside group 7, ParentRef is 7 and the node joins that group's children.
        /// </summary>
        private void btNewScheme_Click(object sender, EventArgs e)
        {
            DbScheme scheme = new DbScheme()
            {
                Name = "Новая схема",
                ParentRef = GetActiveGroup(),
                Dm = LocalDm,
                Type = DbScheme.ElemType.Scheme
            };
            if (scheme.New(this))
            {
                SchemeTreeNode node = new SchemeTreeNode();
                node.Scheme = scheme;
                node.Init(Tree.ContextMenuStrip, MainVar.ilConfTree);
                GetActiveSons().Add(node);
            }
        }

        private void btNewGroup_Click(object sender, EventArgs e)
        {
            DbScheme scheme = new DbScheme()
            {
                Name = "Новая группа",
                ParentRef = GetActiveGroup(),
                Dm = LocalDm,
                Type = DbScheme.ElemType.Group
            };
            if (scheme.New(this))
            {
                SchemeTreeNode node = new SchemeTreeNode();
                node.Scheme = scheme;
                node.Init(Tree.ContextMenuStrip, MainVar.ilConfTree);
                // A group with ParentRef 0 goes straight to the top level.
                if (scheme.ParentRef != 0) GetActiveSons().Add(node);
                else Tree.Nodes.Add(node);
            }
        }
        
        private void btEdit_Click(object sender, System.EventArgs e)
        {
            if (tree.SelectedNode == null) return;
            DbScheme scheme = (tree.SelectedNode as SchemeTreeNode).Scheme;
            // Init is rerun after a successful edit so the node shows the changed data.
            if (scheme.Edit(this)) (tree.SelectedNode as SchemeTreeNode).Init(Tree.ContextMenuStrip, MainVar.ilConfTree);
        }

        private void btDelete_Click(object sender, System.EventArgs e)
        {
            if(tree.SelectedNode==null) return;
            if (!Msg.ShowQuestion(this, "Вы действительно хотите удалить элемент?", "Подтверждение удаления")) return;
            // A second confirmation is asked when the node has children. Once CommitDelete
            // succeeds, the node and its whole subtree leave the tree.
            if (tree.SelectedNode.Nodes.Count > 0)
                if (!Msg.ShowQuestion(this, "При удалении этого элемента будут удалены все подчиненные, продолжить?", "Подтверждение удаления")) return;
            DbScheme scheme = (tree.SelectedNode as SchemeTreeNode).Scheme;
            if (scheme.CommitDelete()) tree.SelectedNode.Remove();
        }

        private void btAdd_ButtonClick(object sender, EventArgs e)
        {
            // Clicking the main part of the split button opens the same drop-down as its arrow.
            btAdd.DropDown.Show();
        }

        private void tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The node's check box is toggled before NodeDoubleClick is raised.
            e.Node.Checked = !e.Node.Checked;
            if (NodeDoubleClick != null) NodeDoubleClick(sender, e);
        }

        private void btNewProject_Click(object sender, EventArgs e)
        {
            DbScheme scheme = new DbScheme()
            {
                Name = "Новый проект",
                ParentRef = GetActiveGroup(),
                Dm = LocalDm,
                Type = DbScheme.ElemType.Project
            };
            if (scheme.New(this))
            {
                SchemeTreeNode node = new SchemeTreeNode();
                node.Scheme = scheme;
                node.Init(Tree.ContextMenuStrip, MainVar.ilConfTree);
                GetActiveSons().Add(node);
            }
        }

        private void tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (NodeAfterSelect != null) NodeAfterSelect(sender, e);
        }

        private void tree_DragDrop(object sender, DragEventArgs e)
        {
            // The drop stops the hover timer. The target is the node under the drop point,
            // converted from screen to tree coordinates; a drop on empty space moves nothing and
            // only reselects the source.
            timDrop.Enabled = false;
            if (e.Effect != DragDropEffects.Move) return;
            Point targetPoint = tree.PointToClient(new Point(e.X, e.Y));

            SchemeTreeNode targetNode = (SchemeTreeNode)tree.GetNodeAt(targetPoint);
            int idSource = sourceNode.Scheme.Id;

            if (targetNode != null)
            {
                // The source is detached before ParentRef is updated in sc_scheme, and is then
                // added under the target, which is expanded.
                sourceNode.Remove();
                int idTarget = targetNode.Scheme.Id;
                LocalDm.ExecCommand("update sc_scheme set ParentRef={0} where idScheme={1}", idTarget, idSource);
                targetNode.Nodes.Add(sourceNode);
                targetNode.Expand();
                tree.Invalidate();
            }
            tree.SelectedNode = sourceNode;
        }

        private void tree_DragOver(object sender, DragEventArgs e)
        {
            // The effect stays None unless a drag from this tree is active and the pointer is over
            // a node that is neither the source nor its current parent.
            e.Effect = DragDropEffects.None;
            if (sourceNode == null) return;
            Point targetPoint = tree.PointToClient(new Point(e.X, e.Y));
            SchemeTreeNode targetNode = (SchemeTreeNode)tree.GetNodeAt(targetPoint);
            if (targetNode != null)
            {
                bool okToDrop = true;
                if (!(targetNode == sourceNode) && okToDrop) if (!(targetNode == sourceNode.Parent)) e.Effect = DragDropEffects.Move;

                // When the pointer reaches a new node, that node is selected and timDrop is
                // enabled, except when the node is the source itself.
                if (!(targetNode == lastNode))
                {
                    tree.SelectedNode = targetNode;
                    lastNode = targetNode;
                    timDrop.Enabled = !(targetNode== sourceNode);
                }
            }
        }

        /// <summary>
        /// SelectedNode is the node that tree_MouseDown selected on press. DoDragDrop does not
        /// return until the drag ends, so sourceNode stays set for DragOver and DragDrop and is
        /// cleared afterwards.
        /// </summary>
        private void tree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            SchemeTreeNode node = (SchemeTreeNode)tree.SelectedNode;
            lastNode = null;
            sourceNode = node;
            sourceNode.Collapse();
            DoDragDrop(tree.SelectedNode.ToString(), DragDropEffects.Move);
            sourceNode = null;
        }

        private void tree_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // Select node under mouse pointer
                TreeView tree = (TreeView)sender;
                // Selecting on press makes dragging and the context menu act on the node under the
                // pointer; pressing on empty space clears the selection.
                TreeNode node = tree.GetNodeAt(e.Location);
                tree.SelectedNode = node;
            }
            catch { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the tree, the toolbar and the three add-menu items, wires every event handler of
        /// this control, and sets timDrop to a 1000 ms interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TreeSchemes));
            this.tree = new TreeView();
            this.toolStrip = new ToolStrip();
            this.btAdd = new ToolStripSplitButton();
            this.btNewProject = new ToolStripMenuItem();
            this.btNewScheme = new ToolStripMenuItem();
            this.btNewGroup = new ToolStripMenuItem();
            this.btEdit = new ToolStripButton();
            this.btDelete = new ToolStripButton();
            this.timDrop = new Timer(this.components);
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // tree
            // 
            this.tree.CheckBoxes = true;
            this.tree.Dock = DockStyle.Fill;
            this.tree.HideSelection = false;
            this.tree.Indent = 27;
            this.tree.Location = new Point(0, 25);
            this.tree.Name = "tree";
            this.tree.ShowNodeToolTips = true;
            this.tree.Size = new Size(522, 429);
            this.tree.TabIndex = 10;
            this.tree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.tree_NodeMouseDoubleClick);
            this.tree.DragDrop += new DragEventHandler(this.tree_DragDrop);
            this.tree.AfterSelect += new TreeViewEventHandler(this.tree_AfterSelect);
            this.tree.MouseDown += new MouseEventHandler(this.tree_MouseDown);
            this.tree.ItemDrag += new ItemDragEventHandler(this.tree_ItemDrag);
            this.tree.DragOver += new DragEventHandler(this.tree_DragOver);
            // 
            // toolStrip
            // 
            this.toolStrip.Font = new Font("Segoe UI", 9F);
            this.toolStrip.Items.AddRange(new ToolStripItem[] {
                this.btAdd,
                this.btEdit,
                this.btDelete});
            this.toolStrip.Location = new Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new Size(522, 25);
            this.toolStrip.TabIndex = 11;
            this.toolStrip.Text = "toolStrip1";
            // 
            // btAdd
            // 
            this.btAdd.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btAdd.DropDownItems.AddRange(new ToolStripItem[] {
                this.btNewProject,
                this.btNewScheme,
                this.btNewGroup});
            this.btAdd.Image = ((Image)(resources.GetObject("btAdd.Image")));
            this.btAdd.ImageTransparentColor = Color.Magenta;
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new Size(32, 22);
            this.btAdd.Text = "Добавить";
            this.btAdd.ButtonClick += new EventHandler(this.btAdd_ButtonClick);
            // 
            // btNewProject
            // 
            this.btNewProject.Name = "btNewProject";
            this.btNewProject.Size = new Size(114, 22);
            this.btNewProject.Text = "Проект";
            this.btNewProject.Click += new EventHandler(this.btNewProject_Click);
            // 
            // btNewScheme
            // 
            this.btNewScheme.Name = "btNewScheme";
            this.btNewScheme.Size = new Size(114, 22);
            this.btNewScheme.Text = "Схема";
            this.btNewScheme.Click += new EventHandler(this.btNewScheme_Click);
            // 
            // btNewGroup
            // 
            this.btNewGroup.Name = "btNewGroup";
            this.btNewGroup.Size = new Size(114, 22);
            this.btNewGroup.Text = "Группа";
            this.btNewGroup.Click += new EventHandler(this.btNewGroup_Click);
            // 
            // btEdit
            // 
            this.btEdit.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btEdit.Image = ((Image)(resources.GetObject("btEdit.Image")));
            this.btEdit.ImageTransparentColor = Color.Magenta;
            this.btEdit.Name = "btEdit";
            this.btEdit.Size = new Size(23, 22);
            this.btEdit.Text = "Редактировать";
            this.btEdit.Click += new EventHandler(this.btEdit_Click);
            // 
            // btDelete
            // 
            this.btDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.btDelete.Image = ((Image)(resources.GetObject("btDelete.Image")));
            this.btDelete.ImageTransparentColor = Color.Magenta;
            this.btDelete.Name = "btDelete";
            this.btDelete.Size = new Size(23, 22);
            this.btDelete.Text = "Удалить";
            this.btDelete.Click += new EventHandler(this.btDelete_Click);
            // 
            // timDrop
            // 
            this.timDrop.Interval = 1000;
            // 
            // TreeSchemes
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.AutoSize = true;
            this.Controls.Add(this.tree);
            this.Controls.Add(this.toolStrip);
            this.Name = "TreeSchemes";
            this.Size = new Size(522, 454);
            this.Load += new EventHandler(this.TreeSchemes_Load);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Orders nodes by DbScheme.ElemType first, so items of one type stay together in enum
        /// order. Ties are broken by name with an ordinal, case-sensitive comparison, so "B" sorts
        /// before "a".
        /// </summary>
        private class NodeSorter : IComparer
        {
            public int Compare(object x, object y)
            {
                SchemeTreeNode tx = x as SchemeTreeNode;
                SchemeTreeNode ty = y as SchemeTreeNode;

                if (tx.Scheme.Type != ty.Scheme.Type) return tx.Scheme.Type.CompareTo(ty.Scheme.Type);

                return string.Compare(tx.Scheme.Name, ty.Scheme.Name, StringComparison.Ordinal);
            }
        }
    }
}
