using System;
using System.Collections;
using ARM;

namespace MailServer.Parser
{
    /// <summary>
    /// Recalculations after makets are stored: the load profile (d_gr.val) from the register
    /// readings (d_gr.val_pokaz), the day's readings into d_autoread, the half-hour profile.
    /// A profile value is stamped at the start of its interval.
    /// </summary>
    static class Recalc
    {
        public static void CopyGrToGr30(bool showError, DM dm, int idFider, DateTime dtStart, DateTime dtEnd)
        {
            dm.CopyGrToGr30(idFider, dtStart, dtEnd, showError);
        }

        /// <summary>
        /// Statement giving each reading of a feeder from dtStart up to before dtEnd the profile
        /// value of its interval: the next reading of the channel (up to dtEnd) less this one.
        /// </summary>
        private static string GrFromPokaz(int idFider, DateTime dtStart, DateTime dtEnd)
        {
            string s = dtStart.ToString(MainVar.cDTime), e = dtEnd.ToString(MainVar.cDTime);
            return "UPDATE d_gr g SET val = x.nxt - g.val_pokaz FROM (SELECT idfiders, dt, ind, dr, h25, " +
                "lead(val_pokaz) OVER (PARTITION BY dr, h25 ORDER BY dt) AS nxt FROM d_gr WHERE idfiders = " + idFider +
                " AND dt >= '" + s + "' AND dt <= '" + e + "' AND val_pokaz IS NOT NULL) x WHERE g.idfiders = x.idfiders" +
                " AND g.dt = x.dt AND g.ind = x.ind AND g.dr = x.dr AND g.h25 = x.h25 AND x.nxt IS NOT NULL AND g.dt < '" + e + "'";
        }

        /// <summary>
        /// The profile of the interval from dtStart to dtEnd from the readings at both ends, as a
        /// list of statements.
        /// </summary>
        public static object RecalcGrFromPokaz(int idFider, DateTime dtStart, DateTime dtEnd)
        {
            return new ArrayList { GrFromPokaz(idFider, dtStart, dtEnd) };
        }

        /// <summary>
        /// The statement that gives a day's profile from the day's readings.
        /// </summary>
        public static string RecalcPakazGr(DM dm, int idSchet, int idFider, DateTime date, int mode)
        {
            return GrFromPokaz(idFider, date.Date, date.Date.AddDays(1));
        }

        /// <summary>
        /// Statements writing the readings of the day's start (kind 1) or end (kind 2) into
        /// d_autoread (zn1) with the given rcode; dr 0 takes every channel.
        /// </summary>
        public static object RecalcArchiveData(DM dm, int idSchet, int idFider, int dr, DateTime date, int rcode, int kind)
        {
            DateTime dt = kind == 2 ? date.Date.AddDays(1) : date.Date;
            return new ArrayList
            {
                "INSERT INTO d_autoread (idfiders, dt, dr, zn1, rcode) SELECT idfiders, dt, dr, val_pokaz, " + rcode +
                " FROM d_gr WHERE idfiders = " + idFider + " AND dt = '" + dt.ToString(MainVar.cDTime) + "' AND h25 = 0 AND val_pokaz IS NOT NULL" +
                (dr != 0 ? " AND dr = " + dr : "") +
                " ON CONFLICT (idfiders, dt, dr) DO UPDATE SET zn1 = excluded.zn1, rcode = excluded.rcode"
            };
        }
    }
}
