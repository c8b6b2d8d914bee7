/*
 * Loads configuration rows from v_Conf_Tree into a TreeView of ConfTreeNode items and reads or
 * sets which objects are checked. The LoadTree overloads fill in defaults and end in one of three
 * builders. Each builder runs one query into a DataSet, then loadTreeFromPoint recurses from
 * parentref 0 and adds nodes through addNode; two of the builders then prune empty branches with
 * DeleteEmptyNodes. The get and set methods walk the finished tree and treat FIDER, CALCDATA, LINK
 * and TARIFF nodes as leaves identified by IdReal. ToIdList cleans comma lists before they go into
 * SQL.
 */
namespace ARM
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Windows.Forms;
    using ARM.Properties;
    using System.Linq;
    using System.Collections.Generic;

    /// <summary>
    /// Подгрузка дерева group_descr для выбора фидеров
    /// </summary>
    public static class LoadSelectFidersTree
    {
        #region Methods

        #region LoadTreeForSchetuki

        /// <summary>
        /// Перезагрузка дерева
        /// </summary>
        /// <param name="ConfTree">дерево</param>
        /// <param name="dm">объект запросов</param>
        /// <param name="ilTree">иконки</param>
        /// <param name="eType">вид энергии</param>
        /// <param name="useMeters">подгружать счетчики</param>        
        public static void LoadTree(TreeView ConfTree, DM dm, ImageList ilTree, int eType, string Fiders, bool useMeters, bool useDel, string schetMode)
        {
            // Passes an empty fidersToIgnore to the overload below, which adds useSerial false and
            // useLink true and hands on to the full loader with Number sort and no billing serial.
            LoadTree(ConfTree, dm, ilTree, eType, Fiders, string.Empty, useMeters, useDel, schetMode);
        }

        public static void LoadTree(TreeView ConfTree, DM dm, ImageList ilTree, int eType, string Fiders, bool useMeters, bool useDel, string schetMode, bool useSerial)
        {
            // Same chain, but the caller's useSerial is kept; useLink is fixed to true.
            LoadTree(ConfTree, dm, ilTree, eType, Fiders, string.Empty, useMeters, useDel, schetMode, useSerial, true);
        }

        /// <summary>
        /// Перезагрузка дерева
        /// </summary>
        /// <param name="ConfTree">дерево</param>
        /// <param name="dm">объект запросов</param>
        /// <param name="ilTree">иконки</param>
        /// <param name="eType">вид энергии</param>
        /// <param name="Fiders">выбранные фидера через запятую</param>
        /// <param name="fidersToIgnore">идентификаторы фидеров, которые не будут добавлены в дерево</param>
        /// <param name="useMeters">подгружать счетчики</param>
        public static void LoadTree(TreeView ConfTree, DM dm, ImageList ilTree, int eType, string Fiders, string fidersToIgnore, bool useMeters, bool useDel, string schetMode)
        {
            LoadTree(ConfTree, dm, ilTree, eType, Fiders, fidersToIgnore, useMeters, useDel, schetMode, false, true);
        }

        public static void LoadTree(TreeView ConfTree, DM dm, ImageList ilTree, int eType, string Fiders, string fidersToIgnore, bool useMeters, bool useDel, string schetMode, bool useSerial, bool useLink)
        {
            // Fixes Number sort and turns billing serials off.
            LoadTree(ConfTree, dm, ilTree, eType, Fiders, fidersToIgnore, useMeters, useDel, schetMode, useSerial, TreeSortOrder.Number, useLink, useBillingNum: false);
        }

        public static void LoadTree(TreeView ConfTree, DM dm, ImageList ilTree, int eType, string Fiders, string fidersToIgnore, bool useMeters, bool useDel, string schetMode, bool useSerial, TreeSortOrder sort, bool useLink)
        {
            // Keeps the caller's sort; billing serials stay off.
            LoadTree(ConfTree, dm, ilTree, eType, Fiders, fidersToIgnore, useMeters, useDel, schetMode, useSerial, sort, useLink, useBillingNum: false);
        }

        /// <summary>
        /// Подгрузить объекты учета в дерево
        /// </summary>
        /// <param name="ConfTree">дерево, в которое будут погружены объекты учета</param>
        /// <param name="dm">для запросов</param>
        /// <param name="ilTree">список иконок для объектов учета</param>
        /// <param name="eType">вид учтенной энергии вывода</param>
        /// <param name="Fiders">фидеры через запятую, которые нужно выбрать</param>
        /// <param name="fidersToIgnore">идентификаторы фидеров, которые не будут добавлены в дерево</param>
        /// <param name="useMeters">подгружать данные со счетчиков</param>
        /// <param name="useDel">подгружать удаленные объекты</param>
        /// <param name="schetMode">вид счетчика, можно в ["1,2", "1", "2"]</param>
        /// <param name="useSerial">здать серийные номера оборудования в объекте учета</param>
        /// <param name="useLink">учет присоединения</param>
        /// <param name="useBillingNum">порядковый номер в биллинге</param>
        public static void LoadTree(System.Windows.Forms.TreeView ConfTree, DM dm, System.Windows.Forms.ImageList ilTree,
            int eType, string Fiders, string fidersToIgnore, bool useMeters, bool useDel, string schetMode,
            bool useSerial, TreeSortOrder sort, bool useLink, bool useBillingNum)
        {
            // Clears the tree and re-attaches the image list before any node is added. The
            // AfterCheck handler is removed before it is added, so repeated reloads of the same
            // tree keep a single subscription.
            ConfTree.Nodes.Clear();
            ConfTree.ImageList = ilTree;
            ConfTree.AfterCheck -= StateChecker.ConfTree_AfterCheck;
            ConfTree.AfterCheck += StateChecker.ConfTree_AfterCheck;

            string qry =string.Empty;
            // With useBillingNum the view is left-joined, by objref against idfiders, to the
            // BILLING_SERIAL parameter values. serial2 takes that value or, when it is missing,
            // serial cast to varchar(20). addNode reads serial2 only in this mode.
            if(useBillingNum)
                 qry = @"select idnode, typedenom, nodename, objref, parentref, sortnum, etype, idtype, typename, parenttype, typepic, 
nametypeschet, schetmode, del,idfiders, serial, coalesce(val, cast(serial as varchar(20))) as serial2 
from v_Conf_Tree t left join (select idfiders, val from t_schetparam p inner join t_schet s on p.idschet = s.idschet
where paramname = 'BILLING_SERIAL') b on (t.objref = b.idfiders) where 1=1 ";
            else qry="select * from v_Conf_Tree where 1=1 ";
            

            // "where 1=1" lets every optional filter below start with " and". LINK, METER and
            // deleted rows are dropped unless their flag asks for them. schetMode keeps SchetMode
            // 0 plus the listed modes, so "1,2" gives "SchetMode in (0,1,2)". eType 2 gives "eType
            // in (0,2)", and eType 0 adds no filter.
            if (!useLink) qry += " and TypeDenom != 'LINK'";
            if (!useMeters) qry += " and TypeDenom != 'METER'";
            if (!useDel) qry += " and del = 0";
            if (!string.IsNullOrEmpty(schetMode)) qry += " and SchetMode in (0," + ToIdList(schetMode) + ")";
            if (eType != 0) qry += " and eType in (0," + eType.ToString() + ")";
            // Fiders limits only FIDER and CALCDATA rows to the listed objRef values, and every
            // other row type passes. Example: "5,7" keeps fiders 5 and 7 and all containers, and
            // DeleteEmptyNodes later drops containers left without leaves. fidersToIgnore works
            // the other way round and also covers TARIFF rows.
            if (Fiders != "") qry += " and ((TypeDenom != 'FIDER' AND TypeDenom != 'CALCDATA') or ((TypeDenom = 'FIDER' OR TypeDenom = 'CALCDATA') and objRef in (" + ToIdList(Fiders) + ")))";
            if (fidersToIgnore != "") qry += " and ((TypeDenom != 'FIDER' AND TypeDenom != 'CALCDATA' AND TypeDenom != 'TARIFF') or ((TypeDenom = 'FIDER' OR TypeDenom = 'CALCDATA' OR TypeDenom = 'TARIFF') and objRef not in (" + ToIdList(fidersToIgnore) + ")))";
            // UzelFullListStr of exactly "0" adds no node restriction; any other value limits rows
            // to those idNode values once ToIdList has cleaned it. Children are reached only
            // through their parent's idNode, so a child whose parent row is filtered out never
            // appears.
            if (MainVar.UserInfo.UzelFullListStr != "0") qry += string.Format(" and idNode in ({0})", ToIdList(MainVar.UserInfo.UzelFullListStr));
            DataSet ds = new DataSet();
            // A failed query returns with the tree already cleared.
            if (!dm.ExecQry(ds, "v_Conf_Tree", qry)) return;
            // Starting from a null parent makes the first level the rows with parentref 0.
            loadTreeFromPoint(ConfTree, ds, ilTree, null, useSerial, sort, useBillingNum);
            DeleteEmptyNodes(ConfTree, useMeters);
        }

        /// <summary>
        /// Оставляет в списке через запятую только целые числа
        /// </summary>
        internal static string ToIdList(string list)
        {
            // Each part is trimmed and parsed as a long. Parts that fail are dropped, and the rest
            // are rewritten by long.ToString; for example, " 12, abc,007" gives "12,7". Null or
            // empty input returns an empty string, and so does a list in which no part parses.
            if (string.IsNullOrEmpty(list)) return string.Empty;
            List<string> ids = new List<string>();
            foreach (string part in list.Split(','))
            {
                long id;
                if (long.TryParse(part.Trim(), out id)) ids.Add(id.ToString());
            }
            return string.Join(",", ids);
        }

        #endregion

        #region LoadTreeForTransformator

        /// <summary>
        /// Перезагрузка дерева
        /// </summary>
        /// <param name="ConfTree">дерево</param>
        /// <param name="dm">объект запросов</param>
        /// <param name="ilTree">иконки</param>
        /// <param name="eType">вид энергии</param>
        /// <param name="useFiders">выбирать фидера</param>
        public static void LoadTree(TreeView ConfTree, DM dm, ImageList ilTree, int eType, bool useFiders)
        {
            // Unlike the full loader, this applies no user node restriction and no deleted,
            // meter-type or LINK-flag filter. Without useFiders it drops METER, FIDER, CALCDATA
            // and LINK rows, and it then prunes with useMeter false under Number sort.
            ConfTree.Nodes.Clear();
            ConfTree.ImageList = ilTree;
            // The handler is removed before it is added, the same as in the other overloads.
            ConfTree.AfterCheck -= StateChecker.ConfTree_AfterCheck;
            ConfTree.AfterCheck += StateChecker.ConfTree_AfterCheck;

            string qry = "select * from v_Conf_Tree where 1=1";
            if (!useFiders)
                qry += " and TypeDenom != 'METER' and TypeDenom != 'FIDER' AND TypeDenom != 'CALCDATA' and TypeDenom != 'LINK' ";

            if (eType != 0) qry += " and eType in (0," + eType.ToString() + ")";
            DataSet ds = new DataSet();
            if (!dm.ExecQry(ds, "v_Conf_Tree", qry)) return;
            loadTreeFromPoint(ConfTree, ds, ilTree, null, false);
            DeleteEmptyNodes(ConfTree, false);
        }

        #endregion

        #region LoadTreeForCalcData

        public static void LoadTree(TreeView ConfTree, DM dm, ImageList ilTree, bool useFiders, bool showCalcData, TreeSortOrder sort = TreeSortOrder.Alphabet)
        {
            // Defaults to Alphabet sort and, unlike the other two builders, does not prune empty
            // nodes. Without showCalcData the CDDIR and CDDIRGROUP rows are left out.
            ConfTree.Nodes.Clear();
            ConfTree.ImageList = ilTree;
            ConfTree.AfterCheck -= StateChecker.ConfTree_AfterCheck;
            ConfTree.AfterCheck += StateChecker.ConfTree_AfterCheck;

            string qry = "SELECT * FROM v_conf_tree WHERE 1 = 1";
            if (!useFiders)
                qry += " AND typedenom != 'METER' AND typedenom != 'FIDER' AND typedenom != 'CALCDATA'  AND typedenom != 'LINK' ";
	        if (!showCalcData)
		        qry += " AND typedenom != 'CDDIR' AND typedenom != 'CDDIRGROUP'";

            //разрешенные объекты учета
	        if (MainVar.UserInfo.UzelFullListStr != "0") qry += string.Format(" and idNode in ({0})", ToIdList(MainVar.UserInfo.UzelFullListStr));

            DataSet ds = new DataSet();
            // The table is named "v_conf_tree" here, while loadTreeFromPoint reads "v_Conf_Tree".
            // DataTableCollection falls back to a case-insensitive name match when only one table
            // fits, so both names reach this table.
            if (!dm.ExecQry(ds, "v_conf_tree", qry)) return;
            loadTreeFromPoint(ConfTree, ds, ilTree, null, false, sort);
        }

        #endregion

        #region loadTreeFromPoint

        /// <summary>
        /// Подгрузка узлов
        /// </summary>
        private static void loadTreeFromPoint(TreeView ConfTree, DataSet ds, ImageList ilConfTree, TreeNode parentNode, bool useSerial)
        {
            // Number is the default order when no sort is given.
            loadTreeFromPoint(ConfTree, ds, ilConfTree, parentNode, useSerial, TreeSortOrder.Number);
        }

        private static void loadTreeFromPoint(TreeView ConfTree, DataSet ds, ImageList ilConfTree, TreeNode parentNode, bool useSerial, TreeSortOrder sort)
        {
            // Billing serials are off in this shorter form.
            loadTreeFromPoint(ConfTree, ds, ilConfTree, parentNode, useSerial, sort, false);
        }

        private static void loadTreeFromPoint(TreeView ConfTree, DataSet ds, ImageList ilConfTree, TreeNode parentNode,
            bool useSerial, TreeSortOrder sort, bool useSerialBilling)
        {
            // A node's Name is its idNode, so converting it gives the value that its children
            // carry in parentref; the root call uses 0.
            int parentId = parentNode != null ? Convert.ToInt32(parentNode.Name) : 0;
            string idSortOrder = string.Empty;

	        // Alphabet sorts by nodename and then objref, and Number by sortnum, objref and
	        // nodename. Any other enum value leaves the sort string empty, and DataTable.Select
	        // then keeps its default row order.
	        switch (sort)
	        {
		        case TreeSortOrder.Alphabet:
			        idSortOrder = "nodename, objref";
					break;

				case TreeSortOrder.Number:
			        idSortOrder = "sortnum, objref, nodename";
					break;
	        }

	        // Casting a null parentNode gives null, so the root call falls to the parentId == 0
	        // branch. Non-null parents are always ConfTreeNode items made by addNode.
	        var parentType = ((ConfTreeNode)parentNode)?.TypeDenom;
	        
			IEnumerable<DataRow> query = ds.Tables["v_Conf_Tree"].Select("parentref = " + parentId, idSortOrder) ;

	        // Splitting with two Where calls and a Concat keeps the sort order inside each part.
	        // Example: at the root, rows A (CDDIR), B and C in sort order come out as B, C, A;
	        // under a CDDIR parent the same rows give A, B, C. Under any other parent the plain
	        // sort stays.
	        if (parentType == "CDDIR" || parentType == "CDDIRGROUP")
	        {
				//ставим вычисляемые объекты учета вначале
		        query = query.Where(r => IsCalcDataDir(r)).Concat(query.Where(r => !IsCalcDataDir(r)));
	        }
	        else if (parentId == 0)
	        {
				//ставим вычисляемые объекты учета в конце
		        query = query.Where(r => !IsCalcDataDir(r)).Concat(query.Where(r => IsCalcDataDir(r)));
	        }
	        

	        // Every row is recursed into whatever its type, so any node can have children. The
	        // lazy query is enumerated once, here.
	        foreach (DataRow dr in query)
            {
                TreeNode node = addNode(ConfTree, ilConfTree, dr, parentNode, useSerial, useSerialBilling);
                loadTreeFromPoint(ConfTree, ds, ilConfTree, node, useSerial, sort, useSerialBilling);
            }
        }

        #endregion

        #region addNode

        /// <summary>
        /// Добавление нового узла
        /// </summary>
        private static TreeNode addNode(TreeView ConfTree, ImageList ilConfTree, DataRow row, TreeNode parentNode,
            bool useSerial, bool useSerialBilling)
        {
            // Serial is read for every row, so the loaded columns must include it; Serial2 is read
            // only in billing mode. DataRow column lookup also matches names case-insensitively,
            // so "Serial" finds serial from the billing query.
            string idNode = row["idNode"].ToString();
            string TypeDenom = row["TypeDenom"].ToString();
            string TypeName = row["TypeName"].ToString();
            string NodeName = row["NodeName"].ToString();
            string serialVal = row["Serial"].ToString();
            string serial2Val = useSerialBilling ? row["Serial2"].ToString() : row["Serial"].ToString();

            // Serial suffixes go only on FIDER and LINK nodes. useSerial alone appends Serial,
            // billing mode appends Serial2 whether or not useSerial is set, and an empty value
            // appends cSerialNotPresent. Example: name "N1" with an empty serial and useSerial
            // gives "N1 (" plus that text plus ")".
            if (TypeDenom == "FIDER" || TypeDenom == "LINK")
                if (useSerial && !useSerialBilling) NodeName += string.Format(" ({0})", string.IsNullOrEmpty(serialVal) ? Properties.CommonResource.cSerialNotPresent : serialVal);
            if (TypeDenom == "FIDER" || TypeDenom == "LINK")
                if (useSerialBilling) NodeName += string.Format(" ({0})", string.IsNullOrEmpty(serial2Val) ? Properties.CommonResource.cSerialNotPresent : serial2Val);
            bool IsDel = row["Del"].ToString() == "1";
            int objRef = 0;
            // objRef falls back to 0 when it is empty or non-numeric, while eType and idType use
            // int.Parse and throw on such values.
            int.TryParse(row["objRef"].ToString(), out objRef);
            int EType = int.Parse(row["eType"].ToString());
            int IDType = int.Parse(row["idType"].ToString());

            ConfTreeNode Node = new ConfTreeNode();
            Node.Name = idNode;
            Node.Text = NodeName;
            Node.IdReal = objRef;
            Node.TypeDenom = TypeDenom;
            Node.TypeName = TypeName;
            Node.IDType = IDType;
            Node.IsDel = IsDel;
            Node.EType = EType;

            string NameTypeSchet = row["NameTypeSchet"].ToString();
            Node.ImageIndex = GetNumImage(TypeDenom, NameTypeSchet, IsDel, ilConfTree);
            Node.SelectedImageIndex = Node.ImageIndex;

            // A child is attached only if the parent has no child with the same Name yet; the node
            // is returned either way.
            if (parentNode != null)
            {
                if (parentNode.Nodes.Find(Node.Name, false).Length == 0)
                    parentNode.Nodes.Add(Node);
            }
            else ConfTree.Nodes.Add(Node);

            return Node;
        }

        /// <summary>
        /// Получить id иконки, которую нужно установить в node
        /// </summary>
        private static int GetNumImage(string TypeDenom, string NameTypeSchet, bool isDel, ImageList ilConfTree)
        {
            int numImage;
            // For METER rows the icon is looked up by meter type name and then by "METER", and a
            // deleted meter takes the next index. The image list must therefore hold each deleted
            // meter icon right after its normal one. When both lookups fail, the result is -1, or
            // 0 for a deleted meter. Other types use their TypeDenom key with "EMPTY" as the
            // fallback, and deletion does not change their icon.
            if (TypeDenom == "METER")
            {
                numImage = ilConfTree.Images.IndexOfKey(NameTypeSchet);
                if (numImage == -1) numImage = ilConfTree.Images.IndexOfKey("METER");
                if (isDel) numImage++;
                return numImage;
            }
            else
            {

                numImage = ilConfTree.Images.IndexOfKey(TypeDenom);
                if (numImage == -1) numImage = ilConfTree.Images.IndexOfKey("EMPTY");
                return numImage;
            }
        }

        private static void DeleteEmptyNodes(TreeView ConfTree, bool useMeter)
        {
            // Each root's subtree is pruned bottom-up first, so a container emptied by pruning can
            // itself be removed in the same pass. A childless node is removed when, without
            // meters, it is not LINK or FIDER, or when, with meters, it is not METER; CALCDATA and
            // TARIFF nodes are always kept. With useMeter set, a fider with no meters therefore
            // disappears.
            for (int i = 0; i < ConfTree.Nodes.Count; i++)
            {
                ConfTreeNode Node = (ConfTreeNode)ConfTree.Nodes[i];
                DeleteEmptyNode(Node, useMeter);
                if (Node.Nodes.Count == 0 &&
                    ((Node.TypeDenom != "LINK" && Node.TypeDenom != "FIDER" && !useMeter) || (Node.TypeDenom != "METER" & useMeter)) &&
                     Node.TypeDenom != "CALCDATA" && Node.TypeDenom != "TARIFF")
                {
                    Node.Remove();
                    // Remove shifts the following nodes down one index, so i steps back to visit
                    // the node that took the removed one's place. Example: after index 2 of 5 is
                    // removed, the old index 3 becomes index 2.
                    i--;
                }
            }
        }

        private static void DeleteEmptyNode(ConfTreeNode Node, bool useMeter)
        {
            // Same rule as DeleteEmptyNodes, applied to Node's children; each child is recursed
            // into before it is tested.
            for (int i = 0; i < Node.Nodes.Count; i++)
            {
                ConfTreeNode curNode = (ConfTreeNode)Node.Nodes[i];
                DeleteEmptyNode(curNode, useMeter);
                if (curNode.Nodes.Count == 0 &&
                    ((curNode.TypeDenom != "LINK" && curNode.TypeDenom != "FIDER" && !useMeter) || (curNode.TypeDenom != "METER" & useMeter)) &&
                     curNode.TypeDenom != "CALCDATA" && curNode.TypeDenom != "TARIFF")
                {
                    curNode.Remove();
                    i--;
                }
            }
        }

        #endregion

        #region GetCheckedFiders

        /// <summary>
        /// ВЫБОР ФИДЕРОВ
        /// Получение выбранных фидеров
        /// </summary>
        /// <returns>возвращает список выбранных фидеров</returns>
        public static string GetCheckedFiders(TreeView ConfTree)
        {
            // A checked FIDER, CALCDATA, LINK or TARIFF node adds its IdReal, and such leaves are
            // not descended into, so checked nodes below them are not collected. Every other node
            // is walked through CheckedFiders. An IdReal that sits in two places appears twice.
            // Example: checked fiders 5 and 7 give "5,7".
            string Fiders = "";
            string zp = "";
            foreach (ConfTreeNode node in ConfTree.Nodes)
            {
                if (node.TypeDenom == "FIDER" || node.TypeDenom == "CALCDATA" || node.TypeDenom == "LINK" || node.TypeDenom == "TARIFF")
                {
                    if (node.Checked)
                    {
                        Fiders += zp + node.IdReal.ToString();
                        zp = ",";
                    }
                }
                else
                {
                    string step = CheckedFiders(node); if (step != "")
                    {
                        Fiders += zp + step;
                        zp = ",";
                    }
                }
            }
            return Fiders;
        }

        private static string CheckedFiders(ConfTreeNode Node)
        {
            // Per-node counterpart of GetCheckedFiders; zp keeps commas only between non-empty
            // parts.
            string Fiders = "";
            string zp = "";
            foreach (ConfTreeNode node in Node.Nodes)
            {
                if (node.TypeDenom == "FIDER" || node.TypeDenom == "CALCDATA" || node.TypeDenom == "LINK" || node.TypeDenom == "TARIFF")
                {
                    if (node.Checked)
                    {
                        Fiders += zp + node.IdReal.ToString();
                        zp = ",";
                    }
                }
                else
                {
                    string step = CheckedFiders(node);
                    if (step != "")
                    {
                        Fiders += zp + step;
                        zp = ",";
                    }
                }
            }
            return Fiders;
        }

        #endregion

        #region SetCheckedFiders

        /// <summary>
        /// ВЫБОР ФИДЕРОВ
        /// выбор фидеров на дереве
        /// фидера вводятся через запятую
        /// </summary>
        /// <param name="ConfTree"></param>
        /// <param name="Fiders">массив фидеров</param>
        public static void SetCheckedFiders(TreeView ConfTree, string Fiders)
        {
            ArrayList al = new ArrayList();
            // Empty entries are skipped, and other tokens go through int.Parse, which throws on
            // non-numeric text. The ArrayList then holds boxed ints that are compared with each
            // leaf's IdReal.
            string[] words = Fiders.Split(new string[] { "," }, StringSplitOptions.None);
            foreach (string word in words)
                if (word != "") al.Add(int.Parse(word));
            SetCheckedFiders(ConfTree, al);
        }

        public static void SetCheckedFiders(TreeView ConfTree, ArrayList Fiders)
        {
            foreach (ConfTreeNode node in ConfTree.Nodes)
            {
                if (node.TypeDenom == "FIDER" || node.TypeDenom == "CALCDATA" || node.TypeDenom == "LINK" || node.TypeDenom == "TARIFF")
                {
                    // Only sets Checked to true. A matched leaf is briefly made the selected node,
                    // expanded, and the selection is cleared again, so no node stays selected
                    // afterwards. Each check raises AfterCheck, which goes to StateChecker.
                    if (Fiders.Contains(node.IdReal))
                    {
                        node.Checked = true;
                        ConfTree.SelectedNode = node;
                        node.Expand();
                        ConfTree.SelectedNode = null;
                    }
                }
                else CheckFiders(node, Fiders);
            }
        }

        private static void CheckFiders(ConfTreeNode Node, ArrayList Fiders)
        {
            foreach (ConfTreeNode node in Node.Nodes)
            {
                if (node.TypeDenom == "FIDER" || node.TypeDenom == "CALCDATA" || node.TypeDenom == "LINK" || node.TypeDenom == "TARIFF")
                {
                    if (Fiders.Contains(node.IdReal))
                    {
                        node.Checked = true;
                        // Reaches the tree through node.TreeView, since only the node is passed
                        // down.
                        node.TreeView.SelectedNode = node;
                        node.Expand();
                        node.TreeView.SelectedNode = null;
                    }
                }
                else
                {
                    CheckFiders(node, Fiders);
                }
            }
        }

        #endregion

        #region GetFiderList

        public static string GetFiderList(ConfTreeNode CurNode)
        {
            // Unlike GetCheckedFiders, this ignores Checked. A leaf node returns its own IdReal,
            // and any other node returns every leaf IdReal below it; for example, a container
            // holding fiders 5 and 7 gives "5,7". Null gives an empty string.
            if (CurNode == null) return "";
            if (CurNode.TypeDenom == "FIDER" || CurNode.TypeDenom == "CALCDATA" || CurNode.TypeDenom == "LINK" || CurNode.TypeDenom == "TARIFF") return (CurNode.IdReal.ToString());
            else
            {
                string Fiders = "";
                string zp = "";
                foreach (ConfTreeNode node in CurNode.Nodes)
                {
                    if (node.TypeDenom == "FIDER" || node.TypeDenom == "CALCDATA" || node.TypeDenom == "LINK" || node.TypeDenom == "TARIFF")
                    {
                        Fiders += zp + node.IdReal.ToString();
                        zp = ",";
                    }
                    else
                    {
                        string step = GetFiderList(node); if (step != "")
                        {
                            Fiders += zp + step;
                            zp = ",";
                        }
                    }
                }
                return Fiders;
            }
        }

        #endregion

	    public static string GetCheckedNodes(TreeView ConfTree)
	    {
		    // Collects the Name (idNode) of every checked node at any depth and of any type, each
		    // parent before its descendants. Unlike GetCheckedFiders, containers count and leaves
		    // are descended into.
		    string Nodes = string.Empty;
		    string zp = string.Empty;
		    foreach (ConfTreeNode node in ConfTree.Nodes)
		    {
			    if (node.Checked)
			    {
				    Nodes += zp + node.Name;
				    zp = ",";
			    }
			    string step = CheckedNodes(node);
			    if (step != string.Empty)
			    {
				    Nodes += zp + step;
				    zp = ",";
			    }
		    }
		    return Nodes;
	    }

	    private static string CheckedNodes(ConfTreeNode Node)
	    {
		    string Nodes = string.Empty;
		    string zp = string.Empty;
		    foreach (ConfTreeNode node in Node.Nodes)
		    {
			    if (node.Checked)
			    {
				    Nodes += zp + node.Name;
				    zp = ",";
			    }
			    string step = CheckedNodes(node);
			    if (step != string.Empty)
			    {
				    Nodes += zp + step;
				    zp = ",";
			    }
		    }
		    return Nodes;
	    }

	    public static void SetCheckedNodes(TreeView ConfTree, string nodeIds)
	    {
		    // Entries are not trimmed, so " 5" does not match Name "5". A matching root is
		    // expanded and checked; for deeper matches CheckNodes expands the parent chain and
		    // leaves the matched node itself collapsed. Existing checks are not cleared.
		    var arrIds = nodeIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

		    foreach (ConfTreeNode node in ConfTree.Nodes)
		    {
				if(arrIds.Contains(node.Name))
				{
					ExpandToParent(node);
					node.Checked = true;
				}

				CheckNodes(node, arrIds);
		    }
	    }

	    private static void CheckNodes(ConfTreeNode node, string[] ids)
	    {
		    foreach (ConfTreeNode child in node.Nodes)
		    {
			    if (ids.Contains(child.Name))
			    {
				    child.Checked = true;
				    ExpandToParent(node);
			    }

			    CheckNodes(child, ids);
		    }
	    }

	    private static void ExpandToParent(TreeNode node)
	    {
		    // Expands the node and then each ancestor in turn up to the root.
		    node.Expand();
			if (node.Parent != null) ExpandToParent(node.Parent);
	    }

        #region GetShinaList

        public static string GetShinasList(ConfTreeNode CurNode)
        {
            // Returns SHINA node Names (idNode), not IdReal, and does not descend below a SHINA
            // node. Null gives an empty string.
            if (CurNode == null) return string.Empty;
            if (CurNode.TypeDenom == "SHINA") return (CurNode.Name);
            else
            {
                string shina = "";
                string zp = "";
                foreach (ConfTreeNode node in CurNode.Nodes)
                {
                    if (node.TypeDenom == "SHINA")
                    {
                        shina += zp + node.Name;
                        zp = ",";
                    }
                    else
                    {
                        string step = GetShinasList(node); if (step != string.Empty)
                        {
                            shina += zp + step;
                            zp = ",";
                        }
                    }
                }
                return shina;
            }
        }

        #endregion
       /// <summary>
       /// True for CDDIR and CDDIRGROUP rows, the directory types that loadTreeFromPoint moves to
       /// the front or to the end.
       /// </summary>
       internal static bool IsCalcDataDir(DataRow r) => new[] { "CDDIR", "CDDIRGROUP" }.Contains(r["typedenom"].ToString());
        #endregion
    }
}
