/*
 * Builds and runs SQL for configuration requests on t_fiders rows and their t_schet rows. It can
 * list EIC codes, list meters whose fider has no EIC code, or set the EIC code of the fider found
 * by meter serial and type. Each method formats its own query text and runs it through the DM
 * instance given to the constructor. It returns either the resulting DataSet or a reply string
 * from JsonReply.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ARM.RestHandlers
{
    internal class RequestConfiguration
    {
        private readonly DM _dm;

        public RequestConfiguration(DM dm)
        {
            _dm = dm;
        }

        /// <summary>
        /// A non-default dt is the cutoff date. Otherwise the cutoff is DeepDaysForGetEIC days
        /// before today, and when that setting is zero or less no date filter is added.
        /// </summary>
        internal DataSet ConfigurationGetEICCodes(DateTime dt)
        {
            string deepDaysClause = string.Empty;

            var deepDate = DateTime.MinValue;

            if (dt != DateTime.MinValue)
                deepDate = dt;
            else if (Config.Instance.DeepDaysForGetEIC > 0)
                deepDate = DateTime.Today.AddDays(-Config.Instance.DeepDaysForGetEIC);
            
            // The EXISTS clause keeps only fiders with a d_autoread row on or after the cutoff
            // whose rcode is 100 or 102. For example, DeepDaysForGetEIC = 30 with no dt keeps
            // fiders read in the last 30 days.
            if (deepDate != DateTime.MinValue)
                deepDaysClause = " AND exists (select 0 from d_autoread where idfiders=f.idfiders and dt>="
                                 + MainVar.DateToDateFormat(deepDate) + " and rcode in (100,102))";

            // The join keeps only fiders with an open t_schet row (dt_end is null) whose
            // idtypeschet is not 11. A fider with several such rows yields its code once per row.
            var query = string.Format(@"SELECT f.eiccode FROM t_fiders f
join t_schet m on f.idfiders = m.idfiders and m.dt_end is null and m.idtypeschet<>11
WHERE f.idtypefider>0 and f.eiccode is not null AND f.eiccode<>''{0}", deepDaysClause);
            Program.Logger.ToLogDebug("Final query:{0}{1}", Environment.NewLine, query);

            var ds = new DataSet();
            _dm.ExecQryCommon(ds, "DataAnalysisEICCodes", query, true, DM.ExceptionAction.ThrowException);
            return ds;
        }

        internal DataSet ConfigurationGetFidersWithoutEICCodes(DateTime dt)
        {
            // A given dt limits the result to meters whose dt_start falls on that calendar day.
            // For example, 10 May 15:00 gives dt_start from 10 May 00:00 up to, but not including,
            // 11 May 00:00.
            var query = string.Format(
                "SELECT s.serial, s.idtypeschet as meter_type, f.idfiders FROM t_fiders f, t_schet s " +
                "WHERE f.idfiders = s.idfiders AND (f.eiccode is null OR f.eiccode = '') AND s.dt_end is null{0}",
                dt == DateTime.MinValue ? string.Empty : string.Format(" AND s.dt_start >= {0} AND s.dt_start < {1}",
                                                                       MainVar.DateToDateFormat(dt.Date), MainVar.DateToDateFormat(dt.Date.AddDays(1))));
            Program.Logger.ToLogDebug("Final query:{0}{1}", Environment.NewLine, query);
            
            var ds = new DataSet();
            _dm.ExecQryCommon(ds, "FidersWithoutEICCodes", query, true, DM.ExceptionAction.ThrowException);
            return ds;
        }

        internal string ConfigurationSetFidersParam(Dictionary<string, object> filter, string param, object value)
        {
            const string sqlQuery = "SELECT * FROM t_schet s, t_fiders f WHERE s.idfiders = f.idfiders AND s.serial = {0} AND s.idtypeschet = {1} AND s.dt_end is null";
            // A missing or non-numeric serial or meter_type becomes 0, so the lookup still runs
            // with 0 in its place.
            var sql = string.Format(sqlQuery, filter.TryGetValue("serial", out var dObj) && long.TryParse(dObj?.ToString(), out var s) ? s : 0,
                                                filter.TryGetValue("meter_type", out dObj) && int.TryParse(dObj?.ToString(), out var t) ? t : 0);

            var dt = _dm.ExecQryNE(sql);

            // No match and more than one match both return reply code 1, and nothing is updated.
            if (dt.Rows.Count == 0)
                return JsonReply.GetSetFidersParamReply(1);
            
            if (dt.Rows.Count > 1)
                return JsonReply.GetSetFidersParamReply(1);

            string errDescr = null;
            var acceptorFiderId = Convert.ToInt32(dt.Rows[0]["idfiders"]);

            // Only "eic" triggers an update. Any other param leaves errDescr null, so the method
            // still writes the log entry and replies 0.
            if (param == "eic")
            {
                try
                {
                    // Single quotes in the value are doubled so it stays inside the SQL string
                    // literal. A false result becomes the error text sent back with code -1.
                    errDescr = _dm.ExecCommandNE("UPDATE t_fiders SET eiccode = '{0}' WHERE idfiders = {1}", value?.ToString()?.Replace("'", "''"), acceptorFiderId) ? null : "EIC code doesn't updated!";
                }
                catch (Exception ex)
                {
                    return JsonReply.GetSetFidersParamReply(-1, ex.Message);
                }
            }

            if (string.IsNullOrEmpty(errDescr))
            {
                // The log entry names the fider from the namefider column of the single matched
                // row.
                MainVar.ToDbLog(MainVar.DbLogMessageType.FiderEdit, acceptorFiderId, string.Format(Properties.CommonResource.logEditFider, dt.Rows[0]["namefider"]));
            }
            else
                return JsonReply.GetSetFidersParamReply(-1, errDescr);

            return JsonReply.GetSetFidersParamReply(0);
        }
    }
}
