/*
 * Imports a spreadsheet of quarter-hour readings for one meter and stores them. DoParsing opens
 * the file through ATableDocument, reads a start date and a meter serial, and maps the serial to a
 * feeder id. It then reads up to 105 timestamped rows of 14 parameter columns into 14 MaketData
 * entries of 96 slots, folding readings from rows off the quarter-hour grid into the next grid
 * row. AddToDataBase converts each value by parameter group using coefficients and the task's
 * energy unit, runs one batch of stored-procedure calls per entry, and recalculates derived data
 * for the second group.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using ARM;
using ARM.Properties;
using Common;
using Office;

namespace MailServer.Parser
{
    class PMaketMoldovaXLS : IPMaket
    {

        /// <summary>
        /// maket is set here so the task constructor, which chains to this one, also carries the
        /// layout type.
        /// </summary>
        public PMaketMoldovaXLS()
        {
            maket = MaketTypes.Maket_MoldovaXLS;
        }

        public PMaketMoldovaXLS(MailTaskRecord task):this()
        {
            HeaderDateMask = task.DateMask;
            NumberMask = task.NumberMask;
            DecSeparator = task.DecimalSeparator;
        }

        public override IPMaket DoParsing(FileStream file, ref SMaketProcessingResult dataResult, int transportId)
        {
            const int zero = 0;
            // Without a spreadsheet instance it logs and returns null before any file is opened.
            var excel = ATableDocument.GetInstance();
            if (excel == null) {
                WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, transportId, CommonResource.mTableEditorErr,
                    zero, "Зайшли в функцію парсінгу Ексель файлу!");
                return null;
            }
            
            // The document is opened from the stream's file path; after this every return and any
            // exception close and release it.
            excel.Create(file.Name, 1);
            try
            {

            // Read as a 1-based array: [1,1] is the start date, [2,1] the end date, which is only
            // logged, and [4,1] the meter serial. An empty range ends with null.
            var lDateRange = excel.GetRangeValues(3, 6, 3, 9);
            if (lDateRange.GetLength(0) == 0 || lDateRange.GetLength(1) == 0)
            {
                excel.Close();
                excel.Release();
                return null;
            }

            WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, transportId, "Начальная дата: " + lDateRange[1, 1], zero, "");
            WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, transportId, "Конечная дата: " + lDateRange[2, 1], zero, "");
            DateTime lDtTemp;
            // Only the start date is parsed, with a two-digit-hour format, and it is stored in
            // _mDate.
            if (!DateTime.TryParseExact(lDateRange[1, 1] + "", "M/d/yyyy hh:mm:ss tt", null, 
                System.Globalization.DateTimeStyles.None, out lDtTemp))
            {
                WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, transportId, "Ошибка преобразования даты " + 
                    lDateRange[1, 1]?.ToString(), zero, "");
                excel.Close();
                excel.Release();
                return null;
            }
            _mDate = lDtTemp;

            int lFiderId = 0;
            // Convert.ToInt64 throws on text that is not a number or on a value beyond Int64, so
            // such a serial ends parsing with an exception rather than the log branch below.
            long lSerial = Convert.ToInt64(lDateRange[4, 1]);
            // A positive serial must match a feeder with a meter of that serial whose dt_end is
            // null. The feeder id found goes into every entry's mSerial; no match or a
            // non-positive serial ends with null.
            if (lSerial > 0)
            {
                lFiderId = MainVar.localDM.GetNumberNE("select a.idfiders from t_fiders a, t_schet b where a.idfiders = b.idfiders and dt_end is null and b.serial = {0}", lSerial);
                if (lFiderId > 0)
                {
                    WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, transportId, "Серийный номер: " + lDateRange[4, 1], zero, "");
                } else
                {
                    WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, transportId, "Не найден счетчик с таким серийником в базе: " + lDateRange[4, 1], zero, "");
                    excel.Close();
                    excel.Release();
                    return null;
                }
            } else
            {
                WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, transportId, "Нельзя распознать серийный номер " +
                    lDateRange[4, 1], zero, "");
                excel.Close();
                excel.Release();
                return null;
            }

            // Data is read 1-based as [row, column]: column 1 holds the row timestamp and columns
            // 2 to 15 the 14 parameter values. The names range gives the parameter names across
            // its first row.
            object[,] lDataRange = excel.GetRangeValues(2, 13, 16, 118);

            object[,] lPrmNamesRange = excel.GetRangeValues(3, 11, 16, 12);

           
            ParamList = new ArrayList();

            // One slot per parameter column; sums the values of off-grid rows until the next
            // quarter-hour row absorbs them, then is zeroed.
            double[] uAdd = new double[15];
            // j is the 1-based slot of the next quarter-hour row and advances only on such rows.
            // Example: for rows at :00, :07 and :15, slot 1 gets the :00 values and slot 2 gets
            // the :15 values plus the :07 values.
            int j = 1;


            for (int i = 1; i <= 105; i++)
            {
                DateTime lDtTemp1;
                // Rows with an empty first cell, or a timestamp not in "M/d/yyyy h:mm:ss tt", take
                // no slot and add nothing to uAdd.
                if (lDataRange[i, 1] != null && DateTime.TryParseExact(lDataRange[i, 1].ToString(), "M/d/yyyy h:mm:ss tt", null, System.Globalization.DateTimeStyles.None, out lDtTemp1))
                {
                    if (lDtTemp1.Minute != 0 && lDtTemp1.Minute != 15 && lDtTemp1.Minute != 30 && lDtTemp1.Minute != 45)
                    {
                        for (int x = 1; x <= 14; x++)
                        {
                            object obj1 = lDataRange[i, x + 1];
                            if (obj1 is double || obj1 is int || obj1 is string)
                            {
                                double lVal;
                                // Only numbers, or text that parses as a double, add to the
                                // column's pending sum.
                                if (double.TryParse(obj1.ToString().Trim().ReplaceDecSeparator(String.Empty), out lVal))
                                {
                                    uAdd[x-1] += lVal;
                                }
                            }
                        }

                        continue;
                    }

                    for (int id = 1; id <= 14; id++)
                    {
                        // The 14 entries are built while handling the first row, in column order,
                        // so ParamList[id - 1] belongs to data column id + 1. The column's name
                        // sets mCodeParam from 1 to 14.
                        if (i == 1)
                        {
                            MaketData lMaketData = new MaketData();
                            lMaketData.mSerial = lFiderId;
                            var z = lPrmNamesRange[i, id];
                            if (z.ToString() == "AD+") lMaketData.mCodeParam = 1;
                            if (z.ToString() == "AD-") lMaketData.mCodeParam = 2;
                            if (z.ToString() == "RD+") lMaketData.mCodeParam = 3;
                            if (z.ToString() == "RD-") lMaketData.mCodeParam = 4;
                            if (z.ToString() == "AEC+") lMaketData.mCodeParam = 5;
                            if (z.ToString() == "AEC-") lMaketData.mCodeParam = 6;
                            if (z.ToString() == "REC+") lMaketData.mCodeParam = 7;
                            if (z.ToString() == "REC-") lMaketData.mCodeParam = 8;
                            if (z.ToString() == "Vph1") lMaketData.mCodeParam = 9;
                            if (z.ToString() == "Vph2") lMaketData.mCodeParam = 10;
                            if (z.ToString() == "Vph3") lMaketData.mCodeParam = 11;
                            if (z.ToString() == "Iph1") lMaketData.mCodeParam = 12;
                            if (z.ToString() == "Iph2") lMaketData.mCodeParam = 13;
                            if (z.ToString() == "Iph3") lMaketData.mCodeParam = 14;

                            lMaketData.mCodeFider = lSerial.ToString();

                            // Provides 96 slots, one per quarter-hour row, indexed by j - 1.
                            lMaketData.mParam = new AcceptibleValues[96];
                            ParamList.Add(lMaketData);
                        }

                        object obj = lDataRange[i, id + 1];
                        if (obj is double || obj is int || obj is string)
                        {
                            double lVal;
                            // A parsed value plus its column's pending off-grid sum goes into slot
                            // j - 1 and is marked present.
                            if (double.TryParse(obj.ToString().Trim().ReplaceDecSeparator(String.Empty), out lVal))
                            {
                                ((MaketData) ParamList[id-1]).mParam[j - 1].Val = lVal + uAdd[id - 1];
                                ((MaketData) ParamList[id-1]).mParam[j - 1].IsDataPresent = true;
                                continue;
                            }
                        }

                        // A cell that is empty or not a number is logged with its column and row,
                        // and its slot stays absent.
                        WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, transportId,
                            "Ошибка преобразования флоат: " + id + "," + i, 0, "");
                    }

                    // Pending sums are cleared after every grid row, so each goes into one slot
                    // only, even when that slot's cell failed to parse.
                    for (int x = 0; x < 15; x++)
                    {
                        uAdd[x] = 0;
                    }

                    j++;
                }
            }


            }
            catch
            {
                // Closes and releases the document, then rethrows the original exception.
                excel.Close();
                excel.Release();
                throw;
            }

            excel.Close();
            excel.Release();

            return new PMaketMoldovaXLS().Clone(this);
        }

        /// <summary>
        /// Turns each entry into one batch of stored-procedure calls, walking its slots from mDate
        /// in 15-minute steps. mCodeParam picks the process type and stored code: 1 to 4 are Graph
        /// with the same code, 5 to 8 are R60 with the code minus 4, and 9 to 14 are instant
        /// values. Returns DataOk with 100 percent once every entry is processed.
        /// </summary>
        public override SMaketProcessingResult AddToDataBase(int inTaskIDetData, SMaketItem myIMaket)
        {
            var updateQuery = new StringBuilder();

            const int lCodeEnerg = 102;
            // Bit 8 of the task's combine_bitmap turns coefficients on; when it is off, all three
            // coefficients are 1.
            var lUseKoef = GetUseKoef(inTaskIDetData);

            int lCodeDataSrc;
            DateTime lDT;
            int lSubst;
            

            int lEnergUnit = 1; // kWt

            var lProcessType = DBProcessTypeEnum.Graph;

            int lCodeParam = 0;

            Common.MailTaskRecord lTask = Program.dbManager.GetTaskById(inTaskIDetData, myIMaket.Maket.mDate);
            if (lTask.EnergyUnit == EnergyUnits.MWt)
                lEnergUnit = 1000; // MWт

            foreach (MaketData lMaketData in myIMaket.Maket.ParamList)
            {
                lCodeParam = lMaketData.mCodeParam;
                DateTime lCurDT = myIMaket.Maket.mDate;
                long lContract = lMaketData.mSerial;
                double lKoef = lUseKoef ? GetKoef(lContract, lCurDT) : 1;
                // A zero coefficient becomes 1, so the Graph division below never divides by zero.
                if (lKoef == 0) lKoef = 1;
                var lKoefI = lUseKoef ? GetKoefi(lContract, lCurDT) : 1;
                var lKoefU = lUseKoef ? GetKoefu(lContract, lCurDT) : 1;
                // i numbers the slots and is written as lSubst; R60 entries start it at 2 instead
                // of 1.
                int i = 1;

                if (lMaketData.mCodeParam < 5)
                {
                    lProcessType = DBProcessTypeEnum.Graph;
                }

                if (lMaketData.mCodeParam > 4 & lMaketData.mCodeParam < 9)
                {
                    lProcessType = DBProcessTypeEnum.R60;
                    lCodeParam = lMaketData.mCodeParam - 4;
                    i = 2;
                }

                if (lMaketData.mCodeParam > 8)
                {
                    lProcessType = DBProcessTypeEnum.InstantlyValues;
                    if (lMaketData.mCodeParam < 12)
                    {
                        // Mapping example: codes 9 to 11 become 11 to 13, and codes 12 to 14
                        // become 8 to 10.
                        lCodeParam = lMaketData.mCodeParam + 2;
                    }
                    else
                    {
                        lCodeParam = lMaketData.mCodeParam - 4;
                    }
                    i = 1;
                }

                updateQuery.Clear();

                foreach (AcceptibleValues lParam in lMaketData.mParam)
                {
                    lCodeDataSrc = 0;
                    lDT = lCurDT;
                    lSubst = i;

                    if (lParam.IsDataPresent)
                    {
                        var lInVal = lParam.Val;
                        var lInDT = lDT;
                        if (lProcessType == DBProcessTypeEnum.R60)
                        {
                            // R60 values are stamped at the end of their quarter hour, and lSubst
                            // wraps to 1 once i passes 96. Example: the last slot, index 95, has i
                            // = 97, so lSubst is 1 and the time is mDate plus 24 hours.
                            lInDT = lDT.AddMinutes(15);
                            if (i > 96)
                            {
                                lSubst = 1;
                            }
                        }

                        double dVal = lInVal;

                        switch (lProcessType)
                        {
                            case DBProcessTypeEnum.Graph:
                                // Graph values are divided by lKoef and by 4, then scaled by
                                // lEnergUnit. Example: 8 with lKoef 2 in kWt gives 8 / 2 / 4 = 1.
                                // R60 values keep their raw number.
                                dVal = lInVal / lKoef / 4 * lEnergUnit;
                                break;
                            case DBProcessTypeEnum.InstantlyValues:
                                if (lMaketData.mCodeParam > 8 && lMaketData.mCodeParam < 12)
                                {
                                    // Parameters 9 to 11 are divided by lKoefU and multiplied by
                                    // 1000; 12 to 14 are divided by lKoefI.
                                    dVal = (lInVal / lKoefU) * 1000;
                                }
                                else
                                {
                                    dVal = lInVal / lKoefI;
                                }
                                break;
                        }

                        dVal = Math.Round(dVal, Config.Instance.MaxDecimalPrecision, MidpointRounding.AwayFromZero);

                        // Graph and R60 values go to addtodata with the process type as a number,
                        // and instant values go to AddToQuality. InvariantCulture keeps '.' as the
                        // decimal point in dVal.
                        if (lProcessType < DBProcessTypeEnum.InstantlyValues)
                        {
                            updateQuery.Append(MainVar.MakeExecSQL("addtodata", String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, '{1}', {2}, 1, 1, {3}, {7}, {4}, 255, {5}, {6}", 
                                lContract, lInDT.ToString(MainVar.cDTime), dVal, lCodeParam, lCodeDataSrc, lCodeEnerg, lSubst, (int)lProcessType)) + ";");

                        }
                        else
                        {
                            updateQuery.Append(
                               MainVar.MakeExecSQL(
                                   "AddToQuality",
                                   String.Format
                                       (System.Globalization.CultureInfo.InvariantCulture, "{0}, '{1}', {2}, {3}",
                                       lContract, lInDT.ToString(MainVar.cDTime), lCodeParam, dVal)) +";");
                        }
                    }

                    // i and lCurDT advance for every slot, present or not, so each value keeps its
                    // own time.
                    i++;
                    lCurDT = lCurDT.AddMinutes(15);
                }

                WWErrors.ToConsole(WMessageLevel.Notification, inTaskIDetData, "AddToDataBaseCommon() - ReactiveList done");

                // Each entry's batch runs on its own, and an entry with no present value sends
                // nothing.
                if (updateQuery.Length > 0)
                {
                    WWErrors.ToConsole(WMessageLevel.Notification, inTaskIDetData,
                        "AddToD_GR->dm.ExecCommand(TmpSQLCollector) Start SQL request: " + updateQuery);
                    Program.dbManager.UseRequest(updateQuery.ToString());
                    WWErrors.ToConsole(WMessageLevel.Notification, inTaskIDetData,
                        "AddToD_GR->dm.ExecCommand(TmpSQLCollector) Finish SQL request");
                } //end if

                // For each R60 entry, the meter id for the feeder at mDate is looked up.
                // RecalcPakazGr, two RecalcArchiveData passes with last argument 1 and then 2, and
                // CopyGrToGr30 from mDate to the next day then run in that order.
                if (lMaketData.mCodeParam > 4 & lMaketData.mCodeParam < 9)
                {
                    string mDate = myIMaket.Maket.mDate.ToString(MainVar.cDT);
                    int lid_schet = MainVar.localDM.GetNumberNE("select {2}fGetidSchet(idfiders, {0}) from t_fiders where idfiders = {1}", MainVar.StrToDateFormat(mDate),
                        Convert.ToInt32(lContract), MainVar.FuncPrefix);
                    string lSQLString = Recalc.RecalcPakazGr(MainVar.localDM, lid_schet,
                        Convert.ToInt32(lContract), myIMaket.Maket.mDate, 2);
                    if (!string.IsNullOrEmpty(lSQLString))
                        MainVar.localDM.ExecCommand(false, lSQLString);

                    string[] languages = (string[])((ArrayList)Recalc.RecalcArchiveData(MainVar.localDM, lid_schet,
                        Convert.ToInt32(lContract), 0, myIMaket.Maket.mDate, 109, 1)).ToArray(typeof(string));
                    // The archive statements are joined and wrapped in OraBegin and OraEnd to run
                    // as one command.
                    MainVar.localDM.ExecCommand(false, MainVar.OraBegin + String.Join("; ", languages) + MainVar.OraEnd);

                    languages = (string[])((ArrayList)Recalc.RecalcArchiveData(MainVar.localDM, lid_schet,
                        Convert.ToInt32(lContract), 0, myIMaket.Maket.mDate, 109, 2)).ToArray(typeof(string));
                    MainVar.localDM.ExecCommand(false, MainVar.OraBegin + String.Join(";", languages) + MainVar.OraEnd);

                    var lDate = myIMaket.Maket.mDate.AddDays(1);
                    Recalc.CopyGrToGr30(false, MainVar.localDM, Convert.ToInt32(lContract), myIMaket.Maket.mDate, lDate);
                }

            }

            return new SMaketProcessingResult() {DataPercentage = 100, ReturnCode = eMaketReturnCode.DataOk};
        }

        /// <summary>
        /// True when any bit of _field is set in combineBitmap. Example: 12 &amp; 8 = 8, so a
        /// bitmap of 12 has bit 8.
        /// </summary>
        private static bool GetCBValue(int combineBitmap, int _field) => (combineBitmap & _field) > 0;

        private bool GetUseKoef(int taskId)
        {
            return GetCBValue(MainVar.localDM.GetNumberNE("SELECT combine_bitmap FROM ms_tasks WHERE idtask = {0}", taskId), 8);
        }

        /// <summary>
        /// Any exception from the query yields 1; GetKoefi and GetKoefu follow the same pattern
        /// with their own database functions.
        /// </summary>
        public double GetKoef(long fiderId, DateTime dt)
        {
            try
            {
                return MainVar.localDM.GetDoubleNE("SELECT {0}fgetfiderkoef(idfiders, {1}) FROM t_fiders WHERE idfiders = {2}",
                    MainVar.FuncPrefix, MainVar.DateToDateTimeFormatNoZone(dt), fiderId);
            }
            catch(Exception)
            {
                return 1;
            }
        }

        public double GetKoefi(long fiderId, DateTime dt)
        {
            try
            {
                return MainVar.localDM.GetDoubleNE("SELECT {0}fgetfiderkoefi(idfiders, {1}) FROM t_fiders WHERE idfiders = {2}",
                    MainVar.FuncPrefix, MainVar.DateToDateTimeFormatNoZone(dt), fiderId);
            }
            catch (Exception)
            {
                return 1;
            }
        }

        public double GetKoefu(long fiderId, DateTime dt)
        {
            try
            {
                return MainVar.localDM.GetDoubleNE("SELECT {0}fgetfiderkoefu(idfiders, {1}) FROM t_fiders WHERE idfiders = {2}",
                    MainVar.FuncPrefix, MainVar.DateToDateTimeFormatNoZone(dt), fiderId);
            }
            catch (Exception)
            {
                return 1;
            }
        }

    }
}
