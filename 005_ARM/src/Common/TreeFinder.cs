/*
 * Search strip for a TreeView: Enter or the button walks the tree depth-first and selects the next
 * node whose lowercased text contains the query, or a ViewTreeNode whose Serial equals the query
 * read as a number. _lastSearchNode remembers the previous hit so the next click resumes after it.
 * Editing the query resets that cursor. Tree must be set before a search does anything.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace ARM.Common
{
    public partial class TreeFinder : UserControl
    {
        /// <summary>
        /// While set, FindNode skips nodes until it meets this one, then clears it so matching
        /// resumes at the following node.
        /// </summary>
        TreeNode _lastSearchNode = null;

        public TreeView Tree { get; set; }

        /// <summary>
        /// Becomes true after the first hit since the last reset; it picks the "search complete"
        /// message over "not found" when a pass ends.
        /// </summary>
        private bool hasSome = false;
        public TreeFinder()
        {
            InitializeComponent();
            HGFinde.ValuesPrimary.Heading = Properties.CommonResource.cFind;
            btFind.Text = Properties.CommonResource.btSearch;
            BTShowFinde_Click(null, null);
        }

        public bool Collapsed
        {
            get { return HGFinde.Collapsed; }
            set
            {
                HGFinde.Collapsed = value;
                // 23 fits only the header; 55 also shows the search row.
                Height = HGFinde.Collapsed ? 23 : 55;
                BTShowFinde.Type = value ? ComponentFactory.Krypton.Toolkit.PaletteButtonSpecStyle.ArrowDown : ComponentFactory.Krypton.Toolkit.PaletteButtonSpecStyle.ArrowUp;
            }
        }

        void TreeView_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter pressed in the tree repeats the search, but only while the panel is expanded
            // and has text.
            if (Tree != null && !HGFinde.Collapsed && !String.IsNullOrEmpty(edFind.Text) && e.KeyChar == '\r')
                btFind.PerformClick();
        }

        private void BTShowFinde_Click(object sender, EventArgs e)
        {
            this.Height = HGFinde.Collapsed ? 23 : 55;
        }

        private void btFind_Click(object sender, EventArgs e)
        {
            if (Tree != null)
            {
                // Removing before adding keeps one subscription however many times the button is
                // clicked.
                Tree.KeyPress -= new KeyPressEventHandler(TreeView_KeyPress);
                Tree.KeyPress += new KeyPressEventHandler(TreeView_KeyPress);
            }

            if (String.IsNullOrEmpty(edFind.Text) || Tree == null) return;

            if (!FindNode(Tree.Nodes, edFind.Text.ToLower()))
            {
                // A pass that walked past the previous hit has cleared the cursor, so the next
                // click starts again at the first node.
                string message = hasSome ? Properties.CommonResource.mnSearchCompleteMessage : Properties.CommonResource.mnNotFoundErr; 
                MessageBox.Show(message, Properties.CommonResource.cMessage, MessageBoxButtons.OK, MessageBoxIcon.Information);
                btFind.Text = Properties.CommonResource.btSearch;
            }
            else 
            {
                btFind.Text = Properties.CommonResource.btnSearchNext;
                hasSome = true;
                Tree.Focus();
            }
        }

        bool FindNode(TreeNodeCollection Nodes, string FindText)
        {
            foreach (TreeNode node in Nodes)
            {
                long id = -1;

                if (node is ViewTreeNode || node is ConfTreeNode)
                {
                    // Query "42" matches a ViewTreeNode with Serial 42 even if its text lacks
                    // "42"; a non-numeric query leaves -1.
                    if (!long.TryParse(FindText, out id)) id = -1;
                }

                if (_lastSearchNode != null)
                {
                    // The previous hit is not tested again, but its children are, via the
                    // recursive call below.
                    if (_lastSearchNode == node)
                        _lastSearchNode = null;
                }
                else
                {
                    if ((node is ViewTreeNode && ((ViewTreeNode)node).Serial == id) ||
                        node.Text.ToLower().Contains(FindText))
                    {
                        _lastSearchNode = node;
                        // OnFilterMode is true only while the selection changes and is reset
                        // before returning.
                        if (Tree.Parent is TreeControl) (Tree.Parent as TreeControl).OnFilterMode = true;

                        // In multi-select mode the old selection is cleared so only the found node
                        // stays selected.
                        if (Tree is BelleTor.MWTreeView &&
                            (Tree as BelleTor.MWTreeView).MultiSelect == BelleTor.TreeViewMultiSelect.Multi)
                        {
                            (Tree as BelleTor.MWTreeView).ClearSelNodes();
                            (Tree as BelleTor.MWTreeView).SelectNode(node, true);
                            Tree.SelectedNode = node;
                        }
                        else
                        {
                            Tree.SelectedNode = node;
                        }

                        if (Tree.Parent is TreeControl) (Tree.Parent as TreeControl).OnFilterMode = false;
                        return true;
                    }
                }
                // Children are searched before the next sibling.
                if (FindNode(node.Nodes, FindText))
                    return true;
            }
            return false;
        }

        public void ClearLastSearchNode()
        {
            _lastSearchNode = null;
            btFind.Text = Properties.CommonResource.btSearch;
            hasSome = false;
        }

        private void edFind_TextChanged(object sender, EventArgs e)
        {
            ClearLastSearchNode();
        }

        private void edFind_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r') btFind.PerformClick();
        }
    }
}
