/*
 * Shows a modal picker over a configuration tree in which the user checks fiders, nodes or meters;
 * the selection comes in and goes out as a comma-joined id string in SelectedFiders. Each
 * constructor fills Tree.Param and sets the mode field tp, which later steers both loading and the
 * OK result. On Load the form wires the context menu, the finder panel and the scheme selector,
 * restores the saved size and position, then builds the tree through LoadTree. LoadTree fills the
 * nodes, may pre-expand branches for the current selection through PostgreSQL functions, and
 * re-checks earlier choices by a method picked by tp. btOK reads the checked items back by tp, and
 * the form's size and location are written to Config when it closes.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ARM.Properties;
using ComponentFactory.Krypton.Toolkit;
using Npgsql;
 
namespace ARM
{
    public partial class TreeFidersSelect : KryptonForm
    {
        /// <summary>
        /// Only constructors that take an enableEmptySelect argument set this; otherwise it stays
        /// false, and OK in mode -1 then refuses an empty selection.
        /// </summary>
        private readonly bool emptySelect;
        /// <summary>
        /// Raised while Tree_AfterCheck unchecks the whole tree, so the AfterCheck events fired by
        /// that pass return at once.
        /// </summary>
        private bool _programCheck;
        /// <summary>
        /// Proxies Tree.TreeDM, so Tree must already exist; every constructor calls
        /// InitializeComponent before assigning it.
        /// </summary>
        private DM dm
        {
            get { return Tree.TreeDM; }
            set { Tree.TreeDM = value; }
        }
 
        /// <summary>
        /// Both accessors go through Tree.Param. With no Param the getter returns "" and the setter
        /// drops the value.
        /// </summary>
        public string SelectedFiders
        {
            get
            {
                if (Tree != null && Tree.Param != null)
                    return Tree.Param.selectedFiders;
                return "";
            }
            set
            {
                if (Tree != null && Tree.Param != null)
                    Tree.Param.selectedFiders = value;
            }
        }
 
        /// <summary>
        /// Forwards to the tree; Tree_AfterCheck writes it whenever a node becomes checked.
        /// </summary>
        public ConfTreeNode LastCheckedNode
        {
            get { return Tree.LastCheckedNode; }
            set { Tree.LastCheckedNode = value; }
        }
        /// <summary>
        /// Mode flag. -1 returns checked fiders; 0 and 5 return checked nodes; 3 returns fiders
        /// with an "all" option. Any other value makes OK close with Cancel.
        /// </summary>
        private int tp = -1;
 
        /// <summary>
        /// Adopts a prepared LoadTreeParams whole, so tp and the selection come from it. A null par
        /// leaves Tree.Param as the tree created it and tp at -1.
        /// </summary>
        public TreeFidersSelect(LoadTreeParams par)
        {
            InitializeComponent();
            SetLang();
            if (par != null)
            {
                // With no target view given, loading is aimed at this form's own tree.
                if (par.treeView == null) par.treeView = Tree.SchemeTree;
                dm = par.dm;
                Tree.Param = par;

                tp = par.tp;
                if (par.showMeters)
                {
                    Text = CommonResource.mMeterChoice;
                    lCapt.Text = CommonResource.mChooseMeters;
                }
                // needExpand is set only when the preselection is exactly the last-added meter's
                // fider. Example: with IdFiderLastMeterAdded 42, "42" sets it and "42,43" does
                // not.
                if (MainVar.IdFiderLastMeterAdded > 0 && par.selectedFiders == MainVar.IdFiderLastMeterAdded.ToString())
                {
                    SelectedFiders = par.selectedFiders;
                    needExpand = true;
                }
                else SelectedFiders = par.selectedFiders;
                // Mode 5 hides the scheme selector, the caption and the "all" panel, so the tree
                // is the only content.
                if (tp == 5)
                {
                    Text = "Вибір лінії (фідеру) для перемикання";
                    schemeSelect.Visible = false;
                    lCapt.Visible = false;
                    panDop.Visible = false;
                }
            }
        }
 
 
        /// <summary>
        /// конструктор выбора списка фидеров
        /// </summary>
        public TreeFidersSelect(DM dm, int eType, string schetMode, string fidersToIgnore, string selectedFiders, bool multiSelect, bool enableEmptySelect, bool showSchemes, bool useMeters, bool useDel, bool showCalcData, bool useLink = false)
        {
            // Copies every option straight into Tree.Param. sqlFiders is emptied so no scheme
            // filter applies until a scheme is picked. The caption shows only when the scheme
            // selector is hidden.
            InitializeComponent();
            SetLang();
            this.dm = dm;

            Tree.Param.eType = eType;
            Tree.Param.schetMode = schetMode;
            Tree.Param.fidersToIgnore = fidersToIgnore;
            Tree.Param.selectedFiders = selectedFiders;
            Tree.Param.sqlFiders = "";
            Tree.Param.multiSelect = multiSelect;
            Tree.Param.showMeters = useMeters;
 

            Tree.Param.useDel = useDel;
            Tree.Param.useCalcData = showCalcData;
            Tree.Param.useLink = useLink;
            emptySelect = enableEmptySelect;

            lCapt.Visible = !showSchemes;
            schemeSelect.Visible = showSchemes;
            tp = -1;
        }
 
        public TreeFidersSelect(DM dm, int eType, string selectedFiders, bool multiSelect, bool showSchemes,
            bool useMeters)
        {
            // Sets the selection through the SelectedFiders property and fixes meters off for
            // deletion and calc data on. Param.tp and the form's tp are both set to -1.
            InitializeComponent();
            SetLang();
            this.dm = dm;

            Tree.Param.eType = eType;
            Tree.Param.schetMode = "";
            Tree.Param.fidersToIgnore = "";
            SelectedFiders = selectedFiders;
            Tree.Param.multiSelect = multiSelect;

            lCapt.Visible = !showSchemes;
            schemeSelect.Visible = showSchemes;

            Tree.Param.showMeters = useMeters;
            Tree.Param.useDel = false;
            Tree.Param.useCalcData = true;
            Tree.Param.tp = -1;
            tp = -1;
        }
 
        /// <summary>
        /// конструктор выбора фидеров
        /// </summary>
        /// <param name="eType_"> тип счетчика</param>
        public TreeFidersSelect(DM dm_, int eType_, bool multiSelect, string fidersToIgnore)
        {
            // Fider picker that opens with an empty selection and hides the ids in fidersToIgnore.
            InitializeComponent();
            SetLang();
            dm = dm_;
            Tree.Param.eType = eType_;
            SelectedFiders = string.Empty;
            Tree.Param.multiSelect = multiSelect;
            Tree.Param.fidersToIgnore = fidersToIgnore;
            Tree.Param.useCalcData = true;
            tp = -1;
        }
        public TreeFidersSelect(DM dm_, int eType_, string SelectedFiders_)
        {
            // Minimal picker: only the type and the preselection are set, in mode -1.
            InitializeComponent();
            SetLang();
            dm = dm_;
            Tree.Param.eType = eType_;
            SelectedFiders = SelectedFiders_;
            tp = -1;
        }
        /// <summary>
        /// конструктор выбора фидера или все
        /// </summary>
        /// <param name="eType_">тип схемы и счетчика</param>
        /// <param name="fType">тип выбора 0-схема, 3- точки учета</param>
        public TreeFidersSelect(DM dm_, int eType_, string SelectedFiders_, string fidersToignore, int fType)
        {
            // fType goes to both the form and Tree.Param. The "all" box is shown and ticked when
            // "0" is in the incoming list; e.g. "0,12" ticks it. Ticking it fires
            // cbAll_CheckedChanged, which disables the tree.
            InitializeComponent();
            SetLang();
            dm = dm_;
            Tree.Param.eType = eType_;
            Tree.Param.tp = tp = fType;
            SelectedFiders = SelectedFiders_;
            Tree.Param.fidersToIgnore = fidersToignore;
            Tree.Param.useCalcData = true;
            Tree.Param.showMeters = false;
            panDop.Visible = true;

            switch (tp)
            {
                case 0:
                    this.Text = CommonResource.txtSelectNode;
                    lCapt.Text = CommonResource.cChooseNode;
                    cbAll.Text = CommonResource.cAllUzel;
                    cbAll.Checked = MainVar.FindInList(SelectedFiders, "0");
                    break;
                case 3:
                    this.Text = CommonResource.cUserFider;
                    cbAll.Text = CommonResource.cAllPoints;
                    cbAll.Checked = MainVar.FindInList(SelectedFiders, "0");
                    break;
                default:
                    // Only 0 and 3 are accepted; for any other value the constructor throws, so no
                    // form is returned.
                    throw new Exception(CommonResource.cErrTypeConn + " " + tp);
            }
        }
        /// <summary>
        /// для выбора узлов
        /// </summary>
        public TreeFidersSelect(DM dm, int eType, string selectedFiders, string fidersToignore)
        {
            // Runs in mode -1, so OK collects checked fiders through the -1 branch.
            InitializeComponent();
            SetLang();
            this.dm = dm;
            Tree.Param.eType = eType;
            SelectedFiders = selectedFiders;
            Tree.Param.fidersToIgnore = fidersToignore;
            tp = -1;
        }
 
        /// <summary>
        /// для выбора узлов
        /// </summary>
        public TreeFidersSelect(DM dm, int eType, string selectedFiders, string fidersToignore, bool showSchemes)
        {
            // Mode 0, so OK collects checked nodes and LoadTree checks the preselection as node
            // ids.
            InitializeComponent();
            SetLang();
            this.dm = dm;
            Tree.Param.eType = eType;
            SelectedFiders = selectedFiders;
            Tree.Param.fidersToIgnore = fidersToignore;
            if (showSchemes)
            {
                lCapt.Visible = false;
                schemeSelect.Visible = true;
            }
            tp = 0;
        }
 
        // конструктор выбора фидера
        public TreeFidersSelect(DM dm_, int eType_, string SelectedFiders_, bool enableEmptySelect)
        {
            // Single-fider picker in mode -1; whether an empty answer is allowed comes from the
            // caller.
            InitializeComponent();
            SetLang();
            dm = dm_;
            Tree.Param.eType = eType_;
            SelectedFiders = SelectedFiders_;
            emptySelect = enableEmptySelect;
            tp = -1;
        }
 
        public TreeFidersSelect(DM dm_, int eType_, string SelectedFiders_, bool multiSelect_, bool enableEmptySelect_)
        {
            // The ignore list is read from the database as the fiders whose idtypefider is -2, in
            // the string form GetStrObjectList returns.
            InitializeComponent();
            SetLang();
            dm = dm_;
            Tree.Param.eType = eType_;
            SelectedFiders = SelectedFiders_;
            Tree.Param.multiSelect = multiSelect_;
            emptySelect = enableEmptySelect_;
            Tree.Param.fidersToIgnore = dm.GetStrObjectList("SELECT idfiders FROM t_fiders WHERE idtypefider = -2", new object[0]);
            tp = -1;
        }
        public TreeFidersSelect(DM dm_, int eType_, string SelectedFiders_, bool useMeter_, bool useDel_, string schetMode_)
        {
            // When meters are shown, the window title and caption switch to meter wording; this
            // comes after SetLang so it overrides SetLang's text.
            InitializeComponent();
            SetLang();
            dm = dm_;
            Tree.Param.eType = eType_;
            Tree.Param.showMeters = useMeter_;
            Tree.Param.useDel = useDel_;
            Tree.Param.schetMode = schetMode_;
            SelectedFiders = SelectedFiders_;
            if (useMeter_)
            {
                Text = CommonResource.mMeterChoice;
                lCapt.Text = CommonResource.mChooseMeters;
            }
            tp = -1;
        }
        public TreeFidersSelect(DM dm, int eType, bool useMeter, string schetMode, bool showCalcData)
        {
            // Multi-select picker. If a meter was just added, its fider becomes the preselection
            // and needExpand is set.
            InitializeComponent();
            SetLang();
            this.dm = dm;
            Tree.Param.eType = eType;
            Tree.Param.showMeters = useMeter;
            Tree.Param.schetMode = schetMode;
            Tree.Param.useCalcData = showCalcData;
            Tree.Param.multiSelect = true;
            if (MainVar.IdFiderLastMeterAdded > 0)
            {
                SelectedFiders = MainVar.IdFiderLastMeterAdded.ToString();
                needExpand = true;
            }
            if (useMeter)
            {
                Text = CommonResource.mMeterChoice;
                lCapt.Text = CommonResource.mChooseMeters;
            }
            tp = -1;
        }
 
        /// <summary>
        /// Set only by constructors that preselect the fider of the last-added meter.
        /// </summary>
        private bool needExpand = false;
        public TreeFidersSelect(DM dm, int eType)
        {
            // Single-select meter picker in mode 0, with fiders shown and empty branches kept.
            // Param.tp and tp are both 0, so OK returns checked nodes.
            InitializeComponent();
            SetLang();
            this.dm = dm;

            Tree.Param.eType = eType;
            Tree.Param.showMeters = true;
            Tree.Param.schetMode = "0";
            if (MainVar.IdFiderLastMeterAdded > 0)
            {
                SelectedFiders = MainVar.IdFiderLastMeterAdded.ToString();
                Tree.Param.selectedFiders = SelectedFiders;
                needExpand = true;
            }
            if (Tree.Param.showMeters)
            {
                Text = CommonResource.mMeterChoice;
                lCapt.Text = CommonResource.mChooseMeters;
            }
            Tree.Param.useCalcData = true;
            Tree.Param.showFiders = true;
            Tree.Param.delEmpty = false;
            Tree.Param.multiSelect = false;
            Tree.Param.tp = 0;
            
            tp = 0;
        }
        /// <param name="multiSelect_">разрешить мультивыбор</param>
        /// <param name="showSchemes">показывать выбор схем, false - если включен фильтр узлов</param>
        public TreeFidersSelect(DM dm, bool multiSelect_, bool showSchemes)
        {
            // Tariff-only tree for type 0 with meters hidden. Without schemes, both the caption
            // and the selector are hidden.
            InitializeComponent();
            SetLang();
            this.dm = dm;
            Tree.Param.multiSelect = multiSelect_;
            Tree.Param.eType = 0;
            Tree.Param.showMeters = false;
            Tree.Param.schetMode = "0";
            Tree.Param.useCalcData = true;
            Tree.Param.onlyTarif = true;
            if (!showSchemes)
            {
                // Если включен фильтр узлов параметр showSchemes = false
                lCapt.Visible = false;
                schemeSelect.Visible = false;
            }

            tp = -1;
        }
        #region Инициализация дерева 
        private void TreeFidersSelect_Load(object sender, EventArgs e)
        {
            // Overrides the designer's ConfTree type. This runs in Load because dm and Param are
            // ready only after the constructor.
            Tree.Type = TreeControl.eTreeType.FiderSelect;
            Tree.TreeDM = dm;
            Tree.Param.dm = dm;
            Tree.Param.pMenu = mnNode;
            Tree.SchemeTree.ContextMenuStrip = mnNode;
            // The old finder panel and sort button go to the tree only when nothing is
            // preselected; with a preselection the filter stays off.
            if (string.IsNullOrEmpty(SelectedFiders))
            {
                Tree.OldFinderPanel = hgrFidersSelect;
                Tree.OldTreeFinder = trfFidersSelect;
                Tree.OldSortBtn = sortBtn;
                Tree.ShowFilter = MainVar.UseFilterTree;
            }
            else Tree.ShowFilter = false;

            trfFidersSelect.Tree = Tree.SchemeTree;
            // With the filter tree on, the scheme selector is hidden, so LoadTree skips the scheme
            // SQL. Otherwise schemes for eType are listed, value 0 is picked and the selector is
            // collapsed.
            if (MainVar.UseFilterTree)
            { schemeSelect.Visible = false; }
            else
            {
                hgrFidersSelect.Visible = MainVar.UseOldTreeFinder;
                schemeSelect.LoadSchemes(Tree.Param.eType);
                schemeSelect.SelectedValue = 0;
                schemeSelect.Collapsed = true;
            }
            // A saved size is applied only if both sides are positive, and a location only if both
            // coordinates are non-negative. Unset values keep the designer size and CenterScreen
            // placement.
            if (Config.Instance.TreeFidersSelectSize.Width > 0 &&
                Config.Instance.TreeFidersSelectSize.Height > 0) Size = Config.Instance.TreeFidersSelectSize;
            if (Config.Instance.TreeFidersSelectPoint.X >= 0 &&
                Config.Instance.TreeFidersSelectPoint.Y >= 0) Location = Config.Instance.TreeFidersSelectPoint;
            // When schemes are listed, loading is left to the selector's change event, which calls
            // LoadTree.
            if (schemeSelect.ItemsCount == 0) LoadTree(false);
        }
        /// <summary>
        /// Изменение тектуста формы и компонентов в зависимости от выбранного языка
        /// </summary>
        public void SetLang()
        {
            // Every constructor calls this right after InitializeComponent, so text set later in a
            // constructor replaces these defaults.
            Text = CommonResource.cPointChoice;
            lCapt.Text = CommonResource.lblChoosePoints;
            btCancel.Text = CommonResource.btCancel;
            btOK.Text = CommonResource.btChoose;
            pmnRefresh.Text = CommonResource.btRefresh;
            // ToLang picks one of the three literals by the active language.
            mnClearChecked.Text = MainVar.ToLang(Config.Instance.activeLanguage,
                                                 "Очистити вибір (все дерево)",
                                                 "Clear selection (entire tree)",
                                                 "Очистить выбор (все дерево)");
        }

        private static bool IsIdList(string s)
        {
            // True only for a non-empty string of digits, commas, minus signs and spaces. LoadTree
            // requires it before formatting the string into SQL. Example: "12, 15,-3" passes,
            // while "12;x" and "" fail.
            return !string.IsNullOrEmpty(s) &&
                   s.All(c => (c >= '0' && c <= '9') || c == ',' || c == '-' || c == ' ');
        }

        private void LoadTree(bool sortChanged)
        {
            // The image list lives in MainVar and is shared by all forms. It is created and filled
            // from the database only once.
            if (MainVar.ilConfTree == null)
            {
                var img = new imListControl();
                MainVar.ilConfTree = img.ilConfTree;
                dm.LoadTreeImg(MainVar.ilConfTree);
            }
            Tree.Nodes.Clear();
            Tree.SchemeTree.ImageList = MainVar.ilConfTree;
            Tree.Param.treeView = Tree.SchemeTree;
            Tree.Param.dm = dm;
            Tree.Param.ilTree = MainVar.ilConfTree;
            Tree.Param.useSerial = Config.Instance.ShowSerial;
            Tree.Param.sort = sortBtn.SortOrder;
            // In mode 5, filterNodes and fullRefresh are left as the caller set them in
            // LoadTreeParams.
            if (tp != 5) Tree.Param.filterNodes = null;
            Tree.Param.sortChanged = sortChanged;
            if (tp != 5) Tree.Param.fullRefresh = false;
            // Mode 3 never shows meters. Since the flag is ANDed with itself, it stays off for
            // later reloads too.
            Tree.Param.showMeters = Tree.Param.showMeters && tp != 3;

            // A caller's useLink true is kept; otherwise only mode 0 turns it on.
            if (!Tree.Param.useLink)
                Tree.Param.useLink = tp == 0;
            Tree.Param.useBillingNum = false;
            // The scheme filter SQL applies only when the selector is visible and an item is
            // chosen.
            if (schemeSelect.Visible)
                if (schemeSelect.SelectedIndex != -1)
                {
                    var sqlFiders = MainVar.GetFilterSQL(schemeSelect.SelectedValue, dm);
                    Tree.Param.sqlFiders = sqlFiders;
                }
            // Fills the nodes from Tree.Param; everything below only adjusts what this load built.
            LoadSelectFidersTree2.LoadTree(Tree.Param);

            if (!string.IsNullOrEmpty(SelectedFiders))
            {
                // Pre-expansion runs only on a non-sort reload with speed tree on a PostgreSQL
                // database. In mode -1 a last-added node id takes the place of the selection
                // string.
                if (!sortChanged && MainVar.UseSpeedTree && MainVar.cDB_TYPE == "PG")
                {
                    string s;
                    if (tp == -1 && MainVar.IdNodeLastMeterAdded > 0) s = MainVar.IdNodeLastMeterAdded.ToString();
                    else s = SelectedFiders;
                    if (IsIdList(s))
                    {
                        IDataReader rdr;
                        // Three queries: nodetree for a single node, nodetree2 for node lists in
                        // modes 0 and 5, and nodeTreeByFiders for the rest, skipping FIDER rows.
                        // Each returns node ids in a set order.
                        if (tp == -1 && MainVar.IdNodeLastMeterAdded > 0)
                            rdr = dm.Select(string.Format("Select nodetree({0},2) order by 1", s));
                        else if (tp == 0 || tp == 5)
                            rdr = dm.Select(string.Format("Select nodetree2('{0}',2) order by 1", s));
                        else
                            rdr = dm.Select(
                                string.Format(
                                    "select t.idnode from t_conftree as t,nodeTreeByFiders('{0}',2) as n where t.idnode=n AND t.typedenom!='FIDER' order by t.typedenom,t.idnode",
                                    s));
                        while (rdr.Read())
                        {
                            // Find matches the node Name key across all levels. Non-meter matches
                            // are expanded through Tree.LoadTree, so their children exist before
                            // the checking below.
                            var nn = Tree.SchemeTree.Nodes.Find(rdr[0].ToString(), true);
                            if (nn != null && nn.Length != 0)
                            {
                                if (nn[0] is ConfTreeNode && ((ConfTreeNode)nn[0]).TypeDenom != "METER")
                                {
                                    Tree.LoadTree(rdr[0].ToString(), false, null);
                                }
                            }
                        }
                        rdr.Close();
                    }
                }

                // The AfterCheck handler is detached before the stored ids are ticked, so it
                // doesn't react to these programmatic checks.
                if (tp == 0 || tp == 5)
                {
                    Tree.SchemeTree.AfterCheck -= new TreeViewEventHandler(StateChecker.ConfTree_AfterCheck);
                    LoadSelectFidersTree2.SetCheckedNodes(Tree.SchemeTree, SelectedFiders);
                }
                else if (tp == -1 || tp == 3)
                {
                    if (tp == 3)
                    {
                        Tree.SchemeTree.AfterCheck -= new TreeViewEventHandler(StateChecker.ConfTree_AfterCheck);
                    }
                    // AfterSelectOff is raised only while the stored fiders are ticked and is then
                    // cleared.
                    Tree.AfterSelectOff = true;
                    LoadSelectFidersTree2.SetCheckedFiders(Tree.SchemeTree, SelectedFiders);
                    Tree.AfterSelectOff = false;
                    // Only mode 3 gets the handler back here; in mode -1 it was never detached in
                    // this branch.
                    if (tp == 0 || tp == 3) Tree.SchemeTree.AfterCheck += new TreeViewEventHandler(StateChecker.ConfTree_AfterCheck);
                }

            }
            else
            {
                // With nothing preselected, the handler is still detached for node modes and for
                // single-select.
                if (tp == 0 || tp == 5 || !Tree.Param.multiSelect)
                    Tree.SchemeTree.AfterCheck -= new TreeViewEventHandler(StateChecker.ConfTree_AfterCheck);
            }
        }
        private void btOK_Click(object sender, EventArgs e)
        {
            // The result string is chosen by tp, matching how LoadTree checked the preselection.
            switch (tp)
            {
                case -1:
                    SelectedFiders = LoadSelectFidersTree.GetCheckedFiders(Tree.SchemeTree);
                    // The form stays open after this error, so the user can pick again or cancel.
                    if (!emptySelect && string.IsNullOrEmpty(SelectedFiders))
                    {
                        Err.ShowError(CommonResource.mChoiceErr, CommonResource.mTreeNotChosen);
                        return;
                    }
                    DialogResult = DialogResult.OK;
                    break;
                case 0:
                case 5:
                    SelectedFiders = LoadSelectFidersTree.GetCheckedNodes(Tree.SchemeTree);
                    if (cbAll.Checked)
                    {
                        // A ticked "all" box puts "0" first. Example: checked "12,15" gives
                        // "0,12,15", and nothing checked gives "0".
                        SelectedFiders = SelectedFiders != "" ? SelectedFiders = "0," + SelectedFiders : SelectedFiders = "0";
                    }
                    DialogResult = DialogResult.OK;
                    break;
                case 3:
                    SelectedFiders = LoadSelectFidersTree.GetCheckedFiders(Tree.SchemeTree);
                    if (cbAll.Checked)
                    {
                        SelectedFiders = SelectedFiders != "" ? SelectedFiders = "0," + SelectedFiders : SelectedFiders = "0";
                    }
                    DialogResult = DialogResult.OK;
                    break;
                default:
                    // Unknown modes close as Cancel, so the caller gets no selection.
                    this.DialogResult = DialogResult.Cancel;
                    break;
            }
            Close();
        }
        #endregion
        #region Событие AfterCheck дерева Выбор точек учета
        /// <summary>
        /// Runs only for user checks, not unchecks. In single-select only FIDER, LINK, CALCDATA,
        /// TARIFF and PL nodes are accepted.
        /// </summary>
        private void Tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            //Галочка ставится автоматически или если снимается ? (если нет)
            if (_programCheck || !e.Node.Checked) return;
            LastCheckedNode = e.Node as ConfTreeNode;
            if (!Tree.Param.multiSelect)
            {
                if (LastCheckedNode.TypeDenom != "FIDER" &&
                    LastCheckedNode.TypeDenom != "LINK" &&
                    LastCheckedNode.TypeDenom != "CALCDATA" &&
                    LastCheckedNode.TypeDenom != "TARIFF" &&
                    LastCheckedNode.TypeDenom != "PL")
                {
                    Err.ShowError(CommonResource.mChoiceErr, CommonResource.mWrongType);
                    // Unchecking the node re-enters this handler, which then returns at once
                    // because Checked is false.
                    LastCheckedNode.Checked = false;
                }
                else
                {
                    // While the guard is up, every root is unchecked and passed to CheckAllSons,
                    // then the chosen node is checked again, so earlier picks are cleared.
                    _programCheck = true;
                    foreach (TreeNode node in Tree.Nodes)
                    {
                        node.Checked = false;
                        StateChecker.CheckAllSons(node, null);
                    }
                    LastCheckedNode.Checked = true;
                    _programCheck = false;
                }
            }
        }
        #endregion
        #region Обработка нажатий кнопок
        private void schemeSelect_CbbChangeIndexEvent(object sender, EventArgs e)
        {
            // Reloads so the newly chosen scheme's SQL filter applies.
            LoadTree(false);
        }
 
        private void sortBtn_BtnSortClickEvent(object sender, EventArgs e)
        {
            // sortChanged true also skips pre-expansion in LoadTree. It is reset afterwards so the
            // next ordinary reload doesn't count as a sort change.
            LoadTree(true);
            Tree.Param.sortChanged = false;
        }
        #endregion

        private void TreeFidersSelect_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stored here and restored in Load, within the bounds checked there.
            Config.Instance.TreeFidersSelectSize = Size;
            Config.Instance.TreeFidersSelectPoint = Location;
        }

        private void pmnRefresh_Click(object sender, EventArgs e)
        {
            // Reloads only the selected node's subtree; the second argument is true when that node
            // is a root. doSelectNode stays raised only during that call.
            if (Tree.SelectedNode != null)
            {
                Tree.Param.doSelectNode = true;
                Tree.LoadTree(Tree.SelectedNode.Name, Tree.SelectedNode.Parent == null, null);
                Tree.Param.doSelectNode = false;
            }
            else
            {
                // With nothing selected, the tree reloads from id "0".
                Tree.LoadTree("0", true, null);
            }
        }

        private void cbAll_CheckedChanged(object sender, EventArgs e)
        {
            // A ticked "all" box disables the caption, tree, scheme selector and finder panel
            // together; each follows lCapt.Enabled.
            lCapt.Enabled = !cbAll.Checked;
            Tree.Enabled = lCapt.Enabled;
            schemeSelect.Enabled = lCapt.Enabled;
            hgrFidersSelect.Enabled = lCapt.Enabled;
        }

        private void mnClearChecked_Click(object sender, EventArgs e)
        {
            // Raises StateChecker's shared flag while every node is unchecked, then restores its
            // earlier value rather than false, so an outer caller's setting survives.
            bool old = StateChecker._programChecking;
            StateChecker._programChecking = true;
            foreach (TreeNode node in Tree.Nodes)
                StateChecker.CheckAllSons(node, false);
            StateChecker._programChecking = old;
        }
    }
}
