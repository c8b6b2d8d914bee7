/*
 * Opens three dialogs, the graph viewer, the archive builder and the balance report, each on a
 * database made for that test from the schema. It reaches their private fields and handlers
 * through reflection. Field initialisers capture the core's globals and Config values as found.
 * UseNewDb points them at a new database named after the test and the process id. Dispose
 * disconnects, clears the Npgsql pools, drops that database with FORCE and puts every captured
 * value back, so later tests in other classes see the globals as before. A timer answers the
 * message boxes the archive builder opens.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// The three dialogs (001 fViewGr, 002 MakeArcBaseF, 003 AccZvitBForm) on a database of their
    /// own, loaded from 005_ARM/db/schema.sql.
    /// </summary>
    public class DialogTests : IDisposable
    {
        // The core's globals as other tests left them; each test here points them at its own database.
        readonly string conStr = MainVar.ConStr, confFile = MainVar.cConfFileName, server = Config.Instance.Server,
            dataBase = Config.Instance.DataBase, userName = Config.Instance.UserName, password = Config.Instance.Password;
        /// <summary>
        /// xUnit makes a new instance for each test, so these initialisers capture the state at the
        /// start of every test.
        /// </summary>
        readonly DM localDM = MainVar.localDM;
        readonly int dbPort = MainVar.DbPort;

        /// <summary>
        /// Name of the database this test created, or null if it made none; Dispose drops it only
        /// when set.
        /// </summary>
        string db;

        public void Dispose()
        {
            // Only a DM this test made is disconnected; the shared one captured at start is left
            // as it was.
            if (MainVar.localDM != localDM) MainVar.localDM.Disconnect();
            // Connections left in the pool would keep the database in use; clearing them, together
            // with FORCE, lets DROP DATABASE go through.
            Npgsql.NpgsqlConnection.ClearAllPools();
            if (db != null) TreeDb.Psql("postgres", "-c \"DROP DATABASE IF EXISTS " + db + " WITH (FORCE)\"");
            MainVar.ConStr = conStr;
            MainVar.cConfFileName = confFile;
            MainVar.localDM = localDM;
            MainVar.DbPort = dbPort;
            // The archive check in MakeArcBaseF sets ExistsArcBase to true, so it is put back to
            // false for later tests.
            MainVar.ExistsArcBase = false;
            Config.Instance.Server = server;
            Config.Instance.DataBase = dataBase;
            Config.Instance.UserName = userName;
            Config.Instance.Password = password;
        }

        /// <summary>Creates a database of this run from the schema and points the core at it.</summary>
        DM UseNewDb(string name)
        {
            // The process id suffix keeps two runs on one server apart, e.g. arm_dialogs_001_4242.
            db = name + "_" + Process.GetCurrentProcess().Id;
            TreeDb.NewDb(db);
            // Settings go to a temp file, so anything the dialogs save lands there.
            MainVar.cConfFileName = Path.Combine(Path.GetTempPath(), "dialog-tests.cfg");
            Config.Instance.Server = TreeDb.Host;
            Config.Instance.DataBase = db;
            Config.Instance.UserName = TreeDb.User;
            Config.Instance.Password = TreeDb.Pwd;
            Config.Instance.DB_TYPE = MainVar.cDB_TYPE = "PG";
            // Archive server and database are cleared, so no archive settings from earlier tests
            // carry over.
            Config.Instance.arcServer = Config.Instance.arcDataBase = "";
            MainVar.DbPort = int.Parse(TreeDb.Port);
            MainVar.ConStr = TreeDb.ConStr(db);
            MainVar.localDM = new DM();
            // The test stops here if the new database cannot be reached, before any dialog opens.
            Assert.True(MainVar.localDM.Connect());
            return MainVar.localDM;
        }

        static T Get<T>(object o, string name)
        {
            // Reads a field by name, public or private, which is how the designer's controls are
            // reached; a wrong name makes GetField return null and the call throw
            // NullReferenceException.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        static void Call(object o, string name, params object[] args)
        {
            // Invokes a private instance handler; an exception raised inside it arrives wrapped in
            // TargetInvocationException.
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }

        /// <summary>Answers "Yes" to every message box the code opens while it runs.</summary>
        static Timer AnswerYes()
        {
            // Every 300 ms each modal form then open gets DialogResult Yes, which closes it;
            // ToList copies OpenForms first so the loop does not walk the collection while forms
            // close. The caller stops it by disposing the timer.
            Timer t = new Timer { Interval = 300 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    f.DialogResult = DialogResult.Yes;
            };
            t.Start();
            return t;
        }

        [Fact]
        public void FViewGr_PeriodPanelFollowsDataTypeAndPeriod()
        {
            DM dm = UseNewDb("arm_dialogs_001");
            // One TYPESOURCE entry and one d_gr reading of feeder 9101 on 2024-03-05 give the form
            // data to show.
            dm.ExecCommand("insert into sp_list (denom, val, name_param) values ('TYPESOURCE', '1', 'ASKUE')");
            dm.ExecCommand("insert into d_gr (idfiders, dt, ind, val, dr, h25) values (9101, '2024-03-05 10:00', 20, 1.5, 1, 0)");
            using (fViewGr f = new fViewGr(dm, "9101", 2))
            {
                f.Show();
                // With this data the consumption radio button carries the cVolume text and the
                // period panel panDS is shown.
                Assert.Equal(Properties.CommonResource.cVolume, Get<RadioButton>(f, "rbPotr").Text);
                Assert.True(Get<Control>(f, "panDS").Visible);

                // SutType 1: setting 10 Feb 2024 snaps the start to the 1st and the end to the
                // 29th, 2024 being a leap year, and the end picker is locked.
                f.SutType = 1;
                var dtBeg = Get<DateTimePicker>(f, "dtSutBeg");
                var dtEnd = Get<DateTimePicker>(f, "dtSutEnd");
                dtBeg.Value = new DateTime(2024, 2, 10);
                Assert.Equal(new DateTime(2024, 2, 1), dtBeg.Value);
                Assert.Equal(new DateTime(2024, 2, 29), dtEnd.Value);
                Assert.False(dtEnd.Enabled);

                // SutType 3: both pickers move to 2024-03-05, the date of the d_gr row inserted
                // above.
                f.SutType = 3;
                Assert.Equal(new DateTime(2024, 3, 5), dtBeg.Value);
                Assert.Equal(new DateTime(2024, 3, 5), dtEnd.Value);

                // SutType 4 hides the pickers and shows the btDateSet button.
                f.SutType = 4;
                Assert.True(Get<Control>(f, "btDateSet").Visible);
                Assert.False(dtBeg.Visible);
            }
        }

        [Fact]
        public void MakeArcBaseF_SplitsTablesAtTheDateInTheSameDatabase()
        {
            DM dm = UseNewDb("arm_dialogs_002");
            // One row before and one after the 2024-01-01 split date used below.
            dm.ExecCommand("insert into d_gr (idfiders, dt, ind, val, dr, h25) values (1, '2023-06-01', 1, 1, 1, 0), (1, '2024-06-01', 1, 2, 1, 0)");
            MainVar.ExistsArcBase = false;
            // A logger writing into the temp folder is set before the dialog is made.
            calriVex.Program.Logger = new ecLogger(Path.GetTempPath(), "calriVex.log", MsgType.MSG, IntPtr.Zero, null);
            using (MakeArcBaseF f = new MakeArcBaseF())
            using (Timer yes = AnswerYes())
            {
                f.Show();
                Get<Control>(f, "edPwd").Text = TreeDb.Pwd;
                Get<DateTimePicker>(f, "edArcDate").Value = new DateTime(2024, 1, 1);
                // The connection check must enable panCreateUpdate; if it does not, the log text
                // becomes the failure message.
                Call(f, "btCheckConnect_Click", null, EventArgs.Empty);
                Assert.True(Get<Control>(f, "panCreateUpdate").Enabled, Get<Control>(f, "txtLog").Text);
                // The create handler is given its own button as sender.
                Call(f, "btCreateUpdate_Click", Get<Control>(f, "btCreateUpdate"), EventArgs.Empty);
                string log = Get<Control>(f, "txtLog").Text;
                // After the split d_gr still shows both rows through its two child tables: the
                // 2023 row in d_gr_arc and the 2024 row in d_gr_oper, as the pg_inherits count of
                // 2 confirms; the last archive date is then read back in MainVar.cDT format.
                Assert.True(dm.GetNumber("select count(*) from d_gr_arc where dt < '2024-01-01'") == 1, log);
                Assert.Equal(0, dm.GetNumber("select count(*) from d_gr_arc where dt >= '2024-01-01'"));
                Assert.Equal(1, dm.GetNumber("select count(*) from d_gr_oper where dt >= '2024-01-01'"));
                Assert.Equal(2, dm.GetNumber("select count(*) from d_gr"));
                Assert.Equal(2, dm.GetNumber("select count(*) from pg_inherits where inhparent = 'd_gr'::regclass"));
                Assert.Equal(new DateTime(2024, 1, 1).ToString(MainVar.cDT), MainVar.GetLastArcDate(dm));
                // a second check finds the archive: it is not offered for creation again
                string conStr = MainVar.ConStr;
                Call(f, "btCheckConnect_Click", null, EventArgs.Empty);
                Assert.True(MainVar.ExistsArcBase);
                Assert.False(Get<Control>(f, "panCreateUpdate").Enabled);
                Assert.Equal(conStr, MainVar.ConStr);
            }
        }

        [Fact]
        public void AccZvitBForm_ReportsTheBalanceOfALine()
        {
            DM dm = UseNewDb("arm_dialogs_003");
            // Tree: balance 9001, district 9002, object 9003 and panel 9004 with line Л-1 (feeder
            // 9101) and bus КТП-1 fed by 9102, which t_switchktp puts under Л-1; panel 9008 holds
            // Л-2 (9103) and Л-3 (9104, no meter). Л-2's meter 9203 ends at noon on the 15th,
            // where 9204 starts. Worked numbers: Л-1 in 1500-1000=500 on dr 1, out 80-50=30 on dr
            // 2, КТП-1 500-100=400.
            dm.ExecCommand(@"insert into t_conftree (idnode, typedenom, nodename, objref, parentref, etype) values
 (9001, 'BALANCE04', 'Баланс', 0, 0, 1), (9002, 'REM', 'РЕМ', 0, 9001, 1), (9003, 'OBJECT', 'ПС-1', 0, 9002, 1),
 (9004, 'PL', 'РП 0,4', 0, 9003, 1), (9005, 'LINK', 'Л-1', 9101, 9004, 1), (9006, 'SHINA_KTP', 'КТП-1', 0, 9004, 1),
 (9007, 'FIDER', 'КТП-1 ввід', 9102, 9006, 1), (9008, 'PL', 'РП 0,4 №2', 0, 9003, 1), (9009, 'LINK', 'Л-2', 9103, 9008, 1), (9010, 'LINK', 'Л-3', 9104, 9008, 1);
insert into t_fiders (idfiders, namefider) values (9101, 'Л-1'), (9102, 'КТП-1 ввід'), (9103, 'Л-2'), (9104, 'Л-3');
insert into t_schet (idschet, idfiders, serial, dt_start, dt_end) values (9201, 9101, 111, '2020-01-01', null), (9202, 9102, 222, '2020-01-01', null),
 (9203, 9103, 333, '2020-01-01', '2024-01-15 12:00'), (9204, 9103, 444, '2024-01-15 12:00', null);
insert into d_autoread (idfiders, dt, zn1, dr) values (9101, '2024-01-01', 1000, 1), (9101, '2024-02-01', 1500, 1),
 (9101, '2024-01-01', 50, 2), (9101, '2024-02-01', 80, 2), (9102, '2024-01-01', 100, 1), (9102, '2024-02-01', 500, 1),
 (9103, '2024-01-01', 1000, 1), (9103, '2024-01-15 11:00', 1200, 1), (9103, '2024-01-15 12:00', 0, 1), (9103, '2024-01-31 12:00', 300, 1);
insert into t_fidersparam (idfiders, paramname, val) values (9101, 'CALC_DR_IN', '1'), (9101, 'CALC_DR_OUT', '2');
insert into t_switchktp (idktp, idfider, dt) values (9006, 9101, '2020-01-01');
insert into sp_typenode (typedenom, idtype, typename, parenttype) values
 ('BALANCE04', 20, '0.4 kV balance', ' 0 '), ('REM', 21, 'District', ' 20 '), ('PL', 22, '0.4 kV panel', ' 1 '), ('SHINA_KTP', 23, 'Substation bus', ' 4 5 ')");
            using (AccZvitBForm f = new AccZvitBForm())
            {
                f.Show();
                TreeControl tree = Get<TreeControl>(f, "Tree");
                // Find searches every level, so node 9005, line Л-1, is selected as the line to
                // report on.
                tree.SelectedNode = tree.Nodes.Find("9005", true).Single();
                Get<DateTimePicker>(f, "dtBeg").Value = new DateTime(2024, 1, 1);
                Get<DateTimePicker>(f, "dtEnd").Value = new DateTime(2024, 1, 31);
                Call(f, "btRefresh_Click", null, EventArgs.Empty);
                DataGridView grd = Get<DataGridView>(f, "grdZ");
                // As the assertions read them, col102 holds the line name, col103 the substation,
                // col105 the meter serial, col109 the consumption, and col112 the difference with
                // col111 its share in percent.
                DataGridViewRow line = grd.Rows.Cast<DataGridViewRow>().First(r => "Л-1".Equals(r.Cells["col102"].Value));
                // in 500 - out 30 - substations 400 = 70, 14 % of the input
                Assert.Equal("70", line.Cells["col112"].Value);
                // 14 is 70 / 500 * 100.
                Assert.Equal("14", line.Cells["col111"].Value);
                Assert.Contains(grd.Rows.Cast<DataGridViewRow>(), r => "КТП-1".Equals(r.Cells["col103"].Value) && "400".Equals(r.Cells["col109"].Value));
                // Л-2's meter was replaced on the 15th at noon (Л-3 beside it has none): each meter
                // counts from its own start to its own end, the new one to the end of the 31st.
                Assert.Equal("200", grd.Rows.Cast<DataGridViewRow>().First(r => "333".Equals(r.Cells["col105"].Value)).Cells["col109"].Value);
                // The old meter counts 1000 to 1200, giving 200; the new one counts from its 0 at
                // noon on the 15th to 300 on the 31st, giving 300.
                Assert.Equal("300", grd.Rows.Cast<DataGridViewRow>().First(r => "444".Equals(r.Cells["col105"].Value)).Cells["col109"].Value);
                Assert.True(Get<Control>(f, "btExcel").Enabled);
            }
        }
    }
}
