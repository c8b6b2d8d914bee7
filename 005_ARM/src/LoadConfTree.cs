/*
 * Builds the configurator TreeView from v_conf_tree rows, either all at once or by re-reading one
 * branch. LoadTree decides whether to clear the tree and builds the SQL from the user's access
 * lists and the UseReadonly and useLink switches. It passes the DataSet to loadTreeFromPoint,
 * which sorts each parent's rows and recurses. addNode turns every row into a ConfTreeNode with an
 * icon chosen by GetNumImage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;

namespace ARM
{
    /// <summary>
    /// Загрузка узлов дерева для окна КОНФИГУРАТОРА
    /// </summary>
    public static class LoadConfTree
    {
        /// <summary>
        /// When true, queries also return the READONLY node parameter as rdonly, which addNode
        /// combines with the ReadOnly state of the node's ancestors.
        /// </summary>
        public static bool UseReadonly = false;

        public static void LoadTree(TreeView ConfTree, DM dm, ContextMenuStrip pMenu, ImageList ilTree, string FindNode, bool useLink)
        {
            LoadTree(ConfTree, dm, pMenu, ilTree, FindNode, TreeSortOrder.Number, useLink);
        }

        /// <summary>
        /// On PG with a loaded tree, a FindNode other than "", "0" or "1" reloads only that node's
        /// branch. Every other case rebuilds the whole tree, and FindNode is then only selected.
        /// </summary>
        public static void LoadTree(TreeView ConfTree, DM dm, ContextMenuStrip pMenu, ImageList ilTree, string FindNode, TreeSortOrder sort, bool useLink)
        {
            // On any DB_TYPE other than PG the tree is always cleared.
            if (!(Config.Instance.DB_TYPE == "PG" && FindNode != "" && FindNode != "0") || (FindNode == "1"))
            {
                ConfTree.Nodes.Clear();
                ConfTree.ImageList = ilTree;
            }

            // A full PG load skips this and keeps the access lists already held by
            // MainVar.UserInfo.
            if ((ConfTree.Nodes.Count != 0) || (Config.Instance.DB_TYPE != "PG"))
                MainVar.UserInfo.LoadUserAccessFull();

            // UzelFullListStr "0" means no restriction; InClause2 carries the alias t used by the
            // join query.
            string InClause = MainVar.UserInfo.UzelFullListStr == "0" ? "" : $" and idNode in ({ MainVar.UserInfo.UzelFullListStr }) ";
            string InClause2 = MainVar.UserInfo.UzelFullListStr == "0" ? "" : $" and t.idNode in ({ MainVar.UserInfo.UzelFullListStr }) ";
            
            string qSelect;

            if (ConfTree.Nodes.Count == 0)
            {
                if (!UseReadonly) 
                     qSelect = $"SELECT * FROM v_conf_tree WHERE typedenom != 'CDDIR' AND typedenom != 'CALCDATA' AND typedenom != 'CDDIRGROUP' {InClause}";
                else
                     qSelect = $"SELECT t.*, p.paramval as rdonly FROM v_conf_tree t left join t_nodeparam p on t.idnode=p.idnode and p.paramdenom='READONLY' WHERE typedenom != 'CDDIR' AND typedenom != 'CALCDATA' AND typedenom != 'CDDIRGROUP' {InClause2}";
            }
            else
            {
                long findId;
                // A non-numeric FindNode ends the call before any query runs.
                if (!long.TryParse(FindNode, out findId))
                    return;
                // The recursive CTE starts at findId and follows parentref downwards, returning
                // that node and all its descendants.
                if (!UseReadonly)
                    qSelect = $"WITH RECURSIVE tree as (SELECT * FROM v_conf_tree WHERE idnode={findId} UNION ALL SELECT v_conf_tree.* FROM v_conf_tree INNER JOIN tree ON tree.idnode = v_conf_tree.parentref) SELECT * FROM tree WHERE typedenom != 'CDDIR' AND typedenom != 'CALCDATA' AND typedenom != 'CDDIRGROUP' {InClause}";
                else
                    qSelect = $"WITH RECURSIVE tree as (SELECT * FROM v_conf_tree WHERE idnode={findId} UNION ALL SELECT v_conf_tree.* FROM v_conf_tree INNER JOIN tree ON tree.idnode = v_conf_tree.parentref) SELECT t.*,p.paramval as rdonly FROM tree t left join t_nodeparam p on t.idnode=p.idnode and p.paramdenom='READONLY' WHERE typedenom != 'CDDIR' AND typedenom != 'CALCDATA' AND typedenom != 'CDDIRGROUP' {InClause2}";
            }

            if (!useLink)
                qSelect += !UseReadonly ? " AND typedenom != 'LINK'" : " AND typedenom != 'LINK'";

            System.Data.DataSet dsTree = new DataSet();
            if (!dm.ExecQry(dsTree, "v_Conf_Tree", qSelect))
                return;

            try
            {
                TreeNode SavedParentNode = null;
                int SavedParentIndex = -1;

                // The old branch is removed first, keeping its parent and index so the reloaded
                // node returns to the same place.
                if (FindNode != "" && ConfTree.Nodes.Count > 0)
                {
                    TreeNode[] FoundNodes = ConfTree.Nodes.Find(FindNode, true);
                    if (FoundNodes.Length > 0)
                    {
                        ConfTree.SelectedNode = FoundNodes[0];
                        SavedParentNode = ConfTree.SelectedNode.Parent;
                        SavedParentIndex = ConfTree.SelectedNode.Index;
                        ConfTree.SelectedNode.Remove();
                    }
                }

                // With no saved parent, loading starts at parentref 0. Exceptions while building,
                // such as a failed int.Parse in addNode, are caught below, and the nodes added so
                // far are kept.
                loadTreeFromPoint(ConfTree, pMenu, dsTree, ilTree, SavedParentNode, SavedParentIndex, sort);
            }
            catch
            { }

            if (FindNode != "")
            {
                TreeNode[] FoundNodes = ConfTree.Nodes.Find(FindNode, true);
                if (FoundNodes.Length > 0)
                {
                    ConfTree.SelectedNode = FoundNodes[0];
                    FoundNodes[0].EnsureVisible();
                    ConfTree.SelectedNode.Expand();
                }
            }
        }

        private static void loadTreeFromPoint(TreeView confTree, ContextMenuStrip pMenu, System.Data.DataSet ds,
            ImageList ilConfTree, TreeNode parentNode, int parentIndex, TreeSortOrder sort)
        {
            // Name holds the idnode, so a parent's children are the rows whose parentref equals
            // it; a null parent means parentref 0.
            int parentRef = parentNode == null ? 0 : int.Parse(parentNode.Name);

            string order = string.Empty;

            switch (sort)
            {
                case TreeSortOrder.Alphabet:
                    order = "nodename, objref";
                    break;
                case TreeSortOrder.Number:
                    order = "sortnum, objref, nodename";
                    break;
            }

            DataRow[] drArr = ds.Tables["v_Conf_Tree"].Select("parentref=" + parentRef.ToString(), order);

            // Depth-first: only the first level uses parentIndex, while deeper levels pass -1 and
            // are appended. Rows not reachable from the starting parent are never added.
            for (int i = 0; i < drArr.Length; i++)
            {
                TreeNode tn = addNode(confTree, pMenu, ilConfTree, drArr[i], parentNode, parentIndex);
                loadTreeFromPoint(confTree, pMenu, ds, ilConfTree, tn, -1, sort);
            }
        }

        private static TreeNode addNode(TreeView ConfTree, ContextMenuStrip pMenu, ImageList ilConfTree,
            DataRow row, TreeNode parentNode, int parentIndex)
        {
            string idnode = row["idNode"].ToString();
            string TypeDenom = row["TypeDenom"].ToString();
            string TypeName = row["TypeName"].ToString();
            string NodeName = row["NodeName"].ToString();
            bool isDel = row["Del"].ToString() == "1";
            int realId = 0;
            // An empty objRef leaves IdReal at 0, but eType and idType use int.Parse and throw on
            // empty values.
            int.TryParse(row["objRef"].ToString(), out realId);
            int eType = int.Parse(row["eType"].ToString());

            int idType = int.Parse(row["idType"].ToString());

            bool rdOnly = false;
            // A node is read-only when its own parameter is "1" or when its parent or any ancestor
            // is read-only; parents are cast to ConfTreeNode.
            if (UseReadonly)
                rdOnly = row["rdonly"].ToString() == "1" || (parentNode != null && ((parentNode as ConfTreeNode).ReadOnly || (parentNode as ConfTreeNode).GetParentsRdOnly(parentNode)));
            
            // UzelDownListStr "0" means no restriction; otherwise a node absent from
            // UzelDownListArr gets ReadOnlyForUser.
            bool onlyAlowed = MainVar.UserInfo.UzelDownListStr != "0" && !MainVar.UserInfo.UzelDownListArr.Contains(idnode);


            ConfTreeNode tn = new ConfTreeNode();
            tn.Name = idnode;
            tn.Text = NodeName;
            tn.IdReal = realId;
            tn.TypeDenom = TypeDenom;
            tn.TypeName = TypeName;
            tn.IDType = idType;
            tn.IsDel = isDel;
            tn.EType = eType;
            tn.ReadOnly = rdOnly;
            tn.ReadOnlyForUser = onlyAlowed;


            string NameTypeSchet = row["NameTypeSchet"].ToString();
            tn.ImageIndex = GetNumImage(TypeDenom, NameTypeSchet, isDel, ilConfTree);
            tn.SelectedImageIndex = tn.ImageIndex;

            tn.ContextMenuStrip = pMenu;

            if (parentNode != null)
            {
                // A parent that already has a child with this Name gets no second one, though the
                // new node is still returned. parentIndex ≥ 0 restores the position of a branch
                // removed by LoadTree.
                if (parentNode.Nodes.Find(tn.Name, false).Length == 0)
                    if (parentIndex >= 0)
                        parentNode.Nodes.Insert(parentIndex, tn);
                    else
                        parentNode.Nodes.Add(tn);
            }
            else
                ConfTree.Nodes.Add(tn);

            return tn;
        }

        /// <summary>
        /// For METER the key is the meter type name, falling back to "METER", and a deleted meter
        /// takes the next index, so each meter image needs its deleted variant right after it.
        /// Other types use TypeDenom or "EMPTY" and ignore isDel.
        /// </summary>
        private static Int32 GetNumImage(string TypeDenom, string NameTypeSchet, bool isDel, ImageList ilConfTree)
        {
            Int32 numImage;

            if (TypeDenom == "METER")
            {
                numImage = ilConfTree.Images.IndexOfKey(NameTypeSchet);
                if (numImage == -1)
                    numImage = ilConfTree.Images.IndexOfKey("METER");
                if (isDel)
                    numImage++;
                return numImage;
            }
            else
            {
                numImage = ilConfTree.Images.IndexOfKey(TypeDenom);
                if (numImage == -1)
                    numImage = ilConfTree.Images.IndexOfKey("EMPTY");
                return numImage;
            }
        }
    }
}
