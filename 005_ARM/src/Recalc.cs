using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ARM
{
    /// <summary>
    /// Recalculation of a point's data after values are entered by hand or imported: a consumption
    /// spread over the load profile (d_gr), the forecast profile (d_gr30.pr_val), the daily readings
    /// (d_autoread) and the running readings of the profile (d_gr.val_pokaz) rebuilt from it, and
    /// the saldo. Methods that build SQL return an ArrayList of statements, or a string with the
    /// error; the profile is written through the database function AddToData.
    /// </summary>
    public static class Recalc
    {
        private static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        private static string Num(double v) { return v.ToString("R", inv); }

        /// <summary>Interval of the meter's profile in minutes (30 when it is not known).</summary>
        private static int Interval(DM dm, int idSchet)
        {
            int v = dm.GetNumberNE("select g.value from t_schet s, sp_grcom g where s.idschet={0} and s.idgrcom=g.idgrcom", idSchet);
            return v > 0 && v <= 1440 ? v : 30;
        }

        private static List<DateTime> Slots(DateTime dtBegin, DateTime dtEnd, int interval)
        {
            var res = new List<DateTime>();
            for (var d = dtBegin; d < dtEnd; d = d.AddMinutes(interval))
                res.Add(d);
            return res;
        }

        private static int Ind(DateTime dt, int interval)
        {
            return (int)((dt - dt.Date).TotalMinutes / interval) + 1;
        }

        /// <summary>Values of one table column by interval start, for a point and direction.</summary>
        private static Dictionary<DateTime, Tuple<double, int>> Values(DM dm, string table, string column, int fiderId, int dr, DateTime dtBegin, DateTime dtEnd)
        {
            var res = new Dictionary<DateTime, Tuple<double, int>>();
            var t = dm.ExecQryNE("select dt, " + column + ", rcode from " + table + " where idfiders={0} and dr={1} and dt>={2} and dt<{3} and h25=0 and " + column + " is not null",
                fiderId, dr, MainVar.DateToDateTimeFormat(dtBegin), MainVar.DateToDateTimeFormat(dtEnd));
            if (t != null)
                foreach (DataRow r in t.Rows)
                    res[Convert.ToDateTime(r[0])] = Tuple.Create(Convert.ToDouble(r[1]), r[2] is DBNull ? 0 : Convert.ToInt32(r[2]));
            return res;
        }

        /// <summary>
        /// Spreads val over the free slots in proportion to the weights (evenly when they sum to
        /// zero), rounded to digits; the rounding rest goes to the last slot.
        /// </summary>
        private static Dictionary<DateTime, double> Spread(List<DateTime> slots, Func<DateTime, double> weight, double val, int digits)
        {
            var res = new Dictionary<DateTime, double>();
            if (slots.Count == 0)
                return res;
            double sum = slots.Sum(s => Math.Max(0, weight(s)));
            double rest = val;
            for (int i = 0; i < slots.Count; i++)
            {
                double v = sum > 0 ? val * Math.Max(0, weight(slots[i])) / sum : val / slots.Count;
                v = i == slots.Count - 1 ? rest : Math.Round(v, digits);
                if (i == slots.Count - 1)
                    v = Math.Round(v, digits + 3);
                rest -= v;
                res[slots[i]] = v;
            }
            return res;
        }

        /// <summary>
        /// Writes the consumption val of [dtBegin, dtEnd) into the profile of the point (d_gr,
        /// direction dr) with the given rcode. Values read from the meter (rcode 100) stay unless
        /// allowEdit; fillType -1 keeps every existing value and fills only the empty intervals.
        /// The rest is spread: 1 by the profile of the point fillParam, 2 by the point's own
        /// profile, 3 by its profile a week before, otherwise evenly.
        /// </summary>
        public static object FillMeterData(DM dm, int fiderId, int idSchet, int dr, int fillType, string fillParam, DateTime dtBegin, DateTime dtEnd,
            double val, MainVar.Rcode rcode, bool showLog, bool allowEdit, int digits, int fillPlanType = 0)
        {
            try
            {
                if (dtEnd <= dtBegin)
                    return "Empty period";
                int interval = Interval(dm, idSchet);
                var slots = Slots(dtBegin, dtEnd, interval);
                var old = Values(dm, "d_gr", "val", fiderId, dr, dtBegin, dtEnd);
                var kept = slots.Where(s => old.ContainsKey(s) && (fillType == -1 || (!allowEdit && old[s].Item2 == 100))).ToList();
                var free = slots.Except(kept).ToList();
                if (free.Count == 0)
                    return "No intervals to fill";
                double rest = val - kept.Sum(s => old[s].Item1);

                Dictionary<DateTime, Tuple<double, int>> w = null;
                int fillFider;
                if (fillType == 1 && int.TryParse(fillParam, out fillFider) && fillFider > 0)
                    w = Values(dm, "d_gr", "val", fillFider, dr, dtBegin, dtEnd);
                else if (fillType == 2)
                    w = old;
                else if (fillType == 3)
                    w = Values(dm, "d_gr", "val", fiderId, dr, dtBegin.AddDays(-7), dtEnd.AddDays(-7)).ToDictionary(x => x.Key.AddDays(7), x => x.Value);
                var vals = Spread(free, s => w != null && w.ContainsKey(s) ? w[s].Item1 : 0, rest, Math.Max(0, digits));

                var sql = new ArrayList();
                foreach (var kv in vals)
                    sql.Add(MainVar.MakeExecSQL("AddToData", fiderId + ", '" + kv.Key.ToString(MainVar.cDTime) + "', " + Num(kv.Value) + ", 1, 1, " + dr + ", 29, 0, 255, " + (int)rcode + ", " + Ind(kv.Key, interval)));
                return sql;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Forecast spread by the point's actual half-hour profile a week before (evenly without one).</summary>
        public static object FillMeterIntelligencePrognosisDr(DM dm, int fiderId, int dr, DateTime dtBegin, DateTime dtEnd, double val, bool useKoef, bool replace, bool showLog)
        {
            return FillPrognosis(dm, fiderId, dr, dtBegin, dtEnd, val, useKoef,
                Values(dm, "d_gr30", "val", fiderId, dr, dtBegin.AddDays(-7), dtEnd.AddDays(-7)).ToDictionary(x => x.Key.AddDays(7), x => x.Value.Item1));
        }

        /// <summary>Forecast spread in proportion to the forecast already stored for the period (evenly without one).</summary>
        public static object FillMeterExistPrognosisDr(DM dm, int fiderId, int dr, DateTime dtBegin, DateTime dtEnd, double val, bool useKoef, bool replace, bool showLog)
        {
            return FillPrognosis(dm, fiderId, dr, dtBegin, dtEnd, val, useKoef,
                Values(dm, "d_gr30", "pr_val", fiderId, dr, dtBegin, dtEnd).ToDictionary(x => x.Key, x => x.Value.Item1));
        }

        private static object FillPrognosis(DM dm, int fiderId, int dr, DateTime dtBegin, DateTime dtEnd, double val, bool useKoef, Dictionary<DateTime, double> weights)
        {
            try
            {
                if (dtEnd <= dtBegin)
                    return "Empty period";
                if (useKoef)
                {
                    double k = dm.GetDouble("SELECT {0}fgetfiderkoef({1}, null){2}", MainVar.FuncPrefix, fiderId, MainVar.OraDual);
                    if (k != 0) val /= k;
                }
                var vals = Spread(Slots(dtBegin, dtEnd, 30), s => weights.ContainsKey(s) ? weights[s] : 0, val, 5);
                var sql = new ArrayList();
                foreach (var kv in vals)
                {
                    string key = string.Format("idfiders={0} and dt={1} and ind={2} and dr={3} and h25=0", fiderId, MainVar.DateToDateTimeFormat(kv.Key), Ind(kv.Key, 30), dr);
                    sql.Add(string.Format("update d_gr30 set pr_val={0} where {1}", Num(kv.Value), key));
                    sql.Add(string.Format("insert into d_gr30 (idfiders, dt, ind, dr, h25, pr_val, rcode) select {0}, {1}, {2}, {3}, 0, {4}, 107{5} where not exists (select 1 from d_gr30 where {6})",
                        fiderId, MainVar.DateToDateTimeFormat(kv.Key), Ind(kv.Key, 30), dr, Num(kv.Value), MainVar.OraDual, key));
                }
                return sql;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Rebuilds the daily readings (d_autoread.zn1) after dtFrom: from the last reading at or
        /// before dtFrom, each day's profile (d_gr) is added and the sum written as the next day's
        /// reading; a reading taken from the meter (rcode 100) stays and the sum goes on from it.
        /// The statements are run and returned. dirOverride, when given, replaces dr.
        /// </summary>
        public static object RecalcArchiveData(DM dm, int idSchet, int fiderId, int dr, DateTime dtFrom, int rcode, int? dirOverride = null, bool showLog = false)
        {
            if (dirOverride != null)
                dr = dirOverride.Value;
            var sql = new ArrayList();
            var b = dm.ExecQryNE("select dt, zn1 from d_autoread where idfiders={0} and dr={1} and dt=(select max(dt) from d_autoread where idfiders={0} and dr={1} and dt<={2} and zn1 is not null)",
                fiderId, dr, MainVar.DateToDateFormat(dtFrom.Date));
            if (b == null || b.Rows.Count == 0)
                return sql;
            DateTime baseDt = Convert.ToDateTime(b.Rows[0][0]).Date;
            double reading = Convert.ToDouble(b.Rows[0][1]);
            var meterRead = new Dictionary<DateTime, double>();
            var m = dm.ExecQryNE("select dt, zn1 from d_autoread where idfiders={0} and dr={1} and dt>{2} and rcode=100 and zn1 is not null", fiderId, dr, MainVar.DateToDateFormat(baseDt));
            if (m != null)
                foreach (DataRow r in m.Rows)
                    meterRead[Convert.ToDateTime(r[0])] = Convert.ToDouble(r[1]);
            var t = dm.ExecQryNE("select dt, val from d_gr where idfiders={0} and dr={1} and dt>={2} and val is not null order by dt",
                fiderId, dr, MainVar.DateToDateFormat(baseDt));
            if (t == null)
                return sql;
            foreach (var day in t.Rows.Cast<DataRow>().GroupBy(r => Convert.ToDateTime(r[0]).Date).OrderBy(g => g.Key))
            {
                reading += day.Sum(r => Convert.ToDouble(r[1]));
                DateTime next = day.Key.AddDays(1);
                if (meterRead.ContainsKey(next))
                {
                    reading = meterRead[next];
                    continue;
                }
                string key = string.Format("idfiders={0} and dr={1} and dt={2}", fiderId, dr, MainVar.DateToDateFormat(next));
                sql.Add(string.Format("update d_autoread set zn1={0}, rcode={1} where {2}", Num(reading), rcode, key));
                sql.Add(string.Format("insert into d_autoread (idfiders, dt, dr, zn1, rcode) select {0}, {1}, {2}, {3}, {4}{5} where not exists (select 1 from d_autoread where {6})",
                    fiderId, MainVar.DateToDateFormat(next), dr, Num(reading), rcode, MainVar.OraDual, key));
            }
            if (sql.Count > 0)
                dm.ExecSQL((string[])sql.ToArray(typeof(string)));
            return sql;
        }

        /// <summary>
        /// Rebuilds the running reading of each profile interval (d_gr.val_pokaz) from dtBegin: the
        /// day's reading (d_autoread) plus the profile so far that day, for every direction.
        /// </summary>
        public static void RecalcPakazGr(bool showLog, DM dm, int idSchet, int fiderId, DateTime dtBegin)
        {
            var sql = PakazSql(dm, fiderId, dtBegin, null);
            if (sql.Count > 0)
                dm.ExecSQL(sql.ToArray());
        }

        /// <summary>The same rebuild for one direction, as one batch of SQL for the caller to run.</summary>
        public static string RecalcPakazGr(DM dm, int idSchet, int fiderId, DateTime dtBegin, int dr)
        {
            return string.Join(";\n", PakazSql(dm, fiderId, dtBegin, dr));
        }

        private static List<string> PakazSql(DM dm, int fiderId, DateTime dtBegin, int? dr)
        {
            var sql = new List<string>();
            var t = dm.ExecQryNE("select dt, ind, dr, h25, val from d_gr where idfiders={0} and dt>={1}" + (dr == null ? "" : " and dr=" + dr) + " order by dr, dt, h25",
                fiderId, MainVar.DateToDateFormat(dtBegin.Date));
            if (t == null)
                return sql;
            foreach (var day in t.Rows.Cast<DataRow>().GroupBy(r => new { dr = Convert.ToInt32(r[2]), day = Convert.ToDateTime(r[0]).Date }))
            {
                object start = dm.GetObjectEx("select zn1 from d_autoread where idfiders={0} and dr={1} and dt={2}", fiderId, day.Key.dr, MainVar.DateToDateFormat(day.Key.day));
                if (start == null || start is DBNull)
                    continue;
                double reading = Convert.ToDouble(start);
                foreach (var r in day)
                {
                    reading += r[4] is DBNull ? 0 : Convert.ToDouble(r[4]);
                    sql.Add(string.Format("update d_gr set val_pokaz={0} where idfiders={1} and dt={2} and ind={3} and dr={4} and h25={5}",
                        Num(reading), fiderId, MainVar.DateToDateTimeFormat(Convert.ToDateTime(r[0])), r[1], r[2], r[3]));
                }
            }
            return sql;
        }

        /// <summary>
        /// The profile of the intervals in (dtBegin, dtEnd] rebuilt from the running readings
        /// (d_gr.val_pokaz): each value is its reading less the one before. An ArrayList of SQL, or the error.
        /// </summary>
        public static object RecalcGrFromPokaz(int fiderId, DateTime dtBegin, DateTime dtEnd)
        {
            try
            {
                var sql = new ArrayList();
                var t = MainVar.localDM.ExecQryNE("select dt, ind, dr, h25, val_pokaz from d_gr where idfiders={0} and dt>={1} and dt<={2} and val_pokaz is not null order by dr, dt, h25",
                    fiderId, MainVar.DateToDateTimeFormat(dtBegin), MainVar.DateToDateTimeFormat(dtEnd));
                if (t == null)
                    return "No data";
                foreach (var g in t.Rows.Cast<DataRow>().GroupBy(r => Convert.ToInt32(r[2])))
                {
                    var rows = g.ToList();
                    for (int i = 1; i < rows.Count; i++)
                        sql.Add(string.Format("update d_gr set val={0} where idfiders={1} and dt={2} and ind={3} and dr={4} and h25={5}",
                            Num(Convert.ToDouble(rows[i][4]) - Convert.ToDouble(rows[i - 1][4])), fiderId, MainVar.DateToDateTimeFormat(Convert.ToDateTime(rows[i][0])), rows[i][1], g.Key, rows[i][3]));
                }
                return sql;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>The half-hour profile (d_gr30) of a point rebuilt from its profile over [dtBegin, dtEnd].</summary>
        public static void CopyGrToGr30(bool showLog, DM dm, int fiderId, DateTime dtBegin, DateTime dtEnd)
        {
            dm.CopyGrToGr30(fiderId, dtBegin, dtEnd, showLog);
        }

        /// <summary>
        /// The saldo of a point: for each interval of [dtBegin, dtEnd) the import (direction
        /// 1+baseSource) less the export (2+baseSource), written to direction saldoSource+baseSource
        /// (rounded to digits when digits &gt; 0). dtChanges is set to the first interval written.
        /// </summary>
        public static object CalcSaldo(DM dm, int fiderId, int saldoSource, int baseSource, DateTime dtBegin, DateTime dtEnd, ref DateTime dtChanges, int digits)
        {
            try
            {
                int idSchet = dm.GetNumberNE("select {0}fgetidschet({1}, null){2}", MainVar.FuncPrefix, fiderId, MainVar.OraDual);
                int interval = Interval(dm, idSchet);
                var imp = Values(dm, "d_gr", "val", fiderId, 1 + baseSource, dtBegin, dtEnd);
                var exp = Values(dm, "d_gr", "val", fiderId, 2 + baseSource, dtBegin, dtEnd);
                var sql = new ArrayList();
                foreach (var s in imp.Keys.Union(exp.Keys).OrderBy(x => x))
                {
                    double v = (imp.ContainsKey(s) ? imp[s].Item1 : 0) - (exp.ContainsKey(s) ? exp[s].Item1 : 0);
                    if (digits > 0) v = Math.Round(v, digits);
                    if (dtChanges == DateTime.MinValue || s < dtChanges) dtChanges = s;
                    sql.Add(MainVar.MakeExecSQL("AddToData", fiderId + ", '" + s.ToString(MainVar.cDTime) + "', " + Num(v) + ", 1, 1, " + (saldoSource + baseSource) + ", 29, 0, 255, 107, " + Ind(s, interval)));
                }
                return sql;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
