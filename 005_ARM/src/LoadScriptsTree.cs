using System;
using System.Data;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Script tree under one synthetic GROUP root node with Name "0".
    /// </summary>
    public static class LoadScriptsTree
    {
        /// <summary>
        /// Загрузка дерева справочника скриптов
        /// </summary>
        public static void LoadTree(TreeView tv, ContextMenuStrip cm, ImageList il, DM dm)
        {
            tv.Nodes.Clear();
            tv.ImageList = il;
            tv.AfterCheck -= StateChecker.ConfTree_AfterCheck;
            tv.AfterCheck += StateChecker.ConfTree_AfterCheck;

            DataSet ds = new DataSet();
            string sql = "SELECT * FROM t_scripttree";
            if (!dm.ExecQry(ds, "tblScript", sql)) 
                return;
            // The root is marked GROUP, the same type the loader treats as a folder.
            ViewTreeNode rootNode = new ViewTreeNode();
            rootNode.ContextMenuStrip = cm;
            rootNode.TypeDenom = "GROUP";
            rootNode.Text = Properties.CommonResource.cScripts;
            rootNode.Name = "0";
            rootNode.ImageIndex = rootNode.SelectedImageIndex = il.Images.IndexOfKey("CDDIR");
            tv.Nodes.Add(rootNode);

            LoadTreeFromPoint(tv, cm, ds, rootNode, il, dm);

            rootNode.Expand();
        }

        /// <summary>
        /// Загрузка дерева скриптов в древовидном представлении
        /// </summary>
        /// <param name="tv">Тривив для загрузки</param>
        /// <param name="ds">Набор данных из таблицы дерева скриптов</param>
        /// <param name="parentNode">Узел дерева для его загрузки</param>
        /// <param name="il">Набор иконок</param>
        /// <param name="dm">Объект связи с БД</param>
        public static void LoadTreeFromPoint(TreeView tv, ContextMenuStrip cm, DataSet ds, TreeNode parentNode, ImageList il, DM dm)
        {
            //определить id родительского узла
            int parentId = parentNode == null ? 0 : Convert.ToInt32(parentNode.Name);

            //выбираем строки, children для parentId
            DataRow[] rows = ds.Tables["tblScript"].Select(string.Format("parentref = {0}", parentId), "typedenom, nodename");
            // No children ends the recursion for this branch.
            if (rows.Length == 0) 
                return;

            //перебор в цикле значений для добавления в дерево
            //стоит уточнить, что часть значений дерева является группами,
            // а часть - скриптами. группы добавляются рекурсивно
            foreach (DataRow r in rows)
            {
                ViewTreeNode currTreeNode = new ViewTreeNode();
                currTreeNode.ContextMenuStrip = cm;
                currTreeNode.TypeDenom = r["typedenom"].ToString();
                bool isGroup = r["typedenom"].ToString() == "GROUP";
                currTreeNode.Text = r["nodename"].ToString();
                currTreeNode.Name = r["idnode"].ToString();
                currTreeNode.TypeDenom = r["typedenom"].ToString();
                currTreeNode.ImageIndex = currTreeNode.SelectedImageIndex = il.Images.IndexOfKey(isGroup ? "CDDIR" : "SCRIPT");
                parentNode.Nodes.Add(currTreeNode);
                // Only GROUP rows recurse, so children of a non-group row are never loaded.
                if (isGroup) 
                    LoadTreeFromPoint(tv, cm, ds, currTreeNode, il, dm);
            }
        }
        /// <summary>
        /// Поиск узла в дереве по указанному идентификатору
        /// </summary>
        /// <param name="rootNode">Узел, с которого начинать поиск</param>
        /// <param name="nodeId">Идентификатор для поиска</param>
        public static FillTreeNode FindNode(FillTreeNode rootNode, int nodeId)
        {
            if (rootNode.Name == nodeId.ToString())
                return rootNode;
            if (rootNode.Nodes.Count == 0)
                return null;
            foreach (FillTreeNode node in rootNode.Nodes)
            {
                FillTreeNode result = FindNode(node, nodeId);
                if (result != null)
                    return result;
            }
            return null;
        }
        /// <summary>
        /// Добавление скрипта в древовидное представление
        /// </summary>
        /// <param name="tv">Дерево</param>
        /// <param name="il">Набор иконок</param>
        /// <param name="node">Узел, который нужно добавить</param>
        /// <param name="parentNode">Родительский узел</param>
        public static void AddNode(TreeView tv, ContextMenuStrip cm, ImageList il, FillTreeNode node, FillTreeNode parentNode)
        {
            // Chooses the icon from IdEnt, while loaded script nodes carry their kind in
            // TypeDenom.
            node.ImageIndex = node.SelectedImageIndex = node.IdEnt == 0 ? il.Images.IndexOfKey("CDDIR") : il.Images.IndexOfKey("SCRIPT");
            node.ContextMenuStrip = cm;
            parentNode.Nodes.Add(node);
        }
    }
}
