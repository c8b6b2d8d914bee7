/*
 * A WinForms dialog that either picks schemes or projects from a TreeSchemes tree or names and
 * saves a new element into it. The constructor configures the tree from its arguments, and
 * EditMode decides which flow the OK button runs. In the picking flow the chosen node is checked
 * against SelectionType. In the saving flow CheckSaving either reuses a same-named sibling or
 * inserts a new DbScheme. Callers read the outcome after the dialog closes through SelectedNode,
 * CheckedNode or Checked.
 */
using ComponentFactory.Krypton.Toolkit;
using System;
using System.Windows.Forms;

namespace ARM
{
    public class TreeSchemesSelect : KryptonForm
    {
        private readonly DM localDm;
        private readonly EditMode editMode;

        /// <summary>
        /// The node the dialog hands back: set by a valid pick in single-selection mode, or by
        /// CheckSaving to an existing node or to a new one that is not in the tree.
        /// </summary>
        private SchemeTreeNode nodeForSave;

        private KryptonPanel kryptonPanel3;
        private KryptonButton btOK;
        private KryptonButton btCancel;
        private KryptonPanel kryptonPanel19;
        private TreeSchemes TreeControl;
        private KryptonPanel panName;
        internal KryptonTextBox edName;
        private KryptonLabel lName;
        private ContextMenuStrip SchemeMenu;
        private ToolStripMenuItem mnSchemeHistory;
        private System.ComponentModel.IContainer components = null;

        public string Checked{
            get{
                return TreeControl.SelectedSchemes;
            }
            set{
                TreeControl.SelectedSchemes = value;
            }
        }

        /// <summary>
        /// In Saving mode only nodeForSave is returned, even if the tree still has a selection.
        /// Otherwise the tree's live selection wins, and nodeForSave is the fallback once the tree
        /// has lost it.
        /// </summary>
        public SchemeTreeNode SelectedNode
        {
            get
            {
                if (editMode == EditMode.Saving)
                    return nodeForSave;
                else 
                   return TreeControl.Tree.SelectedNode as SchemeTreeNode ?? nodeForSave;
            }
            set
            {
                TreeControl.Tree.SelectedNode = value;
            }
        }

        /// <summary>
        /// Searches the whole tree depth-first and returns the first node whose check box is set,
        /// or null if none is.
        /// </summary>
        public SchemeTreeNode CheckedNode
        {
            get
            {
                return GetFirstChecked(TreeControl.Tree.Nodes);
            }
        }

        public TreeSchemesSelect(DM dm, SelectionMode mode, string selectedItems, EditMode eMode, DbScheme.ElemType selectType, string sName, bool showSchemeHistory): this(dm, mode, selectedItems, eMode, selectType, sName, showSchemeHistory, "")
        {

        }
        /// <summary>
        /// Passes ElemType.All as the filter type, so the shorter overloads place no type filter on
        /// the tree.
        /// </summary>
        public TreeSchemesSelect(DM dm,SelectionMode mode,string selectedItems,EditMode eMode, DbScheme.ElemType selectType, string sName,bool showSchemeHistory, string allowedSchemes):this(dm, mode, selectedItems, eMode, selectType, sName,showSchemeHistory, allowedSchemes, DbScheme.ElemType.All)
        {
        }
        public TreeSchemesSelect(DM dm,SelectionMode mode,string selectedItems,EditMode eMode,DbScheme.ElemType selectType,string sName,bool showSchemeHistory,
            string allowedSchemes,DbScheme.ElemType fltType)
        {
            // InitializeComponent must run first because every later line touches its controls,
            // and SetLang must come before the Saving branch so the Save caption and title are not
            // overwritten by the defaults.
            InitializeComponent();
            SetLang();
            editMode = eMode;
            localDm = dm;
            TreeControl.LocalDm = dm;
            TreeControl.SelectionMode = mode;
            TreeControl.SelectedSchemes = selectedItems;
            // The tree's edit panel is enabled for both Saving and Full, and only Disable turns it
            // off.
            TreeControl.EnebleEditPanel = editMode != EditMode.Disable;
            TreeControl.SelectionType = selectType;
            TreeControl.AllowedSchemes = allowedSchemes;
            TreeControl.FltType = fltType;
            if (showSchemeHistory)
                TreeControl.TreeMenu = SchemeMenu;

            if (editMode == EditMode.Saving)
            {
                btOK.Text = ARM.Properties.CommonResource.btSave;
                if (selectType == DbScheme.ElemType.Project)
                    Text = "Зберегти проект";
                else
                    Text = "Зберегти схему";
                panName.Visible = true;
                edName.Text = sName;
                edName.Focus();
                // While saving, the new-project and new-scheme buttons are hidden, so the only way
                // to create an element is through the name box.
                TreeControl.btNewProject.Visible = false;
                TreeControl.btNewScheme.Visible = false;
            }

        }

        private void SetLang()
        {
            Text = ARM.Properties.CommonResource.cOpen;
            lName.Text = ARM.Properties.CommonResource.cName;
            btOK.Text = ARM.Properties.CommonResource.btApply;
            btCancel.Text = ARM.Properties.CommonResource.btCancel;
        }

        /// <summary>
        /// Pre-order walk: a checked parent is returned before any of its checked children are
        /// visited.
        /// </summary>
        private SchemeTreeNode GetFirstChecked(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.Checked)
                    return n as SchemeTreeNode;
                var child = GetFirstChecked(n.Nodes);
                if (child != null)
                    return child;
            }
            return null;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // Cancel is the default result, so every early return below leaves the dialog
            // reporting Cancel until a valid choice sets OK.
            DialogResult = DialogResult.Cancel;
            if (TreeControl.SelectionMode == SelectionMode.One)
            {
                if (editMode == EditMode.Saving)
                {
                    CheckSaving(TreeControl.Tree.SelectedNode);
                    return;
                }
                else
                {

                    if (TreeControl.Tree.SelectedNode == null)
                    {
                        Msg.ShowMessage(this, "Нічого не вибрано. Потрібно вибрати елемент!", ARM.Properties.CommonResource.cError, MessageBoxIcon.Warning);
                        return;
                    }
                    
                    SchemeTreeNode n = TreeControl.Tree.SelectedNode as SchemeTreeNode;
                    DbScheme.ElemType sT = TreeControl.SelectionType;

                    // With NotGroup any non-group type passes. With any other SelectionType the
                    // node's type must match exactly: for example, SelectionType Project and a
                    // Scheme node shows the type error.
                    if (n.Scheme.Type == DbScheme.ElemType.Group && sT == DbScheme.ElemType.NotGroup)
                    {
                        Err.ShowError(ARM.Properties.CommonResource.cError, "Заборонено вибирати групи");
                        return;                        
                    }
                    else if (n.Scheme.Type != sT && sT != DbScheme.ElemType.NotGroup)
                    {
                        Err.ShowError(ARM.Properties.CommonResource.cError, string.Format("Дозволено вибирати лише елементи з типом '{0}'", sT));
                        return;
                    }

                    // Mono's tree forgets its selected node when the dialog closes
                    nodeForSave = n;
                    DialogResult = DialogResult.OK;
                }
            }
            else
                if (TreeControl.SelectionMode == SelectionMode.MultiSimple && CheckedNode == null)
                DialogResult = DialogResult.Cancel;
                else
                DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Проверка перед сохранением и сохранение если все нормально
        /// </summary>
        /// <param name="node"></param>
        private void CheckSaving(TreeNode node)
        {
            string name = edName.Text.Trim();
            if (string.IsNullOrEmpty(name))
            {
                Err.ShowError("Ім'я нового елемента не введено.Введіть ім'я!", ARM.Properties.CommonResource.mDataSaveErr);
                return;
            }
            // Chooses where the new element goes. With no selection it goes to the root with
            // parentRef 0. For a selected non-group it goes beside that node under its ParentRef.
            // For a selected group with Id 12 it goes inside that group, with parentRef 12 and the
            // group's children as the collection checked for duplicates.
            int parentRef = node == null ? 0 : (node as SchemeTreeNode).Scheme.ParentRef;
            TreeNodeCollection comparedNodes = (node == null || node.Parent == null) ? TreeControl.Tree.Nodes : node.Parent.Nodes;
            if (node != null && (node as SchemeTreeNode).Scheme.Type == DbScheme.ElemType.Group)
            {
                parentRef = (node as SchemeTreeNode).Scheme.Id;
                comparedNodes = node.Nodes;
            }
            // A duplicate needs the same type and exactly the same name, so the comparison is
            // case-sensitive. Declining the replace question returns without closing, so the user
            // can edit the name.
            foreach (SchemeTreeNode n in comparedNodes)
                if (n.Scheme.Type == TreeControl.SelectionType && n.Scheme.Name == name)
                {
                    if (Msg.ShowQuestion(this, "Елемент із заданим ім'ям вже існує, замінити?", ARM.Properties.CommonResource.txtSave))
                    {
                        nodeForSave = n;
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    return;
                }
            DbScheme newScheme = new DbScheme() { Denom = DbScheme.ElemType2Denom(TreeControl.SelectionType), Dm = localDm, Name = name, ParentRef = parentRef };
            // The element is written through CommitInsert before the dialog closes, so a later
            // Cancel cannot undo it.
            newScheme.CommitInsert();
            nodeForSave = new SchemeTreeNode();
            nodeForSave.Scheme = newScheme;
            DialogResult = DialogResult.OK;
            Close();

        }

        private void TreeControl_NodeDoubleClick_1(object sender, TreeNodeMouseClickEventArgs e)
        {
            // A double-click on a non-group node runs the same validation as pressing OK, while a
            // double-click on a group does not.
            if ((e.Node as SchemeTreeNode).Scheme.Type!=DbScheme.ElemType.Group)
                btOK_Click(sender, e);
        }

        private void TreeControl_NodeAfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selecting a node of the target type while saving copies its name into the box, so OK
            // then leads to the replace question.
            if (editMode == EditMode.Saving)
            {
                DbScheme.ElemType et = (e.Node as SchemeTreeNode).Scheme.Type;
                if (et == TreeControl.SelectionType)
                    edName.Text = e.Node.Text;
            }
        }

        private void SchemeMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The menu's opening is cancelled on every attempt, so the history menu never appears
            // even when it is attached to the tree.
            e.Cancel = true;
        }

        private void mnSchemeHistory_Click(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order in which the panel adds its docked controls matters: the button bar sits
        /// lowest, the hidden name panel above it, and the tree fills the space that is left.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeSchemesSelect));
            this.kryptonPanel3 = new KryptonPanel();
            this.btOK = new KryptonButton();
            this.btCancel = new KryptonButton();
            this.kryptonPanel19 = new KryptonPanel();
            this.panName = new KryptonPanel();
            this.edName = new KryptonTextBox();
            this.lName = new KryptonLabel();
            this.SchemeMenu = new ContextMenuStrip(this.components);
            this.mnSchemeHistory = new ToolStripMenuItem();
            this.TreeControl = new TreeSchemes();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel3)).BeginInit();
            this.kryptonPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel19)).BeginInit();
            this.kryptonPanel19.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panName)).BeginInit();
            this.panName.SuspendLayout();
            this.SchemeMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // kryptonPanel3
            // 
            this.kryptonPanel3.Controls.Add(this.btOK);
            this.kryptonPanel3.Controls.Add(this.btCancel);
            this.kryptonPanel3.Dock = DockStyle.Bottom;
            this.kryptonPanel3.Location = new System.Drawing.Point(0, 410);
            this.kryptonPanel3.Name = "kryptonPanel3";
            this.kryptonPanel3.PanelBackStyle = (PaletteBackStyle)50;
            this.kryptonPanel3.Size = new System.Drawing.Size(390, 41);
            this.kryptonPanel3.TabIndex = 5;
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(67, 9);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(117, 25);
            this.btOK.TabIndex = 2;
            this.btOK.Values.Image = ((System.Drawing.Image)(resources.GetObject("btOK.Values.Image")));
            this.btOK.Values.Text = "Обрати";
            this.btOK.Click += new EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(203, 9);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(117, 25);
            this.btCancel.TabIndex = 1;
            this.btCancel.Values.Image = ((System.Drawing.Image)(resources.GetObject("btCancel.Values.Image")));
            this.btCancel.Values.Text = "Відмінити";
            // 
            // kryptonPanel19
            // 
            this.kryptonPanel19.Controls.Add(this.TreeControl);
            this.kryptonPanel19.Controls.Add(this.panName);
            this.kryptonPanel19.Controls.Add(this.kryptonPanel3);
            this.kryptonPanel19.Dock = DockStyle.Fill;
            this.kryptonPanel19.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel19.Name = "kryptonPanel19";
            this.kryptonPanel19.PanelBackStyle = (PaletteBackStyle)50;
            this.kryptonPanel19.Size = new System.Drawing.Size(390, 451);
            this.kryptonPanel19.TabIndex = 3;
            // 
            // panName
            // 
            this.panName.Controls.Add(this.edName);
            this.panName.Controls.Add(this.lName);
            this.panName.Dock = DockStyle.Bottom;
            this.panName.Location = new System.Drawing.Point(0, 375);
            this.panName.Name = "panName";
            this.panName.PanelBackStyle = (PaletteBackStyle)50;
            this.panName.Size = new System.Drawing.Size(390, 35);
            this.panName.TabIndex = 10;
            this.panName.Visible = false;
            // 
            // edName
            // 
            this.edName.Location = new System.Drawing.Point(85, 7);
            this.edName.MaxLength = 250;
            this.edName.Name = "edName";
            this.edName.Size = new System.Drawing.Size(208, 23);
            this.edName.TabIndex = 0;
            // 
            // lName
            // 
            this.lName.Location = new System.Drawing.Point(12, 8);
            this.lName.Name = "lName";
            this.lName.Size = new System.Drawing.Size(44, 20);
            this.lName.TabIndex = 1;
            this.lName.Values.Text = "Назва";
            // 
            // SchemeMenu
            // 
            this.SchemeMenu.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.SchemeMenu.Items.AddRange(new ToolStripItem[] {
            this.mnSchemeHistory});
            this.SchemeMenu.Name = "SchemeMenu";
            this.SchemeMenu.Size = new System.Drawing.Size(181, 48);
            this.SchemeMenu.Opening += new System.ComponentModel.CancelEventHandler(this.SchemeMenu_Opening);
            // 
            // mnSchemeHistory
            // 
            this.mnSchemeHistory.Image = ARM.Properties.Resources.history16;
            this.mnSchemeHistory.Name = "mnSchemeHistory";
            this.mnSchemeHistory.Size = new System.Drawing.Size(180, 22);
            this.mnSchemeHistory.Text = "Історія схеми";
            this.mnSchemeHistory.Click += new EventHandler(this.mnSchemeHistory_Click);
            // 
            // TreeControl
            // 
            this.TreeControl.AllowedSchemes = null;
            this.TreeControl.AutoSize = true;
            this.TreeControl.Dock = DockStyle.Fill;
            this.TreeControl.EnebleEditPanel = false;
            this.TreeControl.LocalDm = null;
            this.TreeControl.Location = new System.Drawing.Point(0, 0);
            this.TreeControl.Name = "TreeControl";
            this.TreeControl.SelectedSchemes = "";
            this.TreeControl.SelectionMode = SelectionMode.MultiSimple;
            this.TreeControl.SelectionType = DbScheme.ElemType.Scheme;
            this.TreeControl.Size = new System.Drawing.Size(390, 375);
            this.TreeControl.TabIndex = 9;
            this.TreeControl.TreeMenu = null;
            this.TreeControl.NodeDoubleClick += new TreeNodeMouseClickEventHandler(this.TreeControl_NodeDoubleClick_1);
            this.TreeControl.NodeAfterSelect += new TreeViewEventHandler(this.TreeControl_NodeAfterSelect);
            // 
            // TreeSchemesSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(390, 451);
            this.Controls.Add(this.kryptonPanel19);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "TreeSchemesSelect";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Вибір схеми або проекту";
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel3)).EndInit();
            this.kryptonPanel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel19)).EndInit();
            this.kryptonPanel19.ResumeLayout(false);
            this.kryptonPanel19.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panName)).EndInit();
            this.panName.ResumeLayout(false);
            this.panName.PerformLayout();
            this.SchemeMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public enum EditMode
        {
            /// <summary>
            /// Disables the tree's edit panel and runs the plain picking flow.
            /// </summary>
            Disable,
            /// <summary>
            /// Shows the name panel and turns OK into a Save button that runs CheckSaving.
            /// </summary>
            Saving,
            /// <summary>
            /// Picking flow with the tree's edit panel enabled.
            /// </summary>
            Full
        }
    }
}
