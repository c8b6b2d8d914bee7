using System;
using System.Data;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Fill-job tree under one synthetic root node with Name "0".
    /// </summary>
    public static class LoadFillTree
    {
        /// <summary>
        /// Загрузка дерева справочника заданий заливки
        /// </summary>
        public static void LoadTree(TreeView tv, ContextMenuStrip cm, ImageList il, DM dm)
        {
            tv.Nodes.Clear();
            tv.ImageList = il;
            tv.AfterCheck -= StateChecker.ConfTree_AfterCheck;
            tv.AfterCheck += StateChecker.ConfTree_AfterCheck;

            DataSet ds = new DataSet();
            // The LEFT JOIN gives job rows their idfill; groups get a null idfill.
            string sql = "SELECT t.*, f.idfill FROM t_filltree t " +
                 "LEFT JOIN (SELECT idfill, noderef FROM t_fill) f ON (t.idnode = f.noderef)";
            if (!dm.ExecQry(ds, "tblFill", sql)) 
                return;
            FillTreeNode rootNode = new FillTreeNode();
            rootNode.ContextMenuStrip = cm;
            rootNode.Text = Properties.CommonResource.cFillSchemes;
            // Name "0" makes LoadTreeFromPoint select the rows with parentref = 0 as its children.
            rootNode.Name = "0";
            rootNode.IdEnt = 0;
            rootNode.ImageIndex = rootNode.SelectedImageIndex = il.Images.IndexOfKey("CDDIR");
            tv.Nodes.Add(rootNode);

            LoadTreeFromPoint(tv, cm, ds, rootNode, il, dm);

            rootNode.Expand();
        }

        /// <summary>
        /// Загрузка деререва задания заливки в древовидном представлении
        /// </summary>
        /// <param name="tv">Тривив для загрузки</param>
        /// <param name="ds">Набор данных из таблицы задания заливки</param>
        /// <param name="parentNode">Узел дерева для его загрузки</param>
        /// <param name="il">Набор иконок</param>
        /// <param name="dm">Объект связи с БД</param>
        public static void LoadTreeFromPoint(TreeView tv, ContextMenuStrip cm, DataSet ds, TreeNode parentNode, ImageList il, DM dm)
        {
            //определить id родительского узла
            int parentId = parentNode == null ? 0 : Convert.ToInt32(parentNode.Name);

            //выбираем строки, children для parentId
            DataRow[] rows = ds.Tables["tblFill"].Select(string.Format("parentref = {0}", parentId), "sortnum, idfill");
            // No children means nothing to add, which also ends the recursion.
            if (rows.Length == 0) 
                return;

            //перебор в цикле значений для добавления в дерево
            //стоит уточнить, что часть значений дерева является группами,
            // а часть - заданиями. группы добавляются рекурсивно
            foreach (DataRow r in rows)
            {
                FillTreeNode currTreeNode = new FillTreeNode();
                currTreeNode.ContextMenuStrip = cm;
                bool isGroup = r["typedenom"].ToString() == "GROUP";
                currTreeNode.Text = r["nodename"].ToString();
                currTreeNode.Name = r["idnode"].ToString();
                // A non-group row needs a non-null idfill; DBNull makes Convert.ToInt32 throw.
                currTreeNode.IdEnt = isGroup ? 0 : Convert.ToInt32(r["idfill"]);
                currTreeNode.ImageIndex = currTreeNode.SelectedImageIndex = il.Images.IndexOfKey(isGroup ? "CDDIR" : "FILL");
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
        public static FillTreeNode FindNode(FillTreeNode rootNode, int nodeId)
        {
            // Matches by Name, which holds idnode, not IdEnt.
            if (rootNode.Name == nodeId.ToString())
                return rootNode;
            if (rootNode.Nodes.Count == 0)
                return null;
            // Every child must be a FillTreeNode or the foreach cast throws.
            foreach (FillTreeNode node in rootNode.Nodes)
            {
                FillTreeNode result = FindNode(node, nodeId);
                if (result != null) 
                    return result;
            }
            return null;
        }
        /// <summary>
        /// Добавление задания в древовидное представление
        /// </summary>
        /// <param name="tv">Дерево</param>
        /// <param name="il">Набор иконок</param>
        /// <param name="node">Узел задания, которое нужно добавить</param>
        /// <param name="parentNode">Родительский узел</param>
        public static void AddNode(TreeView tv, ContextMenuStrip cm, ImageList il, FillTreeNode node, FillTreeNode parentNode)
        {
            // IdEnt 0 marks a group, matching how groups are loaded.
            node.ImageIndex = node.SelectedImageIndex = node.IdEnt == 0 ? il.Images.IndexOfKey("CDDIR") : il.Images.IndexOfKey("FILL");
            node.ContextMenuStrip = cm;
            parentNode.Nodes.Add(node);
        }
    }
}
