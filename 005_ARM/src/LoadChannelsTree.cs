using System;
using System.Data;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Channel tree under one synthetic root node with Name "0" and Tag 0.
    /// </summary>
    public static class LoadChannelsTree
    {
        /// <summary>
        /// Загрузка дерева справочника каналов
        /// </summary>
        public static void LoadTree(TreeView tv, ContextMenuStrip cm, ImageList il, DM dm)
        {
            tv.Nodes.Clear();
            tv.ImageList = il;
            tv.AfterCheck -= StateChecker.ConfTree_AfterCheck;
            tv.AfterCheck += StateChecker.ConfTree_AfterCheck;

            DataSet ds = new DataSet();
            // The ORDER BY does not order the tree; each level is re-sorted by the Select call
            // below.
            string sql = "SELECT * FROM t_channels_tree t order by typedenom desc, sortnum, idnode";
            if (!dm.ExecQry(ds, "tblChannels", sql)) 
                return;
            TreeNode rootNode = new TreeNode();
            rootNode.ContextMenuStrip = cm;
            rootNode.Text = Properties.CommonResource.cConfig;
            rootNode.Name = "0";
            // Tag 0 marks a group, as AddNode reads it.
            rootNode.Tag = 0;
            rootNode.ImageIndex = rootNode.SelectedImageIndex = il.Images.IndexOfKey("CDDIR");
            tv.Nodes.Add(rootNode);

            LoadTreeFromPoint(tv, cm, ds, rootNode, il, dm);

            rootNode.Expand();
        }

        /// <summary>
        /// Загрузка дерева каналов в древовидном представлении
        /// </summary>
        /// <param name="tv">Тривив для загрузки</param>
        /// <param name="ds">Набор данных из таблицы дерева каналов</param>
        /// <param name="parentNode">Узел дерева для его загрузки</param>
        /// <param name="il">Набор иконок</param>
        /// <param name="dm">Объект связи с БД</param>
        public static void LoadTreeFromPoint(TreeView tv, ContextMenuStrip cm, DataSet ds, TreeNode parentNode, ImageList il, DM dm)
        {
            //определить id родительского узла
            int parentId = parentNode == null ? 0 : Convert.ToInt32(parentNode.Name);
            //выбираем строки, children для parentId
            DataRow[] rows = ds.Tables["tblChannels"].Select(string.Format("parentref = {0}", parentId), "typedenom desc , sortnum asc");
            if (rows.Length == 0) 
                return;

            //перебор в цикле значений для добавления в дерево
            //стоит уточнить, что часть значений дерева является группами,
            // а часть - каналами. группы добавляются рекурсивно
            foreach (DataRow r in rows)
            {
                TreeNode currTreeNode = new TreeNode();
                currTreeNode.ContextMenuStrip = cm;
                bool isGroup = r["typedenom"].ToString() == "GROUP";
                currTreeNode.Text = r["nodename"].ToString();
                currTreeNode.Name = r["idnode"].ToString();
                // Leaves keep their idnode in Tag and groups get 0; AddNode depends on this to
                // pick the icon.
                currTreeNode.Tag = isGroup ? 0 : Convert.ToInt32(r["idnode"]);
                currTreeNode.ImageIndex = currTreeNode.SelectedImageIndex = il.Images.IndexOfKey(isGroup ? "CDDIR" : "CHANNELS");
                parentNode.Nodes.Add(currTreeNode);
                if (isGroup) 
                    LoadTreeFromPoint(tv, cm, ds, currTreeNode, il, dm);
            }
        }
        /// <summary>
        /// Поиск узла в дереве по указанному идентификатору
        /// </summary>
        /// <param name="rootNode">Узел, с которого начинать поиск</param>
        /// <param name="nodeId">Идентификатор для поиска</param>
        public static TreeNode FindNode(TreeNode rootNode, int nodeId)
        {
            if (rootNode.Name == nodeId.ToString())
                return rootNode;
            if (rootNode.Nodes.Count == 0)
                return null;
            foreach (TreeNode node in rootNode.Nodes)
            {
                TreeNode result = FindNode(node, nodeId);
                if (result != null)
                    return result;
            }
            return null;
        }
        /// <summary>
        /// Добавление канала в древовидное представление
        /// </summary>
        /// <param name="tv">Дерево</param>
        /// <param name="il">Набор иконок</param>
        /// <param name="node">Узел, который нужно добавить</param>
        /// <param name="parentNode">Родительский узел</param>
        public static void AddNode(TreeView tv, ContextMenuStrip cm, ImageList il, TreeNode node, TreeNode parentNode)
        {
            // Tag must hold a boxed int or the unboxing cast throws.
            node.ImageIndex = node.SelectedImageIndex = (int)node.Tag == 0 ? il.Images.IndexOfKey("CDDIR") : il.Images.IndexOfKey("CHANNELS");
            node.ContextMenuStrip = cm;
            parentNode.Nodes.Add(node);
        }
    }
}
