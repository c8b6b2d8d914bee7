/*
 * Reads meter readings for sets of fiders and directions, building SQL text with MainVar helpers
 * that switch between MS, ORA and other database dialects. Each public method first normalises its
 * comma-separated id strings through ToIdList and returns null if any is blank or not numeric.
 * Flags then choose plain or "_tech" columns and functions and divide values by 1000 for mW.
 * ExecuteQuery fills a DataSet under a per-method table alias. The constructor reads SAVE_BILLING
 * once; it only changes the alias in GetCurrentMeterages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace ARM.RestHandlers
{
    internal class RequestMeterage
    {
        private readonly DM _dm;
        /// <summary>
        /// True when SAVE_BILLING exists with a value other than "0"; a missing row reads as "0"
        /// through coalesce.
        /// </summary>
        private readonly bool useMultiBilling;

        public RequestMeterage(DM dm)
        {
            _dm = dm;
            useMultiBilling = dm.GetStringNE("SELECT coalesce((SELECT val FROM t_sysparam WHERE paramname = 'SAVE_BILLING'), '0')") != "0";
        }

        /// <summary>
        /// Returns null when ExecQry reports failure, the same result callers get for invalid id
        /// lists.
        /// </summary>
        private DataSet ExecuteQuery(string query, string alias)
        {
            var ds = new DataSet();
            if (!_dm.ExecQry(ds, alias, query))
            {
                return null;
            }

            return ds;
        }        

        /// <summary>
        /// Suffix for the technical column set; regular readings use the bare names.
        /// </summary>
        private string IsTechStr(bool regular)
        {
            return regular ? string.Empty : "_tech";
        }

        /// <summary>
        /// Rebuilds the list from parsed longs. For example, " 5, 12 ,7" becomes "5, 12, 7", "+3"
        /// becomes "3", and "5,,7" or "5,a" return null because a part fails to parse. Only digits
        /// and a minus sign can reach the SQL text.
        /// </summary>
        private static string ToIdList(string ids)
        {
            if (string.IsNullOrWhiteSpace(ids))
            {
                return null;
            }

            var result = new List<string>();
            foreach (var part in ids.Split(','))
            {
                if (!long.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
                {
                    return null;
                }
                result.Add(value.ToString(CultureInfo.InvariantCulture));
            }

            return string.Join(", ", result);
        }

        /// <summary>
        /// Takes each fider's latest autoread timestamp from the subquery and returns the rows at
        /// that moment for the requested directions.
        /// </summary>
        public DataSet GetCurrentMeterages(string selFiders, string dr, bool regular, bool mW)
        {
            selFiders = ToIdList(selFiders);
            dr = ToIdList(dr);
            if (selFiders == null || dr == null)
            {
                return null;
            }

            // Divisor for zone values: 1000 when mW is set, otherwise 1.
            var koef = mW ? 1000 : 1;
            var qry = $@"
SELECT dt, {MainVar.FuncPrefix}fgetfiderpath(m.idfiders, 0) as fiderpath,
	CASE WHEN {(Config.Instance.ShowSerial ? "1 <> 1" : "1 = 1")} THEN namefider ELSE namefider {MainVar.DbPlus} ' (' {MainVar.DbPlus} (SELECT cast(serial as {(MainVar.cDB_TYPE == "ORA" ? "varchar2(20)" : "varchar")}) FROM t_schet WHERE idschet = {MainVar.FuncPrefix}fgetidschet(m.idfiders,null)) {MainVar.DbPlus} ')' END as namefider,
	{MainVar.FuncPrefix}fgetdirectionname(dr) as drs, zn1{IsTechStr(regular)} / {koef}, zn2{IsTechStr(regular)} / {koef}, zn3{IsTechStr(regular)} / {koef}, zn4{IsTechStr(regular)} / {koef}, rcode{IsTechStr(regular)} as rcode, m.idfiders
FROM d_autoread a, (SELECT idfiders, MAX(dt) as dt_m FROM d_autoread WHERE idfiders in ({selFiders}) GROUP BY idfiders) m, t_fiders f
WHERE a.idfiders = m.idfiders AND dt = dt_m AND a.idfiders = f.idfiders AND dr in ({dr})
ORDER BY m.idfiders, dt, dr";
            // The alias is tblAutoread when SAVE_BILLING is on, otherwise tblAutoreadA.
            var alias = useMultiBilling ? "tblAutoread" : "tblAutoreadA";

            return ExecuteQuery(qry, alias);
        }

        /// <summary>
        /// Cross-joins each fider's channels with zones 1 to 4, then keeps the requested directions
        /// and zones. It reads start and end values through fgetpokaz and uses the fider
        /// coefficient taken at dtBeg. For example, bval 100, eval 150 and koef 40 with mW give
        /// potr 50 and real_potr 2. rcode is always 100.
        /// </summary>
        public DataSet GetPeriodMeterages(string selFiders, string dr, string tarif, DateTime dtBeg, DateTime dtEnd, bool regular, bool mW)
        {
            selFiders = ToIdList(selFiders);
            dr = ToIdList(dr);
            tarif = ToIdList(tarif);
            if (selFiders == null || dr == null || tarif == null)
            {
                return null;
            }

            var koef = mW ? 1000 : 1;
            var qry = $@"
SELECT {MainVar.FuncPrefix}fgetfiderpath(idfiders, 0) as fiderpath,
	CASE WHEN {(Config.Instance.ShowSerial ? "1 <> 1" : "1 = 1")} THEN namefider ELSE namefider {MainVar.DbPlus} ' (' {MainVar.DbPlus} (SELECT cast(serial as {(MainVar.cDB_TYPE == "ORA" ? "varchar2(20)" : "varchar")}) FROM t_schet WHERE idschet = {MainVar.FuncPrefix}fgetidschet(v.idfiders,null)) {MainVar.DbPlus} ')' END as namefider,
	{MainVar.FuncPrefix}fgetdirectionname(dr) as drs, {MainVar.FuncPrefix}fgetzonename(zn) as zonename, bval, eval, {(MainVar.cDB_TYPE == "MS" ? "cast(str(eval - bval, 15, 5) as float)" : "cast(round(cast(eval - bval as numeric), 5) as double precision)")} as potr, koef, {(MainVar.cDB_TYPE == "MS" ? "cast(str(eval - bval, 15, 5) as float)" : "cast(round(cast(eval - bval as numeric), 5) as double precision)")} * koef / {koef} as real_potr, 100 as rcode, idfiders, zn, dr
FROM
(
	SELECT f.idfiders, namefider, tdr.dr as dr, tzn.zn as zn, {MainVar.FuncPrefix}fgetpokaz{(regular ? "" : "_tech")}(idfiders, {RestHelper.GetStrDate(dtBeg)}, tdr.dr, tzn.zn) as bval, {MainVar.FuncPrefix}fgetpokaz{(regular ? "" : "_tech")}(idfiders, {RestHelper.GetStrDate(dtEnd)}, tdr.dr, tzn.zn) as eval, koef
	FROM
	( SELECT tf.idfiders, namefider, {MainVar.FuncPrefix}fgetfiderkoefau(tf.idfiders, {RestHelper.GetStrDate(dtBeg)}) as koef FROM t_fiders tf) f {MainVar.CrossApply} channels_get(f.idfiders) tdr,
	( SELECT 1 as zn{MainVar.OraDual} UNION ALL select 2 as zn{MainVar.OraDual} UNION ALL select 3 as zn{MainVar.OraDual} UNION ALL select 4 as zn{MainVar.OraDual} ) tzn
	WHERE f.idfiders in ({selFiders})
) v
WHERE dr in ({dr}) AND zn in ({tarif})
ORDER BY idfiders, dr, zn";
            return ExecuteQuery(qry, "tblAutoreadP");
        }

        /// <summary>
        /// Returns rows between dtBeg and dtEnd inclusive whose time is midnight, plus rows with
        /// rcode 211 or 212 at any time.
        /// </summary>
        public DataSet GetOnDayBeginMeterages(string selFiders, string dr, DateTime dtBeg, DateTime dtEnd, bool regular, bool mW)
        {
            selFiders = ToIdList(selFiders);
            dr = ToIdList(dr);
            if (selFiders == null || dr == null)
            {
                return null;
            }

            var koef = mW ? 1000 : 1;
            var qry = $@"
SELECT dt, {MainVar.FuncPrefix}fgetfiderpath(f.idfiders, 0) as fiderpath,
	CASE WHEN {(Config.Instance.ShowSerial ? "1 <> 1" : "1 = 1")} THEN namefider ELSE namefider {MainVar.DbPlus} ' (' {MainVar.DbPlus} (SELECT cast(serial as {(MainVar.cDB_TYPE == "ORA" ? "varchar2(20)" : "varchar")}) FROM t_schet WHERE idschet = {MainVar.FuncPrefix}fgetidschet(f.idfiders,null)) {MainVar.DbPlus} ')' END as namefider,
	{MainVar.FuncPrefix}fgetdirectionname(dr) as drs, zn1{(regular ? "" : "_tech")} / {koef}, zn2{(regular ? "" : "_tech")} / {koef}, zn3{(regular ? "" : "_tech")} / {koef}, zn4{(regular ? "" : "_tech")} / {koef}, rcode{(regular ? "" : "_tech")} as rcode, f.idfiders
FROM d_autoread a, t_fiders f
WHERE a.idfiders in ({selFiders}) AND a.idfiders = f.idfiders AND dt >= {RestHelper.GetStrDate(dtBeg)} AND dt <= {RestHelper.GetStrDate(dtEnd)} AND ({(MainVar.cDB_TYPE == "MS" ? "convert(varchar, dt, 108)" : "to_char(dt, 'hh24:mi:ss')")} = '00:00:00' or rcode={211} or rcode={212}) AND dr in ({dr})
ORDER BY a.idfiders, dt, dr";
            return ExecuteQuery(qry, "tblAutoreadB");
        }

        /// <summary>
        /// Reads values at the exact timestamps dtBeg+tBeg and dtEnd+tEnd from d_gr30 for regular
        /// data or d_gr otherwise. The LEFT JOINs keep every fider and channel pair, so a missing
        /// reading gives a null bval or eval and a null consumption.
        /// </summary>
        public DataSet GetTimePeriodMeterages(string selFiders, string dr,
            DateTime dtBeg, TimeSpan tBeg, DateTime dtEnd, TimeSpan tEnd, 
            bool regular, bool mW)
        {
            selFiders = ToIdList(selFiders);
            dr = ToIdList(dr);
            if (selFiders == null || dr == null)
            {
                return null;
            }

            // The coefficient is applied before rounding to 5 decimals, and the 1000 divisor
            // after. For example, 50 × 40 / 1000 gives 2.
            var koef = mW ? 1000 : 1;
            var qry = $@"
SELECT {MainVar.FuncPrefix}fgetfiderpath(v.idfiders, 0) as fiderpath,
	CASE WHEN {(Config.Instance.ShowSerial ? "1 <> 1" : "1 = 1")} THEN namefider ELSE namefider {MainVar.DbPlus} ' (' {MainVar.DbPlus} (SELECT cast(serial as {(MainVar.cDB_TYPE == "ORA" ? "varchar2(20)" : "varchar")}) FROM t_schet WHERE idschet = {MainVar.FuncPrefix}fgetidschet(v.idfiders,null)) {MainVar.DbPlus} ')' END as namefider,
	{MainVar.FuncPrefix}fgetdirectionname(v.dr) as drs, gr1.val_pokaz as bval, gr2.val_pokaz as eval, {(MainVar.cDB_TYPE == "MS" ? "cast(str(gr2.val_pokaz - gr1.val_pokaz, 15, 5) as float)" : "cast(round(cast(gr2.val_pokaz - gr1.val_pokaz as numeric), 5) as double precision)")} as potr, koef, {(MainVar.cDB_TYPE == "MS" ? "cast(str((gr2.val_pokaz - gr1.val_pokaz) * koef, 15, 5) as float)" : "cast(round(cast((gr2.val_pokaz - gr1.val_pokaz) * koef as numeric), 5) as double precision)")} / {koef} as real_potr, 100 as rcode, v.idfiders, v.dr
FROM
(
	SELECT f.idfiders, namefider, tdr.dr as dr, koef
	FROM
    ( SELECT tf.idfiders, namefider, {MainVar.FuncPrefix}fgetfiderkoefau(tf.idfiders, {MainVar.DateToDateFormat(dtBeg)}) as koef FROM t_fiders tf) f {MainVar.CrossApply} channels_get(f.idfiders) tdr
	WHERE f.idfiders in ({selFiders})
) v
LEFT JOIN
(
	SELECT val_pokaz, idfiders, dr
	FROM {(regular ? "d_gr30" : "d_gr")}
	WHERE dt = {RestHelper.GetStrDate(dtBeg, tBeg)}
) gr1
ON ( gr1.idfiders = v.idfiders AND gr1.dr = v.dr )
LEFT JOIN
(
	SELECT val_pokaz, idfiders, dr
	FROM {(regular ? "d_gr30" : "d_gr")}
	WHERE dt = {RestHelper.GetStrDate(dtEnd, tEnd)}
) gr2
ON ( gr2.idfiders = v.idfiders AND gr2.dr = v.dr )
WHERE v.dr in ({dr})
ORDER BY idfiders, v.dr";
            return ExecuteQuery(qry, "tblAutoreadPT");
        }
    }
}
