/*
 * Builds data for a remote-polling interface: a tree of ports with their controllers and metering
 * devices, remote task records, and log rows for a port. GetMettersByGroup runs three queries in a
 * fixed order. The first creates one dictionary entry per port, and the next two attach controller
 * and device rows only to ports already found. AddRemoteTask checks the requester, then either
 * returns the start time of a matching task or inserts a new one. StopTask, DeleteTask and
 * TaskInfo act on a task by id, while ReadNewLogs returns log rows newer than a given time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ARM.Properties;
using Newtonsoft.Json.Linq;

namespace ARM.RestHandlers
{
	internal class RequestRemoteRequester
	{
		#region Constructors

		public RequestRemoteRequester(DM dm)
		{
			_dm = dm;
		}
		#endregion

		#region Fields

		private DM _dm;

		#endregion

		private const string SqlSelectAllUspds = @"
SELECT p.*, u.nameuspd, u.iduspd as uspdid, tt.nametypeport, u.asdu, u.isactive
FROM t_ports p, t_systemuspd u, sp_typeport tt
WHERE p.idports = u.idports AND tt.idtypeport = p.idtypeport";

		private const string SqlSelectAllSchets = @"
SELECT p.*, s.*, tt.nametypeport, st.nametype, st.schetmode, f.namefider
FROM t_schet s, t_fiders f, t_portdescr pd, t_ports p, sp_typeport tt, sp_typeschet st
WHERE f.idfiders = s.idfiders AND pd.idports = p.idports AND pd.idfiders = f.idfiders AND tt.idtypeport = p.idtypeport AND s.dt_end is null AND st.idtypeschet = s.idtypeschet";

		public Dictionary<string, object> GetMettersByGroup(List<int> portIds)
		{
			var result = new Dictionary<string, object>();
			var portMetter = new Dictionary<string, Dictionary<string, object>>();
			// An empty portIds list adds no filter, so all ports match; for example, [3, 7] gives
			// " AND p.idports in (3, 7)".
			var filterPorts = portIds.Any() ? string.Format(" AND p.idports in ({0})", String.Join(", ", portIds)) : String.Empty;

			// Получаем порты
			var mainQuery = string.Format(@"
SELECT p.idports, p.nameports, st.nametypeport, p.active, coalesce(rt.sortnum, 0) as sortnum, {0}fgetportpath(rt.idnode, '$$$') as fullpath
FROM t_reqtree rt, t_ports p, sp_typeport st
WHERE rt.typenode = 'PORT' AND rt.objref = p.idports AND p.portmode in (0, 4) AND st.idtypeport = p.idtypeport {1}
ORDER BY sortnum", MainVar.FuncPrefix, filterPorts);

			var reader = _dm.Select(mainQuery, false);
			while (reader.Read())
			{
				var portId = Convert.ToInt32(reader["idports"]);
				// The path comes back with '$$$' between nodes, so "A$$$B" becomes "A \ B".
				var portPathName = reader["fullpath"].ToString().Replace("$$$", " \\ ");
				var portTypeName = reader["nametypeport"].ToString();
				// Only an active value of "1" leaves the suffix empty; any other value appends the
				// disabled marker in parentheses.
				var activeString = reader["active"].ToString() == "1" ? String.Empty : String.Format(" ({0})", CommonResource.cDisabledPoint);

				// For sortnum 2, path "A \ B" and type name X on an active port, this gives "#2 A
				// \ B, " followed by the port-type label, " - X" and no suffix.
				var nameData = new Dictionary<string, string> { { portId.ToString(), String.Format("#{0} {1}, {2} - {3}{4}", reader["sortnum"], portPathName, CommonResource.cPortType, portTypeName, activeString) } };
				var port = new Dictionary<string, object> {
					{"idports", portId.ToString()},
					{"fullpath", portPathName},
					{"typeport", portTypeName},
					{"active", reader["active"].ToString()},
					{"name", nameData[portId.ToString()]},
					{"uspd", new List<object>()},
					{"matters", new List<object>()}
				};

				// Ports are keyed by their id as a string, so the later loops can find them with
				// reader["idports"].ToString().
				portMetter[portId.ToString()] = port;
			}

			// Получаем УСПД
			var portCondition = " AND (p.iduspd is null) AND p.portmode in (0, 4)";
			reader = _dm.Select(SqlSelectAllUspds + filterPorts + portCondition, false);
			while (reader.Read())
			{
				var data = new Dictionary<string, string> {
							{"text", String.Format(CommonResource.cUspdAndAsdu, reader["asdu"])},
							{"name", reader["asdu"].ToString()},
							{"group", reader["idports"].ToString()},
							{"nameuspd", reader["nameuspd"].ToString()},
							{"uspdid", reader["uspdid"].ToString()},
							{"idports", reader["idports"].ToString()},
							{"idtypeport", reader["idtypeport"].ToString()},
							{"period", reader["period"].ToString()},
							{"isactive", reader["isactive"].ToString()}
						};

				Dictionary<string, object> port;
				// A controller row whose port was not returned by the first query is dropped.
				if (portMetter.TryGetValue(reader["idports"].ToString(), out port))
				{
					((List<object>)port["uspd"]).Add(data);
				}
			}
			// This is appended after the controller query has run, so only the device query is
			// ordered by idschet.
			portCondition += "\r\nORDER BY idschet";

			var strSchetFiberIds = MainVar.UserInfo.getAllowedFiders(_dm, false);
			if (!String.IsNullOrEmpty(strSchetFiberIds))
			{
				// filterPorts is extended only after the controller query, so the feeder
				// restriction applies to devices alone; an empty or null id string leaves devices
				// unrestricted.
				filterPorts += String.Format(" AND f.idfiders in ({0})", strSchetFiberIds);
			}

			// Получаем приборы
			reader = _dm.Select(SqlSelectAllSchets + filterPorts + portCondition, false);
			while (reader.Read())
			{
				var schetMode = Convert.ToInt32(reader["schetMode"]);
				// Mode 5 uses the cDB label, mode 3 the collect-device label, and every other mode
				// the counter label.
				var namePrefix = schetMode == 5 ? CommonResource.cDB : schetMode == 3 ? CommonResource.lblCollectDevice : CommonResource.cCounter;

				var data = new Dictionary<string, string> {
							{"text", String.Format("ID-{0}, SN - {1}", reader["idschet"], reader["serial"])},
							{"name", reader["idschet"].ToString()},
							{"group", reader["idports"].ToString()},
							{"nm", namePrefix},
							{"nametype", reader["nametype"].ToString()},
							{"idSchet", reader["idschet"].ToString()},
							{"idports", reader["idports"].ToString()},
							{"idtypeport", reader["idtypeport"].ToString()},
							{"schetmode", schetMode.ToString()},
							{"period", reader["period"].ToString()},
							{"isactive", reader["isactive"].ToString()}
						};

				Dictionary<string, object> port;
				if (portMetter.TryGetValue(reader["idports"].ToString(), out port))
				{
					((List<object>)port["matters"]).Add(data);
				}
			}

			reader.Close();

			// The result holds only the "groups" key, whose value is the collection of port
			// dictionaries.
			result["groups"] = portMetter.Values;

			return result;
		}

		/// <summary>
		/// Returns "-2" when the requester check fails, "-1" after logging any exception, JSON with
		/// dtstart when a matching task exists, and otherwise JSON with the new id.
		/// </summary>
		public string AddRemoteTask(int portId, string devs)
		{
			const int noTask = 0;
			const int doneTask = 0;

			try
			{
				// Проверка работы запросчика
				if (!MainVar.RequesterWorking(noTask))
				{
					return "-2";
				}

				// Single quotes are doubled for the SQL literal. A null devs becomes empty, and
				// LIKE '%%' then matches any task on the port.
				var safeDevs = (devs ?? String.Empty).Replace("'", "''");

				var exitedDate = _dm.GetDateTimeNE("SELECT dtstart FROM remotetasks WHERE idport = {0} AND devlist LIKE '%{1}%'", portId, safeDevs);
				// DateTime.MinValue is treated as meaning no matching task was found.
				if (exitedDate != DateTime.MinValue)
				{
					return new JObject(new JProperty("dtstart", exitedDate.ToString())).ToString();
				}

				var taskId = _dm.GetMaxInt("idtask", "remotetasks");
				// The new row is stored with isdone set to doneTask, which is 0.
				_dm.ExecCommand("INSERT INTO remotetasks (idtask, idport, devlist, dtstart, isdone) VALUES ({0}, {1}, '{2}', {3}, {4})",
					taskId, portId, safeDevs, MainVar.SqlNow(), doneTask);

				return new JObject(new JProperty("id", taskId.ToString())).ToString();
			}
			catch (Exception ex)
			{
				RestHelper.Log(ex);
				return "-1";
			}
		}

		public DataSet ReadNewLogs(DateTime lastDate, int portId)
		{
			var result = new DataSet();

			// The comparison is strictly greater, so passing the newest dt already seen returns
			// only later rows. The left join keeps log rows that have no description, leaving
			// paramdescr null.
			var qryLogs = string.Format(@"
SELECT l.dt as dt, l.idtypemes, l.mes, l.val, p.paramdescr
FROM d_log l
LEFT JOIN t_sysparam p ON l.idtypemes = p.val AND p.paramname = 'VOC_SOB'
WHERE l.dt > {0} AND l.idports = {1}", MainVar.DateToDateTimeFormatMiSec(lastDate), portId);
			// Rows go into a table named "Logs", and errors are passed on to the caller.
			_dm.ExecQryCommon(result, "Logs", qryLogs, false, DM.ExceptionAction.ThrowException);

			return result;
		}

		public bool DeleteTask(int taskId)
		{
			const string queryString = "DELETE FROM remotetasks WHERE idtask = {0}";
			return _dm.ExecCommand(false, queryString, taskId);
		}

		public bool StopTask(int taskId)
		{
			// The task row is kept and only its isdone flag is set to 1, unlike DeleteTask, which
			// removes the row.
			const string queryString = "UPDATE remotetasks SET isdone = 1 WHERE idtask = {0}";
			return _dm.ExecCommand(false, queryString, taskId);
		}

		public DataSet TaskInfo(int taskId)
		{
			const string queryString = "SELECT * FROM remotetasks WHERE idtask = {0}";
			var result = new DataSet();
			// The matching row, if any, lands in a table named "TaskInfo".
			_dm.ExecQryCommon(result, "TaskInfo", queryString, false, DM.ExceptionAction.ThrowException, taskId);
			return result;
		}
	}
}
