/*
 * Builds read-only analysis queries, runs them through the DM object held in _dm, and returns each
 * result as a DataSet with one named table. Comma-separated feeder id strings are first passed
 * through ToIdList. The two per-day methods expand a template once per id, join the copies with
 * UNION and add one ORDER BY. DataAnalysisLastAutoread instead uses a single IN list.
 */
using System;
using System.Linq;
using System.Data;
using System.Globalization;

namespace ARM.RestHandlers
{
    class RequestAnalysis
    {
        private DM _dm;
        public RequestAnalysis(DM dm)
        {
            _dm = dm;
        }

        /// <summary>
        /// Returns null, empty or whitespace input unchanged. Otherwise each item is trimmed,
        /// parsed as a long and re-joined, so " 12, 7" becomes "12,7". An empty or non-numeric
        /// item, as in "1,,2", makes long.Parse throw.
        /// </summary>
        private static string ToIdList(string list)
        {
            if (string.IsNullOrWhiteSpace(list))
                return list;
            return string.Join(",", list.Split(',').Select(s => long.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }

        public DataSet MonitoringInfo()
        {
            DataSet dsMC = new DataSet();
            // Every returned t_sysparam row also carries the database time and the row count of
            // t_calc.
            _dm.ExecQry(dsMC, "MonitoringInfo", @"select s.*, to_char(now()::timestamp without time zone, 'DD.MM.YYYY HH24:MI:SS') as db_time, (SELECT count(idfiders) as cnt FROM t_calc) as cnt_tasks from t_sysparam s where s.paramname like '%STATE' or s.paramname like 'RECALC_MODULE'");

            return dsMC;
        }

        internal DataSet DataAnalysisGr30Info(string fiders, Int32 dr, DateTime dtStart, DateTime dtEnd)
        {
            fiders = ToIdList(fiders);
            // The template is formatted twice. Here dr and the dates fill {0} to {2}, and the
            // doubled braces survive as {0} for the per-feeder pass. The end date is exclusive.
            string qry = string.Format(@"
SELECT idfiders, date_trunc('day', dt) as dts, count(*) as cnt, SUM(CASE rcode WHEN 107 THEN 1 ELSE 0 END) as maket,
	rcode_gr_stat({{0}}, '1', date_trunc('day', dt), date_trunc('day', dt) + interval '1 day') as rcode_stat
FROM d_gr30
WHERE idfiders = {{0}} AND dr = {0} AND dt >= {1} AND dt < {2} AND (val is not null OR rcode = 202)
GROUP BY idfiders, date_trunc('day', dt)", dr, MainVar.DateToDateFormat(dtStart), MainVar.DateToDateFormat(dtEnd));

            // For fiders "5,9" this gives two SELECTs joined by UNION, and the trailing ORDER BY
            // sorts the whole union. A null list throws on Split.
            string al_qry = String.Join(String.Format("{0}UNION{0}", Environment.NewLine),
                fiders.Split(',').Select(f => string.Format(qry, f.Trim()))) + " ORDER BY idfiders, dts";

            DataSet ds = new DataSet();
            _dm.ExecQry(ds, "DataAnalysisGr30Info", al_qry);
            return ds;
        }

        internal DataSet DataAnalysisAutoread(string fiders, Int32 dr, DateTime dtStart, DateTime dtEnd)
        {
            fiders = ToIdList(fiders);
            // The same two-pass formatting is used here, but the end date is inclusive and only
            // rows stamped exactly at midnight count. rcode is 'C' when no row of the day has an
            // rcode other than 100, 'P' when none has 100, and '%' otherwise.
            string qry = string.Format(@"
SELECT idfiders, dts, CASE WHEN SUM(r) = 0 THEN 'C' WHEN SUM(c) = 0 THEN 'P' ELSE '%' END as rcode, SUM(cnt) as cnt, SUM(CASE rcode WHEN 107 THEN 1 ELSE 0 END) as maket,
	rcode_au_stat({{0}}, '1', dts, dts + interval '1 day') rcode_stat
FROM
(
	SELECT idfiders, date_trunc('day', dt) as dts, CASE WHEN rcode = 100 THEN 1 ELSE 0 END as c, CASE WHEN rcode = 100 THEN 0 ELSE 1 END as r,
		(CASE WHEN zn1 is not null THEN 1 ELSE 0 END) + (CASE WHEN zn2 is not null AND zn3 is not null AND zn4 is not null THEN 2 ELSE 0 END) as cnt, rcode
	FROM d_autoread
	WHERE idfiders = {{0}} AND dr = {0} AND dt >= {1} AND dt <= {2} AND to_char(dt, 'hh24:mi:ss') = '00:00:00'
) s
GROUP BY idfiders, dts", dr, MainVar.DateToDateFormat(dtStart), MainVar.DateToDateFormat(dtEnd));

            string al_qry = String.Join(String.Format("{0}UNION{0}", Environment.NewLine),
                fiders.Split(',').Select(f => string.Format(qry, f.Trim()))) + " ORDER BY idfiders, dts";

            DataSet ds = new DataSet();
            _dm.ExecQry(ds, "DataAnalysisAutoread", al_qry);
            return ds;
        }

        internal DataSet DataAnalysisLastAutoread(string fiders, DateTime dtStart, DateTime dtEnd)
        {
            fiders = ToIdList(fiders);
            // Returns the latest dt per feeder. Feeders with no rows in the range do not appear in
            // the result.
            string qry = string.Format("SELECT idfiders, max(dt) as dts FROM d_autoread WHERE idfiders in ({0}) AND dt >= {1} AND dt <= {2} GROUP BY idfiders", fiders, MainVar.DateToDateFormat(dtStart), MainVar.DateToDateFormat(dtEnd));
            
            DataSet ds = new DataSet();
            _dm.ExecQry(ds, "DataAnalysisLastAutoread", qry);
            return ds;
        }

    }
}
