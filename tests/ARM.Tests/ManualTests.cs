/*
 * Integration tests that run MainW's manual consumption entry, Recalc's meter fill and the
 * mass-operation task dialogs against a live PostgreSQL database, reaching private members through
 * reflection. Sql and Value open a fresh Npgsql connection on each call. Db points the static
 * MainVar settings at the same database and installs a connected DM as MainVar.localDM, so every
 * test calls it before touching application code. Point and MassSetup delete and recreate fixed
 * ids, so reruns start from known rows; each test then checks the resulting tables with SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Npgsql;
using Xunit;

namespace ARM.Tests
{
    /// <summary>ecManual (004): consumption saved by MainW with its recalculation, and the mass operations engine run against the DCU stand-in.</summary>
    public class ManualTests
    {
        /// <summary>
        /// Built once from TreeDb; the helpers use it and Db copies it into MainVar.ConStr, so test
        /// SQL and application code hit the same database.
        /// </summary>
        static readonly string ConStr = TreeDb.ConStr(TreeDb.Db);

        /// <summary>
        /// Runs the statements in order on one connection with no transaction: if one throws, those
        /// before it stay applied and the rest never run.
        /// </summary>
        static void Sql(params string[] sql)
        {
            using (var c = new NpgsqlConnection(ConStr))
            {
                c.Open();
                foreach (var s in sql)
                    using (var cmd = new NpgsqlCommand(s, c)) cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the first column of the first row through ExecuteScalar. count(*) comes back as
        /// a long (hence 48L), and a SQL null comes back as DBNull, which the wait loop in the
        /// check-again test relies on.
        /// </summary>
        static object Value(string sql)
        {
            using (var c = new NpgsqlConnection(ConStr))
            {
                c.Open();
                using (var cmd = new NpgsqlCommand(sql, c)) return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Sets static MainVar globals read by later application calls, so tests share this state;
        /// the Connect result is asserted so a bad connection fails here and not deep inside a
        /// call.
        /// </summary>
        static DM Db()
        {
            MainVar.cDB_TYPE = "PG";
            MainVar.ConStr = ConStr;
            MainVar.UserInfo.userId = -1;
            var dm = MainVar.localDM = new DM();
            Assert.True(dm.Connect(ConStr));
            return dm;
        }

        /// <summary>
        /// Looks up only non-public methods, instance or static, by name; an overloaded name makes
        /// GetMethod throw, and exceptions from the callee arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(o, args);
        }

        /// <summary>
        /// Reads a public or non-public instance field and casts it to T; used to reach the
        /// dialogs' controls.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);
        }

        /// <summary>A point with a 30-minute meter whose reading the day before is 1000.</summary>
        static void Point(int id, DateTime day, bool withMeter = true)
        {
            // Child rows are deleted before the t_fiders row, and the sp_grcom row with id 30 is
            // inserted only when missing, so reruns and other tests can share it. The reading
            // inserted is dated the day before the test day, direction 1, value 1000.
            Sql($"delete from d_gr where idfiders={id}", $"delete from d_gr30 where idfiders={id}", $"delete from d_autoread where idfiders={id}",
                $"delete from t_schet where idfiders={id}", $"delete from t_fiders where idfiders={id}",
                "insert into sp_grcom (idgrcom, value) select 30, 30 where not exists (select 1 from sp_grcom where idgrcom=30)",
                $"insert into t_fiders (idfiders, namefider) values ({id}, 'point {id}')",
                $"insert into d_autoread (idfiders, dt, dr, zn1, rcode) values ({id}, '{day.AddDays(-1):yyyy-MM-dd}', 1, 1000, 100)");
            // The meter's idgrcom 30 refers to the sp_grcom row ensured above.
            if (withMeter)
                Sql($"insert into t_schet (idschet, idfiders, idtypeschet, idgrcom, dt_start) values ({id}, {id}, 1, 30, '2000-01-01')");
        }

        /// <summary>
        /// MainW is built without a dm, so its private dm field is set first. The private
        /// SaveConsumption runs for one day, from day to day+1, and returns a message that the
        /// tests expect to be empty on success.
        /// </summary>
        static string SaveConsumption(MainW w, DM dm, DateTime day, int id, double val)
        {
            typeof(MainW).GetField("dm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(w, dm);
            return (string)Call(w, "SaveConsumption", dm, day, day.AddDays(1), id, 1, 0, "-1", val, true, false);
        }

        [Fact]
        public void SavedConsumptionFillsTheProfileAndTheNextReading()
        {
            var dm = Db();
            var day = DateTime.Today.AddDays(-10);
            Point(9101, day);
            using (var w = new MainW())
                Assert.Equal("", SaveConsumption(w, dm, day, 9101, 48));
            // One day of 30-minute intervals gives 24 × 2 = 48 rows in d_gr.
            Assert.Equal(48L, Value("select count(*) from d_gr where idfiders=9101 and dr=1"));
            Assert.Equal(48.0, Convert.ToDouble(Value("select sum(val) from d_gr30 where idfiders=9101 and dr=1")), 6);
            // The next day's reading is the previous reading plus the saved amount: 1000 + 48 =
            // 1048.
            Assert.Equal(1048.0, Convert.ToDouble(Value($"select zn1 from d_autoread where idfiders=9101 and dr=1 and dt='{day.AddDays(1):yyyy-MM-dd}'")), 6);
        }

        [Fact]
        public void PointWithoutMeterGetsNoReadingsRebuilt()
        {
            var dm = Db();
            var day = DateTime.Today.AddDays(-10);
            Point(9102, day, false);
            using (var w = new MainW())
                Assert.Equal("", SaveConsumption(w, dm, day, 9102, 24));
            // Only readings from the test day on are counted; the reading Point inserts the day
            // before stays out of the count.
            Assert.Equal(0L, Value("select count(*) from d_autoread where idfiders=9102 and dt>='" + day.ToString("yyyy-MM-dd") + "'"));
        }

        /// <summary>Imported values go to the point of their code; calculated points sharing a code are told apart by direction.</summary>
        [Fact]
        public void ImportMatchesCalculatedPointsByDirection()
        {
            var dm = Db();
            var day = DateTime.Today.AddDays(-20);
            Point(9401, day);
            Point(9402, day);
            // Installs a logger in the static Program.Logger field, writing manual-test.log in the
            // temp folder, before the import runs.
            typeof(MainW).Assembly.GetType("ARM.Program").GetField("Logger").SetValue(null, new ecLogger(Path.GetTempPath(), "manual-test.log", MsgType.MSG));
            // Both points share the code CALC and differ only by direction, so the Dr = 2 values
            // must go to 9402 alone.
            var fiders = new List<FiderInfo> { new FiderInfo { FiderId = 9401, FindValue = "CALC", FiderDr = 1, IsCalcData = true },
                new FiderInfo { FiderId = 9402, FindValue = "CALC", FiderDr = 2, IsCalcData = true } };
            // two days for the same point: each day's profile is rebuilt
            var vals = new List<ImportVal> { new ImportVal { FindValue = "CALC", Dr = 2, DtBegin = day, DtEnd = day, Val = 12 },
                new ImportVal { FindValue = "CALC", Dr = 2, DtBegin = day.AddDays(1), DtEnd = day.AddDays(1), Val = 7 } };
            using (var w = new MainW())
            {
                typeof(MainW).GetField("dm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(w, dm);
                // ImportConsumption returns a list of messages; an empty list means every value
                // was placed.
                Assert.Empty((List<string>)Call(w, "ImportConsumption", vals, 0, 2, fiders, 0, "-1", 0));
            }
            // Nothing lands on the direction-1 point that shares the code.
            Assert.Equal(0L, Value("select count(*) from d_gr where idfiders=9401"));
            // Each day's profile holds that day's value: 12 before day+1 and 7 from day+1 on.
            Assert.Equal(12.0, Convert.ToDouble(Value($"select sum(val) from d_gr30 where idfiders=9402 and dr=2 and dt<'{day.AddDays(1):yyyy-MM-dd}'")), 6);
            Assert.Equal(7.0, Convert.ToDouble(Value($"select sum(val) from d_gr30 where idfiders=9402 and dr=2 and dt>='{day.AddDays(1):yyyy-MM-dd}'")), 6);
        }

        [Fact]
        public void MeterReadIntervalsStayUnlessEditIsAllowed()
        {
            var dm = Db();
            var day = DateTime.Today.AddDays(-10);
            Point(9103, day);
            // One interval, 00:00 on the test day, already holds 10 before the fill runs.
            Sql($"insert into d_gr (idfiders, dt, ind, val, rcode, dr, h25) values (9103, '{day:yyyy-MM-dd} 00:00', 1, 10, 100, 1, 0)");
            // FillMeterData returns the SQL statements it would run. With the flag before the
            // final 3 false, the existing interval is kept, leaving 47 of the 48 intervals to
            // fill.
            var kept = (System.Collections.ArrayList)Recalc.FillMeterData(dm, 9103, 9103, 1, 0, "-1", day, day.AddDays(1), 57, MainVar.Rcode.HandEditedValue, false, false, 3);
            Assert.Equal(47, kept.Count);
            // The returned statements are written through the same DM.
            dm.ExecSQL((string[])kept.ToArray(typeof(string)));
            Assert.Equal(10.0, Convert.ToDouble(Value($"select val from d_gr where idfiders=9103 and dt='{day:yyyy-MM-dd} 00:00'")));
            // The total still comes to 57: the kept 10 plus 47 spread over the remaining
            // intervals, 1.0 each.
            Assert.Equal(57.0, Convert.ToDouble(Value("select sum(val) from d_gr where idfiders=9103")), 6);
            // With that flag true, the existing interval is rebuilt as well, so all 48 intervals
            // get a statement.
            Assert.Equal(48, ((System.Collections.ArrayList)Recalc.FillMeterData(dm, 9103, 9103, 1, 0, "-1", day, day.AddDays(1), 57, MainVar.Rcode.HandEditedValue, false, true, 3)).Count);
        }

        /// <summary>
        /// Meters 9201-9204 (EIC9201...) on DCUs 9211 (port 9441, holds LN9201 and LN9202), 9212 (port 9442,
        /// holds only LN9299) and 9213 (port 9443, no device there); earlier tasks of this name are removed.
        /// </summary>
        static DM MassSetup(string name)
        {
            // Device list in the temp folder: port 9441 holds LN9201 and LN9202, port 9442 holds
            // only LN9299, and port 9443 has no entry. The environment variable is process-wide.
            var devices = Path.Combine(Path.GetTempPath(), "arm_dcu.devices");
            File.WriteAllLines(devices, new[] { "https://127.0.0.1:9441 LN9201 connected", "https://127.0.0.1:9441 LN9202 connected", "https://127.0.0.1:9442 LN9299 connected" });
            Environment.SetEnvironmentVariable("CLIENTAPI_DEVICES", devices);
            var dm = Db();
            // Meter and DCU rows of earlier tasks with this name go before their t_masstasks rows.
            var setup = new List<string> { $"delete from t_massfiders where idtask in (select idtask from t_masstasks where name='{name}')",
                $"delete from t_massdcu where idtask in (select idtask from t_masstasks where name='{name}')", $"delete from t_masstasks where name='{name}'" };
            // Ids above 9210 are the DCUs and get meter type 143; the four meters get type 1.
            foreach (var id in new[] { 9201, 9202, 9203, 9204, 9211, 9212, 9213 })
                setup.AddRange(new[] { $"delete from t_fiders where idfiders={id}", $"delete from t_schet where idfiders={id}", $"delete from t_schetparam where idschet={id}",
                    $"delete from t_fiderlink where idslave={id}", $"delete from t_portdescr where idfiders={id}", $"delete from t_ports where idports={id}",
                    $"insert into t_fiders (idfiders, namefider, eiccode) values ({id}, 'm{id}', 'EIC{id}')",
                    $"insert into t_schet (idschet, idfiders, idtypeschet) values ({id}, {id}, {(id > 9210 ? 143 : 1)})" });
            // Links: 9201 and 9202 to DCU 9211, 9203 (9203 + 9) to 9212, 9204 to 9213; each
            // meter's LN parameter is LN plus its id.
            foreach (var id in new[] { 9201, 9202, 9203, 9204 })
                setup.AddRange(new[] { $"insert into t_schetparam (idschet, paramname, val) values ({id}, 'LN', 'LN{id}')", $"insert into t_fiderlink (idmaster, idslave) values ({(id < 9203 ? 9211 : id + 9)}, {id})" });
            // Port is id − 9211 + 9441, so 9211, 9212 and 9213 map to 9441, 9442 and 9443.
            foreach (var id in new[] { 9211, 9212, 9213 })
                setup.AddRange(new[] { $"insert into t_ports (idports, ipadres, ipport, readtm) values ({id}, '127.0.0.1', {id - 9211 + 9441}, 10)", $"insert into t_portdescr (idports, idfiders) values ({id}, {id})" });
            Sql(setup.ToArray());
            return dm;
        }

        /// <summary>
        /// Fills the dialog's controls for a relay-off task and invokes the private OK handler. The
        /// form is returned because GetTask is null when the list was refused.
        /// </summary>
        static TaskF NewTask(DM dm, string name, string eics)
        {
            var f = new TaskF(dm, -1, null);
            Field<TextBox>(f, "edName").Text = name;
            Field<ComboBox>(f, "cbType").SelectedValue = eTaskType.SetRelay;
            Field<ComboBox>(f, "cbRelay").SelectedItem = "disconnected";
            Field<TextBox>(f, "edEic").Text = eics;
            Call(f, "btOk_Click", null, EventArgs.Empty);
            return f;
        }

        /// <summary>
        /// A task over four meters on three DCUs: the relays of the meters the DCUs hold are switched
        /// off; the meter its DCU does not hold, and the meter of the DCU that refuses the connection,
        /// end in error and are offered for a new task. The dialog first refuses a list with an unknown
        /// EIC, writing nothing, and saves the corrected list as a new task.
        /// </summary>
        [Fact]
        public void MassTaskSwitchesRelaysThroughTheDcus()
        {
            var dm = MassSetup("relay test");
            bool service = MainVar.isService;
            // The row count before the refused attempt proves the refusal writes nothing.
            var rows = Value("select count(*) from t_massfiders");
            MainVar.isService = true; // no message box for the refusal
            var f = NewTask(dm, "relay test", "EIC9201, EIC999");
            MainVar.isService = service;
            // EIC999 matches no meter, so no task is made.
            Assert.Null(f.GetTask());
            Assert.Equal(rows, Value("select count(*) from t_massfiders"));
            // The same dialog is reused; the corrected list saves a new task.
            Field<TextBox>(f, "edEic").Text = "EIC9201, EIC9202, EIC9203, EIC9204";
            Call(f, "btOk_Click", null, EventArgs.Empty);
            var task = f.GetTask();
            Assert.NotNull(task);

            using (var mf = new MassOperationsF(dm))
            {
                mf.Show();
                // RunMassTask gets a task wired by hand: the DM, the DCU list from the private
                // getDCUList and the private UpdateProgressGrid as progress callback.
                task.dm = dm;
                task.dcuList = (List<cMassDCU>)Call(mf, "getDCUList", task.id, true);
                task.updateProgressFunc = (Action<cMassTask, int?, int?, float>)Delegate.CreateDelegate(typeof(Action<cMassTask, int?, int?, float>), mf, "UpdateProgressGrid");
                // One entry per DCU: 9211, 9212 and 9213.
                Assert.Equal(3, task.dcuList.Count);
                Call(mf, "RunMassTask", task);
                // Pumps messages for up to 30 s until the task is done and its thread exists and
                // has ended; a null thread keeps the loop going until the timeout.
                for (var t0 = DateTime.Now; !(task.done && task.thread?.IsAlive == false) && DateTime.Now - t0 < TimeSpan.FromSeconds(30);)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.True(task.done);
            }
            // 9213 is the DCU on port 9443, which has no device entry.
            Assert.Equal((int)eTaskState.DoneWithError, Convert.ToInt32(Value($"select state from t_masstasks where idtask={task.id}")));
            Assert.Equal((int)eTaskState.DoneWithError, Convert.ToInt32(Value($"select state from t_massdcu where idtask={task.id} and iddcu=9213")));
            // DCU 9212 ends Done even though its meter 9203 ends in error, because LN9203 is not
            // among the devices it holds.
            Assert.Equal((int)eTaskState.Done, Convert.ToInt32(Value($"select state from t_massdcu where idtask={task.id} and iddcu=9212")));
            Assert.Equal("completed", Value($"select status from t_massfiders where idtask={task.id} and idf=9201"));
            Assert.Equal("completed", Value($"select status from t_massfiders where idtask={task.id} and idf=9202"));
            Assert.Equal("error", Value($"select status from t_massfiders where idtask={task.id} and idf=9203"));
            Assert.Equal("error", Value($"select status from t_massfiders where idtask={task.id} and idf=9204"));
            // procdone comes back as a decimal, hence 100m.
            Assert.Equal(100m, Value($"select procdone from t_massdcu where idtask={task.id} and iddcu=9211"));
            Assert.Contains("\"disconnected\"", (string)Value($"select data from t_massfiders where idtask={task.id} and idf=9201"));
            // The meters in error come back as a comma-joined EIC list with no spaces.
            Assert.Equal("EIC9203,EIC9204", TaskF.getNotProcessedEicList(dm, task.id, true));
        }

        /// <summary>
        /// A task a DCU refused is offered as "check again" (the confirm button with Tag 1); once the
        /// DCU answers, only that DCU gets the task again and the task ends done.
        /// </summary>
        [Fact]
        public void CheckAgainResendsTheTaskOnlyToTheDcuThatFailed()
        {
            var dm = MassSetup("recheck test");
            int id = NewTask(dm, "recheck test", "EIC9201, EIC9204").GetTask().id;
            // A confirm that opens a modal MessageBoxForm keeps a message loop running, so this
            // timer's tick can press its accept button.
            var yes = new System.Windows.Forms.Timer { Interval = 100 };
            yes.Tick += (s, e) =>
            {
                foreach (Form m in Application.OpenForms)
                    if (m.GetType().Name == "MessageBoxForm")
                    {
                        m.AcceptButton?.PerformClick();
                        break;
                    }
            };
            using (var mf = new MassOperationsF(dm))
            {
                mf.Show();
                var confirm = Field<ToolStripButton>(mf, "btConfirm");
                Action confirmAndWait = () =>
                {
                    // Selects the task in the list before the confirm button is clicked.
                    Call(mf, "RefreshTasks", (int?)id, false);
                    yes.Start();
                    confirm.PerformClick();
                    yes.Stop();
                    // Waits up to 30 s until dtdone is no longer DBNull, then pumps messages for 2
                    // s more before the asserts.
                    for (var t0 = DateTime.Now; DateTime.Now - t0 < TimeSpan.FromSeconds(30) && Value($"select dtdone from t_masstasks where idtask={id}") is DBNull;)
                        Application.DoEvents();
                    for (var t0 = DateTime.Now; DateTime.Now - t0 < TimeSpan.FromSeconds(2);)
                        Application.DoEvents();
                };
                confirmAndWait();
                Assert.Equal((int)eTaskState.DoneWithError, Convert.ToInt32(Value($"select state from t_masstasks where idtask={id}")));
                // The job id on DCU 9211 is kept to show later that the check-again run does not
                // resend to it.
                var firstJob = Value($"select idondcu from t_massdcu where idtask={id} and iddcu=9211");

                // Port 9442 has a device entry, so DCU 9213 now answers, but it holds only LN9299.
                Sql("update t_ports set ipport=9442 where idports=9213");
                Call(mf, "RefreshTasks", (int?)id, false);
                // After refreshing, the task that ended with an error puts the confirm button in
                // check-again mode, Tag 1.
                Assert.Equal(1, confirm.Tag);
                confirmAndWait();
                Assert.Equal(firstJob, Value($"select idondcu from t_massdcu where idtask={id} and iddcu=9211"));
            }
            Assert.Equal((int)eTaskState.Done, Convert.ToInt32(Value($"select state from t_masstasks where idtask={id}")));
            Assert.Equal((int)eTaskState.Done, Convert.ToInt32(Value($"select state from t_massdcu where idtask={id} and iddcu=9213")));
            // The task ends Done even though LN9204 is still not on that DCU; the meter keeps this
            // error text.
            Assert.Equal("Meter is not found on DCU", Value($"select error from t_massfiders where idtask={id} and idf=9204"));
        }
    }
}
