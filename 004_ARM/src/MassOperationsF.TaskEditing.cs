/*
 * Drives the task, DCU and meter grids of the mass-operations form and the actions on them.
 * Entering a task row loads its t_MassDCU and t_MassFiders rows into the shared DataSet `ds`.
 * refreshButtons then works out, from the selected row, the DCU grid and the in-memory tasksList,
 * which buttons are enabled and how Confirm and Edit are labelled. Button handlers create, edit,
 * delete or confirm tasks and add or remove meters through `dm`, then reload the grids. Confirm
 * builds a cMassTask from the grid row, resets state in the database and hands the task to
 * RunMassTask, while a separate helper queues a remotetasks row and polls it until it finishes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using ComponentFactory.Krypton.Toolkit;
using ecRemote;
using myForms;
using myServer;

namespace ARM
{
	public partial class MassOperationsF : KryptonForm
	{
		/// <summary>
		/// Reads the task id from the first cell of the entered row; a missing or non-numeric id
		/// becomes null, which clears both detail grids.
		/// </summary>
		private void grTasks_RowEnter(object sender, DataGridViewCellEventArgs e)
		{
			int? iRow = null;
			if (e != null && e.RowIndex >= 0)
			{
				int iTmp = 0;
				if (int.TryParse(grTasks.Rows[e.RowIndex].Cells[0].Value?.ToString(), out iTmp))
				{
					iRow = iTmp;
				}
			}

			// DCUs load before meters because RefreshMeters may narrow the DCU view through
			// setDCUFilter. Both get false so buttons are recomputed once, for the entered row
			// index rather than CurrentRow.
			RefreshDCUs(iRow, false);
			RefreshMeters(iRow, false);
			refreshButtons(e.RowIndex < 0 ? (int?)null : e.RowIndex);
		}

		/// <summary>
		/// Stores the clicked row's task id in refreshTaskId when fTaskState parses as 2 or 3, and
		/// clears it for any other numeric state. An unparseable state leaves refreshTaskId
		/// unchanged.
		/// </summary>
		private void grTasks_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0)
			{
				return;
			}

			int taskState = 0;
			if (int.TryParse(grTasks.Rows[e.RowIndex].Cells["fTaskState"].Value?.ToString(), out taskState))
			{
				if (taskState == 2 || taskState == 3)
				{
					int tmp = 0;
					if (int.TryParse(grTasks.Rows[e.RowIndex].Cells[0].Value?.ToString(), out tmp))
					{
						refreshTaskId = tmp;
					}
				}
				else
				{
					refreshTaskId = null;
				}
			}
		}

		/// <summary>
		/// Returns true only when tasksList has an entry with this id whose done flag is false. The
		/// first entry with a matching id decides, because a done match breaks out instead of
		/// looking further. The id may arrive as an int or a numeric string.
		/// </summary>
		private bool isTaskRunning(object taskId)
		{
			if(taskId == null || taskId is DBNull || tasksList == null)
			{
				return false;
			}

			int iTmp = 0;
			if(int.TryParse(taskId.ToString(), out iTmp))
			{
				foreach (var tsk in tasksList)
				{
					if(tsk != null && tsk.id == iTmp)
					{
						if (tsk.done)
						{
							break;
						}

						return true;
					}
				}
			}

			return false;
		}

		private bool isNullorDBNull(object x)
		{
			return x == null || x is DBNull;
		}

		/// <summary>
		/// When called off the UI thread, re-invokes itself on the grid's thread with the same row
		/// index. A null rowIdx means the grid's CurrentRow.
		/// </summary>
		private void refreshButtons(int? rowIdx = null)
		{
			if (grTasks.InvokeRequired)
			{
				grTasks.Invoke(new Action(() => refreshButtons(rowIdx)));
			}
			else
			{
				btNewTask.Enabled = haveCreateGrant;
				var currRow = rowIdx == null ? grTasks.CurrentRow : grTasks.Rows[(int)rowIdx];
				// A null fType value counts as 0, so the row allows confirming without the grant
				// only when fType is exactly 1 or 3.
				var canConfirmWOGrant = currRow != null && (Convert.ToInt32(currRow.Cells["fType"]?.Value ?? 0) == 1 || Convert.ToInt32(currRow.Cells["fType"]?.Value ?? 0) == 3);//только для disconnect и data upload может запустить не имея привелегии
				// Ownership is checked only for users without the confirm grant, because the grant
				// already allows deletion.
				var isTaskOwner = haveConfirmGrant == false && currRow != null && (Convert.ToInt32(currRow.Cells["userid"]?.Value ?? 0) == MainVar.UserInfo.userId);//но для остальных тоже покажем контрол если автор задания
				// The task also counts as running while tasksList holds an unfinished entry for
				// it.
				var taskRunning = currRow != null && isTaskRunning(currRow.Cells["fIdTask"]?.Value);

				// Confirm needs permission, a row, and one of these: not confirmed, confirmed but
				// not done, or done with fTaskState "4". The task must not be running and must
				// have at least one DCU row. For example, a row with both dates set and state 2
				// fails the date clause.
				btConfirm.Enabled = (haveConfirmGrant || canConfirmWOGrant) && currRow != null
					&& (isNullorDBNull(currRow.Cells["fdtConfirm"]?.Value)
					|| (!isNullorDBNull(currRow.Cells["fdtConfirm"]?.Value) && isNullorDBNull(currRow.Cells["fdtDone"]?.Value))
					|| (!isNullorDBNull(currRow.Cells["fdtDone"]?.Value) && currRow.Cells["fTaskState"]?.Value.ToString() == "4"))
					&& (taskRunning == false)
					&& grTaskOnDCU.Rows != null && grTaskOnDCU.Rows.Count > 0;

				// Editing is allowed only for a task that is neither confirmed nor done and that
				// has no DCU row with an fdcuidOnDCU value.
				btEditTask.Enabled = currRow != null && isNullorDBNull(currRow.Cells["fdtDone"]?.Value)
					&& isNullorDBNull(currRow.Cells["fdtConfirm"]?.Value) && grTaskOnDCU.Rows != null
					&& grTaskOnDCU.Rows.Cast<DataGridViewRow>().Where(r => !isNullorDBNull(r.Cells["fdcuidOnDCU"]?.Value)).Count() == 0;

				btDelTask.Enabled = (haveConfirmGrant || isTaskOwner) && currRow != null;
				// When editing is blocked but deleting is allowed, Edit becomes a "View" button.
				// Tag 1 makes btEditTask_Click pass true to TaskF and turns off the meter add and
				// remove buttons further down.
				if (!btEditTask.Enabled && btDelTask.Enabled)
				{
					btEditTask.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Перегляд", "View", "Просмотр");
					btEditTask.Enabled = true;
					btEditTask.Tag = 1;
				}
				else
				{
					btEditTask.Text = Properties.CommonResource.btEdit;
					btEditTask.Tag = null;
				}

				// Either flag turns Confirm into a "Check again" action; both stay false unless
				// Confirm is already enabled and the task is not running.
				bool canOnlyRecheck = false;
				bool canOnlyCancel = false;
				if (btConfirm.Enabled && (haveConfirmGrant || canConfirmWOGrant)
					&& currRow != null && grTaskOnDCU.Rows.Count > 0)
				{
					//проверим, что нет в работе && нет завершенных на DCU
					if (!taskRunning)
					{
						//нет в стэке
						foreach (DataGridViewRow roDCU in grTaskOnDCU.Rows)
						{
							// A DCU row needs a recheck if it has an on-DCU id but no progress
							// value, or if its progress parses below 100. For example, rows with
							// progress 100, 60 and 100 set canOnlyRecheck at the second row.
							if ((!isNullorDBNull(roDCU.Cells["fdcuidOnDCU"]?.Value) && isNullorDBNull(roDCU.Cells["fdcuProc"]?.Value)) ||
								(int.TryParse(roDCU.Cells["fdcuProc"]?.Value?.ToString(), out int taskProc) && taskProc < 100))
							//нет прогресса или выполнен не полностью
							{
								canOnlyRecheck = true;
								break;
							}
						}

						if (!canOnlyRecheck && currRow != null)
						{
							if (currRow.Cells["fTaskState"]?.Value?.ToString() == 4.ToString() ||
								taskRunning ||//последняя проверка отругала все DCU
								currRow.Cells["fTaskState"]?.Value?.ToString() == 3.ToString())//сегодня задание было проверено, можно прервать
							{
								// Counts DCU rows that have an on-DCU id. Cancel-only applies when
								// some, but not all, rows have one: 3 of 5 gives true, while 0 of
								// 5 or 5 of 5 gives false.
								int cntDefDCU = 0;
								foreach (DataGridViewRow roDCU in grTaskOnDCU.Rows)
								{
									if (!isNullorDBNull(roDCU.Cells["fdcuidOnDCU"]?.Value))
									{
										cntDefDCU++;
									}
								}

								canOnlyCancel = cntDefDCU > 0 && cntDefDCU < grTaskOnDCU.Rows.Count;
							}
						}
					}
				}

				// Tag 1 is what btConfirm_Click reads as the recheck-only mode.
				if (canOnlyRecheck == false && canOnlyCancel == false)
				{
					btConfirm.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Підтвердити та виконати", "Confirm and execute", "Подтвердить и выполнить");
					btConfirm.Tag = null;
				}
				else
				{
					btConfirm.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Перевірити повторно", "Check again", "Проверить повторно");
					btConfirm.Enabled = true;
					btConfirm.Tag = 1;
				}

				// Meters can be added or removed only in real edit mode, where Tag is null and the
				// button is not acting as View.
				btAddMeter.Enabled = btEditTask.Enabled && btEditTask.Tag == null;
				btDelMeter.Enabled = btEditTask.Enabled && btEditTask.Tag == null && grMeters.CurrentRow != null;
				btExcel.Enabled = grTasks.CurrentRow != null;
			}
		}

		/// <summary>
		/// Does nothing while onRefreshTasks is set. A null id clears the grid and always refreshes
		/// buttons, whatever reshButtons says.
		/// </summary>
		private void RefreshDCUs(int? idTask = null, bool reshButtons = true)
		{
			if(onRefreshTasks)
				return;

			if (idTask == null)
			{
				grTaskOnDCU.DataSource = null;
				grTaskOnDCU.Rows.Clear();
				refreshButtons();
				return;
			}

			// Loads the task's DCU rows with the fider name, the fider path and "iddcu - descr" as
			// dcuinfo, plus the serial and SW_VERSION of the related t_schet record. If the query
			// fails, the previous binding stays in place.
			if (dm.ExecQry(ds, "TaskOnDCU", $@"select m.*,f.namefider,{MainVar.FuncPrefix}fgetfiderpath(m.idDCU, 0) path, cast(iddcu as varchar) {MainVar.DbPlus}' - '{MainVar.DbPlus} s.descr as dcuinfo, p.val as dcuvers, s.serial 
from t_MassDCU m 
LEFT JOIN t_fiders f ON f.idfiders=m.idDCU 
LEFT JOIN t_schet s ON s.idfiders=m.idDCU and idtypeschet=143
LEFT JOIN t_schetparam p ON p.idschet=s.idschet and p.paramname='SW_VERSION'
WHERE idTask={idTask} order by 1,2"))
			{
				grTaskOnDCU.DataSource = ds.Tables["TaskOnDCU"].DefaultView;
				// Clearing CurrentCell leaves no DCU row selected after a reload.
				grTaskOnDCU.CurrentCell = null;
			}

			if(reshButtons)
				refreshButtons();
		}

		/// <summary>
		/// Unlike RefreshDCUs, this method is not skipped while onRefreshTasks is set. Resetting
		/// prevIdDCU to -1 makes the next ShowOnlyDCUMeters call apply its filter even for the same
		/// DCU.
		/// </summary>
		private void RefreshMeters(int? idTask = null, bool reshButtons = true)
		{
			if (idTask == null)
			{
				grMeters.DataSource = null;
				prevIdDCU = -1;
				if (reshButtons)
					refreshButtons();
				return;
			}
			
			if (dm.ExecQry(ds, "Meters", $@"select m.*,f.namefider,{MainVar.FuncPrefix}fgetfiderpath(m.idF, 0) path, cast(iddcu as varchar) {MainVar.DbPlus}' - '{MainVar.DbPlus} s.descr as dcuinfo, p.val as dcuvers, s.serial from t_MassFiders m 
LEFT JOIN t_fiders f ON f.idfiders=m.idF 
LEFT JOIN t_schet s ON s.idfiders=m.idDCU and idtypeschet=143
LEFT JOIN t_schetparam p ON p.idschet=s.idschet and p.paramname='SW_VERSION'
WHERE idTask={idTask} order by 1,2"))
			{
				prevIdDCU = -1;
				var meters = ds.Tables["Meters"].DefaultView;
				try
				{
					// An expression that DataView rejects falls back to an empty filter, so all
					// the task's meters show.
					meters.RowFilter = getMetersFilter();
				}
				catch (Exception)
				{
					meters.RowFilter = string.Empty;
				}

				grMeters.DataSource = meters;
				if (edFilter.Text.Length > 0)
				{
					// Collects the distinct DCU ids of the meters that pass the filter. For
					// example, idDCU values 5, 5, 7 and DBNull give "5,7", which then limits the
					// DCU grid to those DCUs.
					var dcuIds = string.Join(",", meters.Cast<DataRowView>().Select(r => r["idDCU"]).Where(v => v != DBNull.Value).Select(v => Convert.ToInt32(v)).Distinct());
					setDCUFilter(dcuIds);
				}
			}

			if (reshButtons)
				refreshButtons();
		}

		/// <summary>
		/// Builds a case-insensitive-looking LIKE filter on eiccode or serial from the upper-cased
		/// search text; "ab" becomes LIKE '%AB%'. Empty text means no filter.
		/// </summary>
		string getMetersFilter()
		{
			if (edFilter.Text.Length > 0)
			{
				return string.Format("CONVERT(eiccode, System.String) LIKE '%{0}%' OR CONVERT(serial, System.String) LIKE ('%{0}%')", edFilter.Text.ToUpper());
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Filters only when the DCU grid is bound to a DataView and the id list is non-empty.
		/// Otherwise the existing filter stays, and expression errors are ignored.
		/// </summary>
		void setDCUFilter(string dcuIds)
		{
			if (!string.IsNullOrEmpty(dcuIds) && grTaskOnDCU.DataSource is DataView dv)
			{
				try
				{
					dv.RowFilter = string.Format("iddcu IN ({0})", dcuIds);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Replaces the meter view's whole RowFilter, including any search-text filter, with a
		/// match on one DCU. Repeating the call for the last DCU does nothing.
		/// </summary>
		private void ShowOnlyDCUMeters(int idDCU)
		{
			if (grMeters.DataSource != null && grMeters.DataSource is DataView view && prevIdDCU != idDCU)
			{
				try
				{
					var meters = grMeters.DataSource as DataView;
					meters.RowFilter = string.Format("iddcu = {0}", idDCU);
					grMeters.DataSource = meters;
					prevIdDCU = idDCU;
					grMeters.Refresh();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Asks the database function fGetIdSchet for the meter record of a fider. Any failure,
		/// including a null or non-numeric answer, returns -1.
		/// </summary>
		public int GetMeterId(int fiderId)
		{
			try
			{
				var qry = string.Format(" select {0}fGetIdSchet({1}, null){2}", MainVar.FuncPrefix, fiderId.ToString(), MainVar.OraDual);
				return int.Parse(dm.GetStringNE(qry));
			}
			catch (Exception)
			{
			}
			return -1;
		}

		/// <summary>
		/// Reads idFiders from the DataRow behind the current task row, or returns -1 when no row
		/// is current.
		/// </summary>
		private int getCurrentFiderId()
		{
			if (grTasks.CurrentRow != null)
			{
				return int.Parse(((DataRowView)(grTasks.CurrentRow.DataBoundItem)).Row["idFiders"].ToString());
			}
			return -1;
		}

		/// <summary>
		/// Queues a request in remotetasks for the meter of a fider and waits up to waitTm seconds
		/// for it to finish. If the fider has no t_portdescr entry on port 0, the meter of its
		/// master from t_fiderlink is put first in the device list. It returns true on success,
		/// with `result` holding the remote result or the value of sqlToGetResult. It returns false
		/// with a byte error code or null result when there is no meter, the remote result starts
		/// with "error", or anything throws.
		/// </summary>
		private bool CreateRemoteTaskAndWaitResults(int idFider, RequestType rt, object rp, string sqlToGetResult, int waitTm, out object result)
		{
			result = null;
			try
			{
				int idMeter = GetMeterId(idFider);
				if (idMeter >= 0)
				{
					int port = 0; // 0 is S0                                 
					if (port >= 0)
					{
						int idMaster = 0;
						if (dm.GetNumber("select count(*) from t_portdescr where idfiders={0} and idports={1}", idFider, port) == 0)
						{
							idMaster = dm.GetNumber("select max(idfiders) from t_portdescr join t_fiderlink on idfiders=idmaster where idports={1} and idslave={0}", idFider, port);
							idMaster = GetMeterId(idMaster);
						}
						string devList = (idMaster == 0) ? idMeter.ToString() : (idMaster.ToString() + " " + idMeter.ToString());
						// The new task id is max(idtask)+1, read in a separate statement before
						// the insert.
						string taskId = dm.GetString("select coalesce(max(idtask),0)+1 from remotetasks");
						// nametask stays empty, and devlist carries the devices, the request type
						// and the optional parameter. For example, master 12, meter 34, type value
						// 5 and parameter "x" give "12 34 #5@x", with single quotes doubled for
						// SQL.
						string query = string.Format("insert into remotetasks (idtask,idport,nametask,devlist,dtstart) values({0},{1},'','{2}',{3})",
							taskId, port, (devList + " #" + ((int)rt).ToString() + (rp != null ? "@" + rp.ToString() : "")).Replace("'", "''"),
							MainVar.SqlNow());

						dm.ExecCommand(query);
						DateTime t = DateTime.Now;
						// Polls isdone every 500 ms; a non-zero value ends the wait early,
						// otherwise the loop stops after waitTm seconds and the result is read
						// anyway.
						while ((DateTime.Now - t).TotalSeconds <= waitTm)
						{
							var s = dm.GetString("select isdone from remotetasks where idtask={0}", taskId);
							if (s != null && Convert.ToInt32(s) != 0)
							{
								break;
							}
							System.Threading.Thread.Sleep(500);
						}
						result = dm.GetString("select result from remotetasks where idtask={0}", taskId);
						if (result == null || result == DBNull.Value)
						{
							// No result, including after a timeout, is treated as "error4".
							result = "error4";
						}

						if ((result.ToString()).StartsWith("error"))
						{
							// Removes "error" and parses the rest as a byte, so "error4" yields 4
							// as the out value.
							result = byte.Parse(result.ToString().Replace("error", ""));
							return false;
						}

						if (!string.IsNullOrEmpty(sqlToGetResult))
						{
							result = dm.GetString(sqlToGetResult);
						}
						return true;
					}
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		private void btnResource_Click(object sender, EventArgs e)
		{
			// Shows the resource panel while its toolbar button is checked.
			hgrResource.Visible = btnResource.Checked;
		}
		private void btnFinder_Click(object sender, EventArgs e)
		{
			// Shows the search panel while its toolbar button is checked.
			hgrFinder.Visible = btnFinder.Checked;
		}

		private void cbbResource_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cbbResource.SelectedValue == null)
			{
				return;
			}

			// Stores the selected resource type in the eType field and rebuilds the tree; a
			// non-integer value leaves the tree unchanged.
			if (Int32.TryParse(cbbResource.SelectedValue.ToString(), out eType))
			{
				LoadTreeView();
			}
		}

		/// <summary>
		/// Depth-first, case-insensitive substring search over the descendants of node, not the
		/// node itself. It selects the first match in pre-order and stops there.
		/// </summary>
		private bool FindNode(TreeView tree, TreeNode node, string findText)
		{
			if (node == null)
			{
				return false;
			}
			foreach (TreeNode tn in node.Nodes)
			{
				if (tn.Text.ToUpper().Contains(findText.ToUpper()))
				{
					tree.SelectedNode = tn;
					return true;
				}
				if (FindNode(tree, tn, findText))
				{
					return true;
				}
			}
			return false;
		}

		private void btnFind_Click(object sender, EventArgs e)
		{
			if (txtFinder.Text == string.Empty)
			{
				return;
			}
			// Each root is tested before its subtree. Matches below a root are selected on
			// Tree.SchemeTree.
			foreach (TreeNode tn in Tree.Nodes)
			{
				if (tn.Text.ToUpper().Contains(txtFinder.Text.ToUpper()))
				{
					Tree.SelectedNode = tn;
					return;
				}
				if (FindNode(Tree.SchemeTree, tn, txtFinder.Text))
				{
					return;
				}
			}

			MessageBox.Show(Properties.CommonResource.mNoResults, Properties.CommonResource.cMessage, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void Tree_AfterSelect(object sender, EventArgs e)
		{
			// Reloads the task list for the new tree selection without preselecting a task.
			RefreshTasks(null, false);
		}
		
		private void btNewTask_Click(object sender, EventArgs e)
		{
			// Id -1 opens TaskF for a new task; after OK the list reloads and selects the returned
			// task id, if any.
			using (TaskF f = new TaskF(dm, -1, null))
			{
				if (f.ShowDialog() == DialogResult.OK)
				{
					var outTask = f.GetTask();
					RefreshTasks(outTask?.id, false);
				}
			}
		}

		private void btEditTask_Click(object sender, EventArgs e)
		{
			// Refreshes first, then re-checks btEditTask.Enabled, so the dialog opens only if the
			// refreshed state still allows it.
			btRefresh_Click(sender, e);

			if (btEditTask.Enabled && grTasks.CurrentRow != null)
			{
				int idxTask = 0;
				if (int.TryParse(grTasks.CurrentRow.Cells[0].Value?.ToString(), out idxTask) == true)
				{
					// The last argument is true only when the click came from a toolbar button
					// whose Tag is set, meaning Edit is in its View role.
					using (TaskF f = new TaskF(dm, idxTask, getTaskClass(grTasks.CurrentRow), sender != null && sender is ToolStripButton && (sender as ToolStripButton).Tag != null))
					{
						if (f.ShowDialog() == DialogResult.OK)
						{
							var outTask = f.GetTask();
							RefreshTasks(outTask?.id, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a cMassTask from a grid row, returning null for a null row, an unparseable ftype
		/// or any exception. Relay task types get a cApiDisconnectControl view object and threshold
		/// types a cApiLimiter, both loaded from fdata; other types keep only the raw data string.
		/// </summary>
		cMassTask getTaskClass(DataGridViewRow row)
		{
			if (row == null)
			{
				return null;
			}

			try
			{
				int tp = 0;
				if (int.TryParse(row.Cells["ftype"].Value.ToString(), out tp))
				{
					cMassTask res = new cMassTask()
					{
						id = int.Parse(row.Cells[0].Value?.ToString()),
						tp = (eTaskType)tp,
						name = row.Cells["fNameTask"].Value?.ToString(),
						data = row.Cells["fdata"].Value?.ToString(),
						useDump = true
					};
					// The EIC list is read from t_MassTasks only for saved tasks with a positive
					// id.
					if(res.id > 0)
						res.eicList = dm.GetStringNE($"select listEIC from t_MassTasks where idTask={res.id}");
					switch (res.tp)
					{
						case eTaskType.SetRelay:
						case eTaskType.GetRelay:
							res.viewObj = new ClientAPI.cApiDisconnectControl();
							break;
						case eTaskType.GetThreshold:
						case eTaskType.SetThreshold:
							res.viewObj = new ClientAPI.cApiLimiter();
							break;
					}
					if(res.viewObj != null)
						res.viewObj.LoadFromString(res.data);

					return res;
				}
			}
			catch
			{ }

			return null;
		}

		private void btAddMeter_Click(object sender, EventArgs e)
		{
			if (grTasks.CurrentRow != null)
			{
				int idxTask = 0;
				if (int.TryParse(grTasks.CurrentRow.Cells[0].Value?.ToString(), out idxTask) == true)
				{
					try
					{
						// Opens a multi-select fider tree showing meters and preselects the last
						// added fider when there is one.
						TreeFidersSelect FidersSelect = new TreeFidersSelect(new LoadTreeParams { dm = this.dm, eType = 0, showMeters = true, schetMode = "1,2,4", useCalcData = false, multiSelect = true, selectedFiders = MainVar.IdFiderLastMeterAdded > 0 ? MainVar.IdFiderLastMeterAdded.ToString() : "" })
						{
							Icon = Properties.Resources.ConfIcon//применяем иконку для формы
						};

						if (FidersSelect.ShowDialog(this) == DialogResult.OK)
						{
							int defDCUId = -1;// по корневой точке учета назначаем DCU
							string[] selectedFiders = FidersSelect.SelectedFiders.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
							List<string> queries = new List<string>();
							foreach (string SelFider in selectedFiders)
							{
								// The NOT EXISTS guard skips a fider already linked to this task
								// with the same idDCU, so choosing one again adds no duplicate.
								// For example, "10,11" yields two guarded inserts.
								queries.Add(string.Format("insert into t_MassFiders (idTask, idDCU, idF) select {0},{1},{2} where not exists (select 1 from t_MassFiders where idTask={3} and idDCU={4} and idF={5});", idxTask, defDCUId, SelFider, idxTask, defDCUId, SelFider));
							}

							dm.ExecSQL(queries.ToArray());
							RefreshMeters(idxTask);
						}
					}
					catch
					{ }
				}
			}
		}

		private void btDelTask_Click(object sender, EventArgs e)
		{
			// Refreshes first and acts only if deleting is still allowed for the current row; the
			// confirmation dialog defaults to No.
			btRefresh_Click(sender, e);
			if (btDelTask.Enabled && grTasks.CurrentRow != null)
			{
				int idxTask = 0;
				if (int.TryParse(grTasks.CurrentRow.Cells[0].Value?.ToString(), out idxTask) == true)
				{
					try
					{
						string cdc = MainVar.ToLang(Config.Instance.activeLanguage, "Видалити поточне завдання?", "Delete selected task?","Удалить задание?");
						if (MessageBox.Show(this, cdc, Properties.CommonResource.cDelete, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
						{
							return;
						}

						// Child rows in t_MassFiders and t_MassDCU are deleted before the task row
						// in t_MassTasks.
						List<string> queries = new List<string>() {
								string.Format("delete from t_MassFiders where idTask={0};", idxTask),
								string.Format("delete from t_MassDCU where idTask={0};", idxTask),
								string.Format("delete from t_MassTasks where idTask={0};", idxTask),
							};

						dm.ExecSQL(queries.ToArray());
						RefreshTasks(null, false);
						btRefresh_Click(sender, e);
					}
					catch
					{ }
				}
			}
		}

		private void btDelMeter_Click(object sender, EventArgs e)
		{
			if (grMeters.CurrentRow != null)
			{
				int idxTask = 0, idxMeter = 0;
				// Column 0 holds the task id and column 2 the fider id. This first parse only
				// gates the action; the rows are parsed again below.
				if (int.TryParse(grMeters.CurrentRow.Cells[0].Value?.ToString(), out idxTask) == true &&
					int.TryParse(grMeters.CurrentRow.Cells[2].Value?.ToString(), out idxMeter) == true)
				{
					try
					{
						if (MessageBox.Show(this, Properties.CommonResource.btDisconnMeter + "?", Properties.CommonResource.cDelete, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
						{
							return;
						}

						// Chooses the rows to delete: the selected rows first, then the distinct
						// rows of the selected cells, then the current row.
						List<DataGridViewRow> rowSel = new List<DataGridViewRow>();
						foreach (DataGridViewRow currRow in grMeters.SelectedRows)
						{
							rowSel.Add(currRow);
						}

						if (rowSel.Count == 0)
						{
							foreach (DataGridViewCell cell in grMeters.SelectedCells)
							{
								if (!rowSel.Contains(grMeters.Rows[cell.RowIndex]))
								{
									rowSel.Add(grMeters.Rows[cell.RowIndex]);
								}
							}
						}

						if (rowSel.Count == 0 && grMeters.CurrentRow != null)
						{
							rowSel.Add(grMeters.CurrentRow);
						}

						if (rowSel.Count == 0)
						{
							return;
						}

						List<string> queries = new List<string>();
						foreach (var roww in rowSel)
						{
							if (int.TryParse(roww.Cells[0].Value?.ToString(), out idxTask) == true &&
								int.TryParse(roww.Cells[2].Value?.ToString(), out idxMeter) == true)
							{
								queries.Add(string.Format("delete from t_MassFiders where idTask={0} and idF={1}", idxTask, idxMeter));
							}

						}

						dm.ExecSQL(queries.ToArray());
						// idxTask now holds the task id from the last parsed row, and that task's
						// meters are reloaded.
						RefreshMeters(idxTask);
					}
					catch
					{ }
				}
			}
		}

		private void btConfirm_Click(object sender, EventArgs e)
		{
			// Refreshes first so that btConfirm.Enabled and its Tag reflect current data before
			// the check below.
			btRefresh_Click(sender, e);

			if (btConfirm.Enabled && grTasks.CurrentRow != null)
			{
				int idxTask = 0;
				if (int.TryParse(grTasks.CurrentRow.Cells[0].Value?.ToString(), out idxTask) == true)
				{
					string tName = grTasks.CurrentRow.Cells["fNameTask"].Value?.ToString();
					// Recheck mode applies only when the click comes from btConfirm itself while
					// its Tag holds an int, as set by refreshButtons.
					bool onlyRecheck = (sender == btConfirm && btConfirm.Tag != null && btConfirm.Tag is int);//запуск только dump-а
					string queryConfirm;
					if (onlyRecheck)
					{
						queryConfirm = MainVar.ToLang(Config.Instance.activeLanguage, "Перевірити виконання завдання на DCU\r\n" + tName + "?", "Check task completion on DCU\r\n" + tName + "?", "Проверить выполнение задания на DCU\r\n" + tName + "?");
					}
					else
					{
						queryConfirm = MainVar.ToLang(Config.Instance.activeLanguage, "Підтвердити та виконати поточне завдання\r\n" + tName + "?", "Confirm and run selected task\r\n" + tName + "?", "Подтвердить и запустить задание\r\n" + tName + "?");
					}
					if (MessageBox.Show(null, queryConfirm, Properties.CommonResource.mConfirm, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
					{
						return;
					}

					try
					{
						// A null task from getTaskClass throws here and ends up in the catch,
						// which records the error against the task.
						cMassTask thisTask = getTaskClass(grTasks.CurrentRow);
						thisTask.dm = dm;
						// The second argument is false in recheck mode and true for a full run.
						thisTask.dcuList = getDCUList(idxTask, !onlyRecheck);
						thisTask.updateProgressFunc = UpdateProgressGrid;
						// Auto-recheck of failed work needs both the config switch and the checked
						// toolbar button.
						if (Config.Instance.AutoCheckFailTasks && btCheckIfFail.Checked)
						{
							thisTask.autoCheckInterval = Config.Instance.AutoCheckIntervalForFailTasksMin;
						}

						string queryUpdateState;
						if (onlyRecheck)
						{
							// пока все не разослано - то очищать статусы не надо
							// а вот если разослано полностью, то начинаем проверять --  state=2
							queryUpdateState = string.Format("UPDATE t_MassTasks set adminId={0}, dtConfirm={1},state={2}, dtDone=null, info=null WHERE idTask={3}; \n",
								   MainVar.UserInfo.userId, MainVar.SqlNow(), (int)eTaskState.Confirmed, idxTask);

							// Only DCU rows with progress below 100 are reset; a null procdone
							// counts as 0. Then the meter rows on each DCU in dcuList that already
							// have an on-DCU id get their status, error and data cleared.
							queryUpdateState += string.Format("UPDATE t_MassDCU set state={0},error=null,data=null WHERE idTask={1} AND coalesce(procdone,0)<100; \n", 
								(int)eTaskState.Confirmed, idxTask);

							foreach (var dcu in thisTask.dcuList)
							{
								queryUpdateState += string.Format("UPDATE t_MassFiders set status=null,error=null,data=null WHERE idTask={0} AND iddcu is not null AND idondcu is not null and iddcu={1}; \n", 
									idxTask, dcu.idDCU);
							}
							
						}
						else
						{
							// A full run marks the task Confirmed by this user and resets state,
							// error and data on all its DCU rows.
							queryUpdateState = string.Format("UPDATE t_MassTasks set adminId={0}, dtConfirm={1},state={2} WHERE idTask={3}; \n",
								MainVar.UserInfo.userId, MainVar.SqlNow(), (int)eTaskState.Confirmed, idxTask);

							queryUpdateState += string.Format("UPDATE t_MassDCU set state={0},error=null,data=null WHERE idTask={1}; \n", (int)eTaskState.Confirmed, idxTask);
						}
						dm.ExecCommand(queryUpdateState);
						RefreshTasks(idxTask, false);

						// Task and DCU state is written and the grid reloaded before RunMassTask
						// starts, so the task already shows as confirmed.
						RunMassTask(thisTask);
					}
					catch (Exception ex)
					{
						// A failed full run marks the task and its DCU rows DoneWithError and
						// clears the confirmation. A failed recheck only writes the message, with
						// quotes doubled, to info.
						if (!onlyRecheck)
						{
							dm.ExecCommand(string.Format("UPDATE t_MassTasks set state={0}, adminId=null, dtConfirm=null, info='{1} {2}' WHERE idTask={3}",
								(int)eTaskState.DoneWithError, Properties.CommonResource.cError, ex.Message.Replace("'", "''"), idxTask));
							dm.ExecCommand(string.Format("UPDATE t_MassDCU set state={0},error=null,data=null WHERE idTask={1}", (int)eTaskState.DoneWithError, idxTask));
						}
						else
						{
							dm.ExecCommand(string.Format("UPDATE t_MassTasks set info='{0} {1}' WHERE idTask={2}", Properties.CommonResource.cError, ex.Message.Replace("'", "''"), idxTask));
						}
						RefreshTasks(idxTask, false);

						Err.ShowError(ex.Message);
					}
				}
			}
		}
	}
}
