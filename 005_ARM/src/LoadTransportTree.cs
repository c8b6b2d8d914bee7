/*
 * Builds a two-level transport tree under one root. The root holds up to three folders: reception
 * ('I'), dispatch ('O') and undocumented (any other direction), each holding the transports with
 * that direction. For each folder, GetTransportsBy queries ms_transport with the user's transport
 * restriction plus a direction clause, and SortBy reorders the result in memory. A folder is added
 * only when it has at least one transport.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ARM.Properties;

namespace ARM
{
    /// <summary>
    /// Класс для загрузки дерева транспёртов
    /// </summary>
    public static class LoadTransportTree
    {
        /// <summary>
        /// Загружает дерево транспертов в заданный TreeView
        /// </summary>
        /// <param name="treeView">Ссылка на объект TreeView</param>
        /// <param name="imageList">Ссылка на объект ImageList</param>
        public static void LoadTree(TreeView treeView, DM dm, ImageList imageList, TreeSortOrder sort)
        {
            DataSet ds = new DataSet();
            TreeNode n;

            int idxMSPACKAGE = imageList.Images.IndexOfKey("MSPACKAGE");
            int idxMSTASKIN  = imageList.Images.IndexOfKey("MSTASKIN");
            int idxMSTASKOUT = imageList.Images.IndexOfKey("MSTASKOUT");
            int idxMSTASK    = imageList.Images.IndexOfKey("MSTASK"   );

            treeView.Nodes.Clear();
            treeView.ImageList = imageList;

            // The root is added with an empty key, and its Name is then set to its caption. Folder
            // Names are set to their captions in the same way.
            TreeNode mainNode = treeView.Nodes.Add(string.Empty, CommonResource.mAllTransports, idxMSPACKAGE, idxMSPACKAGE);
            mainNode.Name = CommonResource.mAllTransports;

            List<TransportTreeNode> res = SortBy(GetTransportsBy(dm, ds, "direction = 'I'"), sort);

            if (res.Count > 0)
            {
                n = mainNode.Nodes.Add(string.Empty, CommonResource.cReception, idxMSPACKAGE, idxMSPACKAGE);
                // Reception and dispatch folders carry their direction letter in Tag, and the
                // undocumented folder gets no Tag.
                n.Tag = "I";
                n.Name = CommonResource.cReception;
                foreach (TransportTreeNode r in res)
                {
                    r.SelectedImageIndex = r.ImageIndex = idxMSTASKIN;
                    n.Nodes.Add(r);
                }
            }

            res = SortBy(GetTransportsBy(dm, ds, "direction = 'O'"), sort);
            if (res.Count > 0)
            {
                n = mainNode.Nodes.Add(string.Empty, CommonResource.cDispatch, idxMSPACKAGE, idxMSPACKAGE);
                n.Tag = "O";
                n.Name = CommonResource.cDispatch;
                foreach (TransportTreeNode r in res)
                {
                    r.SelectedImageIndex = r.ImageIndex = idxMSTASKOUT;
                    n.Nodes.Add(r);
                }
            }

            res = SortBy(GetTransportsBy(dm, ds, "direction <> 'O' AND direction <> 'I'"), sort);
            if (res.Count > 0)
            {
                n = mainNode.Nodes.Add(string.Empty, CommonResource.cUndocumented, idxMSPACKAGE, idxMSPACKAGE);
                n.Name = CommonResource.cUndocumented;
                foreach (TransportTreeNode r in res)
                {
                    r.SelectedImageIndex = r.ImageIndex = idxMSTASK;
                    n.Nodes.Add(r);
                }
            }
            mainNode.Expand();
        }

        /// <summary>
        /// Возвращает список полей транспорта на основании критерия
        /// </summary>
        /// <param name="dm">Менеджер данныых</param>
        /// <param name="ds">Объект DataSet</param>
        /// <param name="inCriterion">Критерий отбора</param>
        /// <returns>список полей транспорта</returns>
        private static List<TransportTreeNode> GetTransportsBy(DM dm, DataSet ds, String inCriterion)
        {
            List<TransportTreeNode> result = new List<TransportTreeNode>();
            string transportCriterion = string.Empty;

            if (MainVar.UserInfo.useEcRole)
            {
                // Applies the same rule as in LoadMaketTree: the list restricts results only under
                // useEcRole, only when it is non-empty, and only when it lacks "0".
                if (MainVar.UserInfo.TransportList != string.Empty && !MainVar.FindInList(MainVar.UserInfo.TransportList, "0"))
                {
                    transportCriterion = string.Format("idtransport in ({0})", LoadMaketTree.ToIdList(MainVar.UserInfo.TransportList));
                }
            }
            // The query always orders by idtransport, so for other sort values SortBy returns the
            // list in that order.
            dm.ExecQry(ds, "tblAllTransports", "SELECT idtransport, transportname FROM ms_transport WHERE {0} AND {1} ORDER BY idtransport", transportCriterion == string.Empty ? "1 = 1" : transportCriterion, inCriterion);
            
            foreach (DataRow row in ds.Tables["tblAllTransports"].Rows)
            {
                TransportTreeNode Node = new TransportTreeNode();
                Node.Name = row["idtransport"].ToString();
                Node.NameEnt = row["transportname"].ToString();
                // Text joins the node's Id and its name, separated by ": ".
                Node.Text = string.Format("{0}: {1}", Node.Id, Node.NameEnt);
                result.Add(Node);
            }
            return result;
        }

        /// <summary>
        /// Alphabet orders by NameEnt and breaks ties by Id, and Number orders by Id alone. For any
        /// other value the same list instance is returned unchanged.
        /// </summary>
        internal static List<TransportTreeNode> SortBy(List<TransportTreeNode> list, TreeSortOrder s)
        {
            switch (s)
            {
                case TreeSortOrder.Alphabet:
                    return (from t in list
                            orderby t.NameEnt, t.Id
                            select t).ToList();
                case TreeSortOrder.Number:
                    return (from t in list
                            orderby t.Id
                            select t).ToList();
                default:
                    return list;
            }
        }
    }
}
