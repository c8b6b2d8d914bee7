/*
 * Builds SQL text for daily chart data without running it; the only database call is the interval
 * lookup in GetTechGrafInterval. Each method normalises its id lists with ToIdList and picks a
 * date condition: whole days from dtSutBeg to dtSutEnd, or, for sutType 5, one 24-hour window. In
 * GetDailyChartQuery and Get25HDailyChart, an inner query groups rows into grInt-minute buckets,
 * and an outer query scales the values and joins zone colours and tree sort order.
 * GetDailyChartForNextDay returns a flat d_autoread query.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;

namespace ARM.RestHandlers
{
    class RequestDailyChart
    {
        private DM _dm;
        public RequestDailyChart(DM dm)
        {
            _dm = dm;
        }

        /// <summary>
        /// Returns false, so callers filter by the selFiders and dr lists and build energyQry.
        /// </summary>
        private bool IsGroupSelected()
        {
            return false;
        }

        /// <summary>
        /// Same normalisation as in the other handlers: items are parsed as long and re-joined, and
        /// blank input is returned unchanged.
        /// </summary>
        private static string ToIdList(string list)
        {
            if (string.IsNullOrWhiteSpace(list))
                return list;
            return string.Join(",", list.Split(',').Select(s => long.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Returns, as text, the largest sp_grCom value over the feeders' t_schet rows that have no
        /// dt_end. It falls back to "30" for an empty list or an empty result. listF is inserted
        /// into the SQL as given, so callers pass ToIdList output; a null listF throws on Length.
        /// </summary>
        private String GetTechGrafInterval(String listF)
        {
            if (listF.Length == 0)
                return "30";
            string grInt = _dm.GetString("select max(value) from t_schet t, sp_grCom g where idfiders in (" + listF + ") and dt_end is null and t.idgrcom=g.idgrcom");
            if (grInt.Length == 0)
                return "30";
            return grInt;
        }

        public string GetDailyChartQuery(String selFiders, String dr, string zone, bool mW, TimeSpan time, DateTime dtSutBeg, DateTime dtSutEnd,
            Int32 sutType, Boolean isM, Boolean is30Min, Boolean is60Min, Boolean tech)
        {
            selFiders = ToIdList(selFiders);
            dr = ToIdList(dr);
            zone = ToIdList(zone);
            string idgr = "-1";

            // koef divides the scaled values in the outer query, so with mW set 2500 becomes 2.5.
            int koef = (mW ? 1000 : 1);
            // Only the Hours and Minutes parts count, so 07:30 gives 450 and any days or seconds
            // in the TimeSpan are ignored.
            int minutes = time.Hours * 60 + time.Minutes;

            string dtStrQry = "dt>=" + MainVar.DateToDateFormat(dtSutBeg.Date) + " and dt<" + MainVar.DateToDateFormat(dtSutEnd.Date.AddDays(1));
            // For sutType 5, dtSutEnd is ignored. With minutes 450 and dtSutBeg on the 10th, the
            // window runs from 07:30 on the 10th up to, but not including, 07:30 on the 11th.
            if (sutType == 5)
                dtStrQry = string.Format("dt >= {0} AND dt < {1}", MainVar.DateToDateTimeFormat(dtSutBeg.Date.AddMinutes(minutes)), MainVar.DateToDateTimeFormat(dtSutBeg.Date.AddDays(1).AddMinutes(minutes)));

            // top multiplies the grouped values in the outer query. It stays 1 unless isM is set.
            string top = "1";
            string grInt = "30";

            // The branches below may overwrite this value.
            if (isM & is30Min)
                top = "cnt_koef * 2";

            if (is60Min)
            {
                grInt = "60";
                if (isM)
                    top = "cnt_koef";
            }
            else if (tech)
            {
                grInt = GetTechGrafInterval(selFiders);
                // This is integer division: an interval of 15 gives top 4, 30 gives 2, and
                // anything above 60 gives 0. A non-integer string makes Int32.Parse throw.
                if (isM)
                    top = (60/Int32.Parse(grInt)).ToString(CultureInfo.CurrentCulture);
                // The ".0" suffix makes grInt a decimal literal, so SQL divisions by grInt or
                // grinterval no longer truncate.
                grInt = grInt + ".0";
            }
                 
            // Both inner queries bucket rows by (ind - 1) / (grInt / step), so with grInt 30.0 and
            // grinterval 15, ind 1 and 2 fall in bucket 0. cnt_koef is the expected rows per
            // bucket divided by the rows found. The tech branch reads v_tech_gr with its own
            // grinterval step. The other branch reads d_gr30 with a fixed step of 30 and adds loss
            // as real_val minus real_val2. When Show25h is set, rows with non-zero h25 are
            // excluded; Get25HDailyChart selects exactly those rows. {6} adds trunc on Oracle, and
            // {7} is the dt-to-date expression.
            string grQry = tech ? 
                           string.Format(@"
SELECT {7} dts, {0}fIntervalToStr((max(ind - 1) / (cast({1} as integer) / grinterval) + 1), cast({1} as integer)) as tms, namefider, tg.idfiders, koef,
	sum(val * koef) as real_val2, max(rcode) as rcode, min(dt) as dt, {6}(max(ind - 1) / ({1} / grinterval) + 1) as ind, dr, ({1} / grinterval) / count(*) as cnt_koef,
	grinterval, cast(round(min(val_pokaz), 6) as float) as val_pokaz, max(tf.etype) as etype, sum(val) as val
FROM v_tech_gr tg
LEFT JOIN (SELECT etype, idfiders FROM t_fiders) tf ON (tf.idfiders = tg.idfiders)
WHERE grinterval <= {1} AND {2}{4}{5}
GROUP BY tg.idfiders, namefider, {7}, dr, koef, grinterval, {6}((ind - 1) / ({1} / grinterval))",
                           MainVar.FuncPrefix,
						   grInt,
						   dtStrQry,
						   "",
						   !IsGroupSelected() ? String.Format(" AND tg.idfiders IN ({0}) AND dr IN ({1})", selFiders, dr) : String.Format(" AND tg.idfiders IN (select idFiders from gr_sostav where idgr IN ({0}))", idgr),
                           Config.Instance.Show25h ? " AND h25 = 0" : String.Empty,
                           MainVar.cDB_TYPE == "ORA" ? "trunc" : String.Empty,
                           MainVar.DbDateToDbDateStr("dt"))
                        : string.Format(@"
SELECT {7} dts, {0}fIntervalToStr((max(ind - 1) / (cast({1} as integer) / 30) + 1), cast({1} as integer)) as tms, tf.namefider, 1.0 as koef,
	sum(real_val) as real_val, sum(real_val2) as real_val2, sum(real_val - real_val2) as loss, max(rcode) as rcode, tg.idfiders, min(dt) as dt,
	{6}(max(ind - 1) / ({1} / 30) + 1) as ind, dr, ({1:G} / 30) / count(*) as cnt_koef, min(val_pokaz) as val_pokaz, max(tf.etype) as etype, sum(val) as val
FROM d_gr30 tg, t_fiders tf
WHERE tg.idfiders = tf.idfiders AND {2}{4}{5}
GROUP BY tg.idfiders, namefider, {7}, dr, {6}((ind - 1) / ({1} / 30))",
                           MainVar.FuncPrefix,
						   grInt,
						   dtStrQry,
						   "",
						   !IsGroupSelected() ? String.Format(" AND tg.idfiders IN ({0}) AND dr IN ({1})", selFiders, dr) : String.Format(" AND tg.idfiders IN (SELECT idfiders FROM gr_sostav WHERE idgr IN ({0}))", idgr),
                           Config.Instance.Show25h ? " AND h25 = 0" : String.Empty,
                           MainVar.cDB_TYPE == "ORA" ? "trunc" : String.Empty,
                           MainVar.DbDateToDbDateStr("dt"));

            // energyQry stays empty when a group is selected. The outer query rounds value times
            // top to 6 decimals (through str on MS SQL), divides by koef and adds a limit from
            // fgetlimit. A zone matches when bucket ind - 1 lies in [(startw-1)*30/grInt,
            // endw*30/grInt) for the month of g.dt. For example, with grInt 60, startw 3 and endw
            // 4 cover bucket 1. The tech branch appends grinterval; otherwise real_val and loss
            // are appended.
            string energyQry = "";
            if (!IsGroupSelected())
                energyQry = string.Format(
                    @"
SELECT dts, g.tms, g.namefider, {0}/{6} as real_val2, g.idfiders, g.dt, g.ind, g.dr, g.cnt_koef, g.rcode, g.val_pokaz / {6} as val_pokaz, val/{6} as val, z.color, {8}fgetlimit(ct.idnode, z.idstree, 1, g.dt) as val_Lim, ct.sortnum, etype{1}
FROM
(
{2}
) g
LEFT JOIN
(
    SELECT v.*, m.idmonth
    FROM v_zones v, t_seasonsmonth m
    WHERE v.idsTree = {3} AND v.idseason = m.idseason
) z
ON
(
    (g.ind - 1) >= (z.startw - 1) * 30 / {4} AND (g.ind-1) < z.endw *30/{4} AND z.idmonth = {5}
)
LEFT JOIN
(
	SELECT sortnum, objref, idnode
	FROM t_conftree
	WHERE typedenom = 'FIDER' OR typedenom = 'CALCDATA'
) ct
ON
(
	g.idfiders = ct.objref
)
ORDER BY tms
",
                    MainVar.cDB_TYPE == "MS" ? String.Format("cast(str(g.real_val2 * {0}, 15, 6) as float)", top) : String.Format("cast(round(g.real_val2 * {0} , 6) as float)", top),
                    tech ? ", grinterval" : String.Format(", {0} / {1} as real_val, g.loss / {1} as loss",
                         (MainVar.cDB_TYPE == "MS" ? String.Format("cast(str(g.real_val * {0}, 15, 6) as float)", top) : String.Format("cast(round(g.real_val * {0} , 6) as float)", top)), koef),
                    grQry,
                    zone,
                    grInt,
					MainVar.cDB_TYPE == "ORA" ? "extract(month from g.dt)" : MainVar.cDB_TYPE == "MS" ? "month(g.dt)" : "DATE_PART('MONTH', g.dt)",
                    koef,
                    MainVar.DateToDateFormat(dtSutBeg.Date),
					MainVar.FuncPrefix);
            return energyQry;
        }

        public string GetDailyChartForNextDay(String selFiders, String dr,
                                              Int32 sutType, TimeSpan time, DateTime dtSutBeg, DateTime dtSutEnd, bool tech)
        {
            selFiders = ToIdList(selFiders);
            dr = ToIdList(dr);
            // Unlike the other methods, the start bound is exclusive and the end bound inclusive,
            // so a reading stamped exactly at the closing midnight, or at the closing time for
            // sutType 5, is included.
            String dtStrQry = "dt>" + MainVar.DateToDateFormat(dtSutBeg.Date) + " and dt<=" + MainVar.DateToDateFormat(dtSutEnd.Date.AddDays(1));
            int minutes = time.Hours * 60 + time.Minutes;

            if (sutType == 5)
                dtStrQry = string.Format("dt > {0} AND dt <= {1}", MainVar.DateToDateTimeFormat(dtSutBeg.Date.AddMinutes(minutes)), MainVar.DateToDateTimeFormat(dtSutBeg.Date.AddDays(1).AddMinutes(minutes)));

            // In tech mode, zn1 and rcode fall back to the plain columns wherever the _tech
            // columns are null.
            string nextDayQry = tech ? String.Format(
                                       "SELECT idfiders, dt, coalesce(zn1_tech, zn1) as zn1, dr, coalesce(rcode_tech, rcode) as rcode FROM d_autoread WHERE idfiders IN ({0}) AND dr IN ({1}) AND {2}",
                                       selFiders, dr, dtStrQry) :
                                       String.Format("SELECT idfiders, dt, zn1, dr, rcode FROM d_autoread WHERE idfiders IN ({0}) AND dr IN ({1}) AND {2}",
                                       selFiders, dr, dtStrQry);

            return nextDayQry;
        }

        public String Get25HDailyChart(String selFiders, String dr, bool tech, 
            Int32 sutType,
            TimeSpan time,
            DateTime dtSutBeg, DateTime dtSutEnd,
            Boolean is60Min, Boolean mW, string zone)
        {
            selFiders = ToIdList(selFiders);
            dr = ToIdList(dr);
            zone = ToIdList(zone);
            string idgr = "-1";
            int minutes = time.Hours * 60 + time.Minutes;
            String dtStrQry = "dt>=" + MainVar.DateToDateFormat(dtSutBeg.Date) + " and dt<" + MainVar.DateToDateFormat(dtSutEnd.Date.AddDays(1));

            int koef = (mW ? 1000 : 1);

            if (sutType == 5)
                dtStrQry = string.Format("dt >= {0} AND dt < {1}", MainVar.DateToDateTimeFormat(dtSutBeg.Date.AddMinutes(minutes)), MainVar.DateToDateTimeFormat(dtSutBeg.Date.AddDays(1).AddMinutes(minutes)));

            // top stays 1 in this method, so values are only rounded and divided by koef.
            string top = "1";
            string grInt = "30";
            if (is60Min)
                grInt = "60";
            else if (tech)
            {
                grInt = GetTechGrafInterval(selFiders);
                grInt = grInt + ".0";
            }

            // The grouping is the same as in GetDailyChartQuery, but limited to rows with h25 <> 0
            // and without the Show25h filter. Placeholder numbers differ between the branches: in
            // the second branch, {5} is the date expression and {6} the Oracle trunc.
            string grQry = tech ?
                           string.Format(@"
SELECT dts, {0}fIntervalToStr((max(ind - 1) / (cast({1} as integer) / grinterval) + 1), cast({1} as integer)) as tms, namefider, tg.idfiders, koef,
	sum(val * koef) as real_val2, max(rcode) as rcode, min(dt) as dt, {5}(max(ind - 1) / ({1} / grinterval) + 1) as ind, dr,
	({1} / grinterval) / count(*) as cnt_koef, grinterval, cast(round(min(val_pokaz) , 6) as float) as val_pokaz, max(tf.etype) as etype
FROM v_tech_gr tg
LEFT JOIN (SELECT etype, idfiders FROM t_fiders) tf ON (tf.idfiders = tg.idfiders)
WHERE grinterval <= {1} AND {2} AND h25 <> 0 {4}
GROUP BY tg.idfiders, namefider, dts, dr, koef, grinterval, {5}((ind - 1) / ({1} / grinterval))",
                           MainVar.FuncPrefix,
                           grInt,
            	           dtStrQry,
            	           "",
                           !IsGroupSelected() ? String.Format(" AND tg.idfiders IN ({0}) AND dr IN ({1})", selFiders, dr) : String.Format(" AND tg.idfiders IN (select idFiders from gr_sostav where idgr IN ({0}))", idgr),
                           MainVar.cDB_TYPE == "ORA" ? "trunc" : String.Empty)
                        : string.Format(@"
SELECT {5} dts, {0}fIntervalToStr((max(ind - 1) / (cast({1} as integer) / 30) + 1), cast({1} as integer)) as tms, tf.namefider, 1.0 as koef,
	sum(real_val) as real_val, sum(real_val2) as real_val2, sum(real_val - real_val2) as loss, max(rcode) as rcode, tg.idfiders, min(dt) as dt,
	{6}(max(ind - 1) / ({1} / 30) + 1) as ind, dr, ({1:G} / 30) / count(*) as cnt_koef, min(val_pokaz) as val_pokaz, max(tf.etype) as etype
FROM d_gr30 tg, t_fiders tf
WHERE tg.idfiders = tf.idfiders AND {2} AND h25 <> 0 {4}
GROUP BY tg.idfiders, namefider, {5}, dr, {6}((ind - 1) / ({1} / 30))",
                           MainVar.FuncPrefix,
						   grInt,
						   dtStrQry,
						   "",
						   !IsGroupSelected() ? String.Format(" AND tg.idfiders IN ({0}) AND dr IN ({1})", selFiders, dr) : String.Format(" and tg.idfiders IN (select idFiders from gr_sostav where idgr IN ({0}))", idgr),
                           MainVar.DbDateToDbDateStr("dt"),
                           MainVar.cDB_TYPE == "ORA" ? "trunc" : String.Empty);

            // Zones are matched as (StartW - 1)/(grInt/30) <= ind - 1 and ind <= EndW/(grInt/30).
            // With grInt 60, StartW 3 and EndW 4 again cover ind 2 only. Only FIDER tree nodes are
            // joined, and no limit column is produced.
            string energyQry = "";
            if (!IsGroupSelected())
                energyQry = string.Format(
                    @"
SELECT g.dts, g.tms, g.namefider, {0}/{6} as real_val2, g.idfiders, g.dt, g.ind, g.dr, g.cnt_koef, g.rcode, g.val_pokaz / {6} as val_pokaz, z.color, ct.sortnum, etype{1}
FROM
(
{2}
) g
LEFT JOIN
(
	SELECT v.*, m.idmonth
	FROM v_zones v, t_seasonsmonth m
	WHERE v.idsTree = {3} AND v.idseason = m.idseason
) z
ON
(
	(g.ind - 1) >= (z.StartW - 1) / ({4} / 30) AND g.ind <= z.EndW / ({4} / 30) AND z.idmonth = {5}
)
LEFT JOIN
(
	SELECT sortnum, objref
	FROM t_conftree
	WHERE typedenom = 'FIDER'
) ct
ON
(
	g.idfiders = ct.objref
)
ORDER BY tms
",
                    MainVar.cDB_TYPE == "MS" ? String.Format("cast(str(g.real_val2 * {0}, 15, 6) as float)", top) : String.Format("cast(round(g.real_val2 * {0} ,6) as float)", top),
                    tech ? ", grinterval" : string.Format(", {0} / {1} as real_val, g.loss / {1} as loss",
                          MainVar.cDB_TYPE == "MS" ? String.Format("cast(str(g.real_val * {0}, 15, 6) as float)", top) : String.Format("cast(round(g.real_val * {0} , 6) as float)", top), koef),
                    grQry,
                    zone,
                    grInt,
					MainVar.cDB_TYPE == "ORA" ? "extract(month from g.dt)" : MainVar.cDB_TYPE == "MS" ? "month(g.dt)" : "DATE_PART('MONTH', g.dt)",
                    koef);
            return energyQry;
        }
    }

}
