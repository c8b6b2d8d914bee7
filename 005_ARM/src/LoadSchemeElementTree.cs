/*
 * Fills a TreeView with the elements of one SchemeControl. A root node named "-1" shows the
 * scheme's name, the parentless elements sit beneath it with their descendants loaded depth-first,
 * and each ElementLink is then placed under its parent's node with the son's node moved beneath
 * the link. LoadTree drives both passes, loadTreeFromPoint recurses through GetChields, and
 * addNode creates and attaches every node. Link placement finds nodes by Name, using element
 * indexes as text, so it runs only after all element nodes exist.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ARM
{
    public static class LoadSchemeElementTree
    {

        public static void LoadTree(TreeView treeView, DM dm, ContextMenuStrip pMenu, ImageList ilTree, SelectionMode mode, SchemeControl scheme)
        {
            treeView.Tag = null;
            treeView.Nodes.Clear();
            treeView.ImageList = ilTree;
            treeView.CheckBoxes = true;
            // Removing the handler first stops repeated loads of the same TreeView from attaching
            // it twice. None and One turn checkboxes off, and any other mode apart from
            // MultiSimple keeps them without the handler.
            treeView.AfterCheck -= StateChecker.ConfTree_AfterCheck;
            if (mode == SelectionMode.MultiSimple) treeView.AfterCheck += StateChecker.ConfTree_AfterCheck;
            else if (mode == SelectionMode.None) treeView.CheckBoxes = false;
            else if (mode == SelectionMode.One)
            {
                treeView.CheckBoxes = false;
            }
            // Any exception ends the load silently and keeps the nodes already added.
            try
            {
                ElementTreeNode node = new ElementTreeNode {Name = "-1", Text = scheme.SchemeName, scheme = scheme };
                treeView.Nodes.Add(node);

                for (var index = 0; index < scheme.s.List.Count; index++)
                {
                    var item = scheme.s.List[index];
                    if (item is ElementLink) continue;
                    Ele parent = (Ele) item;
                    // Parentless elements go under the root together with their subtree. An
                    // element whose first parent is in the list is not added by this loop. An
                    // element whose first parent is missing has Parents cleared on the element
                    // itself and is added alone, without its children.
                    if (!(parent.Parents != null && parent.Parents.Count > 0))
                    {
                        ElementTreeNode newNode = addNode(dm, treeView, pMenu, ilTree, scheme, parent, node);
                        loadTreeFromPoint(dm, treeView, pMenu, scheme, parent, ilTree, newNode);
                    }
                    else if (!scheme.s.List.Contains(parent.Parents[0]))
                    {
                        parent.Parents = null;
                        addNode(dm, treeView, pMenu, ilTree, scheme, parent, node);
                    }
                }
                // Links are taken from ListEle, not List. For a link whose parent has index 3, the
                // node named "3" is searched at every depth, the link goes under the first match,
                // and the node named by the son's index is detached and re-added under the link. A
                // link whose parent node is not found is skipped.
                foreach (ElementLink link in scheme.s.ListEle.FindAll(x =>  x is ElementLink))
                {
                    string paretIndex = scheme.s.GetElementIndex(link.Parent).ToString();
                    TreeNode[] nodes = treeView.Nodes.Find(paretIndex, true);
                    if (nodes.Length > 0)
                    {
                        ElementTreeNode linkNode = addNode(dm, treeView, pMenu, ilTree, scheme, link, nodes[0]);
                        string index = scheme.s.GetElementIndex(link.Son).ToString();
                        TreeNode[] toDelete = treeView.Nodes.Find(index, true);
                        if (toDelete.Length>0)
                        {
                            toDelete[0].Parent.Nodes.Remove(toDelete[0]);
                            linkNode.Nodes.Add(toDelete[0]);
                        }
                    }

                }

            }
            catch {}
        }

        /// <summary>
        /// Recurses into a child only when GetChields reports children for it, so leaves end the
        /// descent.
        /// </summary>
        private static void loadTreeFromPoint(DM dm, TreeView tree, ContextMenuStrip pMenu, SchemeControl scheme, Ele ele, ImageList ilConfTree, ElementTreeNode parentNode)
        {
            List<Ele> chields = scheme.s.GetChields(ele);
            if (chields.Count > 0)
            {
                foreach (Ele chield in chields)
                {
                    ElementTreeNode node = addNode(dm, tree, pMenu, ilConfTree, scheme, chield, parentNode);
                    if (node.scheme.s.GetChields(node.ele).Count > 0) loadTreeFromPoint(dm, tree, pMenu, scheme, chield, ilConfTree, node);
                }
            }
        }

        /// <summary>
        /// If parentNode already has a direct child with the same Name, the new node is still
        /// returned but is left detached.
        /// </summary>
        private static ElementTreeNode addNode(DM dm, TreeView tree, ContextMenuStrip pMenu, ImageList ilConfTree, SchemeControl scheme, Ele ele, TreeNode parentNode)
        {
            ElementTreeNode node = new ElementTreeNode();
            node.Init(pMenu, ilConfTree, scheme, ele);
            if (parentNode != null)
            {
                if (parentNode.Nodes.Find(node.Name, false).Length == 0) parentNode.Nodes.Add(node);
            }
            else
                tree.Nodes.Add(node);
            return node;
        }
    }
}
