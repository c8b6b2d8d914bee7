/*
 * Fills a TreeView with scheme records from DbScheme.GetTable. It builds the hierarchy by
 * repeatedly selecting the rows whose parentref equals the current node's Id, starting from
 * parentref 0. The selection mode decides whether checkboxes show and which AfterCheck handler is
 * attached. In One mode the required element type is stored in treeView.Tag, where the handler
 * reads it back. SetSelected and GetSelected convert between checked nodes and a comma-separated
 * id string, and FilterTree prunes nodes of other types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace ARM
{
    public static class LoadSchemeTree
    {
        /// <summary>
        /// Set while TreeViewOnAfterCheck unchecks and re-checks nodes, so the AfterCheck events
        /// raised by those changes return at once instead of re-entering the handler. Being static,
        /// it is shared by every tree that uses the handler.
        /// </summary>
        private static bool _programCheck;

        /// <summary>
        /// Uses MainVar.ilConfTree as the image list and Scheme as the type that One mode accepts.
        /// </summary>
        public static void LoadTree(TreeView treeView, DM dm, ContextMenuStrip pMenu, SelectionMode mode)
        {
            LoadTree(treeView, dm, pMenu, MainVar.ilConfTree, mode, DbScheme.ElemType.Scheme);
        }

        public static void LoadTree(TreeView treeView, DM dm, ContextMenuStrip pMenu, SelectionMode mode,
            DbScheme.ElemType selectType)
        {
            LoadTree(treeView, dm, pMenu, MainVar.ilConfTree, mode, selectType);
        }

        public static void LoadTree(TreeView treeView, DM dm, ContextMenuStrip pMenu,
            ImageList ilTree, SelectionMode mode, DbScheme.ElemType selectType)
        {
            LoadTree(treeView, dm, pMenu, ilTree, mode, selectType, string.Empty);
        }

        public static void LoadTree(TreeView treeView, DM dm, ContextMenuStrip pMenu,
            ImageList ilTree, SelectionMode mode, DbScheme.ElemType selectType, string allowedSchemes)
        {
            // Tag is reset so that only One mode leaves a type in it; TreeViewOnAfterCheck casts
            // Tag, so Tag must hold an ElemType whenever that handler is attached.
            treeView.Tag = null;
            treeView.Nodes.Clear();
            treeView.ImageList = ilTree;
            // Checkboxes start on and are turned off for None and One. The handlers are removed
            // before one is attached, so a reload keeps a single subscription.
            treeView.CheckBoxes = true;
            treeView.AfterCheck -= StateChecker.ConfTree_AfterCheck;
            treeView.AfterCheck -= TreeViewOnAfterCheck;
            if (mode == SelectionMode.MultiSimple)
                treeView.AfterCheck += StateChecker.ConfTree_AfterCheck;
            else if (mode == SelectionMode.None)
                treeView.CheckBoxes = false;
            else if (mode == SelectionMode.One)
            {
                // Checkboxes are hidden here, yet the handler stays attached, so it still runs
                // when code sets Checked to true, for example through SetSelected.
                treeView.CheckBoxes = false;
                treeView.Tag = selectType;
                treeView.AfterCheck += TreeViewOnAfterCheck;
            }

            try
            {
                treeView.BeginUpdate();
                DataTable table = DbScheme.GetTable(dm, allowedSchemes);
                loadTreeFromPoint(dm, treeView, pMenu, table, ilTree, null);
            }
            catch
            {
            }
            // EndUpdate sits outside the try, so drawing resumes even if loading throws; the tree
            // then keeps whatever nodes were added before the failure.
            treeView.EndUpdate();
        }

        private static void TreeViewOnAfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only a node becoming checked is handled; unchecks pass straight through, including
            // the ones made by this handler.
            if (_programCheck || !e.Node.Checked) return;
            var currNd = e.Node as SchemeTreeNode;
            var ft = (DbScheme.ElemType)(sender as TreeView).Tag;
            // With a NotGroup filter any type is accepted except Root, which is unchecked again at
            // once.
            if (currNd.Scheme.Type == DbScheme.ElemType.Root && ft == DbScheme.ElemType.NotGroup)
            {
                currNd.Checked = false;
                return;
            }
            // Any other filter needs an exact type match; otherwise an error naming the required
            // type is shown and the check is undone.
            if (currNd.Scheme.Type != ft && ft != DbScheme.ElemType.NotGroup)
            {
                Msg.ShowError(null, $"Тільки тип {ft}");
                currNd.Checked = false;
                return;
            }

            // Each top-level node is unchecked and passed to StateChecker.CheckAllSons, and the
            // chosen node is checked afterwards. This leaves one checked node, and the flag keeps
            // these changes from re-entering the handler.
            _programCheck = true;
            var tv = sender as TreeView;
            foreach (TreeNode tn in tv.Nodes)
            {
                tn.Checked = false;
                StateChecker.CheckAllSons(tn);
            }
            currNd.Checked = true;
            _programCheck = false;
        }

        static void loadTreeFromPoint(DM dm, TreeView tree, ContextMenuStrip pMenu,
            DataTable table, ImageList ilConfTree, SchemeTreeNode parentNode)
        {
            // Top-level rows have parentref 0; for a node with Id 5 the rows with parentref=5 are
            // taken, sorted by schemename.
            int idParent = 0;
            if (parentNode != null) idParent = parentNode.Scheme.Id;
            var rows = table.Select("parentref=" + idParent.ToString(), "schemename");
            if (rows.Length > 0)
            {
                for (int i = 0; i < rows.Length; i++)
                {
                    SchemeTreeNode addedNode = addNode(dm, tree, pMenu, ilConfTree, rows[i], parentNode);
                    // Each new node is filled with its own children before the next sibling is
                    // added, so the tree is built depth-first.
                    loadTreeFromPoint(dm, tree, pMenu, table, ilConfTree, addedNode);
                }
            }
        }

        static SchemeTreeNode addNode(DM dm, TreeView tree, ContextMenuStrip pMenu,
            ImageList ilConfTree, DataRow row, TreeNode parentNode)
        {
            // Only Description is checked for DBNull and falls back to empty; the int casts on the
            // id columns assume non-null integer values.
            var tn = new SchemeTreeNode
            {
                Scheme = new DbScheme
                {
                    Id = (int)row["idscheme"],
                    ParentRef = (int)row["parentref"],
                    Name = row["schemename"].ToString(),
                    Denom = row["schemedenom"].ToString(),
                    Description = row["schemedescr"] is DBNull ? string.Empty : row["schemedescr"].ToString(),
                    Dm = dm
                }
            };

            tn.Init(pMenu, ilConfTree);
            if (parentNode != null)
            {
                // A node is skipped when a direct child with the same Name already exists, but it
                // is still returned, and its children are loaded into it.
                if (parentNode.Nodes.Find(tn.Name, false).Length == 0)
                    parentNode.Nodes.Add(tn);
            }
            else tree.Nodes.Add(tn);
            return tn;
        }

        public static void SetSelected(TreeView tree, string idlist)
        {
            // Split always returns at least one item, so the recursive overload always runs; an
            // empty idlist yields one empty id that matches no node.
            var ids = new List<string>(idlist.Split(new[] { ',' }));
            if (ids.Count > 0)
                SetSelected(tree.Nodes, ids);
        }

        public static void SetSelected(TreeNodeCollection nodes, List<string> idlist)
        {
            foreach (SchemeTreeNode nd in nodes)
            {
                // A matched node is checked and its children are not searched; with "3,7" and node
                // 7 under node 3, only node 3 is checked.
                if (idlist.Contains(nd.Scheme.Id.ToString()))
                    nd.Checked = true;
                else
                    SetSelected(nd.Nodes, idlist);
            }
        }

        public static string GetSelected(TreeView tv)
        {
            string strl = string.Empty;
            GetSelected(tv.Nodes, ref strl);
            // Removes the trailing comma, so checked nodes 4 and 9 give "4,9," and then "4,9";
            // with none checked the result is empty.
            return strl.TrimEnd(new[] { ',' });
        }

        public static void GetSelected(TreeNodeCollection nodes, ref string idlist)
        {
            foreach (SchemeTreeNode nd in nodes)
            {
                // Root nodes are never reported, only searched. A non-root node is reported if it
                // is checked, and its children are not visited either way.
                if (nd.Scheme.Type != DbScheme.ElemType.Root)
                {
                    if (nd.Checked) idlist += nd.Scheme.Id.ToString() + ",";
                }
                else
                {
                    GetSelected(nd.Nodes, ref idlist);
                }
            }
        }

        public static void FilterTree(TreeNodeCollection nodes, DbScheme.ElemType fltType)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                SchemeTreeNode curNode = (SchemeTreeNode)nodes[i];
                // Root nodes are kept and searched, and non-root nodes of another type are removed
                // with their whole subtree. i-- makes the next sibling, which shifts into slot i,
                // the next one tested.
                if (curNode.Scheme.Type != DbScheme.ElemType.Root && curNode.Scheme.Type != fltType)
                {
                    curNode.Remove();
                    i--;
                }
                else
                    FilterTree(curNode.Nodes, fltType);
            }
        }
    }
}
