/*
 * Writes one row of t_signal from text values. InsertSignal and UpdateSignal pass the same 27
 * values to Save, which builds an insert or an update over the same column list; Exec binds them
 * on a fresh connection and runs the statement. Each value fills a numbered parameter in column
 * order. On the way, strings bound for numeric columns become numbers or DBNull.
 */
using System;
using System.Data;
using System.Globalization;

namespace ARM.Commands.Signals
{
    /// <summary>
    /// Запись параметра (сигнала) в t_signal: добавление, изменение, удаление. Значения приходят
    /// текстом в текущей культуре; пустое или NaN записывается как null.
    /// </summary>
    public static class addSignal
    {
        private static readonly string[] cols =
        {
            "sortnum", "typesignalref", "namesignal", "koef", "baseval", "highval", "lowval", "intervalref", "integrationref",
            "quantityref", "unitref", "regnum", "datatyperef", "status", "ioa", "alarmtimeout", "linksignalref", "useformula",
            "formula", "usetupassw", "tupassw", "usearchive", "stateref", "arcdepth", "alarmarchivetsval", "alarmarchivedepth", "formulaperiod"
        };

        // индексы текстовых столбцов
        private static bool IsText(int i) { return i == 2 || i == 18 || i == 20; }

        public static void InsertSignal(DM dm, int id, int nodeRef, string sortNum, string typeSignalRef, string name, string koef, string baseVal,
            string highVal, string lowVal, string intervalRef, string integrationRef, string quantityRef, string unitRef, string regNum,
            string dataTypeRef, string status, string ioa, string alarmTimeout, string linkSignalRef, string useFormula, string formula,
            string useTuPassw, string tuPassw, string useArchive, string stateRef, string arcDepth, string alarmArchiveTSval,
            string alarmArchiveDepth, int formulaPeriod)
        {
            // The boxed nodeRef is never null, so Save takes the insert branch and the row gets
            // this node.
            Save(dm, id, nodeRef, sortNum, typeSignalRef, name, koef, baseVal, highVal, lowVal, intervalRef, integrationRef, quantityRef, unitRef, regNum,
                dataTypeRef, status, ioa, alarmTimeout, linkSignalRef, useFormula, formula, useTuPassw, tuPassw, useArchive, stateRef, arcDepth,
                alarmArchiveTSval, alarmArchiveDepth, formulaPeriod);
        }

        public static void UpdateSignal(DM dm, int id, string sortNum, string typeSignalRef, string name, string koef, string baseVal,
            string highVal, string lowVal, string intervalRef, string integrationRef, string quantityRef, string unitRef, string regNum,
            string dataTypeRef, string status, string ioa, string alarmTimeout, string linkSignalRef, string useFormula, string formula,
            string useTuPassw, string tuPassw, string useArchive, string stateRef, string arcDepth, string alarmArchiveTSval,
            string alarmArchiveDepth, int formulaPeriod)
        {
            // A null node makes Save build an update, which leaves the row's noderef as it is.
            Save(dm, id, null, sortNum, typeSignalRef, name, koef, baseVal, highVal, lowVal, intervalRef, integrationRef, quantityRef, unitRef, regNum,
                dataTypeRef, status, ioa, alarmTimeout, linkSignalRef, useFormula, formula, useTuPassw, tuPassw, useArchive, stateRef, arcDepth,
                alarmArchiveTSval, alarmArchiveDepth, formulaPeriod);
        }

        public static void DeleteSignal(DM dm, int id, System.Windows.Forms.IWin32Window owner)
        {
            // Only @p_id is bound; no numbered parameters are added for an empty value array.
            Exec(dm, "delete from t_signal where idsignal = @p_id", id, null, new object[0]);
        }

        // новая строка с узлом nodeRef, иначе (nodeRef == null) изменение строки id
        private static void Save(DM dm, int id, object nodeRef, params object[] v)
        {
            string names = "idsignal, noderef", pars = "@p_id, @p_node", set = string.Empty;
            // With the first two columns this gives names "idsignal, noderef, sortnum,
            // typesignalref", pars "@p_id, @p_node, @p0, @p1" and set "sortnum = @p0,
            // typesignalref = @p1"; entry 0 gets no leading comma.
            for (int i = 0; i < cols.Length; i++) { names += ", " + cols[i]; pars += ", @p" + i; set += (i == 0 ? "" : ", ") + cols[i] + " = @p" + i; }
            Exec(dm, nodeRef != null ? "insert into t_signal (" + names + ") values (" + pars + ")" : "update t_signal set " + set + " where idsignal = @p_id", id, nodeRef, v);
        }

        private static void Exec(DM dm, string sql, int id, object nodeRef, object[] v)
        {
            // Each call opens its own connection and disposes it with the command, so no
            // transaction spans several calls.
            using (IDbConnection con = DM.getNewDbConnection(dm.GetConnStr()))
            {
                con.Open();
                using (IDbCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // @p_id is bound for every statement; in the insert it supplies idsignal
                    // itself.
                    MainVar.AddParameter(cmd, "@p_id", id);
                    if (nodeRef != null) MainVar.AddParameter(cmd, "@p_node", nodeRef);
                    // namesignal, formula and tupassw (indices 2, 18 and 20) and non-string values
                    // such as the int formulaPeriod go in unchanged; every other string is
                    // converted by Num.
                    for (int i = 0; i < v.Length; i++)
                        MainVar.AddParameter(cmd, "@p" + i, IsText(i) || !(v[i] is string) ? v[i] : Num((string)v[i]));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private static object Num(string s)
        {
            double d;
            // Empty, unparsable or NaN text becomes DBNull. Parsing uses the current culture, so
            // with a comma decimal separator "12,5" gives 12.5.
            if (string.IsNullOrEmpty(s) || !double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d) || double.IsNaN(d)) return DBNull.Value;
            // A whole number below int.MaxValue in magnitude goes in as int, anything else as
            // double: "3" gives the int 3, "3,5" gives 3.5, and "5000000000" stays a double.
            return d == Math.Floor(d) && Math.Abs(d) < int.MaxValue ? (object)(int)d : d;
        }
    }
}
