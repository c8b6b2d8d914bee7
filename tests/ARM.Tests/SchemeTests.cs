/*
 * Tests for the scheme editor and viewer, all sharing one DM connection that the static
 * constructor prepares once. NewScheme builds a scheme the way the editor does: a rectangle, a
 * text box, a polygon, and a circle and ellipse grouped together, with nothing left selected. The
 * file test saves that scheme with SaverFast and reopens it in fShowScheme to check element order,
 * geometry and texts. The project test drives MainF's private members by reflection. The other
 * tests cover hit testing with undo and redo of a move, and a scheme stored in sc_scheme that
 * shows the archived value of its signal; the rows that test inserts are deleted in finally.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ARM;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// The scheme model and viewer: a scheme saved by the editor's own path opens with its
    /// elements, from a file and from sc_scheme; the editor's hit test, move and undo; a signal
    /// object shows the value its signal has in the database.
    /// </summary>
    public class SchemeTests
    {
        /// <summary>
        /// Runs once, before the first test of the class. An existing MainVar.localDM is reused as
        /// it stands. Otherwise the core is set up in service mode on PostgreSQL against the
        /// default test database TreeDb.Db. Connect is called in both cases.
        /// </summary>
        static SchemeTests()
        {
            if (MainVar.localDM == null)
            {
                MainVar.isService = true;
                MainVar.cDB_TYPE = "PG";
                MainVar.ConStr = TreeDb.ConStr(TreeDb.Db);
                MainVar.localDM = new DM();
            }
            MainVar.localDM.Connect();
        }

        static object Scalar(string sql, params object[] args) => ApiServerFixture.Sql(sql, args);

        /// <summary>
        /// A scheme of several kinds of elements, as the editor builds it.
        /// </summary>
        static SchemeControl NewScheme()
        {
            // dm is set so that data-bound elements added later can read values through the shared
            // connection.
            SchemeControl sc = new SchemeControl { EditorMode = true, Size = new Size(400, 300), dm = MainVar.localDM };
            using (RichTextBox t = new RichTextBox { Text = "Feeder 1" })
            {
                // The second colour is the fill: the file test expects element 0 to have a yellow
                // fill and bounds 10,10,100,60.
                sc.s.addRect(10, 10, 100, 60, Color.Blue, Color.Yellow, 2, true);
                sc.s.addSimpleTextBox(10, 80, 150, 110, t, Color.Black, Color.White, 1, false);
                sc.s.addPoly(200, 10, 280, 90, Color.Purple, Color.Pink, 1, true,
                    new ArrayList { new PointWr(0, 80), new PointWr(40, 0), new PointWr(80, 80) }, false, true);
                sc.s.addCircle(300, 10, 340, 50, Color.Red, Color.Green, 1, true);
                sc.s.addEllipse(300, 60, 380, 100, Color.Red, Color.Green, 1, true);
                // The box 295..385 by 5..105 encloses the circle (300..340) and the ellipse
                // (300..380 by 60..100) but not the polygon at 200..280, so groupSelected groups
                // exactly those two. The group's bounds are 300,10,380,100.
                sc.s.multiSelect(295, 5, 385, 105, null);
                sc.groupSelected();
            }
            // Clears the selection left by grouping, so a saved scheme carries no selection from
            // NewScheme itself.
            sc.s.deSelect();
            return sc;
        }

        /// <summary>
        /// Read from the file, the scheme runs without the selection saved with it, and a TU object
        /// shows the command text of its value.
        /// </summary>
        [Fact]
        public void SchemeSavedToFileOpensWithItsElementsAndRuns()
        {
            // A GUID in the temp file name keeps concurrent runs apart; the file is deleted in
            // finally.
            string fn = Path.Combine(Path.GetTempPath(), "scheme-test-" + Guid.NewGuid().ToString("N") + ".shape");
            SchemeControl sc = NewScheme();
            using (RichTextBox t = new RichTextBox { Text = "TU" })
                sc.s.addTUObject(10, 150, 100, 180, t, Color.Black, Color.White, 1, false, null, "TU");
            // A newly added element comes back selected. It is saved that way to check that the
            // viewer drops the selection (element 5 below).
            Assert.True(sc.s.addRect(10, 190, 100, 230, Color.Blue, Color.Yellow, 2, true).Selected);
            try
            {
                Assert.True(sc.SaverFast(fn, true));
                using (fShowScheme f = new fShowScheme(fn, MainVar.localDM))
                {
                    Shapes s = f.sControl.s;
                    Assert.Equal(fn, f.SchemeName);
                    // The group stays at the place of the first grouped element, after the
                    // polygon, and stands as one entry; its members are not listed separately.
                    Assert.Equal(new[] { "Rect", "Stext", "PointSet", "Group", "TUObject", "Rect" }, s.ListEle.ConvertAll(e => e.GetType().Name).ToArray());
                    Ele r = s.ListEle[0];
                    Assert.Equal(new[] { 10, 10, 100, 60 }, new[] { r.X, r.Y, r.X1, r.Y1 });
                    Assert.Equal(Color.Yellow.ToArgb(), r.fillColor.ToArgb());
                    Assert.Equal("Feeder 1", ((Stext)s.ListEle[1]).text);
                    Assert.Equal(3, ((PointSet)s.ListEle[2]).points.Count);
                    Group g = (Group)s.ListEle[3];
                    Assert.Equal(2, g.objs.Count);
                    Assert.Equal(new[] { 300, 10, 380, 100 }, new[] { g.X, g.Y, g.X1, g.Y1 });
                    // Active is expected true: a scheme opened in the viewer is running rather
                    // than being edited.
                    Assert.True(f.sControl.Active);
                    Assert.False(s.ListEle[5].Selected);
                    TUObject tu = (TUObject)s.ListEle[4];
                    // Feeding value 1 to the TU object is expected to set its text to the command
                    // text "On".
                    tu.SetData(1, DateTime.Now, 0);
                    Assert.Equal("On", tu.text);
                }
            }
            finally
            {
                File.Delete(fn);
            }
        }

        /// <summary>
        /// A project's file scheme opens when its node is chosen, and closing the project takes
        /// the scheme's panel button with it.
        /// </summary>
        [Fact]
        public void ProjectFileSchemeOpensOnSelectionAndLeavesNoButtonWhenTheProjectCloses()
        {
            string fn = Path.Combine(Path.GetTempPath(), "scheme-test-" + Guid.NewGuid().ToString("N") + ".shape");
            // Selects MainF's non-public instance members, which the steps below call and read.
            System.Reflection.BindingFlags bf = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            try
            {
                Assert.True(NewScheme().SaverFast(fn, true));
                using (MainF m = new MainF())
                {
                    psProject prj = new psProject(MainVar.localDM) { ProjectName = "P" };
                    // A scheme of type 0 is referenced by its full file path in shName, with an
                    // empty shPath.
                    prj.GetProjectData.listScheme.Add(new SchemeDescr { shType = 0, shName = fn, shPath = "" });
                    // addToMenuTree puts the project under the "rootScheme" node; the next line
                    // takes the first project there and its first member.
                    typeof(MainF).GetMethod("addToMenuTree", bf).Invoke(m, new object[] { prj });
                    TreeView tree = (TreeView)typeof(MainF).GetField("menuTree", bf).GetValue(m);
                    FormTreeNode project = (FormTreeNode)tree.Nodes["rootScheme"].Nodes[0], member = (FormTreeNode)project.Nodes[0];
                    // ShowSelectForm receives the member's treeObj, and its return replaces it, as
                    // choosing the node in the tree does; the result must be an fShowScheme bound
                    // to the file.
                    member.treeObj = typeof(MainF).GetMethod("ShowSelectForm", bf).Invoke(m, new object[] { member.treeObj });
                    Assert.Equal(fn, Assert.IsType<fShowScheme>(member.treeObj).SchemeName);

                    // The project is made the selected node before it is closed, as a user closing
                    // it from the tree would have it.
                    tree.SelectedNode = project;
                    typeof(MainF).GetMethod("CloseTreeNode", bf).Invoke(m, new object[] { project });
                    // After the close, the form panel toolbar must hold no button for the scheme.
                    Assert.Empty(((ToolStrip)typeof(MainF).GetField("formPanelV", bf).GetValue(m)).Items);
                }
            }
            finally
            {
                File.Delete(fn);
            }
        }

        /// <summary>
        /// Both rectangles contain the point (60,60): the big one spans 0..200 and the small one
        /// 50..80. The click must pick the smaller one.
        /// </summary>
        [Fact]
        public void ClickSelectsSmallestElementUnderPointAndMoveIsUndone()
        {
            SchemeControl sc = new SchemeControl { EditorMode = true, Size = new Size(400, 300) };
            Ele big = sc.s.addRect(0, 0, 200, 200, Color.Black, Color.White, 1, false);
            Ele small = sc.s.addRect(50, 50, 80, 80, Color.Black, Color.White, 1, false);
            sc.s.click(60, 60, null, false, Keys.None);
            Assert.Same(small, sc.s.selEle);
            Assert.False(big.Selected);

            // The move is bracketed by endMoveRedim on the element and endMove on the shapes, as
            // in a drag. The whole move must come back as one undo step.
            small.endMoveRedim();
            sc.s.move(15, -5);
            sc.s.endMove();
            // Each bound moves by (+15,-5): 50→65, 50→45, 80→95, 80→75.
            Assert.Equal(new[] { 65, 45, 95, 75 }, new[] { small.X, small.Y, small.X1, small.Y1 });

            sc.Undo();
            Assert.Equal(new[] { 50, 50, 80, 80 }, new[] { small.X, small.Y, small.X1, small.Y1 });
            sc.Redo();
            Assert.Equal(new[] { 65, 45, 95, 75 }, new[] { small.X, small.Y, small.X1, small.Y1 });
        }

        [Fact]
        public void SchemeSavedIntoDatabaseShowsTheValueOfItsSignal()
        {
            // The next free id is max + 1, and coalesce gives 1 on an empty table. The same is
            // done for the scheme id on the next line.
            int sig = Convert.ToInt32(Scalar("select coalesce(max(idsignal), 0) + 1 from t_signal"));
            int id = Convert.ToInt32(Scalar("select coalesce(max(idscheme), 0) + 1 from sc_scheme"));
            // koef 1, so the stored value should reach the TI object unscaled.
            Scalar("insert into t_signal (idsignal, channel, typesignal, namesignal, koef) values (@p0, 0, 'I', 'U test', 1)", sig);
            // The archived value 231.5, with code 0, is what the viewer is expected to show for
            // the signal.
            Scalar("insert into d_arcvalti (signalref, channel, dt, val, rcode) values (@p0, 0, now(), 231.5, 0)", sig);
            // The sc_scheme row must exist before DbScheme with this id commits the file into it.
            Scalar("insert into sc_scheme (idscheme, schemedenom, schemename, schemedescr, parentref, userid, lastupdatedt) values (@p0, 'SCHEME', @p1, '', 0, 0, now())", id, "scheme-test-" + id);
            try
            {
                SchemeControl sc = NewScheme();
                using (RichTextBox t = new RichTextBox { Text = "U" })
                    sc.s.addTIObject(10, 150, 120, 180, t, Color.Black, Color.White, 1, false, null, "TI");
                ((Ele)sc.s.List[sc.s.List.Count - 1]).Id = sig.ToString();
                // SaverToBd writes into ds.File, and CommitFile then stores that content for
                // scheme id; both must report success.
                DbScheme ds = new DbScheme(MainVar.localDM) { Id = id };
                Assert.True(sc.SaverToBd(ds.File, "scheme-test-" + id));
                Assert.True(ds.CommitFile());

                // Reads the scheme back by id; DownloadFile fetches its stored content before
                // fShowScheme opens it.
                DbScheme loaded = DbScheme.GetById(MainVar.localDM, id.ToString());
                Assert.True(loaded.DownloadFile());
                using (fShowScheme f = new fShowScheme(loaded, MainVar.localDM))
                {
                    TIObject ti = (TIObject)f.sControl.s.ListEle.Find(e => e is TIObject);
                    // 231.5 arrives unchanged because koef is 1.
                    Assert.Equal(231.5, ti.CurVal);
                    // The shown text is valFormat applied to the value and the signal's unit name.
                    Assert.Equal(string.Format(ti.valFormat, 231.5, ti.UnitName), ti.text);
                    Assert.Equal("U test", ti.SignalName);
                    // Five top-level entries: the four from NewScheme (rectangle, text, polygon,
                    // group) plus the TI object.
                    Assert.Equal(5, f.sControl.s.List.Count);
                }
            }
            finally
            {
                // Cleanup runs even when an assertion fails, so repeated runs start without
                // leftover rows.
                Scalar("delete from sc_scheme where idscheme = @p0", id);
                Scalar("delete from d_arcvalti where signalref = @p0", sig);
                Scalar("delete from t_signal where idsignal = @p0", sig);
            }
        }
    }
}
