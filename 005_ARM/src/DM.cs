/*
 * Wraps one ADO.NET connection for PostgreSQL, Oracle, MySQL or an OLE DB source, which also
 * serves the MS type. Init picks the provider classes from MainVar.cDB_TYPE and builds a shared
 * select adapter, a text command and a stored-procedure command, all bound to that connection. The
 * methods that query through these commands, and Select, first call TestConnect, which probes the
 * server and reconnects by re-running Init, or ends the application. They then format the SQL with
 * String.Format and MainVar.MakeArcQ and run it under lock(this). Many methods come in variants:
 * plain ones report failures through Err.ShowError and return a sentinel, NE ones stay silent with
 * their own sentinel, and a few rethrow. Further helpers move BLOBs, walk port paths, check schema
 * objects, draw sequence ids and assemble per-phase measurement values.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Data;
using Npgsql;
using Oracle.DataAccess.Client;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using ARM;
using MySql.Data.MySqlClient;
using System.Drawing;
using System.IO;

namespace ARM
{
	/// <summary>
	/// Each instance serializes its statements on lock(this) and reuses the same command objects,
	/// so one DM runs one statement at a time; separate connections come from getNewDbConnection.
	/// </summary>
	public class DM
	{
		/// <summary>
		/// Init replaces this object. A reconnect through ConnectWithoutMessage, which TestConnect
		/// also calls, therefore swaps in a new connection, even for a DM built around an external
		/// connection.
		/// </summary>
		public IDbConnection DBCon;
		/// <summary>
		/// Its SelectCommand serves both Fill in ExecQryCommon and every scalar getter, so its
		/// CommandText is overwritten on each call. Only the SelectCommand is set up.
		/// </summary>
		public IDbDataAdapter DBAdap;
		/// <summary>
		/// Set by StartTransaction and attached to the three shared commands. Commands created by
		/// Select and by the BLOB methods are not given it.
		/// </summary>
		public IDbTransaction Tran;
		/// <summary>
		/// Staging DataSet for ExecQryCommon. It is reset before each Fill, then the filled table
		/// is copied into the caller's DataSet, so its own tables do not outlive the next query.
		/// </summary>
		public DataSet DBDS;

		/// <summary>
		/// Text command for ExecCommand and ExecCommandCnt; each of those calls resets its timeout
		/// to MainVar.CommandTimeout.
		/// </summary>
		private IDbCommand NonQryComm;
		/// <summary>
		/// Used by ExecProc when the dispatcher statement is not a select. Init sets no timeout on
		/// it, so it keeps the provider default.
		/// </summary>
		private IDbCommand StoredProc;

		public const string DbConnectionLost = "DB_CONN_LOST";

		/// <summary>
		/// Only ExecCommandCnt writes this, and only on failure, and nothing clears it, so after a
		/// success it still holds the previous message.
		/// </summary>
		public string LastError = String.Empty;
		/// <summary>
		/// Used only by GetNextIdFromSequence; every other method locks on this.
		/// </summary>
		private object lockObj = new object();

		#region Виды обработчиков ошибок
		/// <summary>
		/// ExecQryCommon's catch acts on these values. The bool isExcept overloads map true to
		/// ShowWindow and false to FullIgnor, so ThrowException is reached only through
		/// ExecQry(ExceptionAction, ...) or a direct ExecQryCommon call.
		/// </summary>
		public enum ExceptionAction : int
		{
			/// <summary>
			/// Игнорировать все и вся.
			/// Возвращение false в случае ошибки
			/// </summary>
			FullIgnor = 0,
			/// <summary>
			/// Показывает окошко с ошибкой
			/// </summary>
			ShowWindow = 1,
			/// <summary>
			/// Выбрасывает ошибку для её обработки вызывающей функцией
			/// </summary>
			ThrowException = 2
		}
		#endregion

		public DM()
		{
			// Reads CommandTimeout from configuration, using the current value as default, and
			// stores it back in MainVar. The setting is then shared by later instances and by
			// ExecCommand's per-call reset.
			MainVar.CommandTimeout = (int)MainVar.GetConfigValue("CommandTimeout", MainVar.CommandTimeout);

			Init(MainVar.CommandTimeout);
		}

		public DM(int timeout)
		{
			// The given timeout reaches the select adapter and NonQryComm only at creation.
			// ExecCommand and ExecCommandCnt still reset NonQryComm to MainVar.CommandTimeout, and
			// a reconnect re-runs Init with the configured value.
			Init(timeout);
		}

		public DM(IDbConnection _DBCon)
		{
			MainVar.CommandTimeout = (int)MainVar.GetConfigValue("CommandTimeout", MainVar.CommandTimeout);
			Init(MainVar.CommandTimeout);

			// The caller's connection takes the place of the one Init just built and is bound to
			// all three shared commands; it is not opened here.
			DBCon = _DBCon;
			DBAdap.SelectCommand.Connection = DBCon;
			NonQryComm.Connection = DBCon;
			StoredProc.Connection = DBCon;
		}

		/// <summary>
		/// PG, ORA and MYSQL get their own providers; every other value, including MS, falls to OLE
		/// DB. Each call replaces DBCon, DBAdap, DBDS and both commands, dropping the connection
		/// string, connection binding and transaction they held.
		/// </summary>
		private void Init(int defaultTimeout)
		{
			if (MainVar.cDB_TYPE == "PG")
			{
				DBCon = new NpgsqlConnection();
				NpgsqlConnection.ClearPool((NpgsqlConnection)DBCon);
				DBAdap = new NpgsqlDataAdapter();
				DBDS = new DataSet();
				DBAdap.SelectCommand = new NpgsqlCommand();
				DBAdap.SelectCommand.CommandTimeout = defaultTimeout;

				NonQryComm = new NpgsqlCommand();
				NonQryComm.CommandType = CommandType.Text;
				NonQryComm.CommandTimeout = defaultTimeout;

				StoredProc = new NpgsqlCommand();
				StoredProc.CommandType = CommandType.StoredProcedure;
			}
			else if (MainVar.cDB_TYPE == "ORA")
			{
				try
				{
					// Oracle client settings for this thread. NumericCharacters takes the decimal
					// separator then the group separator, here a dot and a space, and dates travel
					// as day.month.year with 24-hour time. A failure leaves the defaults in place.
					OracleGlobalization oraInfo = OracleGlobalization.GetThreadInfo();
					oraInfo.NumericCharacters = ". ";
					oraInfo.DateFormat = "DD.MM.YYYY HH24:MI:SS";
					OracleGlobalization.SetThreadInfo(oraInfo);
					oraInfo.Dispose();
				}
				catch { }

				DBCon = new OracleConnection();
				DBAdap = new OracleDataAdapter();
				DBDS = new DataSet();
				DBAdap.SelectCommand = new OracleCommand();
				DBAdap.SelectCommand.CommandTimeout = defaultTimeout;

				NonQryComm = new OracleCommand();
				NonQryComm.CommandType = CommandType.Text;
				NonQryComm.CommandTimeout = defaultTimeout;

				StoredProc = new OracleCommand();
				StoredProc.CommandType = CommandType.StoredProcedure;
			}
			else if (MainVar.cDB_TYPE == "MYSQL")
			{
				DBCon = new MySqlConnection();
				DBAdap = new MySqlDataAdapter();
				DBDS = new DataSet();
				DBAdap.SelectCommand = new MySqlCommand();
				DBAdap.SelectCommand.CommandTimeout = defaultTimeout;

				NonQryComm = new MySqlCommand();
				NonQryComm.CommandType = CommandType.Text;
				NonQryComm.CommandTimeout = defaultTimeout;

				StoredProc = new MySqlCommand();
				StoredProc.CommandType = CommandType.StoredProcedure;
			}
			else
			{
				// Fallback branch for MS and any other type string.
				DBCon = new OleDbConnection();
				DBAdap = new OleDbDataAdapter();
				DBDS = new DataSet();
				DBAdap.SelectCommand = new OleDbCommand();
				DBAdap.SelectCommand.CommandTimeout = defaultTimeout;

				NonQryComm = new OleDbCommand();
				NonQryComm.CommandType = CommandType.Text;
				NonQryComm.CommandTimeout = defaultTimeout;

				StoredProc = new OleDbCommand();
				StoredProc.CommandType = CommandType.StoredProcedure;
			}
		}

		/// <summary>
		/// Возвращает строку подключения к базе данных
		/// </summary>
		/// <returns>string: строка подключения</returns>
		public string GetConnStr()
		{
			return MainVar.ConStr;
		}
		/// <summary>
		/// Установка соединения с базой данных.
		/// </summary>
		/// <param name="connStr">string: строка соединения</param>
		/// <returns>bool: true - соединение установлен, false - соединение установить не удалось</returns>
		public bool Connect(string connStr = null)
		{
			// An already open connection is kept as it is, so connStr is ignored in that case.
			if (DBCon.State == ConnectionState.Open) return true;

			// A null connStr selects MainVar.ConStr through GetConnStr. An empty string is used as
			// given, whereas ConnectWithoutMessage treats empty like null.
			DBCon.ConnectionString = connStr == null ? GetConnStr() : connStr;
			DBAdap.SelectCommand.Connection = DBCon;
			NonQryComm.Connection = DBCon;
			StoredProc.Connection = DBCon;

			try
			{
				DBCon.Open();
				// For MS the session gets ARITHABORT ON. A failure there is swallowed and the
				// connection still counts as established.
				if (MainVar.cDB_TYPE == "MS")
				{
					try
					{
						using (IDbCommand c = DBCon.CreateCommand())
						{
							c.CommandText = "SET ARITHABORT ON;";
							c.ExecuteNonQuery();
						}
					}
					catch { }
				}

				return true;
			}
			catch (Exception e)
			{
				// The full exception text goes to a message box and only false reaches the caller.
				Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.dmCantConnect, e.ToString());
				return false;
			}
		}
		/// <summary>
		/// Установка соединения с базой данных. Не вызывая MsgBox.
		/// </summary>
		/// <param name="connectStr">string: строка соединения</param>
		/// <returns>bool: true - соединение установлен, false - соединение установить не удалось</returns>
		public bool ConnectWithoutMessage(out string exStr, string connectStr = null)
		{
			// Unlike Connect, this always re-runs Init. It discards the current connection and
			// command objects, with any transaction bound to them, so it also works when the old
			// connection is broken.
			MainVar.CommandTimeout = (int)MainVar.GetConfigValue("CommandTimeout", MainVar.CommandTimeout);
			Init(MainVar.CommandTimeout);
			// A null or empty connectStr selects MainVar.ConStr.
			DBCon.ConnectionString = String.IsNullOrEmpty(connectStr) ? GetConnStr() : connectStr;
			DBAdap.SelectCommand.Connection = DBCon;
			NonQryComm.Connection = DBCon;
			StoredProc.Connection = DBCon;
			try
			{
				DBCon.Open();
				if (MainVar.cDB_TYPE == "MS")
				{
					try
					{
						using (IDbCommand c = DBCon.CreateCommand())
						{
							c.CommandText = "SET ARITHABORT ON;";
							c.ExecuteNonQuery();
						}
					}
					catch { }
				}

				exStr = "";
				return true;
			}
			catch (Exception e)
			{
				// Only the message is passed out; TestConnect shows it when its retries run out.
				exStr = e.Message;
				return false;
			}
		}

		/// <summary>
		/// Разрыв соединения с базой данных.
		/// </summary>
		public void Disconnect()
		{
			try
			{
				// The connection string is cleared after closing, so a later Connect sets it
				// again. PG then clears the Npgsql pool and every other type except ORA releases
				// the OLE DB object pool. Any exception is swallowed.
				DBCon.Close();
				DBCon.ConnectionString = "";
				if (MainVar.cDB_TYPE == "PG") NpgsqlConnection.ClearPool((NpgsqlConnection)DBCon);
				else if (MainVar.cDB_TYPE != "ORA") OleDbConnection.ReleaseObjectPool();
			}
			catch { }
		}

		/// <summary>
		/// Старт транзакции.
		/// </summary>
		public void StartTransaction()
		{
			if (MainVar.cDB_TYPE == "PG")
			{
			}
			// Needs DBCon to be open. The same transaction is attached to all three shared
			// commands, so selects, text commands and procedure calls all run inside it.
			Tran = DBCon.BeginTransaction();
			DBAdap.SelectCommand.Transaction = Tran;
			NonQryComm.Transaction = Tran;
			StoredProc.Transaction = Tran;
		}
		/// <summary>
		/// Завершение успешной транзакции.
		/// </summary>
		public void CommitTransaction()
		{
			// Does nothing when no transaction was started. Dispose runs even when Commit throws,
			// and that exception still reaches the caller.
			if (Tran != null)
			{
				try
				{
					Tran.Commit();
				}
				finally
				{
					Tran.Dispose();
				}
			}
		}
		/// <summary>
		/// Завершение не успешной транзакции.
		/// </summary>
		public void RollbackTransaction()
		{
			// Rollback errors are swallowed, so the transaction is disposed and no exception
			// reaches the caller.
			if (Tran != null)
			{
				try
				{
					Tran.Rollback();
				}
				catch { }
				Tran.Dispose();
			}
		}

		/// <summary>
		/// Тестовое подключение к базе данных
		/// </summary>
		/// <returns>true - при правильном соединении</returns>
		private bool TestConnect()
		{
			// With WaitDBConnect at 0 an open connection is accepted without a probe; otherwise
			// every call costs one select 1 round trip.
			if (Config.Instance.WaitDBConnect == 0) if (DBCon.State == ConnectionState.Open) return true;

			bool conn = true;
			string qryRes = "";
			string exStr = "";
			DateTime start = DateTime.Now;
			// The probe runs at least once. Any probe error leaves qryRes empty, which triggers a
			// full reconnect through ConnectWithoutMessage. After a failed reconnect the loop
			// sleeps one second and retries until WaitDBConnect seconds have passed: with 10 and a
			// stopped server that is at most about ten attempts.
			lock (this)
			{
				do
				{
					try
					{
						// ORA types need the dual table for a constant select.
						if (MainVar.cDB_TYPE.StartsWith("ORA")) DBAdap.SelectCommand.CommandText = "select 1 from dual";
						else DBAdap.SelectCommand.CommandText = "select 1";
						qryRes = DBAdap.SelectCommand.ExecuteScalar().ToString();
					}
					catch { }
					if (qryRes == "")
					{
						Disconnect();
						conn = ConnectWithoutMessage(out exStr);
					}

					if (!conn) System.Threading.Thread.Sleep(1000);
				}
				while ((DateTime.Now - start).TotalSeconds < Config.Instance.WaitDBConnect && !conn);
			}
			// When reconnecting fails, the error is shown and Application.Exit is requested. False
			// is still returned, so the calling method returns its own failure value.
			if (!conn)
			{
				Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.dmConnectLost, exStr);
				Application.Exit();
			}

			return conn;
		}

		/// <summary>
		/// Each call gets a new DataSet and a tick-based table name, so results never mix with
		/// earlier calls. Errors show a window and give null.
		/// </summary>
		public DataTable ExecQry(string SqlStr, params object[] args)
		{
			string alias;
			DataSet ds;
			lock (this)
			{
				alias = DateTime.Now.Ticks.ToString();
				ds = new DataSet();
			}

			if (ExecQry(ds, alias, SqlStr, true, args)) return ds.Tables[alias];
			else return null;
		}
		/// <summary>
		/// The caller picks the error handling. With ThrowException a DbException, or for PG its
		/// inner exception, propagates instead of null being returned.
		/// </summary>
		public DataTable ExecQry(ExceptionAction isExcept, string query, params object[] args)
		{
			string alias;
			DataSet ds;
			lock (this)
			{
				alias = DateTime.Now.Ticks.ToString();
				ds = new DataSet();
			}

			return (ExecQryCommon(ds, alias, query, true, isExcept, args) ? ds.Tables[alias] : null);
		}
		/// <summary>
		/// Silent variant: errors give null without a window, and isCursor controls the wait
		/// cursor.
		/// </summary>
		public DataTable ExecQryNE(string SqlStr, bool isCursor, params object[] args)
		{
			string alias;
			DataSet ds;
			lock (this)
			{
				alias = DateTime.Now.Ticks.ToString();
				ds = new DataSet();
			}

			if (ExecQryNE(ds, alias, SqlStr, isCursor, args)) return ds.Tables[alias];
			else return null;
		}
		/// <summary>
		/// Silent variant without the wait cursor.
		/// </summary>
		public DataTable ExecQryNE(string SqlStr, params object[] args)
		{
			string alias;
			DataSet ds;
			lock (this)
			{
				alias = DateTime.Now.Ticks.ToString();
				ds = new DataSet();
			}

			if (ExecQryNE(ds, alias, SqlStr, false, args)) return ds.Tables[alias];
			else return null;
		}

		/// <summary>
		/// Bool overloads win overload resolution, so a call whose first format argument is a bool
		/// binds to the isCursor overload instead of this one.
		/// </summary>
		public bool ExecQry(DataSet DS, string Alias, string SqlStr, params object[] args)
		{
			return ExecQry(DS, Alias, SqlStr, isCursor: true, isExcept: true, args: args);
		}

		/// <summary>
		/// Silent variant: errors give false with no window, but the wait cursor is still shown.
		/// </summary>
		public bool ExecQryNE(DataSet DS, string Alias, string SqlStr, params object[] args)
		{
			return ExecQry(DS, Alias, SqlStr, isCursor: true, isExcept: false, args: args);
		}

		public bool ExecQry(DataSet DS, string Alias, string SqlStr, bool isCursor, bool isExcept, params object[] args)
		{
			return ExecQryCommon(DS, Alias, SqlStr, isCursor, (isExcept ? ExceptionAction.ShowWindow : ExceptionAction.FullIgnor), args);
		}

		public bool ExecQry(DataSet DS, string Alias, string SqlStr, bool isCursor, params object[] args)
		{
			return ExecQry(DS, Alias, SqlStr, isCursor, true, args);
		}
		public bool ExecQryNE(DataSet DS, string Alias, string SqlStr, bool isCursor, params object[] args)
		{
			return ExecQry(DS, Alias, SqlStr, isCursor, false, args);
		}

		/// <summary>
		/// Central select path: the query is formatted, filled into DBDS under lock(this), then
		/// copied into DS under Alias. Only DbException goes through isExcept; other exceptions,
		/// including a format error in SqlStr, reach the caller.
		/// </summary>
		public bool ExecQryCommon(DataSet DS, string Alias, string SqlStr, bool isCursor, ExceptionAction isExcept, params object[] args)
		{
			// TestConnect has already reported a connection it could not restore, so this returns
			// false whatever isExcept says.
			if (!TestConnect()) return false;

			string qry = SqlStr;

			// String.Format runs only when arguments are given. A query without args may therefore
			// hold literal braces, while with args any SQL braces must be doubled.
			if (args != null && args.Length > 0) qry = MainVar.MakeArcQ(String.Format(SqlStr, args));
			else qry = MainVar.MakeArcQ(qry);

			Cursor c = null;

			try
			{
				if (isCursor)
				{
					// The previous cursor is saved so the finally block can restore it after an
					// exception too.
					c = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor;
				}

				lock (this)
				{
					// Reset empties the staging DataSet, so Fill creates the Alias table with the
					// new query's schema instead of merging into old columns.
					DBDS.Reset();
					DBAdap.SelectCommand.CommandText = qry;
					((System.Data.Common.DbDataAdapter)DBAdap).Fill(DBDS, Alias);

					// DS may be null when only success matters. An Alias table already in DS is
					// cleared and reloaded, so the same DataTable object and any bindings to it
					// survive repeated calls; a missing one gets a clone of the filled schema.
					if (DS != null)
					{
						if (!DS.Tables.Contains(Alias))
						{
							DS.Tables.Add(DBDS.Tables[Alias].Clone());
						}
						else DS.Tables[Alias].Clear();

						DS.Tables[Alias].Load(DBDS.Tables[Alias].CreateDataReader());
					}
				}
				return true;
			}
			catch (System.Data.Common.DbException ex)
			{
				switch (isExcept)
				{
					case ExceptionAction.ShowWindow:
						// For PG the inner exception's message is shown when there is one, as in
						// the other handlers of this class.
						string exMes = (MainVar.cDB_TYPE == "PG" && ex.InnerException != null ? ex.InnerException.Message : ex.Message);
						Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.dmNoExecSQL, "SqlStr: " + qry + "\r\nError: " + exMes);
						break;
					case ExceptionAction.ThrowException:
						throw (MainVar.cDB_TYPE == "PG" && ex.InnerException != null ? ex.InnerException : ex);
				}
				// FullIgnor and ShowWindow both end here with false.
				return false;
			}
			finally
			{
				if (isCursor) Cursor.Current = c;
			}
		}

		/// <summary>
		/// Loads stored template SqlNum for the current DB type and formats it with args there.
		/// ExecQry then runs it with no args, so no second String.Format is applied.
		/// </summary>
		public bool ExecQryN(DataSet DS, string Alias, int SqlNum, params object[] args)
		{
			string qry = GetSQL(SqlNum, args);
			return ExecQry(DS, Alias, qry);
		}

		/// <summary>
		/// Only the first row is read, into a case-insensitive map of column name to value. No row
		/// or a failed query gives an empty map, and duplicate column names make Add throw.
		/// </summary>
		public Dictionary<string, object> GetDictionary(string SqlStr)
		{
			IDataReader R = Select(SqlStr);

			StringComparer comparator = StringComparer.OrdinalIgnoreCase;
			Dictionary<string, object> res = new Dictionary<string, object>(comparator);
			if (R == null) return res;
			if (R.Read())
			{
				for (int i = 0; i < R.FieldCount; i++)
					res.Add(R.GetName(i), R.GetValue(i));
			}
			R.Close();

			return res;
		}

		/// <summary>
		/// Возвращает значение из таблицы по запросу SQL
		/// </summary>
		/// <param name="SqlStr">запрос SQL</param>
		/// <returns>Строка с результатом запроса, или пустая строка в случае ошибки</returns>
		public string GetString(string SqlStr, params object[] args)
		{
			return GetString(true, SqlStr, args);
		}
		/// <summary>
		/// The scalar is turned into text with ToString, so NULL becomes an empty string. With no
		/// row at all ExecuteScalar returns null, ToString throws, and the call ends in the catch
		/// block, shown as an error when showerrors is set.
		/// </summary>
		public string GetString(bool showerrors, string SqlStr, params object[] args)
		{
			if (!TestConnect()) return "";

			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					return DBAdap.SelectCommand.ExecuteScalar().ToString();
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					// The message holds the command text after formatting and MakeArcQ, which is
					// the text that actually ran.
					if (showerrors) Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetString!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return "";
				}
			}
		}
		/// <summary>
		/// Возвращает значение из таблицы по запросу SQL, без обработки ошибок.
		/// </summary>
		/// <param name="SqlStr">запрос SQL</param>
		/// <returns>Строка с результатом запроса, или пустая строка в случае ошибки</returns>
		public string GetStringNE(string SqlStr, params object[] args)
		{
			// Unlike GetString, no row and NULL both give an empty string without passing through
			// the catch block, and failures never show a window.
			if (!TestConnect()) return "";

			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					object obj = DBAdap.SelectCommand.ExecuteScalar();
					if (obj == null || obj is DBNull) return String.Empty;

					return obj.ToString();
				}
				catch
				{
					return String.Empty;
				}
			}
		}

		/// <summary>
		/// Возвращает значение из таблицы по запросу SQL
		/// </summary>
		/// <param name="SqlStr">запрос SQL</param>
		/// <returns>object: Результат запроса, или null в случае ошибки</returns>
		public object GetObject(string SqlStr, params object[] args)
		{
			// Whether errors are shown comes from the isService configuration value, true when it
			// is unset.
			return GetObject((bool)MainVar.GetConfigValue("isService", true), SqlStr, args);
		}

		/// <summary>
		/// Возвращает значение из таблицы по запросу SQL
		/// </summary>
		/// <param name="SqlStr">запрос SQL</param>
		/// <returns>object: Результат запроса, или null в случае ошибки</returns>
		public object GetObject(bool showErrors, string SqlStr, params object[] args)
		{
			// Returns the raw provider value: DBNull for a NULL column, null when no row comes
			// back, and null after an error.
			if (!TestConnect()) return null;

			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					return DBAdap.SelectCommand.ExecuteScalar();
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					if (showErrors) Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetObject!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return null;
				}
			}
		}

		/// <summary>
		/// Возвращает значение из таблицы по запросу SQL. Все исключения пробрасываются наверх.
		/// </summary>
		/// <param name="SqlStr">запрос SQL</param>
		/// <returns>Результат запроса</returns>
		public object GetObjectEx(string SqlStr, params object[] args)
		{
			// There is no catch, so a failed query throws; only a connection that TestConnect
			// cannot restore returns null.
			if (!TestConnect()) return null;

			lock (this)
			{
				DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
				return DBAdap.SelectCommand.ExecuteScalar();
			}
		}
		/// <summary>
		/// Проверка существования записи по заданному запросу
		/// </summary>
		/// <param name="SqlStr">запрос SQL на проверку существования записи</param>
		/// <returns>true - в случае найденной записи, false - в случае отсутствия записи, или ошибки</returns>
		public bool Exists(string SqlStr, params object[] args)
		{
			// The user query becomes the argument of an EXISTS, so it needs no count of its own;
			// MainVar.OraDual is inserted after count(*).
			if (!TestConnect()) return false;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format("SELECT count(*){0} WHERE exists ({1})", MainVar.OraDual, String.Format(SqlStr, args)));
					// Only PG, MS and ORA types run the check; every other type returns false
					// without executing anything.
					if (MainVar.cDB_TYPE != "PG" && MainVar.cDB_TYPE != "MS" && !MainVar.cDB_TYPE.StartsWith("ORA"))
					{
						return false;
					}
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch
				{
					return false;
				}
			}

			if (res == null || res.ToString() == "") return false;
			return int.Parse(res.ToString()) > 0;
		}
		/// <summary>
		/// Получение целого числа из базы данных по заданному SQL запросу с обработкой ошибок
		/// </summary>
		/// <param name="SqlStr">запрос на получение целого числа</param>
		/// <returns>int: нормальный результат или -1 в случае ошибки</returns>
		public int GetNumber(string SqlStr, params object[] args)
		{
			// -1 stands for an error, so a query whose real result is -1 looks the same.
			if (!TestConnect()) return -1;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetNumber!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return -1;
				}
			}
			// NULL or no row gives 0. Otherwise a dot becomes a comma and int.Parse runs in the
			// current culture outside the try, so a fractional value such as 3.5 throws to the
			// caller instead of giving -1.
			if (res == null || res.ToString() == "") return 0;
			else return int.Parse(res.ToString().Replace('.', ','));
		}
		/// <summary>
		/// Получение целого числа из базы данных по заданному SQL запросу без обработки ошибок
		/// </summary>
		/// <param name="SqlStr">запрос на получение целого числа</param>
		/// <returns>int: нормальный результат или int.MinVal в случае ошибки</returns>
		public int GetNumberNE(string SqlStr, params object[] args)
		{
			// int.MinValue marks every failure: no connection, a query error, no row, NULL, or
			// text that does not parse.
			if (!TestConnect()) return int.MinValue;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch
				{
					return int.MinValue;
				}
			}

			int r;
			// NumberStyles.Any with the invariant culture accepts a decimal point only when the
			// fraction is zero. '42.0' gives 42, while '42.5' or NULL (empty text) gives
			// int.MinValue.
			if (res == null || !int.TryParse(res.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out r)) return int.MinValue;
			else return r;
		}
		public long GetLongNE(string SqlStr, params object[] args)
		{
			// Same contract as GetNumberNE, with long.MinValue as the failure value.
			if (!TestConnect()) return long.MinValue;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch
				{
					return long.MinValue;
				}
			}

			long r;
			if (res == null || !long.TryParse(res.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out r)) return long.MinValue;
			else return r;
		}

		/// <summary>
		/// With inIsManual the raw GetNumberNE result goes back, int.MinValue on failure included.
		/// Otherwise a failure becomes an exception carrying the no-connection resource text.
		/// </summary>
		public int GetNumberBis(string SqlStr, bool inIsManual, params object[] args)
		{
			int Result;

			Result = GetNumberNE(SqlStr, args);
			if (inIsManual)
			{
				return Result;
			}
			if (Result == int.MinValue)
			{
				throw new Exception(Properties.CommonResource.dmNoDBConnecting);
			}

			return Result;
		}
		/// <summary>
		/// Получение числа с плавающей точкой из базы данных по указанному SQL запросу
		/// </summary>
		/// <param name="SqlStr">запрос на получение числа с плавающей точкой</param>
		/// <returns>float: результат или -1 в случае ошибки</returns>
		public float GetFloat(string SqlStr, params object[] args)
		{
			// -1 on error and 0 for NULL or no row. float.Parse uses the current culture and runs
			// outside the try.
			if (!TestConnect()) return -1;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetFloat!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return -1;
				}
			}
			if (res == null || res.ToString() == "") return 0;
			else return float.Parse(res.ToString());
		}
		/// <summary>
		/// Получение числа с плавающей точкой из базы данных по указанному SQL запросу
		/// </summary>
		/// <param name="SqlStr">запрос</param>
		/// <returns>double: результат или -1 в случае ошибки</returns>
		public double GetDouble(string SqlStr, params object[] args)
		{
			// -1 for a lost connection or a query error, 0 for NULL or no row.
			if (!TestConnect()) return -1;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetDouble!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return -1;
				}
			}


			if (res == null || res.ToString() == "") return 0;
			else
			{
				// The current culture is cloned with a dot as decimal separator, and commas in the
				// text become dots. '12,5' and '12.5' both give 12.5, and the old culture is
				// restored in finally even when parsing throws.
				CultureInfo lOldCulture = Thread.CurrentThread.CurrentCulture;
				CultureInfo lNewCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
				lNewCulture.NumberFormat.NumberDecimalSeparator = ".";
				Thread.CurrentThread.CurrentCulture = lNewCulture;

				try
				{
					return double.Parse(res.ToString().Replace(',', '.'));
				}
				finally
				{
					Thread.CurrentThread.CurrentCulture = lOldCulture;
				}
			}
		}
		/// <summary>
		/// Получение числа с плавающей точкой из базы данных по указанному SQL запросу
		/// </summary>
		/// <param name="SqlStr">запрос</param>
		/// <returns>double: результат или NaN в случае ошибки</returns>
		public double GetDoubleV2(string SqlStr, params object[] args)
		{
			// Failure values differ by cause: -1 for a lost connection, NaN for a query error,
			// negative infinity for NULL or no row.
			if (!TestConnect()) return -1;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetDouble!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return double.NaN;
				}
			}
			// Commas become dots and parsing uses the invariant culture, so '1,25' gives 1.25;
			// unparsable text throws to the caller.
			if (res == null || res.ToString() == "") return double.NegativeInfinity;
			else return double.Parse(res.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
		}

		public double GetDoubleNE(string SqlStr, params object[] args)
		{
			// -1 for a lost connection or a query error; NULL, no row or unparsable text gives
			// 0.0.
			if (!TestConnect()) return -1;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch
				{
					return -1;
				}
			}
			double r;
			if (res == null || !double.TryParse(res.ToString().Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out r)) return 0.0;
			else return r;
		}

		public double GetDoubleNEv2(string SqlStr, params object[] args)
		{
			// Every failure, NULL and unparsable text included, gives NaN, so callers test with
			// double.IsNaN.
			if (!TestConnect()) return double.NaN;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch
				{
					return double.NaN;
				}
			}
			double r;
			if (res == null || !double.TryParse(res.ToString().Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out r)) return double.NaN;
			else return r;
		}

		/// <summary>
		/// Получение даты и времени из базы данных по указанному SQL запросу
		/// </summary>
		/// <param name="SqlStr">запрос</param>
		/// <returns>DateTime: результат или DateTime.MinValue в случае ошибки</returns>
		public DateTime GetDateTime(string SqlStr, params object[] args)
		{
			// A DateTime from the provider comes back directly. Other values go through
			// DateTime.Parse in the current culture after the lock, so unparsable text throws to
			// the caller. NULL or no row gives DateTime.MinValue.
			if (!TestConnect()) return DateTime.MinValue;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					res = DBAdap.SelectCommand.ExecuteScalar();
					if (res is DateTime) return (DateTime)res;
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetDateTime!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return DateTime.MinValue;
				}
			}

			if (res == null || res.ToString() == "") return DateTime.MinValue;
			else return DateTime.Parse(res.ToString());
		}

		public DateTime GetDateTimeNE(string SqlStr, params object[] args)
		{
			// Every failure gives DateTime.MinValue, including text that TryParse in the current
			// culture rejects.
			if (!TestConnect()) return DateTime.MinValue;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = MainVar.MakeArcQ(String.Format(SqlStr, args));
					res = DBAdap.SelectCommand.ExecuteScalar();
					if (res is DateTime) return (DateTime)res;
				}
				catch
				{
					return DateTime.MinValue;
				}
			}
			DateTime r;
			if (res == null || !DateTime.TryParse(res.ToString(), out r)) return DateTime.MinValue;
			else return r;
		}
		/// <summary>
		/// Получение максимального целого числа для поля таблицы из базы данных
		/// </summary>
		/// <param name="Field">поле</param>
		/// <param name="Tab">таблица</param>
		/// <returns>int: результат или -1 в случае ошибки</returns>
		public int GetMaxInt(string Field, string Tab)
		{
			// Returns one more than the largest positive value of Field in Tab; both names are
			// spliced into the SQL text. Values 0, 3 and 7 give 8; an empty table or only
			// non-positive values give 1 through coalesce. -1 means an error.
			if (!TestConnect()) return -1;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = "select coalesce(max(" + Field + "), 0)+1 as t from " + Tab + " where " + Field + ">0";
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetMaxInt!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return -1;
				}
			}
			// An empty text covers a NULL result and also gives 1.
			if (res.ToString() == "") return 1;
			else return int.Parse(res.ToString());
		}
		/// <summary>
		/// Получение максимального целого числа для поля таблицы из базы данных
		/// </summary>
		/// <param name="Field">поле</param>
		/// <param name="Tab">таблица</param>
		/// <returns>long: результат или -1 в случае ошибки</returns>
		public long GetMaxLong(string Field, string Tab)
		{
			if (!TestConnect()) return -1;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = "select coalesce(max(" + Field + "), 0)+1 as t from " + Tab + " where " + Field + ">0";
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetMaxInt!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return -1;
				}
			}
			if (res.ToString() == "") return 1;
			else return long.Parse(res.ToString());
		}
		/// <summary>
		/// Получение максимального целого числа для поля таблицы из базы данных с учетом ограничителя для поля.
		/// </summary>
		/// <param name="Field">поле</param>
		/// <param name="Tab">таблица</param>
		/// <param name="Limit">ограничитель</param>
		/// <returns>int: результат или -1 в случае ошибки</returns>
		public int GetMaxIntLimit(string Field, string Tab, int Limit)
		{
			// Only values strictly between 0 and Limit count. With Limit 1000, values 5, 999 and
			// 1500 give 1000, so the result can equal Limit.
			if (!TestConnect()) return -1;

			object res;
			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = "select coalesce(max(" + Field + "), 0)+1 as t from " + Tab + " where " + Field + ">0 and " + Field + "<" + Limit.ToString();
					res = DBAdap.SelectCommand.ExecuteScalar();
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetMaxInt!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return -1;
				}
			}
			if (res.ToString() == "") return 1;
			else return int.Parse(res.ToString());
		}

		/// <summary>
		/// Выполнение процедуры, запросов и функций
		/// </summary>
		/// <param name="SqlRef">Метод, который необходимо запустить</param>
		/// <param name="args">параметры для заданного метода</param>
		/// <returns>Результат вызова метода или пустая строка в случае ошибки</returns>
		public string ExecProc(int SqlRef, params object[] args)
		{
			return ExecProc(true, SqlRef, args);
		}
		/// <summary>
		/// Runs a numbered operation through a dispatcher statement stored in sqlqry under sql_id 0
		/// for the current DB type. It returns the dispatcher's text result, "NO" when the
		/// connection is lost or the call fails, or "Proc not found!" when no dispatcher exists.
		/// </summary>
		public string ExecProc(bool showerrors, int SqlRef, params object[] args)
		{
			if (!TestConnect()) return "NO";
			Cursor c = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// GetString shows an error and returns an empty string on failure, which is then
				// read as a missing dispatcher.
				string qry = GetString("select sql_str from sqlqry where sql_id=0 and sql_type='{0:G}'", MainVar.cDB_TYPE);
				if (qry == "") return "Proc not found!"; // процедуры не описаны для текущего физического типа БД

				// Arguments are packed into one string of braced values: null arguments are
				// skipped and empty strings become {null}. 5, "", null, "ab" gives {5}{null}{ab}.
				string pars = "";
				foreach (object s in args)
				{
					if (s != null)
					{
						if (s.ToString() == "") pars += "{null}";
						else pars += "{" + (s != null ? s.ToString() : null) + "}";
					}
				}

				// A dispatcher containing 'select' in any letter case is used as a format
				// template: {0} gets SqlRef and {1} the packed arguments, with quotes doubled for
				// a SQL literal.
				if (qry.ToLower().IndexOf("select") != -1)
				{
					return GetString(showerrors, qry, SqlRef, pars.Replace("'", "''"));
				}

				lock (this)
				{
					// Otherwise it runs as a stored procedure with inputs sql_ref and params and a
					// 1000-character output res, whose value is returned. Parameters are cleared
					// first because StoredProc is reused between calls.
					StoredProc.CommandText = qry;
					StoredProc.Parameters.Clear();
					// ORA gets Oracle parameter types; every other DB type gets OLE DB ones.
					if (MainVar.cDB_TYPE == "ORA")
					{
						StoredProc.Parameters.Add(new OracleParameter("sql_ref", OracleDbType.Int32));
						StoredProc.Parameters.Add(new OracleParameter("params", OracleDbType.Varchar2, 1000));
						StoredProc.Parameters.Add(new OracleParameter("res", OracleDbType.Varchar2, 1000, ParameterDirection.Output, false, 0, 0, null, DataRowVersion.Default, null));
					}
					else
					{
						StoredProc.Parameters.Add(new OleDbParameter("sql_ref", OleDbType.Integer));
						StoredProc.Parameters.Add(new OleDbParameter("params", OleDbType.VarChar, 1000));
						StoredProc.Parameters.Add(new OleDbParameter("res", OleDbType.VarChar, 1000, ParameterDirection.Output, false, 0, 0, null, DataRowVersion.Default, null));
					}
					((System.Data.Common.DbCommand)StoredProc).Parameters["sql_ref"].Value = SqlRef;
					((System.Data.Common.DbCommand)StoredProc).Parameters["params"].Value = pars;
					StoredProc.UpdatedRowSource = UpdateRowSource.None;
					try
					{
						StoredProc.ExecuteNonQuery();
						string s = ((System.Data.Common.DbCommand)StoredProc).Parameters["res"].Value.ToString();
						return s;
					}
					catch (Exception e)
					{
						string exMes = (MainVar.cDB_TYPE == "PG" && e.InnerException != null ? e.InnerException.Message : e.Message);
						if (showerrors) Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " ExecProc!", "SqlStr: " + qry + "\r\nError: " + exMes);
						return "NO";
					}
				}
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
			finally
			{
				// The wait cursor set above is put back on every path.
				Cursor.Current = c;
			}
		}
		/// <summary>
		/// Casts the SQL enum value to its number; errors are shown.
		/// </summary>
		public string ExecProc(SQL SqlRef, params object[] args)
		{
			int sqlRef = (int)SqlRef;
			return ExecProc(sqlRef, args);
		}

		/// <summary>
		/// Выполнение SQL запроса, не возвращающего результат, без обработки ошибок
		/// </summary>
		/// <param name="SqlStr">текст запроса</param>
		/// <returns>bool: true - запрос выполнен, false - ошибка</returns>
		public bool ExecCommandNE(string SqlStr, params object[] args)
		{
			// Passing false makes ExecCommand rethrow a failed statement to the caller instead of
			// showing a window; only a lost connection gives false.
			return ExecCommand(false, SqlStr, args);
		}
		/// <summary>
		/// Выполнение SQL запроса, не возвращающего результат
		/// </summary>
		/// <param name="SqlStr">текст запроса</param>
		/// <returns>bool: true - запрос выполнен, false - ошибка</returns>
		public bool ExecCommand(string SqlStr, params object[] args)
		{
			return ExecCommand(true, SqlStr, args);
		}
		/// <summary>
		/// With showError the failure is shown and false returned; without it the exception is
		/// rethrown, for PG its inner one. It runs on NonQryComm, so it joins a transaction begun
		/// by StartTransaction.
		/// </summary>
		public bool ExecCommand(bool showError, string SqlStr, params object[] args)
		{
			if (!TestConnect()) return false;

			string qry = "";
			// Without args the text is used as given, so literal braces survive; with args they
			// must be doubled.
			if (args.Length == 0) qry = SqlStr;
			else qry = String.Format(SqlStr, args);
			FormatSql(ref qry);

			Cursor c = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				lock (this)
				{
					// The shared MainVar timeout is applied on every call.
					NonQryComm.CommandTimeout = MainVar.CommandTimeout;
					NonQryComm.CommandText = qry;
					NonQryComm.ExecuteNonQuery();
					if (qry.Length > 1000000)
					{
						// Добиваем EoN
						NonQryComm.CommandText = "select 1";
						NonQryComm.ExecuteNonQuery();
					}
				}
				return true;
			}
			catch (System.Exception x)
			{
				if (showError)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " ExecCommand!", "SqlStr: " + qry + "\r\nError: " + exMes);
				}
				else throw (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException : x);
				return false;
			}
			finally
			{
				Cursor.Current = c;
			}
		}

		/// <summary>
		/// Returns the affected-row count from ExecuteNonQuery. -1 marks a lost connection or a
		/// failure, whose message goes to LastError with no window. Providers commonly also return
		/// -1 for statements other than INSERT, UPDATE and DELETE.
		/// </summary>
		public int ExecCommandCnt(string SqlStr, params object[] args)
		{
			int res = -1;
			if (!TestConnect()) return res;

			string qry = String.Format(SqlStr, args);
			FormatSql(ref qry);

			try
			{
				lock (this)
				{
					NonQryComm.CommandTimeout = MainVar.CommandTimeout;
					NonQryComm.CommandText = qry;
					res = NonQryComm.ExecuteNonQuery();
					NonQryComm.CommandText = null;
				}
				return res;
			}
			catch (System.Exception x)
			{
				string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
				LastError = exMes;
				return res;
			}
		}

		/// <summary>
		/// Every text command passes through MakeArcQ. For ORA carriage returns are also removed,
		/// so CRLF line breaks become bare LF.
		/// </summary>
		private void FormatSql(ref string sql)
		{
			sql = MainVar.MakeArcQ(sql);
			if (MainVar.cDB_TYPE == "ORA") sql = sql.Replace("\r", "");
		}

		/// <summary>
		/// Maps an empty string to the SQL keyword null for splicing into query text; any other
		/// value passes through unchanged.
		/// </summary>
		public string CheckNull(string dt)
		{
			if (dt == "") return "null";
			else return dt;
		}

		/// <summary>
		/// Получение SQL запроса по его ID с учетом заменяемых полей и текущей СУБД
		/// </summary>
		/// <param name="sql_ind">ID SQL запроса</param>
		/// <param name="args">Значения заменяемых полей</param>
		/// <returns>string: SQL запрос</returns>
		public string GetSQL(int sql_ind, params object[] args)
		{
			// Looks up template sql_ind for the current DB type in sqlqry and applies
			// String.Format with args, so stored braces must be doubled unless they are
			// placeholders. A missing template shows an error and gives an empty string, as does a
			// NULL template.
			if (!TestConnect()) return "";

			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = "select sql_str from sqlqry where sql_id=" + sql_ind.ToString() + " and sql_type='" + MainVar.cDB_TYPE + "'";
					object pr = DBAdap.SelectCommand.ExecuteScalar();
					if (pr != null)
					{
						return String.Format(pr.ToString(), args);
					}
					else
					{
						Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.dmSQLNotFound + sql_ind.ToString(), "");
						return "";
					}
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetSQL!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return "";
				}
			}
		}
		/// <summary>
		/// Получение SQL запроса по его ID с учетом текущей СУБД
		/// </summary>
		/// <param name="sql_ind">ID SQL запроса</param>
		/// <returns>string: SQL запрос</returns>
		public string GetSQL(int sql_ind)
		{
			// Same lookup without formatting, so the template keeps its placeholders for the
			// caller to fill.
			if (!TestConnect()) return "";

			lock (this)
			{
				try
				{
					DBAdap.SelectCommand.CommandText = "select sql_str from sqlqry where sql_id=" + sql_ind.ToString() + " and sql_type='" + MainVar.cDB_TYPE + "'";
					object pr = DBAdap.SelectCommand.ExecuteScalar();
					if (pr != null)
					{
						return pr.ToString();
					}
					else
					{
						Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.dmSQLNotFound + sql_ind.ToString(), "");
						return "";
					}
				}
				catch (Exception x)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " GetSQL!", "SqlStr: " + DBAdap.SelectCommand.CommandText + "\r\nError: " + exMes);
					return "";
				}
			}
		}

		/// <summary>
		/// Doubles single quotes so the value can sit inside a quoted SQL literal; null stays null.
		/// </summary>
		private static string EscapeSqlString(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Reads Val for ParamName from t_SysParam. A missing row gives null, a NULL value an empty
		/// string, and a query error throws.
		/// </summary>
		public string GetParamStr(string ParamName)
		{
			object obj = GetObjectEx("select Val from t_SysParam where ParamName='{0:S}'", EscapeSqlString(ParamName));
			if (obj == null) return null;
			else return obj.ToString();
		}

		/// <summary>
		/// Создает новое соединения для работы с БД исходя из типа подключения
		/// </summary>
		/// <param name="conStr">Строка подключения</param>
		/// <returns>Новое подключение</returns>
		public static IDbConnection getNewDbConnection(string conStr)
		{
			// Picks the connection class from MainVar.cDB_TYPE, with MS and unknown types getting
			// OLE DB; the connection is not opened.
			if (MainVar.cDB_TYPE == "PG")
			{
				return new NpgsqlConnection(conStr);
			}
			else if (MainVar.cDB_TYPE == "ORA")
			{
				return new OracleConnection(conStr);
			}
			else if (MainVar.cDB_TYPE == "MYSQL")
			{
				return new MySqlConnection(conStr);
			}
			else return new OleDbConnection(conStr);
		}

		/// <summary>
		/// Same choice for an explicitly given type, independent of the configured one.
		/// </summary>
		public static IDbConnection getNewDbConnectionByType(string dbType, string conStr)
		{
			if (dbType == "PG") return new NpgsqlConnection(conStr);
			else if (dbType == "ORA") return new OracleConnection(conStr);
			else if (dbType == "MYSQL") return new MySqlConnection(conStr);
			else return new OleDbConnection(conStr);
		}

		/// <summary>
		/// Создает новую команду для работы с БД исходя из типа подключения
		/// </summary>
		/// <param name="query">SQL-запрос</param>
		/// <param name="con">Подключение</param>
		/// <returns>Новая команда</returns>
		public static IDbCommand getNewDbCommand(string query, IDbConnection con)
		{
			// Only the PG branch passes the query through MakeArcQ. con must be of the matching
			// provider class, or the cast throws InvalidCastException.
			if (MainVar.cDB_TYPE == "PG") return new NpgsqlCommand(MainVar.MakeArcQ(query), (NpgsqlConnection)con);
			else if (MainVar.cDB_TYPE == "ORA") return new OracleCommand(query, (OracleConnection)con);
			else if (MainVar.cDB_TYPE == "MYSQL") return new MySqlCommand(query, (MySqlConnection)con);
			else return new OleDbCommand(query, (OleDbConnection)con);
		}

		/// <summary>
		/// Same as above, with dbType in place of MainVar.cDB_TYPE.
		/// </summary>
		public static IDbCommand getNewDbCommand(string query, IDbConnection con, string dbType)
		{
			if (dbType == "PG") return new NpgsqlCommand(MainVar.MakeArcQ(query), (NpgsqlConnection)con);
			else if (dbType == "ORA") return new OracleCommand(query, (OracleConnection)con);
			else if (dbType == "MYSQL") return new MySqlCommand(query, (MySqlConnection)con);
			else return new OleDbCommand(query, (OleDbConnection)con);
		}

		/// <summary>
		/// Создает новую команду для работы с БД исходя из типа подключения
		/// </summary>
		/// <returns>Новая команда</returns>
		public static IDbCommand getNewDbCommand()
		{
			// Creates an unbound command with no text for the configured provider.
			if (MainVar.cDB_TYPE == "PG") return new NpgsqlCommand();
			else if (MainVar.cDB_TYPE == "ORA") return new OracleCommand();
			else if (MainVar.cDB_TYPE == "MYSQL") return new MySqlCommand();
			else return new OleDbCommand();
		}

		/// <summary>
		/// Always returns a DataSet. After an error, which is shown, the alias table may be
		/// missing, so callers check Tables.Contains(alias).
		/// </summary>
		public DataSet Exec(string alias, string sql, params object[] args)
		{
			DataSet DS = new DataSet();
			ExecQry(DS, alias, sql, args);
			return DS;
		}

		public IDataReader Select(string query)
		{
			return Select(query, true);
		}

		/// <summary>
		/// Any exception from Select, a failed query included, becomes null.
		/// </summary>
		public IDataReader SelectNE(string query)
		{
			try
			{
				return Select(query, false);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Builds its own command on DBCon, so the shared commands and their transaction are not
		/// used. Rows are loaded into a DataTable and a reader over that table is returned, so
		/// reading it needs no database access and leaves the connection free. With showError
		/// false, failures are rethrown instead of shown.
		/// </summary>
		public IDataReader Select(string query, bool showError)
		{
			if (!TestConnect()) return null;

			lock (this)
			{
				IDbCommand command = getNewDbCommand(query, DBCon);
				command.CommandTimeout = MainVar.CommandTimeout;

				try
				{
					using (IDataReader DR = command.ExecuteReader())
					{
						DataTable DT = new DataTable();
						DT.Load(DR);
						return DT.CreateDataReader();
					}
				}
				catch (Exception ex)
				{
					if (showError)
					{
						string exMes = (MainVar.cDB_TYPE == "PG" && ex.InnerException != null ? ex.InnerException.Message : ex.Message);
						Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cError + " Select!", "SqlStr: " + query + "\r\nError: " + exMes);
					}
					else throw (MainVar.cDB_TYPE == "PG" && ex.InnerException != null ? ex.InnerException : ex);
					return null;
				}

			}
		}

		/// <summary>
		/// Calls fUpdate_Gr30 through MainVar.MakeExecSQL with idFider and both times in
		/// MainVar.cDTime format. With showError false, ExecCommand rethrows and this catch
		/// rethrows again, for PG the inner exception.
		/// </summary>
		public void CopyGrToGr30(int idFider, DateTime dtStart, DateTime dtEnd, bool showError = true)
		{
			Cursor c = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				ExecCommand(showError, MainVar.MakeExecSQL("fUpdate_Gr30", idFider.ToString() + ", '" + dtStart.ToString(MainVar.cDTime) + "', '" + dtEnd.ToString(MainVar.cDTime) + "'"));
			}
			catch (Exception x)
			{
				if (showError)
				{
					string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
					Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.dmDGr30Error, exMes);
				}
				else throw (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException : x);
			}
			finally
			{
				Cursor.Current = c;
			}

		}

		public void CopyGrToGr30(int idFider, DateTime dtStart)
		{
			Cursor c = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// The end is the start of the day after the newest d_gr row for this idFider; a
				// newest dt at 14:30 gives midnight of the next day. With no rows GetDateTime
				// gives DateTime.MinValue and nothing runs. This overload formats dates with
				// MainVar.cDT.
				DateTime dtEnd = GetDateTime("select max(dt) from d_gr where idfiders={0}", idFider);
				if (dtEnd == DateTime.MinValue) return;
				dtEnd = dtEnd.Date.AddDays(1);
				ExecCommand(MainVar.MakeExecSQL("fUpdate_Gr30", idFider.ToString() + ", '" + dtStart.ToString(MainVar.cDT) + "', '" + dtEnd.ToString(MainVar.cDT) + "'"));
			}
			catch (Exception x)
			{
				string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
				Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.dmDGr30Error, exMes);
			}
			finally
			{
				Cursor.Current = c;
			}

		}

		public void CopyGrToGr30Time(int idFider, DateTime dtStart, DateTime dtEnd)
		{
			Cursor c = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// Like the first overload with both times in cDTime format, but errors are always
				// shown.
				ExecCommand(MainVar.MakeExecSQL("fUpdate_Gr30", idFider.ToString() + ", '" + dtStart.ToString(MainVar.cDTime) + "', '" + dtEnd.ToString(MainVar.cDTime) + "'"));
			}
			catch (Exception x)
			{
				string exMes = (MainVar.cDB_TYPE == "PG" && x.InnerException != null ? x.InnerException.Message : x.Message);
				Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.dmDGr30Error, exMes);
			}
			finally
			{
				Cursor.Current = c;
			}
		}

		/// <summary>
		/// Joins the first column of every row with commas on the client. Trim removes commas from
		/// both ends, so leading empty values vanish too. No rows or a failed query give an empty
		/// string.
		/// </summary>
		public string GetStrObjectListSlow(string sql, params object[] args)
		{
			System.Text.StringBuilder res = new System.Text.StringBuilder();
			IDataReader DR = Select(String.Format(sql, args));
			if (DR != null)
			{
				while (DR.Read())
				{
					res.Append(DR[0].ToString() + ",");
				}
				DR.Close();
			}
			return res.ToString().Trim(new char[] { ',' });
		}

		/// <summary>
		/// Builds the comma-joined list on the server in one round trip: string_agg for PG,
		/// STRING_AGG on MS 14.0 and later, and a FOR XML PATH with STUFF on older MS that strips
		/// the leading comma. ORA uses LISTAGG sorted by value. Other types run the formatted query
		/// unchanged, so only the first column of its first row comes back. Failures silently give
		/// an empty string.
		/// </summary>
		public string GetStrObjectList(string sql, params object[] args)
		{
			sql = String.Format(sql, args);

			switch (MainVar.cDB_TYPE)
			{
				case "PG":
					sql = "SELECT string_agg(x.val::text, ',') FROM (" + sql + ") x(val)";
					break;
				case "MS":
					if (sql.ToLower().Contains("order by")) return GetStrObjectListSlow(sql, args); // FOR XML PATH не работает при использовании ORDER BY
					if (MainVar.CompareVersion(MainVar.DBServerVers, "14.0") >= 0)
					{
						sql = "SELECT STRING_AGG(CAST(x.val AS varchar(max)), ',') FROM (" + sql + ") x(val)";
					}
					else
					{
						sql = "SELECT STUFF(( SELECT ',' + CAST(x.val AS varchar(max)) FROM (" + sql + ") x(val) FOR XML PATH(''), TYPE).value('.', 'varchar(max)'), 1, 1, '')";
					}
					break;
				case "ORA":
					sql = "SELECT LISTAGG(x.val, ',') WITHIN GROUP (ORDER BY x.val) FROM (" + sql + ") x";
					break;
			}
			return GetStringNE(sql);
		}

		/// <summary>
		/// Loads node-type icons from sp_TypeNode, except METER, into il under their TypeDenom key,
		/// replacing an image with that key. With MainVar.UseBacklightInTree a copy with alinkblue
		/// drawn at (0,12) in a 42 by 42 box is also added under key plus _CHK.
		/// </summary>
		public void LoadTreeImg(ImageList il)
		{
			Image eLinkImage = MainVar.ilConfTree.Images["alinkblue"];

			DataSet DS = new DataSet();
			ExecQry(DS, "img", "select * from sp_TypeNode where TypeDenom<>'METER'");
			foreach (DataRow r in DS.Tables["img"].Rows)
			{
				string s = r["TypePic"].ToString();
				if (s != "")
				{
					// TypePic holds hex byte pairs separated by one character, three characters
					// per byte except the last, so the count is Length / 3 + 1. A five-character
					// text such as 0A-1B gives two bytes. This matches the dash-separated output
					// of BitConverter.ToString.
					int n = s.Length / 3 + 1;
					byte[] b = new byte[n];
					for (int i = 0; i < n; i++) b[i] = byte.Parse(s.Substring(i * 3, 2), System.Globalization.NumberStyles.HexNumber);
					MemoryStream ms = new MemoryStream(b);
					string t = r["TypeDenom"].ToString();
					il.Images.RemoveByKey(t);
					Image image = Image.FromStream(ms);
					il.Images.Add(t, image);
					if (MainVar.UseBacklightInTree)
					{
						using (Graphics graph = Graphics.FromImage(image)) { graph.DrawImage(eLinkImage, 0, 12, 42, 42); }
						il.Images.Add(t + "_CHK", image);
					}
				}
			}
			return;
		}

		/// <summary>
		/// Picks the server clock query by Config.Instance.DB_TYPE. MS uses dbo.GETDATE_DB when
		/// MainVar.DB_VERS is set, not "0" and at least 5.0.0, else GETDATE(); ORA uses sysdate;
		/// every other type, MYSQL included, runs the PG form. Errors come from GetDateTime as
		/// DateTime.MinValue with a window.
		/// </summary>
		public DateTime GetDBDateTime()
		{
			string qry = "select now()::timestamp without time zone";
			if (Config.Instance.DB_TYPE == "MS")
			{
				if (MainVar.DB_VERS != "0" && !String.IsNullOrEmpty(MainVar.DB_VERS) && MainVar.CompareVersionDB("5.0.0") >= 0) qry = "select dbo.GETDATE_DB()";
				else qry = "select GETDATE()";
			}
			else if (Config.Instance.DB_TYPE == "ORA") qry = "select sysdate from dual";
			return GetDateTime(qry);
		}

		/// <summary>
		/// Returns whether bit maskNum, counted from 1, is set in the master key data stored in
		/// t_sysparam, and only while that data is fresh. Failures set error in uk, en or ru by
		/// Config.Instance.activeLanguage, which falls back to en when it cannot be read. Other
		/// languages leave error empty.
		/// </summary>
		public bool CheckMasterKeyMask(int maskNum, out string error, int writeStateInterval = 60)
		{
			error = "";
			string lng = "en";
			try
			{
				lng = Config.Instance.activeLanguage;
			}
			catch { }

			try
			{
				var curDate = GetDBDateTime();
				// The text from t_sysparam goes through Cryptor_AES.Dec; an empty result means
				// there is no key data.
				var keyData = Cryptor_AES.Dec(GetStringNE("select paramdescr from t_sysparam where idparam=1500"), false);

				if (string.IsNullOrEmpty(keyData))
				{
					if (lng == "uk") error = @"Інформацію про майстер ключ не знайдено в БД";
					else if (lng == "en") error = @"The Master Key information not found in the database";
					else if (lng == "ru") error = @"Информация о мастер ключе не найдена в БД";

					return false;
				}
				else
				{
					DateTime d;

					// x is the allowed age in seconds: 2100, unless writeStateInterval is larger,
					// then writeStateInterval plus 60. 3000 gives 3060.
					var x = 2100;
					if (x < writeStateInterval) x = writeStateInterval + 60;

					// The data is '#'-separated. Field 10 holds the last update time in
					// MainVar.cDTime format and field 2 the bit mask, so at least 11 fields are
					// required.
					var keyDataArr = keyData.Split('#');
					if (keyDataArr.Length < 11)
					{
						if (lng == "uk") error = @"Не знайдено дату оновлення інформації про майстер ключ в БД. Чи включено ознаку WriteKeyData в основному Requester?";
						else if (lng == "en") error = @"The date of updating information about the master key was not found in the database. Is the WriteKeyData flag enabled in the main Requester?";
						else if (lng == "ru") error = @"Не найдена дата обновления информации о мастер ключе в БД. В основном опросчике не включен признак WriteKeyData?";

						return false;
					}
					else
					{
						if (!DateTime.TryParseExact(keyDataArr[10], MainVar.cDTime, null, DateTimeStyles.None, out d))
						{
							if (lng == "uk") error = @"Невірна дата в інформації про майстер ключ в БД";
							else if (lng == "en") error = @"Invalid date in the master key information in the database";
							else if (lng == "ru") error = @"Неверная дата в информации о мастер ключе в БД";

							return false;
						}
						else
						{
							bool twoSecInterval;
							// Age is measured in either direction, so a stored time up to x
							// seconds ahead of the database clock also counts as fresh.
							if (curDate > d) twoSecInterval = (curDate - d).TotalSeconds <= x;
							else twoSecInterval = (d - curDate).TotalSeconds <= x;

							if (twoSecInterval)
							{
								// Subtraction binds before the shift, so the bit is 1 << (maskNum
								// - 1): maskNum 3 tests the value 4. A clear bit returns false
								// with error left empty.
								var res = (uint.Parse(keyData.Split('#')[2]) & (1 << maskNum - 1)) != 0;
								return res;
							}
							else
							{
								if (lng == "uk") error = string.Format(@"Інформація про майстер ключ не оновлювалася понад {0} сек. Чи запущено основний опитувач (Requester)?", x);
								else if (lng == "en") error = string.Format(@"The master key information has not been updated for more than {0} seconds. Is the main Requester running?", x);
								else if (lng == "ru") error = string.Format(@"Информация о мастер ключе не обновлялась более {0} сек. Возможно не запущен основной опросчик (Requester)?", x);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception, a non-numeric mask field included, becomes false with its message
				// in error.
				string exMes = (MainVar.cDB_TYPE == "PG" && ex.InnerException != null ? ex.InnerException.Message : ex.Message);
				error = @"Exception: " + exMes;
			}

			return false;
		}


		#region Blob
		/// <summary>
		/// Writes bytes through a parameter; the {0} slot in sql gets the provider's marker: :blob
		/// for PG, ? for MS, :clob for ORA. ORA stores the bytes as dash-separated hex text in a
		/// CLOB, so 0x0A and 0x1B become 0A-1B; other types write nothing. It runs without
		/// TestConnect or the lock and throws on failure.
		/// </summary>
		public void BytesToBlob(string sql, byte[] bytes)
		{
			if (MainVar.cDB_TYPE == "PG")
			{
				NpgsqlCommand commandPG = new NpgsqlCommand(String.Format(sql, ":blob"), (NpgsqlConnection)DBCon);
				NpgsqlParameter blob = new NpgsqlParameter(":blob", NpgsqlTypes.NpgsqlDbType.Bytea);
				blob.Value = bytes;
				commandPG.Parameters.Add(blob);
				commandPG.ExecuteNonQuery();
			}
			else if (MainVar.cDB_TYPE == "MS")
			{
				OleDbCommand commandMS = new OleDbCommand(String.Format(sql, "?"), DBCon as OleDbConnection);
				OleDbParameter blob = new OleDbParameter("@BLOBData", System.Data.OleDb.OleDbType.LongVarBinary,
					bytes.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current,
					bytes);
				commandMS.Parameters.Add(blob);
				commandMS.ExecuteNonQuery();
			}
			else if (MainVar.cDB_TYPE == "ORA")
			{
				OracleCommand commandORA = new OracleCommand(String.Format(sql, ":clob"), (OracleConnection)DBCon);
				OracleParameter blob = new OracleParameter(":clob", OracleDbType.Clob);
				blob.Value = BitConverter.ToString(bytes);
				commandORA.Parameters.Add(blob);
				commandORA.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Opens the file read-only and passes the bare file name on; the stream overload closes
		/// the stream.
		/// </summary>
		public void Img2Blob(string path, string sql)
		{
			FileStream s = new FileStream(path, FileMode.Open, FileAccess.Read);
			Img2Blob(s, Path.GetFileName(path), sql);
			s.Close();
		}

		/// <summary>
		/// Reads the whole stream from the start and closes it before writing. {0} in sql becomes
		/// the parameter marker, and only the PG branch fills {1} with the name. PG runs on
		/// MainVar.localDM's connection and MS on this instance's; other types write nothing.
		/// </summary>
		public void Img2Blob(Stream s, string name, string sql)
		{
			s.Seek(0, SeekOrigin.Begin);
			byte[] m = new byte[s.Length];
			s.Read(m, 0, m.Length);
			s.Close();

			lock (this)
			{
				if (MainVar.cDB_TYPE == "PG")
				{
					NpgsqlCommand command = new NpgsqlCommand(String.Format(sql, ":blob", name), (NpgsqlConnection)MainVar.localDM.DBCon);
					NpgsqlParameter blob = new NpgsqlParameter(":blob", NpgsqlTypes.NpgsqlDbType.Bytea);
					command.CommandTimeout = MainVar.CommandTimeout;
					blob.Value = m;
					command.Parameters.Add(blob);
					command.ExecuteNonQuery();
				}
				else if (MainVar.cDB_TYPE == "MS")
				{
					OleDbCommand command = new OleDbCommand(String.Format(sql, "?"), DBCon as OleDbConnection);
					OleDbParameter blob = new OleDbParameter("@BLOBData", System.Data.OleDb.OleDbType.LongVarBinary, m.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, m);
					command.Parameters.Add(blob);
					command.ExecuteNonQuery();
				}

			}
		}

		/// <summary>
		/// Saves the scalar BLOB returned by sql to the file at path, creating its directory.
		/// Returns 0 on success or when useCache is set and the file already exists. Returns -1 for
		/// a null path, an unsupported DB type, a failed query or a failed write; NULL or no row
		/// also gives -1.
		/// </summary>
		public int Blob2Image(string path, string sql, bool useCache)
		{
			lock (this)
			{
				if (path == null) return -1;
				if (!Directory.Exists(Path.GetDirectoryName(path))) Directory.CreateDirectory(Path.GetDirectoryName(path));
				if (useCache && File.Exists(path)) return 0;

				byte[] Q = null;
				try
				{
					if (MainVar.cDB_TYPE == "PG")
					{
						NpgsqlCommand command = new NpgsqlCommand(sql, (NpgsqlConnection)DBCon);
						Q = (byte[])command.ExecuteScalar();
					}
					else if (MainVar.cDB_TYPE == "MS")
					{
						OleDbCommand command = new OleDbCommand(sql, DBCon as OleDbConnection);
						Q = (byte[])command.ExecuteScalar();
					}
					else return -1;
				}
				catch { return -1; }

				try
				{
					FileStream s = new FileStream(path, FileMode.Create, FileAccess.Write);
					s.Write(Q, 0, Q.Length);
					s.Close();
				}
				catch { return -1; }

			}

			return 0;
		}

		/// <summary>
		/// Copies the scalar BLOB into stream from position 0 and rewinds it, so the caller reads
		/// from the start. CommandTimeout 0 lets the query run without a time limit. -1 covers an
		/// unsupported type, a query error or NULL; -2 covers a failed write, including when no row
		/// came back. It locks NonQryComm, not this.
		/// </summary>
		public int Blob2Image(MemoryStream stream, string sql)
		{
			lock (NonQryComm)
			{
				byte[] Q = null;
				try
				{
					if (MainVar.cDB_TYPE == "PG")
					{
						NpgsqlCommand command = new NpgsqlCommand(sql, (NpgsqlConnection)DBCon);
						command.CommandTimeout = 0;
						Q = (byte[])command.ExecuteScalar();
					}
					else if (MainVar.cDB_TYPE == "MS")
					{
						OleDbCommand command = new OleDbCommand(sql, DBCon as OleDbConnection);
						command.CommandTimeout = 0;
						Q = (byte[])command.ExecuteScalar();
					}
					else return -1;
				}
				catch { return -1; }

				try
				{
					stream.Seek(0, SeekOrigin.Begin);
					stream.Write(Q, 0, Q.Length);
					stream.Seek(0, SeekOrigin.Begin);
				}
				catch
				{
					return -2;
				}
			}

			return 0;
		}

		/// <summary>
		/// Opens the file and passes it to the stream overload, which reads and closes it.
		/// </summary>
		public void UpdateBlobFile(string path, string sql)
		{
			FileStream s = new FileStream(path, FileMode.Open, FileAccess.Read);
			UpdateBlobFile(s, sql);
			s.Close();
		}

		/// <summary>
		/// {0} in sql becomes the provider's parameter marker. PG runs on MainVar.localDM's
		/// connection and MS on this instance's; other types do nothing.
		/// </summary>
		public void UpdateBlobFile(Stream s, string sql)
		{
			s.Seek(0, SeekOrigin.Begin);
			byte[] m = new byte[s.Length];
			s.Read(m, 0, m.Length);
			s.Close();

			lock (this)
			{
				if (MainVar.cDB_TYPE == "PG")
				{
					NpgsqlCommand command = new NpgsqlCommand(String.Format(sql, ":blob"), (NpgsqlConnection)MainVar.localDM.DBCon);
					NpgsqlParameter blob = new NpgsqlParameter(":blob", NpgsqlTypes.NpgsqlDbType.Bytea);
					blob.Value = m;
					// The timeout grows with size: Length * 10 / 1024 * 60 + 60 seconds in integer
					// steps. 1000 bytes give 9 * 60 + 60 = 600, and 102400 bytes give 60060.
					command.CommandTimeout = m.Length * 10 / 1024 * 60 + 60;
					command.Parameters.Add(blob);
					command.ExecuteNonQuery();
				}
				else if (MainVar.cDB_TYPE == "MS")
				{
					OleDbCommand command = new OleDbCommand(String.Format(sql, "?"), DBCon as OleDbConnection);
					OleDbParameter blob = new OleDbParameter("@BLOBData", System.Data.OleDb.OleDbType.LongVarBinary, m.Length, ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, m);
					blob.Value = m;
					command.CommandTimeout = m.Length * 10 / 1024 * 60 + 60;
					command.Parameters.Add(blob);
					command.ExecuteNonQuery();
				}
			}
		}
		#endregion

		/// <summary>
		/// Formats a PORT node from t_reqtree as #sortnum, an optional parent path, then the name.
		/// Sortnum 3, parents A and B and name P1 give '#3 A \ B \ P1'. An unknown port or a query
		/// error gives an empty string.
		/// </summary>
		public string GetPortName(bool usePath, int portId)
		{
			DataTable dt = ExecQryNE("select namenode, coalesce(sortnum,0) as sortnum from t_reqtree where typenode = 'PORT' and objref = {0}", portId);
			if (dt != null && dt.Rows.Count > 0)
			{
				if (usePath) return "#" + dt.Rows[0]["sortnum"]?.ToString() + " " + GetPortPath(portId, " \\ ") + dt.Rows[0]["namenode"]?.ToString();
				else return "#" + dt.Rows[0]["sortnum"]?.ToString() + " " + dt.Rows[0]["namenode"]?.ToString();
			}

			return String.Empty;
		}
		/// <summary>
		/// Walks up parentRef links from the PORT node with this objref, prepending each parent's
		/// NameNode and the separator until the link is empty or 0. With parent B under A under
		/// root 0 and separator ' \ ', the result is 'A \ B \ '. GetString shows failures and its
		/// empty result ends the walk.
		/// </summary>
		public string GetPortPath(int portId, string separator)
		{
			string res = "";
			try
			{
				string parentRefs = GetStrObjectList("select parentRef from t_reqTree where TypeNode='PORT' and ObjRef=" + portId.ToString());
				while (!String.IsNullOrEmpty(parentRefs) && parentRefs != "0")
				{
					res = GetString("select NameNode from t_reqTree where idNode=" + parentRefs) + separator + res;
					parentRefs = GetString("select parentRef from t_reqTree where idNode=" + parentRefs);
				}
			}
			catch { }
			return res;
		}
		/// <summary>
		/// The id text stands in when the name is missing, NULL or the query fails.
		/// </summary>
		public string GetFiderName(int fiderId)
		{
			var fName = GetStringNE("select namefider from t_fiders where idfiders={0}", fiderId);
			if (String.IsNullOrEmpty(fName)) return fiderId.ToString();
			else return fName;
		}

		/// <summary>
		/// Sends the statements in batches of 1000 array entries, each wrapped in MainVar.OraBegin
		/// and OraEnd, with every non-empty statement followed by a semicolon. Empty entries still
		/// count toward the 1000, so 2500 entries give batches of 1000, 1000 and 500. A failing
		/// batch throws with the write-error text and DB type prefixed; earlier batches are not
		/// undone here.
		/// </summary>
		public void ExecSQL(string[] query)
		{
			try
			{
				if (query == null || query.Length == 0) return;

				System.Text.StringBuilder x = new System.Text.StringBuilder();
				x.Append(MainVar.OraBegin);

				int i = 0;
				foreach (string q in query)
				{
					if (!String.IsNullOrEmpty(q)) x.AppendFormat("{0};\r\n", q);
					i++;

					if (i == 1000)
					{
						x.Append(MainVar.OraEnd);
						string s = x.ToString();
						ExecCommandNE(s);
						x = new System.Text.StringBuilder();
						x.Append(MainVar.OraBegin);
						i = 0;
					}
				};

				if (i > 0)
				{
					x.Append(MainVar.OraEnd);
					string s = x.ToString();
					ExecCommandNE(s);
				}
			}
			catch (System.Exception e)
			{
				string msg = Properties.CommonResource.cWriteDbError + MainVar.cDB_TYPE + ": " + (MainVar.cDB_TYPE == "PG" && e.InnerException != null ? e.InnerException.Message : e.Message);
				throw new System.Exception(msg);
			}
		}

		/// <summary>
		/// PG checks scheme.table with to_regclass and throws on a query error. MS tests OBJECT_ID
		/// with MainVar.FuncPrefix and type U, and ORA counts user_tab_cols rows for the
		/// upper-cased name; both ignore scheme and give false on errors. Other types give false.
		/// </summary>
		public bool IsTableExists(string table, string scheme = "public")
		{
			if (MainVar.cDB_TYPE == "PG")
			{
				object o = GetObjectEx("SELECT to_regclass('" + EscapeSqlString(scheme) + "." + EscapeSqlString(table) + "') IS NOT NULL;");
				if (o != null && !(o is DBNull) && o is bool) return (bool)o;
				return false;
			}
			else if (MainVar.cDB_TYPE == "MS")
			{
				return GetNumberNE("SELECT OBJECT_ID('{0}{1}', 'U')", MainVar.FuncPrefix, EscapeSqlString(table)) > 0;
			}
			else if (MainVar.cDB_TYPE == "ORA")
			{
				return GetNumberNE("SELECT count(*) FROM user_tab_cols WHERE upper(table_name)='{0}'", EscapeSqlString(table.ToUpper())) > 0;
			}

			return false;
		}

		/// <summary>
		/// PG matches lower-cased names in information_schema.columns across all schemas, MS treats
		/// a non-NULL COL_LENGTH as present, and ORA matches upper-cased names in user_tab_cols.
		/// Other types give false.
		/// </summary>
		public bool IsFieldExists(string table, string field)
		{
			if (MainVar.cDB_TYPE == "PG")
			{
				return GetNumberNE("SELECT count(*) FROM information_schema.columns  WHERE table_name='{0}' and column_name='{1}'", EscapeSqlString(table.ToLower()), EscapeSqlString(field.ToLower())) > 0;
			}
			else if (MainVar.cDB_TYPE == "MS")
			{
				var x = GetObject(false, "SELECT COL_LENGTH('{0}{1}', '{2}')", MainVar.FuncPrefix, EscapeSqlString(table), EscapeSqlString(field));
				return x != null && !(x is DBNull);
			}
			else if (MainVar.cDB_TYPE == "ORA")
			{
				return GetNumberNE("SELECT count(*) FROM user_tab_cols WHERE upper(table_name)='{0}' AND upper(column_name)='{1}'", EscapeSqlString(table.ToUpper()), EscapeSqlString(field.ToUpper())) > 0;
			}

			return false;
		}

		/// <summary>
		/// ORA always reports true, so GetNextIdFromSequence always draws from the sequence there;
		/// other types give false.
		/// </summary>
		public bool IsSequenceExists(string sequences)
		{
			if (MainVar.cDB_TYPE == "PG")
				return GetNumberNE("SELECT count(*) FROM information_schema.sequences WHERE sequence_name='{0}'", EscapeSqlString(sequences.ToLower())) > 0;
			else if (MainVar.cDB_TYPE == "MS")
				return GetNumberNE("SELECT OBJECT_ID('{0}{1}')", MainVar.FuncPrefix, EscapeSqlString(sequences)) > 0;
			else if (MainVar.cDB_TYPE == "ORA")
				return true;

			return false;
		}

		/// <summary>
		/// Maps the three known tables, in any letter case, to their sequence and key column; any
		/// other name throws.
		/// </summary>
		public int GetNextIdFromSequence(string tabName)
		{
			switch (tabName.ToLower())
			{
				case "t_fiders": return GetNextIdFromSequence("seq_idFider", tabName, "idFiders");
				case "t_schet": return GetNextIdFromSequence("seq_idSchet", tabName, "idSchet");
				case "t_conftree": return GetNextIdFromSequence("seq_idNode", tabName, "idNode");

				default: throw new System.Exception("Sequence Exception: Unknown table!");
			}
		}

		/// <summary>
		/// Returns a sequence value greater than the current max of fName in tabName, so ids
		/// inserted without the sequence are skipped: max 50 with the sequence at 10 draws 11, 12
		/// and on up to 51. Without the sequence it returns max + 1.
		/// </summary>
		public int GetNextIdFromSequence(string seqName, string tabName, string fName)
		{
			lock (lockObj)
			{
				int max = GetNumberNE("select coalesce(max({0}), 0) from {1}", fName, tabName);
				if (max < 0) throw new System.Exception("Sequence Exception: Get max error!");
				if (!IsSequenceExists(seqName)) return max + 1;

				int res = 0;
				while (res <= max)
				{
					// A query error gives int.MinValue, which ends the loop and then throws below.
					// Types other than PG, MS and ORA never get here, because IsSequenceExists
					// returns false for them.
					if (MainVar.cDB_TYPE == "PG")
						res = GetNumberNE("select nextval('{0}')", seqName);
					else if (MainVar.cDB_TYPE == "MS")
						res = GetNumberNE("SELECT NEXT VALUE FOR {0}{1}", MainVar.FuncPrefix, seqName);
					else if (MainVar.cDB_TYPE == "ORA")
						res = GetNumberNE("SELECT {0}.nextval FROM dual", seqName);
					if (res == int.MinValue) break;
				}
				if (res <= 0) throw new System.Exception("Sequence Exception: Get next ID error!");

				return res;
			}
		}

		/// <summary>
		/// Builds a Hashtable of measurement strings for the fiders in selFiders, a comma-separated
		/// id list spliced into the SQL, at dateOfValues or now when null. Keys are the names in
		/// param, plus ua0, ub0 and uc0 holding voltages before line conversion, plus _phases,
		/// _selectedFiders and _selectedDate.
		/// </summary>
		public Hashtable ReadDataForVector(string selFiders, DateTime? dateOfValues, bool useKoef = false, bool useLineVoltage = false)
		{
			Hashtable result = new Hashtable();
			// Position in this list plus one is the idparam in d_quality: wa is 1, ua is 11 and qa
			// is 19, so the order must not change.
			List<string> param = new List<string> { "wa", "wb", "wc", "vaa", "vab", "vac", "freq", "ia", "ib", "ic", "ua", "ub", "uc", "pfanga", "pfangb", "pfangc", "phangb", "phangc", "qa", "qb", "qc", "p", "q", "s", "fi" };

			// PHASE_CNT from t_fidersparam, 3 when absent. A query error gives int.MinValue, which
			// counts as not three-phase.
			result["_phases"] = GetNumberNE("select coalesce ((select val from t_fidersparam where idfiders in ({0}) and paramname = 'PHASE_CNT'), '3')", selFiders);
			result["_selectedFiders"] = selFiders;
			result["_selectedDate"] = dateOfValues;

			bool three = (int)result["_phases"] == 3;
			// Line voltage is phase voltage times the square root of 3, applied only for three
			// phases: 230 becomes 398.37 after rounding.
			double f = useLineVoltage & three ? Math.Sqrt(3) : 1;

			DataTable DT = ExecQry(
				@"
SELECT d.*, s.typeparam, s.usekoef, {0}fgetfiderkoefi(idfiders, dt) as ki, {0}fgetfiderkoefu(idfiders, dt) as ku
FROM d_quality d, sp_quality s
WHERE idfiders in ({1}) AND dt = {2} and d.idparam<100 AND d.idparam = s.idparam", MainVar.FuncPrefix, selFiders, MainVar.DateToDateTimeFormat(dateOfValues ?? DateTime.Now));
			var RE = from r in DT.Rows.Cast<DataRow>() select r;

			foreach (string par in param)
			{
				var row = RE.FirstOrDefault(r => r["idparam"].ToString() == (param.IndexOf(par) + 1).ToString());
				if (row != null)
				{
					// Column 3 of the row holds the value. val gets the line conversion while val0
					// keeps the phase value, and both get the coefficients.
					var val = Convert.ToDouble(row[3]);
					var val0 = Convert.ToDouble(row[3]);

					if (useLineVoltage & three & (par == "ua" || par == "ub" || par == "uc"))
					{
						val = useKoef ? Math.Round(val * f, 2, MidpointRounding.AwayFromZero) : Math.Round(val * f, 2, MidpointRounding.AwayFromZero);
					}

					// usekoef from sp_quality picks the coefficient. Every kind except pure
					// current (2) is then rounded to a whole number, away from zero, while val0
					// stays unrounded: 1.25 with ku 10 gives 13.
					if (useKoef)
					{
						var ki = double.Parse(row["kI"].ToString());
						var ku = double.Parse(row["kU"].ToString());

						int usekoef;
						if (int.TryParse(row["usekoef"].ToString(), out usekoef))
						{
							//1 - напряжение
							//2 - ток
							//3 - напряжение и ток
							switch (usekoef)
							{
								case 1: val *= ku; val0 *= ku; break;
								case 2: val *= ki; val0 *= ki; break;
								case 3: val = val * ki * ku; val0 = val0 * ki * ku; break;
							}

							if (usekoef != 2) val = Math.Round(val, 0, MidpointRounding.AwayFromZero);
						}
					}

					result.Add(par, val.ToString());
					if (par == "ua" || par == "ub" || par == "uc")
					{
						result.Add((par + "0"), val0.ToString());
					}
				}
				else
				{
					// Missing rows give "0" for basic values. qa, qb, qc, p, q, s and fi stay
					// absent, so the reactive powers can be computed below.
					if (par != "qa" && par != "qb" && par != "qc" && par != "p" && par != "q" && par != "s" && par != "fi")
						result.Add(par, "0");
					if (par == "ua" || par == "ub" || par == "uc") result.Add((par + "0"), "0");
				}
			}

			// Reactive power per phase from unconverted voltage, current and angle in degrees,
			// divided by 1000: ua0 230, ia 10 and pfanga 30 give 230 * 10 * 0.5 / 1000 = 1.15.
			if (!result.ContainsKey("qa"))
			{
				var val = double.Parse(result["ua0"].ToString()) * double.Parse(result["ia"].ToString()) * Math.Sin(double.Parse(result["pfanga"].ToString()) * Math.PI / 180) / 1000;
				result.Add("qa", val.ToString());
			}

			if (!result.ContainsKey("qb"))
			{
				var val = double.Parse(result["ub0"].ToString()) * double.Parse(result["ib"].ToString()) * Math.Sin(double.Parse(result["pfangb"].ToString()) * Math.PI / 180) / 1000;
				result.Add("qb", val.ToString());
			}

			if (!result.ContainsKey("qc"))
			{
				var val = double.Parse(result["uc0"].ToString()) * double.Parse(result["ic"].ToString()) * Math.Sin(double.Parse(result["pfangc"].ToString()) * Math.PI / 180) / 1000;
				result.Add("qc", val.ToString());
			}

			return result;
		}
    }
}
