/*
 * Fills a TreeView with the t_fiders rows where etype is 10, placed under a fixed "Signals" root
 * with IdReal 0. Rows are linked by parentref, and SIGNAL nodes are leaves. When useSignals is
 * true, groups with no signals are pruned afterwards. The shorter LoadTree overloads only supply
 * defaults for the longest one. The other public methods read and set checks as comma-separated
 * IdReal lists, check every signal, or collect every signal id under a node. DoNew, DoEdit and
 * DoDel act on the selected node through the addNode dialog or confirmation boxes, and their bool
 * result tells the caller whether the user went ahead.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace ARM
{
    public static class LoadSelectSignalTree
    {
        /// <summary>
        /// Passes true for all three include flags.
        /// </summary>
        public static void LoadTree(TreeView ConfTree, DM dm,
            ImageList ilTree, bool useCheckboxes, string signals)
        {
            LoadTree(ConfTree, dm, ilTree, true, true, true, useCheckboxes, signals);
        }

        public static void LoadTree(TreeView ConfTree, DM dm, ImageList ilTree)
        {
            LoadTree(ConfTree, dm, ilTree, true, true, true, true, string.Empty);
        }

        public static void LoadTree(TreeView ConfTree, DM dm, System.Windows.Forms.ImageList ilTree,
            bool incTI, bool incTS, bool incTU)
        {
            LoadTree(ConfTree, dm, ilTree, incTI, incTS, incTU, true, string.Empty);
        }

        public static void LoadTree(TreeView ConfTree, DM dm,
            ImageList ilTree, bool incTI, bool incTS, bool incTU, bool useCheckboxes, string signals)
        {
            LoadTree(ConfTree, dm, ilTree, incTI, incTS, incTU, useCheckboxes, signals, 0);
        }

        public static void LoadTree(TreeView ConfTree, DM dm,
            ImageList ilTree, bool incTI, bool incTS, bool incTU, bool useCheckboxes, string signals, int IntegrType)
        {
            LoadTree(ConfTree, dm, ilTree, incTI, incTS, incTU, useCheckboxes, signals, IntegrType, true);
        }

        public static void LoadTree(TreeView ConfTree, DM dm,
            ImageList ilTree, bool incTI, bool incTS, bool incTU, bool useCheckboxes, string signals, int IntegrType,
            bool useSignals, string findNode = null)
        {
            // Checkboxes are optional, but the AfterCheck handler below is attached either way.
            ConfTree.CheckBoxes = useCheckboxes;
            ConfTree.Nodes.Clear();
            ConfTree.ImageList = ilTree;

            // The handler is removed before it is added, so reloading the same TreeView keeps a
            // single subscription.
            ConfTree.AfterCheck -= StateChecker.ConfTree_AfterCheck;
            ConfTree.AfterCheck += StateChecker.ConfTree_AfterCheck;

            string t = "";

            // t stays empty, so the query always reads every etype 10 row.
            string qry = "select * from t_fiders where etype=10" + t;
            System.Data.DataSet ds = new System.Data.DataSet();
            // The root is added only after the query succeeds, so a failed query leaves the tree
            // with no nodes at all.
            if (!dm.ExecQry(ds, "t_SignalTree", qry)) return;
            ConfTreeNode RootNode = new ConfTreeNode();
            RootNode.Name = "0_ROOT";
            RootNode.Text = "Signals";
            RootNode.IdReal = 0;
            RootNode.TypeDenom = "ROOT";
            RootNode.TypeName = "Root";
            RootNode.IDType = 0;
            RootNode.ImageIndex = GetNumImage("ROOT", "0", ilTree);
            RootNode.SelectedImageIndex = RootNode.ImageIndex;
            ConfTree.Nodes.Add(RootNode);
            // The whole hierarchy below the root is added, because loadTreeFromPoint recurses into
            // group nodes.
            loadTreeFromPoint(ConfTree, ds, ilTree, RootNode, useSignals);
            // Without useSignals, groups that have no signals under them are kept.
            if (useSignals) DeleteEmptyNodes(ConfTree);
        }

        static void loadTreeFromPoint(TreeView ConfTree,
            System.Data.DataSet ds, ImageList ilConfTree, ConfTreeNode parentNode, bool useSignals)
        {
            // Rows with parentref 0 become children of the root; for every parent the rows are
            // sorted by SortNum.
            int idParent = 0;
            if (parentNode != null) idParent = parentNode.IdReal;
            System.Data.DataRow[] rows = ds.Tables["t_SignalTree"].Select(
                "parentref=" + idParent.ToString(), "SortNum");
            if (rows.Length > 0)
            {
                for (int i = 0; i < rows.Length; i++)
                {
                    // Group nodes are loaded further down; signals are leaves.
                    ConfTreeNode addedNode = addTreeNode(ConfTree, ilConfTree, rows[i], parentNode);
                    if (addedNode.TypeDenom != "SIGNAL")
                        loadTreeFromPoint(ConfTree, ds, ilConfTree, addedNode, useSignals);
                }
            }
        }

        static ConfTreeNode addTreeNode(
            TreeView ConfTree, ImageList ilConfTree, System.Data.DataRow row, TreeNode parentNode)
        {
            // The name joins id and type, for example "12SIGNAL", which the sibling check below
            // uses to skip repeated rows.
            string tmpname = row["idNode"].ToString() + row["TypeDenom"].ToString();
            string typeden = row["TypeDenom"].ToString();
            string typename = row["TypeName"].ToString();
            string nodename = row["NodeName"].ToString();
            // int.Parse throws if idType, idNode or Status is not integer text.
            int sidtype = int.Parse(row["idType"].ToString());
            int idreal = int.Parse(row["idNode"].ToString());
            int stat = int.Parse(row["Status"].ToString());
            ConfTreeNode tn = new ConfTreeNode();
            tn.Name = tmpname;
            tn.Text = nodename;
            tn.IdReal = idreal;
            tn.TypeDenom = typeden;
            tn.TypeName = typename;
            tn.IDType = sidtype;
            string typesignal = row["typeSignal"].ToString();
            // Rows whose useformula is not "0" get the type text "100" instead, so GetNumImage
            // looks up the key "SIGNAL100" for them.
            if (row["useformula"].ToString() != "0") typesignal = "100";
            tn.ImageIndex = GetNumImage(typeden, typesignal, ilConfTree);
            tn.SelectedImageIndex = tn.ImageIndex;
            if (parentNode != null)
            {
                // A node whose name already exists among its siblings is not added, but it is
                // still returned, and loadTreeFromPoint still loads children into it.
                if (parentNode.Nodes.Find(tn.Name, false).Length == 0)
                    parentNode.Nodes.Add(tn);
            }
            else ConfTree.Nodes.Add(tn);
            return tn;
        }

        /// <summary>
        /// A SIGNAL node looks up "SIGNAL" plus its type, for example "SIGNAL2", and falls back to
        /// "SIGNAL". Other nodes look up their TypeDenom and fall back to "EMPTY". With no image
        /// list the result is -1.
        /// </summary>
        static int GetNumImage(string TypeDenom, string TypeSignal, ImageList ilConfTree)
        {
            int RezTypeImage;
            if ((TypeDenom == "SIGNAL") & (ilConfTree != null))
            {
                RezTypeImage = ilConfTree.Images.IndexOfKey("SIGNAL" + TypeSignal);
                if (RezTypeImage == -1) RezTypeImage = ilConfTree.Images.IndexOfKey("SIGNAL");
                return RezTypeImage;
            }
            else
            {
                if (ilConfTree != null)
                {
                    RezTypeImage = ilConfTree.Images.IndexOfKey(TypeDenom);
                    if (RezTypeImage == -1) RezTypeImage = ilConfTree.Images.IndexOfKey("EMPTY");
                    return RezTypeImage;
                }
                else
                    return -1;
            }
        }

        /// <summary>
        /// Applies DeleteEmptyNode to the top level as well, so the root is also removed when no
        /// signal remains anywhere beneath it.
        /// </summary>
        static void DeleteEmptyNodes(TreeView ConfTree)
        {
            for (int i = 0; i < ConfTree.Nodes.Count; i++)
            {
                ConfTreeNode RNode = (ConfTreeNode)ConfTree.Nodes[i];
                DeleteEmptyNode(RNode);
                // Children are pruned before this test, so a chain of empty groups is removed from
                // the bottom up. i-- keeps the sibling that moves into slot i from being skipped.
                if ((RNode.Nodes.Count == 0) & (RNode.TypeDenom != "SIGNAL"))
                {
                    RNode.Remove();
                    i--;
                }
            }
        }

        static void DeleteEmptyNode(ConfTreeNode Node)
        {
            for (int i = 0; i < Node.Nodes.Count; i++)
            {
                ConfTreeNode iNode = (ConfTreeNode)Node.Nodes[i];
                DeleteEmptyNode(iNode);
                // Same pruning rule one level down.
                if ((iNode.Nodes.Count == 0) & (iNode.TypeDenom != "SIGNAL"))
                {
                    iNode.Remove();
                    i--;
                }
            }
        }

        /// <summary>
        /// Result follows tree order, for example "3,10"; the checked state of groups is ignored,
        /// and no checked signals gives an empty string.
        /// </summary>
        public static string GetCheckedSignal(TreeView ConfTree)
        {
            string ret = "";
            string delim = "";
            foreach (ConfTreeNode curNode in ConfTree.Nodes)
            {
                if (curNode.TypeDenom == "SIGNAL")
                {
                    if (curNode.Checked)
                    {
                        ret += delim + curNode.IdReal.ToString();
                        delim = ",";
                    }
                }
                else
                {
                    // Group nodes are searched recursively; they add only the checked signals
                    // found below them.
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
        /// Returns every signal id below Node, whether checked or not, joined with commas.
        /// </summary>
        static string SelectedSignal(ConfTreeNode Node)
        {
            string ret = "";
            string delim = "";
            foreach (ConfTreeNode curNode in Node.Nodes)
            {
                if (curNode.TypeDenom == "SIGNAL")
                {
                    ret += delim + curNode.IdReal.ToString();
                    delim = ",";
                }
                else
                {
                    string lst = SelectedSignal(curNode);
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
        /// Like SelectedSignal, but only checked signals are added.
        /// </summary>
        private static string CheckedSignal(ConfTreeNode Node)
        {
            string ret = "";
            string delim = "";
            foreach (ConfTreeNode curNode in Node.Nodes)
            {
                if (curNode.TypeDenom == "SIGNAL")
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

        public static void SetCheckedSignal(TreeView ConfTree, string Signal)
        {
            ArrayList Sig = new ArrayList();
            string[] arrSign = Signal.Split(new string[] { "," }, StringSplitOptions.None);
            // Empty items are skipped, so "" and "5,,6" are accepted; any other non-numeric item
            // makes int.Parse throw.
            foreach (string Strs in arrSign) if (Strs != "") Sig.Add(int.Parse(Strs));
            SetCheckedSignal(ConfTree, Sig);
        }

        /// <summary>
        /// Listed signals are checked and existing checks are never cleared. Each AfterCheck event
        /// reaches StateChecker.ConfTree_AfterCheck, which LoadTree attaches.
        /// </summary>
        public static void SetCheckedSignal(TreeView ConfTree, ArrayList Signal)
        {
            foreach (ConfTreeNode RootNodes in ConfTree.Nodes)
            {
                if (RootNodes.TypeDenom == "SIGNAL")
                {
                    if (Signal.Contains(RootNodes.IdReal))
                    {
                        RootNodes.Checked = true;
                        // Walks up from the checked node and expands each ancestor so the signal
                        // becomes visible. The walk stops at the top level or at a parent that is
                        // not a ConfTreeNode.
                        for (ConfTreeNode tnParent = RootNodes; tnParent != null &&
                            tnParent.Parent != null; tnParent = tnParent.Parent as ConfTreeNode)
                        {
                            tnParent.Parent.Expand();
                        }
                    }
                }
                else
                    CheckSignal(RootNodes, Signal);
            }
        }

        /// <summary>
        /// The Device list holds signal ids; matching uses ArrayList.Contains on boxed ints
        /// compared with IdReal.
        /// </summary>
        static void CheckSignal(ConfTreeNode Node, ArrayList Device)
        {
            foreach (ConfTreeNode curNode in Node.Nodes)
            {
                if (curNode.TypeDenom == "SIGNAL")
                {
                    if (Device.Contains(curNode.IdReal))
                    {
                        curNode.Checked = true;
                        // Expands every ancestor of the newly checked signal, as in
                        // SetCheckedSignal.
                        for (ConfTreeNode tnParent = curNode; tnParent != null &&
                            tnParent.Parent != null; tnParent = tnParent.Parent as ConfTreeNode)
                        {
                            tnParent.Parent.Expand();
                        }
                    }
                }
                else
                {
                    CheckSignal(curNode, Device);
                }
            }
        }

        /// <summary>
        /// Only SIGNAL nodes are checked directly; groups are searched at every depth but are not
        /// checked here.
        /// </summary>
        public static void CheckAllSignal(TreeView ConfTree)
        {
            foreach (ConfTreeNode RootNodes in ConfTree.Nodes)
            {
                if (RootNodes.TypeDenom == "SIGNAL") { RootNodes.Checked = true; }
                else CheckAll(RootNodes);
            }
        }

        static void CheckAll(ConfTreeNode Node)
        {
            foreach (ConfTreeNode curNode in Node.Nodes)
            {
                if (curNode.TypeDenom == "SIGNAL") { curNode.Checked = true; }
                else
                {
                    CheckAll(curNode);
                }
            }
        }

        /// <summary>
        /// A SIGNAL node returns its own id; any other node returns all signal ids beneath it in
        /// tree order, or an empty string when it has none.
        /// </summary>
        public static string GetSignalList(ConfTreeNode CurNode)
        {
            if (CurNode == null) return "";
            if (CurNode.TypeDenom == "SIGNAL") return CurNode.IdReal.ToString();
            else
            {
                string ret = "";
                string delim = "";
                foreach (ConfTreeNode curNode in CurNode.Nodes)
                {
                    if (curNode.TypeDenom == "SIGNAL")
                    {
                        ret += delim + curNode.IdReal.ToString();
                        delim = ",";
                    }
                    else
                    {
                        string lst = GetSignalList(curNode);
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

        /// <summary>
        /// The new element's parent is the selected node's IdReal, or 0 when nothing is selected.
        /// The tree itself is not changed here.
        /// </summary>
        public static bool DoNew(TreeView SchemeTree, DM TreeDM,
            string nodeDenom, string nodeName, Form owner)
        {
            ConfTreeNode SelectedNode = (ConfTreeNode)SchemeTree.SelectedNode;
            int parentId = 0;
            if (SelectedNode != null) parentId = SelectedNode.IdReal;
            switch (nodeDenom)
            {
                // For SIGNAL no dialog is shown and true is returned at once.
                case "SIGNAL":
                    return true;
                default:
                    addNode newElem = new addNode(TreeDM, parentId, nodeDenom, nodeName);
                    newElem.Icon = owner.Icon;
                    // Only Cancel returns false; any other dialog result counts as going ahead.
                    if (newElem.ShowDialog(owner) == DialogResult.Cancel) return false;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Returns false when nothing is selected or the dialog is cancelled. A SIGNAL node returns
        /// true without opening a dialog.
        /// </summary>
        public static bool DoEdit(TreeView SchemeTree, DM TreeDM, Form owner)
        {
            var curNode = (ConfTreeNode)SchemeTree.SelectedNode;
            if (curNode == null) return false;
            switch (curNode.TypeDenom)
            {
                case "SIGNAL":
                    return true;
                default:
                    addNode newElem = new addNode(curNode.IdReal, TreeDM, curNode.TypeDenom, curNode.TypeName);
                    newElem.Icon = owner.Icon;
                    if (newElem.ShowDialog(owner) == DialogResult.Cancel) return false;
                    break;
            }
            return true;
        }

        public static bool DoDel(TreeView SchemeTree, DM TreeDM, Form owner)
        {
            var curNode = (ConfTreeNode)SchemeTree.SelectedNode;
            if (curNode == null) return false;
            switch (curNode.TypeDenom)
            {
                // For a SIGNAL node nothing is deleted: after a Yes answer a warning box is shown
                // and true is returned.
                case "SIGNAL":
                    if (MessageBox.Show(owner, Properties.CommonResource.mnDeleteElem, Properties.CommonResource.cDelAccept,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                        return false;
                    MessageBox.Show(owner, Properties.CommonResource.mnElemDelErr, Properties.CommonResource.cWarning,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                default:
                    if (MessageBox.Show(owner, Properties.CommonResource.mnDeleteElem, Properties.CommonResource.cDelAccept,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No) return false;
                    // A node with children needs a second Yes before deletion.
                    if (curNode.Nodes.Count > 0)
                    {
                        if (MessageBox.Show(owner, Properties.Resources.msgDeleteSosElWarning, Properties.CommonResource.cDelAccept,
                             MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No) return false;
                    }
                    int tmpId = curNode.IdReal;
                    // The node leaves the tree only when addNode.DeleteNode reports success; true
                    // is returned after the confirmations whether or not it did.
                    if (addNode.DeleteNode(TreeDM, tmpId, owner)) SchemeTree.Nodes.Remove(curNode);
                    break;
            }
            return true;
        }
    }
}
