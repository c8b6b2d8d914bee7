/*
 * Fills a tree with three fixed root nodes, each holding a flat list of ibs_company rows of one
 * typecomp: 1 and 2 come from a loop, and 8 follows. Roots are named by the negative typecomp and
 * companies by idComp, and all nodes share one context menu. Once loading is done, the FindNode
 * name is selected if it is found.
 */
namespace ARM
{
    using System.Data;
    using System.Windows.Forms;

    /// <summary>
    /// Подгрузка дерева представителей для вывода
    /// </summary>
    public static class LoadTariffTree
    {
        #region Methods

        #region LoadTree

        /// <summary>
        /// Подгрузка дерева
        /// </summary>
        /// <param name="tarifTree">дерево тарифов ТАРИФ</param>
        /// <param name="dm">для запросов</param>
        /// <param name="pMenu">контекстное меню дерева тарифов</param>        
        public static void LoadTree(TreeView tarifTree, DM dm, ImageList ilTree, ContextMenuStrip pMenu, string FindNode)
        {
            tarifTree.Nodes.Clear();
            tarifTree.ImageList = ilTree;

            // Each pass adds its root before querying, so a failed query returns with the roots
            // added so far and skips the rest, including the FindNode step. Root names are "-1"
            // and "-2".
            for (int i = 1; i <= 2; i++)
            {
                TreeNode node = new TreeNode();
                node.ImageIndex = ilTree.Images.IndexOfKey("GROUPLEVEL");
                node.Text = i == 1 ? Properties.CommonResource.txtPostach : Properties.CommonResource.txtTransit;
                node.Name = (-i).ToString();
                node.SelectedImageIndex = node.ImageIndex;
                node.ContextMenuStrip = pMenu;

                tarifTree.Nodes.Add(node);

                string qry = "select * from ibs_company where typecomp=" + i.ToString();
                DataSet ds = new DataSet();
                if (!dm.ExecQry(ds, "gr", qry)) return;
                LoadTreeFromPoint(tarifTree, dm, pMenu, ds, ilTree, node);
            }

            //вводимый объем
            int typecomp = 8;
            // The third root is named "-8" and filled the same way as the loop roots.
            TreeNode nodeV = new TreeNode();
            nodeV.ImageIndex = ilTree.Images.IndexOfKey("GROUPLEVEL");
            nodeV.Text = Properties.CommonResource.cVolumeTotal;
            nodeV.Name = (-typecomp).ToString();
            nodeV.SelectedImageIndex = nodeV.ImageIndex;
            nodeV.ContextMenuStrip = pMenu;

            tarifTree.Nodes.Add(nodeV);

            string qryV = "select * from ibs_company where typecomp=" + typecomp.ToString();
            DataSet dsV = new DataSet();
            if (!dm.ExecQry(dsV, "gr", qryV)) return;
            LoadTreeFromPoint(tarifTree, dm, pMenu, dsV, ilTree, nodeV);

            if (FindNode != "")
            {
                // The search covers every level, so a company can be found by its idComp. The
                // first match is selected, scrolled into view and expanded.
                TreeNode[] findnodes = tarifTree.Nodes.Find(FindNode, true);
                if (findnodes.Length > 0)
                {
                    tarifTree.SelectedNode = findnodes[0];
                    findnodes[0].EnsureVisible();
                    findnodes[0].Expand();
                }
            }
        }

        #endregion

        #region loadTreeFromPoint

        /// <summary>
        /// Подгрузка дерева представитей
        /// </summary>
        private static void LoadTreeFromPoint(TreeView tree, DM dm, ContextMenuStrip pMenu, DataSet ds, ImageList ilTree, TreeNode parent)
        {          
            // Select("") returns every row of the table, so all companies go directly under the
            // root with no nesting.
            DataRow[] foundRow = ds.Tables["gr"].Select("");
            if (foundRow.Length > 0)
            {
                for (int i = 0; i < foundRow.Length; i++)
                {
                   // The returned node is not used further.
                   TreeNode node = AddNode(tree, dm, pMenu, ilTree, foundRow[i], parent);                   
                }
            }
        }

        private static TreeNode AddNode(TreeView tree, DM dm, ContextMenuStrip pMenu, ImageList ilTree,
      DataRow row, TreeNode parent)
        {
            // No image is assigned, so SelectedImageIndex just copies the node's default
            // ImageIndex. Name is idComp, which is the key that FindNode matches against.
            TreeNode node = new TreeNode();            
            node.Text = row["NameComp"].ToString();
            node.Name = row["idComp"].ToString();
            node.SelectedImageIndex = node.ImageIndex;
            node.ContextMenuStrip = pMenu;
            if (parent != null) parent.Nodes.Add(node);
            else tree.Nodes.Add(node);
            return node;
        }

     

        #endregion       

        #endregion
    }
}
