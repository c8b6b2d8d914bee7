/*
 * Handles the main form's 30-minute readings tab and its consumption tab. On the 30-minute side,
 * edited cells are marked through their Tag, and a button writes a year of zero readings per point
 * before copying them into the 30-minute data. On the consumption side, manual posting and file
 * import both go through SaveConsumption, which gets SQL from Recalc, runs it on a given DM
 * connection and, when asked, rebuilds saldo and the 30-minute profile. Import turns that last
 * step off and instead runs FinalCalcAfterSavePotr once per point and period, after all values in
 * its range are stored. Errors come back as text rather than exceptions, so each caller decides
 * whether to show them or collect them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Security.Principal; // Для работы с пользователем Windows - получения текущего имени
using System.IO;
using Npgsql;
using ARM.Export;


// Главная форма АРМа
namespace ARM
{
	public partial class MainW: Form
	{
        #region Параметры и классы

		/// <summary>
		/// The search button is enabled only while the end date is not before the begin date and
		/// the begin date is not in the future; e.g. begin and end both on the 5th pass, since the
		/// 6th is later than the 5th.
		/// </summary>
		private void dtB_ValueChanged(object sender, EventArgs e)
		{
            btFind.Enabled = ((dtE.Value.Date.AddDays(1) > dtB.Value.Date) && (dtB.Value.Date <= DateTime.Today));
		}

        #region Показания 30 минутные
        /// <summary>
        /// Starting an edit enables posting and tags the cell with 1, which marks it as modified.
        /// </summary>
        private void gridGr30_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            btPostGr30.Enabled = true;
            gridGr30[e.ColumnIndex, e.RowIndex].Tag = 1;
        }
        /// <summary>
        /// After an edit, the row index goes to RefreshPotr30 so the row's figures follow the new
        /// value.
        /// </summary>
        private void gridGr30_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            RefreshPotr30(e.RowIndex);
        }

        /// <summary>
        /// For each grid row, writes zero readings through AddToData at the point's meter interval
        /// for 365 days from the chosen date, then copies them into the 30-minute data and writes a
        /// user log entry.
        /// </summary>
        private void btGenerateGr30_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in gridGr30.Rows)
            {
                string fiderId = row.Cells[FID_IDX30].Value.ToString();
                // The value of GrDr30 is passed to AddToData and used in the log text; the step
                // between readings comes from the query below.
                int periodMinutes = GrDr30;
                DateTime tempDT, dtB = dtGr30.Value.Date;
                tempDT = dtB;
                // Reads the interval of the point's current meter (the t_schet row with no dt_end)
                // through its sp_grcom entry; the result is null when nothing is found.
                object metaIntervalIdObj = dm.GetObjectEx("select s.value from t_schet t, sp_grcom s where idfiders={0} and dt_end is null and t.idgrcom=s.idgrcom", fiderId);
                int periodByIntervalMeta = 30; // Стандартное значение 30 минут
                // A null result keeps the 30-minute default; a value that does not parse also
                // falls back to 30, because TryParse would have left 0.
                if (metaIntervalIdObj != null && !Int32.TryParse(metaIntervalIdObj.ToString(), out periodByIntervalMeta))
                    periodByIntervalMeta = 30;
                // The loop stops before the start date plus 365 days, so a 30-minute interval
                // gives 365 × 48 = 17,520 AddToData calls per point.
                while (tempDT < dtB.AddDays(365))
                {
                    // Index of the interval within its day, counted from 1: at 01:30 with a
                    // 30-minute step it is 90 / 30 + 1 = 4, and the interval starting at midnight
                    // is 1.
                    int nIndex = (int)(((tempDT - tempDT.Date).TotalMinutes) / periodByIntervalMeta) + 1;
                    // Each reading is written with value 0; the remaining numbers go to AddToData
                    // unchanged.
                    dm.ExecCommand(MainVar.MakeExecSQL("AddToData", fiderId + ", " + "'" + tempDT.ToString(MainVar.cDTime) + "'" + ", " + ((float)0).ToString() + ", "
                                              + "1, 1, " + periodMinutes.ToString() + ", 29, 0, 255, 107," + nIndex.ToString()));

                    tempDT = tempDT.AddMinutes(periodByIntervalMeta);
                }
                // The copy starts one day before the chosen date, so the previous day is included.
                dm.CopyGrToGr30(Int32.Parse(fiderId), dtB.Date.AddDays(-1));
                string fider_name = dm.GetStringNE("select namefider from t_fiders where idFiders={0}", fiderId);
                string translate_direction = MainVar.DirectionToStr(GrDr30, eType);
                this.ErrorStr = String.Format(Properties.CommonResource.logManualFill, fider_name, translate_direction, dtGr30.Value.Date.ToShortDateString());
                MainVar.ToDbLog(MainVar.DbLogMessageType.UserLogMessage, MainVar.UserInfo.userId, this.ErrorStr);
            }
            // The grid is reloaded once, after every row has been processed.
            RefreshGridData();

        }
        #endregion
		#endregion

        #region Потребление

        /// <summary>
        /// The three zone fields follow the checkbox; column 2 of gridAuto is hidden only when
        /// zones are on and the config sets dontShowGeneral, and it is shown in every other case.
        /// </summary>
        private void cbUseZone_CheckedChanged(object sender, EventArgs e)
        {
            edPik.Visible = cbUseZone.Checked;
            edPoluPik.Visible = cbUseZone.Checked;
            edNight.Visible = cbUseZone.Checked;

            if (Config.Instance.dontShowGeneral && cbUseZone.Checked)
                gridAuto.Columns[2].Visible = false;
            else
                gridAuto.Columns[2].Visible = true;

        }

        private void cbAutoFill_CheckedChanged(object sender, EventArgs e)
        {
            ShowFillTypeCbb();
        }

        /// <summary>
        /// Same marking as in the 30-minute grid, but btPostPotr_Click reads the Tag from column 2
        /// only, so only edits in that column cause a row to be posted.
        /// </summary>
        private void gridPotr_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            btPostPotr.Enabled = true;
            gridPotr[e.ColumnIndex, e.RowIndex].Tag = 1;
        }

        /// <summary>
        /// Writes one consumption value for a point and direction dr over [dtBegin, dtEnd) on
        /// calcDM. It returns an empty string on success and error text otherwise; exceptions are
        /// caught and returned as their full text. useFinalCalc turns on the saldo and 30-minute
        /// rebuild, and showLog only switches trace logging.
        /// </summary>
        private string SaveConsumption(DM calcDM, DateTime dtBegin, DateTime dtEnd, int fiderId, int dr, int fillType, string fillParam, double val, bool useFinalCalc, bool showLog)
        {
            try
            {
                if (showLog)
                    Program.Logger.ToLog(string.Format("Start processing for point {0}", fiderId), MsgType.TRACE);
                // Looks up the meter active on the start date; idSchet goes to FillMeterData and
                // also gates the archive recalculation below.
                int idSchet = calcDM.GetNumber($"SELECT {MainVar.FuncPrefix}fgetidschet({fiderId}, {MainVar.StrToDateTimeFormatNoZone(dtBegin.Date.ToString())}){MainVar.OraDual}");
                // The prognosis path only stores the forecast SQL: the coefficient, archive,
                // saldo, profile and user-log steps are not run for it.
                if (cbPotrPrognosis.Checked)
                {
                    // загружаем прогноз
                    object ret;
                    // Combo index 0 selects the intelligence forecast; any other index fills from
                    // existing meter data.
                    if (cbPrognosisFillType.SelectedIndex == 0)
                        ret = Recalc.FillMeterIntelligencePrognosisDr(calcDM, fiderId, dr, dtBegin, dtEnd, val, false, true, false);
                    else
                        ret = Recalc.FillMeterExistPrognosisDr(calcDM, fiderId, dr, dtBegin, dtEnd, val, false, true, false);

                    // The Recalc methods return a string on failure and an ArrayList of SQL
                    // statements on success.
                    if (ret is string s)
                    {
                        return s;
                    }
                    // An empty or non-list result means there is nothing to write, and the method
                    // still reports success.
                    ArrayList arr = ret as ArrayList;
                    if (arr != null && arr.Count > 0)
                    {
                        calcDM.ExecSQL((string[])arr.ToArray(typeof(string)));
                    }
                }
                else
                {
                    if (cbPotrKoef.Checked)
                    {
                        // переводим расход
                        double fiderKoef = calcDM.GetDouble($"SELECT {MainVar.FuncPrefix}fgetfiderkoef({fiderId}, {MainVar.StrToDateTimeFormatNoZone(dtBegin.Date.ToString())})");
                        // The entered value is divided by the point's coefficient on the start
                        // date; e.g. 1200 with coefficient 40 stores 30.
                        val = val / fiderKoef;
                    }

                    // читаем дату изменения типа дня
                    DateTime dtFixData;
                    // FIXED_DAY limits where the 30-minute rebuild may start; when it is missing
                    // or not a date, 2000-01-01 is used so that dtBegin decides.
                    if (!DateTime.TryParse(calcDM.GetStringNE("SELECT val FROM t_fidersparam WHERE idfiders = {0} AND paramname = 'FIXED_DAY'", fiderId), out dtFixData))
                        dtFixData = new DateTime(2000, 1, 1);
                    int fillPlanType = 0;
                    // For fill type 5, a selected parameter is a plan type: it moves to
                    // fillPlanType and fillParam is reset to -1 before FillMeterData. int.Parse
                    // throws on a non-number, and the catch returns that text.
                    if ((fillType == 5) && fillParam != "-1")
                    {
                        fillPlanType = int.Parse(fillParam);
                        fillParam = "-1";
                    }
                    // заполняем потребление
                    if (showLog)
                        Program.Logger.ToLog(string.Format("Start fill data for point {0} from {1} to {2}", fiderId, dtBegin, dtEnd), MsgType.TRACE);
                    // The result code marks the data as hand-edited; the fix-data checkbox selects
                    // the intelligence variant, and uDigits supplies the digits value that is
                    // passed on.
                    object ret = Recalc.FillMeterData(calcDM, fiderId, idSchet, dr, fillType, fillParam,
                        dtBegin, dtEnd, val, chbFixDataPotr.Checked ? MainVar.Rcode.HandEditedIntelligenceValue : MainVar.Rcode.HandEditedValue, showLog, Config.Instance.AllowMeterDataEdit,
                            Convert.ToInt32(uDigits.Value), fillPlanType);
                    if (ret is string s)
                    {
                        if (showLog)
                            Program.Logger.ToLog(ret.ToString(), MsgType.ERROR);
                        return s;
                    }
                    ArrayList arr = ret as ArrayList;
                    if (arr != null && arr.Count > 0)
                    {
                        if (showLog)
                            Program.Logger.ToLog(string.Format("Start adding data to base for point {0}", fiderId), MsgType.TRACE);
                        calcDM.ExecSQL((string[])arr.ToArray(typeof(string)));
                        // Only directions numbered below PokDayHour are treated as consumption and
                        // carried into the hourly archive and the profile.
                        if (dr < Convert.ToInt32(MainVar.DirectionTypesEnum.PokDayHour))
                        {
                            // Если записывается потребление, то перемещаем потребление в почасовое потребление и профиль
                            int idTypeSchet = calcDM.GetNumberNE($"SELECT idtypeschet FROM t_schet WHERE idschet = {idSchet}");
                            // GetNumber gives 0 and GetNumberNE int.MinValue when nothing is found,
                            // so the recalculation is skipped for a point that has no meter.
                            if (idSchet > 0 && idTypeSchet > 0)
                            {
                                if (showLog)
                                    Program.Logger.ToLog(string.Format("Start recalc archive data for point {0}", fiderId), MsgType.TRACE);
                                // The archive recalculation starts one day before dtBegin.
                                Recalc.RecalcArchiveData(calcDM, idSchet, fiderId, dr, dtBegin.AddDays(-1),
                                    (int)(chbFixDataPotr.Checked ? MainVar.Rcode.HandEditedIntelligenceValue : MainVar.Rcode.HandEditedValue));
                                if (showLog)
                                    Program.Logger.ToLog(string.Format("Start recalc profile for point {0}", fiderId), MsgType.TRACE);
                                Recalc.RecalcPakazGr(showLog, calcDM, idSchet, fiderId, dtBegin);
                            }
                        }
                        // Import passes false here and runs FinalCalcAfterSavePotr once per point
                        // and period instead.
                        if (useFinalCalc)
                        {
                            // Если есть источник сальдо, то пересчитываем сальдо и профиль
                            int useBaseSource = grbSourceTypeCons.Visible ? Convert.ToInt32(cbbSourceTypeCons.SelectedValue) : 0;
                            // The base source is subtracted from dr, so saldo is considered only
                            // when the resulting direction is below PokProfil; with a hidden
                            // source group the base is 0 and dr itself is compared.
                            if ((dr - useBaseSource) < Convert.ToInt32(MainVar.DirectionTypesEnum.PokProfil))
                            {
                                // Reads SALDO_SOURCE from the point's node in the config tree; 0
                                // or no value means the point has no saldo source.
                                int saldoSource = calcDM.GetNumberNE("select coalesce(paramval, '0') from t_conftree t left join t_nodeparam p on t.idnode=p.idnode and paramdenom='SALDO_SOURCE' where(typedenom = 'FIDER' or typedenom = 'CALCDATA') and objref = {0}", fiderId);
                                if (saldoSource > 0)
                                {
                                    if (showLog)
                                        Program.Logger.ToLog(string.Format("Start calc saldo for point {0}", fiderId), MsgType.TRACE);
                                    DateTime dtChanges = DateTime.MinValue;
                                    ret = Recalc.CalcSaldo(calcDM, fiderId, saldoSource, useBaseSource, dtBegin, dtEnd, ref dtChanges, 0);
                                    // A saldo error is only logged and does not change the return
                                    // value, so the 30-minute rebuild below still runs.
                                    if (ret is string s1)
                                    {
                                        if (showLog)
                                            Program.Logger.ToLog(ret.ToString(), MsgType.ERROR);
                                    }
                                    else
                                    {
                                        arr = ret as ArrayList;
                                        if (arr != null && arr.Count > 0)
                                        {
                                            calcDM.ExecSQL((string[])arr.ToArray(typeof(string)));
                                        }
                                    }
                                }
                            }
                            if (showLog)
                                Program.Logger.ToLog(string.Format("Start formation of a 30-minute profile for point {0}", fiderId), MsgType.TRACE);
                            // The rebuild starts at the later of the fixed day and dtBegin, so
                            // days before the fixed day are not rebuilt.
                            calcDM.CopyGrToGr30(fiderId, dtFixData > dtBegin ? dtFixData : dtBegin, dtEnd, showLog);
                        }
                    }

                    // The user log entry is written whenever FillMeterData succeeded, even if it
                    // produced no SQL; the direction is logged as its number.
                    string fider_name = calcDM.GetStringNE("SELECT namefider FROM t_fiders WHERE idfiders = {0}", fiderId);
                    string dr_name = dr.ToString();
                    this.ErrorStr = string.Format(Properties.CommonResource.logManualSave, Properties.CommonResource.tabConsumption, fider_name, dr_name, dtBegin.Date.ToShortDateString() + " - " + dtEnd.Date.ToShortDateString());
                    MainVar.ToDbLog(MainVar.DbLogMessageType.UserLogMessage, MainVar.UserInfo.userId, this.ErrorStr);
                    if (showLog)
                        Program.Logger.ToLog(string.Format("Point {0} processing completed successfully", fiderId), MsgType.TRACE);
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                // Any exception, including parse errors from the inputs above, becomes the
                // returned text.
                return e.ToString();
            }
        }

        /// <summary>
        /// This is the same saldo and 30-minute rebuild that SaveConsumption does with
        /// useFinalCalc. Import runs it once per point and imported period after all values are saved.
        /// </summary>
        private void FinalCalcAfterSavePotr(DM calcDM, int fiderId, DateTime dtBegin, DateTime dtEnd, int baseSource, bool showLog)
        {
            // Saldo is calculated whenever SALDO_SOURCE is above 0, and baseSource is passed to
            // CalcSaldo as the base direction.
            int saldoSource = calcDM.GetNumberNE("select coalesce(paramval, '0') from t_conftree t left join t_nodeparam p on t.idnode=p.idnode and paramdenom='SALDO_SOURCE' where(typedenom = 'FIDER' or typedenom = 'CALCDATA') and objref = {0}", fiderId);
            if (saldoSource > 0)
            {
                if (showLog)
                    Program.Logger.ToLog(string.Format("Start calc saldo for point {0}", fiderId), MsgType.TRACE);
                DateTime dtChanges = DateTime.MinValue;
                object ret = Recalc.CalcSaldo(calcDM, fiderId, saldoSource, baseSource, dtBegin, dtEnd, ref dtChanges, 0);
                // Errors are logged when showLog is set and are otherwise dropped; the profile
                // rebuild below runs either way.
                if (ret is string s)
                {
                    if (showLog)
                        Program.Logger.ToLog(ret.ToString(), MsgType.ERROR);
                }
                else
                {
                    ArrayList arr = ret as ArrayList;
                    if (arr != null && arr.Count > 0)
                    {
                        if (showLog)
                            Program.Logger.ToLog(string.Format("Start adding saldo to base for point {0}", fiderId), MsgType.TRACE);
                        calcDM.ExecSQL((string[])arr.ToArray(typeof(string)));
                    }
                }
            }
            if (showLog)
                Program.Logger.ToLog(string.Format("Start formation of a 30-minute profile for point {0}", fiderId), MsgType.TRACE);
            DateTime dtFixData;
            // FIXED_DAY is read as in SaveConsumption, so the rebuild starts no earlier than that
            // day.
            if (!DateTime.TryParse(calcDM.GetStringNE("SELECT val FROM t_fidersparam WHERE idfiders = {0} AND paramname = 'FIXED_DAY'", fiderId), out dtFixData))
                dtFixData = new DateTime(2000, 1, 1);
            calcDM.CopyGrToGr30(fiderId, dtFixData > dtBegin ? dtFixData : dtBegin, dtEnd, showLog);
        }

        /// <summary>
        /// Posts each tagged row of the consumption grid for the chosen dates and direction, with
        /// one SaveConsumption call per row and the final recalculation turned on.
        /// </summary>
        private void btPostPotr_Click(object sender, EventArgs e)
        {
            DateTime dtBeginR, dtEndR;
            dtBeginR = dtPotrB.Value.Date;
            // The end is exclusive, one day past the selected end date; e.g. the 1st to the 3rd
            // becomes [1st 00:00, 4th 00:00).
            dtEndR = dtPotrE.Value.Date.AddDays(1);
            int dr = GrDrCons;
            // корректировка даты время при сохранении небаланса
            if (chkNedoOblik.Checked)
            {
                // The message is for information only; posting continues after it.
                Err.ShowError(Properties.CommonResource.cInformation, 
                              Properties.CommonResource.cErrSaveNedo, "");
            }

            foreach (DataGridViewRow row in gridPotr.Rows)
            {
                int mod = 0;
                try
                {
                    // A cell with no Tag throws here, and the catch leaves mod at 0, so the row is
                    // skipped.
                    mod = Int32.Parse(gridPotr[2, row.Index].Tag.ToString());
                }
                catch { }
                if (mod == 1)
                {
                    string fiderId = gridPotr[3, row.Index].Value.ToString();
                    // Column 2 holds the consumption value and column 3 the point id.
                    double consum = double.Parse(gridPotr[2, row.Index].Value.ToString().ReplaceDecSeparator(".")); // получение абсолютного потребления
                    double dKoeff = double.Parse(gridPotr[1, row.Index].Value.ToString().ReplaceDecSeparator("."));
                    int rowDr = dr;
                    DateTime rowBegin = dtBeginR, rowEnd = dtEndR;
                    if (chkNedoOblik.Checked)
                    {
                        // Unbalanced accounting is stored under a separate direction, offset from
                        // the base one by NedoOblikBurden.
                        rowDr += Convert.ToInt32(MainVar.DirectionTypesEnum.NedoOblikBurden);

                        // The start moves forward by the entered begin time; e.g. 08:15 adds 495
                        // minutes.
                        rowBegin = rowBegin.AddMinutes(Convert.ToInt32(uBH.Value * 60 + uBM.Value));

                        var minutesDt = 60*24;

                        // The end defaults to midnight after the last day, and an end time moves
                        // it back by 1440 minus that time. E.g. end date the 10th at 18:30: 1440 −
                        // 1110 = 330, so the 11th 00:00 becomes the 10th 18:30. With 00:00 the
                        // shift is 0 and the end stays at the 11th 00:00.
                        if (uEH.Value == 0 && uEM.Value == 0) // Если заполнено 00:00 - конец не смещаем на -1, как раньше, а оставляем как есть
                            minutesDt = 0;

                        minutesDt -= Convert.ToInt32(uEH.Value*60 + uEM.Value);

                        rowEnd = rowEnd.AddMinutes(-minutesDt);
                    }
                    int fillType;
                    // The last combo item means no fill type (-1); index 4 maps to fill type 5,
                    // other indexes are used as they are, and a hidden combo also gives -1.
                    if (cbPotrFillType.SelectedIndex == cbPotrFillType.Items.Count - 1)
                    {
                        fillType = -1;
                    }
                    else
                    {
                        fillType = cbPotrFillType.Visible ? (cbPotrFillType.SelectedIndex == 4 ? 5 : cbPotrFillType.SelectedIndex) : -1;
                    }
                    // A hidden parameter combo, or one with no selection, gives -1.
                    string fillParam = cbbPotrFillParam.Visible ? (cbbPotrFillParam.SelectedValue?.ToString() ?? "-1") : "-1";
                    string ret = SaveConsumption(dm, rowBegin, rowEnd, Convert.ToInt32(fiderId), rowDr, fillType, fillParam, consum, true, true);
                    // Errors are shown for each row, and the loop goes on with the remaining rows.
                    if (!string.IsNullOrEmpty(ret))
                      Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cErrLoadConsum, ret);
                }
            }
            RefreshGridData();
        }

        /// <summary>
        /// Copies the consumption import template from Reports\Templates under the parent of the
        /// startup folder to a path the user picks.
        /// </summary>
        private void btnDownloadTemplateConsumption_Click(object sender, EventArgs e)
        {
            // xlsx is kept when the office component fails to report its default, and xls is
            // replaced with xlsx.
            string defDocType = "xlsx";
            try
            {
                defDocType = Office.ATableDocument.GetInstance().GetDefaultDocumentExt();
            }
            catch
            { }
            if (defDocType == "xls")
                defDocType = "xlsx";

            string fileName = "TemplateConsumption." + defDocType;
            sfdTemplate.FileName = fileName;
            // The dialog is given only the bare file name; the source path is built from the
            // parent of the startup folder.
            fileName = Path.Combine(Directory.GetParent(Application.StartupPath).FullName, "Reports\\Templates", fileName);

            if (!File.Exists(fileName))
            {
                Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cFileImpNotFound + fileName);
                return;
            }
            if ((sfdTemplate.ShowDialog(this) != DialogResult.OK) || string.IsNullOrEmpty(sfdTemplate.FileName))
            {
                return;
            }
            string saveFileName = sfdTemplate.FileName;
            // A name typed without an extension gets the document extension.
            if (string.IsNullOrEmpty(Path.GetExtension(saveFileName)))
            {
                saveFileName = Path.ChangeExtension(saveFileName, defDocType);
            }
            try
            {
                // An existing file is overwritten, and copy failures are swallowed without a
                // message.
                File.Copy(fileName, saveFileName, true);
                return;
            }
            catch
            { }
        }

        /// <summary>
        /// Saves imported values with indexes from startPos up to endPos, capped at the list size,
        /// on a separate connection and returns one error line per failed value. There is no catch
        /// here, so an exception ends the import once the connection has been closed.
        /// </summary>
        private List<string> ImportConsumption(List<ImportVal> vals, int startPos, int endPos, List<FiderInfo> lstFiders, int FillType, string fillParam, int baseDr)
        {
            List<string> errors = new List<string>();

            // используем новое подключение, чтобы не было конфликтов с запросами
            DM calcDM = new DM();
            try
            {
                // соединяемся с источником данных
                calcDM.Connect(null);
                for (int i = startPos; i < endPos && i < vals.Count; i++)
                {
                    // DoEvents keeps the form responsive during a long import.
                    Application.DoEvents();
                    ImportVal impVal = vals[i];
                    // Points are matched by FindValue; a calculated point must also match on Dr,
                    // and a value with no match is skipped without an error.
                    FiderInfo fider = lstFiders.FirstOrDefault(f => f.FindValue == impVal.FindValue);
                    if (fider != null && fider.IsCalcData)
                    {
                        // Если расчетное точка - ищем ее по идентификатору, найденному из значения внешнего кода
                        fider = lstFiders.FirstOrDefault(f => f.FindValue == impVal.FindValue && f.FiderDr == impVal.Dr);
                    }
                    if (fider != null)
                    {
                        Program.Logger.ToLog("Processing point " + impVal.FindValue + "(" + impVal.Dr.ToString() + ")", MsgType.MSG);
                        // The imported direction is an offset from baseDr; e.g. base 0 and a value
                        // with Dr 2 give 2.
                        int resDr = baseDr + impVal.Dr; 
                        // Saldo and profile are skipped for each value here, and run once per
                        // point and period in the second pass.
                        string ret = SaveConsumption(calcDM, impVal.DtBegin, impVal.DtEnd.AddDays(1), fider.FiderId, resDr, FillType, fillParam, impVal.Val, false, false);
                        // The error line starts with the ImportVal's text form.
                        if (!string.IsNullOrEmpty(ret))
                            errors.Add(string.Format("{0}: {1}", impVal, ret));
                    }
                }
                // проводим финальный пересчет
                List<Tuple<int, DateTime, DateTime>> fiders = new List<Tuple<int, DateTime, DateTime>>();
                // The second pass repeats the same lookup, so every matched point gets a final
                // pass, including points whose save returned an error.
                for (int i = startPos; i < endPos && i < vals.Count; i++)
                {
                    Application.DoEvents();
                    ImportVal impVal = vals[i];
                    FiderInfo fider = lstFiders.FirstOrDefault(f => f.FindValue == impVal.FindValue);
                    if (fider != null && fider.IsCalcData)
                    {
                        // Если расчетное точка - ищем ее по идентификатору, найденному из значения внешнего кода
                        fider = lstFiders.FirstOrDefault(f => f.FindValue == impVal.FindValue && f.FiderDr == impVal.Dr);
                    }
                    // Each point is recalculated once for each distinct period among its values
                    // in the range.
                    if ((fider != null) && (!fiders.Contains(Tuple.Create(fider.FiderId, impVal.DtBegin, impVal.DtEnd))))
                    {
                        Program.Logger.ToLog("Postprocessing point " + impVal.FindValue, MsgType.MSG);
                        // The end is made exclusive as in the first pass, and baseDr is passed as
                        // the base direction for saldo.
                        FinalCalcAfterSavePotr(calcDM, fider.FiderId, impVal.DtBegin, impVal.DtEnd.AddDays(1), baseDr, false);
                        // Tuple.Create gives value equality, which the Contains check above relies
                        // on.
                        fiders.Add(Tuple.Create(fider.FiderId, impVal.DtBegin, impVal.DtEnd));
                    }
                }

            }
            finally
            {
                // The connection opened above is closed even when an exception leaves the loops.
                calcDM.Disconnect();
            }
            return errors;
        }

        #endregion
    }
}
