/*
 * Fills a TreeView with tasks grouped in one of four layouts chosen by maketsTreeMode: by maket
 * (0), by transport direction (1), by transport (2), or from the stored t_mailertree folder
 * hierarchy (3). Modes 0 to 2 run one GetTasksBy query per group, hang the returned task nodes
 * under folder nodes, and add a closing folder for tasks that fit no group. Mode 3 loads
 * t_mailertree once and recurses by parentref. Access limits from MainVar.UserInfo and the
 * caller's ignore list are reduced to integers by ToIdList and spliced into the SQL.
 * GetCheckedMakets and SetCheckedMaket read and restore checked leaf tasks as comma-separated ids.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using ARM.Properties;

namespace ARM
{
    /// <summary>
    /// Класс для загрузки дерева маршрутов
    /// </summary>
    public static class LoadMaketTree
    {
        /// <summary>
        /// Returns 0 for text that is not an integer, for example the empty string produced by a
        /// DBNull idtransport.
        /// </summary>
        private static int GetInt(string str)
        {
            int x;
            return int.TryParse(str, out x) ? x : 0;
        }

        /// <summary>
        /// Оставляет в списке через запятую только целые числа
        /// </summary>
        internal static string ToIdList(string list)
        {
            // Null or empty input is returned as given. For example, " 5, x,07 ,," becomes "5,7",
            // and input in which no part parses becomes an empty string.
            if (string.IsNullOrEmpty(list)) return list;
            List<string> ids = new List<string>();
            foreach (string part in list.Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id)) ids.Add(id.ToString());
            }
            return string.Join(",", ids);
        }

        /// <summary>
        /// Загружает дерево маршрутов в заданный TreeView
        /// </summary>
        public static void LoadTree(TreeView treeView, ContextMenuStrip cm, DM dm, ImageList imageList, int maketsTreeMode, string ignoreList, TreeSortOrder sort)
        {
            LoadTree(treeView, cm, dm, imageList, maketsTreeMode, ignoreList, false, sort);
        }

        /// <summary>
        /// Загружает дерево маршрутов в заданный TreeView
        /// </summary>
        public static void LoadTree(TreeView treeView, ContextMenuStrip cm, DM dm, ImageList imageList, int maketsTreeMode, string ignoreList, bool onlyActive, TreeSortOrder sort)
        { 
            DataSet ds = new DataSet();
            List<MaketTreeNode> res;
            MaketTreeNode mainNode, tn;
            string qry;
            // IndexOfKey gives -1 when the image list has no image with that key.
            int idxMSPACKAGE = imageList.Images.IndexOfKey("MSPACKAGE");
            int idxMSTASKIN  = imageList.Images.IndexOfKey("MSTASKIN");
            int idxMSTASKOUT = imageList.Images.IndexOfKey("MSTASKOUT");
            int idxMSTASK    = imageList.Images.IndexOfKey("MSTASK");

            // The list is normalized once here so that every clause below that splices it in
            // receives only integers. An empty result turns off the "not in" filters.
            ignoreList = ToIdList(ignoreList);

            treeView.Nodes.Clear();
            treeView.ImageList = imageList;
            // The handler is removed before it is added, so repeated loads of one TreeView keep a
            // single subscription.
            treeView.AfterCheck -= new TreeViewEventHandler(StateChecker.ConfTree_AfterCheck);
            treeView.AfterCheck += new TreeViewEventHandler(StateChecker.ConfTree_AfterCheck);

            //основная группа в дереве
            mainNode = new MaketTreeNode("0", CommonResource.cMakets, idxMSPACKAGE, true); 
            treeView.Nodes.Add(mainNode);
            
            switch (maketsTreeMode)
            {
                case 0: //Дерево по маршрутам
                    {
                        // With sort value "1", rows are ordered by the first selected column,
                        // idmaket.
                        string sortingPart = "1", adc = "";

                        switch (sort)
                        { 
                            case TreeSortOrder.Alphabet:
                                sortingPart = "maketname";
                            break;
                            case TreeSortOrder.Number:
                                sortingPart = "idmaket";
                            break;
                            default:
                            break;
                        }

                        // Users without full maket access see only the makets that contain at
                        // least one task from their list.
                        if (!MainVar.UserInfo.IsAll(UserAccessListType.Maket))
                            adc = string.Format("WHERE idmaket in (select distinct idmaket from ms_tasks where idtask in ({0}))", ToIdList(MainVar.UserInfo.MaketList));

                        qry = String.Format("SELECT idmaket, maketname FROM ms_maket {0} ORDER BY {1}", adc, sortingPart);
                        if (!dm.ExecQry(ds, "tblMakets", qry)) return;
                        foreach (DataRow r in ds.Tables["tblMakets"].Rows)
                        {
                            // A maket gets a folder only if it still has tasks after the ignore
                            // filter. The folder's Name is "lvl0_<id>" and its Tag holds the
                            // integer idmaket.
                            res = GetTasksBy(String.Format("tsk.idmaket = {0}", Convert.ToInt32(r["idmaket"])) + (ignoreList != String.Empty ? "and (idtask not in (" + ignoreList + "))" : ""), dm, ds, sort);
                            if (res.Count > 0)
                            {
                                tn = new MaketTreeNode(String.Format("lvl0_{0}", r["idmaket"]), r["maketname"].ToString(), idxMSPACKAGE, true);
                                tn.Tag = Convert.ToInt32(r["idmaket"]);
                                mainNode.Nodes.Add(tn);
                                foreach (MaketTreeNode r1 in res)
                                {
                                    // In this mode, receiving tasks get the incoming icon and
                                    // every other direction, including unknown, gets the outgoing
                                    // icon.
                                    r1.ImageIndex = r1.SelectedImageIndex = r1.Direction == TrDirs.RECEIVING ? idxMSTASKIN :
                                                                            r1.Direction == TrDirs.SENDING ? idxMSTASKOUT : idxMSTASKOUT;
                                    tn.Nodes.Add(r1);
                                }
                            }
                        }

                        // Tasks whose idmaket is null or 0 are collected under a separate folder,
                        // which is added only when it is non-empty.
                        res = GetTasksBy("(tsk.idmaket is null or tsk.idmaket = 0)" + (ignoreList != String.Empty ? "and (idtask not in (" + ignoreList + "))" : ""), dm, ds, sort);
                        if (res.Count > 0)
                        {
                            tn = new MaketTreeNode("0-unsorted", CommonResource.cUndocumented, idxMSPACKAGE, true);
                            mainNode.Nodes.Add(tn);
                            foreach (MaketTreeNode r2 in res)
                            {
                                r2.ImageIndex = r2.SelectedImageIndex = r2.Direction == TrDirs.RECEIVING ? idxMSTASKIN :
                                                                        r2.Direction == TrDirs.SENDING ? idxMSTASKOUT : idxMSTASKOUT;
                                tn.Nodes.Add(r2);
                            }
                        }
                    }
                    break;
                case 1: //Дерево по направлениям
                    {
                        // The reception and dispatch folders are always added, even when empty.
                        // Each folder uses its resource caption as both key and text.
                        res = GetTasksBy("tr.direction = 'I'" + (ignoreList != String.Empty ? "and (idtask not in (" + ignoreList + "))" : ""), dm, ds, sort);
                        tn = new MaketTreeNode(CommonResource.cReception, CommonResource.cReception, idxMSPACKAGE, true);
                        mainNode.Nodes.Add(tn);
                        foreach (MaketTreeNode r1 in res)
                        {
                            r1.SelectedImageIndex = r1.ImageIndex = idxMSTASKIN;
                            tn.Nodes.Add(r1);
                        }

                        res = GetTasksBy("tr.direction = 'O'" + (ignoreList != String.Empty ? "and (idtask not in (" + ignoreList + "))" : ""), dm, ds, sort);
                        tn = new MaketTreeNode(CommonResource.cDispatch, CommonResource.cDispatch, idxMSPACKAGE, true);
                        mainNode.Nodes.Add(tn);
                        foreach (MaketTreeNode r1 in res)
                        {
                            r1.SelectedImageIndex = r1.ImageIndex = idxMSTASKOUT;
                            tn.Nodes.Add(r1);
                        }

                        // The third group catches tasks with no transport, with a transport whose
                        // direction is neither 'O' nor 'I', or with an idtransport missing from
                        // ms_transport. These get the plain task icon.
                        res = GetTasksBy("(tsk.idtransport is null OR (tr.direction <> 'O' AND tr.direction <> 'I') OR tsk.idtransport NOT IN (SELECT idtransport FROM ms_transport))" + (ignoreList != String.Empty ? "and (idtask not in (" + ignoreList + "))" : ""), dm, ds, sort);
                        if (res.Count > 0)
                        {
                            tn = new MaketTreeNode("1-unsorted", CommonResource.cUndocumented, idxMSPACKAGE, true);
                            mainNode.Nodes.Add(tn);
                            foreach (MaketTreeNode r1 in res)
                            {
                                r1.SelectedImageIndex = r1.ImageIndex = idxMSTASK;
                                tn.Nodes.Add(r1);
                            }
                        }
                    }
                    break;
              case 2: //Дерево по транспортам
                  {
                      // One folder is added per visible transport that has tasks. Its Name is
                      // "lvl2_<Id>" and its Tag is the transport's Id.
                      List<MaketTreeNode> transports = GetTransports(dm, ds, sort);
                      foreach (MaketTreeNode i in transports)
                      {
                          res = GetTasksBy(String.Format("tsk.idtransport = {0}" + (ignoreList != String.Empty ? "and (idtask not in (" + ignoreList + "))" : ""), i.Id), dm, ds, sort);
                          if (res.Count > 0)
                          {
                              tn = new MaketTreeNode(string.Format("lvl2_{0}", i.Id), i.NameEnt, idxMSPACKAGE, true);
                              tn.Tag = i.Id; 
                              mainNode.Nodes.Add(tn);
                              foreach (MaketTreeNode r1 in res)
                              {
                                  r1.ImageIndex = r1.SelectedImageIndex = r1.Direction == TrDirs.RECEIVING ? idxMSTASKIN :
                                                                          r1.Direction == TrDirs.SENDING ? idxMSTASKOUT :
                                                                                                           idxMSTASK;
                                  tn.Nodes.Add(r1);
                              }
                          }
                      }
                      // Tasks whose transport is null, 0, or absent from ms_transport go to the
                      // "without transport" folder.
                      res = GetTasksBy("(tsk.idtransport is null OR tsk.idtransport = 0 OR tsk.idtransport NOT IN (SELECT idtransport FROM ms_transport))"
                          + (ignoreList != String.Empty ? "and (idtask not in (" + ignoreList + "))" : ""), dm, ds, sort);
                      if (res.Count > 0)
                      {
                          tn = new MaketTreeNode("2-unsorted", CommonResource.mWithoutTransport, idxMSPACKAGE, true);
                          mainNode.Nodes.Add(tn);
                          foreach (MaketTreeNode r1 in res)
                          {
                              r1.SelectedImageIndex = r1.ImageIndex = idxMSTASK;
                              tn.Nodes.Add(r1);
                          }
                      }
                  }
                break;
                case 3: //Дерево из почтового клиента
                {
                    // Each mailer row is joined through its task to the task's transport to get
                    // the direction. With an ignore list, a folder row is kept only if it is the
                    // parent of some non-ignored object, and a leaf row is kept only if its objref
                    // is not ignored.
                    qry = @"SELECT t.*, r.direction FROM t_mailertree t
LEFT JOIN (SELECT idtask, idtransport FROM ms_tasks) m ON (m.idtask = t.objref) 
LEFT JOIN (SELECT idtransport, direction FROM ms_transport) r ON (r.idtransport = m.idtransport)" +
                    (ignoreList != String.Empty ? " WHERE ((t.objref is null and idnode in (SELECT distinct parentref FROM t_mailertree WHERE objref not in (" + ignoreList + "))) or (t.objref not in (" + ignoreList + ")))" : "");
                    
                    // Uses AND or WHERE depending on whether the ignore clause already opened a
                    // WHERE. Folder rows, whose objref is null, always pass this access filter.
                    if (!MainVar.UserInfo.IsAll(UserAccessListType.Maket))
                        qry += string.Format((ignoreList != String.Empty ? " AND" : " WHERE") + " (objref is null or objref in ({0})) ", ToIdList(MainVar.UserInfo.MaketList));

                    if (!dm.ExecQry(ds, "tblMailer", qry))
                       return;

                    LoadMailerTreeFromPoint(treeView, cm, ds, mainNode, imageList, dm, sort);
                    // For restricted users the filters can leave folders empty, so those folders
                    // are pruned after loading.
                    if (!MainVar.UserInfo.IsAll(UserAccessListType.Maket))
                        DeleteEmptyNodes(treeView);
                }
                break;
            }
            mainNode.Expand();
        }

        /// <summary>
        /// These cached image indexes are used by the mail-tree loader and DeleteEmptyNode. -1
        /// means an index has not been looked up yet. Once set from the first image list passed in,
        /// a value is kept for later calls because the fields are static.
        /// </summary>
        private static int idxMSTASK = -1;
        private static int idxMSTASKIN = -1;
        private static int idxMSTASKOUT = -1;
        private static int idxMSPACKAGE = -1;

        private static void DeleteEmptyNodes(TreeView tree)
        {
            // The i-- after Remove keeps the loop on the sibling that shifted into slot i. At the
            // top level the node is removed if it has no children, whatever its icon.
            for (int i = 0; i < tree.Nodes.Count; i++)
            {
                MaketTreeNode node = (MaketTreeNode)tree.Nodes[i];
                DeleteEmptyNode(node);
                if (node.Nodes.Count == 0)
                {
                    node.Remove();
                    i--;
                }
            }
        }

        /// <summary>
        /// Pruning is post-order: children are pruned first, so a folder whose sub-folders all
        /// vanished becomes empty and is removed in turn. Only nodes with the package icon are
        /// removed, and nothing is removed while idxMSPACKAGE is still -1.
        /// </summary>
        private static void DeleteEmptyNode(TreeNode Node)
        {
            for (int i=0; i<Node.Nodes.Count; i++)
            {
                MaketTreeNode node = (MaketTreeNode)Node.Nodes[i];
                DeleteEmptyNode(node);
                if ((node.Nodes.Count == 0) && (idxMSPACKAGE != -1) && (node.ImageIndex == idxMSPACKAGE))
                {
                    node.Remove();
                    i--;
                }
            }
        }

        private static void LoadMailerTreeFromPoint(TreeView tv, ContextMenuStrip cm, DataSet ds, MaketTreeNode parentNode, ImageList ilTree, DM dm, TreeSortOrder sort)
        {

            if ((idxMSTASK == -1)) idxMSTASK = ilTree.Images.IndexOfKey("MSTASK");
            if ((idxMSTASKIN == -1)) idxMSTASKIN = ilTree.Images.IndexOfKey("MSTASKIN");
            if ((idxMSTASKOUT == -1)) idxMSTASKOUT = ilTree.Images.IndexOfKey("MSTASKOUT");
            if ((idxMSPACKAGE == -1)) idxMSPACKAGE = ilTree.Images.IndexOfKey("MSPACKAGE");

            int ndref = 0;
            if (parentNode != null) ndref = Convert.ToInt32(parentNode.Name);
            // Sort values other than Alphabet and Number leave the order string empty.
            string ordered = string.Empty;
            switch (sort)
            {
                case TreeSortOrder.Alphabet:
                    ordered = "namenode, objref";
                    break;
                case TreeSortOrder.Number:
                    ordered = "sortnum, objref";
                    break;
            }
                (from i in ds.Tables["tblMailer"].Select(String.Format("parentref = {0}", ndref), ordered)
                 select i).ToList().ForEach
                 (
                    delegate(DataRow r)
                    {
                       MaketTreeNode tn = new MaketTreeNode();
                       tn.ContextMenuStrip = cm;
                       if (r["objref"] != System.DBNull.Value && r["objref"] != null)
                       {
                           // For leaves, Name holds the objref and Tag holds the idnode, the
                           // reverse of the folder layout. Direction 'I' or 'O' sets the matching
                           // icon and TrDirs value; anything else, including null, gives MSTASK
                           // and UNKNOWN.
                           tn.Text = tn.NameEnt = r["namenode"].ToString();                           
                           tn.Name = r["objref"].ToString();
                           tn.Tag = r["idnode"].ToString();


                           string type = r["direction"].ToString();
                           tn.ImageIndex = tn.SelectedImageIndex = type == "I" ? idxMSTASKIN : 
                                                                   type == "O" ? idxMSTASKOUT : idxMSTASK;
                           tn.Direction = type == "I" ? TrDirs.RECEIVING :
                                          type == "O" ? TrDirs.SENDING : TrDirs.UNKNOWN;
                           tn.ContextMenuStrip = cm;

                           tn.IsDir = false;
                           parentNode.Nodes.Add(tn);
                       }
                       else if (r["objref"] == System.DBNull.Value || r["objref"] == null)
                       {
                           tn.Text = r["namenode"].ToString();
                           // A folder's Name is its idnode, which the recursive call reads back as
                           // the parentref of its children.
                           tn.Name = r["idnode"].ToString();

                           tn.ImageIndex = idxMSPACKAGE;
                           tn.SelectedImageIndex = tn.ImageIndex;

                           tn.IsDir = true;
                           parentNode.Nodes.Add(tn);

                           LoadMailerTreeFromPoint(tv, cm, ds, tn, ilTree, dm, sort);
                       }
                    }
                 );
        }

        /// <summary>
        /// Возвращает список ИД документов
        /// </summary>
        /// <param name="ConfTree">дерево маршрутов</param>
        /// <returns></returns>
        public static string GetCheckedMakets(TreeView ConfTree)
        {
            // Dbl is empty before the first item and "," afterward. For example, checked tasks 3
            // and 8 under folders give "3,8", and no checked tasks give "". Non-folder nodes at
            // the top level are also included when checked.
            string Makets = "";
            string Dbl = "";

            foreach (MaketTreeNode Root in ConfTree.Nodes)
            {
                if (!Root.IsDir)
                {
                    if (Root.Checked)
                    {
                        Makets = Makets + Dbl + Root.Id.ToString();
                        Dbl = ",";
                    }
                }
                else
                {
                    string st = CheckedMakets(Root);
                    if (st != "")
                    {
                        Makets = Makets + Dbl + st;
                        Dbl = ",";
                    }
                }
            }

            return Makets;
        }

        /// <summary>
        /// Performs the same walk as GetCheckedMakets over one subtree. A sub-folder adds text only
        /// when its own result is non-empty, so no empty items appear between commas.
        /// </summary>
        private static string CheckedMakets(MaketTreeNode Node)
        {
            string Makets = "";
            string Dbl = "";

            foreach (MaketTreeNode Root in Node.Nodes)
            {
                if (!Root.IsDir)
                {
                    if (Root.Checked)
                    {
                        Makets = Makets + Dbl + Root.Id.ToString();
                        Dbl = ",";
                    }
                }
                else
                {
                    string st = CheckedMakets(Root);
                    if (st != "")
                    {
                        Makets = Makets + Dbl + st;
                        Dbl = ",";
                    }
                }
            }

            return Makets;
        }

        public static void SetCheckedMaket(TreeView ConfTree, string Makets)
        {
            System.Collections.ArrayList ar = new System.Collections.ArrayList();
            // Empty pieces are skipped, so "4,,9," yields 4 and 9. int.Parse throws on any
            // non-numeric piece.
            string[] mkts = Makets.Split(new string[] { "," },StringSplitOptions.None);
            foreach (string i in mkts)
                if (i != "")    
                    ar.Add(int.Parse(i));

            SetCheckedMakets(ConfTree, ar);
        }
        /// <summary>
        /// Checks and expands each top-level leaf whose Id is in the list and passes each top-level
        /// folder to CheckMakets. The return value of CheckMakets is not used here, so top-level
        /// folders are not expanded by this method.
        /// </summary>
        public static void SetCheckedMakets(TreeView ConfTree, System.Collections.ArrayList Makets)
        {
            foreach (MaketTreeNode Root in ConfTree.Nodes)
            {
                if (!Root.IsDir)
                {
                    if (Makets.Contains(Root.Id))
                    {
                        Root.Checked = true;
                        Root.Expand();
                    }
                }
                else
                    CheckMakets(Root,Makets);
            }
        }

        /// <summary>
        /// Returns true only when a direct leaf child was checked. A sub-folder is expanded only if
        /// it directly holds a checked leaf, because a match deeper down does not set Ch for the
        /// levels above.
        /// </summary>
        private static Boolean CheckMakets(MaketTreeNode Node, System.Collections.ArrayList Makets)
        {
            bool Ch = false;

            foreach (MaketTreeNode Root in Node.Nodes)
            {
                if (!Root.IsDir)
                {
                    if (Makets.Contains(Root.Id))
                    {
                        Root.Checked = true;
                        Ch = true;
                    }
                }
                else
                {
                    if (CheckMakets(Root, Makets))
                        Root.Expand();     
                }
            }
            return Ch;
        }

        /// <summary>
        /// Возвращает список заданий, отобранных по критерию
        /// </summary>
        /// <param name="dm">Менеджер данныых</param>
        /// <param name="ds">Объект DataSet</param>
        /// <param name="inCriterion">Критерий отбора</param>
        /// <returns>список узлов заданий</returns>
        private static List<MaketTreeNode> GetTasksBy(string inCriterion, DM dm, DataSet ds, TreeSortOrder sort)
        {
            List<MaketTreeNode> result = new List<MaketTreeNode>();
            try
            {
                string transportCriterion = string.Empty;
                string sqlText, orderby;

                // Tasks are limited only when useEcRole is set and the user lacks full maket
                // access. " AND " is appended only when another criterion follows.
                if (MainVar.UserInfo.useEcRole)
                {
                    if (!MainVar.UserInfo.IsAll(UserAccessListType.Maket))
                    {
                        transportCriterion = string.Format("tsk.idtask in ({0})", ToIdList(MainVar.UserInfo.MaketList));

                        if (inCriterion != string.Empty)
                            transportCriterion = string.Format("{0} AND ", transportCriterion);
                    }
                }

                // "1" orders by the first column. Number sorts by the mailer-tree sortnum and then
                // by idtask, and Alphabet sorts by task name.
                orderby = "1";
                switch (sort)
                {
                    case TreeSortOrder.Alphabet:
                        orderby = "tsk.taskname";
                        break;
                    case TreeSortOrder.Number:
                        orderby = "mt.sortnum, tsk.idtask";
                        break;
                }

                sqlText = String.Format(
          @"
SELECT tsk.*, tr.direction as transport_direction
FROM ms_tasks tsk
LEFT JOIN ms_transport tr ON tsk.idtransport = tr.idtransport
LEFT JOIN t_mailertree mt ON tsk.idtask = mt.objref
WHERE {0}{1}
ORDER BY {2}",
                    transportCriterion,inCriterion, orderby);
                
                dm.ExecQry(ds, "tblTasks", sqlText);

                foreach (DataRow r in ds.Tables["tblTasks"].Rows)
                {
                    MaketTreeNode Node = new MaketTreeNode();
                    Node.Name = r["idtask"].ToString();
                    Node.IdTransport = GetInt(r["idtransport"].ToString());
                    Node.NameEnt = r["taskname"].ToString();
                    Node.Text = Node.NameEnt;
                    Node.IsDir = false;

                    // The direction must be exactly one character for Char.Parse and is compared
                    // case-insensitively, so "i" gives RECEIVING. An empty value gives UNKNOWN.
                    if (r["transport_direction"].ToString() != string.Empty)
                    {
                        if (Char.ToUpper(Char.Parse(r["transport_direction"].ToString())) == 'O')
                            Node.Direction = TrDirs.SENDING;
                        else
                            if (Char.ToUpper(Char.Parse(r["transport_direction"].ToString())) == 'I')
                                Node.Direction = TrDirs.RECEIVING;
                            else
                                Node.Direction = TrDirs.UNKNOWN;
                    }
                    else
                        Node.Direction = TrDirs.UNKNOWN;

                    result.Add(Node);
                }
                return result;
            }
            catch (Exception e)
            {
                // Any failure, including a direction parse error, is rethrown as a new Exception
                // whose message is the localized prefix followed by the original message. The
                // original exception is not attached as the inner exception.
                throw (new Exception(CommonResource.mErrTaskData + " " + e.Message));
            }
        }

        /// <summary>
        /// Get all transports
        /// </summary>
        /// <returns>all transports</returns>
        private static List<MaketTreeNode> GetTransports(DM dm, DataSet ds, TreeSortOrder sort)
        {
            List<MaketTreeNode> result = new List<MaketTreeNode>();
            string orderby = "1";
            switch (sort)
            {
                case TreeSortOrder.Alphabet:
                    orderby = "transportname";
                    break;
                case TreeSortOrder.Number:
                    orderby = "idtransport";
                    break;
            }

            string transportCriterion = string.Empty;

            if (MainVar.UserInfo.useEcRole)
            {
                // The transport list restricts results only when useEcRole is set, the list is
                // non-empty, and it does not contain "0". A "0" in the list leaves all transports
                // visible.
                if (MainVar.UserInfo.TransportList != string.Empty && !MainVar.FindInList(MainVar.UserInfo.TransportList, "0"))
                {
                    transportCriterion = string.Format("idtransport in ({0})", ToIdList(MainVar.UserInfo.TransportList));
                }
            }

            // "1 = 1" fills the WHERE clause when there is no restriction. The criterion and the
            // order are passed to ExecQry as extra arguments.
            dm.ExecQry(ds, "tblAllTransports", "SELECT idtransport, transportname FROM ms_transport WHERE {0} ORDER BY {1}", transportCriterion == string.Empty ? "1 = 1" : transportCriterion, orderby);
            foreach (DataRow row in ds.Tables["tblAllTransports"].Rows)
            {
                MaketTreeNode Node = new MaketTreeNode();
                Node.Name = row["idtransport"].ToString();
                Node.NameEnt = row["transportname"].ToString();
                result.Add(Node);
            }
            return result;
        }
    }
}
