/*
 * Parses a pipe-separated text file of meter readings into ParamList and writes them to the
 * database. DoParsing takes the reading time from the file name and reads the lines in code page
 * 1251. It resolves each serial to the feeder of its open meter and keeps one value per line, with
 * a code taken from fields 3 and 4. AddToDataBase maps each code to an energy type and a data
 * type, scales and rounds the value, and batches addtodata or AddToQuality calls. After each
 * batch, for data type 30, it recalculates the feeder's schedules. GetKoef, GetKoefi and GetKoefu
 * supply per-feeder divisors when bit 8 of the task's combine_bitmap is set.
 */
using System;
using System.IO;
using System.Text;
using ARM;
using System.Linq;
using System.Collections;
using System.Globalization;

namespace MailServer.Parser
{
    class PMaketMoldovaRB : IPMaket
    {
        public PMaketMoldovaRB() : base()
        {
            maket = Common.MaketTypes.Maket_MoldovaRB;
        }
        public PMaketMoldovaRB(Common.MailTaskRecord task) : this()
        {
            HeaderDateMask = task.DateMask;
            NumberMask = task.NumberMask;
            DecSeparator = task.DecimalSeparator;
        }

        /// <summary>
        /// Returns null when the file-name date does not parse or the file has no lines; lines that
        /// fail are logged and skipped rather than aborting the file.
        /// </summary>
        public override IPMaket DoParsing(FileStream file, ref Common.SMaketProcessingResult dataResult, int transportId)
        {
            string str = Path.GetFileName(file.Name);
            // Characters 2 to 17 of the file name must read as yyyy-MM-dd-HH-mm; a name shorter
            // than 18 characters makes Substring throw outside any handler.
            str = str.Substring(2, 16);
           
            var formatDate = "yyyy-MM-dd-HH-mm";
           
            DateTime genDT;

            if (!DateTime.TryParseExact(str, formatDate, null,
                                        DateTimeStyles.None, out genDT))
            {
                Common.WWErrors.ToConsole(1, transportId, "Ошибка преобразования даты и времени" + str, 0, "");
                return null;
            }
            Common.WWErrors.ToConsole(1, transportId, "Дата макета: " + genDT.ToString(), 0, "");

            Encoding cpMoldova = Encoding.GetEncoding(1251);
            StreamReader sr = new StreamReader(file, cpMoldova ?? Encoding.Default);

            int serialCount = 0;
            ParamList = new ArrayList();
                while ((str = sr.ReadLine()) != null)
                {
                    // serialCount counts every line, blank ones included, and serves as the line
                    // number in log messages; a file of only blank lines is therefore not reported
                    // as empty.
                    serialCount++;
                    if (str.Length == 0) continue;
                    // A line that throws, for example a short line or a non-numeric serial, is
                    // logged and skipped; the other lines are kept.
                    try
                    {

                    // Field 0 is the meter serial, fields 3 and 4 select the code, fields 5 and 6
                    // are only logged, and field 7 is the value. A line with fewer than eight
                    // fields throws and is caught below.
                    string[] substr = str.Split('|');
                    
                    long serial = Convert.ToInt64(substr[0]);
                    // Convert.ToInt64 throws on bad input rather than returning MinValue, so this
                    // check only catches a literal MinValue.
                    if (serial == Convert.ToInt32(Int32.MinValue))
                    {
                        Common.WWErrors.ToConsole(3, transportId, "Ошибка преобразования серийного номера" + substr[0], serialCount, "");
                        continue;
                    }
                    
                    // Only a meter whose dt_end is null counts. mSerial stores the feeder id
                    // found, while mCodeFider keeps the meter serial as text.
                    int serialn = MainVar.localDM.GetNumberNE("select a.idfiders from t_fiders a, t_schet b where a.idfiders = b.idfiders and dt_end is null and b.serial = {0}", serial);
                    if (serialn > 0)
                    {
                        Common.WWErrors.ToConsole(3, transportId, "Серийный номер: " + serial.ToString(), serialCount, "");
                    }
                    else
                    {
                        Common.WWErrors.ToConsole(1, transportId, "Не найден счетчик с таким серийником в базе: " + serial.ToString(), serialCount, "");
                        continue;
                    }

                    double param;
                    // The value is parsed with the current culture after ReplaceDecSeparator; a
                    // failure skips the line.
                    if (!double.TryParse(substr[7].Trim().ReplaceDecSeparator(), out param))
                    {
                        Common.WWErrors.ToConsole(3, transportId, "Ошибка преобразования значения " + substr[7], serialCount, "");
                        continue;
                    }

                    IPMaket.MaketData stData = new IPMaket.MaketData();

                    stData.mSerial = serialn;
                    stData.mCodeFider = serial+"";

                    // mCodeParam stays 0 for any code not matched below, and AddToDataBase ignores
                    // such rows.
                    stData.mCodeParam = 0;


                    // For codes 1 to 4, field 4 decides: 8 keeps the code, 4 drops the line, and
                    // any other value leaves mCodeParam at 0. Codes 5 to 8 and 31, 32, 51, 52, 71,
                    // 72 are kept as they are, whatever field 4 holds.
                    if (substr[3] == "1")
                        if (substr[4] == "8") stData.mCodeParam = 1; else if (substr[4] == "4") continue;
                    if (substr[3] == "2")
                        if (substr[4] == "8") stData.mCodeParam = 2; else if (substr[4] == "4") continue;
                    if (substr[3] == "3")
                        if (substr[4] == "8") stData.mCodeParam = 3; else if (substr[4] == "4") continue;
                    if (substr[3] == "4")
                        if (substr[4] == "8") stData.mCodeParam = 4; else if (substr[4] == "4") continue;
                    if (substr[3] == "5")
                        stData.mCodeParam = 5;
                    if (substr[3] == "6")
                        stData.mCodeParam = 6;
                    if (substr[3] == "7")
                        stData.mCodeParam = 7;
                    if (substr[3] == "8")
                        stData.mCodeParam = 8;
                    if ((substr[3] == "32") ||
                        (substr[3] == "52") ||
                        (substr[3] == "72") ||
                        (substr[3] == "31") ||
                        (substr[3] == "51") ||
                        (substr[3] == "71"))
                        stData.mCodeParam = Convert.ToInt16(substr[3]);

                    Common.WWErrors.ToConsole(4, transportId, "Код данных " + substr[3] + "." + substr[4] + "." + substr[5] + "." + substr[6], serialCount, "");

                    // mDate is set only when a line is accepted, and every accepted line gets the
                    // same file-name time.
                    mDate = genDT;
                    stData.mParam = new IPMaket.AcceptibleValues[1];
                    stData.mParam[0].Val = param;
                    stData.mParam[0].IsDataPresent = true;
                    ParamList.Add(stData);
                    }
                    catch (Exception ex)
                    {
                        Common.WWErrors.ToConsole(1, transportId, "Ошибка разбора строки: " + ex.Message, serialCount, "");
                    }
                }



            if (serialCount == 0)
            {
                Common.WWErrors.ToConsole(1, transportId, " Пустой файл!!!", 0, "");
                return null;
            }


            return new PMaketMoldovaXLS().Clone(this);

        }

        /// <summary>
        /// Every row is stamped with the file's single time, mDate. Returns DataOk at 100 percent
        /// and lets database exceptions propagate.
        /// </summary>
        public override Common.SMaketProcessingResult AddToDataBase(int inTaskIDetData, IPMaket.SMaketItem myIMaket)
        {

            StringBuilder TmpSQLCollector = new StringBuilder();
            var srcTask = Program.dbManager.GetTaskById(inTaskIDetData, myIMaket.Maket.mDate);

            int tmpSource = 102; //^Ручной ввод, ряд жестко прописанных номеров.Ток последний имею право менять
            bool UseKoef = GetUseKoef(inTaskIDetData);
            int unitCoeff = 1;
            // unitCoeff is 1000 when the task's energy unit is MWt; both it and myKoef are used
            // only in the scaling for codes 11 to 14.
            if (srcTask.EnergyUnit == Common.EnergyUnits.MWt) unitCoeff = 1000;

            int dstChsum = 0;

            // The collected SQL is flushed after a feeder's last row, and at the last row.
            int itemCount=0;
            foreach (IPMaket.MaketData temp in myIMaket.Maket.ParamList)
            {
                long serial = temp.mSerial;
                itemCount++;

                // Without bit 8, all three divisors are 1. A GetKoef result of 0 is replaced by 1,
                // while the GetKoefi and GetKoefu results are used as returned.
                double koef = (UseKoef == true) ? GetKoef(serial, myIMaket.Maket.mDate) : 1;
                double myKoef = (koef != 0.0) ? koef : 1;
                double myKoefi = (UseKoef == true) ? GetKoefi(serial, myIMaket.Maket.mDate) : 1;
                double myKoefu = (UseKoef == true) ? GetKoefu(serial, myIMaket.Maket.mDate) : 1;
                
                if (temp.mCodeParam != 0)
                {
                    int energytype = 0;
                    int datatype = 0;

                    // Codes 1 to 4 give the same energy type with data type 30. Codes 5 to 8 give
                    // energy type 4 minus the code (5 becomes -1, 8 becomes -4) with data type 30.
                    // Codes 11 to 14 give the code minus 10 with data type 29. Codes 31, 51 and 71
                    // give 8, 9 and 10, and 32, 52 and 72 give 11, 12 and 13, all with data type
                    // 31.
                    if ((temp.mCodeParam > 10) & (temp.mCodeParam < 15))
                    {
                        energytype = temp.mCodeParam - 10;
                        datatype = 29;  //получасовые
                    }

                    if ((temp.mCodeParam >= 1) & (temp.mCodeParam < 5))
                    {
                        datatype = 30; //почасовые
                        energytype = temp.mCodeParam;
                    }


                    if ((temp.mCodeParam >= 5) & (temp.mCodeParam < 9))
                    {
                        energytype = 4 - temp.mCodeParam;
                        datatype = 30; //почасовые
                    }
                    if (temp.mCodeParam==32) energytype = 11; if (temp.mCodeParam==52) energytype = 12; if (temp.mCodeParam==72) energytype = 13; 
                    if (temp.mCodeParam==31) energytype = 8;  if (temp.mCodeParam==51) energytype = 9;  if (temp.mCodeParam==71) energytype = 10; 
                    if (temp.mCodeParam>20) datatype = 31;

                    double tmp = temp.mParam[0].Val;
                    // Codes 11 to 14 are divided by myKoef and by 4, then multiplied by unitCoeff.
                    // The 31, 51, 71 codes are divided by the GetKoefi result and the 32, 52, 72
                    // codes by the GetKoefu result. Other codes keep the raw value. The result is
                    // then rounded away from zero to MaxDecimalPrecision places.
                    if (temp.mCodeParam > 10 & temp.mCodeParam < 15) tmp = temp.mParam[0].Val / myKoef  / 4.0 * unitCoeff;
                    if (temp.mCodeParam==32 || temp.mCodeParam==52 || temp.mCodeParam==72) tmp = temp.mParam[0].Val / myKoefu;
                    if (temp.mCodeParam==31 || temp.mCodeParam==51 || temp.mCodeParam==71) tmp = temp.mParam[0].Val / myKoefi;
                    tmp = Math.Round(tmp, Config.Instance.MaxDecimalPrecision, MidpointRounding.AwayFromZero);

                    // t is the quarter-hour index within the day, counted from 1; for 13:45 it is
                    // (13*60+45)/15+1 = 56.
                    int t = (myIMaket.Maket.mDate.Hour * 60 + myIMaket.Maket.mDate.Minute) / 15 + 1;

                    // Codes below 31 go to addtodata; at exactly 00:00 a second addtodata row is
                    // added with data type 8, t 0 and the value in F5 format. Codes 31 and above
                    // go to AddToQuality with the energy type and value.
                    if (temp.mCodeParam < 31)
                    {


                        TmpSQLCollector.Append(MainVar.MakeExecSQL("addtodata",
                                  $"{serial}, '{myIMaket.Maket.mDate.ToString(MainVar.cDTime)}', {tmp.ToString(CultureInfo.InvariantCulture)}, 1, 1, {energytype}, {datatype}, {dstChsum}, 255, {tmpSource}, {t}") + ";");

                        if (myIMaket.Maket.mDate.Minute == 0 && myIMaket.Maket.mDate.Hour == 0)
                        {
                            TmpSQLCollector.Append(MainVar.MakeExecSQL("addtodata",
                                    $"{serial}, '{myIMaket.Maket.mDate.ToString(MainVar.cDTime)}', {tmp.ToString("F5", CultureInfo.InvariantCulture)}, 1, 1, {energytype},8,0, 255, {tmpSource}, 0") + ";");
                        }
                    }
                    else
                    {
                        TmpSQLCollector.Append(MainVar.MakeExecSQL("AddToQuality",
                            $"{serial}, '{myIMaket.Maket.mDate.ToString(MainVar.cDTime)}', {energytype}, {tmp.ToString(CultureInfo.InvariantCulture)}") + ";");

                    }



                    // The SQL is flushed when the next row belongs to another feeder. The
                    // check runs after this row is added, so each flush holds one feeder's rows.
                    if ((itemCount == myIMaket.Maket.ParamList.Count) || (((IPMaket.MaketData)myIMaket.Maket.ParamList[itemCount]).mSerial != serial))
                    {
                        Common.WWErrors.ToConsole(3, inTaskIDetData, "AddToDataBaseCommon() - ReactiveList done");
                        if (TmpSQLCollector.Length > 0)
                        {
                            Common.WWErrors.ToConsole(3, inTaskIDetData, "AddToD_GR->dm.ExecCommand(TmpSQLCollector) Start SQL request: " + TmpSQLCollector.ToString());
                            Program.dbManager.UseRequest(TmpSQLCollector.ToString());
                            Common.WWErrors.ToConsole(3, inTaskIDetData, "AddToD_GR->dm.ExecCommand(TmpSQLCollector) Finish SQL request");
                        }

                        // Recalculation runs only when the row that closes the batch has data type
                        // 30. RecalcGrFromPokaz covers the 15 minutes up to mDate and returns
                        // either a list of SQL strings, which are joined and executed, or an error
                        // object, which is logged.
                        if (datatype == 30)
                        {
                            DateTime dt1 = myIMaket.Maket.mDate.AddMinutes(-15);
                            object tmp_str = Recalc.RecalcGrFromPokaz(Convert.ToInt32(serial), dt1, myIMaket.Maket.mDate);
                            if (tmp_str is ArrayList)
                            {
                                Common.WWErrors.ToConsole(3, inTaskIDetData, "RecalcGrFromPokaz: " + String.Join(";", ((ArrayList)tmp_str).Cast<String>().ToArray()));
                                MainVar.localDM.ExecCommand(String.Join(";", ((ArrayList)tmp_str).Cast<String>().ToArray()));
                            }
                            else
                            {
                                Common.WWErrors.ToConsole(1, inTaskIDetData, "RecalcGrFromPokaz Error: " + tmp_str.ToString());
                            }

                            // The copy starts 15 minutes back at minutes 15 and 45, and 30 minutes
                            // back otherwise; 10:45 gives 10:30 to 10:45, and 11:00 gives 10:30 to
                            // 11:00.
                            if (myIMaket.Maket.mDate.Minute == 15 || myIMaket.Maket.mDate.Minute == 45)
                                dt1 = myIMaket.Maket.mDate.AddMinutes(-15);
                            else dt1 = myIMaket.Maket.mDate.AddMinutes(-30);
                            Recalc.CopyGrToGr30(false, MainVar.localDM, Convert.ToInt32(serial), dt1, myIMaket.Maket.mDate);



                        }

                        // Clearing after each flush makes the next feeder's batch start empty.
                        TmpSQLCollector.Clear();
                    }
                }
            }

            return new Common.SMaketProcessingResult {
                DataPercentage = 100,
                ReturnCode = Common.eMaketReturnCode.DataOk
            };
        }
        /// <summary>
        /// True when any bit of field is also set in combineBitmap.
        /// </summary>
        private static bool GetCBValue(int combineBitmap, int field)
        {
            return ((combineBitmap & field) > 0);
        }
        private bool GetUseKoef(int taskId)
        {
            // Bit 8 of the task's combine_bitmap switches the coefficients on.
            return GetCBValue(MainVar.localDM.GetNumberNE(
                "SELECT combine_bitmap FROM ms_tasks WHERE idtask = {0}", taskId),
                8);
        }
        /// <summary>
        /// Calls the database function FuncPrefix plus fgetfiderkoef for the feeder at dt; any
        /// exception yields 1.0.
        /// </summary>
        public double GetKoef(long fiderId, DateTime dt)
        {
            try
            {
                return MainVar.localDM.GetDoubleNE(
                    "SELECT {0}fgetfiderkoef(idfiders, {1}) FROM t_fiders WHERE idfiders = {2}",
                    MainVar.FuncPrefix, MainVar.DateToDateTimeFormatNoZone(dt), fiderId);
            }
            catch
            {
                return 1.0;
            }
        }
        /// <summary>
        /// Same as GetKoef but with fgetfiderkoefi, also falling back to 1.0 on any exception.
        /// </summary>
        public double GetKoefi(long fiderId, DateTime dt)
        {
            try
            {
                return MainVar.localDM.GetDoubleNE(
                    "SELECT {0}fgetfiderkoefi(idfiders, {1}) FROM t_fiders WHERE idfiders = {2}",
                    MainVar.FuncPrefix, MainVar.DateToDateTimeFormatNoZone(dt), fiderId);
            }
            catch
            {
                return 1.0;
            }
        }
        /// <summary>
        /// Same as GetKoef but with fgetfiderkoefu, also falling back to 1.0 on any exception.
        /// </summary>
        public double GetKoefu(long fiderId, DateTime dt)
        {
            try
            {
                return MainVar.localDM.GetDoubleNE(
                    "SELECT {0}fgetfiderkoefu(idfiders, {1}) FROM t_fiders WHERE idfiders = {2}",
                    MainVar.FuncPrefix, MainVar.DateToDateTimeFormatNoZone(dt), fiderId);
            }
            catch
            {
                return 1.0;
            }
        }
    }
}
