/*
 * Reads and writes "30817" hourly data files and builds XLSX reports from report templates, both
 * through the shared IPMaket base. PMaket30817 is set up from a task record. DoParsing reads a
 * received file: a header line, then one row per feeder with a total and hourly values. It keeps
 * only rows whose hourly values add up to the total, and merges the database integrity check of
 * each row into one result. DoDeParsing works the other way: it loads feeder data, or stores or
 * restores it for manual sending, and DoDeParsingCommon writes it in the same line format
 * DoParsing reads. PMaket_GenerateXLS takes a report id and an optional period string from the
 * task's ObjectId, works out the date range, fills an EPPlus copy of the template and saves it to
 * the transport's outbox.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ARM;
using ARM.Properties;
using Common;
using GenSchema;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Search;
using MailKit.Security;
using MailServer.Properties;
using MimeKit;
using Newtonsoft.Json;
using MailServer.ESUT;
using OfficeOpenXml;
using System.Diagnostics.Contracts;

namespace MailServer.Parser
{
    /// <summary>
    /// Handles the 30817 hourly format in both directions, keeping the masks and flags taken from a
    /// MailTaskRecord.
    /// </summary>
    class PMaket30817 : IPMaket
    {
        /// <summary>
        /// True only when the task's MaketId is 9; it moves the written header date one day ahead
        /// and turns off the future-date correction in DoParsing.
        /// </summary>
        private readonly bool is30817P;
        /// <summary>
        /// When set, the whole text between the brackets of a row is the feeder code and the
        /// parameter code is fixed at 1; otherwise the last digit before ')' is the parameter code.
        /// </summary>
        private bool lUseRawIDasGroupID;

        public bool Is30817P
        {
            get { return is30817P; }
        }

        /// <summary>
        /// Parameterless form, used by DoParsing to get a fresh instance to clone the parsed state
        /// into.
        /// </summary>
        public PMaket30817()
            : base()
        {
        }

        /// <summary>
        /// Copies the task's formatting masks, separators, trailing-output flags, company code and
        /// feeder-id mode into the base fields, so parsing and writing use the task's own settings.
        /// </summary>
        public PMaket30817(MailTaskRecord inTaskRecord)
        {
            HeaderDateMask = inTaskRecord.DateMask;
            NumberMask = inTaskRecord.NumberMask;
            DecSeparator = inTaskRecord.DecimalSeparator;
            ZeroMask = inTaskRecord.ZeroValue;
            NullMask = inTaskRecord.NullValue;
            NeedCRAfterData = inTaskRecord.FinalCR;
            NeedLastDot = inTaskRecord.FinalColon;
            mCodeCompany = inTaskRecord.ObjectId;
            DrMask = inTaskRecord.DrMask;
            is30817P = inTaskRecord.MaketId == 9;
            lUseRawIDasGroupID = inTaskRecord.RawIdAsGroupId;
            // Both branches give 24, so each row holds up to 24 hourly slots plus one spare (see
            // the mParam size below).
            IntPeriod = is30817P ? 24 : 24;

            IsForecast = inTaskRecord.IsForecast;
        }

        public override IPMaket DoParsing(FileStream fin, ref SMaketProcessingResult outDataResult, Int32 inTransport)
        {
            // Opens the stream with code page 1251; the non-null check falls back to the reader's
            // default encoding.
            Encoding Encoding_KOI8R = Encoding.GetEncoding(1251);
            StreamReader readStream = (Encoding_KOI8R != null) ? new StreamReader(fin, Encoding_KOI8R) : new StreamReader(fin);

            string inStr;
            try
            {
                // The first line is the header, written by DoDeParsingCommon as
                // "((//30817:<date>:<id>:++".
                inStr = readStream.ReadLine();
            }
            catch (IOException)
            {
                throw new IOException();
            }
            catch (OutOfMemoryException)
            {
                throw new OutOfMemoryException();
            }
            catch (Exception)
            {
                throw new Exception();
            }

            string[] firstStrArray;
            try
            {
                // Removes the 4-character "((//" prefix and the 3-character ":++" suffix. For
                // example "((//30817:D:ID:++" becomes "30817:D:ID", which splits into format
                // number, date and object id.
                inStr = inStr.Substring(4, inStr.Length - 7);
                firstStrArray = inStr.Split(':');
            }
            catch (ArgumentException)
            {
                throw new ArgumentException();
            }
            catch (Exception)
            {
                throw new Exception();
            }

            int idx;
            try
            {
                // The first header field must be the number 30817. Any other number, or text that
                // is not a number, makes the method log the problem and return null.
                if (Convert.ToInt32(firstStrArray[0]) != 30817)
                {
                    WWErrors.ToConsole((int) Errors.eMSG.Error, inTransport, CommonResource.errProcessMaket, "30817",
                        firstStrArray[0]);
                    return null;
                }
            }
            catch (Exception e)
            {
                WWErrors.ToConsole((int)Errors.eMSG.Error, inTransport, CommonResource.errProcessBody + " " + e);
                return null;
            }

            // The object id in the header (field 2) must match the task's company code, or the
            // file is rejected.
            if (!ObjectIDCheck(mCodeCompany, firstStrArray[2]))
            {
                WWErrors.ToConsole((int)Errors.eMSG.Error, inTransport, CommonResource.errProcessID, mCodeCompany,
                    firstStrArray[2]);
                return null;
            }

            try
            {
                // The header date is parsed with the task's HeaderDateMask. A date that does not
                // match the mask goes to the catch below, which logs the raw string and the mask.
                mDate = DateTime.ParseExact(firstStrArray[1], HeaderDateMask, null);
                // A date later than now is moved back one year, but not for the MaketId 9 variant
                // and not for forecasts. For example, a date that falls one day after now becomes
                // the same day and month of the year before.
                if (!Is30817P && !IsForecast && mDate > DateTime.Now)
                {
                    //если дата позже реальной, то считаем, что отправитель выкрутился относительно 31 декабря и переносим дату на один год раньше
                    WWErrors.ToConsole((int)Errors.eMSG.Error, inTransport, CommonResource.errProcessDate, mDate);
                    WWErrors.ToConsole((int) Errors.eMSG.Error, inTransport, CommonResource.logProcessChangeDate,
                        mDate.AddYears(-1));
                    mDate = mDate.AddYears(-1);
                }
                maket = MaketTypes.Maket_30817;
            }
            catch (Exception e)
            {
                WWErrors.ToConsole((int) Errors.eMSG.Error, inTransport, CommonResource.errProcessDate1 + " Error:" + e);
                WWErrors.ToConsole((int)Errors.eMSG.WarningExtended, inTransport,
                    " In string:" + firstStrArray[1] + " HeaderDateMask:" + HeaderDateMask);
                return null;
            }

            #region Читаем локальные данные в ParamList

            // One MaketData per accepted row; the integrity loop after reading iterates this list.
            ParamList = new ArrayList();

            try
            {
                // Blank lines are skipped. A line containing "==)" ends the data, which matches
                // the "==))" trailer written by DoDeParsingCommon.
                while ((inStr = readStream.ReadLine()) != null)
                {
                    if (String.IsNullOrEmpty(inStr))
                    {
                        continue;
                    }

                    if (inStr.IndexOf("==)") >= 0)
                    {
                        break;
                    }

                    MaketData itmMaket = new MaketData();

                    // Находим индекс закрывающей скобки
                    idx = inStr.IndexOf(')');

                    if (lUseRawIDasGroupID)
                    {
                        itmMaket.mCodeFider = inStr.Substring(1, idx - 1);
                        itmMaket.mCodeParam = 1;
                    }
                    else
                    {
                        itmMaket.mCodeFider = inStr.Substring(1, idx - 2);
                        itmMaket.mCodeParam = Convert.ToInt32(inStr.Substring(idx - 1, 1));
                    }

                    //Split тексст на кофиг наездов и значения.
                    string[] secStrArray = inStr.Substring(idx + 2, inStr.Length - (idx + 2)).Split(':');

                    #region заполняем значения в ячейки переменной maketdata

                    // Slot count is IntPeriod + 1 (25), which leaves room for a 25th hour; field i
                    // is stored in slot i - 1.
                    itmMaket.mParam = new AcceptibleValues[IntPeriod + 1];
                    double sum = 0;

                    // At most IntPeriod + 1 hourly fields are read. An empty field marks the hour
                    // as missing, and a field starting with '=' ends the row early.
                    for (int i = 1; (i < secStrArray.Length) && (i < IntPeriod + 2); i++)
                    {
                        //Ячейки 1 а здесь с 0 
                        //заполняем максимально доступное количество ячеек, если достигнут оконончатель знак(считается,
                        //что все ячейки с данными закончились,заполняем оставшиеся не заполенные ячейки как не доступные.
                        if (secStrArray[i] == "")
                        {
                            itmMaket.mParam[(i - 1)].IsDataPresent = false;
                        }
                        else
                        {
                            if (secStrArray[i][0] == '=')
                            {
                                break;
                            }

                            // ValParsing gets the value and also sets IsDataPresent through the
                            // ref argument; only values it accepts are added to the running sum.
                            itmMaket.mParam[(i - 1)].Val = ValParsing(secStrArray[i], DecSeparator,
                                ref itmMaket.mParam[(i - 1)].IsDataPresent);

                            if (itmMaket.mParam[(i - 1)].IsDataPresent)
                            {
                                sum += itmMaket.mParam[(i - 1)].Val;
                            }
                        }
                    }

                    // Marks the slots past the last field as missing. Example: with 10 fields
                    // (total plus 9 hours), slots 10 to 23 are cleared.
                    for (int i = secStrArray.Length; i < IntPeriod; i++)
                    {
                        itmMaket.mParam[i].IsDataPresent = false;
                    }

                    ///////////////////////////sum check
                    #region проверка суммы часовых на сумму с проверкой для нулевых значений dr
                    bool ok = false;
                    // The total in field 0 must parse and must equal the sum of the present hourly
                    // values after rounding both to 5 decimals. For example, a total of 12.000001
                    // and a sum of 12 count as equal.
                    double valsum = ValParsing(secStrArray[0], DecSeparator, ref ok);
                
                    if (!ok || Math.Round(valsum, 5) != Math.Round(sum, 5))
			        {
                        // A mismatch only drops the row when DataSummCheck is on. The error log
                        // names the feeder and parameter codes, and the row is skipped. With the
                        // check off, the row is kept.
                        if (Config.Instance.DataSummCheck)
                        {
                            WWErrors.ToConsole((int)Errors.eMSG.Error,
                                inTransport,
                                CommonResource.errProcessErrData,
                                itmMaket.mCodeFider,
                                itmMaket.mCodeParam);

                            continue;
                        }
			        }
                    #endregion
                    ParamList.Add(itmMaket);
                    #endregion

                }
            }
            catch (OverflowException)
            {
                throw new OverflowException();
            }
            catch (ArgumentException)
            {
                throw new ArgumentException();
            }
            catch (FormatException)
            {
                throw new FormatException();
            }
            catch (Exception)
            {
                throw new Exception();
            }

            #endregion

            // One integrity result per accepted row; the results are merged below into the single
            // outDataResult.
            SMaketProcessingResult[] tmpResult = new SMaketProcessingResult[ParamList.Count];
            int idx1 = 0;

            #region Проверки корректности данных

            foreach (MaketData itmMaket in ParamList)
            {
                // Counts the hours that hold a value, so the database check can compare it with
                // IntPeriod for the header date.
                int countOfInputParams = 0;
                for (int i = 0; i < itmMaket.mParam.Length; i++)
                {
                    if (itmMaket.mParam[i].IsDataPresent)
                    {
                        countOfInputParams++;
                    }
                }

                //Проверяем данные на соответствие данных в БД, и возвращаем информацию о типе возможной ошибки
                tmpResult[idx1++] = Program.dbManager.DataIntegrutyCheck(IntPeriod, countOfInputParams, mDate);
            }

            #region Обработка кода и текста возможной ошибки

            // MPRConsolidation merges the per-row results into the one returned to the caller
            // through the ref parameter.
            outDataResult = Program.dbManager.MPRConsolidation(tmpResult);

            #endregion

            #endregion
            // Returns a new instance cloned from this one, which carries the parsed date, maket
            // type and ParamList.
            return (new PMaket30817()).Clone(this);
        }

        /// <summary>
        /// Генерация 30817
        /// </summary>
        /// <param name="Task"></param>
        /// <param name="date"></param>
        /// <param name="newFile"></param>
        /// <param name="SpecialFileName"></param>
        /// <param name="SpecialEmailSubject"></param>
        /// <returns></returns>
        public override SMaketProcessingResult DoDeParsing(MailTaskRecord Task, DateTime date, StreamWriter newFile, ref string SpecialFileName,
            ref string SpecialEmailSubject)
        {
            // Feeder rows to write; in manual sending mode this list is replaced by archived data.
            List<FiderGrInfo> retDataList;
            var lMPR = new SMaketProcessingResult[0]; //МПР

            //Достаем данные из  базы
            try
            {
                // Loads feeder hourly data for the task and date. Each returned FiderGrInfo
                // carries its own DataIntegrity result, which is merged further down.
                retDataList = Program.dbManager.GetFiderDataGR(Task, date, true, true, 60, 1, false, null);//Достаем данные по фидерам.

                // At the data-asking step the data is only archived with permission to send.
                // DontSend is returned and no file is written.
                if (Task.UPPDManualStep == UPPDManualStep.UPPD_DATA_ASKING)
                {
                    Program.dbManager.SaveManualData(retDataList, UPPD_ARC_STAGE.DATA_ASKING, UPPD_ARC_STATE.ALLOW_TO_SEND);

                    WWErrors.ToConsole((int)Errors.eMSG.Error, Task.TransportId, CommonResource.logProcessWriteArc);
                    return new SMaketProcessingResult(0) {ReturnCode = eMaketReturnCode.DontSend};
                }

                // At the sending step the list is copied out and cleared, and RestoreManualData
                // refills it from the archive, so the archived values are written instead of the
                // fresh ones.
                if (Task.UPPDManualStep == UPPDManualStep.UPPD_DATA_SENDING)
                {
                    //если ручное формирование, то из списка архивов берем данные
                    FiderGrInfo[] FDataManualArray = new FiderGrInfo[retDataList.Count];
                    retDataList.CopyTo(FDataManualArray);
                    retDataList.Clear();
                    Program.dbManager.RestoreManualData(FDataManualArray, ref retDataList);

                    WWErrors.ToConsole((int) Errors.eMSG.Error, Task.TransportId, CommonResource.logProcessWriteArc1);
                }
            }
            catch (Exception e)
            {
                SMaketProcessingResult mpr = new SMaketProcessingResult(0);
                mpr.ReturnCode = eMaketReturnCode.DataError;

                WWErrors.ToConsole((int) Errors.eMSG.Error, Task.TransportId,
                    CommonResource.errProcessCreateMaket + " " + e);
                // A lost database connection, marked by the exception Source "DB_CONN_LOST", is
                // rethrown to the caller; any other failure becomes a DataError result.
                if (e.Source == "DB_CONN_LOST")
                {
                    throw e;
                }

                return mpr;
            }


            //Проверяем данные на соответствие данных в БД, и возвращаем информацию о типе возможной ошибки

            #region Обработка кода и текста возможной ошибки

            lMPR = new SMaketProcessingResult[retDataList.Count];

            // Collects the integrity result of each feeder so MPRConsolidation can give the
            // overall result.
            int idx1 = 0;
            foreach (FiderGrInfo tmpFiderGrInfo in retDataList)
            {
                lMPR[idx1++] = tmpFiderGrInfo.DataIntegrity;
            }

            //Получаем максимальную возможную ошибку 
            SMaketProcessingResult tmpResult = Program.dbManager.MPRConsolidation(lMPR);
            // The file body is written unless the merged result is DataError while the task asks
            // for complete data only. The archive request below is set in both cases.
            if (tmpResult.ReturnCode != eMaketReturnCode.DataError || !Task.SendFullDataOnly)
            {
                DoDeParsingCommon(retDataList, date, newFile, true, true, Task.ObjectId, Task.TransportId);
            }
            tmpResult.DataArchiveRequest = Program.dbManager.setArchivDataGPRequest(retDataList, Task, UPPD_ARC_STAGE.DATA_SENDING);

            #endregion

            return tmpResult;
        }

        /// <summary>
        /// GR
        /// </summary>
        /// <param name="fidersList"></param>
        /// <param name="date"></param>
        /// <param name="newFile"></param>
        /// <param name="begin_file"></param>
        /// <param name="end_file"></param>
        /// <param name="ObjectID"></param>
        public void DoDeParsingCommon(List<FiderGrInfo> fidersList, DateTime date, StreamWriter newFile, bool begin_file, bool end_file, string ObjectID, int inTransport)
        {
           
            // With a null list only "no data" is logged; no header or trailer is written either.
            if (fidersList == null)
            {
                WWErrors.ToConsole((int)Errors.eMSG.Error, inTransport, CommonResource.logNoData);
                return;
            }

            try
            {
                DateTime reportDate;
                if (begin_file)
                {
                    // The header date is one day after the data date for the MaketId 9 variant,
                    // and the data date itself otherwise.
                    reportDate = is30817P ? date.AddDays(1) : date;

                    // ObjectID "0" means the contract id from the database is written instead,
                    // padded to 4 digits (7 becomes "0007"). Otherwise the object id is converted
                    // with GetKOI8RString.
                    if (ObjectID == "0")
                        newFile.WriteLine("((//30817:{0}:{1:D4}:++", reportDate.ToString(HeaderDateMask), Program.dbManager.ContractId);
                    else
                        newFile.WriteLine("((//30817:{0}:{1}:++", reportDate.ToString(HeaderDateMask),IPMaket.GetKOI8RString(ObjectID));
                }

                foreach (FiderGrInfo tmpFiderGrInfo in fidersList)
                {
                    //calculated
                    if (tmpFiderGrInfo.FiderType == MainVar.FiderAccTypes.Calculated && tmpFiderGrInfo.Dr != 1)
                        continue;

                    // The Dr digit follows the 3-digit code inside the brackets and is what
                    // DoParsing later reads as the parameter code. Dr 0 writes no digit.
                    string drValue = tmpFiderGrInfo.Dr != 0 ? $"{tmpFiderGrInfo.Dr}" : "";
                    if (tmpFiderGrInfo.FiderType == MainVar.FiderAccTypes.Calculated)
                        drValue = "";

                    // Builds "(<code><dr>):<total>". Zero uses ZeroMask, other values use
                    // NumberMask, and '.' is replaced by DecSeparator. Example: code 12, Dr 2
                    // gives "(0122):" followed by the formatted total.
                    string rowStr = $"({tmpFiderGrInfo.CodeInMaket:D3}{drValue}):{tmpFiderGrInfo.SumVal.ToStringOur(tmpFiderGrInfo.SumVal == 0 ? ZeroMask : NumberMask).Replace('.', DecSeparator)}";
                    
                    newFile.Write(rowStr);

                    int len = 0;
                    // Each hour is written as ":" plus its formatted value, or ":" plus NullMask
                    // when the value is missing, so DoParsing reads a missing hour as empty or
                    // unparsed.
                    foreach (SVal v in tmpFiderGrInfo.Val)
                    {
                        if (v.DataPresent)
                        {
                            newFile.Write(
                                $":{v.Val.ToStringOur(v.Val == 0 ? ZeroMask : NumberMask).Replace('.', DecSeparator)}");
                        }
                        else
                        {
                            newFile.Write($":{NullMask}");
                        }

                        len++;
                        // At most 24 hourly values are written. When the daylight-saving check
                        // gives SummerToWinter, the limit is 25.
                        int Hour = 23;
                        if ((ARM.UI.DayLightSavingTime.GetDayLightSavingTime(date, Config.Instance.IsUseDaylightSavingTime) == ARM.UI.EDayLightSavingType.SummerToWinter))
                        {
                            Hour++;
                        }
                        if (len > Hour)
                        {
                            break;
                        }
                    }

                    // NeedLastDot adds a trailing ':' after the last hour of each row.
                    if (NeedLastDot)
                    {
                        newFile.Write(":");
                    }

                    newFile.WriteLine("");
                }

                // NeedCRAfterData adds one blank line after all rows, which DoParsing skips.
                if (NeedCRAfterData)
                {
                    newFile.WriteLine("");
                }

                // The "==))" trailer is written only when end_file is true; DoParsing stops at it
                // through its "==)" check.
                if (end_file)
                {
                    newFile.WriteLine("==))");
                }
            }
            catch (Exception e)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Stores parsed data through the shared base routine in Graph mode.
        /// </summary>
        public override SMaketProcessingResult AddToDataBase(int inTaskID, SMaketItem myIMaket)
        {
            return AddToDataBaseCommon(inTaskID, myIMaket, DBProcessTypeEnum.Graph);
        }
    }

    /// <summary>
    /// Builds an XLSX report from a stored template. Parsing received files is not supported for
    /// this type.
    /// </summary>
    class PMaket_GenerateXLS : IPMaket
    {
        /// <summary>
        /// Command-line keys that DecodeInStr compares by index: 0 id, 1 period, 2 deep, 3 dir, 4
        /// time.
        /// </summary>
        private static readonly String[] ExecKeys = { "-id", "-period", "-deep", "-dir", "-time" };

        #region Основные функции класса

        /// <summary>
        /// Walks args from index 1 in key/value pairs, with args[0] skipped. The oper flag stops
        /// the loop after the first bad key or value. Every result stays in locals.
        /// </summary>
        private void DecodeInStr(String[] args)
        {
            int _period = 0;
            String outPath = Application.StartupPath;
            String fileName = String.Empty;
            String subject = String.Empty;
            bool oper = true;
            DateTime dt = DateTime.Today;
            DateTime dt_end = DateTime.Today;
            int _reportId = 1;

            if (args.Length > 1)
            {
                // The pair is read only when args[i + 1] exists, so a trailing key with no value
                // is ignored.
                for (int i = 1; (i < args.Length) & oper; i += 2)
                {
                    if (args.Length >= (i + 2))
                    {
                        String val = args[i + 1];
                        if (args[i] == ExecKeys[0])
                        {
                            _reportId = 0;
                            oper = int.TryParse(val, out _reportId);
                            if (oper)
                            {
                                // The id counts only if a row with that r_id exists in rt_report.
                                oper = DataModule.localDM.GetNumber("select count(*) from rt_report where r_id = {0}", _reportId) > 0;
                            }
                        }
                        else if (args[i] == ExecKeys[1])
                        {
                            oper = int.TryParse(val, out _period);
                            if (!oper)
                            {
                                continue;
                            }

                            DateTime tmp = DateTime.Today;
                            DateTime M_Start = new DateTime(tmp.Year, tmp.Month, 1);

                            // Sets the default range for the period type. Type 4 takes its range
                            // from the -deep value instead, so -period must come before -deep; an
                            // unknown type stops the loop.
                            switch (_period)
                            {
                                case 4:
                                    // обрабатывается отдельно, да и работает не так 
                                    // как остальные варианты. В остальные варианты при определении периода - дата начала и окончания
                                    // не участвуют, и определяются по параметру tmp и tmp_end 
                                    break;
                                case (int)EventTask.EventperiodСутки:
                                    dt = tmp;
                                    dt_end = tmp;
                                    break;
                                case (int)EventTask.EventperiodМесяц:
                                    dt = M_Start;
                                    // Month range runs from the first to the last day of the
                                    // current month.
                                    dt_end = dt.AddMonths(1).AddDays(-1);
                                    break;
                                case (int)EventTask.EventperiodТекущийДень:
                                    dt = tmp;
                                    dt_end = tmp;
                                    break;
                                case (int)EventTask.EventperiodТекущийМесяц:
                                    dt = M_Start;
                                    dt_end = tmp;
                                    break;
                                default:
                                    oper = false;
                                    break;
                            }
                        }
                        else if (args[i] == ExecKeys[2])
                        {
                            if (_period == 4)
                            {
                                // For period 4 the value holds two dd.MM.yyyy dates: characters 0
                                // to 9, then characters 11 to 20, with one separator character
                                // between them.
                                oper = DateTime.TryParseExact(val.Substring(0, 10), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)
                                    && DateTime.TryParseExact(val.Substring(11, 10), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt_end);
                            }
                            else
                            {
                                int day = 0;

                                oper = Int32.TryParse(val, out day);
                                if (oper)
                                {
                                    // For the other periods the value is an offset. Example for
                                    // Месяц with offset 2: dt moves two months back from the month
                                    // start, and dt_end becomes the last day of that month.
                                    if (_period == (int)EventTask.EventperiodСутки)
                                    {
                                        dt = dt.AddDays(-day);
                                        dt_end = dt_end.AddDays(-day);
                                    }
                                    else if (_period == (int)EventTask.EventperiodМесяц)
                                    {
                                        dt = dt.AddMonths(-day);
                                        dt_end = dt.AddMonths(1).AddDays(-1);
                                    }
                                    else if (_period == (int)EventTask.EventperiodТекущийДень)
                                    {
                                        dt = dt.AddDays(-day);
                                    }
                                    else if (_period == (int)EventTask.EventperiodТекущийМесяц)
                                    {
                                        dt_end = dt_end.AddDays(-day);
                                        dt = new DateTime(dt_end.Year, dt_end.Month, 1);
                                    }
                                }
                            }
                        }
                        else if (args[i] == ExecKeys[3])
                        {
                            // A value containing '<' is split at its last backslash into folder
                            // and file name. Without a backslash the loop stops. Otherwise the
                            // whole value, minus any trailing quote, is the folder.
                            if (val.Contains("<"))
                            {
                                int indx = val.LastIndexOf('\\');
                                if (indx > -1)
                                {
                                    outPath = val.Substring(0, indx + 1);
                                    fileName = val.Substring(indx + 1, val.Length - indx - 1);
                                }
                                else
                                {
                                    oper = false;
                                }
                            }
                            else
                            {
                                outPath = val.TrimEnd('"');
                            }

                            // Creates the output folder if needed; a failure ends the loop.
                            try
                            {
                                if (!Directory.Exists(outPath))
                                {
                                    Directory.CreateDirectory(outPath);
                                }
                            }
                            catch
                            {
                                oper = false;
                            }
                        }
                        else if (args[i] == ExecKeys[4])
                        {
                            try
                            {
                                // Adds the time of day to both range ends; text that is not a
                                // TimeSpan ends the loop.
                                TimeSpan ts = TimeSpan.Parse(val);
                                dt = dt + ts;
                                dt_end = dt_end + ts;
                            }
                            catch
                            {
                                oper = false;
                            }
                        }
                    }
                }

                // This step runs only when a file name came from -dir. It then requires a
                // non-empty subject with no invalid file-name characters.
                if (oper && !String.IsNullOrEmpty(fileName))
                {
                    if ((dt.Hour + dt.Minute + dt.Second + dt.Millisecond) == 0)
                    {
                        DateTime tmp = DateTime.Now;
                        tmp = dt.AddHours(tmp.Hour);
                        tmp.AddMinutes(DateTime.Now.Minute);
                    }

                    oper = !String.IsNullOrEmpty(subject) && (subject.IndexOfAny(Path.GetInvalidFileNameChars()) == -1);
                }
            }
        }

        /// <summary>
        /// Splits InStr on spaces and reads key/value pairs (key at i - 1, value at i). Keys it
        /// does not know are ignored, and a value that does not parse leaves the matching default:
        /// id 0, period -1, deep -1, dates MinValue.
        /// </summary>
        private void DecodeStr(String InStr, out int id, out int period, out int deep, out DateTime execDtStart, out DateTime execDtEnd)
        {
            id = 0;
            period = -1;
            deep = -1;
            execDtStart = DateTime.MinValue;
            execDtEnd = DateTime.MinValue;

            String[] ss = InStr.Split(' ');
            for (int i = 1; i < ss.Length; i += 2)
            {
                String key = ss[i - 1];
                String val = ss[i];

                if (key == "-id")
                    Int32.TryParse(val, out id);

                if (key == "-period")
                    Int32.TryParse(val, out period);

                if (key == "-deep")
                {
                    // Which parse -deep uses depends on the period already read. Below 3 it is a
                    // day or month offset, 4 gives two dates, and 3 leaves deep at -1. A space
                    // separator would split the dates apart, so they must be joined by one other
                    // character.
                    if (period < 3)
                    {
                        Int32.TryParse(val, out deep);
                    }
                    else if (period == 4)
                    {
                        DateTime.TryParseExact(val.Substring(0, 10), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out execDtStart);
                        DateTime.TryParseExact(val.Substring(11, 10), "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out execDtEnd);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets the maket type, which the task-record constructor also gets through this().
        /// </summary>
        public PMaket_GenerateXLS()
            : base()
        {
            maket = MaketTypes.Maket_GenerateXLS;
        }

        /// <summary>
        /// Copies only the date mask, number mask and decimal separator from the task.
        /// </summary>
        public PMaket_GenerateXLS(MailTaskRecord task)
            : this()
        {
            HeaderDateMask = task.DateMask;
            NumberMask = task.NumberMask;
            DecSeparator = task.DecimalSeparator;
        }

        public override SMaketProcessingResult DoDeParsing(MailTaskRecord Task, DateTime date,
            StreamWriter newFile, ref string SpecialFileName, ref string SpecialEmailSubject)
        {
            int _reportId = 0;
            int _period = -1;
            int _deep = -1;
            bool hasPeriod = false;
            DateTime dt_start = DateTime.MinValue;
            DateTime dt_finish = DateTime.MinValue;

            // An ObjectId longer than 5 characters is read as an option string such as "-id 15
            // -period 1 -deep 2". A shorter one is the bare report id, and text that is not a
            // number gives 0.
            if (Task.ObjectId.Length > 5)
            {
                DecodeStr(Task.ObjectId, out _reportId, out _period, out _deep, out dt_start, out dt_finish);

                WWErrors.ToConsole((int)Errors.eMSG.Error, Task.TransportId, Task.ObjectId);
                hasPeriod = true;
            }
            else
            {
                try
                {
                    _reportId = Convert.ToInt32(Task.ObjectId);
                }
                catch
                {
                    _reportId = 0;
                }
            }

            // The report id must be positive (it is 0 when ObjectId did not parse), otherwise a
            // DataError result is returned.
            if (_reportId < 1)
            {
                SMaketProcessingResult LocalResultDoParce = new SMaketProcessingResult(0)
                {
                    ReturnCode = eMaketReturnCode.DataError
                };
                WWErrors.ToConsole((int) Errors.eMSG.Error, Task.TransportId, CommonResource.errProcessCreateMaket);
                return LocalResultDoParce;
            }

            ReportParams rp = new ReportParams { reportId = _reportId };

            // A lookup result below -101 is treated as a missing report and returns DataError.
            if (MainVar.localDM.GetNumberNE(" select r_id from rt_report where r_id= {0}", _reportId) < -101)
            {
                SMaketProcessingResult localResultSend01 = new SMaketProcessingResult(0)
                {
                    ReturnCode = eMaketReturnCode.DataError
                };

                WWErrors.ToConsole((int) Errors.eMSG.Error, Task.TransportId, CommonResource.cFileExistNo);
                return localResultSend01;
            }

            // Makes sure the shared DataModule connection exists before reading the report
            // parameters.
            if (DataModule.localDM == null)
            {
                DataModule.localDM = new DM();
                DataModule.localDM.Connect(null);
            }

            // Fills rp (template file, reportXls, ext, sha1, pageNum, chooseFiders, report name)
            // for the report id.
            DataModule.GetReportParams(rp);

            // The output folder is the outbox of the task's transport, turned into an absolute
            // path.
            String outPath = MainVar.localDM.GetStringNE("select outbox from ms_transport where idtransport = {0}", Task.TransportId);
            outPath = Path.GetFullPath(outPath);

            String fileTemplate = rp.templateFile;
            String fileResult = "";
            // With no stored workbook (reportXls -1), the extension comes from the template file
            // name.
            if (rp.reportXls == -1)
            {
                rp.ext = Path.GetExtension(fileTemplate).TrimStart('.');
            }

            DateTime dt;
            DateTime dt_end;

            if (hasPeriod)
            {
                // Сутки: both range ends are date minus _deep days.
                if (_period == (int)EventTask.EventperiodСутки)
                {
                    dt = date.AddDays(-_deep);
                    dt_end = date.AddDays(-_deep);
                }
                else if (_period == (int)EventTask.EventperiodМесяц)
                {
                    // Месяц: from the first day of the month _deep months before date to the first
                    // day of the month after it. Example: with _deep 1 and a date in March, the
                    // range runs from 1 February to 1 March.
                    DateTime tmp = date;
                    tmp = tmp.AddMonths(-_deep);
                    tmp = new DateTime(tmp.Year, tmp.Month, 1);
                    dt = tmp;
                    dt_end = tmp.AddMonths(1);
                    dt_end = new DateTime(dt_end.Year, dt_end.Month, 1);
                }
                else if (_period == (int)EventTask.EventperiodТекущийМесяц)
                {
                    // ТекущийМесяц: from the first day of date's month to date minus _deep days.
                    DateTime tmp = date;
                    tmp = new DateTime(tmp.Year, tmp.Month, 1);

                    dt = tmp;
                    dt_end = date.AddDays(-_deep);
                }
                else if (_period == (int)EventTask.EventperiodДата_Дата)
                {
                    dt = dt_start;
                    dt_end = dt_finish;
                }
                else
                {
                    // Other period types leave both ends at DateTime.MinValue.
                    dt = DateTime.MinValue;
                    dt_end = DateTime.MinValue;
                }
            }
            else
            {
                dt = date;
                dt_end = date;
            }

            // Only xlsx templates are accepted; any other extension returns DataError and logs the
            // extension.
            if (rp.ext != "xlsx")
            {
                SMaketProcessingResult localResultSend01 = new SMaketProcessingResult(0)
                {
                    ReturnCode = eMaketReturnCode.DataError
                };
                WWErrors.ToConsole((int) Errors.eMSG.Error, Task.TransportId, CommonResource.mEnterNpp + " " + rp.ext);
                return localResultSend01;
            }

            if (!Directory.Exists($"{Application.StartupPath}\\xls"))
            {
                Directory.CreateDirectory($"{Application.StartupPath}\\xls");
            }

            // A stored workbook is written from the database blob to xls\<reportXls>.xlsx; the
            // cache setting decides whether an existing copy is overwritten. Otherwise the
            // template file is copied into xls, replacing an older copy, so the original is never
            // edited.
            if (rp.reportXls != -1)
            {
                fileTemplate = $@"{Application.StartupPath}\xls\{rp.reportXls}.{rp.ext}";

                DataModule.Blob2File(fileTemplate, rp.reportXls, !Config.Instance.useReportCache, rp.sha1);
                rp.templateFile = fileTemplate;
            }
            else
            {
                fileTemplate = $@"{Application.StartupPath}\xls\{Path.GetFileNameWithoutExtension(fileTemplate)}.{rp.ext}";
                if (File.Exists(fileTemplate))
                {
                    File.Delete(fileTemplate);
                }

                File.Copy(rp.templateFile, fileTemplate);
            }

            // This name is replaced further down by the masked outbox path.
            fileResult = $@"{Application.StartupPath}\xls\{Path.GetFileNameWithoutExtension(fileTemplate)}_r.{rp.ext}";
            // The working copy must exist after the extract or copy, or DataError is returned with
            // the template path.
            if (!File.Exists(fileTemplate))
            {
                SMaketProcessingResult localResultSend01 = new SMaketProcessingResult(0)
                {
                    ReturnCode = eMaketReturnCode.DataError
                };

                WWErrors.ToConsole((int) Errors.eMSG.Error, Task.TransportId, CommonResource.mReportNotFound + " " + rp.templateFile);

                return localResultSend01;
            }

            var fidList = new List<int>();
            string selFiders = "";
            // When chooseFiders is 1, the report is limited to the feeders linked to this task, as
            // a comma-separated id list such as "3,7,12". With no linked rows the list stays
            // empty.
            if (rp.chooseFiders == 1)
            {
                fidList = new List<int>();
                // If choose_fidders = 1 it means that for every task need to find list of the fidders.
                selFiders = "";

                try
                {
                    DataTable dt_new = MainVar.localDM.ExecQryNE("SELECT* FROM ms_mailfiders where idtask={0}",
                            new object[] { Task.TaskId });

                    if (dt_new.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt_new.Rows)
                        {
                            int idFider = Convert.ToInt32(dr["subelement_id"]);
                            fidList.Add(idFider);
                        }

                        // Building selected fiders string.
                        for (int i = 0; i < fidList.Count - 1; i++)
                            selFiders += fidList[i] + ",";
                        selFiders += fidList[fidList.Count - 1];
                    }
                    
                    rp.selFiders = selFiders;
                }
                catch (Exception ex)
                {
                    SMaketProcessingResult LocalResultDoParce = new SMaketProcessingResult(0) 
                        {   ReturnCode = eMaketReturnCode.DataError    };
                       
                    WWErrors.ToConsole((int) Errors.eMSG.Error, Task.TransportId, CommonResource.errProcessCreateMaket + " " + ex);
                    // A lost connection, marked by the Source "DB_CONN_LOST", is rethrown; any
                    // other error returns DataError.
                    if (ex.Source == "DB_CONN_LOST")
                    {
                        throw ex;
                    }

                    return LocalResultDoParce;
                }
            }

            string procName = String.Format(CommonResource.logReportExec, rp.reportName);
            WWErrors.ToConsole((int)Errors.eMSG.Error, Task.TransportId, procName);
            ExcelPackage package = null;
            ExcelWorksheet workSheet0 = null;
            
            package = new ExcelPackage(new FileInfo(fileTemplate));
            // pageNum counts from 1, while the Worksheets index here is pageNum - 1.
            workSheet0 = package.Workbook.Worksheets[rp.pageNum - 1];

            // Lays out rows and columns for the range, then MakeShablon fills the sheet with the
            // report's parameter list for dt to dt_end.
            ReportWork.CopyRowsCols_NewDLL(rp, workSheet0, dt_end, dt);
            DataTable dtParam = DataModule.GetParamList(rp.reportId, "paramList").Tables["paramList"];
            WWErrors.ToConsole((int)Errors.eMSG.Error, Task.TransportId, "Параметрів - " + dtParam.Rows.Count);
            ReportWork.MakeShablon(workSheet0, null, true, null, rp, dtParam, 0, "", "", "", false, 0, dt, dt_end);

            // The output name comes from the task's file mask, the run date and ObjectId, inside
            // the outbox folder.
            fileResult = Path.Combine(outPath, MaskEditF.GetFileNameByMask(Task.FileMask, date, Task.ObjectId, Task.IsFiderListFromRP));

            FileInfo fi = new FileInfo(fileResult);
            try
            {
                // The text writer passed in is closed because the workbook is saved to its own
                // file. An existing output file is deleted first.
                newFile.Close();
                if (File.Exists(fileResult))
                {
                    File.Delete(fileResult);
                }

                package.SaveAs(fi);
               
            }
            catch (Exception e)
            {
                // A save failure is logged, shown in a message box and reported as DataError.
                WWErrors.ToConsole((int) Errors.eMSG.Error, Task.TransportId, CommonResource.errProcessCreateMaket + " " + e);
                MessageBox.Show(e.Message);
                return new SMaketProcessingResult(0) { ReturnCode = eMaketReturnCode.DataError };
            }
            // A default result is returned once the workbook is saved.
            return new SMaketProcessingResult();
        }

        /// <summary>
        /// Incoming files of this type are not parsed: the packet-type error is logged and null is
        /// returned.
        /// </summary>
        public override IPMaket DoParsing(FileStream file, ref SMaketProcessingResult dataResult,  int transportId)
        {
            WWErrors.ToConsole((int)Errors.eMSG.Error, transportId, CommonResource.logErrPacketType, 0, "");
            return null;
        }
    }
}
