/*
 * Builds a TreeView from the v_req_tree view under a fixed server root with IdReal 0, optionally
 * limited by device mode and by a list of device ids. It then removes every non-device branch with
 * no device beneath it. Rows are linked by matching each row's parentref to the parent's IdReal,
 * and DEVICE nodes are leaves. The remaining methods walk the finished tree to read or set the
 * checked devices as comma-separated IdReal lists, or to collect every device id under a node.
 * They cast each node to ReqTreeNode, so they expect a tree built by LoadTree.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace ARM
{
    public static class LoadSelectDeviceTree
    {
        /// <summary>
        /// Applies the mode filter with no restriction on device ids.
        /// </summary>
        public static void LoadTree(TreeView ReqTree, DM dm, ImageList ilTree, string mode)
        {
            LoadTree(ReqTree, dm, ilTree, mode, string.Empty);
        }

        public static void LoadTree(TreeView ReqTree, DM dm, ImageList ilTree, string mode, string devList)
        {
            ReqTree.Nodes.Clear();
            ReqTree.ImageList = ilTree;

            // The root is created here rather than read from the view; its IdReal of 0 makes the
            // rows with parentref 0 its children.
            ReqTreeNode RootNode = new ReqTreeNode();
            RootNode.Text = Properties.CommonResource.cServer;
            RootNode.Name = "0_ROOT";
            RootNode.ImageIndex = GetNumImage("ROOT", 0, ilTree, "");
            RootNode.SelectedImageIndex = RootNode.ImageIndex;
            RootNode.IdReal = 0;
            RootNode.TypeNode = "ROOT";
            ReqTree.Nodes.Add(RootNode);

            string qry = "select * from v_req_tree";

            // Both lists are rebuilt from parsed integers before being joined into the SQL text,
            // so only integer text and commas from them reach the query.
            mode = SafeIdList(mode);
            devList = SafeIdList(devList);
            string t = string.Empty;
            // Mode 0 is always included; for example, mode "2, 3" gives "DeviceMode in (0,2,3)".
            if (mode != "")
                t = "DeviceMode in (0," + mode + ")";
            if (devList != "")
            {
                // The device fragment below starts with a space, which separates it from "and".
                if (t != "") t += "and";
                // Non-device rows always pass so that the groups remain; a device passes only when
                // its idnode is in the list.
                t += " (typedenom <> 'DEVICE' or (typedenom = 'DEVICE' and  idnode in (" + devList + ")))";
            }
            if (t != "") qry += " where " + t;

            System.Data.DataSet ds = new System.Data.DataSet();
            // If the query fails, the tree holds only the root node.
            if (!dm.ExecQry(ds, "v_req_tree", qry)) return;
            // Pruning must come after the full load, because a group is empty only once all of its
            // rows have been added.
            loadTreeFromPoint(ReqTree, ds, RootNode, ilTree);
            DeleteEmptyNodes(ReqTree);
        }

        static string SafeIdList(string list)
        {
            // Items that do not parse as int are dropped; for example, " 4,x, 7" becomes "4,7".
            if (string.IsNullOrEmpty(list)) return list;
            string ret = "";
            string delim = "";
            foreach (string item in list.Split(','))
            {
                int id;
                if (int.TryParse(item.Trim(), out id))
                {
                    ret += delim + id.ToString();
                    delim = ",";
                }
            }
            return ret;
        }

        static void loadTreeFromPoint(TreeView ReqTree, System.Data.DataSet ds, 
            ReqTreeNode parentNode, ImageList ilTree)
        {
            int idParent = 0;
            if (parentNode != null) idParent = parentNode.IdReal;
            System.Data.DataRow[] rows = ds.Tables["v_req_tree"].Select("parentref=" + idParent.ToString(), "SortNum");
            if (rows.Length > 0)
            {
                for (int i = 0; i < rows.Length; i++)
                {
                    ReqTreeNode addedNode = addNode(ReqTree, rows[i], ilTree, parentNode);
                    // Devices are treated as leaves; every other node is searched for rows whose
                    // parentref is its IdReal, sorted by SortNum.
                    if (addedNode.TypeNode != "DEVICE")
                        loadTreeFromPoint(ReqTree, ds, addedNode, ilTree);
                }
            }
        }

        static ReqTreeNode addNode(TreeView ReqTree, System.Data.DataRow row, ImageList ilTree, TreeNode parentNode)
        {
            // The name joins id and type, so id 12 of type DEVICE gives "12DEVICE"; the sibling
            // check in addNode therefore tells apart equal ids of different types.
            string tmpname = row["idNode"].ToString() + row["TypeDenom"].ToString();
            string nodename = row["NodeName"].ToString();
            string typeden = row["TypeDenom"].ToString();
            // int.Parse throws if Status or idNode is not integer text.
            int stat = int.Parse(row["Status"].ToString());
            int idreal = int.Parse(row["idNode"].ToString());
            string typedev = row["TypeDeviceDenom"].ToString();
            ReqTreeNode tn = new ReqTreeNode();
            tn.Name = tmpname;
            tn.Text = nodename;
            tn.IdReal = idreal;
            tn.TypeNode = typeden;
            tn.ImageIndex = GetNumImage(typeden, stat, ilTree, typedev);
            tn.SelectedImageIndex = tn.ImageIndex;
            // A node whose Name already exists among its siblings is not added but is still
            // returned to the caller.
            if (parentNode != null)
            {
                if (parentNode.Nodes.Find(tn.Name, false).Length == 0)
                    parentNode.Nodes.Add(tn);
            }
            else ReqTree.Nodes.Add(tn);
            return tn;
        }

        /// <summary>
        /// Devices look up their device-type key, with "_DIS" appended when status is 2. Other
        /// nodes look up their node type. An unmatched key falls back to "EMPTY", and the result is
        /// -1 if that key is missing too.
        /// </summary>
        static int GetNumImage(string typeNode, int status, ImageList ilTree, string typeDevice)
        {
            int numImage;
            if (typeNode == "DEVICE")
            {
                if (status == 2)
                    numImage = ilTree.Images.IndexOfKey(typeDevice + "_DIS");
                else
                    numImage = ilTree.Images.IndexOfKey(typeDevice);
            }
            else
                numImage = ilTree.Images.IndexOfKey(typeNode);
            if (numImage == -1)
                numImage = ilTree.Images.IndexOfKey("EMPTY");
            return numImage;
        }

        /// <summary>
        /// Applies DeleteEmptyNode to the top-level nodes too. Because the root is not a device, a
        /// tree with no devices left ends up with no nodes at all.
        /// </summary>
        static void DeleteEmptyNodes(TreeView ReqTree)
        {
            for (int i = 0; i < ReqTree.Nodes.Count; i++)
            {
                ReqTreeNode RNode = (ReqTreeNode)ReqTree.Nodes[i];
                DeleteEmptyNode(RNode);
                // Children are pruned first, so a group whose only children were empty groups
                // becomes empty itself and is removed. i-- makes the sibling that moves into slot
                // i the next one tested.
                if ((RNode.Nodes.Count == 0) & (RNode.TypeNode != "DEVICE"))
                {
                    RNode.Remove();
                    i--;
                }
            }
        }

        static void DeleteEmptyNode(ReqTreeNode Node)
        {
            for (int i = 0; i < Node.Nodes.Count; i++)
            {
                ReqTreeNode iNode = (ReqTreeNode)Node.Nodes[i];
                DeleteEmptyNode(iNode);
                // Same rule one level down: after its subtree is pruned, a non-device node with no
                // children is removed.
                if ((iNode.Nodes.Count == 0) & (iNode.TypeNode != "DEVICE"))
                {
                    iNode.Remove();
                    i--;
                }
            }
        }

        /// <summary>
        /// Ids come out in tree order, so checked devices 5 and 8 give "5,8"; when none are checked
        /// the result is an empty string.
        /// </summary>
        public static string GetCheckedDevice(TreeView ReqTree)
        {
            string ret = "";
            string delim = "";
            foreach (ReqTreeNode curNode in ReqTree.Nodes)
            {
                if (curNode.TypeNode == "DEVICE")
                {
                    if (curNode.Checked)
                    {
                        ret += delim + curNode.IdReal.ToString();
                        delim = ",";
                    }
                }
                else
                {
                    // A group's own Checked state is ignored; only the checked devices beneath it
                    // count.
                    string lst = CheckedSignal(curNode);
                    if (lst != "")
                    {
                        ret += delim + lst;
                        delim = ",";
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Recursive form used for groups: it returns the ids of checked devices at any depth below
        /// Node, joined with commas.
        /// </summary>
        private static string CheckedSignal(ReqTreeNode Node)
        {
            string ret = "";
            string delim = "";
            foreach (ReqTreeNode curNode in Node.Nodes)
            {
                if (curNode.TypeNode == "DEVICE")
                {
                    if (curNode.Checked)
                    {
                        ret += delim + curNode.IdReal.ToString();
                        delim = ",";
                    }
                }
                else
                {
                    string lst = CheckedSignal(curNode);
                    if (lst != "")
                    {
                        ret += delim + lst;
                        delim = ",";
                    }
                }
            }
            return ret;
        }

        public static void SetCheckedDevice(TreeView ReqTree, string Device)
        {
            ArrayList Dev = new ArrayList();
            string[] arrDev = Device.Split(new string[] { "," }, StringSplitOptions.None);
            // Empty items are skipped, so "" and "3,,4" are accepted; any other non-numeric item
            // makes int.Parse throw. The boxed ints match IdReal through ArrayList.Contains, which
            // compares with Equals.
            foreach (string Strs in arrDev) if (Strs != "") Dev.Add(int.Parse(Strs));
            SetCheckedDevice(ReqTree, Dev);
        }

        /// <summary>
        /// Listed devices are only checked, never unchecked, so checks already in the tree remain.
        /// </summary>
        public static void SetCheckedDevice(TreeView ReqTree, ArrayList Device)
        {
            foreach (ReqTreeNode RootNodes in ReqTree.Nodes)
            {
                if (RootNodes.TypeNode == "DEVICE")
                {
                    if (Device.Contains(RootNodes.IdReal)) RootNodes.Checked = true;
                }
                else
                    CheckDevice(RootNodes, Device);
            }
        }

        /// <summary>
        /// Descends through non-device nodes and checks each device whose IdReal is in the list.
        /// </summary>
        static void CheckDevice(ReqTreeNode Node, ArrayList Device)
        {
            foreach (ReqTreeNode curNode in Node.Nodes)
            {
                if (curNode.TypeNode == "DEVICE")
                {
                    if (Device.Contains(curNode.IdReal)) curNode.Checked = true;
                }
                else
                {
                    CheckDevice(curNode, Device);
                }
            }
        }

        /// <summary>
        /// Collects every device id under the node, checked or not. A device node returns its own
        /// id, and a group with no devices returns an empty string.
        /// </summary>
        public static string GetDevicelList(ReqTreeNode CurNode)
        {
            if (CurNode == null) return "";
            if (CurNode.TypeNode == "DEVICE") return CurNode.IdReal.ToString();
            else
            {
                string ret = "";
                string delim = "";
                foreach (ReqTreeNode curNode in CurNode.Nodes)
                {
                    if (curNode.TypeNode == "DEVICE")
                    {
                        ret += delim + curNode.IdReal.ToString();
                        delim = ",";
                    }
                    else
                    {
                        string lst = GetDevicelList(curNode);
                        if (lst != "")
                        {
                            ret += delim + lst;
                            delim = ",";
                        }
                    }
                }
                return ret;
            }
        }
    }
}
