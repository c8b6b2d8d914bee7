/*
 * Caches one DataSet and the last query text per tree kind in static fields shared by all callers,
 * and reloads either everything or only a changed branch. GetDataSet first checks whether the
 * cache can be returned without a database call. If not, it runs the query into a fresh set,
 * removes the reloaded branch (or all rows) from the cache, and appends the fresh rows to the
 * cache. TableRecursive supplies the branch rows to remove by walking parentref links down from
 * the requested node.
 */
using FastColoredTextBoxNS;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Класс для хранения набора данных для деревьев приложения. Позволяет подгружать только измененные части.
    /// </summary>
    public static class TreeData
    {
        /// <summary>
        /// Набор данных для дерева вызывного окна
        /// </summary>
        public static DataSet ArmDS;

        /// <summary>
        /// Набор данных для дерева заявок
        /// </summary>
        public static DataSet ReqDS;

        /// <summary>
        /// Набор данных для дерева настройки параметров
        /// </summary>
        public static DataSet MeterDS;

        /// <summary>
        /// Последний запрос для дерева вызывного окна
        /// </summary>
        public static string lastArmSQL;

        /// <summary>
        /// Последний запрос для дерева заявок
        /// </summary>
        public static string lastReqSQL;

        /// <summary>
        /// Последний запрос для дерева настройки параметров
        /// </summary>
        public static string lastMeterSQL;


        /// <summary>
        /// Метод получающий набор данных для дерева с учетом изменений. Если полная перезагрузка - один запрос к БД.
        /// Если точечная - два. При сортировке будет присланы изменения из кэша.
        /// </summary>
        /// <param name="treeType">Тип дерева. Используется для индекса какой именно DataSet использовать и какой запрос</param>
        /// <param name="sql">Основная часть запроса</param>
        /// <param name="param">Параметры для загрузки</param>
        /// <returns></returns>
        public static DataSet GetDataSet(TreeControl.eTreeType treeType, string sql, LoadTreeParams param)
        {
            // Without a data manager nothing is queried and the cache is left untouched.
            if (param.dm == null)
                return null;

            // Calls that share the same data manager run one at a time, so their reads and writes
            // of the static cache do not interleave.
            lock (param.dm)
            {
                try
                {
                    DataSet retSet;
                    string viewName;
                    string lastSQL;
                    // Picks the cached set, the table name passed to ExecQry and the last query
                    // for this tree kind; the three configuration kinds share MeterDS and
                    // lastMeterSQL. Any other kind returns null.
                    switch (treeType)
                    {
                        case TreeControl.eTreeType.ARMTree:
                            retSet = ArmDS;
                            viewName = "v_View_Tree";
                            lastSQL = lastArmSQL;
                            break;
                        case TreeControl.eTreeType.ReqPoint:
                            retSet = ReqDS;
                            viewName = "v_ReqTree";
                            lastSQL = lastReqSQL;
                            break;
                        case TreeControl.eTreeType.ConfTree:
                        case TreeControl.eTreeType.FiderSelect:
                        case TreeControl.eTreeType.NodeSelect:
                            retSet = MeterDS;
                            viewName = "v_Conf_Tree";
                            lastSQL = lastMeterSQL;
                            break;
                        default:
                            return null;
                    }

                    string findNodeName = param.findNode;
                    if (retSet == null || param.fullRefresh)
                    {
                        retSet = new DataSet();
                        // A failed load stores null in the cache, so the next call takes this
                        // full-reload path again.
                        if (!param.dm.ExecQry(retSet, viewName, sql))
                        {
                            retSet = null;
                        }

                        switch (treeType)
                        {
                            case TreeControl.eTreeType.ARMTree:
                                lastArmSQL = sql;
                                ArmDS = retSet;
                                break;
                            case TreeControl.eTreeType.ReqPoint:
                                lastReqSQL = sql;
                                ReqDS = retSet;
                                break;
                            case TreeControl.eTreeType.ConfTree:
                            case TreeControl.eTreeType.FiderSelect:
                            case TreeControl.eTreeType.NodeSelect:
                                lastMeterSQL = sql;
                                MeterDS = retSet;
                                break;
                        }

                        return retSet;
                    }

                    // A sort change reuses the cached rows with no database call.
                    if (param.sortChanged)
                        return retSet;

                    if (findNodeName == "-1")
                        return retSet;

                    // The same query with a non-empty cache is answered from the cache; an empty
                    // cached table always triggers a new query.
                    if (lastSQL == sql && retSet.Tables[0].Rows.Count > 0)
                        return retSet;

                    DataSet newSet = new DataSet();
                    if (!param.dm.ExecQry(newSet, viewName, sql))
                        return null;

                    // For a branch reload, findNode must parse as an integer; otherwise int.Parse
                    // throws and the catch returns null.
                    if (!string.IsNullOrEmpty(findNodeName))
                    {
                        List<DataRow> delTable = null;
                        TableRecursive(retSet.Tables[0], int.Parse(findNodeName), ref delTable);
                        if (delTable != null)
                        {
                            // DataRow.Delete removes rows that were added and not accepted, and
                            // only marks other rows as Deleted, so those stay in the collection
                            // until changes are accepted.
                            foreach (DataRow drA in delTable)
                                drA.Delete();
                        }
                    }
                    else
                    {
                        // Without a target node, the whole cached table is replaced, and the new
                        // query text is remembered below.
                        lastSQL = sql;
                        retSet.Tables[0].Rows.Clear();
                    }

                    // Rows are copied only when column counts match; otherwise the cache keeps
                    // only what survived the deletion. ItemArray copies values because a DataRow
                    // cannot belong to two tables.
                    if (retSet.Tables[0].Columns.Count == newSet.Tables[0].Columns.Count)
                    {
                        foreach (DataRow dr in newSet.Tables[0].Rows)
                        {
                            retSet.Tables[0].Rows.Add(dr.ItemArray);
                        }
                    }

                    switch (treeType)
                    {
                        case TreeControl.eTreeType.ARMTree:
                            ArmDS = retSet;
                            // The query text is stored only after a whole-table replacement, so a
                            // branch reload keeps the previous lastSQL.
                            if (lastSQL != null && string.IsNullOrEmpty(findNodeName))
                                lastArmSQL = lastSQL;
                            break;
                        case TreeControl.eTreeType.ReqPoint:
                            ReqDS = retSet;
                            if (lastSQL != null && string.IsNullOrEmpty(findNodeName))
                                lastReqSQL = lastSQL;
                            break;
                        case TreeControl.eTreeType.ConfTree:
                        case TreeControl.eTreeType.FiderSelect:
                        case TreeControl.eTreeType.NodeSelect:
                            MeterDS = retSet;
                            if (lastSQL != null && string.IsNullOrEmpty(findNodeName))
                                lastMeterSQL = lastSQL;
                            break;
                    }

                    // Only the freshly loaded rows are returned here, while the full-reload path
                    // returns the whole cache.
                    return newSet;
                }
                catch (Exception)
                {
                    // Any exception yields null, and the cache may already have had rows deleted
                    // or added.
                    return null;
                }
            }
        }

        /// <summary>
        /// Рекурсивный метод построения списка подчиненных узлов. Разработан для фильтрации загруженных данных
        /// в случае точечной перезагрузки дерева, которая касается конкретной ветви
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="startId"></param>
        /// <param name="list"></param>
        private static void TableRecursive(DataTable dt, int startId, ref List<DataRow> list)
        {
            // Only the first call seeds the list with the start node itself; recursive calls add
            // only children.
            if (list == null)
            {
                list = new List<DataRow>();
                var drStart = dt.Select("idnode=" + startId);
                list.AddRange(drStart);
            }

            var recursive = dt.Select("parentref=" + startId);
            list.AddRange(recursive);
            // The cast needs idnode stored as Int32. Example: start 5, rows 7 and 8 with parentref
            // 5, row 9 with parentref 7: the list becomes 5, 7, 8, then 9 from the call for 7.
            var parents = recursive.Select(x => (int)x["idnode"]).Distinct();
            foreach (var parentId in parents)
            {
                TableRecursive(dt, parentId, ref list);
            }
        }
    }
}
