/*
 * Builds SQL over the v_view_tree view from a LoadTreeParams object, runs it, and turns the rows
 * into ViewTreeNode items of a Windows Forms tree. LoadTree picks one of two query paths: when
 * MainVar.UseSpeedTree is off it rebuilds the whole tree, and when it is on it loads only the
 * first levels or the subtree below param.findNode. In both paths it appends access and node-type
 * filters, then fetches the data through TreeData or param.dm. When param.findNode is already
 * shown, that node is removed and rebuilt at the same parent and index. loadTreeFromPoint walks
 * the rows by parentref and recurses, and addNode builds each node with its text suffix, image and
 * date-effective parameters. Afterwards the target node is selected and expanded, and on full or
 * non-speed loads, branches with no FIDER, CALCDATA or LINK leaf are pruned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using BelleTor;

namespace ARM
{
	public static class LoadArmTree2
	{
        /// <summary>
        /// Returns the full-tree query ending in "WHERE 1=1", so every caller can append filters
        /// that each begin with " AND". The column fragments here begin with a comma because they
        /// follow "0 as bp". The eiccode join to t_fiders is added only when
        /// CompareVersionDB("5.0.0") does not return a positive value.
        /// </summary>
        static string getViewTreeFullSQL(LoadTreeParams param)
        {
            string ViewTreeSqlCleanNoPg;
            string sqlAdd2 = "";
            string sqlFrom = "";
            if (param.useBillingNum)
            {
                // coalesce takes the first non-null value, so rows without an open BILLING_SERIAL
                // parameter fall back to the view's serial cast to text.
                sqlAdd2 += ", coalesce(b.val, cast(t.serial as varchar(20))) as serial2";
                // Only account rows with dt_end null count, and they are matched to tree rows
                // through objref = idfiders.
                sqlFrom += "LEFT JOIN (select idfiders, val from t_schetparam p inner join t_schet s on p.idschet=s.idschet where paramname='BILLING_SERIAL' and dt_end is null) b on (t.objref=b.idfiders)";
            }
            if (param.onlyUseManual)
            {
                // A constant '1' makes the UseManual check in loadTreeFromPoint pass for every
                // CALCDATA row when no parameter set is loaded.
                sqlAdd2 += ",'1' as UseManual";
            }
            if (MainVar.CompareVersionDB("5.0.0") > 0)
                ViewTreeSqlCleanNoPg = string.Format("SELECT t.*, 0 as bp{0} FROM v_view_tree t {1}\r\n\t\t\t\t\t" +
                                    "WHERE 1=1", sqlAdd2, sqlFrom);
            else
                ViewTreeSqlCleanNoPg = string.Format("SELECT t.*, 0 as bp{0}, f.eiccode FROM v_view_tree t\r\n\t\t\t\t\t" +
                                    "LEFT JOIN t_fiders f on  f.idfiders=t.objref AND t.typedenom in ('FIDER','CALCDATA') {1}\r\n\t\t\t\t\t" +
                                    "WHERE 1=1", sqlAdd2, sqlFrom);
            return ViewTreeSqlCleanNoPg;
        }

        public static void LoadTree(LoadTreeParams param)
        {
            MWTreeView ViewTree = param.treeView;
            string sql = "";
            //объявляем набор данных

            DataSet ds;
            // Without speed mode the tree is always cleared and rebuilt from one query over the
            // whole view.
            if (!MainVar.UseSpeedTree)
            {
                ViewTree.Nodes.Clear();
                ViewTree.ImageList = param.ilTree;


                sql = getViewTreeFullSQL(param);

                if (!string.IsNullOrEmpty(param.sqlFiders))
                {
                    // Trim(',') strips only leading and trailing commas, so ",12,15," becomes
                    // "12,15" and forms a valid IN list.
                    param.sqlFiders = param.sqlFiders.Trim(',');
                    // Rows of the feeder-like types must be in the given list, and rows of every
                    // other type pass unchanged.
                    sql += " and ( (TypeDenom != 'FIDER' AND TypeDenom != 'CALCDATA' AND TypeDenom != 'LINK') or ((TypeDenom = 'FIDER' OR TypeDenom = 'CALCDATA' OR TypeDenom = 'LINK') and objRef in (" + param.sqlFiders + ")) )";
                }
                // A UzelList containing "0" marks an unrestricted user. Any other user's access is
                // reloaded before the restriction below reads UzelList and UzelFullListStr.
                if (!MainVar.FindInList(MainVar.UserInfo.UzelList,"0"))
                    MainVar.UserInfo.LoadUserAccessFull();
                if (!string.IsNullOrEmpty(MainVar.UserInfo.UzelList) && !MainVar.FindInList(MainVar.UserInfo.UzelList,"0")) //если он не администратор - добавляем ограничение по объектам выводимым на дерево
                    if (MainVar.UserInfo.UseFunc && Config.Instance.DB_TYPE == "PG")
                    {
                        // Single quotes are doubled so the list can sit inside the SQL string
                        // literal passed to nodetree2.
                        sql += $" AND t.idNode in (select nodetree2('{MainVar.UserInfo.UzelList.Replace("'", "''")}',0)) ";
                    }
                    else
                    {
                        sql += $" AND t.idNode in ({MainVar.UserInfo.UzelFullListStr}) ";
                    }
;
                // eType 0 means no energy filter. Otherwise, for example, eType 2 yields "in
                // (0,2)", which keeps neutral rows as well.
                if (param.eType != 0)
                    sql += " AND t.eType in (0," + param.eType.ToString() + ")";
                if (!param.useLink)
                {
                    sql += " AND t.TypeDenom != 'LINK'";
                }
                if (!param.showFiders)
                {
                    sql += " AND t.TypeDenom != 'METER'";
                }
                if (!param.useCalcData)
                {
                    sql += " AND t.typedenom != 'CDDIR' AND t.typedenom != 'CDDIRGROUP' AND t.typedenom != 'CALCDATA'";
                }
                // The isactive filter is added only when the view has that column, and coalesce
                // counts a null as active.
                if (param.onlyActive && param.dm != null && param.dm.IsFieldExists("v_view_tree", "isactive"))
                {
                    sql += " AND coalesce(isactive, 1) = 1";
                }
            }
            else // параметры грузим только для непустого дерева - иначе грузим разделением на подуровни
            {
                // In speed mode the tree is kept only for a PG partial reload of a real node
                // (findNode set, not "0", no fullRefresh). findNode "-1" always clears it and
                // loads nothing visible.
                if (!(Config.Instance.DB_TYPE == "PG" 
                   && !string.IsNullOrEmpty(param.findNode)
                   && param.findNode != "0"
                   && !param.fullRefresh)
                || param.findNode == "-1") // -1 обозначает, что загружать ничего не нужно - ждем конкретного грида
                {
                    ViewTree.Nodes.Clear();
                    ViewTree.ImageList = param.ilTree;
                    // When the tree sits inside a TreeControl, its remembered expanded nodes are
                    // dropped along with the old nodes.
                    TreeControl tt = ViewTree.Parent as TreeControl;
                    if (tt != null)
                    {
                        tt.ClearExpandedList();
                    }
                }
                else
                {
                    // For a partial reload into an existing tree, user access is refreshed before
                    // the filter below is built from it.
                    if (ViewTree.Nodes.Count > 0)
                        MainVar.UserInfo.LoadUserAccessFull();
                }
                string userWhere = string.Empty;

                // A filtered full refresh limits rows to the nodetree2 result for filterNodes
                // instead of the user access list. userWhere is still empty when it is
                // interpolated here.
                if (param.fullRefresh && !string.IsNullOrEmpty(param.filterNodes))
                    userWhere += $" AND t.idNode in (select nodetree2('{param.filterNodes.Replace("'", "''")}',0)) {userWhere}";
                else if (!string.IsNullOrEmpty(MainVar.UserInfo.UzelList) && !MainVar.FindInList(MainVar.UserInfo.UzelList, "0")) //если он не администратор - добавляем ограничение по объектам выводимым на дерево
                    if (MainVar.UserInfo.UseFunc && Config.Instance.DB_TYPE == "PG")
                {
                    userWhere += $" AND t.idNode in (select nodetree2('{MainVar.UserInfo.UzelList.Replace("'", "''")}',0)) ";
                }
                else
                {
                    userWhere += $" AND t.idNode in ({MainVar.UserInfo.UzelFullListStr}) ";
                }
                if (!string.IsNullOrEmpty(param.sqlFiders))
                {
                    param.sqlFiders = param.sqlFiders.Trim(',');
                    userWhere += " AND ((TypeDenom != 'FIDER' AND TypeDenom != 'CALCDATA' AND TypeDenom != 'LINK') OR ((TypeDenom = 'FIDER' OR TypeDenom = 'CALCDATA' OR TypeDenom = 'LINK') AND objRef in (" + param.sqlFiders + ")) )";
                }

                // With an energy type, a node stays when SubTreeMeterExist is true for it, when it
                // is a calc-data row and useCalcData is set, or when it is a LINK of that type and
                // useLink is set.
                if (param.eType != 0)
                {
                    string CalcDataWhere = param.useCalcData ? " OR t.typedenom IN ('CALCDATA','CDDIR','CDDIRGROUP')" : "";
                    string LinkWhere = param.useLink ? $" OR (t.typedenom='LINK' AND t.eType={param.eType})" : "";
                    userWhere += $" AND (SubTreeMeterExist(t.idnode,{param.eType}){CalcDataWhere}{LinkWhere})";
                }
                if (!param.useLink)
                {
                    userWhere += " AND t.TypeDenom != 'LINK'";
                }
                if (!param.showFiders)
                {
                    userWhere += " AND t.TypeDenom != 'METER'";
                }
                if (!param.useCalcData)
                {
                    userWhere += " AND t.typedenom != 'CDDIR' AND t.typedenom != 'CDDIRGROUP' AND t.typedenom != 'CALCDATA'";
                }
                if (param.onlyActive)
                {
                    userWhere += " AND case when (t.typedenom='FIDER' OR t.typedenom='LINK') then coalesce(m.isactive, 1) else 1 end = 1";
                }

                // These fragments end with a comma and are passed as the fourth and fifth format
                // arguments of ViewTreeLoadSql.
                string sqlAdd2 = param.useBillingNum ? "coalesce(p.val, cast(m.serial as varchar(20))) as serial2," : "";
                string sqlFrom = param.useBillingNum ? "LEFT JOIN t_schetparam p ON p.idschet=m.idschet AND m.dt_end is null AND p.paramname='BILLING_SERIAL'" : "";

                if (param.onlyUseManual)
                {
                    sqlAdd2 += "np.paramval as UseManual,";
                    sqlFrom += " LEFT JOIN t_nodeparam np ON np.idnode=t.idnode and np.paramdenom='USE_MANUAL'";
                }

                // An empty tree gets either the whole tree (non-PG or fullRefresh) or only the
                // root levels, up to StartTreeLevelCount deep.
                if (ViewTree.Nodes.Count == 0)
                {
                    if (Config.Instance.DB_TYPE != "PG" || param.fullRefresh)
                    {
                        // The full view query has no meter alias, so the active filter uses the view's own column when it has one.
                        string fullWhere = param.onlyActive ? userWhere.Replace("coalesce(m.isactive, 1)", param.dm != null && param.dm.IsFieldExists("v_view_tree", "isactive") ? "coalesce(t.isactive, 1)" : "1") : userWhere;
                        // For example, with onlyActive set and no isactive column, the clause
                        // becomes "case ... then 1 else 1 end = 1", which keeps every row.
                        sql = getViewTreeFullSQL(param) + fullWhere;
                        // грузим тупо все дерево объектов, соблюдая права доступа
                    }
                    else // грузим только первые уровни, чтобы все не висло
                    {
                        sql = string.Format(TreeSql.ViewTreeLoadSql, "parentref=0", TreeSql.StartTreeLevelCount, userWhere, sqlAdd2, sqlFrom);
                    }
                }
                else
                {
                    // A partial reload fetches the subtree rooted at findNode, 100 levels deep
                    // when readAllSubNodes is set and otherwise one level more than
                    // NextTreeLevelCount.
                    sql = string.Format(TreeSql.ViewTreeLoadSql, "idnode=" + param.findNode, param.readAllSubNodes? 100 : (TreeSql.NextTreeLevelCount+1), userWhere, sqlAdd2, sqlFrom);
                }

            }

            // TreeData is used only in speed mode without filterNodes. Otherwise the query goes
            // through param.dm, and a null dm or a failed query ends the load, leaving the tree as
            // it is.
            if (MainVar.UseSpeedTree && string.IsNullOrEmpty(param.filterNodes))
            {
                ds = TreeData.GetDataSet(TreeControl.eTreeType.ARMTree, sql, param);
                if (ds == null)
                    return;
            }
            else
            {
                ds = new DataSet();
                if (param.dm == null || !param.dm.ExecQry(ds, "v_View_Tree", sql))
                    return;
            }
            DataSet dsParam = null;

            // Node parameters are loaded for all nodes at once. addNode reads its own rows from
            // this set, and the USE_MANUAL check in loadTreeFromPoint uses it too.
            if (param.NeedLoadParams && param.dm != null)
            {
                dsParam = new DataSet();
                param.dm.ExecQry(dsParam, "param", "select * from t_nodeparam ORDER BY idnode");
            }

            bool mustselect = false;
            try
            {
                TreeNode nd = null;
                int ind = -1;

                // The old copy of findNode is found by key at any depth. Its parent, index and
                // selection are kept, and then it is removed so the new rows are inserted in the
                // same place.
                if (!string.IsNullOrEmpty(param.findNode) && ViewTree.Nodes.Count > 0)
                {
                    TreeNode[] ffd = ViewTree.Nodes.Find(param.findNode, true);
                    if (ffd.Length > 0)
                    {
                        nd = ffd[0].Parent;
                        ind = ffd[0].Index;
                        mustselect = ffd[0].IsSelected;
                        ViewTree.Nodes.Remove(ffd[0]);
                    }
                }
                // With nd as parent, parentRef is the parent's id, so the reloaded row for
                // findNode is picked up and inserted at index ind.
                loadTreeFromPoint(ViewTree, ds, dsParam, nd, ind, param);
            }
            catch
            {
            }
            // After a filtered full refresh the first root node is selected if asked for, then
            // shown and expanded.
            if (param.fullRefresh && !string.IsNullOrEmpty(param.filterNodes ) && ViewTree.Nodes.Count > 0)
            {
                if (param.doSelectNode)
                {
                    if (ViewTree.MultiSelect == TreeViewMultiSelect.Multi)
                        ViewTree.SelectNode(ViewTree.Nodes[0], false);
                    else
                        ViewTree.SelectedNode = ViewTree.Nodes[0];
                }
                ViewTree.Nodes[0].EnsureVisible();
                ViewTree.Nodes[0].Expand();
            } 
            else if (!string.IsNullOrEmpty(param.findNode))
            {
                TreeNode[] ffd = ViewTree.Nodes.Find(param.findNode, true);
                if (ffd.Length > 0)
                {
                    // The node is selected when the caller asks for it or when its replaced copy
                    // was selected before.
                    if (param.doSelectNode | mustselect)
                    {
                        if (ViewTree.MultiSelect == TreeViewMultiSelect.Multi)
                            ViewTree.SelectNode(ffd[0], false);
                        else
                            ViewTree.SelectedNode = ffd[0];
                    }
                    ffd[0].EnsureVisible();
                    ffd[0].Expand();
                }
            }

            // Partial speed-mode reloads skip pruning here.
            if (param.fullRefresh || !MainVar.UseSpeedTree) //при полной или первоначальной загрузке - удаляем пустые ветки, иначе будем делать это в другом месте
                DeleteEmptyNodes(ViewTree);
        }

        // загружает дерево из точки.
        // под точкой понимается либо нода parentNode, либо, при parentNode=null - все дерево.
        private static void loadTreeFromPoint(TreeView ViewTree, DataSet ds, DataSet dsParam, TreeNode parentNode, int parentIndex, LoadTreeParams param)
        {
            // узел, из которого выполняем загрузку. если parentNode=null значит - выполняем загрузку из корня дерева. в этом случае parentRef = 0, иначе parentRef = id выбранного узла
            int parentRef = (parentNode == null) ? 0 : Convert.ToInt32(parentNode.Name);

            // первый запрос: в соответствии с выбранной точкой выбираем все куски, являющиеся дочерними по отношению к ней
            // сортируем запрос в соответсвии с выбраннымм режимом отображения
            var sortString = string.Empty;
            // Any other sort value leaves sortString empty, and Select then returns rows in table
            // order.
            switch (param.sort)
            {
                case TreeSortOrder.Alphabet:
                    sortString = "nodename, objref";
                    break;
                case TreeSortOrder.Number:
                    sortString = "sortnum, objref, nodename";
                    break;
            }
            // At the root parentNode is null, so typeDenom is null and neither calc-directory case
            // below applies.
            string typeDenom = ((ViewTreeNode)parentNode)?.TypeDenom;
            IEnumerable<DataRow> rowsCur = ds.Tables["v_View_Tree"].Select("parentref = " + parentRef, sortString);
            // Where keeps the sort order within each group. Inside calc-data directories,
            // subdirectories come first. At the root, calc-data directories go after all other
            // nodes.
            if (typeDenom == "CDDIR" || typeDenom == "CDDIRGROUP")
                rowsCur = rowsCur.Where(r => IsCalcDataDir(r)).Concat(rowsCur.Where(r => !IsCalcDataDir(r)));
            else if (parentRef == 0) // для корня нужна сортировка
                rowsCur = rowsCur.Where(r => !IsCalcDataDir(r)).Concat(rowsCur.Where(r => IsCalcDataDir(r)));

            foreach (DataRow rowCur in rowsCur)
            {
                // A CALCDATA row is kept only when its USE_MANUAL value is "1". The loaded
                // parameter set is used first, taking its first matching row; otherwise the
                // query's UseManual column is used.
                if (param.onlyUseManual && rowCur["TypeDenom"].ToString() == "CALCDATA")
                {
                    if (dsParam != null)
                    {
                        DataRow[] dr_param = dsParam.Tables["param"].Select("paramdenom='USE_MANUAL' and idnode=" + rowCur["idNode"]);
                        if (dr_param.Length == 0)
                            continue;
                        if (dr_param[0]["paramval"].ToString() != "1")
                            continue;
                    }
                    else if (rowCur["UseManual"].ToString() != "1")
                    {
                        continue;
                    }
                }
                // addNode returns null for MUDIR rows, so their whole subtree is skipped. Children
                // are appended with index -1, so only the top inserted node keeps the saved
                // position.
                ViewTreeNode node = addNode(ViewTree, rowCur, parentNode, parentIndex, dsParam, param);
                if (node != null)
                    loadTreeFromPoint(ViewTree, ds, dsParam, node, -1, param);
            }
        }

        private static ViewTreeNode addNode(TreeView ViewTree, 
                                    DataRow row, 
                                    TreeNode parentNode, 
                                    int parentIndex, 
                                    DataSet dsParam,
                                    LoadTreeParams param
            )
        {

            string snode = row["idNode"].ToString();
            string stype = row["TypeDenom"].ToString();

            // MUDIR rows never become nodes.
            if (stype == "MUDIR")
                return null;

            string stext = row["NodeName"].ToString();

            string sserial = row["Serial"].ToString();
            // serial2 exists only in queries built with useBillingNum, so other queries read
            // Serial instead.
            string sserial2 = param.useBillingNum ? row["serial2"].ToString() : row["Serial"].ToString();
            string seiccode = row["eiccode"].ToString();
            string ssuffix = "";

            // Empty serial or EIC codes are shown as "-", and the Serial property maps "-" to
            // Int64.MinValue.
            sserial = (string.IsNullOrEmpty(sserial)) ? "-" : sserial;
            seiccode = (string.IsNullOrEmpty(seiccode)) ? "-" : seiccode;


            if (stype == "FIDER" || stype == "LINK")
            {
                if (!param.useBillingNum)
                {
                    // Without billing numbers, the suffix is for example "(123, -)" when both
                    // serial and EIC are shown and the EIC code is empty, "(123)" for serial only,
                    // and "" for neither.
                    ssuffix = (param.useSerial && param.useEIC) ? string.Format("({0}, {1})", sserial, seiccode) : //возможны 4 вместе
                        param.useSerial ? string.Format("({0})", sserial) :
                        param.useEIC ? string.Format("({0})", seiccode) : "";
                }
                else
                {
                    // useBillingNum is true in this branch, so the first condition reduces to
                    // useEIC, giving "(serial2, eic)" or else "(serial2)".
                    ssuffix = !(!param.useSerial && !param.useBillingNum) && param.useEIC ? string.Format("({0}, {1})", sserial2, seiccode) : //возможны 3 вместе
                        !(!param.useSerial && !param.useBillingNum) ? string.Format("({0})", sserial2) :
                        param.useEIC ? string.Format("({0})", seiccode) : "";
                }
            }
            if (stype == "CALCDATA")
            {
                // The CALCDATA suffix carries a leading space, unlike the feeder suffix.
                ssuffix = (param.useEIC) ? " (" + seiccode + ")" : ""; //возможны 2 вместе
            }

            stext = stext + ssuffix;

            string sname = row["NameTypeSchet"].ToString();

            int iref;
            // Non-numeric or empty objRef values become 0.
            iref = int.TryParse(row["objRef"].ToString(), out iref) ? iref : 0;

            int ietype;
            // eType must be integer text. A parse error throws, and the catch in LoadTree then
            // stops building the rest of the tree.
            ietype = int.Parse(row["eType"].ToString());


            bool ildel = false;

            ViewTreeNode node = new ViewTreeNode()
            {
                Name = snode,
                Text = stext,
                IdReal = iref,
                TypeDenom = stype,
                EType = ietype,
                EicCode = seiccode,
                Serial = (string.IsNullOrEmpty(sserial) || sserial == "-") ? Int64.MinValue : Convert.ToInt64(sserial),
                ImageIndex = GetNumImage(stype, sname, param.ilTree, ildel)
            };
            //это для того, чтобы в нормальном состоянии была картинка выбранного состояния
            node.SelectedImageIndex = node.ImageIndex;

            // For each distinct parameter name, the value kept is the one with the latest dateval
            // not after now. For example, with values dated 10:00 and 12:00 and now at 11:30, the
            // 10:00 value wins.
            if (dsParam != null)
            {

                List<object> vals = new List<object>();

                foreach (DataRow dr in dsParam.Tables["param"].Select("idnode=" + node.Name))
                {
                    // This first pass collects each parameter name once, so NodeParam gets one
                    // entry per name.
                    if (!vals.Contains(dr["paramdenom"].ToString()))
                    {
                        vals.Add(dr["paramdenom"]);
                    }
                }

                foreach (object val in vals)
                {
                    object ressult = null;

                    DateTime maxdate = DateTime.MinValue;
                    DateTime now = DateTime.Now;
                    // Subtracting Second drops whole seconds only, so 10:15:42.300 becomes
                    // 10:15:00.300. Both sides of the comparison are treated the same way.
                    now = now.AddSeconds(-now.Second);

                    foreach (DataRow dr in dsParam.Tables["param"].Select("idnode=" + node.Name + " and paramdenom='" + val + "'"))
                    {
                        // dateval is parsed from text with the current culture.
                        DateTime newtime = DateTime.Parse(dr["dateval"].ToString());
                        newtime = newtime.AddSeconds(-newtime.Second);

                        // Because of >=, among rows with the same minute the last one returned
                        // wins.
                        if (newtime >= maxdate && newtime <= now)
                        {
                            ressult = dr["paramval"];
                            maxdate = newtime;
                        }
                    }

                    // A name whose values are all dated in the future is stored with an empty
                    // string.
                    if (ressult == null) ressult = "";
                    node.NodeParam.Add(val, ressult.ToString());
                }
            }

            if (parentNode != null)
            {              
                if (parentNode.Nodes.Find(node.Name, false).Length == 0) //в случае, если уже есть такой потомок - не добавляем дубликат. такое может случиться при minmax увязке, например
                    if (parentIndex < 0)
                        parentNode.Nodes.Add(node);
                    else
                        parentNode.Nodes.Insert(parentIndex,node);
            }
            else if (parentNode == null && parentIndex >= 0)
                ViewTree.Nodes.Insert(parentIndex, node);
            else
                ViewTree.Nodes.Add(node);

            return node;
        }

        /// <summary>
        /// Возвращает номер нужного изображения из коллекции списка
        /// </summary>
        /// <param name="TypeDenom">тип узла дерева</param>
        /// <param name="NameTypeSchet">название вида энергии, если есть, или null</param>
        /// <param name="ilConfTree">список изображений</param>
        /// <returns>номер изображения для узла</returns>
        private static int GetNumImage(string TypeDenom, string NameTypeSchet, ImageList ilConfTree, bool isDel = false)
        {
            // Feeders and links with an energy type name use that name as the image key, with
            // "_Link" added for links. If no image has that key, names with either "Tele" prefix
            // get SIGNAL and the rest get METER.
            if ((TypeDenom == "FIDER" || TypeDenom == "LINK") && !string.IsNullOrEmpty(NameTypeSchet))
            {
                string str = NameTypeSchet;
                if (TypeDenom == "LINK")
                {
                    str += "_Link";
                }

                int pos = ilConfTree.Images.IndexOfKey(str);
                if (pos == -1)
                {
                    if ((str.StartsWith("Tele")) ||
                        (str.StartsWith("Теле")))
                        pos = ilConfTree.Images.IndexOfKey("SIGNAL");
                    else
                        pos = ilConfTree.Images.IndexOfKey("METER");
                }
                // isDel selects the image right after the normal one in the list.
                if (isDel)
                    pos++;
                return pos;
            }
            else
            {
                // Other node types are keyed by TypeDenom, and the EMPTY image is used when that
                // key is missing.
                int pos = ilConfTree.Images.IndexOfKey(TypeDenom);
                if (pos == -1)
                    pos = ilConfTree.Images.IndexOfKey("EMPTY");
                return pos;
            }
        }

        /// <summary>
        /// Удалить листы без счетчиков и подконтрольных листов
        /// </summary>
        /// <param name="ConfTree">дерево</param>
        private static void DeleteEmptyNodes(TreeView ConfTree)
        {
            // Children are pruned first, so a folder emptied by pruning is removed too. For
            // example, folder A holding only an empty folder B loses B and is then removed itself.
            for (int i = 0; i < ConfTree.Nodes.Count; i++)
            {
                ViewTreeNode nd = (ViewTreeNode)ConfTree.Nodes[i];
                DeleteEmptyNode(nd);
                if (nd.Nodes.Count == 0 && 
                        nd.TypeDenom != "FIDER" && 
                        nd.TypeDenom != "CALCDATA" && 
                        nd.TypeDenom != "LINK")
                {
                    nd.Remove();
                    // Remove shifts later nodes down one place, so the index is stepped back to
                    // avoid skipping a node.
                    i--;
                }
            }
        }

        /// <summary>
        /// Удалить листы без счетчиков и подконтрольных листов, для определенной ссылки
        /// </summary>
        /// <param name="Node">ссылка на лист</param>
        private static void DeleteEmptyNode(ViewTreeNode Node)
        {
            // This applies the same bottom-up rule recursively inside one subtree. FIDER, CALCDATA
            // and LINK nodes are always kept, even without children.
            for (int i = 0; i < Node.Nodes.Count; i++)
            {
                ViewTreeNode nd = (ViewTreeNode)Node.Nodes[i];
                DeleteEmptyNode(nd);
                if (nd.Nodes.Count == 0 && 
                    nd.TypeDenom != "FIDER" && 
                    nd.TypeDenom != "CALCDATA" && 
                    nd.TypeDenom != "LINK")
                {
                    nd.Remove();
                    i--;
                }
            }

        }

        /// <summary>
        /// True for calc-data directory rows. loadTreeFromPoint uses it to order directories before
        /// or after other rows.
        /// </summary>
        internal static bool IsCalcDataDir(DataRow r)
        {
            return new[] {"CDDIR", "CDDIRGROUP"}.Contains(r["typedenom"].ToString());
        }
    }
}
