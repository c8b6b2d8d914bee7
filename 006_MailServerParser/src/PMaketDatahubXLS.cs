/*
 * Reads a spreadsheet of per-feeder hourly values into ParamList and later writes them to the
 * database as schedule rows. DoParsing opens the workbook hidden through Office.ATableDocument and
 * takes the start time from the top cell. It then counts the value rows and reads one block per
 * record with GetRangeValues until it meets a blank or short label. Each label's EIC code is
 * resolved to a feeder id in t_fiders. AddToDataBase walks each record's slots from mDate in
 * one-hour steps, runs that record's addtodata calls as one request, and then calls
 * Recalc.CopyGrToGr30 over the span covered.
 */
using ARM;
using ARM.Properties;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;


namespace MailServer.Parser
{
    class PMaketDatahubXLS : IPMaket
    {
        public PMaketDatahubXLS() : base()
        {
            maket = Common.MaketTypes.Maket_DATAHUB_XLS;
        }
        public PMaketDatahubXLS(Common.MailTaskRecord task) : this()
        {
            HeaderDateMask = task.DateMask;
            NumberMask = task.NumberMask;
            DecSeparator = task.DecimalSeparator;
        }

        public override IPMaket DoParsing(FileStream file, ref Common.SMaketProcessingResult dataResult, int transportId)
        {

            int excelSheet = 0;

            // GetInstance may return null; the failure is then logged and null is returned before
            // any workbook is opened.
            var tableEditor = Office.ATableDocument.GetInstance();

            if (tableEditor == null)
            {
                Common.WWErrors.ToConsole(1, transportId, CommonResource.mTableEditorErr, excelSheet, "Зайшли в функцію парсінгу Ексель файлу!");
                return null;
            }

            tableEditor.Create(file.Name, (int)Office.eVisible.visHidden);
            // The finally block closes and releases the editor whether parsing finishes or throws,
            // but an exception from a cell conversion or a query still reaches the caller.
            try
            {
            ParamList = new ArrayList();

            // One block is read up front: entry [1,1] holds the start time, and the first index of
            // this array is scanned below to count the value rows of each record.
            object[,] dataArray = tableEditor.GetRangeValues(1, 11, 1, 900);
            string headerDataString = dataArray[1, 1].ToString();
            headerDataString = headerDataString.Remove(headerDataString.Length - 6); //відрізаємо місцевий час.

            Common.WWErrors.ToConsole(1, transportId,"Початкова дата дата: "+ headerDataString, excelSheet, "");
            // After the last six characters are dropped, the text must match dd.MM.yyyy HH:mm
            // exactly, or ParseExact throws FormatException and the method leaves through the
            // finally block.
            mDate = DateTime.ParseExact(headerDataString,"dd.MM.yyyy HH:mm",CultureInfo.InvariantCulture);


            int CodeStart = 0;

            // CodeStart becomes the first index from 1 to 870 whose entry is null or shorter than
            // four characters. For example, if entry 25 is the first such, CodeStart is 25 and
            // each record has 24 values. If no entry qualifies, CodeStart stays 0 and records get
            // no values.
            for (int i = 1; i <= 870; i++)
            {
                var CodeStartRow = dataArray[i, 1];
                if ((CodeStartRow == null) || (CodeStartRow.ToString().Length < 4)) { CodeStart = i; break; }
            }

            // Record j is read from position 2+j. The loop ends at the first empty label or a
            // label of two characters or fewer, and otherwise stops after 10001 records.
            for (int j = 0; j <= 10000; j++)
            {
                // In the returned array, entry 1 is the EIC label, entry 8 is the name, and
                // entries 10 to CodeStart+8 are the values.
                object[,] ChWords = tableEditor.GetRangeValues((2 + j), 2, (2 + j), (CodeStart+10));

                object label = ChWords[1, 1];
                if (label == null) { break; }

                string tmpCode = label.ToString();
                if (tmpCode.Length <= 2) { break; }

                // A name containing "При" selects channel 1 and any other name selects channel 2;
                // ToString throws if the name entry is empty.
                string name = ChWords[8, 1].ToString();
                int codefider = 2;
                if (name.Contains("При")) { codefider = 1; }
                string strFider = tmpCode;
                // Single quotes are doubled so the code can sit inside the quoted literals of the
                // lookups below.
                string eicCode = strFider.Replace("'", "''");

                int tmpGrafType = 0;

                // Type 10 resolves only on channel 1. A return of -2 looks the feeder up by EIC
                // code plus calcdatadr equal to the channel. Any other value leaves tmpGrafType at
                // 0, so the record is logged as not found.
                int IsClient =  MainVar.localDM.GetNumberNE(
                    "select idtypefider from t_fiders where eiccode = '{0}' ",
                    eicCode);

                if (IsClient == 10)
                {
                    if (codefider == 1)
                        tmpGrafType = MainVar.localDM.GetNumberNE("select idfiders from t_fiders where eiccode = '{0}' ", eicCode);
                } else if (IsClient == -2)
                    tmpGrafType = MainVar.localDM.GetNumberNE("select idfiders from t_fiders where eiccode = '{0}'  and calcdatadr = {1}", eicCode, codefider);

                if (tmpGrafType > 0)
                {
                    // graftype is the idgrcom of the feeder's t_schet row with dt_end null; it is
                    // stored as text in mCodeFider, where AddToDataBase compares it with "50".
                    int graftype = MainVar.localDM.GetNumberNE("select idgrcom from t_schet where idfiders = {0} and dt_end is null", tmpGrafType);

                    Common.WWErrors.ToConsole(1, transportId, "Знайдено фідер("+IsClient.ToString()+"): "+ strFider +" канал:"+ codefider.ToString()+ " тип графіку:"+ graftype.ToString(), j, "");
                    IPMaket.MaketData stData = new IPMaket.MaketData();
                    stData.mSerial = tmpGrafType;
                    stData.mCodeParam = codefider;
                    stData.mCodeFider = graftype.ToString();
                    // The array has CodeStart slots but only the first CodeStart-1 are filled, so
                    // the last slot keeps its default with IsDataPresent false.
                    stData.mParam = new IPMaket.AcceptibleValues[CodeStart];
                    for (int i = 1; i < CodeStart; i++)
                    {//строчки
                        object labelData = ChWords[(9 + i), 1];
                        double tmpData;
                        // Only double, int and string cells are parsed, after ReplaceDecSeparator.
                        // Anything else, including empty cells, marks the slot as missing, so
                        // AddToDataBase skips it but still advances the hour.
                        if ((labelData is double || labelData is int || labelData is string)
                            && double.TryParse(labelData.ToString().Trim().ReplaceDecSeparator(), out tmpData))
                        {
                            stData.mParam[i - 1].Val = tmpData;
                            stData.mParam[i - 1].IsDataPresent = true;
                        }
                        else
                        {
                            Common.WWErrors.ToConsole(1, transportId, "Ошибка преобразования флоат: " + i.ToString() + "," + j.ToString(), 0, "");
                            stData.mParam[i - 1].IsDataPresent = false;
                        }
                    }
                    ParamList.Add(stData);
                }
                else
                {
                    Common.WWErrors.ToConsole(1, transportId, "Не найден счетчик с таким EIC кодом в базе: " + strFider + " канал:" + codefider.ToString(), j, "");
                }

            }

            }
            finally
            {
                tableEditor.Close();
                tableEditor.Release();
            }



            // The result comes from PMaketMoldovaXLS.Clone applied to this parser.
            return new PMaketMoldovaXLS().Clone(this);
        }


        /// <summary>
        /// Writes each record's slots as schedule rows and returns DataOk at 100 percent; database
        /// exceptions are not caught here.
        /// </summary>
        public override Common.SMaketProcessingResult AddToDataBase(int inTaskIDetData, IPMaket.SMaketItem myIMaket)
        {

            System.Text.StringBuilder TmpSQLCollector = new System.Text.StringBuilder();

            // The task returned by this call is not used by this method.
            Program.dbManager.GetTaskById(inTaskIDetData, myIMaket.Maket.mDate);
            int tmpSource = 102; //^Ручной ввод, ряд жестко прописанных номеров.Ток последний имею право менять
            int tmpDataType = 29; // Это еще с советских времен, 29 - для получасовых 30 для почасовых. Если есть получасовка то грузим туда.

            foreach (MaketData temp in myIMaket.Maket.ParamList)
            {
                // par1_1 tracks the slot time: it starts at mDate and gains 60 minutes after every
                // slot, present or not, so slot n stands for hour n-1 after mDate.
                DateTime par1_1 = myIMaket.Maket.mDate;
                long serial = temp.mSerial;
                int grafType = temp.mCodeParam;
                TmpSQLCollector.Clear();
                int ii = 0;

                // With exactly 26 slots, the fifth slot is written with dstChsum 1, and par1_1 is
                // moved back 60 minutes first, so it gets the same time and t as the fourth. For
                // example, with mDate at 00:00 the fourth slot is 03:00 with t 4, and the fifth is
                // also 03:00 with t 4; later slots continue from 04:00. The shift happens only if
                // the fifth slot has data.
                bool flagTump = (temp.mParam.Length == 26);

                int secondPos = 0;


                foreach (IPMaket.AcceptibleValues param in temp.mParam)
                {
                    int dstChsum = 0;
                    int t = 0;
                    secondPos++;
                    if (param.IsDataPresent)
                    {

                        DateTime par1 = par1_1;


                        double tmp = param.Val;
                        // For schedule type "50" one hourly row is written with the value as read
                        // and t equal to hour+1.
                        if (temp.mCodeFider == "50")
                        {
                            t = par1_1.Hour + 1;
                            if (flagTump && secondPos == 5)
                            {
                                dstChsum = 1;
                                par1_1 = par1_1.AddMinutes(-60);
                                par1 = par1_1;
                                t--;
                            }
                            TmpSQLCollector.Append(MainVar.MakeExecSQL("addtodata", $"{serial}, '{par1.ToString(MainVar.cDTime)}', {tmp.ToString(CultureInfo.InvariantCulture)}, 1, 1, {grafType}, {tmpDataType}, {dstChsum}, 255, {tmpSource}, {t}") + ";");
                        }
                        else
                        {
                            // Other schedule types get two half-hour rows with half the value
                            // each. For example, 10 at 02:00 becomes 5 at 02:00 with t 5 and 5 at
                            // 02:30 with t 6.
                            tmp  = param.Val/2;
                            t = par1_1.Hour * 2 + 1;
                            if (flagTump && secondPos == 5)
                            {
                                dstChsum = 1;
                                par1_1 = par1_1.AddMinutes(-60);
                                par1 = par1_1;
                                t-=2;
                            }
                            TmpSQLCollector.Append(MainVar.MakeExecSQL("addtodata", $"{serial}, '{par1.ToString(MainVar.cDTime)}', {tmp.ToString(CultureInfo.InvariantCulture)}, 1, 1, {grafType}, {tmpDataType}, {dstChsum}, 255, {tmpSource}, {t}") + ";");
                            t++;
                            par1 = par1_1.AddMinutes(30);
                            TmpSQLCollector.Append(MainVar.MakeExecSQL("addtodata", $"{serial}, '{par1.ToString(MainVar.cDTime)}', {tmp.ToString(CultureInfo.InvariantCulture)}, 1, 1, {grafType}, {tmpDataType}, {dstChsum}, 255, {tmpSource}, {t}") + ";");
                        }
                    }
                    ii++;
                    par1_1 = par1_1.AddMinutes(60);
                }
                if (TmpSQLCollector.Length > 0)
                {
                    Common.WWErrors.ToConsole(3, inTaskIDetData, "AddToD_GR->dm.ExecCommand(TmpSQLCollector) Start SQL request: " + TmpSQLCollector.ToString());
                    Program.dbManager.UseRequest(TmpSQLCollector.ToString());
                    Common.WWErrors.ToConsole(3, inTaskIDetData, "AddToD_GR->dm.ExecCommand(TmpSQLCollector) Finish SQL request");
                }
                // This runs for every record, even one with no SQL. It covers mDate up to the
                // final par1_1, which is mDate plus one hour per slot, less 60 minutes if the
                // 26-slot shift happened.
                Recalc.CopyGrToGr30(false, MainVar.localDM, Convert.ToInt32(serial), myIMaket.Maket.mDate, par1_1);


            }

            return new Common.SMaketProcessingResult {
                DataPercentage = 100,
                ReturnCode = Common.eMaketReturnCode.DataOk
            };
        }
    }
}
