/*
 * Runs mass relay and threshold operations across the meters behind each DCU, and shows their
 * progress in two grids. RunMassTask queues a task, and taskTimer_Tick starts one thread per
 * queued task. Each thread (ThreadFunc) starts one parallel job per unfinished DCU (ProcessDCU),
 * waits for all of them, and then writes the final task and DCU states. The timer also moves due
 * auto-retry tasks into the queue, and sends failed auto tasks back to autoTasksList with a new
 * start time. tasksList, autoTasksList and each task's dcuError are shared between threads and are
 * changed under lockObj, while worker threads reach the grids only through Invoke-based update
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    public partial class MassOperationsF : KryptonForm
    {
        /// <summary>
        /// Reads (DCU id, LN parameter value) pairs for the task's feeders, skips rows with a null
        /// in either column, and groups them by DCU id. For example, the rows (5,"A"), (5,"B"),
        /// (7,"C") give {5:[A,B], 7:[C]}. A DCU with no LN rows is absent from the result.
        /// </summary>
        private Dictionary<int, List<string>> getMetersLogicalNames(int idTask, bool allMeters)
        {
            var lst = new List<KeyValuePair<int, string>>();

            IDataReader rdr = null;
            // With allMeters false, the extra join on t_MassDCU keeps only DCUs whose procdone is
            // below 100, where a null procdone counts as 0. This lets an automatic rerun skip DCUs
            // that already finished.
            if (allMeters)
            {
                rdr = dm.SelectNE($"select f.iddcu, p.val from t_MassFiders f, t_schet m, t_schetparam p WHERE f.idTask={idTask} and m.idfiders = f.idf and p.idschet=m.idschet and p.paramname='LN'");
            }
            else
            {
                // for auto process - get only not done on DCU
                rdr = dm.SelectNE($"select f.iddcu, p.val from t_MassFiders f, t_schet m, t_schetparam p, t_MassDCU d WHERE f.idTask={idTask} and d.idtask=f.idtask AND d.iddcu=f.iddcu AND coalesce(d.procdone,0)<100 AND m.idfiders = f.idf and p.idschet=m.idschet and p.paramname='LN'");
            }
            // A null reader is treated as no rows, so the result is an empty dictionary.
            if (rdr != null)
            {
                while (rdr.Read())
                {
                    if (!(rdr[0] is DBNull) &&
                        !(rdr[1] is DBNull))
                    {
                        lst.Add(new KeyValuePair<int, string>(Convert.ToInt32(rdr[0]), rdr[1].ToString()));
                    }
                }
                rdr.Close();
            }

            // Keys keep the order in which they first appear, and a repeated LN for the same DCU
            // is kept twice.
            var result = lst.GroupBy(x => x.Key).ToDictionary(g => g.Key, g => g.Select(v => v.Value).ToList());

            return result;
        }

        /// <summary>
        /// Wraps each DCU entry as a cMassDCU that holds its id and meter list. idOnDCU is left
        /// unset here; ThreadFunc fills it from t_MassDCU.
        /// </summary>
        private List<cMassDCU> getDCUList(int idTask, bool allDCU)
        {
            var dMetersList = getMetersLogicalNames(idTask, allDCU);

            var result = new List<cMassDCU>();
            foreach (var kp in dMetersList)
            {
                var d = new cMassDCU
                {
                    idDCU = kp.Key,
                    metersList = kp.Value
                };
                result.Add(d);
            }

            return result;
        }

        /// <summary>
        /// Only queues the task and starts the timer. The task's thread is created on the next
        /// timer tick, which also polls the thread for completion.
        /// </summary>
        private void RunMassTask(cMassTask task)
        {
            lock (lockObj)
            {
                if (tasksList == null)
                    tasksList = new List<cMassTask>();
                // The Contains check keeps a task from being queued twice while it is still in the
                // list.
                if (!tasksList.Contains(task))
                {
                    tasksList.Add(task);
                }
            }
            // Marks this task as the one the form follows. The tick refreshes its view
            // periodically and on completion, and resets the wait cursor when it ends.
            refreshTaskId = task.id;

            Cursor.Current = Cursors.WaitCursor;

            taskTimer.Start();
        }

        /// <summary>
        /// The timer is stopped while a tick works so ticks cannot overlap, and it is restarted at
        /// the end even when an exception was swallowed. The early return happens before Stop, so
        /// the timer keeps running while both lists are empty.
        /// </summary>
        private void taskTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if ((tasksList == null) && (autoTasksList == null))
                    return;

                taskTimer.Stop();
                lock (lockObj)
                {
                    // move tasks from autoTasksList to tasksList
                    if (autoTasksList != null)
                    {
                        // Removes items while walking forward, so i-- keeps the index on the
                        // element that shifted down. Example: for [A,B] with A due, A is removed,
                        // i goes from 0 to -1 and back to 0, and B is then checked.
                        for (int i = 0; i < autoTasksList.Count; i++)
                        {
                            if (DateTime.Now >= autoTasksList[i].nextStart)
                            {
                                if (tasksList == null)
                                    tasksList = new List<cMassTask>();
                                // done is reset so that the loop below starts a fresh thread for
                                // the moved task.
                                autoTasksList[i].done = false;
                                tasksList.Add(autoTasksList[i]);
                                autoTasksList.RemoveAt(i);
                                i--;
                            }
                        }
                    }

                    if (tasksList != null)
                    {
                        foreach (var t in tasksList)
                        {
                            // A thread that is no longer alive marks its task finished. For the
                            // followed task, this is where the final refresh happens and the
                            // cursor is restored.
                            if (t.thread != null)
                            {
                                if (!t.thread.IsAlive)
                                {
                                    t.done = true;
                                    t.thread = null;
                                    if (t.id == refreshTaskId)
                                    {
                                        RefreshTasks(refreshTaskId, true);
                                        refreshTaskId = null;
                                        Cursor.Current = Cursors.Default;
                                    }
                                }
                            }

                            // Starts threads for tasks that are neither done nor running. This
                            // covers newly queued tasks and auto tasks that were just moved in.
                            if (!t.done && (t.thread == null))
                            {
                                t.startDate = DateTime.Now;
                                t.thread = createTaskThread(t);
                            }
                        }

                        // Tasks that finished with an auto-check interval and with an error,
                        // either a task-level message or any DCU error, are parked in
                        // autoTasksList until now plus the configured retry minutes. Tasks that
                        // finished without errors are not requeued.
                        foreach (var t in tasksList)
                        {
                            if (t.done && t.thread == null && t.autoCheckInterval != null)
                            {
                                if (!string.IsNullOrEmpty(t.error) || (t.dcuError != null && t.dcuError.Count > 0))
                                {
                                    if (autoTasksList == null)
                                        autoTasksList = new List<cMassTask>();
                                    if (!autoTasksList.Contains(t))
                                    {
                                        // calculate next start time
                                        t.nextStart = DateTime.Now.AddMinutes(Config.Instance.AutoCheckIntervalForFailTasksMin);

                                        // add to list
                                        autoTasksList.Add(t);
                                    }
                                }
                            }
                        }

                        // Drops every finished task. A failed auto task therefore survives only in
                        // autoTasksList until its nextStart.
                        tasksList.RemoveAll(x => x.done && x.thread == null);
                    }
                }

                // timerCnt climbs 0→5 and resets when the refresh runs, so the followed task is
                // refreshed on every sixth tick.
                if (refreshTaskId != null)
                {
                    if (timerCnt >= 5)
                    {
                        timerCnt = 0;
                        RefreshTasks(refreshTaskId, true);

                        if (Cursor.Current != Cursors.WaitCursor)
                            Cursor.Current = Cursors.WaitCursor;
                        // Stops following the task once it is no longer reported as running.
                        if (!isTaskRunning(refreshTaskId))
                            refreshTaskId = null;
                    }
                    else
                        timerCnt++;
                }
            }
            catch
            {

            }
            taskTimer.Start();
        }

        /// <summary>
        /// The thread starts immediately and is returned so the tick can poll IsAlive to detect
        /// completion.
        /// </summary>
        private Thread createTaskThread(cMassTask t)
        {
            Thread thr = new Thread(new ParameterizedThreadStart(ThreadFunc));
            thr.Start(t);
            return thr;
        }

        /// <summary>
        /// Worker body for one task run. It marks the task and its DCUs InProcess, validates the
        /// task, starts one ProcessDCU job per unfinished DCU, waits for all of them, and then
        /// writes the final states in one batch. Any exception in the task-level steps goes to the
        /// catch block, which marks the task DoneWithError.
        /// </summary>
        private void ThreadFunc(object t)
        {
            if ((t == null) ||
                (!(t is cMassTask)))
                return;

            var task = t as cMassTask;
            try
            {
                // Clears DCU errors from an earlier run, so the final state reflects only failures
                // from this run.
                task.dcuError = null;
                task.dm.ExecCommandNE($"Update t_MassTasks set state={(int)eTaskState.InProcess} where idTask={task.id}");
                UpdateDataInTaskGrid(task, eTaskState.InProcess);

                // update DCU's state
                task.dm.ExecCommand($"UPDATE t_MassDCU set state={(int)eTaskState.InProcess}, procdone=null where idTask={task.id} AND procdone<100");
                // Shows every DCU as InProcess in the grid before any work starts.
                foreach (var d in task.dcuList)
                {
                    UpdateDataInDCUGrid(task, d.idDCU, eTaskState.InProcess, null, false, true);
                }

                // These checks throw into the catch block below, so an invalid task ends as
                // DoneWithError with the exception text in its info.
                if (task.tp == eTaskType.None)
                    throw new Exception("Empty task type");
                if ((task.dcuList == null) ||
                    (task.dcuList.Count <= 0))
                    throw new Exception("Empty DCU list");

                // run processing for all DCUs
                task.dcuTaskList = new List<Task>();
                // A fresh token source for each run. ProcessDCU checks it between its connection
                // steps and leaves quietly if cancellation was requested.
                task.cts = new CancellationTokenSource();
                foreach (var d in task.dcuList)
                {
                    // Copied into locals so that each Task.Run lambda captures its own DCU id and
                    // job id, not the loop variable.
                    int dcuId = d.idDCU;
                    int? idOnDCU = null;
                    // check - is not done yet
                    IDataReader rdr = task.dm.SelectNE($"select state,idondcu,procdone from t_MassDCU where idtask={task.id} and iddcu={dcuId}");
                    if (rdr != null)
                    {
                        if (rdr.Read())
                        {
                            var val1 = rdr[0];
                            var val2 = rdr[1];
                            var val3 = rdr[2];
                            if (!(val1 is DBNull) &&
                                !(val2 is DBNull) &&
                                !(val3 is DBNull))
                            {
                                if (val3 is DBNull || !float.TryParse(val3.ToString(), out float proc) || !(proc < 100))
                                {
                                    rdr.Close();
                                    continue;
                                }
                            }
                            // Reuses the job id stored on the DCU by an earlier run and also
                            // records it on the DCU object.
                            if (!(val2 is DBNull) && int.TryParse(val2.ToString(), out int id))
                            {
                                idOnDCU = id;
                                d.idOnDCU = id;
                            }

                        }
                        rdr.Close();
                    }

                    // Each DCU runs on the thread pool. ProcessDCU catches its own exceptions and
                    // records them in task.dcuError, so these tasks complete normally.
                    var rt = Task.Run(() =>
                    {
                        ProcessDCU(task, dcuId, idOnDCU, Config.Instance.UseLogDetail);
                    });
                    task.dcuTaskList.Add(rt);
                }

                // Blocks this task thread, not the UI thread, until every DCU job has ended.
                Task.WaitAll(task.dcuTaskList.ToArray());

                // set !InProcess state for all DCUs
                List<string> sql = new List<string>();
                string info = "";
                // Order within the batch matters: this first statement marks every DCU Done and
                // clears its error, and the statements added below then overwrite the failed DCUs.
                sql.Add($"UPDATE t_MassDCU set state={(int)eTaskState.Done}, error=null where idTask={task.id}");
                foreach (var d in task.dcuList)
                {
                    UpdateDataInDCUGrid(task, d.idDCU, eTaskState.Done, "", false, false);
                }
                if (task.dcuError != null)
                {
                    foreach (var d in task.dcuError)
                    {
                        sql.Add($"Update t_MassDCU set state={(int)eTaskState.DoneWithError}, error='{d.Value?.Replace("'", "''")}', data=null where idTask={task.id} and idDCU={d.Key}");
                        UpdateDataInDCUGrid(task, d.Key, eTaskState.DoneWithError, d.Value, false, false);

                        // Every feeder of a failed DCU is set to the 'error' status, and its
                        // per-meter error and data are cleared.
                        sql.Add($"Update t_MassFiders set status='error', error=null, data=null where idTask={task.id} and idDCU={d.Key}");
                        UpdateMassFidersGrid(task.id, d.Key, 0, "error", "", "", null);

                        // Builds one line per failed DCU for the task's info text. An empty string
                        // is written as SQL null.
                        info += $"Error on DCU {d.Key}: {d.Value}\r\n";
                    }
                }
                // dcuError is created only when a DCU fails, so a null dictionary means the whole
                // task finished Done.
                sql.Add($"Update t_MassTasks set dtDone={MainVar.SqlNow()},state={(task.dcuError == null ? (int)eTaskState.Done : (int)eTaskState.DoneWithError)}, info={(info == "" ? "null" : ("'" + info.Replace("'", "''") + "'"))} where idTask={task.id}");
                task.dm.ExecSQL(sql.ToArray());
                task.done = true;

                UpdateDataInTaskGrid(task, task.dcuError == null ? eTaskState.Done : eTaskState.DoneWithError, info, true);
            }
            catch (Exception ex)
            {
                // Combines the outer message with the inner one, if any, for both the database and
                // the grid.
                var msg = ex.Message + " " + ex.InnerException?.Message;

                task.dm.ExecCommandNE($"Update t_MassTasks set dtDone={MainVar.SqlNow()}, state={(int)eTaskState.DoneWithError}, info='{Properties.CommonResource.cError1} {msg.Replace("'", "''")}' where idTask={task.id}");
                UpdateDataInTaskGrid(task, eTaskState.DoneWithError, Properties.CommonResource.cError1 + " " + msg, true);

                // set state InProcess --> Done for all DCUs
                task.dm.ExecCommandNE($"UPDATE t_MassDCU set state={(int)eTaskState.DoneWithError} where idTask={task.id} and coalesce(procdone,0)<100");
                task.dm.ExecCommandNE($"UPDATE t_MassDCU set state={(int)eTaskState.Done} where idTask={task.id} and procdone>=100");
                task.done = true;
                UpdateDataInDCUGrid(task, 0, eTaskState.DoneWithError, null, false, false);
            }
            // Refreshes the task's view on both the success path and the failure path.
            RefreshTasks(task.id, false);
        }

        /// <summary>
        /// Runs one mass operation on one DCU. It looks up the DCU's address, gets a token, calls
        /// the operation for the task type, and batches per-meter results into SQL. The while loop
        /// only serves reconnection: a normal pass or a recorded error ends in break, and a retry
        /// after a "connection was closed" failure uses continue.
        /// </summary>
        private void ProcessDCU(cMassTask task, int dcuId, int? idOnDCU, bool useLog)
        {
            ecLogger logger = null;
            if (useLog)
            {
                // One trace log per task and DCU in the .\log folder, created only when detailed
                // logging is on in config.
                logger = new ecLogger(".\\log", $"MassTask_{task.id}_DCU_{dcuId}.log", MsgType.TRACE);
            }

            int attempt = 0;

            while (true)
            {
                try
                {
                    // The DCU id always comes from task.dcuList, so the lookup finds an entry.
                    var metersList = task.dcuList.FirstOrDefault(x => x.idDCU == dcuId).metersList;

                    // find IP
                    string mIP = null;
                    int mPort = 0;
                    int to = 0;
                    string pass = null;
                    // Only the first joined row is used. It supplies address, port, read timeout
                    // and password for the DCU's feeder id.
                    var rdr = task.dm.SelectNE($"select ipadres,ipport,readtm,passw from t_portdescr d, t_ports p, t_schet m where d.idfiders={dcuId} and p.idports=d.idports and m.idfiders=d.idfiders");
                    if (rdr == null)
                        throw new Exception($"Port is not found for DCU={dcuId}");
                    if (rdr.Read())
                    {
                        mIP = rdr[0].ToString();
                        mPort = Convert.ToInt32(rdr[1]);
                        to = Convert.ToInt32(rdr[2]);
                        pass = (rdr[3] is DBNull) ? null : rdr[3].ToString();
                    }
                    rdr.Close();
                    // No row leaves mIP null, so this throws. The message then becomes this DCU's
                    // error entry.
                    if (string.IsNullOrEmpty(mIP) || (mPort <= 0))
                        throw new Exception($"DCU IP address or port is not defined (for DCU={dcuId})");

                    // Leaves without recording an error, so a cancelled DCU is finished as Done by
                    // ThreadFunc.
                    if (task.cts.IsCancellationRequested)
                        break;

                    // connect
                    var cl = new ClientAPI.ClientAPI($"https://{mIP}:{mPort}", task.useDump, to, logger);

                    // An empty stored password falls back to a fixed default credential string.
                    if (!cl.GetToken(string.IsNullOrEmpty(pass) ? $"admin;{"admin"}" : pass, out string err))
                        throw new Exception("Connect error: " + err);

                    if (task.cts.IsCancellationRequested)
                        break;

                    // The ApiWaitTimeoutSec config value, if it parses as an integer, overrides
                    // the client's total wait. Otherwise the client keeps its current value.
                    var waitSec = MainVar.GetConfigValue("ApiWaitTimeoutSec", cl.TotalWaitSec);
                    if (waitSec != null && int.TryParse(waitSec.ToString(), out int totalWaitSec))
                        cl.TotalWaitSec = totalWaitSec;

                    List<string> sql = new List<string>();

                    switch (task.tp)
                    {
                        case eTaskType.SetRelay:
                        case eTaskType.GetRelay:
                            // UpdateTaskIdOnDCU is passed as a callback together with task and
                            // dcuId. Relay calls also pass idOnDCU, which lets a reconnect attempt
                            // continue an existing DCU job.
                            List<ClientAPI.cApiDisconnectControl> lst = null;
                            if (task.tp == eTaskType.GetRelay)
                            {
                                lst = cl.GetRelayState(metersList, UpdateTaskIdOnDCU, task, dcuId, idOnDCU);
                            }
                            else
                            {
                                lst = cl.SetRelayState(task.viewObj as ClientAPI.cApiDisconnectControl, metersList, UpdateTaskIdOnDCU, task, dcuId, idOnDCU);
                            }

                            if (lst != null)
                            {
                                foreach (var rl in lst)
                                {
                                    // Each value becomes a quoted SQL literal with single quotes
                                    // doubled, or the literal null when empty. For example,
                                    // completed becomes 'completed', and an empty state becomes
                                    // null.
                                    var stateStr = string.IsNullOrEmpty(rl.state) ? "null" : ("'" + rl.state.Replace("'", "''") + "'");
                                    var errorStr = string.IsNullOrEmpty(rl.error) ? "null" : ("'" + rl.error.Replace("'", "''") + "'");
                                    var data = rl.GetDataString();
                                    data = string.IsNullOrEmpty(data) ? "null" : ("'" + data.Replace("'", "''") + "'");
                                    // Maps the result back to a feeder through its LN parameter.
                                    // Results whose LN maps to no feeder (a value of 0 or less)
                                    // are not written.
                                    var idFider = dm.GetNumberNE($"select m.idfiders from t_schetparam p, t_schet m where p.paramname='LN' and p.val='{rl.ln?.Replace("'", "''")}' and m.idschet=p.idschet");

                                    if (idFider > 0)
                                    {
                                        sql.Add($"update t_MassFiders set status={stateStr}, error={errorStr}, data={data} where idTask={task.id} and idDcu={dcuId} and idF={idFider}");
                                        UpdateMassFidersGrid(task.id, dcuId, idFider, stateStr, errorStr, data, idOnDCU);
                                    }
                                }
                            }
                            break;

                        case eTaskType.SetThreshold:
                        case eTaskType.GetThreshold:
                            List<ClientAPI.cApiLimiter> lst2 = null;
                            if (task.tp == eTaskType.GetThreshold)
                            {
                                // Threshold calls pass null where the relay calls pass idOnDCU.
                                lst2 = cl.GetLimiter(metersList, UpdateTaskIdOnDCU, task, dcuId, null);
                            }
                            else
                            {
                                lst2 = cl.SetLimiter(task.viewObj as ClientAPI.cApiLimiter, metersList, UpdateTaskIdOnDCU, task, dcuId, null);
                            }

                            if (lst2 != null)
                            {
                                // One timestamp is shared by every threshold row inserted from
                                // this batch.
                                var datetm = DateTime.Now;
                                foreach (var rl in lst2)
                                {
                                    var stateStr = string.IsNullOrEmpty(rl.state) ? "null" : ("'" + rl.state.Replace("'", "''") + "'");
                                    var errorStr = string.IsNullOrEmpty(rl.error) ? "null" : ("'" + rl.error.Replace("'", "''") + "'");
                                    var data = rl.GetDataString();
                                    data = string.IsNullOrEmpty(data) ? "null" : ("'" + data.Replace("'", "''") + "'");
                                    var idFider = dm.GetNumberNE($"select m.idfiders from t_schetparam p, t_schet m where p.paramname='LN' and p.val='{rl.ln?.Replace("'", "''")}' and m.idschet=p.idschet");

                                    if (idFider > 0)
                                    {
                                        sql.Add($"update t_MassFiders set status={stateStr}, error={errorStr}, data={data} where idTask={task.id} and idDcu={dcuId} and idF={idFider}");
                                        UpdateMassFidersGrid(task.id, dcuId, idFider, stateStr, errorStr, data, idOnDCU);

                                        // insert data into t_nodeparam (Отсечка лимитер)
                                        if (rl.state == "completed")
                                        {
                                            // For a completed meter, finds the FIDER or CALCDATA
                                            // tree node for the feeder. It records the threshold
                                            // read from the meter for Get, or the requested value
                                            // for Set.
                                            var nodeLimit = dm.GetNumberNE($"select idnode from t_conftree where typedenom in ('FIDER','CALCDATA') and objref={idFider}");
                                            if (nodeLimit > 0)
                                            {
                                                object threshold = null;
                                                if (task.tp == eTaskType.GetThreshold)
                                                {
                                                    threshold = rl.threshold_normal;
                                                }
                                                else
                                                {
                                                    var taskViewObj = (task.viewObj as ClientAPI.cApiLimiter);
                                                    threshold = taskViewObj ?.threshold_normal;
                                                }

                                                if (threshold != null)
                                                {
                                                    // On PG, ON CONFLICT DO NOTHING makes a duplicate
                                                    // key skip the row instead of failing the batch;
                                                    // other database types get no such clause.
                                                    sql.Add($"insert into t_nodeparam (idnode,paramdenom,paramval,dateval,iduser) values ({nodeLimit},'Threshold','{threshold.ToString().Replace("'", "''")}',{MainVar.DateToDateTimeFormat(datetm)},{MainVar.UserInfo.userId}){(MainVar.cDB_TYPE == "PG" ? " ON CONFLICT DO NOTHING" : "")}");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        // An unknown type throws. Its message does not match the reconnect text,
                        // so it is recorded as a DCU error without a retry.
                        default:
                            throw new Exception($"Unknown task type {task.tp}");
                    }

                    // All of the DCU's statements run as one batch after the client call. Results
                    // are therefore written only when the whole switch completes.
                    if (task.dm != null)
                        task.dm.ExecSQL(sql.ToArray());
                    else
                        MainVar.localDM.ExecSQL(sql.ToArray());
                }
                catch (Exception ex)
                {
                    // Parallel DCU jobs share dcuError and the lock, so error recording and
                    // logging are serialized here.
                    lock (lockObj)
                    {
                        if (logger != null)
                            logger.ToLogError($"ProcessDCU exception: taskId={task.id} dcuId={dcuId} {ex.Message.Replace("{", "").Replace("}", "")}");
                        // Only a "connection was closed" message in the outer or inner exception
                        // leads to a reconnect. The check is made before the increment, so
                        // attempts 0 to 3 retry, giving up to four reconnects; at attempt 4 the
                        // error is recorded.
                        if (ex.Message.Contains("connection was closed") ||
                            (ex.InnerException != null && (ex.InnerException.Message.Contains("connection was closed"))))
                        {
                            if (attempt <= 3)
                            {
                                attempt++;
                                // try reconnect
                                if ((idOnDCU == null))
                                {
                                    // Without a known job id, it takes the highest idondcu stored
                                    // for this DCU. int.MinValue is treated as "none found", and a
                                    // found id is saved through UpdateTaskIdOnDCU.
                                    var tmpIdOnDCU = task.dm.GetNumberNE($"select max(idondcu) from t_MassDCU where idtask={task.id} and iddcu={dcuId}");
                                    if (tmpIdOnDCU != int.MinValue)
                                        idOnDCU = tmpIdOnDCU;
                                    if (idOnDCU != null)
                                        UpdateTaskIdOnDCU(task, dcuId, (int)idOnDCU);
                                }

                                if (idOnDCU == null)
                                {
                                    // A retry is only attempted with a job id. Without one,
                                    // execution falls through and the error is recorded.
                                    logger?.ToLogError($"ProcessDCU error: connection was closed for dcuId={dcuId} taskId={task.id} - Also Id on DCU cannot received");
                                }
                                else
                                {
                                    logger?.ToLogError($"ProcessDCU error: connection was closed for dcuId={dcuId} taskId={task.id} - try to reconnect (attempt={attempt})");
                                    // Restarts from the address lookup, with idOnDCU now set for
                                    // the relay calls.
                                    continue;
                                }
                            }
                            else
                            {
                                logger?.ToLogError($"ProcessDCU error: connection was closed for dcuId={dcuId} taskId={task.id} after {attempt} retries");
                            }
                        }

                        if (task.dcuError == null)
                            task.dcuError = new Dictionary<int, string>();

                        // Replaces any earlier entry, so the last failure message for a DCU is the
                        // one kept.
                        if (task.dcuError.ContainsKey(dcuId))
                            task.dcuError.Remove(dcuId);
                        if (!task.dcuError.ContainsKey(dcuId))
                            task.dcuError.Add(dcuId, ex.Message + " " + ex.InnerException?.Message);
                    }
                }
                // Ends the loop after a successful pass or a recorded error. Only the reconnect
                // path loops.
                break;
            }
        }

        private void btRefresh_Click(object sender, EventArgs e)
        {
            // Passes the selected task's id, taken from column 0, so RefreshTasks can use it to
            // keep the selection.
            var si = (grTasks.CurrentRow != null) ? Convert.ToInt32(grTasks.CurrentRow.Cells[0].Value.ToString()) : (int?)null;
            RefreshTasks(si, false);
            si = (grTasks.CurrentRow != null) ? Convert.ToInt32(grTasks.CurrentRow.Cells[0].Value.ToString()) : (int?)null;
        }

        /// <summary>
        /// The relay state column turns the row's stored data string into a typed object chosen by
        /// the selected task's type, then shows its text and colors it by output_state. The status
        /// column takes its color and display text from the raw status in the hidden mStatusIdx2
        /// column.
        /// </summary>
        private void grMeters_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if ((e.RowIndex >= 0) &&
                (e.ColumnIndex == mRelayStateIdx))
            {
                try
                {
                    // The task type is read from the currently selected row in grTasks, not from
                    // the meter row. If it does not parse, the cell shows "?".
                    if (int.TryParse(grTasks.CurrentRow?.Cells["ftype"].Value.ToString(), out int type))
                    {
                        ClientAPI.cApiObj obj = null;
                        switch ((eTaskType)type)
                        {
                            case eTaskType.SetRelay:
                            case eTaskType.GetRelay:
                                obj = new ClientAPI.cApiDisconnectControl();
                                break;

                            case eTaskType.SetThreshold:
                            case eTaskType.GetThreshold:
                                obj = new ClientAPI.cApiLimiter();
                                break;
                        }

                        if (obj != null)
                        {
                            // Parses the string that ProcessDCU wrote with GetDataString.
                            obj.LoadFromString(grMeters.Rows[e.RowIndex].Cells[mDataIdx].Value?.ToString());

                            if (obj is ClientAPI.cApiDisconnectControl)
                            {
                                var relState = obj as ClientAPI.cApiDisconnectControl;
                                if (type == (int)eTaskType.SetRelay)
                                {
                                    e.Value = relayStateToStr(relState, false);
                                    // connected is shown green and disconnected pink; any other
                                    // output_state keeps the default color.
                                    if (relState.output_state == "connected")
                                        e.CellStyle.BackColor = Color.LightGreen;
                                    else if (relState.output_state == "disconnected")
                                        e.CellStyle.BackColor = Color.LightPink;
                                }
                                else if (type == (int)eTaskType.GetRelay)
                                {
                                    e.Value = relayStateToStr(relState, true);
                                    if (relState.output_state == "connected")
                                        e.CellStyle.BackColor = Color.LightGreen;
                                    else if (relState.output_state == "disconnected")
                                        e.CellStyle.BackColor = Color.LightPink;
                                }
                                else
                                    e.Value = "?";
                            }
                            else if (obj is ClientAPI.cApiLimiter) 
                            {
                                var limState = obj as ClientAPI.cApiLimiter;
                                // For limiter data, only SetThreshold rows are reformatted; any
                                // other type keeps the cell's raw value.
                                if (type == (int)eTaskType.SetThreshold)
                                {
                                    e.Value = limiterStateToStr(limState, false);
                                    if (limState.output_state == "connected")
                                        e.CellStyle.BackColor = Color.LightGreen;
                                    else if (limState.output_state == "disconnected")
                                        e.CellStyle.BackColor = Color.LightPink;
                                }
                            }
                        }
                        else
                            e.Value = "?";
                    }
                    else
                        e.Value = "?";
                }
                catch (Exception)
                {
                }
            }
            else if ((e.RowIndex >= 0) &&
                (e.ColumnIndex == mStatusIdx))
            {
                // completed is green, error is coral, "finished with error" is pink and excluded
                // is gray. Any other or null value keeps the default color, and statusToStr
                // supplies the text.
                var val = grMeters.Rows[e.RowIndex].Cells[mStatusIdx2].Value;
                if ((val != null) && (val.ToString() == "completed"))
                    e.CellStyle.BackColor = Color.LightGreen;
                else if ((val != null) && (val.ToString() == "error"))
                    e.CellStyle.BackColor = Color.LightCoral;
                else if ((val != null) && (val.ToString() == "finished with error"))
                    e.CellStyle.BackColor = Color.LightPink;
                else if ((val != null) && (val.ToString() == "excluded"))
                    e.CellStyle.BackColor = Color.LightGray;

                e.Value = statusToStr(val);
            }
        }

        /// <summary>
        /// Shows task type text and task state text, and colors the whole row by state. A row that
        /// is InProcess or Confirmed but has no running thread shows needRestartStr and turns gray.
        /// </summary>
        private void grTasks_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0)
                return;

            if (e.ColumnIndex == taskTypeIdx)
            {
                e.Value = taskTypeToStr(grTasks.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            }
            else if (e.ColumnIndex == taskStateIdx)
            {
                if (int.TryParse(grTasks.Rows[e.RowIndex].Cells[e.ColumnIndex].Value?.ToString(), out int state))
                {
                    bool needRestart = false;
                    switch ((eTaskState)state)
                    {
                        case eTaskState.InProcess:
                        case eTaskState.Confirmed:
                            // Column 0 holds the task id, which isTaskRunning looks up.
                            if (!isTaskRunning(grTasks.Rows[e.RowIndex].Cells[0].Value))
                            {
                                needRestart = true;
                                e.Value = needRestartStr;
                            }
                            else
                                e.Value = taskStateToStr((eTaskState)state);
                            break;

                        default:
                            e.Value = taskStateToStr((eTaskState)state);
                            break;
                    }


                    switch ((eTaskState)state)
                    {
                        case eTaskState.Done:
                            {
                                // A Done row whose fProc is below 100 gets a slightly darker green
                                // (ChangeBrightness with 0.9). A row at 100 or with an unparsable
                                // fProc gets plain light green.
                                if (float.TryParse(grTasks.Rows[e.RowIndex].Cells["fProc"].Value?.ToString(), out float proc))
                                {
                                    if (proc >= 100)
                                        grTasks.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightGreen;
                                    else
                                        grTasks.Rows[e.RowIndex].DefaultCellStyle.BackColor = ChangeBrightness(Color.LightGreen, 0.9F);
                                }
                                else
                                    grTasks.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightGreen;
                            }
                            break;
                        case eTaskState.DoneWithError:
                            grTasks.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightCoral;
                            break;
                        case eTaskState.InProcess:
                            if (!needRestart)
                                grTasks.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightYellow;
                            else
                                grTasks.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightGray;
                            break;
                        case eTaskState.Confirmed:
                            if (needRestart)
                                grTasks.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightGray;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Called from worker threads and from the UI. It marshals itself onto the UI thread with
        /// Invoke, which blocks the caller until done, and updates the row whose column 0 equals
        /// task.id. The defaults None, null and false leave that field unchanged.
        /// </summary>
        private void UpdateDataInTaskGrid(cMassTask task, eTaskState state = eTaskState.None, string info = null, bool dtDone = false)
        {
            // The handle check comes before Invoke, which requires a created handle. An update
            // arriving while the form is closing is dropped.
            if ((grTasks == null) || (grTasks.IsDisposed) || (!grTasks.IsHandleCreated))
            {
                return;
            }
            try
            {
                if (grTasks.InvokeRequired)
                {
                    this.grTasks.Invoke(new MethodInvoker(delegate
                    {
                        UpdateDataInTaskGrid(task, state, info, dtDone);
                    }));
                    return;
                }
                if (task == null)
                    return;
                foreach (DataGridViewRow r in this.grTasks.Rows)
                {
                    // The unboxing cast requires column 0 to hold an int. Any exception is
                    // swallowed by the empty catch below.
                    if ((int)r.Cells[0].Value == task.id)
                    {
                        if (state != eTaskState.None)
                            r.Cells["fTaskState"].Value = (int)state;
                        if (info != null)
                            r.Cells["fInfo"].Value = info;
                        if (dtDone)
                            r.Cells["fdtDone"].Value = DateTime.Now;
                        // Repaints the grid so that CellFormatting reapplies the state colors to
                        // the changed row.
                        grTasks.Refresh();
                        break;
                    }
                }
            }
            catch { }
        }
    }
}
