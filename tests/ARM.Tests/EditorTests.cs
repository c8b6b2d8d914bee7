/*
 * Drives the scheme editor, the element library editor, the project panel and the workstation
 * through their private handlers, each test on a database made anew from the schema. A handler
 * that opens a modal dialog is answered on Application.Idle by Answer, which runs the next action
 * queued by Then. Click invokes the handler, then rethrows any failed answer and requires the
 * queue to be empty. So each test queues its expected dialogs, in order, just before the click
 * that opens them. The constructor points the globals at the test database; Dispose restores them,
 * the working directory and the main form, and deletes the files Temp handed out. Mouse, Draw and
 * Band feed mouse events to a SchemeControl to draw shapes and drag selection bands.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Npgsql;
using Xunit;

namespace ARM.Tests
{
    /// <summary>
    /// The scheme editor (EditorF) driven through its menu handlers on a database of its own, loaded
    /// from 005_ARM/db/schema.sql; its dialogs are answered as a user would.
    /// </summary>
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// One name for every test; the constructor calls TreeDb.NewDb with it before each test.
        /// </summary>
        const string Db = "arm_editor_tests";
        /// <summary>
        /// Binding flags that reach public and private instance members alike.
        /// </summary>
        const BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// xUnit makes a new instance per test, so these capture the state found at the start of
        /// each test.
        /// </summary>
        readonly string conStr = MainVar.ConStr, cwd = Directory.GetCurrentDirectory();
        readonly DM localDM = MainVar.localDM;
        /// <summary>
        /// Opening the editor makes it the main form, so the one found at start is put back in
        /// Dispose.
        /// </summary>
        readonly Form mainForm = MainVar.mainForm as Form;
        readonly List<string> files = new List<string>();
        /// <summary>
        /// Actions for the expected dialogs, used in the order the dialogs appear.
        /// </summary>
        readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        /// <summary>
        /// Forms already handed to an answer; a dialog still open on a later Idle event is not
        /// answered twice.
        /// </summary>
        readonly HashSet<Form> answered = new HashSet<Form>();
        /// <summary>
        /// First failure inside Answer; it is kept and rethrown by Click instead of escaping from
        /// the Idle event.
        /// </summary>
        Exception answerError;

        public EditorTests()
        {
            // Idle fires whenever a message loop, a modal dialog's included, runs out of messages,
            // which is when Answer looks for a new dialog.
            TreeDb.NewDb(Db);
            MainVar.cDB_TYPE = "PG";
            MainVar.ConStr = TreeDb.ConStr(Db);
            MainVar.localDM = new DM();
            Assert.True(MainVar.localDM.Connect());
            Config.Instance.LastDir = Config.Instance.LastObjDir = Path.GetTempPath();
            Application.Idle += Answer;
        }

        public void Dispose()
        {
            // Unhooked first, so no answer runs while the state is being restored.
            Application.Idle -= Answer;
            Directory.SetCurrentDirectory(cwd);
            MainVar.ConStr = conStr;
            MainVar.localDM = localDM;
            MainVar.mainForm = mainForm;
            foreach (string f in files) File.Delete(f);
        }

        /// <summary>Hands the dialog opened last to the next answer; one nobody expects is closed as an error.</summary>
        void Answer(object sender, EventArgs e)
        {
            // The most recently opened modal, visible, unanswered form is taken, e.g. a file
            // dialog opened over another dialog is answered before its owner.
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && !answered.Contains(x));
            if (f == null) return;
            answered.Add(f);
            try
            {
                // An empty queue means the dialog was not expected: its title and control texts go
                // into the error, and the catch closes it so the handler can return.
                if (answers.Count == 0) throw new Exception("Unexpected dialog: " + f.Text + " " + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)));
                answers.Dequeue()(f);
            }
            catch (Exception ex) { answerError = answerError ?? ex; f.Close(); }
        }

        void Then(params Action<Form>[] a) { foreach (var x in a) answers.Enqueue(x); }

        /// <summary>Runs a menu or button handler the way a click does, then checks every dialog was answered.</summary>
        void Click(object o, string handler, object sender = null)
        {
            // The handler runs synchronously, and the dialogs it opens are answered from inside it
            // by Answer; its exceptions arrive wrapped in TargetInvocationException.
            o.GetType().GetMethod(handler, All).Invoke(o, new object[] { sender, EventArgs.Empty });
            // An answer that failed is reported before the leftover check, which then catches a
            // queued answer whose dialog never opened.
            if (answerError != null) throw answerError;
            Assert.Empty(answers);
        }

        static T Get<T>(object o, string name) { return (T)o.GetType().GetField(name, All).GetValue(o); }

        string Temp(string ext)
        {
            // A Guid-based name is unique per call; recording it in files lets Dispose delete it.
            string fn = Path.Combine(Path.GetTempPath(), "editor-test-" + Guid.NewGuid().ToString("N") + ext);
            files.Add(fn);
            return fn;
        }

        /// <summary>Types the path into Mono's file dialog and presses Save or Open.</summary>
        static Action<Form> FileName(string path)
        {
            return f =>
            {
                // Picks the editable plain ComboBox, the file name box, skipping DropDownList
                // combos and ComboBox subclasses.
                f.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
                f.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            };
        }

        /// <summary>Picks the top node of that name in the scheme picker and presses its OK.</summary>
        static Action<Form> Pick(string name)
        {
            return f =>
            {
                // The picker's TreeSchemes field holds the TreeView; Single fails if no top node,
                // or more than one, has that name.
                TreeView tv = Get<TreeSchemes>(f, "TreeControl").Tree;
                tv.SelectedNode = tv.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
                f.GetType().GetMethod("btOK_Click", All).Invoke(f, new object[] { null, EventArgs.Empty });
            };
        }

        /// <summary>
        /// Setting DialogResult closes a modal form with Yes; Close shuts it with its default
        /// result.
        /// </summary>
        static readonly Action<Form> Yes = f => f.DialogResult = DialogResult.Yes;
        static readonly Action<Form> Close = f => f.Close();

        static void Mouse(SchemeControl sc, string ev, int x, int y)
        {
            // The mouse handlers are protected, so they are called by reflection with a single
            // left click at x, y.
            typeof(SchemeControl).GetMethod(ev, All).Invoke(sc, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        /// <summary>
        /// Option picks the drawing tool; press at x, y and release at x1, y1 give the shape's
        /// corners, e.g. RECT from 40,40 to 160,120.
        /// </summary>
        static void Draw(SchemeControl sc, string option, int x, int y, int x1, int y1)
        {
            sc.Option = option;
            Mouse(sc, "OnMouseDown", x, y);
            Mouse(sc, "OnMouseUp", x1, y1);
        }

        /// <summary>
        /// Press, move and release drag a band from x, y to x1, y1 to select what it encloses.
        /// </summary>
        static void Band(SchemeControl sc, int x, int y, int x1, int y1)
        {
            Mouse(sc, "OnMouseDown", x, y);
            Mouse(sc, "OnMouseMove", x1, y1);
            Mouse(sc, "OnMouseUp", x1, y1);
        }

        /// <summary>
        /// Element class names in list order, for short comparisons.
        /// </summary>
        static string[] Types(SchemeControl sc) { return sc.s.ListEle.ConvertAll(e => e.GetType().Name).ToArray(); }

        EditorF NewEditor()
        {
            EditorF ed = new EditorF(MainVar.localDM);
            ed.Show();
            // Lets the shown editor process its pending messages before handlers are called.
            Application.DoEvents();
            return ed;
        }

        [Fact]
        public void Scheme_SavedToFileAndIntoDatabase_ReopensFromBoth()
        {
            string fn = Temp(".shape");
            using (EditorF ed = NewEditor())
            {
                Click(ed, "mnNewScheme_Click");
                SchemeControl sc = Get<SchemeControl>(ed, "curSchemeControl");
                Draw(sc, "RECT", 40, 40, 160, 120);
                Draw(sc, "CIRC", 200, 50, 260, 110);

                // The Save As file dialog gets fn.
                Then(FileName(fn));
                Click(ed, "mnSaveAsDisk_Click");
                // The name dialog gets Substation 1 and OK; the row then has a schemefile, and the
                // scheme's path becomes its id as text.
                Then(f => { Get<TextBox>(f, "edName").Text = "Substation 1"; f.GetType().GetMethod("btOK_Click", All).Invoke(f, new object[] { null, EventArgs.Empty }); });
                Click(ed, "mnSaveAsDB_Click");
                int id = MainVar.localDM.GetNumber("select idscheme from sc_scheme where schemedenom='SCHEME' and schemename='Substation 1' and schemefile is not null");
                Assert.Equal(id.ToString(), sc.getSchemePath());

                // Save writes a later edit into the same row.
                Draw(sc, "TRNGL", 300, 50, 380, 120);
                // With a database path Save writes to row id, so the database copy gets three
                // shapes while the disk file keeps two.
                Click(ed, "mnSave_Click");
                // Closing the page opens one question, answered Yes; afterwards no page is left.
                Then(Yes);
                Click(ed, "mnClosePage_Click");
                Assert.Equal(0, Get<ComponentFactory.Krypton.Navigator.KryptonNavigator>(ed, "TCDoc").Pages.Count);

                Then(Pick("Substation 1"));
                Click(ed, "mnOpenDB_Click");
                sc = Get<SchemeControl>(ed, "curSchemeControl");
                Assert.Equal(new[] { "Rect", "Circ", "Triangle" }, Types(sc));
                Assert.Equal("Substation 1", sc.SchemeName);
                // 160 is x1, the right edge of the first RECT drawn.
                Assert.Equal(160, sc.s.ListEle[0].getX1());

                Then(FileName(fn));
                Click(ed, "mnOpenDisk_Click");
                // The disk copy still has only the two shapes saved before the triangle was drawn.
                Assert.Equal(new[] { "Rect", "Circ" }, Types(Get<SchemeControl>(ed, "curSchemeControl")));
            }
        }

        [Fact]
        public void EditCommands_GroupUngroupAlignAndUndoOfDeleteAndPropertyChange()
        {
            using (EditorF ed = NewEditor())
            {
                Click(ed, "mnNewScheme_Click");
                SchemeControl sc = Get<SchemeControl>(ed, "curSchemeControl");
                Draw(sc, "RECT", 40, 40, 160, 120);
                Draw(sc, "CIRC", 200, 60, 260, 120);
                // References are kept to check later that the very same objects come back.
                Ele rect = sc.s.ListEle[0], circ = sc.s.ListEle[1];

                // A band from 20,20 to 300,200 encloses both shapes, which enables Group.
                Band(sc, 20, 20, 300, 200);
                Assert.True(Get<ToolStripMenuItem>(ed, "mnGroup").Enabled);
                Click(ed, "mnGroup_Click");
                Assert.Equal(new[] { "Group" }, Types(sc));
                // Ungrouping gives back the two original elements, the rectangle still at x 40.
                Click(ed, "mnDelGroup_Click");
                Assert.Equal(2, sc.s.ListEle.Count);
                Assert.Equal(40, rect.getX());

                Band(sc, 20, 20, 300, 200);
                // Align is called with the Top item as sender, so the circle moves to the
                // rectangle's top.
                Click(ed, "btnAlign_ButtonClick", Get<ToolStripMenuItem>(ed, "btnAlignTop"));
                Assert.Equal(rect.getY(), circ.getY());

                // A band from x 190 encloses only the circle (200 to 260) and leaves out the
                // rectangle (40 to 160).
                Band(sc, 190, 20, 300, 200);
                Click(ed, "mnDel_Click");
                Assert.Equal(new[] { "Rect" }, Types(sc));
                // Undo brings back the same circle object, not a copy of it.
                Click(ed, "mnUndo_Click");
                Assert.Contains(circ, sc.s.ListEle);

                // A value changed in the property grid is one undo step.
                Mouse(sc, "OnMouseDown", 60, 60);
                Mouse(sc, "OnMouseUp", 60, 60);
                PropertyGrid pg = Get<PropertyGrid>(ed, "propertyGrid");
                Assert.Same(rect, pg.SelectedObject);
                // The value is set through TypeDescriptor, then the grid's change handler is
                // called, which records one undo step.
                System.ComponentModel.TypeDescriptor.GetProperties(rect)["penWidth"].SetValue(rect, 3f);
                ed.GetType().GetMethod("propertyGrid_PropertyValueChanged", All).Invoke(ed, new object[] { pg, null });
                Assert.True(Get<ToolStripMenuItem>(ed, "mnUndo").Enabled);
                Click(ed, "mnUndo_Click");
                // Undo puts penWidth back to 1.
                Assert.Equal(1f, rect.penWidth);

                // The scheme is not in the database yet: its link editor asks to save it first and keeps the link.
                rect.LinkScheme = new SchemeDescr { shType = 1, shName = "Other", shPath = "5" };
                Mouse(sc, "OnMouseDown", 60, 60);
                Mouse(sc, "OnMouseUp", 60, 60);
                GridItem root = pg.SelectedGridItem;
                while (root.Parent != null) root = root.Parent;
                // Climbs from the selected item to the root, then goes down through the categories
                // to the LinkScheme entry, which serves linkEditor as its ITypeDescriptorContext.
                GridItem link = root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Single(g => g.PropertyDescriptor?.Name == "LinkScheme");
                // The save-first question is the only dialog expected; it is closed.
                Then(Close);
                object v = new linkEditor().EditValue((System.ComponentModel.ITypeDescriptorContext)link, null, link.Value);
                Assert.Null(answerError);
                Assert.Equal("5", ((SchemeDescr)v).shPath);
            }
        }

        [Fact]
        public void Library_ItemAddedInTheEditor_ExportsAndImportsWithItsImage()
        {
            string fn = Temp(".scMenu");
            // Four known bytes to compare after export and import.
            byte[] img = { 1, 2, 3, 4 };
            using (fMenuEditor me = new fMenuEditor())
            {
                me.Show();
                Application.DoEvents();
                TreeView tree = Get<TreeView>(me, "menuTree");
                // Fills the item dialog's denomination and name and presses its Save.
                Action<Form> item(string denom, string name) => f =>
                {
                    Get<TextBox>(f, "edDenom").Text = denom;
                    Get<TextBox>(f, "edName").Text = name;
                    f.GetType().GetMethod("btSave_Click", All).Invoke(f, new object[] { null, EventArgs.Empty });
                };
                Then(item("GROUP", "Valves"));
                Click(me, "btNewGroup_Click");
                tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Valves");
                Then(item("VALVE", "Gate valve"));
                Click(me, "btNewItem_Click");
                // The id of the new VALVE row is needed to attach an image to it; isChanged shows
                // the editor registered the additions.
                int el = MainVar.localDM.GetNumber("select idelement from sc_elementmenu where elementdenom='VALVE'");
                Assert.True(me.isChanged);
                // The image is inserted with Npgsql directly so the byte array goes in as a
                // parameter.
                using (var cmd = new NpgsqlCommand("insert into sc_elementimage values (1, @el, 1, @img)", (NpgsqlConnection)MainVar.localDM.DBCon))
                {
                    cmd.Parameters.AddWithValue("el", el);
                    cmd.Parameters.AddWithValue("img", img);
                    cmd.ExecuteNonQuery();
                }

                // Export asks for the file, then opens one more dialog, which is closed.
                Then(FileName(fn), Close);
                Click(me, "btLibExport_Click");
                // Images and every element with id 200 or more are removed before the file is read
                // back.
                MainVar.localDM.ExecCommand("delete from sc_elementimage");
                MainVar.localDM.ExecCommand("delete from sc_elementmenu where idelement>=200");
                Then(FileName(fn), Close);
                Click(me, "btLibImport_Click");
            }
            int group = MainVar.localDM.GetNumber("select idelement from sc_elementmenu where elementdenom='GROUP' and elementname='Valves'");
            int valve = MainVar.localDM.GetNumber("select idelement from sc_elementmenu where elementdenom='VALVE' and parentref={0} and visible=0", group);
            // The imported group and valve come back with ids of 1000 or more, the valve under the
            // group with visible 0.
            Assert.True(group >= 1000 && valve >= 1000);
            // The image bytes must come back identical.
            Assert.Equal(img, (byte[])MainVar.localDM.GetObject(false, "select img from sc_elementimage where elementref={0} and val=1", valve));
            // The system primitives stay out of the exported library.
            Assert.Equal(1, MainVar.localDM.GetNumber("select count(*) from sc_elementmenu where elementdenom='RECT'"));
        }

        [Fact]
        public void Project_SavedToScProj_OpensInTheEditorAndStartsItsScheme()
        {
            // A project keeps its schemes' paths relative to the program's folder.
            Directory.SetCurrentDirectory(Application.StartupPath);
            // Temp names; the paths are written relative to the program's folder set just above.
            string shape = Temp(".shape"), proj = Temp(".scProj");
            SchemeControl sc = new SchemeControl();
            // A one-rectangle scheme saved straight to disk; SaverFast returns true on success.
            sc.s.addRect(10, 10, 100, 60, System.Drawing.Color.Black, System.Drawing.Color.White, 1, false);
            Assert.True(sc.SaverFast(shape, true));

            psProject p = new psProject(MainVar.localDM);
            // Add Scheme asks for the file; the list's first entry then becomes the start scheme.
            Then(FileName(shape));
            Click(p, "btAddScheme_Click");
            Get<ListBox>(p, "edList").SelectedIndex = 0;
            Click(p, "btSetStart_Click");
            p.ProjectPath = proj;
            Assert.True(p.SaverFast());

            using (EditorF ed = NewEditor())
            {
                Then(FileName(proj));
                // Opening a .scProj gives a page titled by the file name whose first control is a
                // psProject.
                Click(ed, "mnOpenDisk_Click");
                var page = Get<ComponentFactory.Krypton.Navigator.KryptonNavigator>(ed, "TCDoc").SelectedPage;
                psProject opened = (psProject)page.Controls[0];
                Assert.Equal(Path.GetFileNameWithoutExtension(proj), page.Text);
                Assert.Equal(1, opened.GetProjectData.listScheme.Count);
                Assert.Equal(p.getStartScheme.shName, opened.getStartScheme.shName);

                using (Panel host = new Panel())
                {
                    // Start places the start scheme, loaded from the saved file, in a fShowScheme
                    // inside host.
                    opened.Start(host);
                    Assert.Equal(new[] { "Rect" }, Types(((fShowScheme)host.Controls[0]).sControl));
                }
            }
        }

        /// <summary>
        /// The editor makes itself the main form; once it is closed, a database scheme closed in the
        /// workstation opens again.
        /// </summary>
        [Fact]
        public void Workstation_AfterTheEditor_ReopensAClosedDatabaseScheme()
        {
            // The row is inserted, an empty SchemeControl writes its file, and the file is
            // committed; the && chain stops at the first step that fails.
            DbScheme ds = new DbScheme(MainVar.localDM) { Type = DbScheme.ElemType.Scheme, Name = "Substation 2" };
            Assert.True(ds.CommitInsert() && new SchemeControl().SaverToBd(ds.File, ds.Name) && ds.CommitFile());
            // The workstation keeps its scheme forms in a static list; forms other tests closed unshown stay in it.
            ((System.Collections.IList)typeof(MainF).GetField("lFss", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            using (MainF m = new MainF())
            {
                // The editor that mnEditor opens is closed straight away; it is the only dialog
                // expected.
                Then(Close);
                Click(m, "mnEditor_Click");
                TreeNodeCollection schemes = Get<TreeView>(m, "menuTree").Nodes["rootScheme"].Nodes;
                // Two passes: the second shows the scheme closed in the first opens again.
                for (int i = 0; i < 2; i++)
                {
                    // The file is downloaded before each load.
                    Assert.True(ds.DownloadFile());
                    m.GetType().GetMethod("loadFromDBAndShow", All).Invoke(m, new object[] { ds });
                    // Each pass must leave exactly one node under rootScheme.
                    FormTreeNode node = (FormTreeNode)Assert.Single(schemes.Cast<TreeNode>());
                    // The workstation is not shown here, so the scheme's window is made as showing it would.
                    Assert.NotEqual(IntPtr.Zero, ((Form)node.treeObj).Handle);
                    // Closing the node must take it out of the tree.
                    Click(m, "mnTreeClose_Click");
                    Assert.Empty(schemes);
                }
            }
        }

        /// <summary>
        /// A project opened in the editor offers Save, which writes a scheme picked from the database
        /// into the same file as a database member.
        /// </summary>
        [Fact]
        public void Project_OpenedInTheEditor_SavesTheSchemeAddedFromTheDatabase()
        {
            // Only the row is made here; no scheme file is written.
            DbScheme ds = new DbScheme(MainVar.localDM) { Type = DbScheme.ElemType.Scheme, Name = "Substation 3" };
            Assert.True(ds.CommitInsert());
            string proj = Temp(".scProj");
            // An empty project is saved to proj before the editor opens it.
            Assert.True(new psProject(MainVar.localDM) { ProjectPath = proj }.SaverFast());

            using (EditorF ed = NewEditor())
            {
                Then(FileName(proj));
                Click(ed, "mnOpenDisk_Click");
                // Save is enabled as soon as the project page opens.
                Assert.True(Get<ToolStripMenuItem>(ed, "mnSave").Enabled);
                Then(Pick("Substation 3"));
                // Add From DB runs on the project panel, the page's first control; the picker
                // chooses Substation 3.
                Click(Get<ComponentFactory.Krypton.Navigator.KryptonNavigator>(ed, "TCDoc").SelectedPage.Controls[0], "btAddFromDB_Click");
                Click(ed, "mnSave_Click");
            }
            psProject p = new psProject(MainVar.localDM);
            // The reloaded project holds that one scheme as a database member: shType 1, its id as
            // path, its name.
            Assert.True(p.Loader(proj));
            SchemeDescr sd = Assert.Single(p.GetProjectData.listScheme);
            Assert.Equal(new object[] { (byte)1, ds.Id.ToString(), "Substation 3" }, new object[] { sd.shType, sd.shPath, sd.shName });
        }
    }
}
