/*
 * TreeDb recreates a PostgreSQL database with psql from the repository's schema.sql and seeds it
 * with Rows. It then points Config and MainVar at it, as a workstation after login. TreeTests
 * calls TreeDb.Use in its constructor, so every test starts from a fresh copy. The tests open
 * pickers, the filter panel and the finder, and they reach private fields and click handlers
 * through the reflection helpers Get and Call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ARM.Common;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// A database of its own, loaded from 005_ARM/db/schema.sql, with a small configuration tree
    /// (two substations, their points and meters), telemechanics signals and one scheme.
    /// </summary>
    static class TreeDb
    {
        /// <summary>
        /// Feeder A2 (node 4) has no meter, and Meter 1003 hangs under Feeder B1 (node 5). Nodes
        /// 20–22 carry etype 10 and hold the signals 500 and 501, which the pickers must treat
        /// apart from the metered points.
        /// </summary>
        const string Rows = @"
INSERT INTO sp_typeschet (idtypeschet, nametypeschet, nametype, schetmode) VALUES (2, 'Iskra MT', 'Iskra', 1), (3, 'Telemechanics', 'Tele', 0);
INSERT INTO t_conftree (idnode, typedenom, nodename, objref, parentref, sortnum, etype) VALUES
 (1, 'OBJECT', 'Substation North', 0, 0, 1, 1), (2, 'OBJECT', 'Substation South', 0, 0, 2, 1),
 (3, 'FIDER', 'Feeder A1', 101, 1, 1, 1), (4, 'FIDER', 'Feeder A2', 102, 1, 2, 1), (5, 'FIDER', 'Feeder B1', 103, 2, 1, 1),
 (6, 'METER', 'Meter 1001', 1001, 3, 1, 1), (7, 'METER', 'Meter 1003', 1003, 5, 1, 1),
 (20, 'OBJECT', 'Telemechanics PS-1', 0, 0, 3, 10), (21, 'FIDER', 'Switch Q1', 500, 20, 1, 10), (22, 'FIDER', 'Voltage U1', 501, 20, 2, 10);
INSERT INTO t_fiders (idfiders, namefider, etype) VALUES (101, 'Feeder A1', 1), (102, 'Feeder A2', 1), (103, 'Feeder B1', 1), (500, 'Switch Q1', 10), (501, 'Voltage U1', 10);
INSERT INTO t_schet (idschet, idfiders, serial, idtypeschet) VALUES (1001, 101, 5550001, 2), (1003, 103, 5550003, 2), (2500, 500, 500, 3), (2501, 501, 501, 3);
INSERT INTO sp_tu_object VALUES (1, 'Switch');
INSERT INTO sp_tu_command (objref, val, denom, txt) VALUES (1, 0, 'OFF', 'Off'), (1, 1, 'ON', 'On');
INSERT INTO t_signal (idsignal, typesignal, namesignal, stateref, lowval, highval) VALUES
 (500, 'U', 'Switch Q1', 1, NULL, NULL), (501, 'I', 'Voltage U1', 0, 0, 400), (502, 'S', 'Breaker Q1', 1, NULL, NULL);
INSERT INTO sc_scheme (idscheme, schemedenom, schemename) VALUES (77, 'SCHEME', 'PS-1');";

        /// <summary>
        /// The environment variable wins when set; otherwise the default is used.
        /// </summary>
        static string Env(string name, string def) { return Environment.GetEnvironmentVariable(name) ?? def; }
        /// <summary>The test server and its working database, as .ci/run's setup.sh makes them (ARM_DB_* to point elsewhere).</summary>
        internal static readonly string Host = Env("ARM_DB_HOST", "127.0.0.1"), Port = Env("ARM_DB_PORT", "5432"),
            User = Env("ARM_DB_USER", "postgres"), Pwd = Env("ARM_DB_PASSWORD", "postgres"), Db = Env("ARM_DB_NAME", "arm");

        /// <summary>The core's connection string to database db of the test server.</summary>
        internal static string ConStr(string db)
        {
            // The core's PG connection string format is filled with provider, user, password,
            // host, database and port, in the order its placeholders expect.
            return string.Format(MainVar.GetConStr("PG"), MainVar.GetProviderName("PG"), User, Pwd, Host, db, Port);
        }

        /// <summary>Creates the database anew and points the core at it, as a workstation after login.</summary>
        public static DM Use()
        {
            // A fixed name, so each call drops and recreates the same database.
            const string db = "arm_trees";
            // The database must exist with its schema before DM connects and Rows are run.
            NewDb(db);
            Config.Instance.Server = Host;
            Config.Instance.DataBase = db;
            Config.Instance.DB_TYPE = MainVar.cDB_TYPE = "PG";
            MainVar.DbPort = int.Parse(Port);
            MainVar.ConStr = ConStr(db);
            MainVar.localDM = new DM();
            Assert.True(MainVar.localDM.Connect());
            // Rows is one batch of statements; a failure in any of them fails the setup.
            Assert.True(MainVar.localDM.ExecCommand(Rows));
            // Tree node images are loaded from the new database, so the trees can draw their
            // nodes.
            MainVar.ilConfTree = new imListControl().ilConfTree;
            MainVar.localDM.LoadTreeImg(MainVar.ilConfTree);
            MainVar.UserInfo.userId = 1;
            return MainVar.localDM;
        }

        /// <summary>Creates the database db anew from 005_ARM/db/schema.sql.</summary>
        internal static void NewDb(string db)
        {
            string root = Path.GetDirectoryName(typeof(TreeDb).Assembly.Location);
            while (!File.Exists(Path.Combine(root, "ARM.sln"))) root = Path.GetDirectoryName(root);
            // The drop runs from the maintenance database "postgres", since a session cannot drop
            // the database it is connected to. FORCE ends other sessions still open on it.
            Psql("postgres", "-c \"DROP DATABASE IF EXISTS " + db + " WITH (FORCE)\" -c \"CREATE DATABASE " + db + "\"");
            // idle pooled connections to the dropped database are dead now
            Npgsql.NpgsqlConnection.ClearAllPools();
            // Runs after the pools are cleared, so no dead connection is reused afterwards.
            Psql(db, "-f \"" + Path.Combine(root, "005_ARM", "db", "schema.sql") + "\"");
        }

        internal static void Psql(string db, string args)
        {
            // ON_ERROR_STOP=1 makes psql stop at the first failed statement with a nonzero exit
            // code, which the assertion below reports.
            ProcessStartInfo si = new ProcessStartInfo("psql", "-q -v ON_ERROR_STOP=1 -h " + Host + " -p " + Port + " -U " + User + " -d " + db + " " + args)
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            // PGPASSWORD keeps psql from prompting for the password.
            si.EnvironmentVariables["PGPASSWORD"] = Pwd;
            // Raises the message level to warning, so schema notices do not fill stderr.
            si.EnvironmentVariables["PGOPTIONS"] = "-c client_min_messages=warning";
            using (Process p = Process.Start(si))
            {
                // Standard error is read to the end before waiting, so the process cannot stall on
                // a full pipe. It becomes the failure message.
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, err);
            }
        }

        /// <summary>
        /// Reads an instance field by name, public or not. An unknown name makes GetField return
        /// null, and the call then throws.
        /// </summary>
        public static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        /// <summary>
        /// Finds only non-public instance methods, such as the forms' click handlers.
        /// </summary>
        public static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }
    }

    /// <summary>
    /// The trees and pickers: the feeder picker as 004 opens it, the signal picker as the
    /// editor's property grid opens it, the filter panel and the search box.
    /// </summary>
    public class TreeTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the database is recreated before every
        /// test.
        /// </summary>
        public TreeTests() { TreeDb.Use(); }

        [Fact]
        public void FeederPicker_LoadsPointsWithMetersAndReturnsThePointOfTheCheckedMeter()
        {
            // as MassOperationsF's "add meter" opens it
            using (TreeFidersSelect f = new TreeFidersSelect(new LoadTreeParams { dm = MainVar.localDM, eType = 0, showMeters = true, schetMode = "1,2,4", useCalcData = false, multiSelect = true, selectedFiders = "" }))
            {
                // Shown so that the form loads its tree.
                f.Show();
                TreeControl tree = TreeDb.Get<TreeControl>(f, "Tree");
                // Feeder A2 has no meter, the signals are not points with meters
                Assert.Equal(new[] { "Substation North", "Substation South" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                // A feeder with a meter is shown with the meter's serial in parentheses.
                Assert.Equal(new[] { "Feeder A1 (5550001)" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // Nodes are found by their key, the t_conftree idnode; "7" is Meter 1003.
                tree.Nodes.Find("7", true)[0].Checked = true;
                TreeDb.Call(f, "btOK_Click", null, EventArgs.Empty);
                Assert.Equal(DialogResult.OK, f.DialogResult);
                // The answer is the feeder of the checked meter: 103, Feeder B1.
                Assert.Equal("103", f.SelectedFiders);
            }
        }

        [Fact]
        public void SignalPicker_PreselectsTheElementsSignalAndReturnsTheChosenOne()
        {
            // as IdEditor opens it for a TI element with signal 501
            using (TreeSignalSelect f = new TreeSignalSelect(MainVar.localDM, false, "501", 0, MainVar.eTYPE.SpecAcc, SignalType.TI, false))
            {
                f.Show();
                TreeControl tree = TreeDb.Get<TreeControl>(f, "Tree");
                // Signal 501, handed in as the current value, is preselected on the node "Voltage
                // U1".
                Assert.Equal("Voltage U1", tree.SelectedNode.Text);
                // Node key "21" is Switch Q1, whose signal is 500.
                tree.SelectedNode = tree.Nodes.Find("21", true)[0];
                TreeDb.Call(f, "btOK_Click", null, EventArgs.Empty);
                Assert.Equal(DialogResult.OK, f.DialogResult);
                Assert.Equal("500", f.SelectedSignal);
                // The picker reports the element type of the chosen signal, which is Tele here.
                Assert.Equal(MainVar.eTYPE.Tele, f.SelectedEType);
            }
        }

        [Fact]
        public void SignalPickersAnswer_KeepsTheChannelItSetOnTheElement()
        {
            // IdEditor sets Id with the chosen channel, then the grid writes the plain code it hands back
            Rect ele = new Rect();
            // The property grid edits SignalCode through IdEditor, as the next line checks.
            System.ComponentModel.PropertyDescriptor code = System.ComponentModel.TypeDescriptor.GetProperties(ele)["SignalCode"];
            Assert.NotNull(code.GetEditor(typeof(System.Drawing.Design.UITypeEditor)) as IdEditor);
            // "101.1" is the code followed by a channel after the dot.
            ele.Id = "101.1";
            // Writing back the same code "101" keeps the channel IdEditor had set.
            code.SetValue(ele, "101");
            Assert.Equal("101.1", ele.Id);
            // A different code replaces the whole Id and drops the channel.
            code.SetValue(ele, "205");
            Assert.Equal("205", ele.Id);
        }

        [Fact]
        public void Filter_ByNodeName_NarrowsTheTreeToTheMatchingBranch()
        {
            using (Form f = new Form())
            {
                // ShowFilter gives the tree its FilterControl, which is used below.
                TreeControl tree = new TreeControl { Dock = DockStyle.Fill, TreeDM = MainVar.localDM, Type = TreeControl.eTreeType.ConfTree, ShowFilter = true };
                f.Controls.Add(tree);
                f.Show();
                // Loading from root "0" gives the three top nodes: the two substations and the
                // telemechanics object.
                tree.LoadTree("0", true);
                Assert.Equal(3, tree.Nodes.Count);

                ParamFilter pf = tree.FilterControl;
                // opened from the header's arrow, as a click on it
                Button arrow = TreeDb.Get<Button>(TreeDb.Get<object>(pf, "btnCollapse"), "View");
                arrow.PerformClick();
                // Lets the panel lay itself out after the click, before the item's visibility is
                // read.
                Application.DoEvents();
                ParamElementFilter it = pf.Items[0];
                Assert.True(it.Visible);
                // the filter editor adds a node parameter of the feeders to the conditions
                MainVar.localDM.ExecCommand("INSERT INTO sp_typenodeparam (paramdenom, nameparam) VALUES ('VOLTAGE', 'Voltage class')");
                // A Windows Forms timer ticks on the UI thread, including inside the modal
                // editor's message loop. It can fill in and accept the dialog while btSet_Click is
                // still blocked showing it.
                Timer answer = new Timer { Interval = 50 };
                answer.Tick += (s, e) =>
                {
                    ParamFilterEdit ed = Application.OpenForms.OfType<ParamFilterEdit>().FirstOrDefault();
                    // The editor may not be open yet; the timer keeps ticking until it is.
                    if (ed == null) return;
                    // Stopped on the first tick that finds the editor, so the dialog is answered
                    // once.
                    answer.Stop();
                    TreeDb.Get<ComboBox>(ed, "cbType").SelectedItem = "FIDER";
                    TreeDb.Get<CheckedListBox>(ed, "lbParams").SetItemChecked(0, true);
                    ((Button)ed.AcceptButton).PerformClick();
                };
                answer.Start();
                TreeDb.Call(pf, "btSet_Click", null, EventArgs.Empty);
                // Once the dialog is accepted, the feeders' VOLTAGE parameter must appear among
                // the item's choices.
                Assert.Contains(it.ParamList, p => p.ParamDenom == "FIDER" && p.ParamName == "VOLTAGE");
                it.SelectedParam = it.ParamList.First(p => p.ParamDenom == "NODE" && p.ParamName == "NAME");
                it.Operator = "LIKE";
                // The pattern is lower case; the test expects it to match Feeder B1.
                TreeDb.Get<Control>(it, "txtValue").Text = "%b1%";
                TreeDb.Call(pf, "btSearch_Click", null, EventArgs.Empty);

                Assert.True(tree.OnFilterMode);
                // Only the branch holding the match is kept, with its parent substation.
                Assert.Equal(new[] { "Substation South" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal("Feeder B1", tree.Nodes[0].Nodes[0].Text);
                // and the arrow closes it again
                arrow.PerformClick();
                Assert.False(it.Visible);
                // Collapsed, the panel shrinks to its header, 24 pixels high.
                Assert.Equal(24, pf.Height);
            }
        }

        [Fact]
        public void Finder_FindsByTextThenTheNextMatch()
        {
            using (Form f = new Form())
            {
                TreeControl tree = new TreeControl { Dock = DockStyle.Fill, TreeDM = MainVar.localDM, Type = TreeControl.eTreeType.ConfTree };
                // The finder searches the TreeControl's inner SchemeTree.
                TreeFinder finder = new TreeFinder { Dock = DockStyle.Top, Tree = tree.SchemeTree };
                f.Controls.Add(tree);
                f.Controls.Add(finder);
                f.Show();
                tree.LoadTree("0", true);

                // Lower case, yet the assertions expect matches on "Feeder".
                TreeDb.Get<Control>(finder, "edFind").Text = "feeder";
                TreeDb.Call(finder, "btFind_Click", null, EventArgs.Empty);
                Assert.Equal("Feeder A1", tree.SelectedNode.Text);
                // A second search continues after the current match, moving from Feeder A1 to
                // Feeder A2 in tree order.
                TreeDb.Call(finder, "btFind_Click", null, EventArgs.Empty);
                Assert.Equal("Feeder A2", tree.SelectedNode.Text);
            }
        }
    }
}
