// Stand-in for Oracle's ODP.NET client (Oracle.DataAccess.Client / .Types): no Oracle server or client
// can be had here. The classes implement the ADO.NET interfaces DM assigns them to; opening a
// connection fails with a clear message, so nothing reaches a command.
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
    public enum OracleDbType { Clob, Int32, Varchar2 }

    public sealed class OracleGlobalization : IDisposable
    {
        public string NumericCharacters { get; set; }
        public string DateFormat { get; set; }

        [ThreadStatic] private static OracleGlobalization current;

        /// <summary>
        /// This returns the object last stored on this thread or, when there is none, a new one
        /// whose NumericCharacters and DateFormat are null. ODP.NET fills these from the client's
        /// globalization settings instead.
        /// </summary>
        public static OracleGlobalization GetThreadInfo() { return current ?? new OracleGlobalization(); }
        public static void SetThreadInfo(OracleGlobalization info) { current = info; }
        public void Dispose() { }
    }

    public sealed class OracleConnection : DbConnection
    {
        private ConnectionState state = ConnectionState.Closed;

        public OracleConnection() { }
        public OracleConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString { get; set; }
        public override string Database { get { return string.Empty; } }
        public override string DataSource { get { return string.Empty; } }
        public override string ServerVersion { get { return string.Empty; } }
        public override ConnectionState State { get { return state; } }

        public override void Open()
        {
            throw new InvalidOperationException("Oracle client is not available on this machine: an Oracle database cannot be opened.");
        }
        public override void Close() { state = ConnectionState.Closed; }
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        /// <summary>
        /// Open always throws, so starting a transaction throws too rather than returning an
        /// OracleTransaction.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { Open(); return null; }
        protected override DbCommand CreateDbCommand() { return new OracleCommand(null, this); }
    }

    public sealed class OracleParameter : DbParameter
    {
        public OracleParameter(string name, OracleDbType type) { ParameterName = name; OracleDbType = type; }
        public OracleParameter(string name, OracleDbType type, int size) : this(name, type) { Size = size; }
        public OracleParameter(string name, OracleDbType type, int size, ParameterDirection direction, bool isNullable,
            byte precision, byte scale, string srcColumn, DataRowVersion srcVersion, object value) : this(name, type, size)
        {
            Direction = direction; IsNullable = isNullable; SourceColumn = srcColumn; SourceVersion = srcVersion; Value = value;
        }

        public OracleDbType OracleDbType { get; set; }
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.String; }
    }

    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly System.Collections.Generic.List<DbParameter> items = new System.Collections.Generic.List<DbParameter>();

        public override int Count { get { return items.Count; } }
        public override object SyncRoot { get { return items; } }
        public override int Add(object value) { items.Add((DbParameter)value); return items.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains((DbParameter)value); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((System.Collections.ICollection)items).CopyTo(array, index); }
        public override System.Collections.IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf((DbParameter)value); }
        public override int IndexOf(string parameterName) { return items.FindIndex(p => p.ParameterName == parameterName); }
        public override void Insert(int index, object value) { items.Insert(index, (DbParameter)value); }
        public override void Remove(object value) { items.Remove((DbParameter)value); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { items[index] = value; }
        protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = value; }
    }

    public sealed class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();

        public OracleCommand() { }
        public OracleCommand(string commandText, OracleConnection connection) { CommandText = commandText; Connection = connection; }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbTransaction DbTransaction { get; set; }
        public new OracleParameterCollection Parameters { get { return parameters; } }

        private OracleConnection OpenConnection()
        {
            OracleConnection con = DbConnection as OracleConnection;
            if (con == null || con.State != ConnectionState.Open)
                throw new InvalidOperationException("The Oracle connection is not open.");
            return con;
        }
        /// <summary>
        /// No connection here can reach the Open state, so each Execute method throws in
        /// OpenConnection before its fixed result (0 or null) is returned. ODP.NET would run the
        /// command on the server.
        /// </summary>
        public override int ExecuteNonQuery() { OpenConnection(); return 0; }
        public override object ExecuteScalar() { OpenConnection(); return null; }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { OpenConnection(); return null; }
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new OracleParameter(null, OracleDbType.Varchar2); }
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
    }
}

namespace Oracle.DataAccess.Types
{
    // Imported by the code; no type of it is used.
    internal static class TypesNamespace { }
}
