/*
 * Builds a WinForms TreeView of calculated values from rows of t_conftree. LoadTree picks rows by
 * the requested type flags and the user's node access, stores them as table "tblCalcData" in a new
 * DataSet, then hands them to LoadTreeFromPoint. LoadTreeFromPoint follows parentref links
 * recursively from parent id 0 and puts folder rows before the other rows at each level. FindNode
 * searches a built tree depth-first by node Name, and AddNode attaches one new node under an
 * existing parent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ARM
{
    public static class LoadCalcDataTree
    {
        /// <summary>
        /// Загрузка дерева справочника Расчетных величин
        /// </summary>
        /// <param name="showTariffs">выводить тарифы</param>
        /// <param name="showManUnbal">выводить ручные небалансы</param>
        public static void LoadTree(TreeView tv, ContextMenuStrip cm, ImageList il, DM dm, TreeSortOrder sort = TreeSortOrder.Number, bool showCalcGroups = false, bool showTariffs = false, bool showManUnbal = false, bool showCalcData = true)
        {
            // Clears nodes and removes the AfterCheck handler before adding it, so each reload of
            // the same TreeView keeps a single StateChecker.ConfTree_AfterCheck.
            tv.Nodes.Clear();
            tv.ImageList = il;
            tv.AfterCheck -= StateChecker.ConfTree_AfterCheck;
            tv.AfterCheck += StateChecker.ConfTree_AfterCheck;
            
            //получаем список доступных пользователю узлов
            MainVar.UserInfo.LoadUserAccessFull();
            string uzList;
            // Builds the node access filter. On PG with UseFunc and a non-empty UzelList that does
            // not contain "0", the filter calls nodetree2 with single quotes doubled. Otherwise it
            // uses the literal full list, and "0" means no restriction, which gives an empty
            // filter.
            if (MainVar.UserInfo.UseFunc && Config.Instance.DB_TYPE == "PG" && !string.IsNullOrEmpty(MainVar.UserInfo.UzelList) && !MainVar.FindInList(MainVar.UserInfo.UzelList, "0"))
                uzList = string.Format(" AND idNode in (select nodetree2('{0}',0)) ", MainVar.UserInfo.UzelList.Replace("'", "''"));
            else
                uzList = MainVar.UserInfo.UzelFullListStr == "0" ? "" : string.Format(" AND idNode in ({0}) ", MainVar.UserInfo.UzelFullListStr);

            DataSet ds = new DataSet();
            // WHERE starts with 1=2, so each enabled flag adds an OR branch, and with every flag
            // off no rows come back. When uzList is set, {5} and {6} wrap the OR chain in
            // parentheses so the AND applies to all of it. With only showCalcData and uzList " AND
            // idNode in (5,7) ", the query reads: WHERE (1=2 OR typedenom in ('CDDIR',
            // 'CALCDATA')) AND idNode in (5,7).
            string sql = string.Format(
                "SELECT * FROM t_conftree WHERE {5}1=2{0}{1}{2}{3}{6}{4}",
                showCalcGroups ? 
                    " OR ((typedenom='CDDIR' AND parentref <> 0) "+
                    "OR typedenom='CDDIRGROUP' "+
                    "OR typedenom='CALCDATA')" : 
                    string.Empty,
                showTariffs ? 
                    " OR typedenom in ('CDDIR', 'TARIFF')" : 
                    string.Empty,
                showManUnbal ?
                    " OR typedenom in ('CDDIR', 'MANUNBAL')" :
                    string.Empty,
                showCalcData ?
                    " OR typedenom in ('CDDIR', 'CALCDATA')" :
                    string.Empty,
                uzList,
                string.IsNullOrEmpty(uzList) ? string.Empty : "(",
                string.IsNullOrEmpty(uzList) ? string.Empty : ")");
            // If the query fails, the tree stays empty because it was already cleared.
            if (!dm.ExecQry(ds, "tblCalcData", sql)) 
                return;
            // A null parent makes the walk start at parentref 0 and add top-level rows straight to
            // tv.Nodes.
            LoadTreeFromPoint(tv, cm, ds, null, il, dm, sort);
        }
        /// <summary>
        /// Загрузка дерева расчетных величин в древовидном представлении
        /// </summary>
        /// <param name="tv">Тривив для загрузки</param>
        /// <param name="ds">Набор данных из таблицы дерева расчетных величин</param>
        /// <param name="parentNode">Узел дерева для его загрузки</param>
        /// <param name="il">Набор иконок</param>
        /// <param name="dm">Объект связи с БД</param>
        /// <param name="sort">метод сортировки</param>
        public static void LoadTreeFromPoint(TreeView tv, ContextMenuStrip cm, DataSet ds, TreeNode parentNode, ImageList il, DM dm, TreeSortOrder sort)
        {
            //определить id родительского узла
            int parentId = parentNode == null ? 0 : Convert.ToInt32(parentNode.Name);
            var sortBy = string.Empty;
            switch (sort)
            {
                case TreeSortOrder.Alphabet:
                    sortBy = "nodename, objref";
                    break;
                case TreeSortOrder.Number:
                    sortBy = "sortnum, objref";
                    break;
            }
            // Rows are sorted by typedenom first and then by the chosen order, with objref as the
            // final tie-breaker.
            IEnumerable<DataRow> rows = ds.Tables["tblCalcData"].Select("parentref = " + parentId, "typedenom, " + sortBy);
            // сначала папки, а после остальные узлы
            rows = rows.Where(r => ContainsType(r)).Concat(rows.Where(r => !ContainsType(r)));
            foreach (DataRow r in rows)
            {
                CalcDataTreeNode node = new CalcDataTreeNode();
                node.ContextMenuStrip = cm;
                // A row with objref is a leaf tied to a real object: Tag holds objref as a string,
                // IdReal holds it parsed, and there is no recursion.
                if (r["objref"] != DBNull.Value && r["objref"] != null)
                {
                    node.Text = r["nodename"].ToString();
                    node.Name = r["idnode"].ToString();
                    node.Tag = r["objref"].ToString();
                    node.IdReal = Convert.ToInt32(r["objref"].ToString());
                    node.TypeDenom = r["typedenom"].ToString();
                    node.ContextMenuStrip = cm;
                    node.IsDir = false;
                    node.ReadOnlyForUser = false;
                    (parentNode == null ? tv.Nodes : parentNode.Nodes).Add(node);
                }
                else if (r["objref"] == DBNull.Value || r["objref"] == null)
                {
                    node.Text = r["nodename"].ToString();
                    node.Name = r["idnode"].ToString();
                    node.TypeDenom = r["typedenom"].ToString();
                    node.IsDir = true;
                    // A value of "0" in UzelDownListStr means no restriction. Otherwise a folder
                    // whose idnode is not in UzelDownListArr is marked read-only.
                    node.ReadOnlyForUser = MainVar.UserInfo.UzelDownListStr != "0" && !MainVar.UserInfo.UzelDownListArr.Contains(r["idnode"].ToString());
                    (parentNode == null ? tv.Nodes : parentNode.Nodes).Add(node);
                    LoadTreeFromPoint(tv, cm, ds, node, il, dm, sort);
                }
                // The icon is looked up by the typedenom key; IndexOfKey returns -1 when that key
                // is not in the ImageList.
                node.ImageIndex = node.SelectedImageIndex = il.Images.IndexOfKey(r["typedenom"].ToString());
            }
        }

        /// <summary>
        /// True for the folder types CDDIR and CDDIRGROUP; LoadTreeFromPoint uses it to order
        /// folders first.
        /// </summary>
        static bool ContainsType(DataRow r)
        {
            string[] strings = { "CDDIR", "CDDIRGROUP" };
            return strings.Contains(r["typedenom"].ToString());
        }

        /// <summary>
        /// Поиск узла в дереве по указанному идентификатору
        /// </summary>
        /// <param name="rootNode">Узел, с которого начинать поиск</param>
        /// <param name="nodeId">Идентификатор для поиска</param>
        public static CalcDataTreeNode FindNode(object rootNode, int nodeId)
        {
            // rootNode may be a CalcDataTreeNode or a TreeView. A TreeView never matches itself,
            // so only its nodes are searched, and matching compares Name with the id as a string.
            if (rootNode is CalcDataTreeNode && (((CalcDataTreeNode)rootNode).Name == nodeId.ToString()))
                return (CalcDataTreeNode)rootNode;
            if (((rootNode is CalcDataTreeNode) ? ((CalcDataTreeNode)rootNode).Nodes : ((TreeView)rootNode).Nodes).Count == 0)
                return null;
            // Each child is cast to CalcDataTreeNode, so every child node must be of that type.
            foreach (CalcDataTreeNode node in ((rootNode is CalcDataTreeNode) ? ((CalcDataTreeNode)rootNode).Nodes : ((TreeView)rootNode).Nodes))
            {
                CalcDataTreeNode result = FindNode(node, nodeId);
                if (result != null) 
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Добавление расчетной величины в древовидное представление
        /// </summary>
        /// <param name="tv">Дерево</param>
        /// <param name="il">Набор иконок</param>
        /// <param name="node">Узел, который нужно добавить</param>
        /// <param name="parentNode">Родительский узел</param>
        public static void AddNode(TreeView tv, ContextMenuStrip cm, ImageList il, CalcDataTreeNode node, CalcDataTreeNode parentNode)
        {
            // The icon depends only on IsDir (CDDIR or CALCDATA), not on TypeDenom. parentNode
            // must be an existing node because the method adds to its Nodes.
            node.ImageIndex = node.SelectedImageIndex = node.IsDir ? il.Images.IndexOfKey("CDDIR") : il.Images.IndexOfKey("CALCDATA");
            node.ContextMenuStrip = cm;
            parentNode.Nodes.Add(node);
        }
    }
}
