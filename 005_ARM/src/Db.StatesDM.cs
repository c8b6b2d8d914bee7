/*
 * Holds one sc_states rule, which ties a state of a slave signal to a state of a master signal,
 * and moves it between a DataRow, the edit dialog and the database through the DM helper.
 * InitFields loads the properties from a row. New and Edit show DbStatesEdit and write to the
 * table only when the dialog returns OK. Each commit clears LastException, builds SQL text with
 * single quotes doubled, and on an exception stores it and returns false. The static helpers read
 * the rules for a slave signal and state, and CheckBlocks folds their checks with And/Or to decide
 * whether that state is allowed.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace ARM
{
    public class DbSignalData
    {
        /// <summary>
        /// Сигнал
        /// </summary>
        public DbSignal Signal { get; set; }
        /// <summary>
        /// Момент времени
        /// </summary>
        public DateTime Dt { get; set; }
        /// <summary>
        /// Значение
        /// </summary>
        public double Value { get; set; }
        /// <summary>
        /// Качество
        /// </summary>
        public int Rcode { get; set; }
    }

    /// <summary>
    /// Класс строки таблицы состояний
    /// </summary>
    public class DbStates : DbTable
    {
        /// <summary>
        /// Holds the slave signal id, and SlaveState holds a State name, because GetTable matches
        /// slaveState against Enum.GetName of the requested state.
        /// </summary>
        public int SlaveRef { get; set; }
        public string SlaveState { get; set; }
        public int MasterRef { get; set; }
        public string MasterDenom { get; set; }
        /// <summary>
        /// A denom text; GetTable finds the sp_tu_command value with this denom and compares it
        /// with the master's current value.
        /// </summary>
        public string MasterState { get; set; }
        /// <summary>
        /// Stored as its int value and used by CheckBlocks to join this rule to the rules before
        /// it.
        /// </summary>
        public Operation LogicalOperation { get; set; }
        public string MasterName
        {
            // Runs a query on every read; nothing is cached.
            get { return Dm.GetStringNE("select NameSignal from v_Signal where idSignal={0}", MasterRef); }
        }
      
        public DbStates(DM dm) : base(dm)
        {
            // Query template with the stateId in placeholder {0}.
            SqlGetRow = "select * from sc_states where stateId = {0}";
        }

        public override bool InitFields(DataRow row)
        {
            try
            {
                // Each cast throws if its column is DBNull or not an int; the catch stores the
                // exception and returns false, and ExistsInBase is set only after every field has
                // been read.
                Id = (int)row["stateId"];
                SlaveRef = (int)row["slaveRef"];
                MasterRef = (int)row["masterRef"];
                SlaveState = row["slaveState"].ToString();
                MasterDenom = row["masterDenom"].ToString();
                MasterState = row["masterState"].ToString();
                LogicalOperation = (Operation)(int)row["operation"];
                ExistsInBase = true;
                return true;
            }
            catch (Exception ex)
            {
                LastException = ex;
            }

            return false;
        }

        public override bool CommitInsert()
        {
            LastException = null;

            try
            {
                // The key is assigned before the insert, so Id holds it afterwards, and Id keeps
                // it even if the insert fails.
                Id = Dm.GetMaxInt("stateId", "sc_states");
                // Text columns are quoted and passed through EscapeSql; numbers and the
                // operation's int value (0 or 1) are written bare.
                return Dm.ExecCommand(
                    "insert into sc_states(stateId, slaveRef, masterRef, slaveState, masterDenom, masterState, operation)" +
                    "values ({0},{1},{2}, '{3}', '{4}', '{5}', {6})",
                    Id,
                    SlaveRef,
                    MasterRef,
                    EscapeSql(SlaveState),
                    EscapeSql(MasterDenom),
                    EscapeSql(MasterState),
                    (int)LogicalOperation
                );
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
            return false;
        }

        public override bool CommitUpdate()
        {
            LastException = null;

            try
            {
                // Placeholders follow the argument order, so {0} is Id and is used only in the
                // where clause.
                return Dm.ExecCommand(
                    "update sc_states " +
                    "set slaveRef = {1}, " +
                    "masterRef = {2}, " +
                    "slaveState = '{3}', " +
                    "masterDenom = '{4}', " +
                    "masterState = '{5}', " +
                    "operation = {6} " +
                    "where stateId = {0}",
                    Id,
                    SlaveRef,
                    MasterRef,
                    EscapeSql(SlaveState),
                    EscapeSql(MasterDenom),
                    EscapeSql(MasterState),
                    (int)LogicalOperation
                );
            }
            catch (Exception ex)
            {
                LastException = ex;
            }

            return false;
        }

        public override bool CommitDelete()
        {
            LastException = null;

            try
            {
                return Dm.ExecCommand("delete from sc_states where stateId = {0}", Id);
            }
            catch (Exception ex)
            {
                LastException = ex;
            }

            return false;
        }

        /// <summary>
        /// These int values are what the operation column stores.
        /// </summary>
        public enum Operation
        {
            And = 0,
            Or = 1
        }

        /// <summary>
        /// The names, not the numbers, are stored in slaveState and parsed back from sp_tu_command
        /// denom in GetStateDenom.
        /// </summary>
        public enum State
        {
            ON = 0,
            OFF = 1,
            REPAIR = 2,
            UNSTATE = 3
        }

        public override bool New(IWin32Window owner)
        {
            // The form receives this object; any result other than OK writes nothing and returns
            // false.
            DbStatesEdit taskForm = new DbStatesEdit(Dm, this);
            if (taskForm.ShowDialog(owner) == DialogResult.OK)
                return CommitInsert();
            return false;
        }
        
        public override bool Edit(IWin32Window owner)
        {
            DbStatesEdit taskForm = new DbStatesEdit(Dm, this);
            if (taskForm.ShowDialog(owner) == DialogResult.OK)
                return CommitUpdate();
            return false;
        }

        public static DataTable GetTable(DM dm, int signalRef, State state)
        {
            // For example, State.OFF gives "OFF", the text stored in slaveState.
            string stateName = Enum.GetName(typeof(State), state);
            // In SQL, stateCheck is null when the master has no value or when no command matches
            // masterState; rows are ordered by stateId because CheckBlocks depends on that order.
            DataTable t = dm.ExecQryNE(
                "select " +
                "*, " +
                "(select paramdescr from t_sysparam where paramname = 'STATE_OBJECT' and val = masterDenom) as objectType, " +
                "signalfullpath(masterref) objectPath, " +
                "formatStateValue(masterRef, masterState) as objectState, " +
                "getval(masterRef,null) = (select val from sp_tu_command where objref = (select stateRef from v_signal where idsignal = masterref) and denom = masterState) as stateCheck, " +
                "formatvalue(masterRef, getval(masterRef,null)) as nowState, " +
                "operation from sc_states " +
                " where slaveRef = {0} and slaveState = '{1}' order by stateId ",
            signalRef, stateName
            );
            // PostgreSQL folds the aliases to lower case; DbStatesForm looks its grid columns up by
            // these names, and Mono's grid compares names with their case.
            foreach (string c in new[] { "objectType", "objectPath", "objectState", "stateCheck", "nowState" })
                if (t != null && t.Columns.Contains(c)) t.Columns[c].ColumnName = c;
            return t;
        }

        public static string GetStateString(DM dm, int signalRef, State state)
        {
            string stateName = Enum.GetName(typeof(State), state);
            return dm.GetStringNE("select formatStateValue({0}, '{1}')", signalRef, stateName);
        }

        public static State GetStateDenom(DM dm, int signalRef, int value)
        {
            // For example, a value whose command denom is "OFF" gives State.OFF, and no denom
            // gives UNSTATE; Enum.Parse is case-sensitive and throws on a denom that is not a
            // State name.
            string denom = dm.GetStringNE("select denom from sp_tu_command where objref = (select stateRef from t_signal where idsignal = {0}) and val = {1}", signalRef, value);
            if (string.IsNullOrEmpty(denom))
                return State.UNSTATE;
            else
                return (State)Enum.Parse(typeof(State), denom);
        }

        public static bool CheckBlocks(DM dm, int signalRef, State state)
        {
            // No rule allows the state. Otherwise each rule after the first is joined to the
            // result so far by its own operation, in stateId order; a master without a value
            // (stateCheck null) does not satisfy its rule.
            bool? result = null;
            foreach (DataRow row in GetTable(dm, signalRef, state).Rows)
            {
                // Both null and false count as unsatisfied.
                bool check = row["stateCheck"] as bool? == true;
                // The first row's operation is ignored. For example, rows true, false (Or), false
                // (And) give true, then true | false = true, then true & false = false.
                result = result == null ? check : (Operation)(int)row["operation"] == Operation.And ? result & check : result | check;
            }
            // An empty table leaves result null, which becomes true.
            return result ?? true;
        }

        /// <summary>
        /// Maps And to "and" and Or to "or"; any other value throws.
        /// </summary>
        private static string Operation2Sting(Operation operation)
        {
            switch (operation)
            {
                case Operation.And:
                    return "and";
                case Operation.Or:
                    return "or";
            }
            throw new ArgumentOutOfRangeException("operation");
        }

        private static string EscapeSql(string value)
        {
            // Turns O'Neil into O''Neil so that the value stays inside its quoted SQL literal;
            // null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
