/*
 * Builds a group tree from the gr_descr table and reads or sets which groups are checked in it.
 * LoadTree clears the tree, adds one root level node and queries gr_descr once into a DataSet.
 * loadTreeFromPoint then walks that DataSet by parentref and calls addNode for each row; addNode
 * can append fider children, which addFiders fetches separately for each group. Afterwards the set
 * and get methods walk the finished tree by NodeType: GROUP nodes carry group ids, and every other
 * node is only descended into. Group ids go in and come out as comma-separated strings.
 */
namespace ARM
{
    using System;
    using System.Data;
    using System.Windows.Forms;

    /// <summary>
    /// Подгрузка дерева group_descr для вывода
    /// </summary>
    public static class LoadGroupTree
    {
        #region Methods

        #region LoadTree

        /// <summary>
        /// Подгрузка дерева
        /// </summary>
        /// <param name="dm">для запросов</param>
        /// <param name="pMenu">контекстное меню</param>
        /// <param name="useFiders">использовать фидера</param>
        /// <param name="grList">группы, которые показывать</param>
        public static void LoadTree(TreeView GroupTree, DM dm, ImageList ilTree, ContextMenuStrip pMenu, bool useFiders, string grList, string FindNode)
        {
            GroupTree.Nodes.Clear();
            GroupTree.ImageList = ilTree;
            // The handler is removed before it is added, so a reload keeps a single subscription.
            GroupTree.AfterCheck -= StateChecker.ConfTree_AfterCheck;
            GroupTree.AfterCheck += StateChecker.ConfTree_AfterCheck;
            // The root level node named "0" is created by hand rather than from a row, and every
            // row found for it is attached beneath it, so the tree has this single top node.
            GroupTreeNode node = new GroupTreeNode();
            node.NodeType = "GROUPLEVEL";
            node.ImageIndex = ilTree.Images.IndexOfKey("GROUPLEVEL");
            node.Text = Properties.CommonResource.mGroupAcc;
            node.Name = "0";
            node.SelectedImageIndex = node.ImageIndex;
            node.ContextMenuStrip = pMenu;

            GroupTree.Nodes.Add(node);

            string qry = "SELECT * FROM gr_descr ORDER BY SortNum";
            // grList decides the query. A "0" token anywhere in it means all groups. Any other
            // non-empty list limits rows to those idgr values plus every level row (isLevel=1), so
            // the levels above a listed group can still be built. An empty string queries only
            // idgr=-1. Tokens are compared without trimming, so " 0" does not count as "0".
            // Example: "4,9" gives "idgr in (4,9) or isLevel=1".
            if (grList != "")
            {
                bool IsFirst = false;
                string[] words = grList.Split(new char[] { ',' });
                foreach (string word in words)
                {
                    if (word == "0")
                    {
                        IsFirst = true;
                        break;
                    }
                }
                if (!IsFirst)
                    qry = string.Format("Select * from gr_descr where idgr in ({0}) or isLevel=1 ORDER BY SortNum", LoadSelectFidersTree.ToIdList(grList));
            }
            else qry = "SELECT * FROM gr_descr where idgr=-1";
            DataSet ds = new DataSet();
            // On a failed query the method returns with only the root node in the tree and makes
            // no FindNode selection.
            if (!dm.ExecQry(ds, "group", qry)) return;
            loadTreeFromPoint(GroupTree, dm, pMenu, ds, ilTree, node, useFiders);
            // FindNode is matched against Name across all levels. Group nodes are named by idGr
            // and fider nodes by "group-fider", so either form can be found; the first match is
            // selected, scrolled into view and expanded.
            if (FindNode != "")
            {
                TreeNode[] findnodes = GroupTree.Nodes.Find(FindNode, true);
                if (findnodes.Length > 0)
                {
                    GroupTree.SelectedNode = findnodes[0];
                    findnodes[0].EnsureVisible();
                    findnodes[0].Expand();
                }
            }
        }

        #endregion

        #region loadTreeFromPoint для выбора групп

        /// <summary>
        /// Подгрузка дерева групп для выбора групп выбранного уровня в дереве для вывода
        /// </summary>
        private static void loadTreeFromPoint(TreeView GroupTree, DM dm, ContextMenuStrip pMenu, DataSet ds,
            ImageList ilTree, GroupTreeNode parent, bool useFiders)
        {
            // Children are the rows whose parentref equals the parent's idGroup, taken in SortNum
            // order. Only rows with isLevel "1" are recursed into, so a GROUP node holds nothing
            // but its fiders, and rows whose parentref points at a group are never reached.
            int parentId = 0;
            if (parent != null) parentId = parent.idGroup;
            DataRow[] foundRow = ds.Tables["group"].Select("parentref=" + parentId.ToString(), "SortNum");
            if (foundRow.Length > 0)
            {
                for (int i = 0; i < foundRow.Length; i++)
                {
                    GroupTreeNode node = addNode(GroupTree, dm, pMenu, ilTree, foundRow[i], parent, useFiders);
                    if (foundRow[i]["isLevel"].ToString() == "1")
                        loadTreeFromPoint(GroupTree, dm, pMenu, ds, ilTree, node, useFiders);
                }
            }
        }

        private static GroupTreeNode addNode(TreeView GroupTree, DM dm, ContextMenuStrip pMenu, ImageList ilTree,
      DataRow row, GroupTreeNode parent, bool useFiders)
        {
            GroupTreeNode node = new GroupTreeNode();
            // isLevel "1" makes a GROUPLEVEL node and any other value a GROUP node. The Name is
            // idGr, which SetCheckedGroups parses back with int.Parse.
            if (row["isLevel"].ToString() == "1")
            {
                node.NodeType = "GROUPLEVEL";
                node.ImageIndex = ilTree.Images.IndexOfKey("GROUPLEVEL");
            }
            else
            {
                node.NodeType = "GROUP";
                node.ImageIndex = ilTree.Images.IndexOfKey("GROUP");
            }
            node.Text = row["NameGr"].ToString();
            node.Name = row["idGr"].ToString();
            node.SelectedImageIndex = node.ImageIndex;
            node.ContextMenuStrip = pMenu;
            if (parent != null) parent.Nodes.Add(node);
            else GroupTree.Nodes.Add(node);
            // With useFiders each group and level node runs its own fider query, one database
            // round trip per node.
            if (useFiders) addFiders(dm, ilTree, pMenu, node);
            return node;
        }

        private static void addFiders(DM dm, ImageList ilTree, ContextMenuStrip pMenu, GroupTreeNode parent)
        {
            string qry = "SELECT f.idFiders, f.NameFider, g.dr FROM gr_Sostav g, t_Fiders f " +
                "WHERE g.idFiders = f.idFiders and g.idGr={0}";
            DataSet dsf = new DataSet();
            // The group id is passed with the query for its {0} placeholder.
            dm.ExecQry(dsf, "fider", qry, parent.idGroup);
            foreach (DataRow drf in dsf.Tables["fider"].Rows)
            {
                string drStr = "";
                // dr values 1 to 4 map to the suffixes A+, A-, R+ and R-. Any other number leaves
                // the suffix empty and gives "Name ()", and a non-numeric dr makes int.Parse
                // throw.
                switch (int.Parse(drf["dr"].ToString()))
                {
                    case 1: drStr = "A+"; break;
                    case 2: drStr = "A-"; break;
                    case 3: drStr = "R+"; break;
                    case 4: drStr = "R-"; break;
                }

                GroupTreeNode node = new GroupTreeNode();
                node.NodeType = "FIDER";
                node.Text = drf["NameFider"] + " (" + drStr + ")";
                // Fider nodes are named "<group id>-<fider id>"; for example, group 12 and fider
                // 305 give "12-305". The same fider under two groups therefore gets two distinct
                // names. Fider nodes get no context menu.
                node.Name = parent.idGroup.ToString() + '-' + drf["idFiders"];
                node.ImageIndex = ilTree.Images.IndexOfKey("FIDER");
                node.SelectedImageIndex = node.ImageIndex;
                parent.Nodes.Add(node);
            }
        }

        #endregion

        #region SetCheckedGroups

        /// <summary>
        /// ВЫБОР ГРУПП
        /// выбор групп
        /// </summary>
        /// <param name="Groups">массив групп</param>
        public static void SetCheckedGroups(TreeView GroupTree, System.Collections.ArrayList Groups)
        {
            // Only sets Checked to true, and only on GROUP nodes whose Name parses to an id in
            // Groups; a node that is already checked but not listed stays checked. Every other
            // node type is descended into through SetCheckedGroup. Each change raises
            // TreeView.AfterCheck, which reaches StateChecker.ConfTree_AfterCheck as attached in
            // LoadTree.
            foreach (GroupTreeNode node in GroupTree.Nodes)
                if (node.NodeType == "GROUP")
                {
                    // ArrayList.Contains compares the boxed int from int.Parse with Equals, so
                    // Groups must hold ints, not strings.
                    if (Groups.Contains(int.Parse(node.Name))) node.Checked = true;
                }
                else SetCheckedGroup(node, Groups);
        }

        public static void SetCheckedGroups(TreeView GroupTree, string listGrp)
        {
            System.Collections.ArrayList al = new System.Collections.ArrayList();
            // Empty entries, such as those from "3,,5" or a trailing comma, are skipped. Any other
            // non-integer token makes int.Parse throw before anything is checked.
            string[] words = listGrp.Split(new string[] { "," }, StringSplitOptions.None);
            foreach (string word in words)
                if (word != "") al.Add(int.Parse(word));
            SetCheckedGroups(GroupTree, al);
        }

        public static void SetCheckedGroup(GroupTreeNode parent, System.Collections.ArrayList Groups)
        {
            foreach (GroupTreeNode node in parent.Nodes)
                if (node.NodeType == "GROUP")
                {
                    if (Groups.Contains(int.Parse(node.Name))) node.Checked = true;
                }
                else SetCheckedGroup(node, Groups);
        }

        #endregion

        #region GetCheckedMeter

        /// <summary>
        /// ВЫБОР ГРУПП
        /// Получение выбранных групп
        /// </summary>
        /// <returns>возвращает список выбранных групп</returns>
        public static string GetCheckedGroup(TreeView GroupTree)
        {
            // zp holds the separator and turns into "," after the first id, so the result has no
            // leading comma; a level with nothing checked returns an empty step and adds no stray
            // comma. Example: a root level with checked group 3, unchecked group 5 and a sublevel
            // holding checked group 7 gives "3,7".
            string Groups = "";
            string zp = "";
            foreach (GroupTreeNode node in GroupTree.Nodes)
            {
                if (node.NodeType == "GROUP")
                {
                    if (node.Checked)
                    {
                        Groups += zp + node.idGroup.ToString();
                        zp = ",";
                    }
                }
                else
                {
                    string step = CheckedGroups(node); if (step != "")
                    {
                        Groups += zp + step;
                        zp = ",";
                    }
                }
            }
            return Groups;
        }

        /// <summary>
        /// Same walk as GetCheckedGroup, applied to a node's children. FIDER nodes are recursed
        /// into too and, having no children, add nothing.
        /// </summary>
        private static string CheckedGroups(GroupTreeNode Node)
        {
            string Groups = "";
            string zp = "";
            foreach (GroupTreeNode node in Node.Nodes)
            {
                if (node.NodeType == "GROUP")
                {
                    if (node.Checked)
                    {
                        Groups += zp + node.idGroup.ToString();
                        zp = ",";
                    }
                }
                else
                {
                    string step = CheckedGroups(node); if (step != "")
                    {
                        Groups += zp + step;
                        zp = ",";
                    }
                }
            }
            return Groups;
        }

        #endregion

        #region GetSelectedMeters

        /// <summary>
        /// ВЫБОР ГРУПП
        /// Получение всех групп внутри узла
        /// </summary>
        /// <returns>возвращает список групп</returns>
        public static string GetSelectedGroup(GroupTreeNode Node)
        {
            // Collects every GROUP id below Node in tree order, whether checked or not. Node's own
            // id is not included, even when Node is a GROUP.
            string Groups = "";
            string zp = "";
            foreach (GroupTreeNode node in Node.Nodes)
            {
                if (node.NodeType == "GROUP")
                {
                    Groups += zp + node.idGroup.ToString();
                    zp = ",";
                }
                else
                {
                    string step = GetSelectedGroup(node); if (step != "")
                    {
                        Groups += zp + step;
                        zp = ",";
                    }
                }
            }
            return Groups;
        }

        #endregion

        #endregion
    }
}
