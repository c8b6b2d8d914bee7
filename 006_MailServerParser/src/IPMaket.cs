using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using ARM;
using ARM.Properties;
using ARM.UI;
using Common;

namespace MailServer.Parser
{
    /// <summary>
    /// The base of every maket parser: DoParsing reads a maket file into ParamList, AddToDataBase
    /// stores what was read, DoDeParsing writes a maket from the database.
    /// </summary>
    public abstract class IPMaket
    {
        public struct AcceptibleValues
        {
            public double Val;
            public bool IsDataPresent;
        }

        /// <summary>One row of a maket: a code, a channel and its values.</summary>
        public class MaketData
        {
            public string mCodeFider;
            public int mCodeParam;
            public long mSerial;
            public AcceptibleValues[] mParam;
        }

        /// <summary>A parsed maket handed to AddToDataBase.</summary>
        public class SMaketItem
        {
            public IPMaket Maket;
        }

        public string HeaderDateMask = "yyMMdd";
        public string NumberMask = "0.000000";
        public string ZeroMask = "0";
        public string NullMask = "";
        public string mCodeCompany = "";
        public string DrMask = "";
        public char DecSeparator = ',';
        public bool NeedCRAfterData;
        public bool NeedLastDot;
        public bool IsForecast;
        public bool without4950HH;
        public bool H25AtNaturalPosition;
        public int IntPeriod = 24;
        public MaketTypes maket;
        public ArrayList ParamList;

        protected DateTime _mDate;

        public DateTime mDate
        {
            get { return _mDate; }
            set { _mDate = value; }
        }

        /// <summary>
        /// Makets of this type are not read: the file is reported and skipped.
        /// </summary>
        public virtual IPMaket DoParsing(FileStream fin, ref SMaketProcessingResult outDataResult, int inTransport)
        {
            WWErrors.ToConsole((int)Errors.eMSG.Error, inTransport, CommonResource.logErrPacketType, (int)maket, Path.GetFileName(fin.Name));
            return null;
        }

        /// <summary>
        /// Makets of this type are not written.
        /// </summary>
        public virtual SMaketProcessingResult DoDeParsing(MailTaskRecord Task, DateTime date, StreamWriter newFile, ref string SpecialFileName,
            ref string SpecialEmailSubject)
        {
            WWErrors.ToConsole((int)Errors.eMSG.Error, Task.TransportId, CommonResource.logErrPacketType, (int)maket, "");
            return new SMaketProcessingResult(0) { ReturnCode = eMaketReturnCode.DontSend };
        }

        public virtual SMaketProcessingResult AddToDataBase(int inTaskID, SMaketItem myIMaket)
        {
            return AddToDataBaseCommon(inTaskID, myIMaket, DBProcessTypeEnum.Graph);
        }

        /// <summary>
        /// Stores the hourly rows of a maket (slots 0..23 the hours of the day, slot 24 the repeated
        /// hour of the day the clocks go back, unless the task puts it in its natural place after
        /// 03:00) for the feeder channel of the task (ms_mailfiders) whose maket code is the row's
        /// code, preferring the channel the row names. Values are divided by the feeder's ratio when
        /// the task's combine_bitmap bit 8 is on, and taken times 1000 for a task in MWt. A meter with
        /// an hourly graph (idgrcom 50) gets the hour, any other two half-hours of half the value;
        /// then the day is copied into d_gr30. A row no channel of the task carries is a DataError.
        /// </summary>
        protected SMaketProcessingResult AddToDataBaseCommon(int inTaskID, SMaketItem myIMaket, DBProcessTypeEnum processType)
        {
            const int tmpSource = 102;
            const int repeatedHour = 3;
            IPMaket m = myIMaket.Maket;
            MailTaskRecord task = Program.dbManager.GetTaskById(inTaskID, m.mDate);
            int bitmap = MainVar.localDM.GetNumberNE("SELECT combine_bitmap FROM ms_tasks WHERE idtask = {0}", inTaskID);
            bool useKoef = bitmap > 0 && (bitmap & 8) > 0;
            double unit = task.EnergyUnit == EnergyUnits.MWt ? 1000 : 1;
            bool natural = task.H25AtNaturalPosition &&
                DayLightSavingTime.GetDayLightSavingTime(m.mDate, Config.Instance.IsUseDaylightSavingTime) == EDayLightSavingType.SummerToWinter;
            DateTime day = m.mDate.Date;
            int stored = 0, rows = 0;
            DataTable f = MainVar.localDM.ExecQryNE("select subelement_id, coalesce(dr, 1) as dr, codeinmaket from ms_mailfiders where idtask = {0}", inTaskID);

            foreach (MaketData d in m.ParamList)
            {
                rows++;
                DataRow fider = null;
                foreach (DataRow r in f.Rows)
                {
                    if (r["codeinmaket"].ToString() != d.mCodeFider) continue;
                    if (fider == null || Convert.ToInt32(r["dr"]) == d.mCodeParam) fider = r;
                }
                if (fider == null)
                {
                    WWErrors.ToConsole((int)Errors.eMSG.Error, inTaskID, CommonResource.errProcessErrData, d.mCodeFider, d.mCodeParam);
                    continue;
                }
                int id = Convert.ToInt32(fider["subelement_id"]);
                int dr = Convert.ToInt32(fider["dr"]);
                double koef = 1;
                if (useKoef)
                {
                    koef = MainVar.localDM.GetDoubleNE("SELECT {0}fgetfiderkoef(idfiders, {1}) FROM t_fiders WHERE idfiders = {2}",
                        MainVar.FuncPrefix, MainVar.DateToDateTimeFormatNoZone(day), id);
                    if (koef == 0 || koef == double.MinValue || double.IsNaN(koef)) koef = 1;
                }
                bool hourly = MainVar.localDM.GetNumberNE("select idgrcom from t_schet where idfiders = {0} and dt_end is null", id) == 50;

                var sql = new StringBuilder();
                for (int i = 0; i < d.mParam.Length && i < 25; i++)
                {
                    if (!d.mParam[i].IsDataPresent) continue;
                    int hour = i, h25 = 0;
                    if (natural && i == repeatedHour + 1) { hour = repeatedHour; h25 = 1; }
                    else if (natural && i > repeatedHour + 1) hour = i - 1;
                    else if (i == 24) { hour = repeatedHour; h25 = 1; }
                    double val = Math.Round(d.mParam[i].Val / koef * unit, Config.Instance.MaxDecimalPrecision, MidpointRounding.AwayFromZero);
                    DateTime dt = day.AddHours(hour);
                    string v = val.ToString(CultureInfo.InvariantCulture);
                    if (hourly)
                    {
                        sql.Append(MainVar.MakeExecSQL("addtodata", $"{id}, '{dt.ToString(MainVar.cDTime)}', {v}, 1, 1, {dr}, {(int)processType}, {h25}, 255, {tmpSource}, {hour + 1}") + ";");
                    }
                    else
                    {
                        string half = (val / 2).ToString(CultureInfo.InvariantCulture);
                        sql.Append(MainVar.MakeExecSQL("addtodata", $"{id}, '{dt.ToString(MainVar.cDTime)}', {half}, 1, 1, {dr}, {(int)processType}, {h25}, 255, {tmpSource}, {hour * 2 + 1}") + ";");
                        sql.Append(MainVar.MakeExecSQL("addtodata", $"{id}, '{dt.AddMinutes(30).ToString(MainVar.cDTime)}', {half}, 1, 1, {dr}, {(int)processType}, {h25}, 255, {tmpSource}, {hour * 2 + 2}") + ";");
                    }
                }
                if (sql.Length > 0)
                {
                    WWErrors.ToConsole(4, inTaskID, "AddToDataBaseCommon: " + sql);
                    Program.dbManager.UseRequest(sql.ToString());
                }
                Recalc.CopyGrToGr30(false, MainVar.localDM, id, day, day.AddDays(1));
                stored++;
            }

            var result = new SMaketProcessingResult(rows > 0 ? stored * 100 / rows : 100);
            result.ReturnCode = stored == rows ? eMaketReturnCode.DataOk : eMaketReturnCode.DataError;
            return result;
        }

        /// <summary>
        /// Whether the object code of a maket is the one the task expects: a task with no code
        /// takes any; numbers are compared as numbers ("0007" is 7); code "0" is the contract.
        /// </summary>
        protected bool ObjectIDCheck(string expected, string actual)
        {
            if (String.IsNullOrEmpty(expected)) return true;
            expected = expected.Trim();
            actual = (actual ?? "").Trim();
            if (expected == "0") expected = Program.dbManager.ContractId.ToString();
            long e, a;
            if (long.TryParse(expected, out e) && long.TryParse(actual, out a)) return e == a;
            return String.Equals(expected, actual, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A number written with the given decimal separator; present tells whether it was one.
        /// </summary>
        protected double ValParsing(string s, char decSep, ref bool present)
        {
            double val;
            present = double.TryParse((s ?? "").Trim().Replace(decSep, '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out val);
            return present ? val : 0;
        }

        /// <summary>
        /// Takes over the settings and the parsed data of src; returns this.
        /// </summary>
        public IPMaket Clone(IPMaket src)
        {
            HeaderDateMask = src.HeaderDateMask;
            NumberMask = src.NumberMask;
            ZeroMask = src.ZeroMask;
            NullMask = src.NullMask;
            mCodeCompany = src.mCodeCompany;
            DrMask = src.DrMask;
            DecSeparator = src.DecSeparator;
            NeedCRAfterData = src.NeedCRAfterData;
            NeedLastDot = src.NeedLastDot;
            IsForecast = src.IsForecast;
            without4950HH = src.without4950HH;
            H25AtNaturalPosition = src.H25AtNaturalPosition;
            IntPeriod = src.IntPeriod;
            maket = src.maket;
            ParamList = src.ParamList;
            _mDate = src._mDate;
            return this;
        }

        /// <summary>
        /// The text as the maket's code page (1251) carries it: characters it lacks become '?'.
        /// </summary>
        public static string GetKOI8RString(string s)
        {
            Encoding cp = Encoding.GetEncoding(1251);
            return cp.GetString(cp.GetBytes(s ?? ""));
        }
    }

    static class MaketFormat
    {
        /// <summary>
        /// A number by a maket's number mask, with '.' as the decimal point (the writers put the
        /// task's separator in its place).
        /// </summary>
        public static string ToStringOur(this double val, string mask)
        {
            return val.ToString(String.IsNullOrEmpty(mask) ? "0.######" : mask, CultureInfo.InvariantCulture);
        }
    }
}
