/*
 * Builds, or partly rebuilds, a configuration TreeView from SQL query rows. LoadTree decides
 * whether to clear the tree, builds a WHERE filter from the user's node lists and the display
 * options, picks a query template by database type and tree mode, and fetches a DataSet. It then
 * passes the rows to one of two depth-first loaders, which call addNode for each row. addNode
 * skips unwanted rows, picks an icon through GetNumImage's static cache, and attaches the node to
 * its parent. On a partial reload the target node is removed first and its replacement is inserted
 * at the same index; DeleteEmptyNodes can prune empty branches afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using BelleTor;

namespace ARM
{
    public static class LoadConfTree2
    {
        /// <summary>
        /// When true, addNode sets ReadOnly from the row's rdonly column or from the parent chain;
        /// when false, every node is created writable.
        /// </summary>
        public static bool UseReadonly = false;
        /// <summary>
        /// Both SQL fragments are read from MainVar.UseBacklightInTree once, when the class is
        /// first used; addNode reads the blight column that this fragment adds.
        /// </summary>
        public static string backLightField = MainVar.UseBacklightInTree ? ", p2.ParamVal as blight" : "";
        public static string backLightCond = MainVar.UseBacklightInTree ? " left join t_nodeparam p2 on p2.idnode=t.idnode and p2.paramdenom='HP_UTC_ID' and coalesce(p2.paramval,'')!=''" : "";

        /// <summary>
        /// Counts the nodes added by the last LoadTree call: reset before loading and incremented
        /// once per node in addNode.
        /// </summary>
        static int cnt = 0;

        /// <summary>
        /// Static cache that maps an icon key to an ImageList index. It is never cleared here and
        /// does not depend on which ImageList is passed, so indexes found on first use are returned
        /// for every later call.
        /// </summary>
        static Dictionary<string, int> GetNumImage_cache = new Dictionary<string, int>();
        /// <summary>
        /// Entry point. A non-empty param.findNode with existing nodes means reload only that
        /// node's subtree; otherwise the whole tree is loaded.
        /// </summary>
        public static void LoadTree(LoadTreeParams param)
        {
            // The tree is cleared unless this is a partial reload: PG with a findNode other than
            // "", "0" or "-1" and no fullRefresh, or MS with a positive numeric findNode and no
            // fullRefresh. A findNode of "-1" always clears. The ImageList is assigned only when
            // the tree is cleared.
            MWTreeView ConfTree = param.treeView;
            
            // ??????????? ?????
            if (!(Config.Instance.DB_TYPE == "PG" && param.findNode != "" && param.findNode != "0" && !param.fullRefresh) || param.findNode == "-1")
            {
                // ?????? ???? ??? ?????? ????? ? MS ???? ??? ??????)
                if (!(Config.Instance.DB_TYPE == "MS" && !param.fullRefresh && int.TryParse(param.findNode, out int i) && (i > 0)))
                {
                    ConfTree.Nodes.Clear();
                    ConfTree.ImageList = param.ilTree;
                }
            }
            // ????????? ?????? ??????? ????????????
            if (!(ConfTree.Nodes.Count == 0 && Config.Instance.DB_TYPE == "PG")) MainVar.UserInfo.LoadUserAccessFull();

            /////////////////////////////// ??? ?????? ??????

            string Filter = string.Empty;

            // Doubling single quotes keeps the node list inside the SQL string literal passed to
            // nodetree2. Filter is still empty here, so the {1} argument adds nothing.
            if (param.fullRefresh && !string.IsNullOrEmpty(param.filterNodes))
            {
                Filter += string.Format(" AND t.idNode in (select nodetree2('{0}',0)) {1}", param.filterNodes.Replace("'", "''"), Filter);
            }
            // ??????? ?? ?? ???? ?? ???????? ???????
            else if (!String.IsNullOrEmpty(MainVar.UserInfo.UzelList) && !MainVar.FindInList(MainVar.UserInfo.UzelList, "0"))
                if (MainVar.UserInfo.UseFunc && Config.Instance.DB_TYPE == "PG")
                {
                    // This if/else is the body of the else-if above: the user's node list
                    // restricts the tree only when it is non-empty and does not contain "0".
                    Filter += String.Format(" AND t.idNode in (select nodetree2('{0}',0)) ", MainVar.UserInfo.UzelList.Replace("'", "''"));
                }
                else
                {
                    Filter += string.Format(" AND t.idNode in ({0}) ", MainVar.UserInfo.UzelFullListStr);
                }
            // In the plain mode each flag removes one node type from the query. METER is removed
            // only when feeders are shown but meters are not, and an eType other than zero keeps
            // rows of type 0 or of that eType.
            if (!MainVar.UseSpeedTree)
            {
                if (!param.showFiders) Filter += " AND t.typedenom != 'FIDER'";
                if (!param.useLink) Filter += " AND t.typedenom != 'LINK'";
                if (param.showFiders && !param.showMeters) Filter += " AND t.typedenom != 'METER'";
                if (!param.useCalcData) Filter += " AND t.typedenom != 'CDDIR' AND t.typedenom != 'CDDIRGROUP' AND t.typedenom != 'CALCDATA'";
                if (param.eType != 0) Filter += " AND t.eType in (0," + param.eType.ToString() + ")";
            }
            else
            {
                // In speed-tree mode an eType other than zero keeps nodes for which
                // SubTreeMeterExist is true, plus calc-data and link rows of that eType when those
                // options are on.
                if (param.eType != 0)
                {
                    string useCalc = param.useCalcData ? " OR t.typedenom IN ('CALCDATA','CDDIR','CDDIRGROUP')" : ""; ;
                    string useLink = param.useLink ? $" OR (t.typedenom='{NodeTypes.LINK}' AND t.eType={param.eType})" : ""; ;
                    Filter += $" AND (SubTreeMeterExist(t.idnode,{param.eType}){useCalc}{useLink})";
                }
                if (!param.useLink) Filter += $" AND t.TypeDenom != '{NodeTypes.LINK}'";
                // In this mode, hiding feeders removes METER rows from the query.
                if (!param.showFiders) Filter += $" AND t.TypeDenom != '{NodeTypes.METER}'";
                if (!param.useCalcData) Filter += " AND t.typedenom != 'CDDIR' AND t.typedenom != 'CDDIRGROUP' AND t.typedenom != 'CALCDATA'";
            }
            string Sql;

            // ???? ????? ?????? ? ?? ???? ?????
            if (ConfTree.Nodes.Count == 0)
            {
                // Empty tree: load from the root. The PG speed template gets the start condition
                // "parentref=0" and a depth of 100 on a full refresh, otherwise
                // TreeSql.StartTreeLevelCount; other cases use the full-tree template.
                if (Config.Instance.DB_TYPE != "PG")
                {
                    Sql = string.Format(TreeSql.ConfTreeFullSql, Filter, backLightField, backLightCond);
                }
                else
                {
                    if (MainVar.UseSpeedTree)
                    {
                        string useBilling = param.useBillingNum ? "COALESCE(sp.val,'') as serial2," : "";
                        string sqlBilling = param.useBillingNum ? "LEFT JOIN t_schetparam sp on sp.idschet = ser.idschet and sp.paramname = 'BILLING_SERIAL'" : "";

                        Sql = string.Format(TreeSql.ConfTreeLoadSql, new object[] {
                            "parentref=0",
                            param.fullRefresh ? 100 : TreeSql.StartTreeLevelCount,
                            Filter,
                            useBilling,
                            sqlBilling,
                            backLightField, backLightCond
                        });
                    }
                    else
                    {
                        Sql = String.Format(TreeSql.ConfTreeFullSql, Filter, backLightField, backLightCond );
                    }
                }
            }
            else // ???? ??? ???? ? ??? ????? ? ??
            {
                // Existing tree: reload from the node given by findNode. The PG speed template
                // loads NextTreeLevelCount + 1 levels, or 100 when readAllSubNodes is set. The
                // billing arguments add a serial2 column and its join only when useBillingNum is
                // set.
                if (MainVar.UseSpeedTree && Config.Instance.DB_TYPE == "PG")
                    Sql = String.Format(TreeSql.ConfTreeLoadSql, new object[] {
                    "idnode=" + param.findNode, 
                     param.readAllSubNodes ? 100 : TreeSql.NextTreeLevelCount + 1, 
                     Filter + " order by level,sortnum", 
                     param.useBillingNum ? "COALESCE(sp.val,'') as serial2," : "",
                     param.useBillingNum ? "LEFT JOIN t_schetparam sp on sp.idschet = ser.idschet and sp.paramname = 'BILLING_SERIAL'" : "" ,
                     backLightField, backLightCond
                    });
                else if (Config.Instance.DB_TYPE == "MS")
                {
                    Sql = String.Format(TreeSql.ConfTreeLoadNodeMS, param.findNode, Filter, backLightField, backLightCond);
                }
                   
                else
                        Sql = String.Format(TreeSql.ConfTreeLoadNodeOld, param.findNode, Filter, backLightField, backLightCond);
            }
            DataSet ds;
            // ???????? ? ?????????? ?????
            if (MainVar.UseSpeedTree && string.IsNullOrEmpty(param.filterNodes))
            {
                // A null DataSet or a failed query ends the load, leaving the tree as it was after
                // the clearing step above.
                ds = TreeData.GetDataSet(TreeControl.eTreeType.ConfTree, Sql, param);
                if (ds == null) return;
            }
            else
            {
                ds = new DataSet();
                if (param.dm == null || !param.dm.ExecQry(ds, "v_Conf_Tree", Sql)) return;
            }
            // ?????? ? ??????
            bool selected = false;

            // Any exception while building nodes, including an int.Parse failure on a parentref,
            // id or eType column, is swallowed, so the tree keeps whatever nodes were added before
            // it.
            try
            {
                // ??????? ??????? ????, ?????? ?? ???? ? ???? ?????
                TreeNode parentNode = null;
                int parentIndex = -1;

                // ???? ???? ?????
                if (param.findNode != "" && ConfTree.Nodes.Count > 0)
                {
                    // The search uses node Name, which addNode sets from the row id, and includes
                    // all levels. The old node's parent, index and selection state are saved so
                    // the reloaded node goes back to the same place and can be reselected.
                    TreeNode[] findnode = ConfTree.Nodes.Find(param.findNode, true);
                    if (findnode.Length > 0)
                    {
                        parentNode = findnode[0].Parent;
                        parentIndex = findnode[0].Index;

                        selected = findnode[0].IsSelected;

                        ConfTree.Nodes.Remove(findnode[0]);
                    }
                }
                // ?????? ??? 
                cnt = 0;
                // ???????? ??????
                if (MainVar.UseSpeedTree || param.useCalcData) loadTreeFromPoint(ConfTree, ds, parentNode, parentIndex, param);
                else
                {
                    // ?????? ???? ? ?????? ?????? ???? ????
                    var dict = ds.Tables["v_Conf_Tree"].Rows.Cast<DataRow>()
                        .GroupBy(x => int.Parse(x["parentref"].ToString()))
                        .ToDictionary(x => x.Key, x => x.ToList());

                    // Grouping by parentref once lets the recursive loader find each node's
                    // children by key, without filtering the table again at every level.
                    loadTreeFromPoint_dict(ConfTree, dict, parentNode, parentIndex, param);
                }
            }
            catch
            { }
            // After a filtered full refresh the first root node is shown and expanded, and
            // selected only if doSelectNode is set.
            if (param.fullRefresh && !string.IsNullOrEmpty(param.filterNodes) && ConfTree.Nodes.Count > 0)
            {
                if (param.doSelectNode) ConfTree.SelectedNode = ConfTree.Nodes[0];
                ConfTree.Nodes[0].EnsureVisible();
                ConfTree.Nodes[0].Expand();
            }
            else if (!string.IsNullOrEmpty(param.findNode))
            {
                TreeNode[] findnode = ConfTree.Nodes.Find(param.findNode, true);
                if (findnode.Length > 0)
                {
                    // The non-short-circuit | selects the reloaded node if the caller asked for it
                    // or if the removed node was selected.
                    if (param.doSelectNode | selected) ConfTree.SelectedNode = findnode[0];
                    findnode[0].EnsureVisible();
                    findnode[0].Expand();
                }
            }
            // ??? ????????? ?????? ???? ?? ????? ? ?????? ???????
            if (!MainVar.UseSpeedTree && param.eType != 0) DeleteEmptyNodes(ConfTree);
        }





        /// <summary>
        /// Loads the rows whose parentref equals the parent's Name (0 for the root), then recurses
        /// into each added node. Only the top level uses parentIndex; children are appended with
        /// -1.
        /// </summary>
        private static void loadTreeFromPoint(TreeView confTree, DataSet ds, TreeNode parentNode, int parentIndex, LoadTreeParams param)
        {
            // ??????? ???? ???? ?????
            int ParentRef = parentNode == null ? 0 : int.Parse(parentNode.Name);

            // ??????? ?????????
            string Sorting = string.Empty;
            // Sort values other than Alphabet and Number leave Sorting empty, so DataTable.Select
            // returns rows in table order.
            switch (param.sort)
            {
                case TreeSortOrder.Alphabet: Sorting = "nodename, objref"; break;
                case TreeSortOrder.Number: Sorting = "sortnum, objref, nodename"; break;
            }
            if (!param.useCalcData)
            {
                // ?????? ???? ????????? ???? ???? ? ?????????
                DataRow[] row = ds.Tables["v_Conf_Tree"].Select("parentref=" + ParentRef.ToString(), Sorting);

                for (int i = 0; i < row.Length; i++)
                {
                    TreeNode node = addNode(confTree, row[i], parentNode, parentIndex, param);
                    if (node != null)
                        loadTreeFromPoint(confTree, ds, node, -1, param);
                }
            }
            else
            {
                var row = ds.Tables["v_Conf_Tree"].Select("parentref = " + ParentRef, Sorting);
                // In calc-data mode, directory rows (CDDIR, CDDIRGROUP) come before other rows
                // inside a directory parent, while at the root they come after the other rows.
                // Under any other parent the sorted order is kept.
                if (((ConfTreeNode)parentNode)?.TypeDenom == "CDDIR" ||
                    ((ConfTreeNode)parentNode)?.TypeDenom == "CDDIRGROUP")
                {
                    row = row
                        .Where(r => new[] { "CDDIR", "CDDIRGROUP" }.Contains(r["typedenom"].ToString())).Concat(
                            row.Where(r => !new[] { "CDDIR", "CDDIRGROUP" }.Contains(r["typedenom"].ToString()))).ToArray();
                }
                else if(ParentRef == 0)
                {
                    row = row
                        .Where(r => !new[] { "CDDIR", "CDDIRGROUP" }.Contains(r["typedenom"].ToString())).Concat(
                            row.Where(r => new[] { "CDDIR", "CDDIRGROUP" }.Contains(r["typedenom"].ToString()))).ToArray();
                }

                foreach (DataRow DR in row)
                {
                    TreeNode node = addNode(confTree, DR, parentNode, parentIndex, param);
                    if (node != null)
                        loadTreeFromPoint(confTree, ds, node, -1, param);
                }
            }
        }

        /// <summary>
        /// Same depth-first walk as loadTreeFromPoint, but children come from the parentref
        /// dictionary. A parent id with no key means a leaf, so recursion stops there.
        /// </summary>
        private static void loadTreeFromPoint_dict(TreeView confTree, Dictionary<int, List<DataRow>> dict, TreeNode parentNode, int parentIndex, LoadTreeParams param)
        {
            // ??????? ???? ???? ?????
            int ParentRef = parentNode == null ? 0 : int.Parse(parentNode.Name);

            List<DataRow> rows = dict.ContainsKey(ParentRef) ? dict[ParentRef] : null;
            // ??????? ?????????
            if (rows != null)
                switch (param.sort)
                {
                    // Values are compared as objects, so rows are sorted by the column's own type
                    // (for example numeric sortnum), not as text.
                    case TreeSortOrder.Alphabet:
                        rows = rows.OrderBy(x => x["nodename"]).ThenBy(x => x["objref"]).ToList();
                        break;
                    case TreeSortOrder.Number:
                        rows = rows.OrderBy(x => x["sortnum"]).ThenBy(x => x["objref"]).ThenBy(x => x["nodename"]).ToList();
                        break;
                }

            for (int i = 0; rows != null && i < rows.Count; i++)
            {
                TreeNode node = addNode(confTree, rows[i], parentNode, parentIndex, param);
                if (node != null)
                    loadTreeFromPoint_dict(confTree, dict, node, -1, param);
            }
        }

        /// <summary>
        /// Returns null for a skipped row, so the caller does not recurse into it. Column positions
        /// are fixed: 0 id/Name, 1 TypeDenom, 2 Text, 3 IdReal, 6 EType, 8 TypeName.
        /// </summary>
        private static TreeNode addNode(TreeView ConfTree, DataRow row, TreeNode parentNode, int parentIndex, LoadTreeParams param)
        {
            /////////// ???????????? ???? ???? ?????
            string TypeDenom = row[1].ToString();

            // Calc-data and tariff rows are dropped unless useCalcData is set; without this, rows
            // of these types would still get nodes.
            if (!param.useCalcData &&
                (TypeDenom == "CALCDATA" || TypeDenom == NodeTypes.TARIFF || TypeDenom == "CDDIR" || TypeDenom == "CDDIRGROUP")) // ?????????? ?????? /******
                return null;

            ////////// ???????????? ??????????? ??????
            if (!param.showMeters && TypeDenom == NodeTypes.METER) // ?????????? ???????
                return null;
            // Links can be hidden both in the SQL filter and here, so rows from templates that do
            // not filter them are still skipped.
            if (!param.useLink && TypeDenom == NodeTypes.LINK) // ?????????? ?????
                return null;

            /////////// ?????? ???? ??? ?????
            bool isDel = false; // ??? ?????
            // Only meters have the Del and SchetMode columns read, so deleted and mode filtering
            // applies to meters only.
            if (TypeDenom == NodeTypes.METER)
            {
                isDel = row["Del"].ToString() == "1";
                // ???? ????????? ???????
                if (!param.useDel & isDel)
                    return null;

                // schetMode is a comma list with no trimming; an empty value or "0" turns the
                // filter off. Example: "1,3" keeps a meter with SchetMode "3" and skips one with
                // "2".
                if (!string.IsNullOrEmpty(param.schetMode) && param.schetMode != "0")
                {
                    string smode = row["SchetMode"].ToString(); // ????? ?????, ??????????? ???? ?????
                    string[] smodelist = param.schetMode.Split(',');

                    // ??????????? ???? ?????
                    if (!smodelist.Contains(smode)) return null;
                }
            }
            // ????????? ?? ?? ?? ????? ??? ???? ?????
            string Name = row[0].ToString();
            string Text = row[2].ToString();

            // ????????? ?????**/serial
            int.TryParse(row[3].ToString(), out int IdReal);
            // IdReal falls back to 0 when column 3 is not a number, but EType and idType use
            // int.Parse and throw on non-numeric values.
            int EType = int.Parse(row[6].ToString());
            int IDType = int.Parse(row["idType"].ToString());
            string TypeName = row[8].ToString();//NameType - ???; NameTypeSchet - ?????????
            bool readOnly = false;
            // A node is read-only if its own row says so, if the parent node is read-only, or if
            // GetParentsRdOnly returns true for the parent.
            if (UseReadonly)
                readOnly = row["rdonly"].ToString() == "1" || parentNode != null && ((parentNode as ConfTreeNode).ReadOnly || (parentNode as ConfTreeNode).GetParentsRdOnly(parentNode));
            string backLight = null;
            // The blight column exists only when backLightField added it to the query, which is
            // why it is read only under the same flag.
            if(MainVar.UseBacklightInTree)
                backLight = row["blight"]?.ToString();
            // ?????? ? ????? ???? ???? ?????
            int imgNum = GetNumImage(TypeDenom, row["NameTypeSchet"].ToString(), isDel, param.ilTree, backLight);

            // ?????? ????
            ConfTreeNode node = new ConfTreeNode();

            node.Name = Name;
            node.Text = Text;   // ??? ???? ?????

            node.IdReal = IdReal;     // id ???????? ?????
            node.TypeDenom = TypeDenom;    // ??? ???? ?????
            node.TypeName = TypeName; // ????????     
            node.IDType = IDType;     // id ???? ?????
            node.IsDel = isDel;       // ??? ?????
            node.EType = EType;
            node.ReadOnly = readOnly; // ????????? ?????? ????
            node.ImageIndex = imgNum;
            node.SelectedImageIndex = imgNum;
            // A parentIndex of 0 or more inserts at that position under the parent or at the root;
            // -1 appends.
            node.ContextMenuStrip = param.pMenu;
            // ??????? ????? ? ??????
            if (parentNode != null)
                if (parentIndex >= 0) parentNode.Nodes.Insert(parentIndex, node);
                else parentNode.Nodes.Add(node);
            else if (parentNode == null && parentIndex >= 0) ConfTree.Nodes.Insert(parentIndex, node);
            else ConfTree.Nodes.Add(node);

            cnt++;
            return node;
        }

        /// <summary>
        /// ??????? ???????? ? ImageList ??? ????????? ???? ?????
        /// </summary>
        /// <param name="TypeDenom"></param>
        /// <param name="isDel"></param>
        /// <returns></returns>
        static int GetNumImage(string TypeDenom, string NameTypeSchet, bool isDel, ImageList ilConfTree, string backLight = null)
        {
            // The key includes a _CHK marker when the row is highlighted, so highlighted and plain
            // rows of the same type are cached separately.
            string key = string.IsNullOrEmpty(backLight) ? $"{TypeDenom}_{NameTypeSchet}_{isDel}" : $"{TypeDenom}_CHK_{NameTypeSchet}_{isDel}";
            if (GetNumImage_cache.ContainsKey(key))
                return GetNumImage_cache[key];
            
            int numImage;

            // Meters look up an image by their model name first, then fall back to SIGNAL for
            // names starting with "Tele" or "Теле", and to METER otherwise. The highlight is not
            // used for meters.
            if (TypeDenom == NodeTypes.METER)
            {
                // ?????? ?????? ? ??????????? ? ?? ????????????? ?????????? ???? ?????????
                numImage = ilConfTree.Images.IndexOfKey(NameTypeSchet);
                // ???
                if (numImage == -1)
                {
                    // ???? ? ???????? ??????? ??? ???? ?? ????? ?????? ???????
                    if (NameTypeSchet.StartsWith("Tele") || NameTypeSchet.StartsWith("Теле"))
                        numImage = ilConfTree.Images.IndexOfKey("SIGNAL");
                    else
                        numImage = ilConfTree.Images.IndexOfKey("METER");
                }
                // The deleted image must sit right after the normal one in the ImageList. Example:
                // a METER image at index 5 gives 6 for a deleted meter.
                if (isDel) numImage++; // ??? ????????? ?????? ?????? ??????? ??????? "METER" ? "????? ???????" ?????? ???? ?????     
                GetNumImage_cache.Add(key, numImage);
                return numImage;
            }
 
            // Other types use the image named after TypeDenom, falling back to EMPTY when no such
            // image exists.
            numImage = ilConfTree.Images.IndexOfKey(TypeDenom);
            if (numImage == -1)
                numImage = ilConfTree.Images.IndexOfKey("EMPTY");
            if (!string.IsNullOrEmpty(backLight))
            {
                int backlightNum = ilConfTree.Images.IndexOfKey(TypeDenom + "_CHK");
                string _key = $"{TypeDenom}_CHK_{NameTypeSchet}_{isDel}";
                // Under the backlight key, only the "_CHK" image is stored, and only when it was
                // found at an index above zero. The first call returns the same highlighted
                // index that later rows with the same key get from the cache.
                if (backlightNum > 0 && !GetNumImage_cache.ContainsKey(_key))
                {
                    GetNumImage_cache.Add(_key, backlightNum);
                    numImage = backlightNum;
                }
            }
            // When the _CHK image was missing, key equals the highlighted key, so the plain image
            // is cached under it and later highlighted rows of that kind also get the plain icon.
            if (!GetNumImage_cache.ContainsKey(key))
                GetNumImage_cache.Add(key, numImage);
            return numImage;
        }

        /// <summary>
        /// ??????? ?? ???? ?????? ???? ? ???????? ???? ?? ?????? ?????? ? ????????? ???????
        /// </summary>
        /// <param name="ConfTree"></param>
        static void DeleteEmptyNodes(TreeView ConfTree)
        {
            // Used only in plain mode with an eType filter. It prunes bottom-up: children are
            // cleaned first, so a folder whose descendants were all removed becomes empty and is
            // removed too.
            for (int i = 0; i < ConfTree.Nodes.Count; i++)
            {
                ConfTreeNode node = (ConfTreeNode)ConfTree.Nodes[i];
                DeleteEmptyNode(node);
                // ??????? ???? ?????????? ????? ????????? ??? ???????, ?? ? ????? ???? ????? ??????? (?? ??????? ?????????? ????????) ??? ? ?? (?? ????? ???? ?????? ?????)
                if (node.Nodes.Count == 0 && node.TypeDenom != NodeTypes.FIDER && node.TypeDenom != "CALCDATA" && node.TypeDenom != NodeTypes.LINK && node.TypeDenom != NodeTypes.METER)
                {
                    node.Remove();
                    // Removing a node shifts the later siblings down, so the index steps back to
                    // avoid skipping the next one.
                    i--;
                }
            }
        }

        /// <summary>
        /// Recursive form of the same rule for one node's children; DeleteEmptyNodes then decides
        /// whether the top-level node itself stays.
        /// </summary>
        static void DeleteEmptyNode(ConfTreeNode Node)
        {
            for (int i = 0; i < Node.Nodes.Count; i++)
            {
                ConfTreeNode node = (ConfTreeNode)Node.Nodes[i];
                DeleteEmptyNode(node);
                // ??????? ???? ?????????? ????? ????????? ??? ???????, ?? ? ????? ???? ????? ??????? (?? ??????? ?????????? ????????) ??? ? ?? (?? ????? ???? ?????? ?????)
                if (node.Nodes.Count == 0 && node.TypeDenom != NodeTypes.FIDER && node.TypeDenom != "CALCDATA" && node.TypeDenom != NodeTypes.LINK && node.TypeDenom != NodeTypes.METER)
                {
                    node.Remove();
                    i--;
                }
            }
        }
    }
}
