/*
 * Builds a WinForms tree from the rows of the v_Crash_tree view and collects crash nodes from it.
 * LoadTree adds a fixed root and runs the query once. loadTreeFromPoint then recursively attaches
 * rows by parentref, creating each node through addNode, which picks its image by type with an
 * "EMPTY" fallback. Every node carries its row id and type string. GetCrashList later reads these
 * to gather the CRASH nodes below or above a selected node, and GetCrashListStr turns that list
 * into comma-separated ids.
 */
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;

namespace ARM
{
    public class CrashTreeNode : TreeNode
    {
        private int idReal;
        private string typeNode;

        public int IdReal { get { return idReal; } set { idReal = value; } }
        public string TypeNode { get { return typeNode; } set { typeNode = value; } }


    }


    public static class LoadCrashTree
    {

        /// <summary>
        /// The root gets IdReal 0, so top-level rows are those with parentref 0; if the query
        /// fails, only the root remains. FindNode is matched against node names at every level, so
        /// it takes the id+type form, e.g. "5CRASH".
        /// </summary>
        public static void LoadTree(TreeView CrashTree, DM dm, ContextMenuStrip pMenu, ImageList ilTree, string FindNode)
        {
            CrashTree.Nodes.Clear();
            CrashTree.ImageList = ilTree;


            CrashTreeNode root = new CrashTreeNode();
            root.Text = Properties.CommonResource.cServer;
            root.Name = "0_ROOT";
            root.ImageIndex = GetNumImage("ROOT", ilTree);
            root.SelectedImageIndex = root.ImageIndex;
            root.ContextMenuStrip = pMenu;
            root.IdReal = 0;
            root.TypeNode = "ROOT";
            CrashTree.Nodes.Add(root);

            string sql = "select * from v_Crash_tree";
            DataSet currentDS = new DataSet();
            if (!dm.ExecQry(currentDS, "v_Crash_tree", sql)) return;

            loadTreeFromPoint(CrashTree, pMenu, currentDS, root, ilTree);

            if (FindNode != "")
            {
                TreeNode[] n = CrashTree.Nodes.Find(FindNode, true);
                if (n.Length > 0)
                {
                    CrashTree.SelectedNode = n[0];
                    n[0].EnsureVisible();
                    CrashTree.SelectedNode.Expand();
                }
            }
        }

        private static void loadTreeFromPoint(TreeView CrashTree, ContextMenuStrip pMenu, DataSet ds, CrashTreeNode parentNode, ImageList ilTree)
        {
            int parentIdReal = 0;
            if (parentNode != null)
                parentIdReal = parentNode.IdReal;

            // CRASH rows are never recursed into, so CRASH nodes stay leaves.
            DataRow[] rows = ds.Tables["v_Crash_tree"].Select("parentref=" + parentIdReal);

            if (rows.Length > 0)
            {
                for (int i = 0; i < rows.Length; i++)
                {
                    CrashTreeNode node = addNode(CrashTree, pMenu, rows[i], ilTree, parentNode);

                    if (node.TypeNode != "CRASH")
                        loadTreeFromPoint(CrashTree, pMenu, ds, node, ilTree);
                }
            }
        }

        private static CrashTreeNode addNode(TreeView CrashTree, ContextMenuStrip pMenu, DataRow row, ImageList ilTree, TreeNode parentNode)
        {
            // Name joins id and type, e.g. idNode 5 with TypeDenom "GROUP" gives "5GROUP", so rows
            // of different types that share an id stay distinct.
            string idName = row["idNode"].ToString() + row["TypeDenom"]?.ToString();
            string nodeName = row["NodeName"].ToString();
            string nodeType = row["TypeDenom"].ToString();
            int idReal = int.Parse(row["idNode"].ToString());


            CrashTreeNode node = new CrashTreeNode();
            node.Name = idName;
            node.Text = nodeName;
            node.IdReal = idReal;
            node.TypeNode = nodeType;
            node.ImageIndex = GetNumImage(nodeType, ilTree);
            node.SelectedImageIndex = node.ImageIndex;
            node.ContextMenuStrip = pMenu;


            if (parentNode != null)
            {
                // A row whose Name already exists among the parent's direct children is not
                // attached, though the node is still returned.
                if (parentNode.Nodes.Find(node.Name, false).Length == 0)
                    (parentNode as TreeNode).Nodes.Add(node);
            }
            else
                CrashTree.Nodes.Add(node);

            return node;
        }

        private static int GetNumImage(string typeNode, ImageList ilTree)
        {

            int img = ilTree.Images.IndexOfKey(typeNode);
            // If "EMPTY" is missing too, -1 is returned.
            if (img == -1) img = ilTree.Images.IndexOfKey("EMPTY");

            return img;
        }

        public static List<CrashTreeNode> GetCrashList(CrashTreeNode selectedNode)
        {
            List<CrashTreeNode> lst = new List<CrashTreeNode>();
            if (selectedNode != null)
                GetCrashList(selectedNode, lst);

            return lst;
        }

        /// <summary>
        /// E.g. CRASH nodes with IdReal 3, 7 and 12 give "3,7,12"; a null node or no matches give
        /// an empty string.
        /// </summary>
        public static string GetCrashListStr(CrashTreeNode selectedNode)
        {
            if (selectedNode == null) return "";
            List<CrashTreeNode> lst = GetCrashList(selectedNode);
            string res = "";
            string pref = "";
            foreach (CrashTreeNode item in lst)
            {
                res += pref + item.IdReal.ToString();
                pref = ",";
            }

            return res;
        }

        private static void GetCrashList(CrashTreeNode Node, List<CrashTreeNode> list)
        {
            // Any node other than ROOT or GROUP resolves to its nearest CRASH ancestor, itself
            // included. If no such ancestor exists, nothing is added.
            if (Node.TypeNode != "ROOT" && Node.TypeNode != "GROUP")
            {
                CrashTreeNode tn = Node;
                while (tn != null && tn.TypeNode != "CRASH")
                    tn = (CrashTreeNode)tn.Parent;

                if (tn != null)
                    list.Add(tn);
            }
            else
            {
                // ROOT and GROUP nodes take their CRASH children directly and recurse into the
                // rest. In a tree built by LoadTree, a child of any other type has no CRASH
                // ancestor, so it adds nothing.
                foreach (CrashTreeNode node in Node.Nodes)
                {
                    if (node.TypeNode == "CRASH")
                    {
                        list.Add(node);
                    }
                    else
                    {
                        GetCrashList(node, list);
                    }
                }

            }

        }


    }
}
