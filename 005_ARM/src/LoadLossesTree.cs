/*
 * Builds the losses hierarchy in a TreeView from the t_lossestree table. LoadTree clears the view,
 * adds a fixed root named "0", reads every row once into a DataSet, and LoadLossesTreeFromPoint
 * then walks that in-memory table recursively by parentref. Rows with an objref become leaf loss
 * nodes, and rows without one become folders that are descended into. FindNode searches an already
 * built tree depth-first by node Name.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using ARM.Properties;

namespace ARM
{
    public static class LoadLossesTree
    {
        /// <summary>
        /// Загружает дерево потерь
        /// </summary>
        public static void LoadTree(TreeView treeView, ContextMenuStrip cm, DM dm, ImageList imageList)
        {
            DataSet ds = new DataSet();

            treeView.Nodes.Clear();
            treeView.ImageList = imageList;

            // The root's Name "0" is what LoadLossesTreeFromPoint converts to parentref 0 to pick
            // the top-level rows.
            LossTreeNode mainNode = new LossTreeNode("0", CommonResource.mAllLoss, imageList.Images.IndexOfKey("MSPACKAGE"), true);
            
            treeView.Nodes.Add(mainNode);

            string qry = "SELECT * from t_lossestree";
            // If the query fails, the view keeps only the unexpanded root node.
            if (!dm.ExecQry(ds, "tblLosses", qry))
                return;


            LoadLossesTreeFromPoint(treeView, cm, ds, mainNode, imageList, dm);

            mainNode.Expand();
        }

        /// <summary>
        /// Рекурсивный метод для загрузки элемента дерева потерь
        /// </summary>
        /// <param name="tv">Ссылка на объект TreeView</param>
        /// <param name="ds">Ссылка на объектт DataSet</param>
        /// <param name="parentNode">Ссылка на объект TreeNode</param>
        /// <param name="ilTree">Ссылка на объект ImageList</param>
        private static void LoadLossesTreeFromPoint(TreeView tv, ContextMenuStrip cm, DataSet ds, TreeNode parentNode, ImageList ilTree, DM dm)
        {
            int ndref = 0;
            // A parent's Name holds its idnode, so its children are the rows whose parentref
            // equals it. For example, a folder named "12" pulls the rows with parentref = 12,
            // ordered by sortnum and then objref.
            if (parentNode != null) ndref = Convert.ToInt32(parentNode.Name);


            DataRow[] rows = ds.Tables["tblLosses"].Select(String.Format("parentref = {0}", ndref), "sortnum, objref");
            if (rows.Length == 0)
                return;

            foreach (DataRow r in rows)
            {
                LossTreeNode tn = new LossTreeNode();
                tn.ContextMenuStrip = cm;
                // A row with an objref is a leaf: its Tag holds the objref as text and its Name
                // holds the idnode.
                if (r["objref"] != DBNull.Value && r["objref"] != null)
                {
                    tn.Text = r["namenode"].ToString();
                    tn.Name = r["idnode"].ToString();
                    tn.Tag = r["objref"].ToString();
                    tn.SelectedImageIndex = tn.ImageIndex = ilTree.Images.IndexOfKey("LOSS");
                    tn.ContextMenuStrip = cm;

                    tn.IsDir = false;
                    parentNode.Nodes.Add(tn);
                }
                else
                if (r["objref"] == DBNull.Value || r["objref"] == null)
                {
                    tn.Text = r["namenode"].ToString();
                    tn.Name = r["idnode"].ToString();
                    tn.SelectedImageIndex = tn.ImageIndex = ilTree.Images.IndexOfKey("MSPACKAGE");

                    tn.IsDir = true;
                    parentNode.Nodes.Add(tn);

                    // Only folder rows recurse, so the depth follows the parent chain stored in
                    // the table.
                    LoadLossesTreeFromPoint(tv, cm, ds, tn, ilTree, dm);
                }
            }

        }

        /// <summary>
        /// Ищет узел в дереве в узле по ИД
        /// </summary>
        public static LossTreeNode FindNode(LossTreeNode rootNode, int nodeId)
        {
            // Compares the Name text with nodeId in decimal form, so 7 matches "7". The first
            // match in pre-order is returned, and null means no node matched. Every child is cast
            // to LossTreeNode.
            if (rootNode.Name == nodeId.ToString()) return rootNode;
            if (rootNode.Nodes.Count == 0) return null;

            foreach (LossTreeNode n in rootNode.Nodes)
            {
                LossTreeNode result = FindNode(n, nodeId);
                if (result != null)
                    return result;
            }

            return null;

        }
    }
}
