using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using ARM;
using ARM.UI;

namespace Common
{
    /// <summary>
    /// The database side of the mail server: tasks, the data a maket writes, the checks of a
    /// maket's completeness, and the archive of sent makets (ms_arcdata).
    /// </summary>
    public class dbManager
    {
        private readonly DM dm;

        /// <summary>
        /// The number of this system (t_sysparam SYSTEM_ID, 0 without one), written into a maket
        /// header whose object is "0".
        /// </summary>
        public int ContractId;

        public dbManager(DM dm)
        {
            this.dm = dm;
            ContractId = Math.Max(0, dm.GetNumberNE("select val from t_sysparam where paramname = 'SYSTEM_ID'"));
        }

        /// <summary>
        /// Runs a batch of statements; a failure is thrown to the caller.
        /// </summary>
        public void UseRequest(string sql)
        {
            dm.ExecCommand(false, sql);
        }

        private DataTable Query(string sql, params object[] values)
        {
            lock (dm)
            {
                using (IDbCommand cmd = Command(sql, values))
                {
                    var table = new DataTable();
                    using (IDataReader reader = cmd.ExecuteReader())
                        table.Load(reader);
                    return table;
                }
            }
        }

        private void Execute(string sql, params object[] values)
        {
            lock (dm)
            {
                using (IDbCommand cmd = Command(sql, values))
                    cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A command on the data module's connection with the values as parameters @p0, @p1, ...
        /// </summary>
        private IDbCommand Command(string sql, object[] values)
        {
            return MainVar.AddParameters(DM.getNewDbCommand(sql, dm.DBCon), values);
        }

        private static string Str(DataRow r, string col, string def)
        {
            return r.Table.Columns.Contains(col) && !(r[col] is DBNull) ? r[col].ToString() : def;
        }

        private static bool Flag(DataRow r, string col, bool def)
        {
            return r.Table.Columns.Contains(col) && !(r[col] is DBNull) ? Convert.ToInt32(r[col]) != 0 : def;
        }

        /// <summary>
        /// The task with its maket settings; settings a task leaves empty take the common maket
        /// defaults of the configuration. Null when there is no such task.
        /// </summary>
        public MailTaskRecord GetTaskById(int taskId, DateTime date)
        {
            DataTable t = Query("select * from ms_tasks where idtask = @p0", taskId);
            if (t.Rows.Count == 0) return null;
            DataRow r = t.Rows[0];
            Config c = Config.Instance;
            string ds = Str(r, "decseparator", c.CommonMaket_ds.ToString());
            return new MailTaskRecord
            {
                TaskId = taskId,
                TransportId = Convert.ToInt32(r["idtransport"]),
                MaketId = Convert.ToInt32(r["idmaket"]),
                ObjectId = Str(r, "objectid", "0"),
                DateMask = Str(r, "datemask", c.CommonMaket_dm),
                NumberMask = Str(r, "numbermask", c.CommonMaket_nm),
                DecimalSeparator = ds.Length > 0 ? ds[0] : c.CommonMaket_ds,
                ZeroValue = Str(r, "zerovalue", c.CommonMaket_0),
                NullValue = Str(r, "nullvalue", ""),
                DrMask = Str(r, "drmask", ""),
                FileMask = Str(r, "filemask", "<yyyyMMdd>_" + taskId + ".txt"),
                FinalCR = Flag(r, "finalcr", c.CommonMaket_CR),
                FinalColon = Flag(r, "finalcolon", c.CommonMaket_ld),
                RawIdAsGroupId = Flag(r, "rawidasgroupid", false),
                IsForecast = Flag(r, "isforecast", false),
                Without4950HH = Flag(r, "without4950hh", false),
                H25AtNaturalPosition = Flag(r, "h25atnaturalposition", false),
                SendFullDataOnly = Flag(r, "sendfulldataonly", false),
                IsFiderListFromRP = Flag(r, "isfiderlistfromrp", false),
                UPPDManualStep = (UPPDManualStep)Convert.ToInt32(Str(r, "uppdstep", "0")),
                EnergyUnit = (EnergyUnits)Convert.ToInt32(Str(r, "energyunit", "0"))
            };
        }

        /// <summary>
        /// Checks how many of a day's values are there: a day has period values, one more on the
        /// day the clocks go back and one less on the day they go forward (when the configuration
        /// follows daylight saving). Fewer values than that is a DataError.
        /// </summary>
        public SMaketProcessingResult DataIntegrutyCheck(int period, int present, DateTime date)
        {
            int expected = period;
            EDayLightSavingType dst = DayLightSavingTime.GetDayLightSavingTime(date, Config.Instance.IsUseDaylightSavingTime);
            if (dst == EDayLightSavingType.SummerToWinter) expected++;
            if (dst == EDayLightSavingType.WinterToSummer) expected--;
            var result = new SMaketProcessingResult(expected > 0 ? Math.Min(100, present * 100 / expected) : 100);
            result.ReturnCode = present >= expected ? eMaketReturnCode.DataOk : eMaketReturnCode.DataError;
            return result;
        }

        /// <summary>
        /// One result for many: the worst return code and the smallest share of data.
        /// </summary>
        public SMaketProcessingResult MPRConsolidation(SMaketProcessingResult[] results)
        {
            var result = new SMaketProcessingResult(100);
            foreach (SMaketProcessingResult r in results)
            {
                if (r.ReturnCode > result.ReturnCode) result.ReturnCode = r.ReturnCode;
                if (r.DataPercentage < result.DataPercentage) result.DataPercentage = r.DataPercentage;
            }
            return result;
        }

        /// <summary>
        /// The day's hourly values (from d_gr30) of the feeder channels of a task (ms_mailfiders),
        /// in the order of their maket codes. The value of the repeated hour of the day the clocks
        /// go back is the 25th. With useKoef, and the task's combine_bitmap bit 8 on, the values
        /// are multiplied by the feeder's ratio; a task in MWt gets them divided by 1000.
        /// </summary>
        public List<FiderGrInfo> GetFiderDataGR(MailTaskRecord task, DateTime date, bool useKoef, bool byChannel, int integration = 60,
            int step = 1, bool lossOnly = false, object filter = null)
        {
            var list = new List<FiderGrInfo>();
            DateTime day = date.Date;
            int bitmap = dm.GetNumberNE("select combine_bitmap from ms_tasks where idtask = {0}", task.TaskId);
            bool koefOn = useKoef && bitmap > 0 && (bitmap & 8) > 0;
            DataTable fiders = Query("select subelement_id, coalesce(dr, 1) as dr, coalesce(codeinmaket, '') as codeinmaket from ms_mailfiders where idtask = @p0 order by 3, 2", task.TaskId);
            foreach (DataRow f in fiders.Rows)
            {
                int id = Convert.ToInt32(f["subelement_id"]);
                var info = new FiderGrInfo(id, 25) { Dt = day, Dr = Convert.ToInt32(f["dr"]), CodeInMaket = f["codeinmaket"].ToString() };
                double koef = 1;
                if (koefOn)
                {
                    koef = dm.GetDoubleNE("select {0}fgetfiderkoef({1}, {2})", MainVar.FuncPrefix, id, MainVar.DateToDateTimeFormatNoZone(day));
                    if (koef == 0 || double.IsNaN(koef) || koef == double.MinValue) koef = 1;
                }
                double unit = task.EnergyUnit == EnergyUnits.MWt ? 1000 : 1;
                DataTable vals = Query("select dt, h25, val from d_gr30 where idfiders = @p0 and dr = @p1 and dt >= @p2 and dt < @p3 and val is not null",
                    id, info.Dr, day, day.AddDays(1));
                foreach (DataRow v in vals.Rows)
                {
                    DateTime dt = Convert.ToDateTime(v["dt"]);
                    int slot = Convert.ToInt32(v["h25"]) != 0 ? 24 : dt.Hour;
                    info.Val[slot].Val += Convert.ToDouble(v["val"]) * koef / unit;
                    info.Val[slot].DataPresent = true;
                }
                int present = 0;
                for (int i = 0; i < info.Val.Length; i++)
                {
                    info.Val[i].Val = Math.Round(info.Val[i].Val, Config.Instance.MaxDecimalPrecision, MidpointRounding.AwayFromZero);
                    if (!info.Val[i].DataPresent) continue;
                    present++;
                    info.SumVal += info.Val[i].Val;
                }
                info.SumVal = Math.Round(info.SumVal, Config.Instance.MaxDecimalPrecision, MidpointRounding.AwayFromZero);
                info.DataIntegrity = DataIntegrutyCheck(24, present, day);
                list.Add(info);
            }
            return list;
        }

        /// <summary>
        /// Keeps the values of a maket in the archive (ms_arcdata), at the given stage and state,
        /// replacing what the archive held for the same feeder channel, day and stage.
        /// </summary>
        public void SaveManualData(List<FiderGrInfo> list, int stage, int state)
        {
            foreach (FiderGrInfo f in list)
            {
                string vals = String.Join(";", f.Val.Select(v => v.DataPresent ? v.Val.ToString("R", CultureInfo.InvariantCulture) : ""));
                Execute("delete from ms_arcdata where idfiders = @p0 and dr = @p1 and dt = @p2 and stage = @p3", f.IdFider, f.Dr, f.Dt, stage);
                Execute("insert into ms_arcdata (idfiders, dr, dt, stage, state, codeinmaket, vals, dtsave) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                    f.IdFider, f.Dr, f.Dt, stage, state, f.CodeInMaket, vals, DateTime.Now);
            }
        }

        /// <summary>
        /// Puts into list, for each feeder channel of source, the values archived for it at the
        /// asking stage and allowed to be sent; a channel with no such values is left out.
        /// </summary>
        public void RestoreManualData(FiderGrInfo[] source, ref List<FiderGrInfo> list)
        {
            foreach (FiderGrInfo f in source)
            {
                DataTable t = Query("select vals from ms_arcdata where idfiders = @p0 and dr = @p1 and dt = @p2 and stage = @p3 and state = @p4",
                    f.IdFider, f.Dr, f.Dt, UPPD_ARC_STAGE.DATA_ASKING, UPPD_ARC_STATE.ALLOW_TO_SEND);
                if (t.Rows.Count == 0) continue;
                string[] vals = t.Rows[0]["vals"].ToString().Split(';');
                var restored = new FiderGrInfo(f.IdFider, f.Val.Length) { Dt = f.Dt, Dr = f.Dr, CodeInMaket = f.CodeInMaket, FiderType = f.FiderType };
                int present = 0;
                for (int i = 0; i < vals.Length && i < restored.Val.Length; i++)
                {
                    if (vals[i] == "") continue;
                    restored.Val[i].Val = double.Parse(vals[i], CultureInfo.InvariantCulture);
                    restored.Val[i].DataPresent = true;
                    restored.SumVal += restored.Val[i].Val;
                    present++;
                }
                restored.DataIntegrity = DataIntegrutyCheck(24, present, f.Dt);
                list.Add(restored);
            }
        }

        /// <summary>
        /// The request that records a written maket's values in the archive at the given stage;
        /// the host runs it once the maket is out.
        /// </summary>
        public Action setArchivDataGPRequest(List<FiderGrInfo> list, MailTaskRecord task, int stage)
        {
            var sent = new List<FiderGrInfo>(list);
            return () => SaveManualData(sent, stage, UPPD_ARC_STATE.ALLOW_TO_SEND);
        }
    }
}
