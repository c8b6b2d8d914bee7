/*
 * Keeps three bound grids in step with mass-task work running on other threads: grTasks (one row
 * per task), grTaskOnDCU (one row per concentrator of the shown task) and grMeters (meter
 * results). The updater methods check InvokeRequired and call themselves again on the UI thread,
 * find rows by id columns (0 for task, 1 for concentrator), and write into the bound DataRowView
 * so the change reaches the underlying DataTable. UpdateTaskIdOnDCU and UpdateProgressGrid also
 * write the same values to t_MassDCU and t_MassFiders through task.dm. Cell formatting turns
 * stored numeric states into text and row colours, overridden by the live entries in tasksList.
 * Closing the form saves window layout to Config, then cancels and waits for per-task work.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ARM.Export;
using ARM.Meter;
using ARM.Microsvr;
using ClientAPI;
using ComponentFactory.Krypton.Navigator;
using ComponentFactory.Krypton.Toolkit;
using Newtonsoft.Json;

namespace ARM
{
    public partial class MassOperationsF : KryptonForm
    {
        /// <summary>
        /// Sets state, error text or cleared progress on the grTaskOnDCU row for task.id; state
        /// None, info null and clearProc false each leave their column as it is.
        /// </summary>
        private void UpdateDataInDCUGrid(cMassTask task, int idDcu, eTaskState state = eTaskState.None, string info = null, bool dtDone = false, bool clearProc = false)
        {
            // Invoke needs a window handle, so calls made before the grid is shown or after it is
            // disposed are dropped.
            if (grTaskOnDCU == null || grTaskOnDCU.IsDisposed || !grTaskOnDCU.IsHandleCreated)
                return;
            try
            {
                if (grTaskOnDCU.InvokeRequired)
                {
                    // Invoke blocks the calling thread until the same call has run on the UI
                    // thread.
                    grTaskOnDCU.Invoke(new Action(() => { UpdateDataInDCUGrid(task, idDcu, state, info, dtDone, clearProc); }));
                    return;
                }
                if (task == null)
                    return;
                foreach (DataGridViewRow r in grTaskOnDCU.Rows)
                {
                    int idt;
                    // A null cell gives TryParse a null string and a DBNull cell gives an empty
                    // string; both fail to parse, so such rows are skipped.
                    if ((int.TryParse((r.Cells[0].Value != null) ? r.Cells[0].Value.ToString() : null, out idt)) && (idt == task.id))
                    {
                        // An idDcu of 0 means any concentrator, so the first row of the task is
                        // updated whatever its column 1 holds.
                        if (idDcu != 0) {
                            int idc;
                            if (!int.TryParse((r.Cells[1].Value != null) ? r.Cells[1].Value.ToString() : null, out idc))
                                continue;
                            if (idc != idDcu)
                                continue;
                        }
                        // The bound table must have columns named state, error and procdone;
                        // writing through the DataRowView changes the DataTable itself.
                        DataRowView row = (DataRowView)r.DataBoundItem;
                        // State is stored as an int so grTaskOnDCU_CellFormatting can parse it
                        // back with int.TryParse.
                        if (state != eTaskState.None)
                            row["state"] = (int)state;
                        if (info != null)
                            row["error"] = info;
                        // DBNull empties the progress cell, which is not the same as 0 percent.
                        if (clearProc)
                            row["procdone"] = DBNull.Value;
                        // Refresh repaints the grid so CellFormatting recomputes the state text
                        // and row colour.
                        grTaskOnDCU.Refresh();
                        // Only the first matching row is changed.
                        break;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Stores the id the concentrator gave this mass task, first in t_MassDCU and t_MassFiders
        /// for the task and concentrator pair, then in grTaskOnDCU.
        /// </summary>
        private void UpdateTaskIdOnDCU(cMassTask task, int idDcu, int idTaskOnDcu)
        {
            if (grTaskOnDCU == null || grTaskOnDCU.IsDisposed || !grTaskOnDCU.IsHandleCreated)
                return;
            try
            {
                if (grTaskOnDCU.InvokeRequired)
                {
                    grTaskOnDCU.Invoke(new Action(() => { UpdateTaskIdOnDCU(task, idDcu, idTaskOnDcu); }));
                    return;
                }
                if (task != null && task.dm != null)
                {
                    // Both tables get the same idOnDCU so their rows for this task and
                    // concentrator keep matching; UpdateProgressGrid later filters t_MassDCU by
                    // this value.
                    task.dm.ExecCommandNE($"Update t_MassDCU set idOnDCU={idTaskOnDcu} where idTask={task.id} and idDCU={idDcu}");
                    task.dm.ExecCommand($"Update t_MassFiders set idOnDCU={idTaskOnDcu} where idTask={task.id} and idDCU={idDcu}");
                    foreach (DataGridViewRow r in grTaskOnDCU.Rows)
                    {
                        // Convert.ToInt32 turns a null cell into 0 but throws on DBNull; the empty
                        // catch then ends the search with no grid change.
                        if (Convert.ToInt32(r.Cells[0].Value) == task.id && Convert.ToInt32(r.Cells[1].Value) == idDcu)
                        {
                            DataRowView row = (DataRowView)r.DataBoundItem;
                            // Column 2 is taken by position, so reordering the bound columns
                            // changes which value gets the id.
                            row[2] = idTaskOnDcu;
                            break;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Saves one concentrator's progress, recomputes the task's average in grTasks, and mirrors
        /// the concentrator value in grTaskOnDCU when that grid is showing this task.
        /// </summary>
        private void UpdateProgressGrid(cMassTask task, int? dcuId, int? idOnDCU, float progres)
        {
            if (grTasks == null || grTasks.IsDisposed || !grTasks.IsHandleCreated)
                return;
            try
            {
                if (grTasks.InvokeRequired)
                {
                    grTasks.Invoke(new Action(() => { UpdateProgressGrid(task, dcuId, idOnDCU, progres); }));
                    return;
                }
                if (task != null && task.dm != null)
                {
                    foreach (DataGridViewRow r in grTasks.Rows)
                    {
                        if (Convert.ToInt32(r.Cells[0].Value) == task.id)
                        {
                            // FindAll returns an empty list, not null, when no entry matches;
                            // findTasks is null only when tasksList is null.
                            List<cMassTask> findTasks = tasksList?.FindAll(x => x.id == task.id);
                            if (findTasks != null)
                            {
                                // The database row is written only when both the concentrator id
                                // and its on-concentrator id are known; otherwise only the grids
                                // change.
                                if (dcuId.HasValue && idOnDCU.HasValue)
                                {
                                    if (progres >= 100f)
                                        task.dm.ExecCommandNE($"Update t_MassDCU set procDone={MainVar.ToDot(progres.ToString("F2"))}, state={(int)eTaskState.Done} where idTask={task.id} and idDCU={dcuId} and idOnDCU={idOnDCU}");
                                    else
                                        task.dm.ExecCommandNE($"Update t_MassDCU set procDone={MainVar.ToDot(progres.ToString("F2"))} where idTask={task.id} and idDCU={dcuId} and idOnDCU={idOnDCU}");
                                }
                                // Counts concentrators over every tasksList entry with this id,
                                // not only the first.
                                int dcucnt = findTasks.Sum(x => x.dcuList.Count);
                                // The average is the sum of the progress of every concentrator in
                                // the matching entries, divided by the number of concentrators in
                                // those entries. For example, one entry with two concentrators at
                                // 100 and 50 shows 75.00.
                                int total = findTasks.Sum(x => x.dcuList.Sum(d => d.progress));
                                DataRowView row = (DataRowView)r.DataBoundItem;
                                // With no concentrators, dcucnt and total are both 0; 0.0/0.0 is
                                // NaN, and the cell shows the culture's NaN text.
                                row["proc_done"] = ((double)total / (double)dcucnt).ToString("F2");
                            }
                            // grTaskOnDCU holds the concentrators of one task at a time; if its
                            // first row belongs to another task, only grTasks is updated.
                            if (grTaskOnDCU.Rows.Count <= 0 || Convert.ToInt32(grTaskOnDCU.Rows[0].Cells[0].Value) != task.id)
                                break;
                            foreach (DataGridViewRow rDcu in grTaskOnDCU.Rows)
                            {
                                // When dcuId is null, comparing it with an int is false, so no
                                // concentrator row changes.
                                if (Convert.ToInt32(rDcu.Cells[1].Value) == dcuId)
                                {
                                    DataRowView rowDcu = (DataRowView)rDcu.DataBoundItem;
                                    // procdone gets the raw float, while proc_done in grTasks
                                    // holds formatted text.
                                    rowDcu["procdone"] = progres;
                                    if (progres >= 100f)
                                        rowDcu["state"] = (int)eTaskState.Done;
                                    break;
                                }
                            }
                            // Stops after the first grTasks row with this task id.
                            break;
                        }
                    }
                }
            } catch
            {

            }
        }

        /// <summary>
        /// Updates status, error, data and idOnDCU on meter rows of one task and concentrator. An
        /// idF of 0 selects every meter of the concentrator. The literal text "null" leaves a
        /// column untouched, and surrounding single quotes are stripped, so "'Completed'" is stored
        /// as Completed.
        /// </summary>
        private void UpdateMassFidersGrid(int taskId, int dcuId, int idF, string st, string dcerr, string data, int? idOnDcu)
        {
            // Moves to the UI thread the same way as the other updaters.
            if (grMeters.InvokeRequired)
            {
                grMeters.Invoke(new Action(() => { UpdateMassFidersGrid(taskId, dcuId, idF, st, dcerr, data, idOnDcu); }));
                return;
            }
            try
            {
                foreach (DataGridViewRow r in grMeters.Rows)
                {
                    // The loop stops at the first row of another task, so it expects this task's
                    // rows to come first in grMeters; if row 0 belongs to another task, nothing is
                    // updated.
                    if (Convert.ToInt32(r.Cells[0].Value) != taskId)
                        break;
                    if (Convert.ToInt32(r.Cells[0].Value) == taskId && Convert.ToInt32(r.Cells[1].Value) == dcuId)
                    {
                        if (idF == 0 || Convert.ToInt32(r.Cells[2].Value) == idF)
                        {
                            DataRowView row = (DataRowView)r.DataBoundItem;
                            // A null reference here, unlike the text "null", reaches Trim and
                            // throws; the catch below then ends the whole update.
                            if (st != "null")
                                row["status"] = st.Trim(new char[] { '\'' });
                            if (dcerr != "null")
                                row["error"] = dcerr.Trim(new char[] { '\'' });
                            if (data != "null")
                                row["data"] = data.Trim(new char[] { '\'' });
                            // idOnDcu is written only when it has a value.
                            if (idOnDcu != null)
                                row["idOnDCU"] = idOnDcu;
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Maps output_state "connected" to ON and "disconnected" to OFF; any other value gives
        /// null. With isSet, the earlier state is added, so before "disconnected" and now
        /// "connected" gives "ON (OFF -&gt; ON)". An unknown before_output_state leaves an empty
        /// gap, as in "ON ( -&gt; ON)".
        /// </summary>
        private string relayStateToStr(cApiDisconnectControl dc, bool isSet=false)
        {
            if (dc == null)
                return null;
            if (!isSet){
                if (dc.output_state == "connected")
                    return "ON";
                else if (dc.output_state == "disconnected")
                    return "OFF";
            }
            else
            {
                // The current state is taken from the non-isSet branch; if it is unknown, the
                // whole result is null.
                string val = relayStateToStr(dc, false);
                if (string.IsNullOrEmpty(val))
                    return null;
                string bval = "";
                if (dc.before_output_state == "connected")
                    bval = "ON";
                else if (dc.before_output_state == "disconnected")
                    bval = "OFF";
                return val + " (" + bval + " -> " + val + ")";
            }
            return null;
        }

        /// <summary>
        /// Gives text only for a limiter whose state is "completed", compared without regard to
        /// case, and null otherwise. A threshold_active of 500 with output "connected" gives the
        /// cLimit resource text, "=500W ", the txtRelayState text, "=ON".
        /// </summary>
        private string limiterStateToStr(cApiLimiter lim, bool isSet = false)
        {
            if (lim == null)
                return null;
            if (lim.state.ToLower() == "completed")
            {
                string val1 = "";
                if (lim.output_state == "connected")
                    val1 = "ON";
                else if (lim.output_state == "disconnected")
                    val1 = "OFF";

                return string.Format("{0}={1}W {2}={3}",
                    ARM.Properties.CommonResource.cLimit, lim.threshold_active,
                    ARM.Properties.CommonResource.txtRelayState, val1);
            }
            return null;
        }

        /// <summary>
        /// Accepts a boxed eTaskType, or any value whose text parses as an int, such as a number
        /// read from a DataTable cell. A boxed enum's ToString gives the member name, which
        /// int.TryParse rejects, so enums need their own branch. Unknown or unparsable values give
        /// an empty string.
        /// </summary>
        private string taskTypeToStr(object ttype)
        {
            if (ttype == null) return "";
            if (ttype is eTaskType)
            {
                eTaskType type = (eTaskType)ttype;
                if (taskTypeDescr.ContainsKey(type))
                    return taskTypeDescr[type];
            }
            else
            {
                int i;
                if (int.TryParse(ttype.ToString(), out i))
                {
                    eTaskType type = (eTaskType)i;
                    if (taskTypeDescr.ContainsKey(type))
                        return taskTypeDescr[type];
                }
            }
            return "";
        }

        /// <summary>
        /// Follows the same rules as taskTypeToStr, using taskStateDescr;
        /// grTaskOnDCU_CellFormatting relies on it for every state text it shows.
        /// </summary>
        private string taskStateToStr(object tstate)
        {
            if (tstate == null) return "";
            if (tstate is eTaskState)
            {
                eTaskState state = (eTaskState)tstate;
                if (taskStateDescr.ContainsKey(state))
                    return taskStateDescr[state];
            }
            else
            {
                int i;
                if (int.TryParse(tstate.ToString(), out i))
                {
                    eTaskState state = (eTaskState)i;
                    if (taskStateDescr.ContainsKey(state))
                        return taskStateDescr[state];
                }
            }
            return "";
        }
        /// <summary>
        /// Matches the four known status words without regard to case and returns their text in the
        /// active language through MainVar.ToLang. Any other value is returned unchanged. Null
        /// gives null here, where the two methods above give an empty string.
        /// </summary>
        string statusToStr(object val)
        {
            if (val == null)
                return null;
            switch (val.ToString().ToLower())
            {
                case "completed":
                    return MainVar.ToLang(Config.Instance.activeLanguage, "Завершено", "Completed", "Завершено");
                case "excluded":
                    return MainVar.ToLang(Config.Instance.activeLanguage, "Вилучений", "Excluded", "Исключен");
                case "error":
                    return MainVar.ToLang(Config.Instance.activeLanguage, "Помилка", "Error", "Ошибка");
                case "finished with error":
                    return MainVar.ToLang(Config.Instance.activeLanguage, "Завершено з помилкою", "Finished with error", "Завершено с ошибкой");
                default:
                    return val.ToString();
            }
        }

        /// <summary>
        /// taskTimer is stopped first so its ticks cannot fire during teardown. Window size,
        /// location and both splitter positions are saved before the work is stopped.
        /// </summary>
        private void MassOperationsF_FormClosing(object sender, FormClosingEventArgs e)
        {
            taskTimer?.Stop();
            Config.Instance.wSizeMass = this.Size;
            Config.Instance.wPointMass = this.Location;
            Config.Instance.massSplitter1 = tasksPan.SplitterDistance;
            Config.Instance.massSplitter2 = spDev.SplitterDistance;
            Config.Instance.Save();
            CloseAllThread();
        }

        /// <summary>
        /// For each task, every unfinished entry in dcuTaskList triggers task.cts.Cancel() and a
        /// wait of up to 2 seconds; a live task.thread is then aborted and polled. In the worst
        /// case a task with three unfinished entries holds the UI thread for about 3 × 2 + 5 = 11
        /// seconds.
        /// </summary>
        void CloseAllThread()
        {
            if (tasksList != null)
            {
                foreach (var task in tasksList)
                {
                    try
                    {
                        if (task.dcuTaskList != null)
                        {
                            foreach (var t in task.dcuTaskList)
                            {
                                try
                                {
                                    if (t != null && !t.IsCompleted)
                                    {
                                        task.cts.Cancel();
                                        // Wait(2000) returns after at most 2 seconds whether or
                                        // not the entry finished; the loop goes on either way.
                                        t.Wait(2000);
                                    }
                                }
                                catch
                                {
                                }
                            }
                            // Setting the list to null makes later calls skip this block for the
                            // task.
                            task.dcuTaskList.Clear();
                            task.dcuTaskList = null;
                        }
                        if (task.thread != null && task.thread.IsAlive)
                        {
                            task.thread.Abort();
                            var startTime = DateTime.Now;
                            // Polls IsAlive every 100 ms for about 5 seconds at most, then drops
                            // the reference whether or not the thread has ended.
                            while (task.thread.IsAlive)
                            {
                                Thread.Sleep(100);
                                if ((DateTime.Now - startTime).TotalSeconds > 5)
                                    break;
                            }
                            task.thread = null;
                        }
                        // With thread null and done true, grTaskOnDCU_CellFormatting shows the
                        // task as Done or DoneWithError, depending on task.error.
                        task.done = true;
                    }
                    catch
                    {
                    }
                }
                tasksList.Clear();
            }
        }

        /// <summary>
        /// Writes the current grTasks row to a new table document: its headers go in row 1 and its
        /// values in row 2. All visible grMeters rows follow, with headers in row 4 and values from
        /// row 5. Only visible columns are exported, in Index order because useDisplayIndex is
        /// false. With addHeaders false, the header rows are written.
        /// </summary>
        private void btExcel_Click(object sender, EventArgs e)
        {
            if (grTasks.CurrentRow == null)
                return;
            bool addHeaders = false;
            bool useDisplayIndex = false;
            Office.ATableDocument doc = Office.ATableDocument.GetInstance();
            try
            {
                // GetInstance can return null, and then only an error message is shown.
                if (doc == null)
                {
                    Err.ShowError(ARM.Properties.CommonResource.cError + @"!", ARM.Properties.CommonResource.mTableEditorErr);
                    return;
                }
                doc.Create();
                for (var g = 0; g <= 1; g++)
                {
                    var dataGridView = g == 0 ? grTasks : grMeters;
                    var colCount = dataGridView.Columns.Cast<DataGridViewColumn>().Count(c => c.Visible);
                    var rowCount = dataGridView.Rows.Cast<DataGridViewRow>().Count(c => c.Visible);
                    var columns = dataGridView.Columns.OfType<DataGridViewColumn>().OrderBy(x => useDisplayIndex ? x.DisplayIndex : x.Index);
                    if (!addHeaders)
                    {
                        var columnCount = 1;
                        var rowIndex = g == 0 ? 1 : 4;
                        foreach (var column in columns)
                        {
                            if (column.Visible)
                            {
                                doc.SetCellTextFormat(rowIndex, columnCount);
                                doc.SetCellValue(rowIndex, columnCount, column.HeaderText);
                                columnCount++;
                            }
                        }
                    }
                    var colIndex = 1;
                    var rowIndex2 = g == 0 ? 2 : 5;
                    var cells = new string[rowCount, colCount];
                    var cnt = 0;
                    foreach (DataGridViewRow row in dataGridView.Rows)
                    {
                        // For grTasks (g 0) only the current row is taken; for grMeters, every
                        // visible row.
                        if (g != 0 || row == dataGridView.CurrentRow)
                            if (row.Visible)
                            {
                                var cnt2 = 0;
                                foreach (var column in columns)
                                {
                                    try
                                    {
                                        if (column.Visible)
                                        {
                                            // FormattedValue is exported, so cells hold what the
                                            // grid shows after CellFormatting, such as state text
                                            // rather than its number.
                                            cells[cnt, cnt2] = dataGridView[column.Index, row.Index].FormattedValue == null ? "" : dataGridView[column.Index, row.Index].FormattedValue.ToString();
                                            if (doc.GetDefaultTemplateExt() == "ots" && cells[cnt, cnt2] == null)
                                            {
                                                cells[cnt, cnt2] = string.Empty;
                                            }
                                            cnt2++;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                cnt++;
                            }
                    }
                    // The range runs from the start cell to row rowIndex2 + rowCount - 1 and
                    // column colCount. For example, 3 visible meter rows and 5 visible columns
                    // fill rows 5 to 7, columns 1 to 5.
                    doc.SetRangeValue(rowIndex2, colIndex, rowIndex2 + rowCount - 1, colIndex + colCount - 1, cells);
                }
                if (doc != null)
                {
                    doc.Show();
                    doc.Release();
                }
            }
            catch (Exception ex)
            {
                // Any failure from the document calls ends the export and is reported in a message
                // box.
                MessageBox.Show(string.Format("{0}: {1}", ARM.Properties.CommonResource.cError, ex.Message), ARM.Properties.CommonResource.cError);
            }
        }

        /// <summary>
        /// Enables "create task by part" only when a grMeters row has fState2 as DBNull, error,
        /// finished with error or excluded, and TaskF.getNotProcessedEicList returns non-empty text
        /// for the current task. A plain null fState2 does not count.
        /// </summary>
        private void taskMenu_Opening(object sender, CancelEventArgs e)
        {
            bool enb = false;
            foreach (DataGridViewRow r in grMeters.Rows)
            {
                if (!(r.Cells["fState2"].Value is DBNull) &&
                    !(r.Cells["fState2"].Value?.ToString().ToLower() == "error" || 
                    r.Cells["fState2"].Value?.ToString().ToLower() == "finished with error"  ||
                    r.Cells["fState2"].Value?.ToString().ToLower() == "excluded"))
                    continue;
                // grTasks.CurrentRow is checked for null here before it is used in this call.
                enb = grTasks.CurrentRow != null && !string.IsNullOrEmpty(TaskF.getNotProcessedEicList(dm, (int)grTasks.CurrentRow.Cells[0].Value, true));
                // The list is queried once, for the first qualifying row only.
                break;
            }
            mnCreateTaskByPart.Enabled = (grTasks.CurrentRow != null && enb);
        }

        private void mnCreateTaskByPart_Click(object sender, EventArgs e)
        {
            // On OK, the task list is refreshed and the new task's id is passed on, or null when
            // GetTask returns null.
            using (var f = new TaskF(dm, -1, getTaskClass(grTasks.CurrentRow), false, true))
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    var task = f.GetTask();
                    RefreshTasks(task?.id, false);
                }
            }
        }

        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            // Each tick only refreshes button states; no task data is reloaded here.
            refreshButtons(null);
        }

        private void grTasks_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Handling DataError keeps DataGridView from showing its default error dialog for cell
            // values that fail to format or parse.
            e.Cancel = true;
        }

        private void btCheckIfFail_Click(object sender, EventArgs e)
        {
            // The toggle goes straight to Config.Instance.AutoCheckFailTasks.
            Config.Instance.AutoCheckFailTasks = btCheckIfFail.Checked;
        }

        /// <summary>
        /// For the state column only, reads the numeric state from column mDcuStatusIdx and sets
        /// the text and row colour: Done is green, DoneWithError coral, InProcess yellow. InProcess
        /// or Confirmed shows needRestartStr in grey when the current task is not running. Then
        /// live tasksList entries override rows not stored as Done. Colours go on the row's
        /// DefaultCellStyle, so states with no colour here, such as Confirmed, keep the last colour
        /// the row had.
        /// </summary>
        private void grTaskOnDCU_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == mDcuStateIdx)
            {
                try
                {
                    int p;
                    if (int.TryParse((grTaskOnDCU.Rows[e.RowIndex].Cells[mDcuStatusIdx].Value != null) ? grTaskOnDCU.Rows[e.RowIndex].Cells[mDcuStatusIdx].Value.ToString() : null, out p))
                    {
                        bool needRestart = false;
                        eTaskState state = (eTaskState)p;
                        if (state == eTaskState.InProcess || state == eTaskState.Confirmed)
                        {
                            // When no task row is current, the stored state text is shown rather
                            // than the restart text.
                            if (grTasks.CurrentRow != null && !isTaskRunning(grTasks.CurrentRow.Cells[0].Value))
                            {
                                needRestart = true;
                                e.Value = needRestartStr;
                            }
                            else
                                e.Value = taskStateToStr(state);
                        }
                        else
                            e.Value = taskStateToStr(state);
                        if (state == eTaskState.Done)
                        {
                            grTaskOnDCU.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightGreen;
                        }
                        else if (state == eTaskState.DoneWithError)
                        {
                            grTaskOnDCU.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightCoral;
                        }
                        else if (state == eTaskState.InProcess && !needRestart)
                        {
                            grTaskOnDCU.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightYellow;
                        }
                        else if (needRestart)
                        {
                            grTaskOnDCU.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightGray;
                        }
                    }
                    if (tasksList != null)
                    {
                        // The cast unboxes only an exact int; any other cell type throws and the
                        // empty catch leaves the stored-state text in place.
                        int idtask = (int)grTaskOnDCU.Rows[e.RowIndex].Cells[0].Value;
                        var findTasks = tasksList.FindAll(x => x.id == idtask);
                        if (findTasks != null && findTasks.Count > 0)
                        {
                            foreach (var task in findTasks)
                            {
                                if (task != null)
                                {
                                    int s;
                                    if (int.TryParse((grTaskOnDCU.Rows[e.RowIndex].Cells[mDcuStatusIdx].Value != null) ? grTaskOnDCU.Rows[e.RowIndex].Cells[mDcuStatusIdx].Value.ToString() : null, out s) && s == (int)eTaskState.Done)
                                        continue;

                                    // A running entry (thread set, not done) shows InProcess; an
                                    // entry with a null thread and done false changes nothing.
                                    if (task.thread != null && !task.done)
                                    {
                                        e.Value = taskStateToStr(eTaskState.InProcess);
                                        grTaskOnDCU.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightYellow;
                                    }
                                    else if (task.thread == null && task.done)
                                    { 
                                        if(string.IsNullOrEmpty(task.error))
                                        {
                                            e.Value = taskStateToStr(eTaskState.Done);
                                            grTaskOnDCU.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightGreen;
                                        }
                                        else
                                        {
                                            e.Value = taskStateToStr(eTaskState.DoneWithError);
                                            grTaskOnDCU.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightCoral;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {

                }

            }
        }

        private void grTaskOnDCU_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
        }

        private void grTaskOnDCU_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Filtering by concentrator on click happens only while edFilter is empty; RowIndex -1
            // is the header row.
            if (edFilter.Text.Length <= 0 && e.RowIndex >= 0 && grTaskOnDCU.Rows[e.RowIndex].Cells[1].Value != null)
            {
                int idDCU;
                if (int.TryParse((grTaskOnDCU.Rows[e.RowIndex].Cells[1].Value != null) ? grTaskOnDCU.Rows[e.RowIndex].Cells[1].Value.ToString() : null, out idDCU))
                {
                    // grMeters then shows only the meters of the clicked concentrator.
                    ShowOnlyDCUMeters(idDCU);
                }
            }
        }

        private void grMeters_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Multiplies each colour channel by factor, clamps it to 0–255 and keeps alpha, so (200,
        /// 100, 50) × 1.5 gives (255, 150, 75). The int cast drops fractions: 101 × 0.5 = 50.5
        /// becomes 50.
        /// </summary>
        public static Color ChangeBrightness(Color color, float factor)
        {
            int red = (int)Math.Min(255f, Math.Max(0, color.R * factor));
            int green = (int)Math.Min(255, Math.Max(0f, color.G * factor));
            int blue = (int)Math.Min(255f, Math.Max(0f, color.B * factor));
            return Color.FromArgb(color.A, red, green, blue);
        }

        protected override void Dispose(bool disposing)
        {
            // The designer's components container is disposed only on an explicit Dispose, not
            // from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
