/*
 * Builds the poll-registration TreeView from v_ReqTree rows of types such as PORT, GROUP, USPD and
 * FIDER, and gathers port nodes for queries. The LoadTree overloads fill in defaults and reach one
 * implementation. It clears or keeps the tree, adds an explicit root named "0" when the tree is
 * empty, filters the SQL, and passes the DataSet to loadTreeFromPoint. That method recurses by
 * parentref, and addNode creates each ReqTreeNode with a label and an icon from GetNumImage.
 * GetPortsList and GetPortsListStr walk a tree that is already built to collect PORT nodes and
 * their ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;

namespace ARM
{
    /// <summary>
    /// Загрузка узлов дерева: порты, группы, фидера, счетчики (для РЕГИСТРАЦИИ ОПРОСА)
    /// </summary>
    public static class LoadReqTree
    {
        /// <summary>
        /// Defaults: meters shown, all ports, no active-only filter.
        /// </summary>
        public static void LoadTree(TreeView ReqTree, DM dm, ContextMenuStrip pMenu, ImageList ilTree, string FindNode, TreeSortOrder sort)
        {
            LoadTree(ReqTree, dm, pMenu, ilTree, FindNode, true, false, sort);
        }

        public static void LoadTree(TreeView ReqTree, DM dm, ContextMenuStrip pMenu, ImageList ilTree, string FindNode)
        {
            LoadTree(ReqTree, dm, pMenu, ilTree, FindNode, true);
        }

        public static void LoadTree(TreeView ReqTree, DM dm, ContextMenuStrip pMenu, ImageList ilTree, string FindNode, bool showMeters)
        {
            LoadTree(ReqTree, dm, pMenu, ilTree, FindNode, showMeters, false, TreeSortOrder.Number);
        }

        public static void LoadTree(TreeView ReqTree, DM dm, ContextMenuStrip pMenu, ImageList ilTree, string FindNode, bool showMeters, bool onlyReq)
        {
            LoadTree(ReqTree, dm, pMenu, ilTree, FindNode, showMeters, onlyReq, TreeSortOrder.Number);
        }

        public static void LoadTree(TreeView ReqTree, DM dm, ContextMenuStrip pMenu, ImageList ilTree, string FindNode, bool showMeters, bool onlyReq, TreeSortOrder sort)
        {
            LoadTree(ReqTree, dm, pMenu, ilTree, FindNode, showMeters, onlyReq, false, sort);
        }

        /// <summary>
        /// On PG with a loaded tree, a FindNode other than "", "0" or "1" reloads just that branch;
        /// otherwise the tree is rebuilt. onlyReq keeps only mode-0 ports, and onlyActive keeps
        /// only rows with active = 1.
        /// </summary>
        public static void LoadTree(TreeView ReqTree, DM dm, ContextMenuStrip pMenu, ImageList ilTree, string FindNode, bool showMeters, bool onlyReq, bool onlyActive, TreeSortOrder sort)
        {
            // Any DB_TYPE other than PG always clears the tree.
            if (!(Config.Instance.DB_TYPE == "PG" && FindNode != "" && FindNode != "0") || FindNode == "1")
            {
                ReqTree.Nodes.Clear();
                ReqTree.ImageList = ilTree;
            }

            string qSelect;

            System.Data.DataSet dsTree;

            // The server root is not a database row. It is added by hand with Name "0" so that
            // rows whose parentref is 0 hang under it, and "where 1=1" lets the filters below be
            // appended with "and".
            if (ReqTree.Nodes.Count <= 0)
            {
                //таким способом добавлю корень явно
                ReqTreeNode tn1 = new ReqTreeNode();
                tn1.Text = Properties.CommonResource.cServer;
                tn1.Name = "0";
                // ROOT maps to the PORT_ROOT image; isActive is true, so no inactive shift
                // applies.
                tn1.ImageIndex = GetNumImage("ROOT", "", true, 0, ilTree);
                tn1.SelectedImageIndex = tn1.ImageIndex;
                tn1.ContextMenuStrip = pMenu;

                tn1.IdReal = 0;
                tn1.TypeNode = "ROOT";
                tn1.IsActive = true;
                tn1.Mode = 0;
                tn1.IdSchet = 0;

                ReqTree.Nodes.Add(tn1);
                qSelect = "select * from v_ReqTree where 1=1";
            }
            else
            {
                long findId;
                // A non-numeric FindNode ends the call before the query, leaving the tree as it
                // is.
                if (!long.TryParse(FindNode, out findId))
                    return;
                //WITH RECURSIVE находит цепочку объектов к данному,
                //начиная от корня, то бишь необходимо построить полное дерево до объекта 
                qSelect = $"WITH RECURSIVE tree as (SELECT * FROM v_ReqTree WHERE idnode={ findId } UNION ALL SELECT v_ReqTree.* FROM v_ReqTree INNER JOIN tree ON tree.idnode = v_ReqTree.parentref) SELECT * FROM tree where 1=1";
            }
            
            // Without meters, FIDER and USPD rows are dropped. Rows below them are dropped too,
            // since loading only walks down from parents that were added.
            if (!showMeters)
                qSelect += " and typenode <> 'FIDER' and typenode <> 'USPD'";
            // Non-port rows pass; ports pass only in mode 0.
            if (onlyReq)
                qSelect += " and (typenode <> 'PORT' or (typenode='PORT' and \"mode\"=0))";
            if (onlyActive)
                qSelect += " AND active = 1";

            dsTree = new DataSet();
            // If the query fails, the tree stays as it is, which after a clear means only the
            // root.
            if (!dm.ExecQry(dsTree, "v_ReqTree", qSelect))
                return;

            try
            {
                TreeNode SavedParentNode = null;
                int SavedParentIndex = -1;

                // The old branch is removed, remembering its parent and index so the reloaded node
                // returns to the same place.
                if (FindNode != "" && FindNode != "0")
                {
                    if (ReqTree.Nodes.Count > 0)
                    {
                        TreeNode[] FoundNodes = ReqTree.Nodes.Find(FindNode, true);
                        if (FoundNodes.Length > 0)
                        {
                            ReqTree.SelectedNode = FoundNodes[0];
                            SavedParentNode = ReqTree.SelectedNode.Parent;
                            SavedParentIndex = ReqTree.SelectedNode.Index;
                            ReqTree.SelectedNode.Remove();
                        }
                    }
                }

                // Without a saved parent, rows are loaded under the root node, so parentRef
                // becomes 0. Exceptions during building are caught and ignored below.
                if (SavedParentNode == null && ReqTree.Nodes.Count > 0)
                    SavedParentNode = ReqTree.Nodes[0];

                loadTreeFromPoint(ReqTree, pMenu, dsTree, ilTree, SavedParentNode, SavedParentIndex, sort);
            }
            catch { }

            // Selects, scrolls to and expands the requested node if it now exists.
            if (FindNode != "")
            {
                TreeNode[] FoundNodes = ReqTree.Nodes.Find(FindNode, true);
                if (FoundNodes.Length > 0)
                {
                    ReqTree.SelectedNode = FoundNodes[0];
                    FoundNodes[0].EnsureVisible();
                    ReqTree.SelectedNode.Expand();
                }
            }
        }
        /// <summary>
        /// Загрузка вершин дерева
        /// </summary>
        /// <param name="parentNode">С какого узла, например, выбранного. Если null - то со всего дерева</param>
        private static void loadTreeFromPoint(TreeView ReqTree, ContextMenuStrip pMenu, System.Data.DataSet ds,
            ImageList ilTree, TreeNode parentNode, int parentIndex, TreeSortOrder sort)
        {
            // Name holds the idnode; children are the rows whose parentref matches it.
            int parentRef = parentNode == null ? 0 : Convert.ToInt32(parentNode.Name);

            string order = string.Empty;

            switch (sort)
            {
                case TreeSortOrder.Alphabet:
                    order = "namenode, objref";
                    break;
                case TreeSortOrder.Number:
                    order = "sortnum, objref, namenode";
                    break;
            }

            DataRow[] drArr = ds.Tables["v_ReqTree"].Select("parentref=" + parentRef.ToString(), order);

            if (drArr.Length > 0)
            {
                for (int i = 0; i < drArr.Length; i++)
                {
                    // Depth-first: deeper levels pass -1 and are appended, while the first level
                    // uses parentIndex.
                    TreeNode tn = addNode(ReqTree, pMenu, drArr[i], ilTree, parentNode, parentIndex);
                    loadTreeFromPoint(ReqTree, pMenu, ds, ilTree, tn, -1, sort);
                }
            }
        }

        /// <summary>
        /// Добавление конкретного узла 
        /// </summary>
        private static TreeNode addNode(TreeView ReqTree, ContextMenuStrip pMenu, DataRow row, ImageList ilTree,
            TreeNode parentNode, int parentIndex)
        {
            string namenode = row["NameNode"].ToString();
            string idnode = row["IDNode"].ToString();
            string TypeNode = row["TypeNode"].ToString();
            bool Active = row["Active"].ToString() == "1";
            int Mode = 0;
            // Mode and idSchet fall back to 0 when empty or non-numeric, and so does objref for
            // IdReal.
            int.TryParse(row["Mode"].ToString(), out Mode);
            string NameTypeSchet = row["nametypeschet"].ToString();

            int idSchet = 0;
            int.TryParse(row["idSchet"].ToString(), out idSchet);
            int IdReal = 0;
            int.TryParse(row["objref"].ToString(), out IdReal);

            // FIDER rows whose mode is neither 5 nor 0 are labelled by serial instead of name.
            // Serial "12345" with CallNum "7" gives "12345 (7)", and with no CallNum "12345 (!)".
            // With no serial the label is the name plus the mMeterAbsent text.
            if (TypeNode == "FIDER" && row["mode"].ToString() != "5" &&
                row["mode"].ToString() != "0")
            {
                if (row["Serial"].ToString() != "")
                {
                    if (row["CallNum"].ToString() != "")
                        namenode = row["Serial"]?.ToString() + " (" + row["CallNum"]?.ToString() + ")";
                    else
                        namenode = row["Serial"]?.ToString() + " (!)";
                }
                else
                    namenode = namenode + " " + Properties.CommonResource.mMeterAbsent;
            }
            else if (TypeNode == "USPD")
            {
                // USPD labels add CallNum in parentheses, even when it is empty.
                namenode = namenode + " (" + row["CallNum"] + ")";
            }

            ReqTreeNode tn = new ReqTreeNode();

            tn.Text = namenode;
            tn.IdReal = IdReal;
            tn.Name = idnode;
            tn.TypeNode = TypeNode;
            tn.IsActive = Active;
            tn.Mode = Mode;
            tn.IdSchet = idSchet;

            // Active, Mode and the meter type name select the icon; an inactive node is shifted
            // one image on.
            tn.ImageIndex = GetNumImage(TypeNode, NameTypeSchet, Active, Mode, ilTree);
            tn.SelectedImageIndex = tn.ImageIndex;

            tn.ContextMenuStrip = pMenu;

            if (parentNode != null)
            {
                // A parent that already has a child with this Name gets no duplicate; parentIndex
                // ≥ 0 restores the position of a branch removed by LoadTree.
                if (parentNode.Nodes.Find(tn.Name, false).Length == 0)
                    if (parentIndex >= 0)
                        parentNode.Nodes.Insert(parentIndex, tn);
                    else
                        parentNode.Nodes.Add(tn);
            }
            else
                ReqTree.Nodes.Add(tn);

            return tn;
        }

        /// <summary>
        /// Возвращает имя образа узла
        /// </summary>
        /// <param name="typeNode">тип узла (FIDER)</param>
        /// <param name="NameTypeSchet">имя типа счетчика (IMP3 DVOR СС-301)0</param>
        /// <param name="isActive">признак активности 0-не активен, 1-активен</param>
        /// <param name="Mode">0-прямая ПОРТ, 1-выборка журналов</param>
        /// <returns></returns>
        private static Int32 GetNumImage(string typeNode, string NameTypeSchet, bool isActive, int Mode, ImageList ilTree)
        {
            // Starts at 0, so a type or PORT mode not matched below yields the first image, or the
            // second when inactive, instead of EMPTY.
            Int32 numImage = 0;

            switch (typeNode)
            {
                case "ROOT":
                    numImage = ilTree.Images.IndexOfKey("PORT_ROOT");
                    break;
                case "GROUP":
                    numImage = ilTree.Images.IndexOfKey("PORT_GROUP");
                    break;
                case "USPD":
                    numImage = ilTree.Images.IndexOfKey("USPD");
                    break;
                case "PORT":
                    // PORT: mode 0 gives PORT, modes 1, 2, 3 and 5 give PORT_REP, and mode 4 gives
                    // PORT_RES.
                    if (Mode == 0)
                        numImage = ilTree.Images.IndexOfKey("PORT");
                    if ((Mode == 1) || (Mode == 2) || (Mode == 3) || (Mode == 5))
                        numImage = ilTree.Images.IndexOfKey("PORT_REP");
                    if (Mode == 4)
                        numImage = ilTree.Images.IndexOfKey("PORT_RES");
                    break;
                case "FIDER":
                    // FIDER uses the meter type name as the key, falling back to METER.
                    numImage = ilTree.Images.IndexOfKey(NameTypeSchet);
                    if (numImage == -1)
                        numImage = ilTree.Images.IndexOfKey("METER");
                    break;
            }

            // A missing key falls back to EMPTY with no shift. Otherwise an inactive node takes
            // the next index, so each inactive variant must follow its active image in the list.
            // Example: an inactive PORT in mode 4 gets the PORT_RES index plus 1.
            if (numImage == -1)
                numImage = ilTree.Images.IndexOfKey("EMPTY");
            else
                if (isActive == false)
                numImage = numImage + 1;

            return numImage;
        }

        /// <summary>
        /// Возвращает список портов от узла
        /// </summary>
        public static List<ReqTreeNode> GetPortsList(ReqTreeNode SelectedNode)
        {
            // A null node gives an empty list.
            List<ReqTreeNode> tnList = new List<ReqTreeNode>();
            if (SelectedNode != null)
                GetPortsList(SelectedNode, tnList);
            return tnList;
        }

        /// <summary>
        /// Возвращает строку со списоком портов разделенных запятой - для запроса IN(...)
        /// </summary>
        public static string GetPortsListStr(ReqTreeNode SelectedNode)
        {
            // Builds the list for an IN(...) clause: ports with IdReal 3 and 8 give "3,8", and no
            // ports or a null node give an empty string.
            if (SelectedNode == null)
                return "";

            List<ReqTreeNode> tnList = GetPortsList(SelectedNode);
            
            string res = "";
            string br = "";
            foreach (var port in tnList)
            {
                res = res + br + port.IdReal.ToString();
                br = ",";
            }

            return res;
        }

        /// <summary>
        /// рекурсия, которая вытаскивает все порты у выбранного узла T_TREE
        /// </summary>
        private static void GetPortsList(ReqTreeNode Node, List<ReqTreeNode> list)
        {
            // Any node other than ROOT or GROUP, a PORT included, adds its nearest PORT, found by
            // climbing parents; this requires a PORT on its path to the root.
            if (Node.TypeNode != "ROOT" && Node.TypeNode != "GROUP")
            {
                ReqTreeNode tn = Node;
                while (tn.TypeNode != "PORT")
                {
                    tn = (ReqTreeNode)tn.Parent;
                }
                list.Add(tn);
            }
            else
            {
                // Under ROOT or GROUP, PORT children are added directly and other children are
                // searched recursively; nodes below a port are not visited.
                foreach (ReqTreeNode tn in Node.Nodes)
                {
                    if (tn.TypeNode == "PORT")
                    {
                        list.Add(tn);
                    }
                    else
                    {
                        GetPortsList(tn, list);
                    }
                }
            }
        }
    }
}
