/*
 * Runs telecontrol on a live scheme. Each test places TU, TS or rectangle elements on a
 * SchemeControl inside a host form and seeds signal states through database functions, then
 * double-clicks the element through DoubleClick. A WinForms timer waits for the dialog the click
 * opens and presses its OK button, so the click call returns only after the dialog is handled.
 * Results are read back from sc_valtu, d_arcvalti and the placard tables, and from the scheme's
 * elements and controls.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// Telecontrol on a running scheme: what a double-click on an element does (TU command,
    /// manual value and its interlocks, placard by the element's script and its menu).
    /// </summary>
    public class TelecontrolTests : IDisposable
    {
        /// <summary>
        /// The connection from TreeDb.Use; the scheme is started on it, and all seeds and checks go
        /// through it.
        /// </summary>
        readonly DM dm;
        readonly SchemeControl sc;
        readonly Form host;

        public TelecontrolTests()
        {
            dm = TreeDb.Use();
            sc = new SchemeControl { Size = new Size(600, 400) };
            host = new Form { Size = new Size(700, 500) };
            host.Controls.Add(sc);
        }

        /// <summary>
        /// Disposing the host also disposes sc, since child controls are disposed with their form.
        /// </summary>
        public void Dispose() { host.Dispose(); }

        /// <summary>
        /// The element the callback adds must end up last in sc.s.List; that element is taken and
        /// given id as its signal id, and the RichTextBox is disposed afterwards.
        /// </summary>
        Ele Add(Action<RichTextBox> add, string id)
        {
            using (RichTextBox rt = new RichTextBox()) add(rt);
            Ele el = (Ele)sc.s.List[sc.s.List.Count - 1];
            el.Id = id;
            return el;
        }

        /// <summary>Starts the scheme as scheme 77 of the database and double-clicks at (x, y), pressing OK in the dialog that opens.</summary>
        string DoubleClick(int x, int y)
        {
            // The form is shown, scheme 77's info read, and the scheme started on dm and made
            // active, all before the click is sent.
            host.Show();
            sc.ReadDBSchemeInfo(77);
            sc.DoStart(dm);
            sc.Active = true;
            string dialog = null;
            // Ticks arrive on the UI thread while the click is still inside the dialog's message
            // loop, so the first dialog found is the one the click opened.
            Timer t = new Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                Form d = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is SetTUForm || f is SetManualForm);
                if (d == null) return;
                t.Stop();
                dialog = d.GetType().Name;
                // The timer stops first so OK is pressed once; closing the dialog lets the click
                // call return.
                TreeDb.Call(d, "btnOk_Click", null, EventArgs.Empty);
            };
            t.Start();
            try { TreeDb.Call(sc, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, x, y, 0)); }
            finally { t.Stop(); }
            // Stays null when no dialog opened, as with a placard script.
            return dialog;
        }

        [Fact]
        public void TuElement_SendsTheProposedCommandAndWatchesItsDelivery()
        {
            Add(rt => sc.s.addTUObject(20, 20, 120, 60, rt, Color.Black, Color.White, 1f, false, null, "TU"), "500");
            // Switch 500 is stored as 0, two days back, on scheme 77.
            dm.ExecCommand("select set_tu(500, 0, now()::timestamp - interval '2 days', 107, 1, 77)");

            Assert.Equal("SetTUForm", DoubleClick(50, 40));

            // the switch was Off, so the form proposed On; the command waits for the OIK (sendok 0)
            Assert.Equal("1/0", dm.GetStringNE("select val || '/' || sendok from sc_valtu where dt > now() - interval '1 minute'", new object[0]));
            TUMonitorControl mon = sc.Controls.OfType<TUMonitorControl>().Single();
            // The command must have added one monitor control to the scheme, with its timer
            // running.
            Assert.True(TreeDb.Get<Timer>(mon, "tim").Enabled);
        }

        [Fact]
        public void TsElement_TakesAManualValueWrittenWithTheManualCode()
        {
            Ele ts = Add(rt => sc.s.addTSObject(20, 20, 120, 60, null, "TS", Color.Black, 1f), "502");
            // TS 502 starts at 0, an hour back, with code 100.
            dm.ExecCommand("select set_ts(502, 0, now()::timestamp - interval '1 hour', 100, 1, 77)");

            Assert.Equal("SetManualForm", DoubleClick(50, 40));

            // The element takes 1 at once, and the newest archived row holds 1 with code 107
            // instead of the seeded 100.
            Assert.Equal(1, ts.CurVal);
            Assert.Equal("1/107", dm.GetStringNE("select val || '/' || rcode from d_arcvalti where signalref = 502 order by dt desc limit 1", new object[0]));
        }

        [Fact]
        public void TuElementWithItsMeasurement_TakesTheEnteredValue()
        {
            Ele tu = Add(rt => sc.s.addTUObject(20, 20, 120, 60, rt, Color.Black, Color.White, 1f, false, null, "TU"), "500");
            // Links measurement 501 to the TU element; the entered value is then expected in
            // sc_valtu under 500.
            tu.IdTI = 501;
            sc.DoStart(dm);
            using (SetManualForm f = new SetManualForm(tu, 1f))
            {
                Timer t = new Timer { Interval = 200 };
                t.Tick += (s, e) =>
                {
                    // SetManual returns only after the form closes, so the value is typed and OK
                    // pressed from the timer once the form is visible.
                    if (!f.Visible) return;
                    t.Stop();
                    TreeDb.Get<Control>(f, "tbValue").Text = "7";
                    TreeDb.Call(f, "btnOk_Click", null, EventArgs.Empty);
                };
                t.Start();
                f.SetManual();
            }
            Assert.Equal("7", dm.GetStringNE("select val from sc_valtu where signalref = 500 order by dt desc limit 1", new object[0]));
        }

        [Fact]
        public void TsElement_ManualValueIsCheckedAgainstTheInterlockRules()
        {
            Add(rt => sc.s.addTSObject(20, 20, 120, 60, null, "TS", Color.Black, 1f), "502");
            // breaker 502 may go ON only while switch 500 is OFF; 500 is ON
            dm.ExecCommand("select set_ts(502, 0, now()::timestamp - interval '1 hour', 100, 1, 77); select set_ts(500, 1, now()::timestamp - interval '1 hour', 100, 1, 77); " +
                "insert into sc_states (stateid, slaveref, masterref, slavestate, masterdenom, masterstate, operation) values (1, 502, 500, 'ON', 'SWITCH', 'OFF', 0)");
            // A second timer closes the rules window whenever it shows and keeps a reference to it
            // for the checks.
            DbStatesForm rules = null;
            Timer t = new Timer { Interval = 200 };
            t.Tick += (s, e) => { rules = rules ?? Application.OpenForms.OfType<DbStatesForm>().FirstOrDefault(); if (rules != null && rules.Visible) rules.Close(); };
            t.Start();
            try
            {
                Assert.Equal("SetManualForm", DoubleClick(50, 40));
                // The rules window was asked about ON, the state the dialog proposed from 0.
                Assert.Equal(DbStates.State.ON, rules.CheckState);
                Assert.Equal("Off", DbStates.GetTable(dm, 502, DbStates.State.ON).Rows[0]["objectState"]); // the required state's command text
                // Refused: the newest archived row is still the seeded 0 with code 100.
                Assert.Equal("0/100", dm.GetStringNE("select val || '/' || rcode from d_arcvalti where signalref = 502 order by dt desc limit 1", new object[0]));

                // with 500 OFF the rule allows ON
                dm.ExecCommand("select set_ts(500, 0, now()::timestamp - interval '1 minute', 100, 1, 77)");
                // Reset so the second click shows whether the rules window opens again.
                rules = null;
                Assert.Equal("SetManualForm", DoubleClick(50, 40));
            }
            finally { t.Stop(); }
            // The allowed change opens no rules window and is stored as 1 with code 107.
            Assert.Null(rules);
            Assert.Equal("1/107", dm.GetStringNE("select val || '/' || rcode from d_arcvalti where signalref = 502 order by dt desc limit 1", new object[0]));
        }

        [Fact]
        public void ElementScript_SetsTheTsStateByItsName()
        {
            Ele ts = Add(rt => sc.s.addTSObject(20, 20, 120, 60, null, "TS", Color.Black, 1f), "502");
            // The script runs on double-click in place of the dialog.
            ts.OnDblClick = "SetTS(502, 'ON')";
            string fn = System.IO.Path.GetTempFileName();
            try
            {
                // Saved to a temp file and reopened through fShowScheme, whose shown window the
                // script acts on.
                Assert.True(sc.SaverFast(fn, true));
                using (fShowScheme f = new fShowScheme(fn, dm))
                {
                    f.Show(); // the scheme window the script functions act on
                    TreeDb.Call(f.sControl, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 50, 40, 0));
                }
            }
            finally { System.IO.File.Delete(fn); }

            Assert.Equal("1/107", dm.GetStringNE("select val || '/' || rcode from d_arcvalti where signalref = 502 order by dt desc limit 1", new object[0]));
        }

        [Fact]
        public void ElementScript_PlacesAPlacardOnTheScheme()
        {
            Ele q = sc.s.addRect(200, 20, 260, 60, Color.Black, Color.Yellow, 1f, true);
            q.Caption = "Q1";
            // SetTransp on this element with 3, 1 and a text; this opens no dialog.
            q.OnDblClick = "SetTransp(this, 3, 1, 'Repair works')";

            Assert.Null(DoubleClick(230, 40));

            // One open placard row is expected with the caption, the script's 3 and 1, and scheme
            // 77, with its text in the history under infotype 1.
            Assert.Equal("Q1/3/77/1", dm.GetStringNE("select objname || '/' || tp || '/' || schemeref || '/' || trtype from t_transparant where closetime is null", new object[0]));
            Assert.Equal("Repair works", dm.GetStringNE("select txt from t_transp_history where infotype = 1", new object[0]));
            // Exactly one visible placard control must be linked to Q1.
            Assert.Equal(1, sc.TranspList.Count(t => t.LinkedObject == "Q1" && t.Visible));
        }

        [Fact]
        public void PlacardMenu_ClosesThePlacardAndTakesItOffTheScheme()
        {
            Ele q = sc.s.addRect(200, 20, 260, 60, Color.Black, Color.Yellow, 1f, true);
            q.Caption = "Q1";
            q.OnDblClick = "SetTransp(this, 3, 1, 'Repair works')";
            DoubleClick(230, 40);
            TransparantControl2 tr = sc.TranspList.Single();

            // Calls the placard's menu handler directly.
            TreeDb.Call(tr, "mnDelTransparant_Click", null, EventArgs.Empty);

            Assert.Empty(sc.TranspList);
            Assert.False(sc.Controls.Contains(tr));
            // Closing sets closetime and adds a history row of infotype 2 with the fixed text.
            Assert.Equal("1/Снять транспарант", dm.GetStringNE("select count(t.closetime) || '/' || max(h.txt) from t_transparant t join t_transp_history h on h.trref = t.idtr and h.infotype = 2", new object[0]));
        }
    }
}
