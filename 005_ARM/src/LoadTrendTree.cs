/*
 * Builds a TreeView of the t_trend rows for one TrendDenom, and reads or sets which trends are
 * checked. LoadTree queries the matching rows once into a DataSet, and loadTreeFromPoint walks
 * that table by ParentRef from a root node with Id 0, using addNode for each row. Checked state is
 * exchanged as a comma-separated list of Ids, and ToMenuItem mirrors a loaded tree into nested
 * menu items.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

namespace ARM
{
    public static class LoadTrendTree
    {
        public static void LoadTree(TreeView treeView, DM dm, ImageList ilTree, string denom)
        {
            treeView.Nodes.Clear();
            treeView.ImageList = ilTree;

            try
            {
                TrendTreeNode node = new TrendTreeNode
                {
                    Name = "0",
                    Id = 0,
                    TypeDenom = "ROOT"
                };
                treeView.Nodes.Add(node);

                DataSet dsTrend = new DataSet();
                // Single quotes in denom are doubled before the value goes into the query text.
                dm.ExecQry(dsTrend, "trend", "select idTrend, TrendDenom, TrendName, ParentRef from t_trend where TrendDenom='{0}'", denom?.Replace("'", "''"));
                loadTreeFromPoint(treeView, dsTrend, ilTree, node);

                treeView.SelectedNode = treeView.Nodes[0];
                treeView.SelectedNode.Expand();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Children are the rows whose ParentRef equals the node's Id, sorted by TrendName; for the
        /// root the filter is "parentref=0". Recursion continues only below nodes whose IsTrend is
        /// false.
        /// </summary>
        private static void loadTreeFromPoint(TreeView tree, DataSet dsTrend, ImageList ilTree, TrendTreeNode parentNode)
        {
            int parentref = 0;
            if (parentNode != null) parentref = parentNode.Id;
            DataRow[] rows = dsTrend.Tables["trend"].Select("parentref=" + parentref.ToString(), "trendname");
            if (rows.Length > 0)
            {
                for (int i = 0; i < rows.Length; i++)
                {
                    TrendTreeNode node = addNode(tree, ilTree, rows[i], parentNode);
                    if (!node.IsTrend) loadTreeFromPoint(tree, dsTrend, ilTree, node);
                }
            }
        }

        /// <summary>
        /// idTrend is unboxed straight to int, so the column must hold Int32 values. A row already
        /// present as a direct child by Name is not added again, but its node is still returned.
        /// </summary>
        private static TrendTreeNode addNode(TreeView tree, ImageList ilTree, DataRow row, TrendTreeNode parentNode)
        {
            TrendTreeNode node = new TrendTreeNode
            {
                Name = row["idTrend"].ToString(),
                Id = (int)row["idTrend"],
                Text = row["TrendName"].ToString(),
                TypeDenom = row["TrendDenom"].ToString(),
            };
            node.ImageIndex = GetNumImage(node.TypeDenom, ilTree);
            node.SelectedImageIndex = node.ImageIndex;
            if (parentNode != null)
            {
                if (parentNode.Nodes.Find(node.Name, false).Length == 0) parentNode.Nodes.Add(node);
            }
            else
                tree.Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// Falls back to the "EMPTY" image and returns -1 when neither key exists.
        /// </summary>
        private static int GetNumImage(string TypeDenom, ImageList ilTree)
        {
            int i = ilTree.Images.IndexOfKey(TypeDenom);
            if (i == -1)
                i = ilTree.Images.IndexOfKey("EMPTY");
            return i;
        }

        /// <summary>
        /// An idlist such as "5,12" is matched against node Ids as exact strings with no trimming,
        /// so " 12" would not match.
        /// </summary>
        public static void SetSelected(TreeView tree, string idlist)
        {
            List<string> _idlist = new List<string>(idlist.Split(','));
            if (_idlist.Count > 0) SetSelected(tree.Nodes, _idlist);
        }

        /// <summary>
        /// A matched node is checked and its children are not visited; unmatched nodes are searched
        /// recursively. A node that is not a TrendTreeNode makes the foreach cast throw.
        /// </summary>
        private static void SetSelected(TreeNodeCollection nodes, List<string> idlist)
        {
            foreach (TrendTreeNode node in nodes)
            {
                if (idlist.Contains(node.Id.ToString()))
                    node.Checked = true;
                else
                    SetSelected(node.Nodes, idlist);
            }
        }

        /// <summary>
        /// Checked trends 5 and 12 give "5,12,", which is trimmed to "5,12". With nothing checked
        /// the result is empty. Only nodes whose IsTrend is true are reported; other nodes are just
        /// descended into.
        /// </summary>
        public static string GetSelected(TreeView tree)
        {
            string res = string.Empty;
            GetSelected(tree.Nodes, ref res);
            return res.TrimEnd(',');
        }

        private static void GetSelected(TreeNodeCollection nodes, ref string idlist)
        {
            foreach (TrendTreeNode node in nodes)
            {
                if (node.IsTrend)
                {
                    if (node.Checked)
                    {
                        idlist += node.Id.ToString() + ",";
                    }
                }
                else
                    GetSelected(node.Nodes, ref idlist);
            }
        }

        /// <summary>
        /// Each menu item gets the shared click handler, the node's Id in Tag and the image from
        /// the node's TreeView ImageList, so the nodes must belong to a TreeView.
        /// </summary>
        public static void ToMenuItem(TreeNodeCollection nodes, ToolStripMenuItem menuItem, EventHandler mnClick)
        {
            foreach (TrendTreeNode node in nodes)
            {
                ToolStripMenuItem tstripNode = new ToolStripMenuItem();
                tstripNode.Click += mnClick;
                tstripNode.Text = node.Text;
                tstripNode.Name = node.Name;
                tstripNode.Tag = node.Id;
                if (node.TreeView.ImageList != null) tstripNode.Image = node.TreeView.ImageList.Images[node.ImageIndex];
                menuItem.DropDownItems.Add(tstripNode);
                ToMenuItem(node.Nodes, tstripNode, mnClick);
            }
        }
    }
}
