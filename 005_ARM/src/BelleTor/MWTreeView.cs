// Stand-in for the MWTreeView multi-select tree view (BelleTor.MWTreeView, MWTreeNodeWrapper):
// a TreeView that keeps a set of selected nodes, highlighted by colour, with the members the
// project calls.
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelleTor
{
    /// <summary>
    /// Выбранный узел и его цвета до выделения
    /// </summary>
    public class MWTreeNodeWrapper
    {
        /// <summary>
        /// The node whose colours were captured; the wrapper is stored as the value in
        /// MWTreeView.SelNodes, keyed by this same node.
        /// </summary>
        public TreeNode Node { get; private set; }
        public Color BackColor { get; private set; }
        public Color ForeColor { get; private set; }

        /// <summary>
        /// Must be built before the node gets highlight colours, or LowlightNode would restore the
        /// highlight; SelectNode keeps that order.
        /// </summary>
        public MWTreeNodeWrapper(TreeNode node)
        {
            Node = node;
            BackColor = node.BackColor;
            ForeColor = node.ForeColor;
        }
    }

    /// <summary>
    /// Дерево с множественным выбором: Ctrl+щелчок добавляет/снимает узел, Shift+щелчок -
    /// диапазон видимых узлов; режимы Classic и NoMulti выбирают один узел
    /// </summary>
    public class MWTreeView : TreeView
    {
        /// <summary>
        /// Keys are TreeNode objects and values their MWTreeNodeWrapper; being a key here is what
        /// counts as selected, and the colours only show it.
        /// </summary>
        private Hashtable selNodes = new Hashtable();
        /// <summary>
        /// Last node passed to SelectNode with sel true; Shift+click ranges start from it, and it
        /// is reset when that node is deselected or the selection is cleared.
        /// </summary>
        private TreeNode selNode;

        public TreeViewMultiSelect MultiSelect { get; set; }

        /// <summary> Выбранные узлы: узел -> MWTreeNodeWrapper </summary>
        public Hashtable SelNodes
        {
            get { return selNodes; }
            // Current nodes get their colours back before the table is replaced, and null becomes
            // an empty table; nodes in the new table are not recoloured here.
            set { ClearSelNodes(); selNodes = value ?? new Hashtable(); }
        }

        public Hashtable CheckedNodes { get; set; } = new Hashtable();

        /// <summary> Последний выбранный узел </summary>
        public TreeNode SelNode
        {
            get { return selNode; }
            set
            {
                // Assigning leaves at most this one node selected; assigning null only clears the
                // selection.
                ClearSelNodes();
                if (value != null) SelectNode(value, true);
            }
        }

        private bool IsMulti
        {
            // Multi-selection is on for every TreeViewMultiSelect value except the four single
            // modes listed.
            get { return MultiSelect != TreeViewMultiSelect.Classic && MultiSelect != TreeViewMultiSelect.NoMulti && MultiSelect != TreeViewMultiSelect.SinglePathToParent && MultiSelect != TreeViewMultiSelect.SinglePathToParents; }
        }

        /// <summary>
        /// Выделить (sel) или снять выделение узла; false - узел не подходит режиму
        /// </summary>
        public bool SelectNode(TreeNode node, bool sel)
        {
            if (node == null) return false;
            if (!sel)
            {
                // Removes the node from the table and restores its colours; returns true even if
                // the node was not selected.
                LowlightNode(node);
                if (selNode == node) selNode = null;
                return true;
            }
            // In a single mode the old selection is dropped first; in a multi mode a node that
            // does not fit the selected ones is refused and nothing changes.
            if (!IsMulti) ClearSelNodes();
            else if (!Fits(node)) return false;
            // An already selected node keeps its wrapper, so its saved colours are not overwritten
            // with highlight colours.
            if (!selNodes.ContainsKey(node))
            {
                selNodes.Add(node, new MWTreeNodeWrapper(node));
                node.BackColor = SystemColors.Highlight;
                node.ForeColor = SystemColors.HighlightText;
            }
            selNode = node;
            // Keeps the base TreeView's SelectedNode in step; the check avoids assigning the same
            // node again.
            if (SelectedNode != node) SelectedNode = node;
            return true;
        }

        // узел подходит режиму множественного выбора по отношению к уже выбранным
        private bool Fits(TreeNode node)
        {
            // Pairwise against every selected node: with an empty table any node fits, and modes
            // not in the switch accept any node.
            foreach (MWTreeNodeWrapper w in selNodes.Values)
            {
                TreeNode n = w.Node;
                bool sameLevel = n.Level == node.Level;
                bool sameBranch = n.Parent == node.Parent;
                switch (MultiSelect)
                {
                    case TreeViewMultiSelect.MultiSameBranchAndLevel:
                        if (!sameBranch || !sameLevel) return false; break;
                    case TreeViewMultiSelect.MultiSameBranch:
                        // Only the top-level ancestor must match, e.g. leaves under two different
                        // parents of one root fit together.
                        if (RootOf(n) != RootOf(node)) return false; break;
                    case TreeViewMultiSelect.MultiSameLevel:
                        if (!sameLevel) return false; break;
                    case TreeViewMultiSelect.MultiPathToParent:
                        if (!OnePath(n, node)) return false; break;
                }
            }
            return true;
        }

        private static TreeNode RootOf(TreeNode n)
        {
            while (n.Parent != null) n = n.Parent;
            return n;
        }

        private static bool OnePath(TreeNode a, TreeNode b)
        {
            // True when one FullPath is a prefix of the other, e.g. "A\B" and "A\B\C".
            return a.FullPath.StartsWith(b.FullPath) || b.FullPath.StartsWith(a.FullPath);
        }

        /// <summary> Снять выделение узла </summary>
        public void LowlightNode(TreeNode node)
        {
            MWTreeNodeWrapper w = node == null ? null : selNodes[node] as MWTreeNodeWrapper;
            if (w == null) return;
            node.BackColor = w.BackColor;
            node.ForeColor = w.ForeColor;
            selNodes.Remove(node);
        }

        public void ClearSelNodes()
        {
            // Keys are copied first because LowlightNode removes entries from the table being
            // walked.
            foreach (TreeNode n in new ArrayList(selNodes.Keys)) LowlightNode(n);
            selNodes.Clear();
            selNode = null;
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            // Only left clicks from one pixel left of the node's bounds onward change the
            // selection, so clicks on the indent or expand glyph leave it alone.
            if (e.Button == MouseButtons.Left && e.Node != null && e.X >= e.Node.Bounds.Left - 1)
            {
                // Ctrl toggles one node, Shift extends from the last selected node, and any other
                // click, or any click in a single mode, leaves only the clicked node selected.
                if (IsMulti && (ModifierKeys & Keys.Control) != 0)
                {
                    if (selNodes.ContainsKey(e.Node)) SelectNode(e.Node, false);
                    else SelectNode(e.Node, true);
                }
                else if (IsMulti && (ModifierKeys & Keys.Shift) != 0 && selNode != null)
                {
                    SelectRange(selNode, e.Node);
                }
                else
                {
                    ClearSelNodes();
                    SelectNode(e.Node, true);
                }
            }
            // The base handler runs after the selection update, so NodeMouseClick subscribers see
            // the new SelNodes.
            base.OnNodeMouseClick(e);
        }

        // все видимые узлы от a до b
        private void SelectRange(TreeNode a, TreeNode b)
        {
            // Orders the ends by screen position so the NextVisibleNode walk goes downward; nodes
            // hidden in collapsed branches are skipped.
            if (a.Bounds.Top > b.Bounds.Top) { TreeNode t = a; a = b; b = t; }
            for (TreeNode n = a; n != null; n = n.NextVisibleNode)
            {
                // Each node still passes the mode check, so nodes that don't fit are left out
                // while the walk goes on.
                SelectNode(n, true);
                if (n == b) break;
            }
        }
    }
}
