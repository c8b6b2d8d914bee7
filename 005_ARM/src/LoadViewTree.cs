/*
 * Builds a WinForms TreeView from the configuration-tree rows returned by one SQL query, and then
 * prunes and filters the nodes. LoadTree assembles the query with optional filters and runs it
 * through dm.ExecQry. loadTreeFromPoint then walks the rows recursively, matching each row's
 * parentref to the idNode held in the parent node's Name, and addNode builds the label and image
 * of each ViewTreeNode. DeleteEmptyNodes runs once the tree is built and removes folders that hold
 * no object nodes. FilterTree fills each node's parameters on first use and removes nodes whose
 * parameters fail the filter conditions. StateChecker keeps checkboxes consistent through a static
 * flag that every tree shares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ARM.Properties;

namespace ARM
{
    public static class StateChecker
    {
		/// <summary>
		/// Stays true while CheckAllSons and CheckAllParents change Checked in code, so the
		/// AfterCheck events those changes raise return at once instead of propagating again.
		/// </summary>
		public static bool _programChecking = false;

		/// <summary>
		/// Pushes the user's new state down to every descendant first and then recomputes the
		/// ancestors, so the parent check sees the children already updated.
		/// </summary>
		public static void ConfTree_AfterCheck(Object sender, TreeViewEventArgs e)
		{
			if (!_programChecking)
			{
				_programChecking = true;
				CheckAllSons(e.Node);
				CheckAllParents(e.Node);
				_programChecking = false;
			}
		}


		/// <summary>
		/// Gives single-selection behaviour for root nodes only: TreeView.Nodes holds just the top
		/// level, so nested nodes are never unchecked. Unchecking a node raises this event again
		/// with Checked false, which does nothing.
		/// </summary>
		public static void ConfTree_AfterCheck_One(Object sender, TreeViewEventArgs e)
		{
			if (e.Node.Checked)
			{
				foreach (TreeNode n in e.Node.TreeView.Nodes)
				{
					if (n != e.Node)
						n.Checked = false;
				}
			}
		}


		/// <summary>
		/// A parent ends up checked only when all of its children are checked; for example, with 2
		/// of 3 checked it is unchecked. The method then repeats the test one level up until it
		/// reaches a root.
		/// </summary>
		public static void CheckAllParents(TreeNode node)
		{
			TreeNode parent = node.Parent;
			if (parent != null)
			{
				int count = 0;
				foreach (TreeNode TN in parent.Nodes)
					if (TN.Checked) count++;
				parent.Checked = (count == parent.Nodes.Count);
				CheckAllParents(parent);
			}
		}


		/// <summary>
		/// With state null, each child copies its parent's just-updated Checked value, so the whole
		/// subtree takes the node's state; otherwise every descendant is forced to the given state.
		/// </summary>
		public static void CheckAllSons(TreeNode node, bool? state = null)
		{
			if (node != null)
			{
				foreach (TreeNode TN in node.Nodes)
				{
					TN.Checked = state == null ? node.Checked : (bool)state;
					CheckAllSons(TN, state);
				}
			}
		}
	}

    public static class LoadViewTree
    {
        /// <summary>
        /// Convenience overload with onlyUseManual, hideBypass and useBillSerial all false.
        /// </summary>
        public static void LoadTree(TreeView ViewTree, DM dm, ImageList ilTree, int eType, string Fiders,
            bool useSerial, bool useEIC, TreeSortOrder sort, string Uzels, bool useUzels)
        {
            LoadTree(ViewTree, dm, ilTree, eType, Fiders, useSerial, useEIC, false, sort, Uzels, useUzels, 
                false, false);
        }

        /// <summary>
        /// Same as above, but it forwards useBillSerial.
        /// </summary>
        public static void LoadTree(TreeView ViewTree, DM dm, ImageList ilTree, int eType, string Fiders, 
            bool useSerial, bool useEIC, TreeSortOrder sort, string Uzels, bool useUzels, bool useBillSerial)
        {
            LoadTree(ViewTree, dm, ilTree, eType, Fiders, useSerial, useEIC, false, sort, Uzels, useUzels, 
                false, useBillSerial);
        }

        /// <summary>
        /// Always clears the tree first, so a failed query leaves it empty rather than stale.
        /// </summary>
        public static void LoadTree(TreeView ViewTree, DM dm, ImageList ilTree, int eType, string Fiders, 
            bool useSerial, bool useEIC, bool onlyUseManual, TreeSortOrder sort, string Uzels, bool useUzels, 
            bool hideBypass, bool useBillSerial)
        {
            ViewTree.Nodes.Clear();
            ViewTree.ImageList = ilTree;
            // Strips leading and trailing commas, for example ",12,15," becomes "12,15"; an empty
            // result means no feeder filter.
            Fiders = Fiders.Trim(new char[] { ',' });
            string qry;
            // The bp column is 1 for FIDER/CALCDATA rows whose objref is a BYPASS_FIDER parameter
            // value and whose parentref equals the parent of a tree entry for that object. "WHERE
            // 1 = 1" lets every later filter be appended as " and ...".
            if (!useBillSerial)
                qry =
                    "\r\nSELECT t.*, CASE t.parentref WHEN c.pref THEN 1 ELSE 0 END as bp, ec.eiccode FROM v_view_tree t\r\n    LEFT JOIN (SELECT idfiders as idf, val as idbp FROM t_fidersparam WHERE paramname = 'BYPASS_FIDER" +
                    "' AND val is not null) p\r\n         ON (cast(p.idbp as integer) = t.objref AND t.typedenom in ('FIDER', 'CALCDATA" +
                    "'))\r\n    LEFT JOIN (SELECT objref as oref, parentref as pref FROM t_conftree WHERE typedenom in ('FIDER', 'CALCDATA" +
                    "')) c ON (c.oref = p.idbp)\r\n    LEFT JOIN t_fiders f on  f.idfiders = t.objref AND t.typedenom in ('FIDER', 'CALCDATA" +
                    "')\r\n    LEFT JOIN (select t1.idnode, eiccode from t_fiders f1, t_conftree t1 where f1.idfiders = t1.objref) ec on ec.idnode = t.idnode\r\n  WHERE 1 = 1";
            else
            {
                // Same query, plus serial2: the feeder's open BILLING_SERIAL value (dt_end is
                // null), falling back to serial as text.
                qry =
                    "\r\nSELECT t.idnode, t.typedenom, t.nodename, t.objref, t.parentref, t.sortnum, t.etype, \r\nt.nametypeschet, serial, coalesce(b.val, cast(t.serial as varchar(20))) as serial2, \r\nCASE t.parentref WHEN c.pref THEN 1 ELSE 0 END as bp, ec.eiccode FROM v_view_tree t\r\n    LEFT JOIN (SELECT idfiders as idf, val as idbp FROM t_fidersparam WHERE paramname = 'BYPASS_FIDER" +
                    "' AND val is not null) p\r\n         ON (cast(p.idbp as integer) = t.objref AND t.typedenom in ('FIDER', 'CALCDATA" +
                    "'))\r\n    LEFT JOIN (SELECT objref as oref, parentref as pref FROM t_conftree WHERE typedenom in ('FIDER', 'CALCDATA" +
                    "')) c ON (c.oref = p.idbp)\r\n    LEFT JOIN t_fiders f on  f.idfiders = t.objref AND t.typedenom in ('FIDER', 'CALCDATA" +
                    "')\r\n    LEFT JOIN (select idfiders, val from t_schetparam p inner join t_schet s on p.idschet = s.idschet where paramname = 'BILLING_SERIAL" +
                    "' and dt_end is null) b on (t.objref = b.idfiders)\r\n    LEFT JOIN (select t1.idnode, eiccode from t_fiders f1, t_conftree t1 where f1.idfiders = t1.objref) ec on ec.idnode = t.idnode\r\n  WHERE 1 = 1";
            }
            // Keeps every folder-type row, but only the listed ids for FIDER, CALCDATA and LINK
            // rows.
            if (Fiders != "")
            {
                qry +=
                    " and ( (TypeDenom != 'FIDER' AND TypeDenom != 'CALCDATA' AND TypeDenom != 'LINK') or ((TypeDenom = 'FIDER' OR TypeDenom = 'CALCDATA' OR TypeDenom = 'LINK') and objRef in (" +
                    ToIdList(Fiders) + ")) )";
            }
            // Access is reloaded before UzelFullListStr is read; the value "0" skips the node
            // restriction entirely.
            MainVar.UserInfo.LoadUserAccessFull();
            if (MainVar.UserInfo.UzelFullListStr != "0")
                qry += $" and t.idNode in ({MainVar.UserInfo.UzelFullListStr})";
            // eType 0 applies no filter; any other value keeps rows whose eType is 0 or that
            // value.
            if (eType != 0) qry += " and t.eType in (0," + eType + ")";
            // LINK rows are dropped unless useUzels is set.
            if(!useUzels)
                qry += " AND t.TypeDenom != 'LINK' ";
            var ds = new DataSet();
            if (!dm.ExecQry(ds, "v_View_Tree", qry)) { return; }
            DataSet dsParam = null;
            // The USE_MANUAL parameters are queried only when needed; otherwise dsParam stays
            // null, and loadTreeFromPoint reads it only under onlyUseManual.
            if (onlyUseManual) {
                dsParam = new DataSet();
                dm.ExecQry(dsParam, "param", "select * from t_nodeparam where paramdenom='USE_MANUAL'");
            }
            loadTreeFromPoint(ViewTree, ds, ilTree, null, useSerial, useEIC, dsParam, onlyUseManual, sort, hideBypass, useBillSerial);
            // Pruning waits until the whole tree exists, since only then is it known which folders
            // hold no objects.
            DeleteEmptyNodes(ViewTree);
        }


        /// <summary>
        /// Parses each comma-separated part as a long and drops the rest, so "12, x,15" becomes
        /// "12,15". If nothing parses it returns "NULL", and "objRef in (NULL)" then matches no
        /// object rows.
        /// </summary>
        private static string ToIdList(string list)
        {
            var ids = new List<string>();
            foreach (string part in list.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id)) ids.Add(id.ToString());
            }
            return ids.Count > 0 ? string.Join(",", ids) : "NULL";
        }


        // Рекурсивная процедура построения конфигурационного дерева
        // Подготовка данных и построение дерева вынесены в разные процедуры
        private static void loadTreeFromPoint(TreeView ViewTree, DataSet ds, ImageList ilConfTree,
            TreeNode parentNode, bool useSerial, bool useEIC, DataSet dsParam, bool onlyUseManual, 
            TreeSortOrder sort, bool hideBypass, bool useBillSerial)
        {
            // Root rows are the ones with parentref 0; below them, children are looked up by the
            // parent's Name, which addNode sets to idNode.
            int parentref = (parentNode == null) ? 0 : Convert.ToInt32(parentNode.Name);
            string srt = string.Empty;
            // Any other sort value leaves srt empty, and DataTable.Select then returns rows in
            // table order.
            switch (sort)
            {
                case TreeSortOrder.Alphabet: srt = "nodename, objref";
                    break;
                case TreeSortOrder.Number: srt = "sortnum, objref, nodename";
                    break;
            }
            // Null at the root, so root rows fall through to the parentref == 0 branch.
            string type = (parentNode as ViewTreeNode)?.TypeDenom;
            IEnumerable<DataRow> sel = ds.Tables["v_View_Tree"].Select("parentref = " + parentref, srt);
            // Under a CDDIR or CDDIRGROUP folder, the sub-folders come first and the other
            // children after; Concat keeps the srt order inside each group.
            if (type == "CDDIR" || type == "CDDIRGROUP")
            {
                sel =
                    sel.Where(r =>
                        new[]
                        {
                            "CDDIR",
                            "CDDIRGROUP"
                        }
                           .Contains(r["typedenom"].ToString())).Concat(
                              sel.Where(r => !new[] { "CDDIR", "CDDIRGROUP" }.Contains(r["typedenom"].ToString())));
            }
            // At root level CDDIR* folders go to the bottom, others to the top
            else if (parentref == 0)
            {
                sel =
                    sel.Where(r =>
                          !new[]
                          {
                              "CDDIR",
                              "CDDIRGROUP"
                          }
                          .Contains(r["typedenom"].ToString())).Concat(
                              sel.Where(r =>
                                  new[]
                                  {
                                      "CDDIR",
                                      "CDDIRGROUP"
                                  }
                                     .Contains(r["typedenom"].ToString())));
            }
            foreach (DataRow row in sel)
            {
                // CALCDATA rows are kept only if a USE_MANUAL row exists for the node and the
                // first one has paramval "1". A skipped row also loses its whole subtree, because
                // the recursion never reaches it.
                if (onlyUseManual && row["TypeDenom"].ToString() == "CALCDATA")
                {
                    DataRow[] drM = dsParam.Tables["param"].Select("paramdenom='USE_MANUAL' and idnode=" + row["idNode"]);
                    if (drM.Length == 0)
                        continue;
                    else if (drM[0]["paramval"].ToString() != "1")
                        continue;
                }
                // bp comes from the query's bypass join.
                if (hideBypass && Convert.ToInt32(row["bp"]) == 1)
                    continue;
                // The recursion depth equals the depth of the tree; each new node becomes the
                // parent for the next level.
                TreeNode node = addNode(ViewTree, ilConfTree, row, useSerial, useEIC, parentNode, useBillSerial);
                loadTreeFromPoint(ViewTree, ds, ilConfTree, node, useSerial, useEIC, dsParam, onlyUseManual, sort, hideBypass, useBillSerial);
            }
        }

        private static TreeNode addNode(TreeView ViewTree, ImageList ilConfTree, DataRow row,
            bool useSerial, bool useEIC, TreeNode parentNode, bool useBillSerial)
        {
            string _id = row["idNode"].ToString();
            string _typeDenom = row["TypeDenom"].ToString();
            string _nodeName = row["NodeName"].ToString();
            string _serial = row["Serial"].ToString();
            var _serial2 = useBillSerial
                ? row["serial2"].ToString()
                : row["Serial"].ToString();
            string _eiccode = row["eiccode"].ToString();
            string _serialName = "";
            // A missing serial or EIC is shown as "-", and the Serial property below also reads
            // "-" as "no serial".
            _serial = string.IsNullOrEmpty(_serial) ? "-" : _serial;
            _eiccode = string.IsNullOrEmpty(_eiccode) ? "-" : _eiccode;
            // Only FIDER and LINK labels get a suffix, with no space before it. For example,
            // serial 123 with EIC "E1" and both flags set gives "Name(123, E1)"; with useSerial
            // alone it gives "Name(123)".
            if (_typeDenom == "FIDER" || _typeDenom == "LINK")
            {
                if (!useBillSerial)
                {
                    _serialName = (useSerial) & (useEIC)
                        ? $"({_serial}, {_eiccode})"
                        : (useSerial ? $"({_serial})" : (useEIC ? $"({_eiccode})" : ""));
                }
                else
                {
                    // useBillSerial is true in this branch, so the serial part always appears,
                    // taken from serial2; the EIC is added when useEIC is set.
                    _serialName = (useSerial | useBillSerial) & (useEIC)
                        ? $"({_serial2}, {_eiccode})"
                        : (useSerial | useBillSerial ? $"({_serial2})" : (useEIC ? $"({_eiccode})" : ""));
                }
            }
            if (_typeDenom == "CALCDATA")
            {
                // CALCDATA gets only the EIC, with a leading space, for example "Name (E1)".
                _serialName = useEIC ? " (" + _eiccode + ")" : "";
            }
            _nodeName += _serialName;
            string _nameTypeSchet = row["NameTypeSchet"].ToString();

            int _idReal;
            // _idReal stays 0 when objRef is empty or not an integer.
            int.TryParse(row["objRef"].ToString(), out _idReal);

            // int.Parse throws if eType is empty or not an integer.
            int _etype = int.Parse(row["eType"].ToString());
            // Serial always uses the raw Serial column, never serial2; a missing serial becomes
            // Int64.MinValue, and non-numeric text makes Convert.ToInt64 throw.
            var curNode = new ViewTreeNode
            {
                Name = _id,
                Text = _nodeName,
                IdReal = _idReal,
                TypeDenom = _typeDenom,
                EType = _etype,
                EicCode = _eiccode,
                Serial = (!string.IsNullOrEmpty(_serial) && _serial != "-") ? Convert.ToInt64(_serial) : Int64.MinValue,
                ImageIndex = GetNumImage(_typeDenom, _nameTypeSchet, ilConfTree)
            };
            curNode.SelectedImageIndex = curNode.ImageIndex;
            // If a node with the same idNode already sits under this parent, the new node is not
            // attached. It is still returned and its children are built under it, so they never
            // appear in the tree. Root nodes are added without this check.
            if (parentNode != null)
            { if (parentNode.Nodes.Find(curNode.Name, false).Length == 0) parentNode.Nodes.Add(curNode); }
            else
                ViewTree.Nodes.Add(curNode);
            return curNode;
        }


        /// <summary>
        /// Meters (FIDER/LINK with a meter type) look up their image by meter-type key, falling
        /// back to "METER"; other nodes use their type key, falling back to "EMPTY". The result is
        /// -1 if the fallback key is absent as well.
        /// </summary>
        private static int GetNumImage(string TypeDenom, string NameTypeSchet, ImageList ilConfTree)
        {
            if ((TypeDenom == "FIDER" || TypeDenom == "LINK") && !string.IsNullOrEmpty(NameTypeSchet))
            {
                var ind = ilConfTree.Images.IndexOfKey(NameTypeSchet);
                if (ind == -1) ind = ilConfTree.Images.IndexOfKey("METER");
                return ind;
            }
            else
            {
                var ind = ilConfTree.Images.IndexOfKey(TypeDenom);
                if (ind == -1) ind = ilConfTree.Images.IndexOfKey("EMPTY");
                return ind;
            }
        }


        /// <summary>
        /// Prunes children first, so a folder whose only content was empty folders becomes empty
        /// itself and is removed too. Object types are kept even with no children, but TARIFF is
        /// not among them.
        /// </summary>
        private static void DeleteEmptyNodes(TreeView ConfTree)
        {
            for (int i = 0; i < ConfTree.Nodes.Count; i++)
            {
                ViewTreeNode curNode = (ViewTreeNode)ConfTree.Nodes[i];
                DeleteEmptyNode(curNode);
                if (curNode.Nodes.Count == 0 && (curNode.TypeDenom != "FIDER") && (curNode.TypeDenom != "CALCDATA") && (curNode.TypeDenom != "LINK"))
                {
                    curNode.Remove();
                    // Remove shifts the following siblings left, so the index steps back to visit
                    // the node that moved into this slot.
                    i = i - 1;
                }
            }
        }


        private static void DeleteEmptyNode(ViewTreeNode Node)
        {
            for (int i = 0; i < Node.Nodes.Count; i++)
            {
                ViewTreeNode curNode = (ViewTreeNode)Node.Nodes[i];
                DeleteEmptyNode(curNode);
                if ((curNode.Nodes.Count == 0) && (curNode.TypeDenom != "FIDER") && (curNode.TypeDenom != "CALCDATA") && (curNode.TypeDenom != "LINK"))
                {
                    curNode.Remove();
                    i = i - 1;
                }
            }
        }


        /// <summary>
        /// Maps the IdReal of each LINK node to its parent's FullPath, keeping the first path when
        /// ids repeat. The method never descends below a LINK, and it returns null only for a null
        /// argument.
        /// </summary>
        public static Dictionary<int, string> GetSelectedLinks(ViewTreeNode CurNode)
        {
            if (CurNode == null) return null;
            var lnk = new Dictionary<int, string>();
            if (CurNode.TypeDenom == "LINK")
            {
                lnk.Add(CurNode.IdReal, CurNode.Parent.FullPath);
                return lnk;
            }
            foreach (ViewTreeNode node in CurNode.Nodes)
            {
                if (node.TypeDenom == "LINK")
                {
                    if (!lnk.ContainsKey(node.IdReal))
                        lnk.Add(node.IdReal, node.Parent.FullPath);
                }
                else
                {
                    var dict = GetSelectedLinks(node);
                    foreach (var kvp in dict)
                    {
                        if (!lnk.ContainsKey(kvp.Key)) lnk.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            return lnk;
        }


        /// <summary>
        /// Returns a comma list of IdReal values for the first object-type node on each branch,
        /// without descending below it. For example, a folder holding feeder 5 and a sub-folder
        /// with 7 and 9 gives "5,7,9". Repeated ids are kept, and the result is "" when no object
        /// is found.
        /// </summary>
        public static String GetSelectedFiders(ViewTreeNode CurNode)
        {
            if (CurNode == null) return "";
            var downObjectTypes = new[] { "FIDER", "CALCDATA", "LINK", "TARIFF" };
            if (downObjectTypes.Contains(CurNode.TypeDenom))
            {
                return CurNode.IdReal.ToString();
            }

            string list = "", delimiter = "";
            foreach (ViewTreeNode node in CurNode.Nodes)
            {
                if (downObjectTypes.Contains(node.TypeDenom))
                {
                    list += delimiter + node.IdReal;
                    delimiter = ",";
                }
                else
                {
                    string listNode = GetSelectedFiders(node);
                    if (listNode != "")
                    {
                        list += delimiter + listNode;
                        delimiter = ",";
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Clears the destination and adds a Clone of each root of the source tree.
        /// </summary>
        public static void CopyTree(TreeView from, TreeView to)
        {
            to.Nodes.Clear();
            foreach (ViewTreeNode node in from.Nodes)
            {
                to.Nodes.Add((ViewTreeNode)node.Clone());
            }
        }


        /// <summary>
        /// Runs only once per tree: if the first root already has NodeParam, it returns. The query
        /// moves METER parameters onto the meter's parent node, so a feeder node carries its
        /// meter's values.
        /// </summary>
        public static void LoadNodesParams(TreeView treeFider, DM dm)
        {
            if (treeFider.Nodes.Count > 0 && ((ViewTreeNode)treeFider.Nodes[0]).NodeParam != null) return;
            var dsParam = new DataSet();
            dm.ExecQry(dsParam, "param",
            "\r\nselect case when t.typedenom='METER' then t.parentref else t.idnode end as idnode, paramdenom, dateval, paramval\r\nfrom t_nodeparam p join t_conftree t on p.idnode=t.idnode order by p.idnode, paramdenom, dateval desc ");
            foreach (ViewTreeNode node in treeFider.Nodes) LoadNodeParams(node, dsParam);
        }


        /// <summary>
        /// For each parameter name, keeps the value with the latest dateval not after now, with the
        /// seconds part removed from both. For example, values dated 10:00 and 12:00 at 11:30 give
        /// the 10:00 value, and "" is stored when no date qualifies. On equal dates, the later row
        /// wins because of &gt;=.
        /// </summary>
        private static void LoadNodeParams(ViewTreeNode curNode, DataSet dsParam)
        {
            // Hashtable.Add below throws on a key that already exists, so each node must be loaded
            // only once; the distinct name list keeps one Add per name.
            if (curNode.NodeParam == null) curNode.NodeParam = new Hashtable();
            var parDenoms = new List<object>();
            var selRows = dsParam.Tables["param"].Select("idnode=" + curNode.Name);
            foreach (var row in selRows)
                if (!parDenoms.Contains(row["paramdenom"].ToString())) parDenoms.Add(row["paramdenom"]);
            foreach (var paramdenom in parDenoms)
            {
                object val = null;
                var dtPrev = DateTime.MinValue;
                var now = DateTime.Now;
                now = now.AddSeconds(-now.Second);
                foreach (var row in from r in selRows where Equals(r["paramdenom"], paramdenom) select r)
                {
                    var dt = DateTime.Parse(row["dateval"].ToString());
                    dt = dt.AddSeconds(-dt.Second);
                    if (dt >= dtPrev && dt <= now)
                    {
                        val = row["paramval"];
                        dtPrev = dt;
                    }
                }
                if (val == null) val = "";
                curNode.NodeParam.Add(paramdenom, val.ToString());
            }
            foreach (ViewTreeNode node in curNode.Nodes) LoadNodeParams(node, dsParam);
        }


        /// <summary>
        /// Parameters are loaded first because every condition reads NodeParam. A condition applies
        /// when its denom equals the node type, or when it targets METER and the node is a FIDER.
        /// </summary>
        public static void FilterTree(TreeView treeFider, ViewTreeFilter treeFlt, DM dm, bool delEmptyNodes = true)
        {
            LoadNodesParams(treeFider, dm);
            for (int i = 0; i < treeFider.Nodes.Count; i++)
            {
                ViewTreeNode curNode = (ViewTreeNode)treeFider.Nodes[i];
                bool isDel = false, isFinde = false;
                foreach (var cond in treeFlt.cond)
                {
                    if (curNode.TypeDenom == cond.denom || (curNode.TypeDenom == "FIDER") && (cond.denom == "METER"))
                    {
                        // At root level, a node with a missing parameter is always removed;
                        // FilterNode instead accepts it when the condition lists cNoValue.
                        if (curNode.NodeParam.Contains(cond.param))
                        {
                            bool condDel = true;
                            foreach (string strVal in cond.val)
                                if ((curNode.NodeParam[cond.param].ToString() == strVal) ||
                                    ((curNode.NodeParam[cond.param].ToString() == "") && (strVal == CommonResource.cNoValue)))
                                {
                                    condDel = false;
                                    break;
                                }
                            if (condDel) isDel = true;
                        }
                        else
                            isDel = true;
                        isFinde = true;
                    }
                }
                // && binds before ||, so a node is removed either when it failed a condition, or
                // when no condition applied to it and it is an object type; unmatched folders stay
                // and are descended into.
                if (isDel || !isFinde && (
                    (curNode.TypeDenom == "FIDER") || (curNode.TypeDenom == "CALCDATA") || (curNode.TypeDenom == "LINK") ||
                    (curNode.TypeDenom == "TARIFF")))
                {
                    curNode.Remove();
                    i = i - 1;
                }
                else
                    FilterNode(curNode, treeFlt, isFinde);
            }
            // Filtering can leave folders empty, so they are pruned afterwards unless the caller
            // opts out.
            if (delEmptyNodes) DeleteEmptyNodes(treeFider);
        }


        /// <summary>
        /// isFinde_ is inherited from the parent, so once a folder has matched a condition, object
        /// nodes beneath it count as found and survive even when no condition names their type.
        /// </summary>
        public static void FilterNode(ViewTreeNode treeNode, ViewTreeFilter treeFlt, bool isFinde_)
        {
            for (int i = 0; i < treeNode.Nodes.Count; i++)
            {
                ViewTreeNode curNode = (ViewTreeNode)treeNode.Nodes[i];
                bool isDel = false, isFinde = isFinde_;
                foreach (var cond in treeFlt.cond)
                {
                    if (curNode.TypeDenom == cond.denom || 
                        ((curNode.TypeDenom == "FIDER") && (cond.denom == "METER")))
                    {
                        if (curNode.NodeParam.Contains(cond.param))
                        {
                            bool condDel = true;
                            foreach (string strVal in cond.val)
                                if ((curNode.NodeParam[cond.param].ToString() == strVal) ||
                                    ((curNode.NodeParam[cond.param].ToString() == "") && (strVal == CommonResource.cNoValue)))
                                {
                                    condDel = false;
                                    break;
                                }
                            if (condDel) isDel = true;
                        }
                        else
                            if (!cond.val.Contains(CommonResource.cNoValue)) isDel = true;
                        isFinde = true;
                    }
                }
                if (isDel || !isFinde && (
                       (curNode.TypeDenom == "FIDER") ||
                       (curNode.TypeDenom == "CALCDATA") || 
                       (curNode.TypeDenom == "LINK") ||
                       (curNode.TypeDenom == "TARIFF")))
                {
                    curNode.Remove();
                    i = i - 1;
                }
                else
                    FilterNode(curNode, treeFlt, isFinde);
            }
        }
    }
}
