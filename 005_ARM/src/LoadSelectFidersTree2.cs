/*
 * Loads rows of the v_Conf_Tree configuration view into a WinForms TreeView and turns checked or
 * selected nodes back into comma-separated id lists. LoadTree builds the SQL filter from
 * LoadTreeParams and the current user's allowed nodes. It fetches the rows through TreeData or DM
 * and hands them to loadTreeFromPoint, which recurses by parentref and calls addNode to filter
 * each row again and create a ConfTreeNode. Afterwards LoadTree reselects the searched node and
 * prunes empty branches. The other methods walk nodes recursively or, when MainVar.UseSpeedTree is
 * set, query the database for ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using BelleTor;
using System.Linq;

namespace ARM
{
    /// <summary>
    /// Has no fields; the state it reads and changes lives in the TreeView, the parent
    /// TreeControl's Param, LoadTreeParams, MainVar and StateChecker.
    /// </summary>
    public static class LoadSelectFidersTree2
    {
        /// <summary>
        /// Fills or partially refreshes param.treeView. A partial refresh keeps the existing nodes
        /// and replaces only the subtree of param.findNode. Any other combination of parameters,
        /// and any sort change, clears the tree and reloads it from the roots. All rows come back
        /// in one DataSet and are attached by loadTreeFromPoint, so the SQL text built here decides
        /// which nodes can appear at all.
        /// </summary>
        public static void LoadTree(LoadTreeParams param)
        {
            // The TreeControl keeps this parameter object, so later calls such as
            // GetSelectedFiders read the same dm and flags through tree.Param.
            var tree = param.treeView;
            if (tree != null)
                if (tree.Parent is TreeControl)
                    (tree.Parent as TreeControl).Param = param;
            var treeSql = "";
            
            // Partial mode needs a findNode other than "-1", no fullRefresh and no filterNodes,
            // and sortChanged overrides it. Example: findNode "15", fullRefresh false, empty
            // filterNodes and sortChanged false keep the tree; the same values with sortChanged
            // true clear it.
            if (!(!string.IsNullOrEmpty(param.findNode) && (!param.fullRefresh) && string.IsNullOrEmpty(param.filterNodes) && (param.findNode != "-1")) || param.sortChanged)
            {//полная загрузка дерева
                tree.Nodes.Clear();
                tree.ImageList = param.ilTree;
                if (param.multiSelect)
                {
                    // Detaching before attaching keeps exactly one AfterCheck subscription however
                    // many times the tree is reloaded.
                    tree.AfterCheck -= StateChecker.ConfTree_AfterCheck;
                    tree.AfterCheck += StateChecker.ConfTree_AfterCheck;
                }
            }
            if (MainVar.UseSpeedTree)
            {
                // The speed-tree template carries placeholders {0} to {6}, which are filled by the
                // string.Format further down. The type filters in the next block are skipped in
                // this mode, and addNode checks those types row by row instead.
                treeSql = TreeSql.ConfTreeLoadSql;
            }
            else
            {
                // serial2 is the BILLING_SERIAL parameter value joined through t_schet on the
                // row's objref, or the serial cast to text when there is none. addNode shows it
                // after FIDER and LINK names when useBillingNum is set.
                if (param.useBillingNum)
                    treeSql = "select idnode, typedenom, nodename, objref, parentref, sortnum, etype, idtype, typename, parenttype,  \r\n" +
                              "nametypeschet, schetmode, del,idfiders, serial, coalesce(val, cast(serial as varchar(20))) as serial2 \r\n" +
                              "from v_Conf_Tree t left join (select idfiders, val from t_schetparam p inner join t_schet s on p.idschet = s.idschet\r\n" +
                              "where paramname = 'BILLING_SERIAL') b on (t.objref = b.idfiders) where 1=1 {0} ";
                else
                    treeSql = "select t.* from v_Conf_Tree t where 1=1 {0} ";
            }
            // These type, deletion, mode and energy-type filters go into the SQL only for the
            // classic view query. addNode repeats the type, deletion and mode checks for the rows
            // that pass.
            if (!MainVar.UseSpeedTree)
            {
                if (!param.useLink)
                    treeSql += " and t.TypeDenom != 'LINK'";
                if (!param.showMeters)
                    treeSql += " and t.TypeDenom != 'METER'";
                // Calculated data, its directories and tariffs are dropped unless useCalcData or
                // onlyTarif is set. onlyTarif still drops CALCDATA rows but keeps directories and
                // tariffs.
                if (!param.useCalcData && !param.onlyTarif)
                    treeSql += " and t.TypeDenom != 'CALCDATA'  AND t.TypeDenom!='CDDIR' AND t.TypeDenom!='CDDIRGROUP' AND t.TypeDenom != 'TARIFF' ";
                if (param.onlyTarif)
                    treeSql += " and t.TypeDenom != 'CALCDATA' ";

                // Deletion and SchetMode filters apply only when meters are shown. SchetMode 0 is
                // always accepted here, so schetMode "1,2" yields " and SchetMode in (0,1,2)".
                if (param.showMeters)
                {
                    if (!param.useDel)
                        treeSql += " and del = 0";
                    if (!string.IsNullOrEmpty(param.schetMode))
                        treeSql += " and SchetMode in (0," + param.schetMode + ")";
                }
                // Rows with eType 0 pass together with the requested energy type; eType 3 gives "
                // and eType in (0,3)".
                if (param.eType != 0) treeSql += " and eType in (0," + param.eType + ")";
            }
            // Only FIDER and CALCDATA rows are limited to the objRef ids in sqlFiders, and rows of
            // other types pass. With eType above 1, those rows must also carry that etype. This
            // clause and the ones after it are added in both modes.
            if (param.sqlFiders != "")
                treeSql += " and ((t.TypeDenom != 'FIDER' AND t.TypeDenom != 'CALCDATA') or ((t.TypeDenom = 'FIDER' OR t.TypeDenom = 'CALCDATA')" +
                    (param.eType > 1 ? string.Format(" and t.etype={0}", param.eType) : "") + " and objRef in (" + param.sqlFiders + ")))";
            // Without nodeDenom, the listed ids are matched against the objRef of FIDER, CALCDATA
            // and TARIFF rows. With nodeDenom, they are matched against the idnode of rows of that
            // type, and rows of other types pass.
            if (param.fidersToIgnore != "")
                treeSql += string.IsNullOrEmpty(param.nodeDenom) ?
                    " and ((t.TypeDenom != 'FIDER' AND t.TypeDenom != 'CALCDATA' AND t.TypeDenom != 'TARIFF') or ((t.TypeDenom = 'FIDER' OR t.TypeDenom = 'CALCDATA' OR t.TypeDenom = 'TARIFF') " +
                     (param.eType > 1 ? string.Format("and t.etype={0}", param.eType) : "") + " and objRef not in (" + param.fidersToIgnore + ")))"
                    : string.Format(" AND ((t.typedenom = '{0}' AND idnode not in ({1})) OR t.typedenom <> '{0}')", param.nodeDenom, param.fidersToIgnore);
            // Hides every fider-like row: FIDER, CALCDATA and TARIFF.
            if (!param.showFiders)
                treeSql += " and t.TypeDenom != 'FIDER' AND t.TypeDenom != 'CALCDATA' AND t.TypeDenom != 'TARIFF'";
            // Restricts rows to the nodes the user may see, and a full list of "0" adds no
            // restriction. On PostgreSQL with UseFunc and a UzelList other than "" or "0",
            // nodetree2 expands the list on the server; otherwise the full id list is inlined.
            string usersNodeSql = string.Empty;
            if (MainVar.UserInfo.UzelFullListStr != "0")
                if (MainVar.UserInfo.UseFunc &&
                    Config.Instance.DB_TYPE == "PG" &&
                    (MainVar.UserInfo.UzelList != "" && MainVar.UserInfo.UzelList != "0")
                )
                {
                    usersNodeSql =
                        string.Format(" and t.idNode in (select nodetree2('{0}',0)) ", MainVar.UserInfo.UzelList);
                }
                else
                {
                    usersNodeSql = string.Format(" and t.idNode in ({0}) ", MainVar.UserInfo.UzelFullListStr);
                }

            // A node filter replaces the clause with the nodetree2 expansion of filterNodes and
            // keeps the user restriction after it. Example: filterNodes "7" with tp 5 gives " and
            // t.idNode in (select nodetree2('7',2))" followed by the user clause; a fullRefresh
            // with any other tp passes 0 instead of 2.
            if ((param.fullRefresh || param.tp == 5) && !string.IsNullOrEmpty(param.filterNodes))
            {
                usersNodeSql = string.Format(" and t.idNode in (select nodetree2('{0}',{1})) {2}", param.filterNodes, param.tp == 5 ? 2 : 0, usersNodeSql);
            }

            if (MainVar.UseSpeedTree && param.eType > 1 && MainVar.cDB_TYPE == "PG")
            {
                if (MainVar.CompareVersion(MainVar.DB_VERS, "4.1.4.1") >= 0)
                {
                    if (param.useCalcData)
                        usersNodeSql += " AND (SubTreeMeterExist(t.idnode," + param.eType + ") OR t.typedenom IN ('CALCDATA','CDDIR','CDDIRGROUP'))"; //существование внутри узла - счетчиков с типом электроэнергии
                    else
                    {
                        if (param.onlyTarif)
                        {
                            usersNodeSql += " AND (SubTreeMeterExist(t.idnode," + param.eType + ") OR t.typedenom IN ('CDDIR','TARIFF'))"; //существование внутри узла - счетчиков с типом электроэнергии
                        }
                        else
                            usersNodeSql += " AND SubTreeMeterExist(t.idnode," + param.eType + ")"; //существование внутри узла - счетчиков с типом электроэнергии
                    }
                }
                else
                    usersNodeSql += " AND t.eType in (0," + param.eType + ")";
            }

            // Fills the speed template. {0} starts at idnode=findNode in partial mode, else at
            // parentref=0. {1} is the depth: StartTreeLevelCount with no findNode,
            // NextTreeLevelCount+1 for a plain partial load, otherwise 100. {2} is the user or
            // filter clause, {3} and {4} are the billing serial column and its join, and {5} and
            // {6} are LoadConfTree2's backlight field and condition. The classic query has only
            // {0}.
            if (MainVar.UseSpeedTree)
                treeSql = string.Format(treeSql, (!string.IsNullOrEmpty(param.findNode) && string.IsNullOrEmpty(param.filterNodes) && (param.findNode != "-1")) ? "idnode=" + param.findNode : "parentref=0",
                    string.IsNullOrEmpty(param.findNode) ? TreeSql.StartTreeLevelCount
                    : !param.readAllSubNodes && string.IsNullOrEmpty(param.filterNodes) ? TreeSql.NextTreeLevelCount + 1 : 100, usersNodeSql
                    , param.useBillingNum ? "COALESCE(sp.val,'') as serial2," : ""
                    , param.useBillingNum ? "LEFT JOIN t_schetparam sp on sp.idschet = ser.idschet and sp.paramname = 'BILLING_SERIAL'" : ""
                    , LoadConfTree2.backLightField, LoadConfTree2.backLightCond);
            else
                treeSql = string.Format(treeSql, usersNodeSql);

            DataSet ds;
            // Filtered loads bypass TreeData and query through dm directly. Either way the rows
            // land in a table named v_Conf_Tree, which loadTreeFromPoint reads by that name. A
            // failed fetch returns with the tree as left above, so in full mode it stays cleared.
            if (MainVar.UseSpeedTree && string.IsNullOrEmpty(param.filterNodes))
            {
                ds = TreeData.GetDataSet(TreeControl.eTreeType.FiderSelect, treeSql, param);
                if (ds == null)
                    return;
            }
            else
            {
                ds = new DataSet();
                if (param.dm == null || !param.dm.ExecQry(ds, "v_Conf_Tree", treeSql))
                    return;
            }
            // Set when findNode was found in the existing tree; it later limits pruning to the
            // selected node in speed mode.
            bool nodeExist = false;
            try
            {
                TreeNode parentNode = null;
                Int32 parentIndex = -1;
                // In a partial refresh, the found node is normally removed, and its parent and
                // position are remembered so the reloaded row goes back at the same index. When
                // readAllSubNodes is set, the node is kept with its children cleared, and the
                // subtree is reloaded under it. With no match, parentNode stays null and loading
                // starts at parentref 0.
                if (!string.IsNullOrEmpty(param.findNode) && tree.Nodes.Count > 0)
                {
                    var theNodes = tree.Nodes.Find(param.findNode, true);
                    if (theNodes.Length > 0)
                    {
                        tree.SelectedNode = theNodes[0];
                        if (!param.readAllSubNodes)
                        {
                            parentNode = tree.SelectedNode.Parent;
                            parentIndex = tree.SelectedNode.Index;
                            tree.SelectedNode.Remove();
                        }
                        else
                        {
                            parentNode = tree.SelectedNode;
                            parentIndex = 0;
                            tree.SelectedNode.Nodes.Clear();
                        }
                        nodeExist = true;
                    }
                }

                // An exception while attaching rows, such as a non-numeric eType in addNode, ends
                // loading at that row. The catch discards it, and the method goes on to selection
                // and pruning.
                loadTreeFromPoint(tree, ds, parentNode, parentIndex, param);

            }
            catch { }

            // The node removed above was replaced by a new object, so it is found again by name,
            // selected, scrolled into view and expanded.
            if (!string.IsNullOrEmpty(param.findNode) && !param.readAllSubNodes)
            {
                var theNodes = tree.Nodes.Find(param.findNode, true);
                if (theNodes.Length > 0)
                {
                    tree.SelectedNode = theNodes[0];
                    theNodes[0].EnsureVisible();
                    if (tree.SelectedNode != null) //проверки на всякий случай
                        tree.SelectedNode.Expand();
                }
            }

            // Pruning skips sort-only reloads. After a partial speed-mode refresh, only the
            // selected node's direct children are pruned; otherwise the whole tree is pruned.
            if (param.delEmpty && !param.sortChanged)
            {
                //удаление прочерков
                if (nodeExist && MainVar.UseSpeedTree)
                {
                    if (tree.SelectedNode != null && tree.SelectedNode is ConfTreeNode) //проверки на всякий случай
                        DeleteEmptyNode(tree.SelectedNode as ConfTreeNode, param.showMeters, param.nodeDenom);
                }
                else
                    DeleteEmptyNodes(tree, param.showMeters, param.nodeDenom);
            }
        }

        /// <summary>
        /// Attaches every row whose parentref equals the parent's idnode, or 0 for roots, then
        /// recurses into each created node with parentIndex -1 so that deeper levels are appended.
        /// addNode returns null for a rejected row, so that row's whole subtree is skipped even
        /// though it is in the DataSet.
        /// </summary>
        private static void loadTreeFromPoint(TreeView ConfTree, DataSet ds, TreeNode parentNode, Int32 parentIndex, LoadTreeParams param)
        {
            // Node names hold idnode values, so Name must parse as an integer.
            Int32 parentCode = parentNode != null ? Convert.ToInt32(parentNode.Name) : 0;
            string sortStr = string.Empty;
            // Alphabet sorts by nodename then objref, and Number sorts by sortnum, objref,
            // nodename. Any other order leaves the sort string empty, and DataTable.Select returns
            // rows without a requested sort.
            switch (param.sort)
            {
                case TreeSortOrder.Alphabet: sortStr = "nodename, objref"; break;
                case TreeSortOrder.Number: sortStr = "sortnum, objref, nodename"; break;
            }           
            var typeDenom = (parentNode as ConfTreeNode)?.TypeDenom;
            IEnumerable<DataRow> rows = ds.Tables["v_Conf_Tree"].Select("parentref = " + parentCode, sortStr);
            // Under a calc directory, subdirectories come before the other children; at the root,
            // calc directories move to the end. Concat keeps the sorted order within each group.
            if (typeDenom =="CDDIR" || typeDenom == "CDDIRGROUP")
            {
                rows = rows.Where(r => IsCalcDataDir(r)).Concat(rows.Where(r => !IsCalcDataDir(r)));
            }
            else if (parentCode==0)
            {
                rows = rows.Where(r => !IsCalcDataDir(r)).Concat(rows.Where(r => IsCalcDataDir(r)));
            }
            foreach (DataRow row in rows)
            {
                TreeNode newNode = addNode(ConfTree, row, parentNode, parentIndex, param);
                if (newNode != null)
                    loadTreeFromPoint(ConfTree, ds, newNode, -1, param);
            }
        }
        /// <summary>
        /// Возвращает список выделенных узлов и подузлов (рекурсия!) 
        /// </summary>
        public static string GetNodeListDown(ecTreeNode curNode, ref string selNodes)
        {
            // FIDER and LINK nodes stand for themselves and a METER is replaced by its parent's
            // name, so none of them is expanded further.
            string nodeList = string.Empty;
            if (curNode != null)
            {
                if (curNode.TypeDenom == "FIDER" || curNode.TypeDenom == "LINK")
                    return curNode.Name;
                else if (curNode.TypeDenom == "METER")
                    return curNode.Parent.Name;
                nodeList = curNode.Name;
            }

            // In speed mode the fider part of the result is cached in selNodes and recomputed only
            // while tree.SelectedChange is set, which is then cleared. A right-click returns just
            // the node's own name. The query maps the selected fider ids back to FIDER and LINK
            // node ids, limited to curNode's nodetree subtree when nodeList is not empty.
            TreeControl tree = curNode.TreeView.Parent as TreeControl;
            if (MainVar.UseSpeedTree)
            {
                if (tree.SelectedChange)
                {
                    if (tree.MouseRightButtonPressed)
                        return curNode.Name;
                    string fiderList = GetSelectedFiders(tree);
                    if (!string.IsNullOrEmpty(fiderList))
                        selNodes = tree.TreeDM.GetStrObjectList("select idnode from t_conftree where " + (string.IsNullOrEmpty(nodeList) ? "" : "idnode in (select id from " +
                        "nodetree(" + nodeList + ",1)) and") + " objref in (" + fiderList + ") and typedenom in ('FIDER','LINK')");
                    else
                        selNodes = string.Empty;
                    tree.SelectedChange = false;
                }
                if (selNodes != string.Empty)
                    nodeList += "," + selNodes;
            }
            else
            {
                // In classic mode the loaded children are walked recursively, each adding its own
                // list, with the same selNodes reference passed down.
                foreach (ConfTreeNode node in curNode == null ? tree.Nodes : curNode.Nodes)
                {
                    string childList = GetNodeListDown(node, ref selNodes);
                    if (childList != string.Empty)
                        nodeList += "," + childList;
                }
            }
            // Trimming removes the leading comma left when the starting name is empty.
            return nodeList.Trim(new char[] { ',' });
        }

        /// <summary>
        /// Returns the created node, or null when the row is filtered out. The checks repeat the
        /// SQL filters because the speed-mode SQL has none of the type filters. It reads idnode,
        /// typedenom and nodename by positions 0, 1 and 2, so the query must return those columns
        /// first, as the billing query does.
        /// </summary>
        private static TreeNode addNode(TreeView ConfTree, DataRow row, TreeNode parentNode, Int32 parentIndex, LoadTreeParams param)
        {
            string TypeDenom = row[1].ToString();
            //Отфильтровка элементов
            if (param.onlyTarif && TypeDenom != "TARIFF" && TypeDenom != "CDDIR" && TypeDenom != "CDDIRGROUP") return null;
            if ((!param.useCalcData && (TypeDenom == "CALCDATA" || TypeDenom == "CDDIR" || TypeDenom == "CDDIRGROUP"))) return null;
            if (!param.showMeters && TypeDenom == "METER") return null;
            if (!param.useLink && TypeDenom == "LINK") return null;
            // useUnbalanceOnly drops CALCDATA and TARIFF. Otherwise, when meters are hidden and
            // schetMode is "0", onlyTarif keeps only tariffs and calc directories, and useCalcData
            // keeps only calc-related types.
            if (param.useUnbalanceOnly)
            {
                if (TypeDenom == "CALCDATA" || TypeDenom == "TARIFF") return null;
            }
            else {
                if (param.onlyTarif && !param.showMeters && param.schetMode == "0")
                {
                    if (TypeDenom != "TARIFF" && TypeDenom != "CDDIR" && TypeDenom != "CDDIRGROUP")
                        return null;
                }
                if (param.useCalcData && !param.showMeters && param.schetMode == "0")
                {
                    if (TypeDenom != "CALCDATA" && TypeDenom != "CDDIR" && TypeDenom != "CDDIRGROUP" && TypeDenom != "TARIFF")
                        return null;
                }
            }
            bool idDel = false;
            // Only meters are checked for deletion and counting mode; idDel also selects the
            // deleted-meter image.
            if (TypeDenom == "METER")
            {
                idDel = row["Del"].ToString() == "1";
                if (!param.useDel & idDel) return null;
                // schetMode is a comma list compared as strings with the row's SchetMode, and "0"
                // or an empty value disables the check. Example: schetMode "1,3" keeps a meter
                // with SchetMode 3 and returns null for one with 2.
                if (!string.IsNullOrEmpty(param.schetMode) && param.schetMode != "0")
                {
                    string rowSchetMode = row["SchetMode"].ToString();
                    string[] schetModes = param.schetMode.Split(',');
                    bool schetInc = false;
                    foreach (string mode in schetModes)
                    {
                        schetInc = mode == rowSchetMode;
                        if (schetInc)
                            break;
                    }
                    if (!schetInc) return null;
                }
            }
            var name = row[2].ToString();
            var TypeName = row["TypeName"].ToString();
            var serial = row["Serial"].ToString();
            var serial2 = param.useBillingNum ? row["Serial2"].ToString() : serial;
            // FIDER and LINK names get a suffix in parentheses. It holds the serial with
            // useSerial, or serial2 with useBillingNum, which takes precedence over useSerial. An
            // empty value shows the cSerialNotPresent resource text.
            if ((TypeDenom == "FIDER" || TypeDenom == "LINK") && param.useSerial && !param.useBillingNum)
                name += string.Format(" ({0})", string.IsNullOrEmpty(serial) ? ARM.Properties.CommonResource.cSerialNotPresent : serial);
            if ((TypeDenom == "FIDER" || TypeDenom == "LINK") && param.useBillingNum)
                name += string.Format(" ({0})", string.IsNullOrEmpty(serial2) ? ARM.Properties.CommonResource.cSerialNotPresent : serial2);
            // A non-numeric objRef leaves IdReal at 0, while a non-numeric eType or idType throws
            // and ends the load in LoadTree's catch.
            int.TryParse(row["objRef"].ToString(), out var IdReal);
            var eType = int.Parse(row["eType"].ToString());
            var idType = int.Parse(row["idType"].ToString());
            int imageIndex = GetNumImage(TypeDenom, row["NameTypeSchet"].ToString(), idDel, param.ilTree);
            var newNode = new ConfTreeNode
            {
                Name = row[0].ToString(),
                Text = name,
                TypeDenom = TypeDenom,
                IdReal = IdReal,
                TypeName = TypeName,
                IDType = idType,
                IsDel = idDel,
                EType = eType,
                ImageIndex = imageIndex,
                SelectedImageIndex = imageIndex
            };
            // Duplicates by name are checked only under a parent, where a duplicate is not
            // inserted but the new node is still returned. A parentIndex of 0 or more inserts at
            // that position; otherwise the node is appended.
            if (parentNode != null)
            {
                if (parentNode.Nodes.Find(newNode.Name, false).Length == 0)
                    if (parentIndex >= 0)
                        parentNode.Nodes.Insert(parentIndex, newNode);
                    else
                        parentNode.Nodes.Add(newNode);
            }
            else
                if (parentNode == null && parentIndex >= 0)
                ConfTree.Nodes.Insert(parentIndex, newNode);
            else
                ConfTree.Nodes.Add(newNode);

            return newNode;
        }

        /// <summary>
        /// Looks images up by key in ilConfTree. A meter uses its meter type name and falls back to
        /// "METER", and a deleted meter takes the next index, so each meter image must be followed
        /// by its deleted variant. Other types use TypeDenom and fall back to "EMPTY". Example:
        /// "METER" at index 4 with isDel gives 5; if neither meter key exists, -1 becomes 0.
        /// </summary>
        private static int GetNumImage(string TypeDenom, string NameTypeSchet, bool isDel, ImageList ilConfTree)
        {
            if (ilConfTree == null)
                return -1;
            if (TypeDenom == "METER")
            {
                Int32 imgIndex = ilConfTree.Images.IndexOfKey(NameTypeSchet);
                if (imgIndex == -1)
                    imgIndex = ilConfTree.Images.IndexOfKey("METER");
                if (isDel)
                    imgIndex++;
                return imgIndex;
            }
            else
            {
                Int32 imgIndex = ilConfTree.Images.IndexOfKey(TypeDenom);
                if (imgIndex == -1)
                    imgIndex = ilConfTree.Images.IndexOfKey("EMPTY");
                return imgIndex;
            }
        }

        /// <summary>
        /// Removes childless nodes, and i-- after each Remove makes up for the shifted indexes so
        /// no sibling is skipped. In speed mode only root nodes without children are removed, and
        /// nothing deeper is examined.
        /// </summary>
        private static void DeleteEmptyNodes(TreeView ConfTree, bool useMeter, string nodeDenom)
        {
            for (Int32 i = 0; i < ConfTree.Nodes.Count; i++)
            {
                var treeNode = ConfTree.Nodes[i];
                if (MainVar.UseSpeedTree)
                {
                    if (treeNode.Nodes.Count == 0)
                    {
                        treeNode.Remove();
                        i--;
                    }
                }
                else
                {
                    // Children are pruned first, so a branch emptied by that pass is removed too.
                    // Since && binds before ||, a childless node goes when meters are hidden and
                    // it is not LINK or FIDER, or when meters are shown and it is not METER, so a
                    // FIDER with no meters goes then. CALCDATA, TARIFF, MANUNBAL and nodeDenom
                    // nodes stay.
                    DeleteEmptyNode(treeNode, useMeter, nodeDenom);
                    string TypeDenom = getTypeDenom(treeNode);
                    if (treeNode.Nodes.Count == 0)
                        if (TypeDenom != "LINK" && TypeDenom != "FIDER" && !useMeter
                            || TypeDenom != "METER" && useMeter)
                            if (TypeDenom != "CALCDATA" && TypeDenom != "TARIFF" && TypeDenom != "MANUNBAL")
                                if (string.IsNullOrEmpty(nodeDenom) || TypeDenom != nodeDenom)
                                {
                                    treeNode.Remove();
                                    i--;
                                }
                }
            }
        }
        /// <summary>
        /// Prunes below Node. In speed mode it looks only at the direct children and removes
        /// childless CDDIR nodes, and childless FIDER or LINK nodes while meters are shown, unless
        /// their type equals nodeDenom. In classic mode it recurses with the same rules as
        /// DeleteEmptyNodes.
        /// </summary>
        private static void DeleteEmptyNode(TreeNode Node, bool useMeter, string nodeDenom)
        {
            for (Int32 i = 0; i < Node.Nodes.Count; i++)
            {
                var treeNode = Node.Nodes[i];
                if (MainVar.UseSpeedTree)
                {
                    string TypeDenom = getTypeDenom(treeNode);
                    if (treeNode.Nodes.Count == 0)
                        if (TypeDenom == "FIDER" && useMeter
                            || TypeDenom == "LINK" && useMeter || TypeDenom == "CDDIR")
                            if (string.IsNullOrEmpty(nodeDenom) || TypeDenom != nodeDenom)
                            {
                                treeNode.Remove();
                                i--;
                            }
                }
                else
                {
                    DeleteEmptyNode(treeNode, useMeter, nodeDenom);
                    string TypeDenom = getTypeDenom(treeNode);
                    if (treeNode.Nodes.Count == 0)
                        if (TypeDenom != "LINK" && TypeDenom != "FIDER" && !useMeter
                            || TypeDenom != "METER" && useMeter)
                            if (TypeDenom != "CALCDATA" && TypeDenom != "TARIFF" && TypeDenom != "MANUNBAL")
                                if (string.IsNullOrEmpty(nodeDenom) || TypeDenom != nodeDenom)
                                {
                                    treeNode.Remove();
                                    i--;
                                }
                }
            }
        }

        /// <summary>
        /// Collects the IdReal of checked fider-like nodes (FIDER, CALCDATA, LINK, TARIFF) in
        /// depth-first order. A fider-like node ends the descent whether it is checked or not.
        /// Example: checked fiders 10 and 12 under one folder give "10,12".
        /// </summary>
        public static string GetCheckedFiders(TreeView ConfTree)
        {
            String fiderList = "";
            String comma = "";
            foreach (TreeNode Node in ConfTree.Nodes)
            {
                if (isFiderDenom(Node))
                {
                    if (Node.Checked)
                    {
                        fiderList += comma + getIdReal(Node).ToString();
                        comma = ",";
                    }
                }
                else
                {
                    string result = CheckedFiders(Node);
                    if (result != "")
                    {
                        fiderList += comma + result;
                        comma = ",";
                    }
                }

            }
            return fiderList;
        }

        /// <summary>
        /// Same walk as GetCheckedFiders, starting from the TreeControl's root nodes.
        /// </summary>
        public static string GetCheckedFiders1(TreeControl ConfTree)
        {
            String fiderList = "";
            String comma = "";
            foreach (TreeNode Node in ConfTree.Nodes)
            {
                if (isFiderDenom(Node))
                {
                    if (Node.Checked)
                    {
                        fiderList += comma + getIdReal(Node).ToString();
                        comma = ",";
                    }
                }
                else
                {
                    string result = CheckedFiders(Node);
                    if (result != "")
                    {
                        fiderList += comma + result;
                        comma = ",";
                    }
                }

            }
            return fiderList;
        }

        /// <summary>
        /// Recursive part of the checked-fider walk; an empty child result adds no comma.
        /// </summary>
        private static String CheckedFiders(TreeNode Node)
        {
            String fiderList = "";
            String comma = "";
            foreach (TreeNode CNode in Node.Nodes)
            {
                if (isFiderDenom(CNode))
                {
                    if (CNode.Checked)
                    {
                        fiderList += comma + getIdReal(CNode).ToString();
                        comma = ",";
                    }
                }
                else
                {
                    string result = CheckedFiders(CNode);
                    if (result != "")
                    {
                        fiderList += comma + result;
                        comma = ",";
                    }
                }
            }
            return fiderList;
        }

        /// <summary>
        /// Empty entries are skipped, so "5,,7" becomes 5 and 7; a non-numeric entry makes
        /// int.Parse throw.
        /// </summary>
        public static void SetCheckedFiders(TreeView ConfTree, string Fiders)
        {

            ArrayList List = new System.Collections.ArrayList();
            string[] arrFiders = Fiders.Split(new string[] { "," }, StringSplitOptions.None);
            foreach (String CurFider in arrFiders)
                if (CurFider != "") List.Add(int.Parse(CurFider));

            SetCheckedFiders(ConfTree, List);
        }

        /// <summary>
        /// The entries are boxed ints, and ArrayList.Contains compares with Equals, so a node's int
        /// IdReal matches them. A matched fider is checked, then selected while it is expanded, and
        /// the selection is cleared again. Nodes that are not fiders are searched recursively by
        /// CheckFiders.
        /// </summary>
        public static void SetCheckedFiders(TreeView ConfTree, ArrayList Fiders)
        {
            foreach (TreeNode Node in ConfTree.Nodes)
            {
                if (isFiderDenom(Node))
                {
                    if (Fiders.Contains(getIdReal(Node)))
                    {
                        Node.Checked = true;
                        ConfTree.SelectedNode = Node;
                        Node.Expand();
                        ConfTree.SelectedNode = null;
                    }
                }
                else
                    CheckFiders(Node, Fiders);
            }
        }

        private static void CheckFiders(TreeNode Node, ArrayList Fiders)
        {
            foreach (TreeNode CNode in Node.Nodes)
            {
                if (isFiderDenom(CNode))
                {
                    if (Fiders.Contains(getIdReal(CNode)))
                    {
                        CNode.Checked = true;
                        // A node not attached to a tree has no TreeView, so selection and
                        // expansion are skipped and only Checked is set.
                        var ConfTree = CNode.TreeView;
                        if (ConfTree != null)
                        {
                            ConfTree.SelectedNode = CNode;
                            CNode.Expand();
                            ConfTree.SelectedNode = null;
                        }
                    }
                }
                else
                {
                    CheckFiders(CNode, Fiders);
                }

            }
        }
        /// <summary>
        /// Both node classes carry TypeDenom; any other TreeNode yields an empty string, which
        /// GetFiderList treats as untyped.
        /// </summary>
        private static string getTypeDenom(TreeNode n)
        {
            if (n is ConfTreeNode)
                return (n as ConfTreeNode).TypeDenom;
            else
            if (n is ViewTreeNode)
                return (n as ViewTreeNode).TypeDenom;
            return "";
        }
        private static bool isFiderDenom(TreeNode n)
        {
            string typedenom = getTypeDenom(n);
            return typedenom == "FIDER" || typedenom == "CALCDATA" || typedenom == "LINK" || typedenom == "TARIFF";
        }
        /// <summary>
        /// Returns -1 for a node of neither class.
        /// </summary>
        private static int getIdReal(TreeNode n)
        {
            if (n is ConfTreeNode)
                return (n as ConfTreeNode).IdReal;
            else
            if (n is ViewTreeNode)
                return (n as ViewTreeNode).IdReal;
            return -1;
        }
        /// <summary>
        /// Returns fider ids under CurNode from the loaded nodes only. A fider-like node yields its
        /// own IdReal. A MANUNBAL node with dm yields the idmission=1 members of its formula, with
        /// IdReal passed as the {0} argument, and any exception there yields "". Other nodes join
        /// their children's results.
        /// </summary>
        public static string GetFiderList(TreeNode CurNode, DM dm = null)
        {
            if (CurNode == null)
                return "";
            string tDenom = getTypeDenom(CurNode);
            if (tDenom == "")
                return "";

            if (isFiderDenom(CurNode))
                return getIdReal(CurNode).ToString();
            else
            if (tDenom == "MANUNBAL" && dm != null)
            {
                try
                {
                    return dm.GetStrObjectList("select idfiders from t_formula_member where idformula in (select idformula from t_fiders where idfiders={0}) and idmission=1", getIdReal(CurNode));
                }
                catch
                {
                    return "";
                }
            }
            else
            {
                String FiderList = "";
                String comma = "";
                foreach (TreeNode CNode in CurNode.Nodes)
                {
                    if (isFiderDenom(CNode))
                    {
                        FiderList += comma + getIdReal(CNode).ToString();
                        comma = ",";
                    }
                    else
                    {
                        string result = GetFiderList(CNode, dm);
                        if (result != "")
                        {
                            FiderList += comma + result;
                            comma = ",";
                        }
                    }
                }
                return FiderList;
            }
        }

        /// <summary>
        /// Builds a comma list of fider ids for the selected node, or for every selected node in
        /// multi-select. In speed mode outside filter mode, readAll first loads the node's whole
        /// subtree through tree.LoadTree with readAllSubNodes true, sets it back to false and then
        /// walks it. Without readAll, the database supplies the ids through getNodeAllowedFiders.
        /// Otherwise the loaded nodes are walked.
        /// </summary>
        public static string GetSelectedFiders(TreeControl tree, bool readAll = false)
        {
            var SelectedFiders = "";

            if (tree.UseMultiSelect)
            {
                foreach (MWTreeNodeWrapper nw in tree.SelNodes.Values)
                {
                    var node = nw.Node;
                    string fiderList;
                    if (MainVar.UseSpeedTree && node != null && !tree.OnFilterMode)
                    {
                        if (readAll)
                        {
                            tree.Param.doSelectNode = true;
                            tree.Param.readAllSubNodes = true;
                            tree.LoadTree(node.Name, node.Name == "0");
                            tree.Param.readAllSubNodes = false;
                            fiderList = GetFiderList(node, tree.Param.dm);
                        }
                        else
                            fiderList = getNodeAllowedFiders(node.Name, tree.TreeDM);
                    }
                    else
                        fiderList = GetFiderList(node, tree.Param.dm);
                    // Pieces are joined while skipping empty ones: "1,2", then "", then "3" give
                    // "1,2,3".
                    SelectedFiders += (SelectedFiders.Length > 0 && fiderList.Length > 0 ? "," : "") + fiderList;
                }
            }
            else
            {
                // A null SelectedNode goes to GetFiderList, which returns an empty string.
                var CurNode = tree.SelectedNode;
                string fiderList;
                if (MainVar.UseSpeedTree && CurNode != null && !tree.OnFilterMode)
                {
                    if (readAll)
                    {
                        tree.Param.doSelectNode = true;
                        tree.Param.readAllSubNodes = true;
                        tree.LoadTree(CurNode.Name, CurNode.Name == "0");
                        tree.Param.readAllSubNodes = false;
                        fiderList = GetFiderList(CurNode, tree.Param.dm);
                    }
                    else
                        fiderList = getNodeAllowedFiders(CurNode.Name, tree.TreeDM);
                }
                else                    
                    fiderList = GetFiderList(CurNode, tree.Param.dm);
                SelectedFiders += (SelectedFiders.Length > 0 && fiderList.Length > 0 ? "," : "") + fiderList;
            }
            return SelectedFiders;
        }

        /// <summary>
        /// Asks fgetnodefidersid for the node's fider ids and, when role checks are on, narrows
        /// them to the user's allowed fiders. An allowed list containing "0" allows all, and an
        /// empty one allows none. Intersect keeps the allowed list's order and drops duplicates:
        /// allowed "1,2,3" and node "3,2,4" give "2,3".
        /// </summary>
        private static string getNodeAllowedFiders(string idNode, DM dm, string allowedFiders = null)
        {
            string fiderNodes = dm.GetStrObjectList("select id from " + MainVar.FuncPrefix + "fgetnodefidersid(" + idNode + ")");
            if (MainVar.UserInfo.useEcRole)
            {
                if (string.IsNullOrEmpty(allowedFiders))
                    allowedFiders = MainVar.UserInfo.getAllowedFiders(dm, false);
                if (!string.IsNullOrEmpty(allowedFiders))
                {
                    if (MainVar.FindInList(allowedFiders, "0"))
                        return fiderNodes;
                    else
                    {
                        var res = allowedFiders.Split(',').Intersect(fiderNodes.Split(',')).ToArray<string>();
                        fiderNodes = string.Join(",", res);
                        return fiderNodes;
                    }
                }
                else
                    return string.Empty;
            }
            else
                return fiderNodes;
        }

        /// <summary>
        /// Returns node ids, not fider ids. Filter mode walks the loaded ViewTreeNodes; otherwise
        /// the database expands each selected node. Links are included when Param is null or
        /// useLink is set, and calculated data never is.
        /// </summary>
        public static string GetSelectedFiderNodes(TreeControl tree)
        {
            var SelectedFiderNodes = "";
            if (tree.OnFilterMode)
            {
                return GetSelectedFiderNodesFilter(tree);
            }
            else
            {
                if (tree.UseMultiSelect)
                {
                    foreach (MWTreeNodeWrapper nw in tree.SelNodes.Values)
                    {
                        var node = nw.Node;
                        if (node != null)
                        {
                            string fiderList = getAllowedFiderNodes(node.Name, tree.TreeDM, tree.Param == null || tree.Param.useLink, false);
                            SelectedFiderNodes += !string.IsNullOrEmpty(fiderList) ? (!string.IsNullOrEmpty(SelectedFiderNodes) ? "," : "") + fiderList : "";
                        }
                    }
                }
                else
                {
                    var CurNode = tree.SelectedNode;
                    if (CurNode != null) SelectedFiderNodes = getAllowedFiderNodes(CurNode.Name, tree.TreeDM, tree.Param == null || tree.Param.useLink, false);
                }
                return SelectedFiderNodes;
            }
        }
        /// <summary>
        /// Gathers FIDER node ids, then LINK and CALCDATA ones when asked, and filters them by the
        /// user's allowed nodes. Here only an exact "0" allows all, and an empty allowed list
        /// returns nothing. Example: fiders "4", links "9" and allowed "9,11" give "9".
        /// </summary>
        private static string getAllowedFiderNodes(string idNode, DM dm, bool useLink, bool useCalc)
        {
            string fiderNodes = dm.GetStrObjectList("select id from " + MainVar.FuncPrefix + "fgetnodenodesid(" + idNode + ", 'FIDER')");
            string linkNodes = useLink ? dm.GetStrObjectList("select id from " + MainVar.FuncPrefix + "fgetnodenodesid(" + idNode + ", 'LINK')"): string.Empty;
            string calcNodes = useCalc ? dm.GetStrObjectList("select id from " + MainVar.FuncPrefix + "fgetnodenodesid(" + idNode + ", 'CALCDATA')") : string.Empty;
            fiderNodes += (!string.IsNullOrEmpty(linkNodes) ? "," + linkNodes : "")+
                (!string.IsNullOrEmpty(calcNodes) ? "," + calcNodes : "");            
            if (MainVar.UserInfo.useEcRole)
            {
                string allowedFiderNodes = MainVar.UserInfo.getAllowedFiderNodes(dm);
                if (allowedFiderNodes == "0")
                    return fiderNodes;
                else if (!string.IsNullOrEmpty(allowedFiderNodes))
                {
                    var res = allowedFiderNodes.Split(',').Intersect(fiderNodes.Split(',')).ToArray<string>();
                    fiderNodes = string.Join(",", res);
                    return fiderNodes;
                }
                else
                    return string.Empty;
            }
            else
                return fiderNodes;
        }

        /// <summary>
        /// The direct cast means SelNodes must hold ViewTreeNode objects in filter mode.
        /// </summary>
        public static string GetSelectedFiderNodesFilter(TreeControl tree)
        {
            var SelectedFiderNodes = "";
            if (tree.UseMultiSelect)
            {
                foreach (MWTreeNodeWrapper nw in tree.SelNodes.Values)
                {
                    var node = (ViewTreeNode)nw.Node;
                    if (node != null)
                    {
                        string fiderList = getFiderNodes(node, tree.Param == null || tree.Param.useLink, false);
                        SelectedFiderNodes += !string.IsNullOrEmpty(fiderList) ? (!string.IsNullOrEmpty(SelectedFiderNodes) ? "," : "") + fiderList : "";
                    }
                }
            }
            else
            {
                var CurNode = tree.SelectedNode as ViewTreeNode;
                if (CurNode != null) SelectedFiderNodes = getFiderNodes(CurNode, tree.Param == null || tree.Param.useLink, false);
            }
            return SelectedFiderNodes;
        }

        /// <summary>
        /// Since &amp; binds before ||, FIDER, LINK with useLink and CALCDATA with useCalc return
        /// their own name. Other LINK and CALCDATA nodes return nothing, a METER defers to its
        /// parent, and every other node joins its children's results.
        /// </summary>
        private static string getFiderNodes(ViewTreeNode curNode, bool useLink, bool useCalc)
        {
            if (curNode.TypeDenom == "FIDER" || curNode.TypeDenom == "LINK" & useLink || curNode.TypeDenom == "CALCDATA" & useCalc)
                return curNode.Name;
            else if (curNode.TypeDenom == "LINK" & !useLink || curNode.TypeDenom == "CALCDATA")
                return "";
            else if (curNode.TypeDenom == "METER")
                return getFiderNodes(curNode.Parent as ViewTreeNode, useLink, useCalc);
            else
            {
                string fiderList = "";
                foreach (ViewTreeNode node in curNode.Nodes)
                {
                    string childList = getFiderNodes(node, useLink, useCalc);
                    if (!string.IsNullOrEmpty(childList))
                        fiderList += (!string.IsNullOrEmpty(fiderList) ? "," : "") + childList;
                }
                return fiderList;
            }
        }

        /// <summary>
        /// Unlike the fider walks, every checked node is listed and checked nodes are still
        /// descended, so a parent comes before its checked descendants: checked 3 containing
        /// checked 8 gives "3,8".
        /// </summary>
        public static string GetCheckedNodes(TreeView ConfTree)
        {
            String nodeList = String.Empty;
            String comma = string.Empty;
            foreach (TreeNode Node in ConfTree.Nodes)
            {
                if (Node.Checked)
                {
                    nodeList += comma + Node.Name;
                    comma = ",";
                }
                string result = CheckedNodes(Node);
                if (result != string.Empty)
                {
                    nodeList += comma + result;
                    comma = ",";
                }
            }
            return nodeList;
        }

        /// <summary>
        /// Same rule one level down; the foreach casts each child to ConfTreeNode.
        /// </summary>
        private static String CheckedNodes(TreeNode Node)
        {
            String CheckedFiders = String.Empty;
            String comma = string.Empty;
            foreach (ConfTreeNode CNode in Node.Nodes)
            {
                if (CNode.Checked)
                {
                    CheckedFiders += comma + CNode.Name;
                    comma = ",";
                }
                string result = CheckedNodes(CNode);
                if (result != string.Empty)
                {
                    CheckedFiders += comma + result;
                    comma = ",";
                }
            }
            return CheckedFiders;
        }

        /// <summary>
        /// Ids are compared as strings with node names, so "05" does not match "5", and empty
        /// entries are dropped. Each matched node is made visible by expanding its ancestors.
        /// </summary>
        public static void SetCheckedNodes(TreeView ConfTree, string nodeIds)
        {
            var chkNodes = nodeIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (TreeNode Node in ConfTree.Nodes)
            {
                if (chkNodes.Contains(Node.Name))
                {
                    ExpandToParent(Node);
                    // Sets StateChecker._programChecking for the assignment and then restores the
                    // previous value, so code reading the flag during AfterCheck finds it set and
                    // an outer setting survives.
                    bool programChecking = StateChecker._programChecking;
                    StateChecker._programChecking = true;
                    Node.Checked = true;
                    StateChecker._programChecking = programChecking;
                }
                CheckNodes(Node, chkNodes);
            }
        }

        private static void CheckNodes(TreeNode node, string[] ids)
        {
            foreach (TreeNode CNode in node.Nodes)
            {
                if (ids.Contains(CNode.Name))
                {
                    bool programChecking = StateChecker._programChecking;
                    StateChecker._programChecking = true;
                    CNode.Checked = true;
                    StateChecker._programChecking = programChecking;
                    // Expands the checked node's parent and all its ancestors, which makes the
                    // checked node visible.
                    ExpandToParent(node);
                }
                CheckNodes(CNode, ids);

            }
        }
        /// <summary>
        /// Expands each level upward until a root is reached.
        /// </summary>
        private static void ExpandToParent(TreeNode node)
        {
            node.Expand();
            if (node.Parent != null)
                ExpandToParent(node.Parent);
        }
        /// <summary>
        /// Returns the names of SHINA nodes at or below CurNode; a SHINA node is not searched
        /// further.
        /// </summary>
        public static string GetShinasList(TreeNode CurNode)
        {
            if (CurNode == null)
                return string.Empty;
            string tDenom = getTypeDenom(CurNode);
            if (tDenom == "SHINA")
                return CurNode.Name;
            else
            {
                String ShinaList = "";
                String comma = "";
                foreach (TreeNode CNode in CurNode.Nodes)
                {
                    tDenom = getTypeDenom(CNode);
                    if (tDenom == "SHINA")
                    {
                        ShinaList += comma + CNode.Name;
                        comma = ",";
                    }
                    else
                    {
                        string result = GetShinasList(CNode);
                        if (result != string.Empty)
                        {
                            ShinaList += comma + result;
                            comma = ",";
                        }
                    }
                }
                return ShinaList;
            }
        }

        /// <summary>
        /// DataRow lookup by column name ignores case, so "typedenom" matches the view's column.
        /// </summary>
        internal static bool IsCalcDataDir(DataRow r) => new[] { "CDDIR", "CDDIRGROUP" }.Contains(r["typedenom"].ToString());
    }
}
