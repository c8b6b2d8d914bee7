/*
 * Generates SQL text for consumption reports over d_gr or d_gr30 rows without running it. It
 * covers totals per fider and direction, totals split by the zones in v_zones, and the zone list.
 * The private helpers return fragments that must agree with one another: GetColumnDt gives the
 * date column, GetGroupByDt gives the matching GROUP BY expression, and GetWhereDt gives the range
 * bounds. All three branch on MainVar.cDB_TYPE ("PG", "MS", "ORA") and on periodPotr, useDt and
 * useCalcDate. Id lists pass through ToIdList before insertion, and any exception makes a public
 * builder return an empty string.
 */
using System;
using System.Globalization;

namespace ARM.RestHandlers
{
    internal class RequestConsumption
    {
        /// <summary>
        /// tTech wins over withLoss, which wins over withoutLoss. When all three are false, the
        /// expression is the difference real_val - real_val2.
        /// </summary>
        private static string MainFieldName(bool tTech, bool withLoss, bool withoutLoss)
        {
            if (tTech)
                return $"gr.val * {MainVar.FuncPrefix}fgetfiderkoef(gr.idfiders, gr.dt)";
            if (withLoss)
                return "real_val";
            if (withoutLoss)
                return "real_val2";
            return "(real_val - real_val2)";
        }

        /// <summary>
        /// Returns the expression that labels each row's period. It has to match GetGroupByDt,
        /// because every non-aggregated column must also be grouped.
        /// </summary>
        private static string GetColumnDt(int periodPotr, bool useDt, TimeSpan time, bool useCalcDate)
        {
            // For periods 1 and 6 with useCalcDate, "PG" shifts dt by the fider's CALC_DAY
            // (pr.val, default '1'). Below 15, it subtracts val-1 days. For example, with val 5, 4
            // March moves to 29 February, so it counts under February, while 5 March moves to 1
            // March. At 15 or more, it adds one month minus (val-1) days. For example, with val
            // 20, 20 January becomes 1 February (February) and 19 January becomes 31 January.
            if ((periodPotr == 1 || periodPotr == 6) & useCalcDate)
            {
                switch (MainVar.cDB_TYPE)
                {
                    case "PG":
                        if (useDt)
                        {
                            return "date_trunc('day', dt)";
                        }
                        else
                        {
                            return
                                periodPotr == 1
                                ? "date_trunc('month', dt - case when cast(coalesce(pr.val, '1') as int) < 15 then (coalesce(pr.val, '1') ||' day') :: interval - '1 day' else (coalesce(pr.val, '1') ||' day') :: interval - '1 month' - '1 day' end)"
                                : "date_trunc('year', dt - case when cast(coalesce(pr.val, '1') as int) < 15 then (coalesce(pr.val, '1') ||' day') :: interval - '1 day' else (coalesce(pr.val, '1') ||' day') :: interval - '1 month' - '1 day' end)"
                                ;
                        }
                    // In the calc-date branch, "MS" and "ORA" ignore both CALC_DAY and useDt and
                    // always truncate to the day.
                    case "MS":
                        return "convert(datetime, convert(varchar, dt, 104), 104)";
                    case "ORA":
                        return "trunc(dt)";
                    default:
                        return "";
                }
            }
            else
            {
                // Only periods 4 and 5 apply a time-of-day offset. For example, time 07:30 gives
                // 7*60+30 = 450 minutes, so a day runs from 07:30 to 07:30. All other periods use
                // 0.
                var time_minutes = 0;

                if (periodPotr == 4 || periodPotr == 5)
                    time_minutes = time.Hours * 60 + time.Minutes;

                // Without useDt, period 6 truncates to the year and period 1 to the month. Every
                // other case, and any useDt request, truncates to the day after subtracting the
                // offset.
                switch (MainVar.cDB_TYPE)
                {
                    case "PG":
                        if (periodPotr == 6 && !useDt)
                            return "date_trunc('year', (dt - interval '" + time_minutes + " minute'))";
                        else if (periodPotr == 1 && !useDt)
                            return "date_trunc('month', (dt - interval '" + time_minutes + " minute'))";
                        else
                            return "date_trunc('day', (dt - interval '" + time_minutes + " minute'))";
                    case "MS":
                        if (periodPotr == 6 && !useDt)
                            return "dateadd(year, datediff(year, 0, convert(datetime, convert(varchar, dateadd(minute, -" + time_minutes + ", dt), 104), 104)), 0)";
                        else if (periodPotr == 1 && !useDt)
                            return "dateadd(month, datediff(month, 0, convert(datetime, convert(varchar, dateadd(minute, -" + time_minutes + ", dt), 104), 104)), 0)";
                        else
                            return "convert(datetime, convert(varchar, dateadd(minute, -" + time_minutes + ", dt), 104), 104)";
                    // The minutes are divided by 24*60 so that they are subtracted as a fraction
                    // of a day from dt.
                    case "ORA":
                        if (periodPotr == 6 && !useDt)
                            return "trunc(dt - " + time_minutes + "/(24*60), 'YEAR')";
                        else if (periodPotr == 1 && !useDt)
                            return "trunc(dt - " + time_minutes + "/(24*60), 'MONTH')";
                        else return "trunc(dt - " + time_minutes + "/(24*60))";
                    // An unrecognised cDB_TYPE yields an empty string, which leaves an empty
                    // column expression in the query.
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Returns the same expressions as GetColumnDt with a trailing comma. The caller places it
        /// directly before "gr.idfiders" in the GROUP BY list.
        /// </summary>
        private static string GetGroupByDt(int periodPotr, bool useCalcDate, bool useDt, TimeSpan time)
        {
            if ((periodPotr == 1 || periodPotr == 6) & useCalcDate)
            {
                switch (MainVar.cDB_TYPE)
                {
                    case "PG":
                        if (useDt)
                        {
                            return "date_trunc('day', dt), ";
                        }
                        else
                        {
                            return periodPotr == 1
                                ? "date_trunc('month', dt - case when cast(coalesce(pr.val, '1') as int) < 15 then (coalesce(pr.val, '1') ||' day') :: interval - '1 day' else (coalesce(pr.val, '1') ||' day') :: interval - '1 month' - '1 day' end), "
                                : "date_trunc('year', dt - case when cast(coalesce(pr.val, '1') as int) < 15 then (coalesce(pr.val, '1') ||' day') :: interval - '1 day' else (coalesce(pr.val, '1') ||' day') :: interval - '1 month' - '1 day' end), "
                                ;
                        }
                    case "MS":
                        return "convert(datetime, convert(varchar, dt, 104), 104), ";
                    case "ORA":
                        return "trunc(dt), ";
                    default:
                        return "";
                }
            }
            else
            {
                var time_minutes = 0;

                if (periodPotr == 4 || periodPotr == 5)
                    time_minutes = time.Hours * 60 + time.Minutes;

                switch (MainVar.cDB_TYPE)
                {
                    // Unlike GetColumnDt, this returns an empty string when there is no useDt and
                    // the period is neither 1 nor 6. Rows then aggregate over the whole range, and
                    // the caller wraps dts in max() to match.
                    case "PG":
                        if (periodPotr == 6 && !useDt)
                            return "date_trunc('year', (dt - interval '" + time_minutes + " minute')) ,";
                        else if (periodPotr == 1 && !useDt)
                            return "date_trunc('month', (dt - interval '" + time_minutes + " minute')) ,";
                        else if (useDt)
                            return "date_trunc('day', (dt - interval '" + time_minutes + " minute')) ,";
                        else return string.Empty;
                    case "MS":
                        if (periodPotr == 6 && !useDt)
                            return "dateadd(year, datediff(year, 0, convert(datetime, convert(varchar, dateadd(minute, -" + time_minutes + ", dt), 104), 104)), 0) ,";
                        else if (periodPotr == 1 && !useDt)
                            return "dateadd(month, datediff(month, 0, convert(datetime, convert(varchar, dateadd(minute, -" + time_minutes + ", dt), 104), 104)), 0) ,";
                        else if (useDt)
                            return "convert(datetime, convert(varchar, dateadd(minute, -" + time_minutes + ", dt), 104), 104) ,";
                        else return string.Empty;
                    case "ORA":
                        if (periodPotr == 6 && !useDt)
                            return "trunc(dt - " + time_minutes + "/(24*60), 'YEAR') ,";
                        else if (periodPotr == 1 && !useDt)
                            return "trunc(dt - " + time_minutes + "/(24*60), 'MONTH') ,";
                        else if (useDt)
                            return "trunc(dt - " + time_minutes + "/(24*60)) ,";
                        else return string.Empty;
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Returns a range bound. The period-label shift is applied forward here, so that the
        /// bounds line up with the shifted periods.
        /// </summary>
        private static string GetWhereDt(DateTime dt, int periodPotr, bool useCalcDate, TimeSpan time)
        {
            if ((periodPotr == 1 || periodPotr == 6) & useCalcDate)
            {
                switch (MainVar.cDB_TYPE)
                {
                    case "PG":
                        // This is the reverse of the "PG" calc-date shift. For example, with
                        // CALC_DAY 5 a bound of 1 March becomes 5 March, the start of the shifted
                        // March.
                        return MainVar.DateToDateTimeFormat(dt) + " + case when cast(coalesce(pr.val, '1') as int) < 15 then (coalesce(pr.val, '1') ||' day') :: interval - '1 day' else (coalesce(pr.val, '1') ||' day') :: interval - '1 month' - '1 day' end ";
                    case "MS":
                        return MainVar.DateToDateTimeFormat(dt);
                    case "ORA":
                        return MainVar.DateToDateTimeFormat(dt);
                    default:
                        return "";
                }
            }
            else
            {
                var time_minutes = 0;

                if (periodPotr == 4 || periodPotr == 5)
                    time_minutes = time.Hours * 60 + time.Minutes;

                switch (MainVar.cDB_TYPE)
                {
                    case "PG":
                        // The time offset moves the bound forward. For example, 450 minutes turns
                        // midnight into 07:30. Periods other than 4 and 5 add 0.
                        return MainVar.DateToDateTimeFormat(dt) + " + '" + time_minutes + " minute'";
                    case "MS":
                        return "dateadd(minute, " + time_minutes + ", " + MainVar.DateToDateTimeFormat(dt) + ")";
                    case "ORA":
                        return MainVar.DateToDateTimeFormat(dt) + " + " + time_minutes + "/(24*60)";
                    default:
                        return "";
                }
            }
        }

        private static string TableName(bool isTech)
        {
            return isTech ? "d_gr" : "d_gr30";
        }

        /// <summary>
        /// Splits a comma list, trims each item and parses it as a long, then rejoins the canonical
        /// numbers. For example, " 12, 7" becomes "12,7". An empty string or an empty item, as in
        /// "1,,2", throws FormatException, which the callers catch.
        /// </summary>
        private static string ToIdList(string ids)
        {
            var parts = ids.Split(',');
            for (var i = 0; i < parts.Length; i++)
            {
                long id;
                if (!long.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    throw new FormatException("Invalid identifier list: " + ids);
                parts[i] = id.ToString(CultureInfo.InvariantCulture);
            }
            return string.Join(",", parts);
        }

        public static string GetQueryConsumption(bool useDt, int periodPotr, 
            bool isTech, 
            bool useCalcDate, bool useAutoread, bool regular, bool withLoss, bool withoutLoss, TimeSpan time, 
            string fiders, DateTime dtPotrBeg, DateTime dtPotrEnd, string drPotr, bool mW)
        {
            try
            {
                // In mW mode every sum is divided by 1000.
                var m_k = mW ? 1000 : 1;

                fiders = ToIdList(fiders);
                drPotr = ToIdList(drPotr);

                var whereDtBeg = GetWhereDt(dtPotrBeg, periodPotr, useCalcDate, time);
                // The end bound is the day after dtPotrEnd, compared with "<". This makes the
                // whole end day inclusive whatever time dtPotrEnd carries.
                var whereDtEnd = GetWhereDt(dtPotrEnd.Date.AddDays(1), periodPotr, useCalcDate, time);

                var autoRead = string.Empty;

                // The extra val_autoread column calls the consumptionbyautoreadwithcalc function,
                // adding a "t" suffix when regular is false. The last argument is 'd' for useDt,
                // 'm' for period 1 or 'y' for period 6. Other periods pass the explicit range
                // bounds instead.
                if (useAutoread)
                {
                    if (useDt)
                    {
                        autoRead = $", {MainVar.FuncPrefix}consumptionbyautoreadwithcalc{(regular ? string.Empty : "t")}(idfiders, dr, dts, null, 'd') / {m_k} as val_autoread";
                    }
                    else
                    {
                        if (periodPotr == 1)
                            autoRead = $", {MainVar.FuncPrefix}consumptionbyautoreadwithcalc{(regular ? string.Empty : "t")}(idfiders, dr, dts, null, 'm') / {m_k} as val_autoread";
                        else if (periodPotr == 6)
                            autoRead = $", {MainVar.FuncPrefix}consumptionbyautoreadwithcalc{(regular ? string.Empty : "t")}(idfiders, dr, dts, null, 'y') / {m_k} as val_autoread";
                        else
                            autoRead = $", {MainVar.FuncPrefix}consumptionbyautoreadwithcalc{(regular ? string.Empty : "t")}(idfiders, dr, {whereDtBeg}, {whereDtEnd}, null) / {m_k} as val_autoread";
                    }
                }

                var mainFieldName = MainFieldName(isTech, withLoss, withoutLoss);

                // dts is wrapped in max() when it is not grouped, that is, when there is no useDt
                // and the period is neither 1 nor 6. The sum is rounded to 6 decimals, using
                // str(...,15,6) on "MS". useCalcDate adds the t_fidersparam join that provides the
                // pr.val used by the date fragments. The ORDER BY leads with dts only when dts is
                // grouped.
                return
                $@" 
SELECT d.* {autoRead} FROM 
(
	SELECT gr.idfiders, tf.namefider as namefider, {MainVar.FuncPrefix}fgetfiderpath(gr.idfiders, 0) as fiderpath, {MainVar.FuncPrefix}fGetDirectionName(dr) drs, {(useDt || periodPotr == 1 || periodPotr == 6 ? string.Empty : "max(")}{GetColumnDt(periodPotr, useDt, time, useCalcDate)}{(useDt || periodPotr == 1 || periodPotr == 6 ? string.Empty : ")")} as dts, {(MainVar.cDB_TYPE == "MS" ? $"cast(str(sum({mainFieldName}), 15, 6) as float)" : $"cast(round(sum({mainFieldName}), 6) as double precision)")}/{m_k} as real_val, max(rcode) as rcode, dr
	FROM {TableName(isTech)} gr, t_fiders tf{(useCalcDate ? " left join t_fidersparam pr on paramname ='CALC_DAY' and pr.idfiders=tf.idFiders" : string.Empty)}
	WHERE gr.idfiders = tf.idfiders AND gr.idfiders in ({fiders}) AND dt >= {whereDtBeg} AND dt < {whereDtEnd} AND dr in ({drPotr})
	GROUP BY {GetGroupByDt(periodPotr, useCalcDate, useDt, time)} gr.idfiders, tf.namefider, dr
) d
ORDER BY {(useDt || periodPotr == 1 || periodPotr == 6 ? "dts," : string.Empty)} idfiders, dr";
            }
            catch (Exception ex)
            {
                // An exception, including a bad id list, is logged and an empty string is returned
                // in place of SQL.
                RestHelper.Log(ex);
                return "";
            }
        }

        /// <summary>
        /// Only useDt or period 1 adds dts to the SELECT and GROUP BY, so period 6 gives a single
        /// row per fider, direction and zone across the range.
        /// </summary>
        public static string GetZonesConsumption(bool useDt, int periodPotr, 
            bool useCalcDate, bool tTech, string selFiders, TimeSpan time, bool withLoss, bool withoutLoss, DateTime dtPotrBeg, DateTime dtPotrEnd, string drPotr, int zonePotr, bool mW)
        {
            try
            {
                var m_k = mW ? 1000 : 1;

                selFiders = ToIdList(selFiders);
                drPotr = ToIdList(drPotr);

                var beginDate = GetWhereDt(dtPotrBeg, periodPotr, useCalcDate, time);
                var endDate = GetWhereDt(dtPotrEnd.Date.AddDays(1), periodPotr, useCalcDate, time);

                var columnDt = GetColumnDt(periodPotr, useDt, time, useCalcDate);

                var mainFieldName = MainFieldName(tTech, withLoss, withoutLoss);

                // Rows are matched to zones for the configured idstree whose ind lies between
                // startw and endw and whose season includes the month of dt. The outer CALC_DAY
                // join makes pr.val available to the columnDt expression in the outer SELECT and
                // GROUP BY.
                return $@"
SELECT g.idfiders, {MainVar.FuncPrefix}fGetDirectionName(g.dr) drs, z.idzone, z.namezone, z.color, sum({(MainVar.cDB_TYPE == "MS" ? "cast(str(real_val, 15, 6) as float)" : MainVar.cDB_TYPE == "PG" ? "cast(round(cast(real_val as numeric), 6) as float)" : "cast(round(real_val, 6) as float)")})/{m_k} as real_val{(useDt || periodPotr == 1 ? $", {columnDt} as dts" : string.Empty)}, max(rcode) as rcode
FROM
(
	SELECT gr.idfiders, dr, {mainFieldName} as real_val, ind, dt, rcode
	FROM {TableName(tTech)} gr
	{(useCalcDate ? " left join t_fidersparam pr on paramname ='CALC_DAY' and pr.idfiders=gr.idFiders" : string.Empty)}
	WHERE gr.idfiders in ({selFiders}) AND dt >= {beginDate} AND dt < {endDate} AND dr in ({drPotr})
) g
{(useCalcDate ? " left join t_fidersparam pr on paramname ='CALC_DAY' and pr.idfiders=g.idFiders" : string.Empty)},
(
	SELECT v.*, m.idmonth
	FROM v_zones v, t_seasonsmonth m
	WHERE v.idstree = {zonePotr} AND v.idseason = m.idseason
) z
WHERE g.ind >= z.startw AND ind <= z.endw AND z.idmonth = {(MainVar.cDB_TYPE == "ORA" ? "extract(month from g.dt)" : MainVar.cDB_TYPE == "MS" ? "month(g.dt)" : "DATE_PART('MONTH', g.dt)")}
GROUP BY g.idfiders, g.dr, z.idZone, z.namezone, z.color{(useDt || periodPotr == 1 ? $", {columnDt}" : string.Empty)}
ORDER BY z.idzone";
            }
            catch (Exception ex)
            {
                RestHelper.Log(ex);
                return "";
            }
        }

        /// <summary>
        /// Returns fixed query text that does not depend on any setting.
        /// </summary>
        public static string GetZones()
        {
            return "SELECT * FROM sp_seasonw";
        }
    }
}
