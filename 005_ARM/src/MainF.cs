/*
 * Runs the main workstation window. After a login and a database version check, it opens schemes
 * and projects from disk or from the database and hosts each scheme form inside the right panel of
 * a split container. Three views are kept in step: the static list lFss of opened forms, the node
 * tree under "rootScheme", and a strip of buttons. The strip is formPanelV or formPanelH, chosen
 * by Config.Instance.useHorizontalPanel. Each FormTreeNode's treeObj starts as a SchemeDescr,
 * DbScheme or psProject and is replaced by the shown form on selection. Window geometry, palette
 * and tree visibility live in Config.Instance, which is saved when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using ARM.Properties;

namespace ARM
{
    /// <summary>
    /// Основная форма программы
    /// </summary>
    public class MainF : ComponentFactory.Krypton.Toolkit.KryptonForm
    {
        /// <summary>
        /// Passed with the "MIN_VERS_SCADA" parameter name to MainVar.CheckVersion in MForm_Load; a
        /// false result ends the application before any scheme can be opened.
        /// </summary>
        private const string MIN_DB_VERSION = "4.7.0";

        /// <summary>
        /// Stays false until MForm_Shown. While it is false, menuTree_AfterSelect does not load
        /// forms and btShowTree_Click does not flip the button, so calls made during construction
        /// only apply stored state.
        /// </summary>
        bool mainWinShowed = false;

        //список запущенных форм с мнемосхемами
        private static readonly List<fForm> lFss = new List<fForm>();

        public static bool IsDemoMode = false;
        Process simulator_process = null;
        //только для чтения
        bool readOnly = true;

        /// <summary>
        /// One data-access object shared by every fShowScheme, psProject, DbScheme and selection
        /// dialog this form creates; MForm_Load or mnEditor_Click creates it if it is still null.
        /// </summary>
        private DM dm = null;

        /// <summary>
        /// Holds the editor only while its modal dialog is open; mnEditor_Click sets it back to
        /// null afterwards.
        /// </summary>
        public static EditorF eform = null;

        /// <summary>
        /// InitializeComponent must run first because every later step touches designer-created
        /// controls. MainVar.mainForm is set before anything else may need the main window.
        /// </summary>
        public MainF()
        {
            InitializeComponent();
            MainVar.mainForm = this;
            mnWindows.Enabled = false;
            mnWindows.Visible = false;
            SetLang();
            setReadOnly();
            SetElementVisable();

            // The menu item borrows the toolbar button's image, so both show the same picture for
            // the same toggle.
            mnShowTree.Image = btShowTree.Image;
            // Both controls start from the saved wShowTree value. The direct btShowTree_Click call
            // then lays out the panels for that value without toggling it, because mainWinShowed
            // is still false.
            btShowTree.Checked = mnShowTree.Checked = Config.Instance.wShowTree;
            btShowTree_Click(null, null);

            // The wait form is process-wide and created only once; btLoadFromBd_Click wraps
            // database downloads in its Busy and NotBusy calls.
            if (ScadaVar.waitForm == null)
                ScadaVar.waitForm = new DoWait(null, null, CommonResource.lbMessage + "...")
                { FormStyle = DoWait.Style.Marquee, };
        }

        /// <summary>
        /// Установим язык формы
        /// </summary>
        void SetLang()
        {
        }

        /// <summary>
        /// Only FULL_ACCESS and FULL_ACCESS_NOUSER count as write access for selteLix. Any other
        /// access level leaves readOnly true.
        /// </summary>
        private void setReadOnly()
        {
            AppAccess aa = MainVar.UserInfo.getAppAccess(AppList.selteLix);
            readOnly = ((aa != AppAccess.FULL_ACCESS) && (aa != AppAccess.FULL_ACCESS_NOUSER));
        }

        void SetElementVisable()
        {

        }

        /// <summary>
        /// Startup order matters. The saved config is reloaded before the geometry is restored. The
        /// password check must pass before the status line and database work. The version check
        /// must pass before DM is created, and the tree images must be loaded before the palette
        /// menu is built.
        /// </summary>
        private void MForm_Load(object sender, EventArgs e)
        {
            this.Text += " (ver. " + Assembly.GetExecutingAssembly().GetName().Version.ToString(4) + ")";

            Config.Reload();

            // A stored size is used only if it is at least 180 wide and 40 high; a saved 150x300,
            // for example, is ignored and the designer size stays.
            if ((Config.Instance.wSize.Height >= 40) && (Config.Instance.wSize.Width >= 180))
            {
                this.Size = Config.Instance.wSize;
            }

            // A stored point is used only when both coordinates are non-negative; (-8, 20), for
            // example, is ignored.
            if ((Config.Instance.wPoint.X >= 0) && (Config.Instance.wPoint.Y >= 0))
            {
                this.Location = Config.Instance.wPoint;
            }

            // A saved Minimized state is turned into Normal, so the window never opens minimized.
            if (Config.Instance.wFormState != FormWindowState.Minimized)
            {
                this.WindowState = Config.Instance.wFormState;
            }
            else this.WindowState = FormWindowState.Normal;

            //Кольоровюю палитра
            krMan.GlobalPaletteMode = ComponentFactory.Krypton.Toolkit.PaletteModeManager.Office2007Blue;
            Pwd.showInTaskBar = false;
            // Any non-zero result from the password dialog ends the program. The return is needed
            // because Application.Exit does not stop the rest of this handler from running.
            if (Pwd.CheckPwd(CommonResource.cUserIdent, "", true, 5, true) != 0)//
            {
                Application.Exit();
                return;
            }
            // The status line shows user, server, database, database type and the DB_VERSION
            // parameter read through MainVar.GetParamStr.
            statusLab.Text = CommonResource.cUser + "-" + Config.Instance.UserName +
                " " + CommonResource.cServer + "-" + Config.Instance.Server + "  " +
                CommonResource.cDB2 + "-" + Config.Instance.DataBase + " (" + Config.Instance.DB_TYPE + ", " +
                CommonResource.cDBvers + "-" + MainVar.GetParamStr("DB_VERSION", false) + ")";

            // Same early exit as the login failure: nothing after this point runs when the
            // database is older than MIN_DB_VERSION.
            if (MainVar.CheckVersion("MIN_VERS_SCADA", MIN_DB_VERSION) == false)
            {
                Application.Exit();
                return;
            }
            if (dm == null) dm = new DM();
            imListControl img = new imListControl();

            // The image list is published in MainVar before dm.LoadTreeImg receives it, so other
            // code reading MainVar.ilConfTree sees the same list.
            MainVar.ilConfTree = img.ilConfTree;
            dm.LoadTreeImg(MainVar.ilConfTree);
            // Built last, so the saved palette it applies overrides the Office2007Blue default set
            // above.
            CreatePaletteMenu();
        }

        /// <summary>
        /// Size and location are stored only in the Normal state, so a maximized window does not
        /// overwrite its restored bounds. The state itself is stored unless minimized, and
        /// Config.Save then persists everything changed during the session, including the palette
        /// and the splitter distance.
        /// </summary>
        private void MForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // сохраним настройки
            if (this.WindowState == FormWindowState.Normal)
            {
                Config.Instance.wSize = this.Size;
                Config.Instance.wPoint = this.Location;
            }
            if (this.WindowState != FormWindowState.Minimized) Config.Instance.wFormState = this.WindowState;

            Config.Instance.Save();
            MainVar.ToDbLog(MainVar.DbLogMessageType.UserInfo, MainVar.UserInfo.userId, String.Format(CommonResource.logUserLogout,MainVar.UserInfo.userName,MainVar.CurrentAppName));
            ScadaVar.IsAppRunning = false;
        }

        /// <summary>
        /// Acts like a radio group: CheckOnClick checks the clicked item and every sibling is
        /// unchecked. The enum in Tag is applied at once and stored in the config, which is written
        /// on closing.
        /// </summary>
        private void mnPaletteItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem mnItem = (ToolStripMenuItem)sender;
            ToolStripMenuItem mnParent = (ToolStripMenuItem)mnItem.OwnerItem;
            foreach (ToolStripMenuItem item in mnParent.DropDownItems)
                if (item != mnItem) item.Checked = false;
            krMan.GlobalPaletteMode = (ComponentFactory.Krypton.Toolkit.PaletteModeManager)(mnItem).Tag;
            Config.Instance.PaletteMode = (ComponentFactory.Krypton.Toolkit.PaletteModeManager)(mnItem).Tag;
        }

        /// <summary>
        /// Rebuilds the palette submenu from scratch, which is why the items are cleared first.
        /// Each of the seven items shows an enum name, carries that enum in Tag and shares
        /// mnPaletteItem_Click.
        /// </summary>
        private void CreatePaletteMenu()
        {
            ToolStripMenuItem mnMenu = mnPalette;
            mnMenu.DropDownItems.Clear();
            ToolStripMenuItem mnItem;
            //ComponentFactory.Krypton.Toolkit.PaletteModeManager.Office2007Black
            mnItem = new ToolStripMenuItem(ComponentFactory.Krypton.Toolkit.PaletteModeManager.Office2007Black.ToString());
            mnItem.Tag = ComponentFactory.Krypton.Toolkit.PaletteModeManager.Office2007Black;
            mnItem.CheckOnClick = true;
            mnItem.Click += new System.EventHandler(mnPaletteItem_Click);
            mnMenu.DropDownItems.Add(mnItem);

            //ComponentFactory.Krypton.Toolkit.PaletteModeManager.Office2007Blue
            mnItem = new ToolStripMenuItem(ComponentFactory.Krypton.Toolkit.PaletteModeManager.Office2007Blue.ToString());
            mnItem.Tag = ComponentFactory.Krypton.Toolkit.PaletteModeManager.Office2007Blue;
            mnItem.CheckOnClick = true;
            mnItem.Click += new System.EventHandler(mnPaletteItem_Click);
            mnMenu.DropDownItems.Add(mnItem);

            //ComponentFactory.Krypton.Toolkit.PaletteModeManager.Office2007Silver
            mnItem = new ToolStripMenuItem(ComponentFactory.Krypton.Toolkit.PaletteModeManager.Office2007Silver.ToString());
            mnItem.Tag = ComponentFactory.Krypton.Toolkit.PaletteModeManager.Office2007Silver;
            mnItem.CheckOnClick = true;
            mnItem.Click += new System.EventHandler(mnPaletteItem_Click);
            mnMenu.DropDownItems.Add(mnItem);

            //ComponentFactory.Krypton.Toolkit.PaletteModeManager.ProfessionalOffice2003
            mnItem = new ToolStripMenuItem(ComponentFactory.Krypton.Toolkit.PaletteModeManager.ProfessionalOffice2003.ToString());
            mnItem.Tag = ComponentFactory.Krypton.Toolkit.PaletteModeManager.ProfessionalOffice2003;
            mnItem.CheckOnClick = true;
            mnItem.Click += new System.EventHandler(mnPaletteItem_Click);
            mnMenu.DropDownItems.Add(mnItem);

            //ComponentFactory.Krypton.Toolkit.PaletteModeManager.ProfessionalSystem
            mnItem = new ToolStripMenuItem(ComponentFactory.Krypton.Toolkit.PaletteModeManager.ProfessionalSystem.ToString());
            mnItem.Tag = ComponentFactory.Krypton.Toolkit.PaletteModeManager.ProfessionalSystem;
            mnItem.CheckOnClick = true;
            mnItem.Click += new System.EventHandler(mnPaletteItem_Click);
            mnMenu.DropDownItems.Add(mnItem);

            //ComponentFactory.Krypton.Toolkit.PaletteModeManager.SparkleBlue
            mnItem = new ToolStripMenuItem(ComponentFactory.Krypton.Toolkit.PaletteModeManager.SparkleBlue.ToString());
            mnItem.Tag = ComponentFactory.Krypton.Toolkit.PaletteModeManager.SparkleBlue;
            mnItem.CheckOnClick = true;
            mnItem.Click += new System.EventHandler(mnPaletteItem_Click);
            mnMenu.DropDownItems.Add(mnItem);

            //ComponentFactory.Krypton.Toolkit.PaletteModeManager.SparkleOrange
            mnItem = new ToolStripMenuItem(ComponentFactory.Krypton.Toolkit.PaletteModeManager.SparkleOrange.ToString());
            mnItem.Tag = ComponentFactory.Krypton.Toolkit.PaletteModeManager.SparkleOrange;
            mnItem.CheckOnClick = true;
            mnItem.Click += new System.EventHandler(mnPaletteItem_Click);
            mnMenu.DropDownItems.Add(mnItem);

            //ComponentFactory.Krypton.Toolkit.PaletteModeManager.SparklePurple
            mnItem = new ToolStripMenuItem(ComponentFactory.Krypton.Toolkit.PaletteModeManager.SparklePurple.ToString());
            mnItem.Tag = ComponentFactory.Krypton.Toolkit.PaletteModeManager.SparklePurple;
            mnItem.CheckOnClick = true;
            mnItem.Click += new System.EventHandler(mnPaletteItem_Click);
            mnMenu.DropDownItems.Add(mnItem);

            // Checks and applies the item whose Tag equals the saved PaletteMode; if none matches,
            // no item is checked and the palette set in MForm_Load stays.
            foreach (ToolStripMenuItem item in mnMenu.DropDownItems)
                if ((ComponentFactory.Krypton.Toolkit.PaletteModeManager)item.Tag == Config.Instance.PaletteMode)
                {
                    item.Checked = true;
                    krMan.GlobalPaletteMode = (ComponentFactory.Krypton.Toolkit.PaletteModeManager)item.Tag;
                }
        }

        /// <summary>
        /// Custom message numbers are handled here, and every message, handled or not, is still
        /// passed on to base.WndProc.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 2035:        // closed via thread
                    {
                        // WParam carries a window handle; the matching form leaves lFss through
                        // DelForm, whose tree cleanup works on menuTree's selected node.
                        fForm f = FindForm(m.WParam);
                        if (f != null) { DelForm(f); }
                        break;
                    }
                case 2101:
                    {
                        string datafile = Marshal.PtrToStringUni(m.LParam);
                        break;
                    }
                case 2102:
                    {
                        // WParam carries a database scheme id. If a hosted form with that Tag is
                        // open, its node is selected; otherwise the scheme is looked up,
                        // downloaded and shown.
                        int id = m.WParam.ToInt32();
                        Form fm = FindWindow(id.ToString());
                        if (fm != null)
                        {
                            // Only direct children of the first root node are compared, so a form
                            // placed under database parent nodes is not reached by this loop.
                            foreach (FormTreeNode n in menuTree.Nodes[0].Nodes)
                            {
                                if (n.treeObj == fm)
                                {
                                    menuTree.SelectedNode = n;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            DbScheme tb = new DbScheme { Id = id, Dm = dm };
                            // The scheme name comes from sc_scheme with the id formatted in as
                            // {0}; loadFromDBAndShow runs only when DownloadFile reports success.
                            tb.Name = dm.GetStringNE("select schemename from sc_scheme where idscheme={0}", id);
                            if (tb.DownloadFile())
                                loadFromDBAndShow(tb);
                        }
                        break;
                    }
            }
            base.WndProc(ref m);
        }

        private void mnAbout_Click(object sender, EventArgs e)
        {
            // MainVar.ToLang picks one of the three titles according to the active language code.
            AboutW.LangTitle = MainVar.ToLang(Config.Instance.activeLanguage, "Міні-SCADA", "JalviLia", "Мини-SCADA");
            using (AboutW a = new AboutW())
            {
                a.ShowDialog();
            }
        }

        /// <summary>
        /// Closing goes through MForm_FormClosing, so settings are saved and the logout is logged.
        /// </summary>
        private void mnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void mnNew_Click(object sender, EventArgs e)
        {
        }

        private void mnOpenFromFile_Click(object sender, EventArgs e)
        {
            // The dialog starts in the last used folder. On OK, LastDir becomes the chosen file's
            // folder before loading; RefreshMenu runs even when the dialog is cancelled.
            using (OpenFileDialog fd = new OpenFileDialog())
            {
                fd.InitialDirectory = Config.Instance.LastDir;
                fd.DefaultExt = "scProj";
                fd.Title = "Відкриття проекту/схеми";
                // Four filter pairs; the first, the default, accepts both project (.scProj) and
                // scheme (.shape) files.
                fd.Filter = "Файли проектів та схем (*.scProj; *.shape)|*.scProj;*.shape" +
                          "|Файли проектів (*.scProj)|*.scProj" + 
                          "|Файли схем (*.shape)|*.shape" +
                          "|" + CommonResource.cAllFiles + " (*.*)|*.*";
                if (fd.ShowDialog(this) == DialogResult.OK)
                {
                    Config.Instance.LastDir = Path.GetDirectoryName(fd.FileName);
                    loadFromDiskAndShow(fd.FileName);
                }
            }
            RefreshMenu();
        }

        /// <summary>
        /// The button is enabled once any loader has recorded Config.Instance.lastName.
        /// </summary>
        private void RefreshMenu()
        {
            btStartLast2.Enabled = !string.IsNullOrEmpty(Config.Instance.lastName);
        }

        /// <summary>
        /// Загрузим схему, если необходимо и покажем
        /// </summary>
        /// <param name="obj">fForm (уже будет показан) или SchemeDescr</param>
        private object ShowSelectForm(object obj)
        {
            // Returns the object the calling node should keep as treeObj. An fForm is re-shown and
            // returned as is. A SchemeDescr returns the already open form or a newly created
            // fShowScheme, so the next selection takes the fForm path. Any exception returns null,
            // which empties the node so menuTree_AfterSelect ignores it afterwards.
            try
            {
                if (obj is fForm)
                {
                    // Looking the form up by handle in lFss means a form already removed by
                    // DelForm is not shown again.
                    fForm f = FindForm(((Control)(obj as fForm)).Handle);
                    if (f != null)
                    {
                        hideAllForm(f);
                        ((Control)f).Visible = true;
                        // Docking is laid out from the back of the z-order, so sending formPanelH
                        // back lets the strip take its edge first and the Fill form gets the rest.
                        formPanelH.SendToBack();
                        if (f is fShowScheme) ((fShowScheme)f).sControl.Active = true;
                    }
                    return obj;
                }
                if (obj is SchemeDescr)
                {
                    SchemeDescr schemeToLoad = (SchemeDescr)obj;
                    // Project schemes are matched by shPath when shType is 1 and by shName when it
                    // is 0.
                    fForm f = FindForm(schemeToLoad);
                    if (f != null)
                    {
                        hideAllForm(f);
                        ((Control)f).Visible = true;
                        formPanelH.SendToBack();
                        if (f is fShowScheme) ((fShowScheme)f).sControl.Active = true;
                        return f;
                    }

                    // AddForm is told not to add a node because the calling node already exists
                    // for this scheme.
                    fShowScheme frm = new fShowScheme(schemeToLoad,dm);
                    ((Control)frm).Text = schemeToLoad.shName;
                    AddForm(frm, false);
                    return frm;
                }

                return obj;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Forms are loaded only after the window is shown. Before that, only the button check
        /// state follows the selection. Errors are swallowed so a failing scheme does not break
        /// tree navigation.
        /// </summary>
        private void menuTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (!(e.Node is FormTreeNode)) return;
                if (((FormTreeNode)e.Node).treeObj == null) return;
                if (mainWinShowed)
                    ((FormTreeNode)e.Node).treeObj = ShowSelectForm(((FormTreeNode)e.Node).treeObj);

                if (((FormTreeNode)e.Node).formToolStripButton != null)
                {
                    UncheckAllButton();
                    ((FormTreeNode)e.Node).formToolStripButton.Checked = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Right-click selects the node under the mouse, because treeMenu and its handlers act on
        /// menuTree.SelectedNode.
        /// </summary>
        private void menuTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                menuTree.SelectedNode = e.Node;
        }

        private void menuTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
        }

        /// <summary>
        /// Searches the controls hosted in Panel2, not lFss, and compares each fForm's Tag text
        /// with id. AddForm sets that Tag to the form's Id.
        /// </summary>
        Form FindWindow(string id)
        {
            foreach (Control c in mainCont.Panel2.Controls)
            {
                if ((c is fForm) && (c.Tag != null) && (c.Tag.ToString() == id))
                {
                    return c as fForm;
                }
            }

            return null;
        }

        /// <summary>
        /// Поиск активного окна
        /// </summary>
        /// <returns>Активное окно (null - не найдено)</returns>
        static Form FindActiveForm()
        {
            // Returns the first visible form in lFss order; hideAllForm normally leaves only one
            // hosted form visible.
            Form FindFormResult = null;
            foreach (fForm f in lFss)
            {
                if (f.Visible == true)
                {
                    FindFormResult = f;
                    break;
                }
            }
            return FindFormResult;
        }

        /// <summary>
        /// Поиск окна по имени
        /// </summary>
        /// <param name="fName">Имя окна</param>
        /// <returns>Окно (null - не найдено)</returns>
        private static fForm FindForm(string fName)
        {
            // Compares the scheme name with the given text; loadFromDiskAndShow passes the full
            // file path here.
            foreach (fForm f in lFss)
            {
                fShowScheme ss = f as fShowScheme;
                if (ss != null && ss.SchemeName == fName)
                    return f;
            }
            return null;
        }

        /// <summary>
        /// Поиск окна в базе
        /// </summary>
        /// <param name="sc">Описание окна</param>
        /// <returns>Окно (null - не найдено)</returns>
        private static fForm FindForm(DbScheme sc)
        {
            // Matches on the decimal text of the database id, so Id 42 matches a scheme named
            // "42".
            foreach (fForm f in lFss)
            {
                fShowScheme ss = f as fShowScheme;
                if (ss != null && ss.SchemeName == sc.Id.ToString())
                    return f;
            }
            return null;
        }

        /// <summary>
        /// Поиск окна по дескриптору формы
        /// </summary>
        /// <param name="fHandle">Дескриптор окна</param>
        /// <returns></returns>
        private static fForm FindForm(IntPtr fHandle)
        {
            // Null entries are skipped before their Handle is read.
            foreach (fForm f in lFss)
            {
                if (f != null && f.Handle == fHandle)
                    return f;
            }
            return null;
        }

        /// <summary>
        /// Поиск окна по описанию схемы
        /// </summary>
        /// <param name="sd">Описаеие схемы</param>
        /// <returns></returns>
        private static fForm FindForm(SchemeDescr sd)
        {
            // shType selects which description field identifies the scheme: 1 compares shPath, 0
            // compares shName, and any other value never matches.
            foreach (fForm f in lFss)
            {
                fShowScheme ss = f as fShowScheme;
                if (sd.shType == 1 && ss != null && ss.SchemeName == sd.shPath)
                    return f;
                if (sd.shType == 0 && ss != null && ss.SchemeName == sd.shName)
                    return f;
            }
            return null;
        }

        /// <summary>
        /// Найти в дереве рекурсивно ноду по ссылке на схему
        /// </summary>
        /// <param name="nodes">список нод</param>
        /// <param name="schemeRef">идентификатор схемы</param>
        /// <returns>нода</returns>
        TreeNode FindNode(TreeNodeCollection nodes, int schemeRef)
        {
            // Depth-first search. Path fields are compared with schemeRef as text, while
            // DbScheme.Id is compared as a number. The foreach casts every child to FormTreeNode,
            // so each searched node must be one.
            foreach (FormTreeNode c in nodes)
            {
                if ((c.treeObj is fShowScheme && ((fShowScheme)c.treeObj).sControl.s.schemePath == schemeRef.ToString()) ||
                    (c.treeObj is SchemeDescr && ((SchemeDescr)c.treeObj).shPath == schemeRef.ToString()) ||
                    (c.treeObj is psProject && ((psProject)c.treeObj).ProjectPath == schemeRef.ToString()) ||
                    (c.treeObj is DbScheme && ((DbScheme)c.treeObj).Id == schemeRef))
                    return c;

                TreeNode res = FindNode(c.Nodes, schemeRef);
                if (res != null)
                    return res;
            }
            return null;
        }

        /// <summary>
        /// TopLevel must be false before Parent is set, because WinForms does not accept a
        /// top-level form as a child control. The form is registered in lFss, hosted in Panel2 and
        /// tagged with its Id. It is then given a tree node or has its existing node selected, and
        /// is shown borderless, filling the panel after the others are hidden.
        /// </summary>
        private void AddForm(fForm fss, bool addtomenu)
        {
            FormTreeNode ftn = null;
            lFss.Add(fss);
            fss.TopLevel = false;
            fss.Parent = mainCont.Panel2;
            formPanelH.SendToBack();
            fss.Tag = fss.Id;
            if (addtomenu)
                ftn = addToMenuTree(fss);
            else if (fss is fShowScheme)
            {
                // Here the Tag must parse as an integer, or Int32.Parse throws. If FindNode finds
                // nothing, SelectedNode becomes null.
                ftn = (FormTreeNode)FindNode(menuTree.Nodes["rootScheme"].Nodes, Int32.Parse(fss.Tag.ToString()));
                menuTree.SelectedNode = ftn;
            }
            hideAllForm(fss);
            fss.WindowState = FormWindowState.Normal;
            fss.FormBorderStyle = FormBorderStyle.None;
            fss.Dock = DockStyle.Fill;
            fss.Show();
            if (fss is fShowScheme)
            {
                (fss as fShowScheme).AutoScaleOnOpen = Config.Instance.SchemeAutoScaleOnOpen;
            }

            #region преобразование узла
            // When the new node sits under a database scheme node, that parent also gets a form
            // through CreateFormFromDbScheme, which reuses an open one or calls AddForm without
            // adding a node. The form replaces the parent's treeObj.
            if (ftn != null) //преобразуем дерево - если родительская нода является схемой из базы, то строим для неё форму
            {
                FormTreeNode node = ftn.Parent as FormTreeNode;
                if (node != null && node.treeObj is DbScheme && ((DbScheme)node.treeObj).Type == DbScheme.ElemType.Scheme)
                {
                    DbScheme sch = node.treeObj as DbScheme;
                    fForm f = CreateFormFromDbScheme(sch, false);
                    node.treeObj = f;
                }
            }
            #endregion
        }

        /// <summary>
        /// The tree cleanup in delFromMenuTree removes the selected node, not a node looked up for
        /// fss.
        /// </summary>
        private void DelForm(fForm fss)
        {
            lFss.Remove(fss);
            delFromMenuTree();
        }

        /// <summary>
        /// Only fShowScheme and psProject get nodes; anything else returns null. A project gets one
        /// node plus a child and a strip button per SchemeDescr. A scheme gets one node, placed
        /// under database parent nodes or loaded from its file, depending on its Tag.
        /// </summary>
        private FormTreeNode addToMenuTree(Control fss)
        {
            FormTreeNode ftn = null;
            TreeNode tn = null;
           
            if ((fss is fShowScheme) || (fss is psProject))
                tn = menuTree.Nodes["rootScheme"];
            
            if (tn != null)
            {
                if (fss is psProject)
                {
                    psProject prj = fss as psProject;
                    FormTreeNode tnn = new FormTreeNode();
                    tn.Nodes.Add(tnn);
                    tnn.Name = fss.Name;             
                    tnn.Text = prj.ProjectName;
                    tnn.ContextMenuStrip = treeMenu;
                    tnn.treeObj = prj;

                    //обработка схем проекта
                    FormTreeNode nodeStFrm = null, nodeFrFrm = null;
                    bool frfrm = true;
                    // Child nodes keep the bare SchemeDescr; the form is created only when the
                    // node is first selected after the window is shown.
                    foreach (SchemeDescr s in prj.GetProjectData.listScheme)
                    {
                        FormTreeNode t = new FormTreeNode();
                        tnn.Nodes.Add(t);
                        t.Name = fss.Name;
                        t.Text = s.shName;
                        t.ContextMenuStrip = treeMenu;
                        t.treeObj = s;
                        // Scheme children take the root's image index, so the strip buttons built
                        // by AddToPanel show the same icon.
                        t.ImageIndex = tn.ImageIndex;
                        t.SelectedImageIndex = t.ImageIndex;
                        AddToPanel(t);
                        if (frfrm)
                        {
                            frfrm = false;
                            nodeFrFrm = t;
                        }
                        if (Equals(s, prj.getStartScheme)) nodeStFrm = t;
                    }
                    // Selection goes to the project's start scheme, or to its first scheme when no
                    // start scheme matches. The project node itself has no button and is never
                    // selected here.
                    if (nodeStFrm != null)
                    {
                        menuTree.SelectedNode = nodeStFrm;
                        UncheckAllButton();
                        nodeStFrm.formToolStripButton.Checked = true;
                    }
                    else if (nodeFrFrm != null)
                    {
                        menuTree.SelectedNode = nodeFrFrm;
                        UncheckAllButton();
                        nodeFrFrm.formToolStripButton.Checked = true;
                    }
                }
                else
                {
                    // Index 3 is the image keyed "SCHEM" in imTree.
                    int ImageIndex = 3;//hard-coded!

                    //определим тип ноды - схема из файла или из базы
                    int schid;
                    // A numeric Tag such as "17" means a database scheme, and its parent group
                    // nodes are created first. A Tag naming an existing file means a disk scheme.
                    // With neither, no node is added and null is returned.
                    if (Int32.TryParse(fss.Tag.ToString(), out schid)) //это схема из базы
                    {
                        DbScheme tb = new DbScheme(dm) { Id = schid, LoadParents = true };
                        tb.InitFields();
                        // CreateParentNodes returns the node under which the scheme's own node is
                        // added.
                        tn = tb.CreateParentNodes(tn, treeMenu, tb, tn.ImageIndex);
                    }
                    else if (File.Exists(fss.Tag.ToString()))//это схема с диска
                    {
                        (fss as fShowScheme).sControl.LoaderFromFile(fss.Tag.ToString());
                    }
                    else return ftn;

                    FormTreeNode ftn1 = new FormTreeNode();
                    tn.Nodes.Add(ftn1);
                    ftn1.Name = fss.Tag.ToString();
                    ftn1.Text = fss.Text;
                    ftn1.ContextMenuStrip = treeMenu;
                    ftn1.treeObj = fss;
                    ftn1.ImageIndex = ImageIndex;
                    ftn1.SelectedImageIndex = ftn1.ImageIndex;
                    AddToPanel(ftn1);
                    // Selecting the new node raises AfterSelect, which also checks its strip
                    // button.
                    menuTree.SelectedNode = ftn1;
                    ftn = ftn1;
                }
            }
            return ftn;
        }

        /// <summary>
        /// Each strip is visible exactly when it holds at least one button.
        /// </summary>
        private void setVHPanelVisible()
        {
            formPanelV.Visible = formPanelV.Items.Count > 0;
            formPanelH.Visible = formPanelH.Items.Count > 0;
        }

        /// <summary>
        /// Works only on the selected node and never removes a project node. Its button is removed
        /// from whichever strip the current useHorizontalPanel setting selects.
        /// </summary>
        private void delFromMenuTree()
        {
            if (menuTree.SelectedNode != null && menuTree.SelectedNode is FormTreeNode &&
                (menuTree.SelectedNode as FormTreeNode).treeObj != null &&
                !((menuTree.SelectedNode as FormTreeNode).treeObj is psProject))
            {
                    
                if (menuTree.SelectedNode is FormTreeNode && ((FormTreeNode)menuTree.SelectedNode).formToolStripButton != null)
                {
                    if (!Config.Instance.useHorizontalPanel) formPanelV.Items.Remove(((FormTreeNode)menuTree.SelectedNode).formToolStripButton);
                    else formPanelH.Items.Remove(((FormTreeNode)menuTree.SelectedNode).formToolStripButton);
                    setVHPanelVisible();
                }
                 
                menuTree.SelectedNode.Remove();
            }
        }

        /// <summary>
        /// Добавление кнопочки в панель
        /// </summary>
        /// <param name="node">нода в дереве схем</param>
        void AddToPanel(FormTreeNode node)
        {
            // All buttons are unchecked first, so the new one, created checked, is the only
            // checked button. The node and the button reference each other, which lets clicks on
            // either side find the other.
            UncheckAllButton();
            FormToolStripButton butt = new FormToolStripButton();
            butt.formTreeNode = node;
            node.formToolStripButton = butt;
            if (node.ImageIndex >= 0)
                butt.Image = imTree.Images[node.ImageIndex];
            butt.ImageTransparentColor = System.Drawing.Color.Magenta;
            butt.Name = "tsbutt";
            butt.Text = node.Text;
            // The vertical strip uses a smaller Arial font with the text above the image; the
            // horizontal strip uses bold Segoe UI.
            if (!Config.Instance.useHorizontalPanel)
            {
                butt.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
                butt.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            }
            else butt.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold);
            butt.Checked = true;
            butt.Click += new System.EventHandler(PanelButton_Click);
            butt.MouseUp += new System.Windows.Forms.MouseEventHandler(PanelButton_MouseUp);
            if (!Config.Instance.useHorizontalPanel) formPanelV.Items.Add(butt);
            else formPanelH.Items.Add(butt);

            setVHPanelVisible();
        }

        /// <summary>
        /// A checked button already stands for the shown form, so clicking it does nothing.
        /// Otherwise its node is selected, and while formPanelV is visible the selection handler is
        /// also called directly.
        /// </summary>
        private void PanelButton_Click(object sender, EventArgs e)
        {
            if (((ToolStripButton)sender).Checked) return;
            bool f = menuTree.SelectedNode != ((FormToolStripButton)sender).formTreeNode;
            if (f)
            {
                menuTree.SelectedNode = ((FormToolStripButton)sender).formTreeNode;
                if (formPanelV.Visible)
                    menuTree_AfterSelect(sender, new TreeViewEventArgs(menuTree.SelectedNode));
            }
        }

        /// <summary>
        /// Opens the tree menu beside a right-clicked checked button. The start point is the form
        /// location offset by 4 and, vertically, by mainCont's top plus 32. Each earlier button
        /// adds its size plus 2; for example, two 40-high buttons above push y down by 84.
        /// </summary>
        private void PanelButton_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (!((ToolStripButton)sender).Checked) return;
                int x = e.X + Location.X+4;
                int y = e.Y + mainCont.Location.Y + Location.Y + 32;

                if (!Config.Instance.useHorizontalPanel)
                {
                    foreach (ToolStripItem t in formPanelV.Items)
                    {
                        if (t == sender)
                        {
                            break;
                        }
                        y += t.Height + 2;
                    }
                }
                else
                {
                    foreach (ToolStripItem t in formPanelH.Items)
                    {
                        if (t == sender)
                        {
                            break;
                        }
                        x += t.Width + 2;
                    }
                }

                // The node is selected before the menu opens, because the menu's handlers act on
                // the selected node.
                menuTree.SelectedNode = ((FormToolStripButton)sender).formTreeNode;
                treeMenu.Show(x, y);
            }
        }

        /// <summary>
        /// Only the strip in use is cleared; the other strip is left as it is.
        /// </summary>
        private void UncheckAllButton()
        {
            if (!Config.Instance.useHorizontalPanel)
            {
                foreach (ToolStripItem butt in formPanelV.Items)
                    if (butt is ToolStripButton)
                        (butt as ToolStripButton).Checked = false;
            }
            else
            {
                foreach (ToolStripItem butt in formPanelH.Items)
                    if (butt is ToolStripButton)
                        (butt as ToolStripButton).Checked = false;
            }
        }

        /// <summary>
        /// Hides every visible control in Panel2 except ff and tool strips, so formPanelH stays on
        /// screen.
        /// </summary>
        private void hideAllForm(Control ff)
        {
            foreach (Control f in mainCont.Panel2.Controls)
                if (f.Visible && (f != ff) && !(f is ToolStrip))
                    f.Visible = false;
        }

        /// <summary>
        /// An already hosted window with this path as Tag is activated instead of loaded again. A
        /// ".scProj" file becomes a project that is added to the tree and started in Panel2. Any
        /// other file opens as a scheme. Each successful load records the last-opened source (0 for
        /// disk) and type (0 project, 1 scheme).
        /// </summary>
        private void loadFromDiskAndShow(string fName)
        {
            Form f = FindWindow(fName);
            if (f != null)
            {
                f.Activate();
                f.Parent = mainCont.Panel2;
            }
            else
            {
                if (Path.GetExtension(fName) == ".scProj")
                {
                    psProject prj = new psProject(dm);
                    if (prj.Loader(fName))
                    {
                        Config.Instance.lastIsDB = 0;
                        Config.Instance.lastType = 0;
                        Config.Instance.lastName = fName;
                        prj.ProjectName = Path.GetFileNameWithoutExtension(fName);

                        addToMenuTree(prj);
                        prj.Start(mainCont.Panel2);
                    }
                }
                else
                {
                    fForm fss = null;
                    try
                    {
                        // An already open scheme with this path is reused as it is. If creating or
                        // adding the form throws, the new form is disposed and the last-opened
                        // settings are left unchanged.
                        fss = FindForm(fName);
                        if (fss == null)
                        {
                            fss = new fShowScheme(fName, dm);
                            ((Control)fss).Text = Path.GetFileNameWithoutExtension(fName);
                            AddForm(fss, true);
                        }

                        Config.Instance.lastIsDB = 0;
                        Config.Instance.lastType = 1;
                        Config.Instance.lastName = fName;
                    }
                    catch (System.Exception)
                    {
                        if (fss != null)
                        {
                            fss.Dispose();
                            fss = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires DownloadFile to have filled sc.File. Projects are read from that stream and
        /// schemes become forms; the stream is closed afterwards in both cases and for any other
        /// element type.
        /// </summary>
        void loadFromDBAndShow(DbScheme sc)
        {
            if (sc.Type == DbScheme.ElemType.Project)
            {
                psProject prj = new psProject(dm);
                if (prj.LoaderFromBd(sc.File))
                {
                    // The project's path becomes its database id as text, which lets FindNode
                    // match it against a scheme id later.
                    prj.ProjectPath = sc.Id.ToString();
                    Config.Instance.lastIsDB = 1;
                    Config.Instance.lastType = 0;
                    Config.Instance.lastName = sc.Id.ToString();

                    addToMenuTree(prj);
                    prj.Start(mainCont.Panel2);
                }
            }
            else if (sc.Type == DbScheme.ElemType.Scheme)
            {
                CreateFormFromDbScheme(sc, true);
            }

            sc.File.Close();
        }

        /// <summary>
        /// Returns the open or newly created form, or null on failure after printing the exception
        /// and disposing the partly built form. Last-opened settings are recorded with source 1 and
        /// type 1.
        /// </summary>
        private fForm CreateFormFromDbScheme(DbScheme sc, bool addToTree)
        {
            fForm fss = null;
            try
            {
                fss = FindForm(sc);
                if (fss == null)
                {
                    fss = new fShowScheme(sc,dm);
                    (fss as fShowScheme).AutoScaleOnOpen = Config.Instance.SchemeAutoScaleOnOpen;
                    ((Control)fss).Text = sc.Name;
                    AddForm(fss, addToTree);
                }
                Config.Instance.lastIsDB = 1;
                Config.Instance.lastType = 1;
                Config.Instance.lastName = sc.Id.ToString();
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex);
                if (fss != null)
                {
                    fss.Dispose();
                    fss = null;
                }
            }
            return fss;
        }

        /// <summary>
        /// Offers a single scheme chosen from the user's allowed schemas. A scheme already present
        /// anywhere under the first root is only selected. Otherwise it is downloaded while the
        /// wait form is busy, and an empty download only shows a warning.
        /// </summary>
        private void btLoadFromBd_Click(object sender, EventArgs e)
        {
            DbScheme.ElemType elem = DbScheme.ElemType.Scheme;
            TreeSchemesSelect tf = new TreeSchemesSelect(dm, SelectionMode.One, String.Empty, TreeSchemesSelect.EditMode.Disable, DbScheme.ElemType.NotGroup, string.Empty, false, MainVar.UserInfo.getAllowedSchemas(dm),elem);
            if (tf.ShowDialog(this) == DialogResult.OK)
            {
                //проверим, может уже отображается мнемосхема
                TreeNode nodee = FindNode(menuTree.Nodes[0].Nodes, tf.SelectedNode.Scheme.Id);
                if (nodee != null)
                {
                    menuTree.SelectedNode = nodee;
                    return;
                }

                ScadaVar.waitForm.Busy();
                if (tf.SelectedNode.Scheme.DownloadFile())
                {
                    if (tf.SelectedNode.Scheme.File.Length == 0)
                        Msg.ShowMessage(this, "Елемент пустий...", CommonResource.cWarning, MessageBoxIcon.Warning);
                    else
                    {
                        loadFromDBAndShow(tf.SelectedNode.Scheme);
                    }
                }
                ScadaVar.waitForm.NotBusy();
            }
            RefreshMenu();
        }

        private void btLoad_ButtonClick(object sender, EventArgs e)
        {
            // The main part of the split button just opens its drop-down with the disk and
            // database choices.
            btLoad.ShowDropDown();
        }

        private void btLoadFromDisk_Click(object sender, EventArgs e)
        {
            mnOpenFromFile_Click(sender, e);
        }

        /// <summary>
        /// Children are closed before their parent. A node holding a form has the form closed, its
        /// strip button removed and the node itself removed. A node holding anything else, such as
        /// a DbScheme group, is kept after its children are processed.
        /// </summary>
        void CloseTreeNode(FormTreeNode treeNode)
        {
            foreach (FormTreeNode n in treeNode.Nodes)
                CloseTreeNode(n);
            object obj = treeNode.treeObj;
            if (obj is fForm)
            {
                ((fForm)obj).Close();
                // A project's scheme goes with its panel button (the close message drops only the selected node's).
                if (treeNode.formToolStripButton != null)
                    if (!Config.Instance.useHorizontalPanel) formPanelV.Items.Remove(treeNode.formToolStripButton); else formPanelH.Items.Remove(treeNode.formToolStripButton);
                treeNode.Remove();
            }
            else if (obj is psProject)
            {
                // Walks the selected node's remaining children, including schemes never opened.
                // Each removal shifts the next child into the same index, so i-- keeps the loop at
                // that slot; three children take three passes at index 0.
                for (int i = 0; i < menuTree.SelectedNode.Nodes.Count; i++)
                {
                    FormTreeNode n = ((FormTreeNode)menuTree.SelectedNode.Nodes[i]);
                    if (n.treeObj is fForm) ((fForm)n.treeObj).Close();
                    if (!Config.Instance.useHorizontalPanel) formPanelV.Items.Remove(n.formToolStripButton);
                    else formPanelH.Items.Remove(n.formToolStripButton);
                    n.Remove();
                    i--;
                }
                menuTree.SelectedNode.Remove();
            }
        }


        /// <summary>
        /// The editor runs modally. eform is cleared afterwards, so each open builds a new EditorF.
        /// Exceptions from the editor are swallowed. The editor makes itself MainVar.mainForm, so the
        /// workstation takes it back once the editor is gone.
        /// </summary>
        private void mnEditor_Click(object sender, EventArgs e)
        {
            try
            {
                // The editor receives the same DM instance as the workstation.
                if (dm == null) dm = new DM();
                if (eform == null) eform = new EditorF(dm);
                eform.ShowDialog();
                eform = null;
            }
            catch { }
            MainVar.mainForm = this;
        }
        
        /// <summary>
        /// The button is toggled only after the window is shown. In vertical mode, hiding the tree
        /// saves the splitter distance and narrows Panel1 to formPanelV's width (32 in the
        /// designer) with no splitter. Showing the tree restores both. In horizontal mode Panel1 is
        /// collapsed instead. The closing setVHPanelVisible then sets each strip's visibility from
        /// its button count.
        /// </summary>
        private void btShowTree_Click(object sender, EventArgs e)
        {
            if (mainWinShowed)
            {
                btShowTree.Checked = !btShowTree.Checked;
                mnShowTree.Checked = btShowTree.Checked;
            }
            if (!Config.Instance.useHorizontalPanel)
            {
                formPanelH.Visible = false;
                if (btShowTree.Checked)
                {
                    menuTree.Visible = true;
                    formPanelV.Visible = false;
                    mainCont.SplitterDistance = Config.Instance.wSplitterDistance;
                    mainCont.SplitterWidth = 5;
                }
                else
                {
                    menuTree.Visible = false;
                    formPanelV.Visible = true;
                    Config.Instance.wSplitterDistance = mainCont.SplitterDistance;
                    mainCont.SplitterDistance = formPanelV.Width;
                    mainCont.SplitterWidth = 0;
                }
            }
            else
            {
                formPanelV.Visible = false;
                if (btShowTree.Checked)
                {
                    formPanelH.Visible = false;
                    mainCont.Panel1Collapsed = false;
                }
                else
                {
                    formPanelH.Visible = true;
                    Config.Instance.wSplitterDistance = mainCont.SplitterDistance;
                    mainCont.Panel1Collapsed = true;
                }
            }
            setVHPanelVisible();
        }

        /// <summary>
        /// The size is saved only in the Normal state. Scheme scaling follows both Normal and
        /// Maximized sizes, and minimizing changes nothing.
        /// </summary>
        private void MForm_SizeChanged(object sender, EventArgs e)
        {
            //Сохраняем размер окна
            if (this.WindowState == FormWindowState.Normal && this.Visible) Config.Instance.wSize = Size;
            //Меняем размер мнемосхемы

            if ((this.WindowState == FormWindowState.Normal || this.WindowState == FormWindowState.Maximized) && this.Visible)
            {
                ScadaVar.SetFormScale(this.Size);
            }
        }

        private void MForm_Shown(object sender, EventArgs e)
        {
            // Once set, the node selected during startup is replayed through menuTree_AfterSelect,
            // so its scheme is actually loaded now.
            mainWinShowed = true;
            try
            {
                if (menuTree.SelectedNode != null)
                {
                    TreeViewEventArgs e1 = new TreeViewEventArgs(menuTree.SelectedNode);
                    menuTree_AfterSelect(menuTree, e1);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Only a Normal, visible window updates the saved position, matching the checks in
        /// MForm_FormClosing.
        /// </summary>
        private void MForm_LocationChanged(object sender, EventArgs e)
        {
            //Сохраняем позицию окна
            if (this.WindowState == FormWindowState.Normal && this.Visible) Config.Instance.wPoint = Location;
        }

        private void mnShowTree_CheckStateChanged(object sender, EventArgs e)
        {
            // Also fires when btShowTree_Click copies the button state into mnShowTree, so the
            // saved value follows both controls.
            Config.Instance.wShowTree = mnShowTree.Checked;
        }

        private void mnShowTree_Click(object sender, EventArgs e)
        {
            btShowTree_Click(sender, e);
        }

        private void mnLang_Click(object sender, System.EventArgs e)
        {
            // The item's Tag must hold a language code different from the active one. An unknown
            // code leaves everything unchanged; a known one is applied and then saved in the
            // config.
            ToolStripMenuItem mnu = sender as ToolStripMenuItem;
            if (mnu != null && mnu.Tag != null && Config.Instance.activeLanguage != mnu.Tag.ToString())
            {
                ILanguageTemplate lang = Languages.FindByCode(mnu.Tag.ToString());
                if (lang != null)
                {
                    MainVar.SetLanguage(lang);
                    Config.Instance.activeLanguage = lang.ISOCode;
                    SetLang();
                }
            }
        }

        private void treeMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Nodes without a treeObj are treated as a plain object, which hides Close.
            TreeNode itemSelected = menuTree.SelectedNode;
            if (itemSelected == null) return;
            object treeObj = itemSelected is FormTreeNode && ((FormTreeNode)itemSelected).treeObj != null ?
                                ((FormTreeNode)itemSelected).treeObj : new object();
            Type[] mustCloseClasses = new Type[] { typeof(fShowScheme), typeof(psProject), typeof(DbScheme) };
            // GetType is compared exactly, so Close appears only for these three exact types and
            // not for SchemeDescr children.
            mnTreeClose.Visible = mustCloseClasses.Contains(treeObj.GetType());
            // Open shows only on nodes named "rootScheme" or "rootTrend", and Create only on
            // "rootTrend".
            if (itemSelected.Name != "rootScheme" && itemSelected.Name != "rootTrend") mnTreeOpen.Visible = false;
            else mnTreeOpen.Visible = true;
            mnTreeCreate.Visible = itemSelected.Name == "rootTrend";
        }

        private void mnTreeOpen_Click(object sender, EventArgs e)
        {
            if (menuTree.SelectedNode == null) return;
            // Opening from the scheme root runs the same database load as the toolbar item.
            if (menuTree.SelectedNode.Name == "rootScheme")
                btLoadFromBd.PerformClick();
        }

        private void mnTreeCreate_Click(object sender, EventArgs e)
        {
            if (menuTree.SelectedNode == null) return;
        }

        private void mnTreeClose_Click(object sender, EventArgs e)
        {
            // Closing starts from the selected node and goes through CloseTreeNode's recursive
            // cleanup.
            if (menuTree.SelectedNode != null && menuTree.SelectedNode is FormTreeNode &&
                (menuTree.SelectedNode as FormTreeNode).treeObj != null)
            {
                CloseTreeNode(menuTree.SelectedNode as FormTreeNode);
            }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns krMan, treeMenu and imTree.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the "rootScheme" root node that addToMenuTree and AddForm look up by name. It
        /// puts menuTree and formPanelV in Panel1 and formPanelH in Panel2, where the scheme forms
        /// are hosted later. It starts with toolStrip, InfoTool and the windows menu hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainF));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Схеми");
            this.krMan = new ComponentFactory.Krypton.Toolkit.KryptonManager(this.components);
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.mnFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnOpenScheme = new System.Windows.Forms.ToolStripMenuItem();
            this.mnOpenFromFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnOpenFromDB = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnEditor = new System.Windows.Forms.ToolStripMenuItem();
            this.mnRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.mnTimeRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.mnToExcel = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnPrintSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.mnPrintPreview = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mnShowTree = new System.Windows.Forms.ToolStripMenuItem();
            this.mnPalette = new System.Windows.Forms.ToolStripMenuItem();
            this.mnAppLang = new System.Windows.Forms.ToolStripMenuItem();
            this.mnUk = new System.Windows.Forms.ToolStripMenuItem();
            this.mnEn = new System.Windows.Forms.ToolStripMenuItem();
            this.mnRu = new System.Windows.Forms.ToolStripMenuItem();
            this.mnsep2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnWindows = new System.Windows.Forms.ToolStripMenuItem();
            this.mnCascade = new System.Windows.Forms.ToolStripMenuItem();
            this.mnTileVertical = new System.Windows.Forms.ToolStripMenuItem();
            this.mnTileHorizontal = new System.Windows.Forms.ToolStripMenuItem();
            this.mnCloseAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnArrangeIcons = new System.Windows.Forms.ToolStripMenuItem();
            this.mnAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLab = new System.Windows.Forms.ToolStripStatusLabel();
            this.InfoTool = new System.Windows.Forms.ToolStrip();
            this.btShowTree = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.labLastData = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.labOIK = new System.Windows.Forms.ToolStripLabel();
            this.treeMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnTreeOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnTreeCreate = new System.Windows.Forms.ToolStripMenuItem();
            this.mnTreeClose = new System.Windows.Forms.ToolStripMenuItem();
            this.imTree = new System.Windows.Forms.ImageList(this.components);
            this.menuTree = new System.Windows.Forms.TreeView();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btLoad = new System.Windows.Forms.ToolStripSplitButton();
            this.btLoadFromDisk = new System.Windows.Forms.ToolStripMenuItem();
            this.btLoadFromBd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.btStartLast2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.btViewData2 = new System.Windows.Forms.ToolStripButton();
            this.mainCont = new ComponentFactory.Krypton.Toolkit.KryptonSplitContainer();
            this.formPanelV = new System.Windows.Forms.ToolStrip();
            this.formPanelH = new System.Windows.Forms.ToolStrip();
            this.menuStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.InfoTool.SuspendLayout();
            this.treeMenu.SuspendLayout();
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainCont)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainCont.Panel1)).BeginInit();
            this.mainCont.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainCont.Panel2)).BeginInit();
            this.mainCont.Panel2.SuspendLayout();
            this.mainCont.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnFile,
            this.mnWindows,
            this.mnAbout});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.MdiWindowListItem = this.mnWindows;
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(909, 24);
            this.menuStrip.TabIndex = 1;
            this.menuStrip.Text = "MenuStrip";
            // 
            // mnFile
            // 
            this.mnFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnNew,
            this.mnOpenScheme,
            this.toolStripSeparator3,
            this.mnEditor,
            this.mnRefresh,
            this.mnTimeRefresh,
            this.mnToExcel,
            this.toolStripSeparator4,
            this.mnPrintSetup,
            this.mnPrint,
            this.mnPrintPreview,
            this.toolStripSeparator5,
            this.mnOptions,
            this.mnsep2,
            this.mnExit});
            this.mnFile.ImageTransparentColor = System.Drawing.SystemColors.ActiveBorder;
            this.mnFile.Name = "mnFile";
            this.mnFile.Size = new System.Drawing.Size(58, 20);
            this.mnFile.Text = "&Робота";
            // 
            // mnNew
            // 
            this.mnNew.Image = ((System.Drawing.Image)(resources.GetObject("mnNew.Image")));
            this.mnNew.ImageTransparentColor = System.Drawing.Color.Silver;
            this.mnNew.Name = "mnNew";
            this.mnNew.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.mnNew.Size = new System.Drawing.Size(203, 22);
            this.mnNew.Text = "Схема";
            this.mnNew.Visible = false;
            this.mnNew.Click += new System.EventHandler(this.mnNew_Click);
            // 
            // mnOpenScheme
            // 
            this.mnOpenScheme.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnOpenFromFile,
            this.mnOpenFromDB});
            this.mnOpenScheme.Image = global::ARM.Properties.Resources.open16;
            this.mnOpenScheme.Name = "mnOpenScheme";
            this.mnOpenScheme.Size = new System.Drawing.Size(203, 22);
            this.mnOpenScheme.Text = "Відкрити схему";
            // 
            // mnOpenFromFile
            // 
            this.mnOpenFromFile.Image = global::ARM.Properties.Resources.open16;
            this.mnOpenFromFile.Name = "mnOpenFromFile";
            this.mnOpenFromFile.Size = new System.Drawing.Size(180, 22);
            this.mnOpenFromFile.Text = "З файлу";
            this.mnOpenFromFile.Click += new System.EventHandler(this.mnOpenFromFile_Click);
            // 
            // mnOpenFromDB
            // 
            this.mnOpenFromDB.Image = global::ARM.Properties.Resources.database_go;
            this.mnOpenFromDB.Name = "mnOpenFromDB";
            this.mnOpenFromDB.Size = new System.Drawing.Size(180, 22);
            this.mnOpenFromDB.Text = "З бази даних";
            this.mnOpenFromDB.Click += new System.EventHandler(this.btLoadFromBd_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(200, 6);
            this.toolStripSeparator3.Visible = false;
            // 
            // mnEditor
            // 
            this.mnEditor.Image = global::ARM.Properties.Resources.setting16;
            this.mnEditor.Name = "mnEditor";
            this.mnEditor.Size = new System.Drawing.Size(203, 22);
            this.mnEditor.Text = "Редактор схем";
            this.mnEditor.Click += new System.EventHandler(this.mnEditor_Click);
            // 
            // mnRefresh
            // 
            this.mnRefresh.Enabled = false;
            this.mnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("mnRefresh.Image")));
            this.mnRefresh.Name = "mnRefresh";
            this.mnRefresh.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.mnRefresh.Size = new System.Drawing.Size(203, 22);
            this.mnRefresh.Text = "Оновити дані";
            this.mnRefresh.Visible = false;
            // 
            // mnTimeRefresh
            // 
            this.mnTimeRefresh.CheckOnClick = true;
            this.mnTimeRefresh.Enabled = false;
            this.mnTimeRefresh.Image = ((System.Drawing.Image)(resources.GetObject("mnTimeRefresh.Image")));
            this.mnTimeRefresh.ImageTransparentColor = System.Drawing.Color.Silver;
            this.mnTimeRefresh.Name = "mnTimeRefresh";
            this.mnTimeRefresh.Size = new System.Drawing.Size(203, 22);
            this.mnTimeRefresh.Text = "Циклічне оновлення";
            this.mnTimeRefresh.Visible = false;
            // 
            // mnToExcel
            // 
            this.mnToExcel.Enabled = false;
            this.mnToExcel.Image = ((System.Drawing.Image)(resources.GetObject("mnToExcel.Image")));
            this.mnToExcel.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.mnToExcel.Name = "mnToExcel";
            this.mnToExcel.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.mnToExcel.Size = new System.Drawing.Size(203, 22);
            this.mnToExcel.Text = "&Зберегти в Excel";
            this.mnToExcel.Visible = false;
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(200, 6);
            this.toolStripSeparator4.Visible = false;
            // 
            // mnPrintSetup
            // 
            this.mnPrintSetup.Name = "mnPrintSetup";
            this.mnPrintSetup.Size = new System.Drawing.Size(203, 22);
            this.mnPrintSetup.Text = "Налаштування печаті";
            this.mnPrintSetup.Visible = false;
            // 
            // mnPrint
            // 
            this.mnPrint.Enabled = false;
            this.mnPrint.Image = ((System.Drawing.Image)(resources.GetObject("mnPrint.Image")));
            this.mnPrint.ImageTransparentColor = System.Drawing.Color.Black;
            this.mnPrint.Name = "mnPrint";
            this.mnPrint.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.mnPrint.Size = new System.Drawing.Size(203, 22);
            this.mnPrint.Text = "&Печать";
            this.mnPrint.Visible = false;
            // 
            // mnPrintPreview
            // 
            this.mnPrintPreview.Image = ((System.Drawing.Image)(resources.GetObject("mnPrintPreview.Image")));
            this.mnPrintPreview.ImageTransparentColor = System.Drawing.Color.Black;
            this.mnPrintPreview.Name = "mnPrintPreview";
            this.mnPrintPreview.Size = new System.Drawing.Size(203, 22);
            this.mnPrintPreview.Text = "Попередній перегляд";
            this.mnPrintPreview.Visible = false;
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(200, 6);
            // 
            // mnOptions
            // 
            this.mnOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnShowTree,
            this.mnPalette,
            this.mnAppLang});
            this.mnOptions.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mnOptions.Image = ((System.Drawing.Image)(resources.GetObject("mnOptions.Image")));
            this.mnOptions.ImageTransparentColor = System.Drawing.Color.Silver;
            this.mnOptions.Name = "mnOptions";
            this.mnOptions.Size = new System.Drawing.Size(203, 22);
            this.mnOptions.Text = "&Конфігурація";
            // 
            // mnShowTree
            // 
            this.mnShowTree.Name = "mnShowTree";
            this.mnShowTree.Size = new System.Drawing.Size(225, 22);
            this.mnShowTree.Text = "Показати дерево схем";
            this.mnShowTree.CheckStateChanged += new System.EventHandler(this.mnShowTree_CheckStateChanged);
            this.mnShowTree.Click += new System.EventHandler(this.mnShowTree_Click);
            // 
            // mnPalette
            // 
            this.mnPalette.Image = global::ARM.Properties.Resources.palette16;
            this.mnPalette.Name = "mnPalette";
            this.mnPalette.Size = new System.Drawing.Size(225, 22);
            this.mnPalette.Text = "Кольорова палітра";
            // 
            // mnAppLang
            // 
            this.mnAppLang.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnUk,
            this.mnEn,
            this.mnRu});
            this.mnAppLang.Enabled = false;
            this.mnAppLang.Image = ((System.Drawing.Image)(resources.GetObject("mnAppLang.Image")));
            this.mnAppLang.Name = "mnAppLang";
            this.mnAppLang.Size = new System.Drawing.Size(225, 22);
            this.mnAppLang.Text = "Мова програми (Language)";
            // 
            // mnUk
            // 
            this.mnUk.Name = "mnUk";
            this.mnUk.Size = new System.Drawing.Size(152, 22);
            this.mnUk.Text = "Українска (uk)";
            this.mnUk.Click += new System.EventHandler(this.mnLang_Click);
            // 
            // mnEn
            // 
            this.mnEn.Name = "mnEn";
            this.mnEn.Size = new System.Drawing.Size(152, 22);
            this.mnEn.Text = "English (en)";
            this.mnEn.Click += new System.EventHandler(this.mnLang_Click);
            // 
            // mnRu
            // 
            this.mnRu.Name = "mnRu";
            this.mnRu.Size = new System.Drawing.Size(152, 22);
            this.mnRu.Text = "Русский (ru)";
            this.mnRu.Click += new System.EventHandler(this.mnLang_Click);
            // 
            // mnsep2
            // 
            this.mnsep2.Name = "mnsep2";
            this.mnsep2.Size = new System.Drawing.Size(200, 6);
            // 
            // mnExit
            // 
            this.mnExit.Image = global::ARM.Properties.Resources.exit16;
            this.mnExit.Name = "mnExit";
            this.mnExit.Size = new System.Drawing.Size(203, 22);
            this.mnExit.Text = "&Вихід";
            this.mnExit.Click += new System.EventHandler(this.mnExit_Click);
            // 
            // mnWindows
            // 
            this.mnWindows.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnCascade,
            this.mnTileVertical,
            this.mnTileHorizontal,
            this.mnCloseAll,
            this.mnArrangeIcons});
            this.mnWindows.Name = "mnWindows";
            this.mnWindows.Size = new System.Drawing.Size(48, 20);
            this.mnWindows.Text = "&Вікна";
            this.mnWindows.Visible = false;
            // 
            // mnCascade
            // 
            this.mnCascade.Name = "mnCascade";
            this.mnCascade.Size = new System.Drawing.Size(181, 22);
            this.mnCascade.Text = "&Каскад";
            // 
            // mnTileVertical
            // 
            this.mnTileVertical.Name = "mnTileVertical";
            this.mnTileVertical.Size = new System.Drawing.Size(181, 22);
            this.mnTileVertical.Text = "&Вертикально";
            // 
            // mnTileHorizontal
            // 
            this.mnTileHorizontal.Name = "mnTileHorizontal";
            this.mnTileHorizontal.Size = new System.Drawing.Size(181, 22);
            this.mnTileHorizontal.Text = "&Горизонтально";
            // 
            // mnCloseAll
            // 
            this.mnCloseAll.Name = "mnCloseAll";
            this.mnCloseAll.Size = new System.Drawing.Size(181, 22);
            this.mnCloseAll.Text = "&Зачинити всі";
            // 
            // mnArrangeIcons
            // 
            this.mnArrangeIcons.Name = "mnArrangeIcons";
            this.mnArrangeIcons.Size = new System.Drawing.Size(181, 22);
            this.mnArrangeIcons.Text = "Ви&шикувати іконки";
            // 
            // mnAbout
            // 
            this.mnAbout.Name = "mnAbout";
            this.mnAbout.Size = new System.Drawing.Size(111, 20);
            this.mnAbout.Text = "&Про програму ...";
            this.mnAbout.Click += new System.EventHandler(this.mnAbout_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.statusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLab});
            this.statusStrip.Location = new System.Drawing.Point(0, 506);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.statusStrip.Size = new System.Drawing.Size(909, 22);
            this.statusStrip.TabIndex = 3;
            this.statusStrip.Text = "StatusStrip";
            // 
            // statusLab
            // 
            this.statusLab.Name = "statusLab";
            this.statusLab.Size = new System.Drawing.Size(12, 17);
            this.statusLab.Text = "-";
            // 
            // InfoTool
            // 
            this.InfoTool.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.InfoTool.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.InfoTool.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btShowTree,
            this.toolStripSeparator1,
            this.labLastData,
            this.toolStripSeparator2,
            this.labOIK});
            this.InfoTool.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.InfoTool.Location = new System.Drawing.Point(0, 24);
            this.InfoTool.Name = "InfoTool";
            this.InfoTool.Size = new System.Drawing.Size(909, 25);
            this.InfoTool.TabIndex = 28;
            this.InfoTool.Text = "toolStrip1";
            this.InfoTool.Visible = false;
            // 
            // btShowTree
            // 
            this.btShowTree.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btShowTree.Image = ((System.Drawing.Image)(resources.GetObject("btShowTree.Image")));
            this.btShowTree.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btShowTree.Name = "btShowTree";
            this.btShowTree.Size = new System.Drawing.Size(23, 22);
            this.btShowTree.Click += new System.EventHandler(this.btShowTree_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // labLastData
            // 
            this.labLastData.Name = "labLastData";
            this.labLastData.Size = new System.Drawing.Size(12, 22);
            this.labLastData.Text = "-";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // labOIK
            // 
            this.labOIK.Name = "labOIK";
            this.labOIK.Size = new System.Drawing.Size(12, 22);
            this.labOIK.Text = "-";
            // 
            // treeMenu
            // 
            this.treeMenu.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.treeMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnTreeOpen,
            this.mnTreeCreate,
            this.mnTreeClose});
            this.treeMenu.Name = "treeMenu";
            this.treeMenu.Size = new System.Drawing.Size(127, 70);
            this.treeMenu.Opening += new System.ComponentModel.CancelEventHandler(this.treeMenu_Opening);
            // 
            // mnTreeOpen
            // 
            this.mnTreeOpen.Image = global::ARM.Properties.Resources.open16;
            this.mnTreeOpen.Name = "mnTreeOpen";
            this.mnTreeOpen.Size = new System.Drawing.Size(126, 22);
            this.mnTreeOpen.Text = "Відкрити";
            this.mnTreeOpen.Click += new System.EventHandler(this.mnTreeOpen_Click);
            // 
            // mnTreeCreate
            // 
            this.mnTreeCreate.Image = global::ARM.Properties.Resources.new16;
            this.mnTreeCreate.Name = "mnTreeCreate";
            this.mnTreeCreate.Size = new System.Drawing.Size(126, 22);
            this.mnTreeCreate.Text = "Створити";
            this.mnTreeCreate.Click += new System.EventHandler(this.mnTreeCreate_Click);
            // 
            // mnTreeClose
            // 
            this.mnTreeClose.Image = global::ARM.Properties.Resources.delete16;
            this.mnTreeClose.Name = "mnTreeClose";
            this.mnTreeClose.Size = new System.Drawing.Size(126, 22);
            this.mnTreeClose.Text = "Закрити";
            this.mnTreeClose.Click += new System.EventHandler(this.mnTreeClose_Click);
            // 
            // imTree
            // 
            this.imTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imTree.ImageStream")));
            this.imTree.TransparentColor = System.Drawing.Color.Transparent;
            this.imTree.Images.SetKeyName(0, "LIST");
            this.imTree.Images.SetKeyName(1, "REP");
            this.imTree.Images.SetKeyName(2, "DATA");
            this.imTree.Images.SetKeyName(3, "SCHEM");
            this.imTree.Images.SetKeyName(4, "GROUP");
            this.imTree.Images.SetKeyName(5, "REPORT");
            this.imTree.Images.SetKeyName(6, "TREND");
            // 
            // menuTree
            // 
            this.menuTree.ContextMenuStrip = this.treeMenu;
            this.menuTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.menuTree.HideSelection = false;
            this.menuTree.ImageIndex = 0;
            this.menuTree.ImageList = this.imTree;
            this.menuTree.Location = new System.Drawing.Point(0, 0);
            this.menuTree.Name = "menuTree";
            treeNode1.ImageIndex = 0;
            treeNode1.Name = "rootScheme";
            treeNode1.Text = "Схеми";
            this.menuTree.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.menuTree.SelectedImageIndex = 0;
            this.menuTree.Size = new System.Drawing.Size(228, 482);
            this.menuTree.TabIndex = 36;
            this.menuTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.menuTree_AfterSelect);
            this.menuTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.menuTree_NodeMouseClick);
            this.menuTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.menuTree_NodeMouseDoubleClick);
            // 
            // toolStrip
            // 
            this.toolStrip.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btLoad,
            this.toolStripSeparator6,
            this.btStartLast2,
            this.toolStripSeparator8,
            this.btViewData2});
            this.toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip.Location = new System.Drawing.Point(0, 24);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(909, 28);
            this.toolStrip.TabIndex = 30;
            this.toolStrip.Visible = false;
            // 
            // btLoad
            // 
            this.btLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btLoad.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btLoadFromDisk,
            this.btLoadFromBd});
            this.btLoad.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btLoad.Name = "btLoad";
            this.btLoad.Size = new System.Drawing.Size(16, 25);
            this.btLoad.ButtonClick += new System.EventHandler(this.btLoad_ButtonClick);
            // 
            // btLoadFromDisk
            // 
            this.btLoadFromDisk.Name = "btLoadFromDisk";
            this.btLoadFromDisk.Size = new System.Drawing.Size(144, 22);
            this.btLoadFromDisk.Text = "З файлу";
            this.btLoadFromDisk.Click += new System.EventHandler(this.btLoadFromDisk_Click);
            // 
            // btLoadFromBd
            // 
            this.btLoadFromBd.Name = "btLoadFromBd";
            this.btLoadFromBd.Size = new System.Drawing.Size(144, 22);
            this.btLoadFromBd.Text = "З бази даних";
            this.btLoadFromBd.Click += new System.EventHandler(this.btLoadFromBd_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.AutoSize = false;
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(20, 28);
            // 
            // btStartLast2
            // 
            this.btStartLast2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btStartLast2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btStartLast2.Name = "btStartLast2";
            this.btStartLast2.Size = new System.Drawing.Size(23, 25);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.AutoSize = false;
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(20, 28);
            // 
            // btViewData2
            // 
            this.btViewData2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btViewData2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btViewData2.Name = "btViewData2";
            this.btViewData2.Size = new System.Drawing.Size(23, 25);
            // 
            // mainCont
            // 
            this.mainCont.Cursor = System.Windows.Forms.Cursors.Default;
            this.mainCont.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainCont.Location = new System.Drawing.Point(0, 24);
            this.mainCont.Name = "mainCont";
            // 
            // mainCont.Panel1
            // 
            this.mainCont.Panel1.Controls.Add(this.menuTree);
            this.mainCont.Panel1.Controls.Add(this.formPanelV);
            // 
            // mainCont.Panel2
            // 
            this.mainCont.Panel2.Controls.Add(this.formPanelH);
            this.mainCont.SeparatorStyle = ComponentFactory.Krypton.Toolkit.SeparatorStyle.HighProfile;
            this.mainCont.Size = new System.Drawing.Size(909, 482);
            this.mainCont.SplitterDistance = 228;
            this.mainCont.TabIndex = 31;
            // 
            // formPanelV
            // 
            this.formPanelV.Dock = System.Windows.Forms.DockStyle.Left;
            this.formPanelV.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.formPanelV.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.formPanelV.Location = new System.Drawing.Point(0, 0);
            this.formPanelV.Name = "formPanelV";
            this.formPanelV.Size = new System.Drawing.Size(32, 482);
            this.formPanelV.TabIndex = 30;
            this.formPanelV.Text = "toolStrip1";
            this.formPanelV.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical270;
            this.formPanelV.Visible = false;
            // 
            // formPanelH
            // 
            this.formPanelH.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.formPanelH.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.formPanelH.Location = new System.Drawing.Point(0, 0);
            this.formPanelH.Name = "formPanelH";
            this.formPanelH.Size = new System.Drawing.Size(676, 25);
            this.formPanelH.TabIndex = 31;
            this.formPanelH.Text = "toolStrip1";
            // 
            // MainF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(909, 528);
            this.Controls.Add(this.mainCont);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.InfoTool);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainF";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Мнемосхеми+ (міні-SCADA)";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MForm_FormClosing);
            this.Load += new System.EventHandler(this.MForm_Load);
            this.Shown += new System.EventHandler(this.MForm_Shown);
            this.LocationChanged += new System.EventHandler(this.MForm_LocationChanged);
            this.SizeChanged += new System.EventHandler(this.MForm_SizeChanged);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.InfoTool.ResumeLayout(false);
            this.InfoTool.PerformLayout();
            this.treeMenu.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainCont.Panel1)).EndInit();
            this.mainCont.Panel1.ResumeLayout(false);
            this.mainCont.Panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainCont.Panel2)).EndInit();
            this.mainCont.Panel2.ResumeLayout(false);
            this.mainCont.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainCont)).EndInit();
            this.mainCont.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Applies the global palette chosen in MForm_Load, CreatePaletteMenu and
        /// mnPaletteItem_Click.
        /// </summary>
        private ComponentFactory.Krypton.Toolkit.KryptonManager krMan;
        public System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem mnFile;
        private System.Windows.Forms.ToolStripMenuItem mnNew;
        private System.Windows.Forms.ToolStripMenuItem mnOptions;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        public System.Windows.Forms.ToolStripMenuItem mnRefresh;
        private System.Windows.Forms.ToolStripMenuItem mnPrintSetup;
        public System.Windows.Forms.ToolStripMenuItem mnTimeRefresh;
        public System.Windows.Forms.ToolStripMenuItem mnToExcel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        public System.Windows.Forms.ToolStripMenuItem mnPrint;
        private System.Windows.Forms.ToolStripMenuItem mnPrintPreview;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem mnWindows;
        private System.Windows.Forms.ToolStripMenuItem mnCascade;
        private System.Windows.Forms.ToolStripMenuItem mnTileVertical;
        private System.Windows.Forms.ToolStripMenuItem mnTileHorizontal;
        private System.Windows.Forms.ToolStripMenuItem mnCloseAll;
        private System.Windows.Forms.ToolStripMenuItem mnArrangeIcons;
        private System.Windows.Forms.ToolStripMenuItem mnAbout;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel statusLab;
        private System.Windows.Forms.ToolStripMenuItem mnExit;
        private System.Windows.Forms.ToolStripMenuItem mnOpenScheme;
        private System.Windows.Forms.ToolStripMenuItem mnOpenFromFile;
        private System.Windows.Forms.ToolStripMenuItem mnOpenFromDB;
        protected System.Windows.Forms.ToolStrip InfoTool;
        private System.Windows.Forms.ToolStripButton btShowTree;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripLabel labLastData;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel labOIK;
        /// <summary>
        /// Images used by tree nodes and strip buttons; index 3 is the scheme image.
        /// </summary>
        private System.Windows.Forms.ImageList imTree;
        /// <summary>
        /// Context menu shared by the tree and by every node that addToMenuTree creates.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip treeMenu;
        private System.Windows.Forms.ToolStripMenuItem mnTreeOpen;
        private System.Windows.Forms.ToolStripMenuItem mnTreeCreate;
        private System.Windows.Forms.ToolStripMenuItem mnTreeClose;
        /// <summary>
        /// Holds the "rootScheme" root; every node under it is expected to be a FormTreeNode.
        /// </summary>
        private System.Windows.Forms.TreeView menuTree;
        protected System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripSplitButton btLoad;
        private System.Windows.Forms.ToolStripMenuItem btLoadFromDisk;
        private System.Windows.Forms.ToolStripMenuItem btLoadFromBd;
        protected System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        /// <summary>
        /// Enabled by RefreshMenu once a last-opened name exists.
        /// </summary>
        private System.Windows.Forms.ToolStripButton btStartLast2;
        protected System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton btViewData2;
        /// <summary>
        /// Panel1 holds the tree and the vertical strip; Panel2 hosts the scheme forms and the
        /// horizontal strip.
        /// </summary>
        private ComponentFactory.Krypton.Toolkit.KryptonSplitContainer mainCont;
        /// <summary>
        /// Vertical button strip, used when useHorizontalPanel is false.
        /// </summary>
        private System.Windows.Forms.ToolStrip formPanelV;
        /// <summary>
        /// Horizontal button strip, used when useHorizontalPanel is true; it is sent to the back so
        /// docked forms fill the space below it.
        /// </summary>
        private System.Windows.Forms.ToolStrip formPanelH;
        private System.Windows.Forms.ToolStripMenuItem mnEditor;
        /// <summary>
        /// Its drop-down is rebuilt at run time by CreatePaletteMenu.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem mnPalette;
        private System.Windows.Forms.ToolStripMenuItem mnAppLang;
        private System.Windows.Forms.ToolStripSeparator mnsep2;
        /// <summary>
        /// Mirrors btShowTree; its check state is written to wShowTree.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem mnShowTree;
        private System.Windows.Forms.ToolStripMenuItem mnUk;
        private System.Windows.Forms.ToolStripMenuItem mnEn;
        private System.Windows.Forms.ToolStripMenuItem mnRu;
    }
}
