/*
 * Reads one current value for a feeder from the database and chooses the query by parameter id.
 * Ids 401–404 take the newest d_autoread row, and 405–408 take the newest such row stamped exactly
 * at midnight. Ids 409–412 sum today's d_gr30 real_val and take the latest time. In each group the
 * dr column is 1 to 4. The first row is turned into an scData holding the value and its time. Any
 * other id, an empty result or any exception yields null.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace ARM
{
    /// <summary>
    /// Модуль загрузки данных АСК РСТ
    /// </summary>
    public static class ScadaDataModule
    {
        /// <summary>
        /// Получить данные
        /// </summary>
        /// <param name="dm">Диспетчер данных</param>
        /// <param name="idFid">Идентификатор источника</param>
        /// <param name="idParam">Идентификатор параметра</param>
        /// <param name="dt">Дата</param>
        /// <param name="mode">Режим</param>
        /// <returns>Возвращаемое значение</returns>
        public static scData? GetDataByParam(DM dm, int idFid, int idParam, DateTime? dt = null, int mode = 0)
        {
            try
            {
                IDataReader reader = null;
                switch (idParam)
                {
                    case 401:
                    case 402:
                    case 403:
                    case 404:
                        // MainVar.cDB_TYPE picks the SQL dialect: "MS" uses TOP 1 and anything
                        // else uses LIMIT 1. For example, idParam 402 queries dr=2.
                        if (MainVar.cDB_TYPE == "MS")
                            reader = dm.SelectNE(string.Format(
                                "select top 1 zn1,dt from d_autoread where idfiders={0} and dr={1} order by dt desc", 
                                idFid, idParam - 400));
                        else
                            reader = dm.SelectNE(string.Format(
                                "select zn1,dt from d_autoread where idfiders={0} and dr={1} order by dt desc limit 1",
                                idFid, idParam - 400));
                        break;
                    case 405:
                    case 406:
                    case 407:
                    case 408:
                        // Only readings whose time of day is 00:00:00 count here. For example,
                        // idParam 406 gives dr=406-404=2.
                        if (MainVar.cDB_TYPE == "MS")
                            reader = dm.SelectNE(string.Format(
                                "select top 1 zn1,dt from d_autoread " +
                                "where idfiders={0} and cast(dt as time)='00:00:00' and dr={1} order by dt desc", 
                                idFid, idParam - 404));
                        else
                            reader = dm.SelectNE(string.Format(
                                "select zn1,dt from d_autoread " +
                                "where idfiders={0} and cast(dt as time)='00:00:00' and dr={1} order by dt desc limit 1",
                                idFid, idParam - 404));
                        break;
                        

                    case 409:
                    case 410:
                    case 411:
                    case 412:
                        // The window runs from today at 00:00 up to, but not including, tomorrow
                        // at 00:00. For example, idParam 411 gives dr=3. An aggregate with no
                        // matching rows still returns one row of NULLs, which becomes NaN and
                        // DateTime.MinValue below.
                        reader = dm.SelectNE(string.Format(
                                "select sum(real_val),max(dt) from d_gr30 where idfiders={0} and dt>={1} and dt<{2} and dr={3}",
                            idFid,
                            MainVar.DateToDateFormat(DateTime.Today),
                            MainVar.DateToDateFormat(DateTime.Today.AddDays(1)),
                            idParam - 408));
                        break;

                    default:
                        // Unsupported ids return null without querying the database.
                        return null;
                }

                // A null reader is treated the same as a query that returned no rows.
                if (reader != null)
                {
                    if (reader.Read())
                    {
                        scData _scData = new scData() { 
                            idF = idFid, 
                            idP = idParam,
                            val = reader[0] is DBNull ? double.NaN : Convert.ToDouble(reader[0]),
                            dt =  reader[1] is DBNull ? DateTime.MinValue : Convert.ToDateTime(reader[1])
                        };
                        reader.Close();

                        return _scData;
                    }
                    reader.Close();
                }
                return null;
            }
            catch
            {
                // Database and conversion errors are swallowed here, so a caller gets null for
                // them just as it does for missing data.
                return null;
            }
        }
    }
}
