/*
 * A user control that builds a tree filter from a list of condition rows (ParamElementFilter),
 * turns them into an SQL select over t_conftree or t_reqtree, runs it through dm and hands the
 * resulting node list to the TreeControl in Tree. It also searches node text in that tree and
 * saves, loads and deletes named filters, stored as JSON in t_userfilter and picked from the
 * cbFilter combo. The rows live in _items and are laid out by UpdateList; isNew, isEdit and idF
 * track the named-filter editing state that UpdateButtons turns into enabled buttons. The static
 * nullable flags are probed once in ParamFilter_Load and then shared by every instance. Tree must
 * be set before FilterSql or FilterNodes is read, and FilterNodes caches its result until the
 * generated SQL text changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using ARM.Properties;
using ComponentFactory.Krypton.Toolkit;
using System.Drawing;
using System.Windows.Forms;

namespace ARM.Common
{
    /// <summary>
    /// Фильтр
    /// </summary>
    public partial class ParamFilter : UserControl
    {
        #region Классы для сериализации и десериализации из/в json

        /// <summary>
        /// JSON shape of one saved condition row. FilterDataForSaveDB fills it, and
        /// FilterDataFromDB reads it back. elementValue is always written as an empty string, and
        /// only the and/or word, the parameter and the operator are restored on load.
        /// </summary>
        public class ParamElementFilterRow
        {
            public string elementAndOr { get; set; }
            public sParam elementParam { get; set; }
            public string elementOperator { get; set; }
            public string elementValue { get; set; }
        }

        /// <summary>
        /// Root object of the stored filterdata JSON. A new instance starts with an empty Rows
        /// list, so a filter with no rows serializes to an empty array.
        /// </summary>
        public class UserFilterRows
        {
            public List<ParamElementFilterRow> Rows { get; set; } = new List<ParamElementFilterRow>();
        }

        /// <summary>
        /// Serializable copy of ParamElementFilter.sParam with the same five members, kept as
        /// public fields that JavaScriptSerializer writes and reads. When a row has no selected
        /// parameter, the string fields are null and ParamType is '\0'.
        /// </summary>
        public class sParam
        {
            public string ParamDenom;
            public string ParamName;
            public char ParamType;
            public string ParamDescr;
            public string VocabSql;
        }

        #endregion

        #region private Property

        /// <summary>
        /// Named-filter editing modes. btAddF_Click sets isNew, btEditF_Click sets isEdit, and
        /// btSave_Click clears both. While either is true, UpdateButtons disables search, add, edit
        /// and delete, and only then can save become enabled.
        /// </summary>
        private bool isEdit = false;
        private bool isNew = false;
        /// <summary>
        /// The condition rows in display order. UpdateList keeps their Idx values at 0..n-1 and
        /// mirrors this list into panItems.Controls.
        /// </summary>
        private readonly List<ParamElementFilter> _items = new List<ParamElementFilter>();
        #endregion

        #region Public Property

        public List<ParamElementFilter> Items
        {
            get { return _items; }
        }

        #endregion
        #region event FilterChanged

        /// <summary>
        /// Replaced by MainVar.localDM in ParamFilter_Load when it is still null at that point.
        /// </summary>
        public DM dm = null;

        /// <summary>
        /// Shared by all instances: null means not probed yet. ParamFilter_Load probes a flag only
        /// while it is null and only for the "PG" database type, so the first control loaded
        /// decides the value for the rest of the process. A failed probe sets the flag to false,
        /// except visFilter, which the catch blocks leave untouched.
        /// </summary>
        public static bool? useUserFilter;
        public static bool? canCreateFilter;
        public static bool? visFilter;
        public static bool? haveRecFilter;
        /// <summary>
        /// The last node FindNode selected. The next search resumes after it; null means start from
        /// the top.
        /// </summary>
        private TreeNode _lastSearchNode;

        /// <summary>
        /// tblInit holds the full list from fillCBFilter. tblFilter holds the subset that
        /// cbFilter_TextChanged shows while the user types.
        /// </summary>
        DataTable tblInit = new DataTable();
        DataTable tblFilter = new DataTable();

        /// <summary>
        /// Loads the saved-filter list into cbFilter, and does nothing unless visFilter is true.
        /// The union adds a blank row with key -1; ordering by Value normally puts that blank row
        /// first, and ParamFilter_Load relies on this when it selects index 0.
        /// </summary>
        public void fillCBFilter()
        {
            if (!visFilter.GetValueOrDefault()) return;
            string sql = @"
select -1 as Key, '' as Value
union
select idfilter as Key, filtername as Value from t_userfilter order by Value ";

            tblInit = dm.ExecQry(sql);
            // Unbinding first means the display and value members are set before the new table is
            // bound.
            cbFilter.DataSource = null;
            cbFilter.DisplayMember = "Value";
            cbFilter.ValueMember = "Key";
            cbFilter.DataSource = tblInit;
            cbFilter.DroppedDown = false;
        }
        public DataSet ds = new DataSet();
        public TreeControl Tree = null;
        /// <summary>
        /// Id of the named filter that is loaded or being saved; 0 means none. btSave_Click assigns
        /// the next free id when it is 0.
        /// </summary>
        public int idF = 0;
        /// <summary>
        /// Height that btnCollapse_Click applies when the header group is expanded.
        /// </summary>
        public int OpenHeight = 102;
        /// <summary>
        /// Cut-off date for node parameter values in FilterSql. Only the newest value with dateval
        /// on or before this date is used.
        /// </summary>
        public DateTime dtFilter = System.DateTime.Now;
        /// <summary>
        /// Text typed into cbFilter. filterTextStart keeps it as typed (trimmed); filterText has
        /// single quotes doubled for use inside a Select expression.
        /// </summary>
        string filterTextStart = "";
        string filterText = "";

        private SortButton sortBtn = new SortButton();
        private bool _showSortButton = true;
        /// <summary>
        /// Cache pair. FilterSql clears _filtersNodes whenever the SQL it builds differs from
        /// _oldSql, so FilterNodes reruns the query only when the conditions change.
        /// </summary>
        string _oldSql = string.Empty;
        string _filtersNodes = null;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public ParamFilter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Установка текстов
        /// </summary>
        private void SetLang()
        {
            hgrFilter.ValuesPrimary.Heading = CommonResource.cFilter;
            btSearch.Text = CommonResource.cFilter;
            btFind.Text = CommonResource.cFind;
        }

        /// <summary>
        /// Sets tooltips and texts, falls back to the shared dm, probes the database once for the
        /// static flags, shows or hides the named-filter row and its buttons, and finally adds one
        /// empty condition row.
        /// </summary>
        private void ParamFilter_Load(object sender, EventArgs e)
        {
            ToolTip tp = new ToolTip();
            tp.SetToolTip(btAddItem, CommonResource.cAddCondition);
            tp.SetToolTip(btDelItem, CommonResource.cDelCondition);
            tp.SetToolTip(btClearFilter, CommonResource.cCancelFilter);
            tp.SetToolTip(btSet, CommonResource.wFilterEditF);
            tp.SetToolTip(btSaveF, CommonResource.btSave);
            tp.SetToolTip(btDelF, CommonResource.btDelete);
            tp.SetToolTip(btAddF, CommonResource.btNew);
            tp.SetToolTip(btEditF, CommonResource.btEdit);

            SetLang();

            if (dm == null)
                dm = MainVar.localDM;

            btnSort.Visible = MainVar.UseFilterTree;

            try
            {
                // Checks that t_userfilterparam exists in the public schema. Only then is btSet,
                // which opens the parameter editor, enabled.
                if (dm != null && !useUserFilter.HasValue && MainVar.cDB_TYPE == "PG")
                {
                    var veryfyUserFilterTable =
                        dm.GetNumberNE(
                            "SELECT count(*) FROM information_schema.tables WHERE table_schema='public' AND table_name='t_userfilterparam'");
                    useUserFilter = veryfyUserFilterTable > 0;
                }
            }
            catch
            {
                useUserFilter = false;
            }
            btSet.Enabled = useUserFilter.HasValue && useUserFilter.Value;


            try
            {
                // canCreateFilter and visFilter both start as "t_userfilter exists", so the
                // saved-filter list can be shown even when the role check below then takes the
                // right to create filters away. With useEcRole, creating also needs the
                // SettingUserFilters function. The value returned by IsFuncAllowed is what ends up
                // in isAllowed.
                if (dm != null && !canCreateFilter.HasValue && MainVar.cDB_TYPE == "PG")
                {
                    var veryfyUserFilterTable =
                        dm.GetNumberNE(
                            "SELECT count(*) FROM information_schema.tables WHERE table_schema='public' AND table_name='t_userfilter'");
                    canCreateFilter = veryfyUserFilterTable > 0;
                    visFilter = canCreateFilter;
                    if (MainVar.UserInfo.useEcRole)
                    {
                        bool isAllowed;
                        isAllowed =     MainVar.UserInfo.IsFuncAllowed(dm, UserFunctions.SettingUserFilters,
                         out isAllowed);
                        canCreateFilter = veryfyUserFilterTable > 0 & isAllowed;
                    }
                }
            }
            catch
            {
                canCreateFilter = false;
            }
            try
            {
                // Records whether any saved filter exists at all. This lets users who cannot
                // create filters still pick existing ones.
                if (dm != null && !haveRecFilter.HasValue && MainVar.cDB_TYPE == "PG")
                {
                    var veryfyUserFilterTable =
                        dm.GetNumberNE(
                            "SELECT count(*) FROM t_userfilter ");
                    haveRecFilter = veryfyUserFilterTable > 0;
                }
            }
            catch
            {
                haveRecFilter = false;
            }
            // The combo row appears when the user can create filters or some already exist. The
            // add/edit/save/delete strip appears only for creators, and panDop is shown in its
            // place otherwise.
            panMain.Visible = canCreateFilter.GetValueOrDefault() || haveRecFilter.GetValueOrDefault();
            pButton.Visible = canCreateFilter.GetValueOrDefault();
            panDop.Visible = !pButton.Visible;

            if (visFilter.GetValueOrDefault())
            {
                // Handlers are detached while the combo is filled and set to index 0. Otherwise
                // cbFilter_SelectedValueChanged would rebuild the rows, and cbFilter_TextChanged
                // would run its type-ahead filtering on the initial text.
                cbFilter.SelectedValueChanged -= this.cbFilter_SelectedValueChanged;
                cbFilter.TextChanged -= new System.EventHandler(this.cbFilter_TextChanged);
                cbFilter.TextUpdate -= new System.EventHandler(this.cbFilter_TextUpdate);

                fillCBFilter();
                cbFilter.SelectedIndex = 0;
                AddItem(new ParamElementFilter(dm));

                cbFilter.SelectedValueChanged += this.cbFilter_SelectedValueChanged;
                cbFilter.TextChanged += new System.EventHandler(this.cbFilter_TextChanged);
                cbFilter.TextUpdate += new System.EventHandler(this.cbFilter_TextUpdate);
                SetPanItemsHeighth();
            }
            else
            {
                AddItem(new ParamElementFilter(dm));
                SetPanItemsHeighth();
            }

            UpdateButtons();
        }

        /// <summary>
        /// Recomputes every enabled state from _items, the mode flags and the combo. Example: with
        /// two rows where one has IsCorrect false, search is disabled. Save needs create rights, a
        /// non-empty combo text, at least one row and add or edit mode. Edit needs SelectedIndex
        /// &gt; 0, since index 0 is the blank row.
        /// </summary>
        private void UpdateButtons()
        {
            btDelItem.Enabled = _items.Count > 1;
            btSearch.Enabled = !_items.Any(x => x.IsCorrect == false) & !isNew & !isEdit;
            btSaveF.Enabled = canCreateFilter.GetValueOrDefault() & cbFilter.Text != string.Empty & _items.Count > 0 & (isNew || isEdit);
            btDelF.Enabled = canCreateFilter.GetValueOrDefault() & !isNew & !isEdit & cbFilter.Text != string.Empty;
            btAddF.Enabled = canCreateFilter.GetValueOrDefault() & !isNew & !isEdit;
            btEditF.Enabled = canCreateFilter.GetValueOrDefault() & !isNew & !isEdit & cbFilter.SelectedIndex>0;
        }

        /// <summary>
        /// Raised through ItemFilterChanged whenever a condition row raises ElementChanged, after
        /// the buttons are refreshed.
        /// </summary>
        public event EventHandler FilterChanged;

        protected virtual void OnFilterChanged(object sender, EventArgs e)
        {
            UpdateButtons();
            FilterChanged?.Invoke(sender, e);
        }
        #endregion

        #region event SortButtonClick

        public event EventHandler SortButtonClick;

        protected virtual void OnSortButtonClick(object sender, EventArgs e)
        {
            SortButtonClick?.Invoke(sender, e);
        }

        /// <summary>
        /// Switches sortBtn between Alphabet and Number. The image is looked up in imList by the
        /// new order's name, and the tooltip set is the one named for the other order. Any other
        /// order resets to None with no tooltip and the button unchecked. Listeners of
        /// SortButtonClick read the new order through sortButton.
        /// </summary>
        private void sortBtn_BtnSortClickEvent(object sender, EventArgs e)
        {
            switch (sortBtn.SortOrder)
            {
                case TreeSortOrder.Alphabet:
                    sortBtn.SortOrder = TreeSortOrder.Number;
                    btnSort.ToolTipBody = CommonResource.btnSortToolTipAlphabet;
                    btnSort.Image = imList.Images[sortBtn.SortOrder.ToString()];
                    btnSort.Checked = ButtonCheckState.Checked;
                    break;

                case TreeSortOrder.Number:
                    sortBtn.SortOrder = TreeSortOrder.Alphabet;
                    btnSort.ToolTipBody = CommonResource.btnSortToolTipNumber;
                    btnSort.Image = imList.Images[sortBtn.SortOrder.ToString()];
                    btnSort.Checked = ButtonCheckState.Checked;
                    break;

                default:
                    sortBtn.SortOrder = TreeSortOrder.None;
                    btnSort.ToolTipBody = "";
                    btnSort.Checked = ButtonCheckState.NotCheckButton;
                    break;
            }
            OnSortButtonClick(sender, e);
        }

        #endregion
        #region public property Filter
        /// <summary>
        /// Builds the filter query in two passes. The first pass collects object types for an IN
        /// restriction: any NODE parameter clears the list and stops, so there is no type
        /// restriction. On ReqPoint, METER counts as FIDER. FIDER also adds CALCDATA and LINK on
        /// ARMTree or FiderSelect, and LINK alone on ConfTree. Example: a single METER.SERIAL row
        /// on ConfTree gives "AND c.typedenom IN ('METER')".
        /// </summary>
        public string FilterSql
        {
            get
            {
                if (_items == null) return string.Empty;

                string sql1 = "";
                List<string> denoms = new List<string>();
                foreach (ParamElementFilter it in _items)
                {
                    ParamElementFilter.sParam p = it.SelectedParam;
                    if (p == null)
                        continue;

                    string denom = p.ParamDenom;
                    if (denom == "NODE")
                    {
                        denoms.Clear();
                        break;
                    }

                    if (Tree.Type == TreeControl.eTreeType.ReqPoint && denom == "METER")
                        denom = "FIDER";

                    if (!denoms.Contains(denom))
                        denoms.Add(denom);

                    if ((Tree.Type == TreeControl.eTreeType.ARMTree || Tree.Type == TreeControl.eTreeType.FiderSelect) && denom == "FIDER")
                    {
                        if (!denoms.Contains("CALCDATA"))
                            denoms.Add("CALCDATA");
                        if (!denoms.Contains("LINK"))
                            denoms.Add("LINK");
                    }
                    else if (Tree.Type == TreeControl.eTreeType.ConfTree && denom == "FIDER")
                    {
                        if (!denoms.Contains("LINK"))
                            denoms.Add("LINK");
                    }
                }

                string sql = string.Format("select c.* from {0} c", Tree.Type == TreeControl.eTreeType.ReqPoint ? "t_reqtree" : "t_conftree");
                bool first_join = false;
                int node_param_i = 1;
                // Each column is wrapped in Lower( ) unless the row's UseRegistr is set.
                string l = "Lower(";
                string r = ")";
                string Qry1 = "";

                bool isMeter = false;
                // Rows are ordered by their parameter's sort value; rows without a parameter get
                // 100 and so come last. This order decides which row opens the joins and therefore
                // which alias p1 is.
                List<ParamElementFilter> qItems = _items.OrderBy(o => (o.SelectedParam == null ? 100 : o.SelectedParam.sort)).ToList();

                foreach (ParamElementFilter it in qItems)
                {
                    sql1 = "";
                    ParamElementFilter.sParam p = it.SelectedParam;
                    if (p == null)
                        continue;

                    // isMeter becomes true after the first METER subquery. From then on, NODE
                    // NAME/TYPE and FIDER rows are no longer matched here and fall through to the
                    // node-parameter join branch below.
                    if (!isMeter &&
                        p.ParamDenom == "NODE" && p.ParamName == "NAME")
                    {
                        // Compares the node name column directly. Example: ConfTree, UseRegistr
                        // false, AndOrStr "AND", Condition "= 'ab'" gives " AND Lower(c.nodename)
                        // = 'ab'".
                        Qry1 += string.Format(" {4} {0}{1}{2} {3}",
                                    it.UseRegistr ? "" : l, Tree.Type == TreeControl.eTreeType.ReqPoint ? "c.namenode" : "c.nodename", it.UseRegistr ? "" : r,
                                    it.Condition, it.AndOrStr);
                    }
                    else if (!isMeter &&
                        p.ParamDenom == "NODE" && p.ParamName == "TYPE")
                    {
                        Qry1 += string.Format(" {4} {0}{1}{2} {3}",
                                    it.UseRegistr ? "" : l, Tree.Type == TreeControl.eTreeType.ReqPoint ? "c.typenode" : "c.typedenom", it.UseRegistr ? "" : r,
                                    it.Condition, it.AndOrStr);
                    }
                    else if (p.ParamDenom == "METER" && (p.ParamName == "SERIAL" || p.ParamName == "IDTYPE" || p.ParamName == "IDGRCOM"))
                    {
                        // IDTYPE maps to idsubtypeschet; the other names are lowercased. Id
                        // columns are compared without ::text, and the row's UseRegistr is forced
                        // to true so no Lower() is applied; this change stays on the row. Example:
                        // SERIAL gives "(c.objref in (select idschet from t_schet where
                        // Lower(serial::text) <condition>) and c.typedenom='METER')".
                        string p_name = p.ParamName == "IDTYPE" ? "idsubtypeschet" : p.ParamName.ToLower();
                        string CastToText = "::text";
                        if (p.ParamName == "IDTYPE" || p.ParamName == "IDGRCOM")
                        {
                            CastToText = "";
                            it.UseRegistr = true;
                        }
                        Qry1 += string.Format(" {0} (c.objref in (select idschet from t_schet where {2}{4}{5}{3} {1}) and c.typedenom='METER')",
                                    it.AndOrStr, it.Condition, it.UseRegistr ? "" : l, it.UseRegistr ? "" : r, p_name, CastToText);
                        isMeter = true;
                        continue;
                    }
                    else if (!isMeter && p.ParamDenom == "FIDER" && (p.ParamName == "NAMEFIDER" || p.ParamName == "EICCODE" || p.ParamName == "ETYPE" || p.ParamName == "FTYPE"))
                    {
                        // FTYPE maps to the idtypefider column, and ETYPE and FTYPE compare ids
                        // uncast and without Lower(). The match is restricted to FIDER, CALCDATA
                        // and LINK objects.
                        string p_name = p.ParamName == "IDTYPE" ? "idsubtypeschet" : p.ParamName.ToLower();
                        if (p_name == "ftype")
                            p_name = "idtypefider";

                        string CastToText = "::text";
                        if (p.ParamName == "ETYPE" || p.ParamName == "FTYPE")
                        {
                            CastToText = "";
                            it.UseRegistr = true;
                        }
                        Qry1 += string.Format(" {0} (c.objref in (select idfiders from t_fiders where {2}{4}{5}{3} {1}) and c.typedenom IN ('FIDER','CALCDATA','LINK'))",
                                    it.AndOrStr, it.Condition, it.UseRegistr ? "" : l, it.UseRegistr ? "" : r, p_name, CastToText);
                    }
                    else if (p.ParamDenom == "PORT")
                    {
                        // Port parameter names are renamed to t_ports columns. uotype, serial and
                        // mtype are turned into nested idports subqueries through t_portdescr and
                        // t_schet, with the condition moved inside them and q_condition emptied so
                        // it is not appended twice. For uotype, "= 1" is widened to "IN (1,2)".
                        string q_condition = it.Condition;
                        string CastToText = "::text";
                        string p_name = p.ParamName.ToLower();
                        if (p_name == "nameport")
                            p_name = "nameports";
                        else if (p_name == "idtype")
                            p_name = "idtypeport";
                        else if (p_name == "ipaddress")
                            p_name = "ipadres";
                        else if (p_name == "initstr")
                            p_name = "modemstr";
                        else if (p_name == "mode")
                            p_name = "portmode";
                        else if (p_name == "modify_dt")
                            p_name = "modify_date";
                        else if (p_name == "uotype")
                        {
                            CastToText = "";
                            if (q_condition.Equals("= 1"))
                                q_condition = "IN (1,2)";

                            p_name = $"idports in (select idports from t_portdescr where idfiders in (select idfiders from t_schet where idtypeschet in (select idtypeschet from sp_typeschet where schetmode {q_condition})))";
                            q_condition = "";
                        }
                        else if (p_name == "serial")
                        {
                            CastToText = "::text";
                            it.UseRegistr = true;
                            p_name = $"idports in (select idports from t_portdescr where idfiders in (select idfiders from t_schet where serial{CastToText} {q_condition}))";
                            CastToText = "";
                            q_condition = "";
                        }
                        else if (p_name == "mtype")
                        {   // mtype в портах может быть не приводится к тексту, поэтому и реализовано как idsubtypeschet так и serial
                            CastToText = "";
                            it.UseRegistr = true;
                            p_name = $"idports in (select idports from t_portdescr where idfiders in (select idfiders from t_schet where idsubtypeschet{CastToText} {q_condition}))";
                            q_condition = "";
                        }


                        // Date columns are compared without the ::text cast.
                        if (p_name == "lastconn" || p_name == "modify_date")
                            CastToText = "";

                        Qry1 += string.Format(" {0} (c.objref in (select idports from t_ports where {1}{2}{3}{4} {5}))",
                            it.AndOrStr, it.UseRegistr ? "" : l, p_name, CastToText, it.UseRegistr ? "" : r, q_condition);
                    }
                    else
                    {
                        // Every other parameter becomes a join against node parameters. AndOr 0 or
                        // 1 opens a new join with alias p{node_param_i}; 2 appends an OR to the
                        // previous join's condition; any other value skips the row without
                        // consuming an alias.
                        if (it.AndOr == 0 || it.AndOr == 1)// AND or OR
                        {
                            // Node parameters other than NAME/TYPE. The first such row joins
                            // t_nodeparam as p1 directly on c.idnode and sets sql1, which later
                            // limits dateval to the newest value on or before dtFilter. Example: a
                            // single row for parameter X with "= 'v'" gives "JOIN t_nodeparam p1
                            // on c.idnode=p1.idnode and p1.paramdenom='X' and Lower(p1.paramval) =
                            // 'v'".
                            if (p.ParamDenom == "NODE" && p.ParamName != "NAME" && p.ParamName != "TYPE")
                            {
                                if (qItems.Count == 1)
                                {
                                    sql =
                                        $@"{sql}{Environment.NewLine} JOIN t_nodeparam p{node_param_i} on c.idnode=p{node_param_i}.idnode and p{node_param_i}.paramdenom='{p
                                            .ParamName}' and {(it.UseRegistr ? "" : l)}p{node_param_i}.paramval{(it.UseRegistr ? "" : r)} {it.Condition}";
                                    first_join = true;

                                    sql1 = string.Format(" and dateval = ( select max(dateval) from t_nodeparam pp where pp.idnode=p{0}.idnode and pp.paramdenom = p{0}.paramdenom  "
                                        + "\r\n" + "and dateval <= {1} )", node_param_i, MainVar.DateToDateFormat(dtFilter.Date));
                                }
                                else
                                {
                                    if (node_param_i == 1)
                                    {
                                        sql =
                                            $@"{sql}{Environment.NewLine} JOIN t_nodeparam p{node_param_i} on c.idnode=p{node_param_i}.idnode and p{node_param_i}.paramdenom='{p
                                                .ParamName}' and {(it.UseRegistr ? "" : l)}p{node_param_i}.paramval{(it.UseRegistr ? "" : r)} {it.Condition}";
                                        sql1 = string.Format(" and dateval = ( select max(dateval) from t_nodeparam pp where pp.idnode=p{0}.idnode and pp.paramdenom = p{0}.paramdenom  "
                                            + "\r\n" + "and dateval <= {1} )", node_param_i, MainVar.DateToDateFormat(dtFilter.Date));
                                    }
                                    else
                                    {
                                        // Later node parameters are reached through
                                        // nodetree(p1.idnode,2), joined once as nt, and then
                                        // Node_params(nt.id) with the next alias.
                                        if (!first_join)
                                        {
                                            sql = $@"{sql}{Environment.NewLine} JOIN nodetree(p1.idnode,2) nt on 1=1";
                                            first_join = true;
                                        }
                                        sql =
                                            $@"{sql}{Environment.NewLine} JOIN Node_params(nt.id) p{node_param_i} on p{node_param_i}.paramname='{p.
                                                ParamName}' and {(it.UseRegistr ? "" : l)}p{node_param_i}.paramval{(it.UseRegistr ? "" : r)} {it.Condition}";
                                    }
                                }
                            }
                            else
                            {
                                // Non-node parameters join nodetree(c.idnode,2) once as nt, then
                                // one Node_params join per row (ReqNode_params on ReqPoint trees),
                                // each named p{node_param_i}.
                                if (!first_join)
                                {
                                    sql = $@"{sql}{Environment.NewLine}{" JOIN nodetree(c.idnode,2) nt on 1=1"}";
                                    first_join = true;
                                }
                                sql =
                                    $@"{sql}{Environment.NewLine} JOIN {(Tree.Type == TreeControl.eTreeType.ReqPoint?"Req" : "")}Node_params(nt.id) p{node_param_i} on (p{node_param_i}.paramname='{p.ParamName}' and {(it.UseRegistr ? "" : l)}p{node_param_i}.paramval{(it.UseRegistr ? "" : r)} {it.Condition})";
                                    
                            }
                        }
                        else if (it.AndOr == 2)// OR
                        {
                            // Steps back to the last alias so the OR extends that join's
                            // condition. The increment below then restores the counter, so no new
                            // alias is used.
                            node_param_i--;
                            sql =
                                $@"{sql} OR (p{node_param_i}.paramname='{p.
                                    ParamName}' and {(it.UseRegistr ? "" : l)}p{node_param_i}.paramval{(it.UseRegistr ? "" : r)} {it.Condition})";
                        }
                        else
                        {
                            continue;
                        }

                        node_param_i++;
                    }
                }

                string Qry = "";
                // Restricts the result to the collected object types, using typenode on t_reqtree
                // and typedenom on t_conftree.
                if (denoms.Count > 0)
                {
                    Qry = string.Format("AND c.{0} IN ({1})",Tree.Type == TreeControl.eTreeType.ReqPoint ? "typenode" : "typedenom", string.Join(",", denoms.Select(f=> "'"+f+"'")));
                }

                // A WHERE clause is added only when there is a type restriction, a direct
                // condition or a date condition. With no usable rows, the bare "select c.* from
                // ..." is returned.
                if (!(string.IsNullOrEmpty(Qry) && string.IsNullOrEmpty(Qry1)) || !string.IsNullOrEmpty(sql1))
                    sql = string.Format("{0}{1} WHERE 1=1 {2}{3}{4}", sql, Environment.NewLine, Qry, Qry1, sql1);

                // A changed query invalidates the node list cached by FilterNodes.
                if (sql != _oldSql)
                    _filtersNodes = null;

                _oldSql = sql;
                return sql;
            }
        }

        /// <summary>
        /// Runs FilterSql through dm.GetStrObjectList and caches the string. An empty result is
        /// replaced with "-1" before it is cached and returned.
        /// </summary>
        public string FilterNodes
        {
            get
            {
                string qry = FilterSql;
                if (string.IsNullOrEmpty(qry))
                    return string.Empty;

                if (_filtersNodes != null)
                    return _filtersNodes;

                _filtersNodes = dm.GetStrObjectList(qry);

                if (_filtersNodes == string.Empty)
                    _filtersNodes = "-1";

                UpdateButtons();
                return _filtersNodes;
            }
        }
        #endregion

        #region private Method
        /// <summary>
        /// Отображает дочерние элементы Фильтра
        /// </summary>
        private void UpdateList()
        {
            // Sorts by Idx, renumbers to 0..n-1 and stacks the rows top to bottom, 20 px narrower
            // than panItems. Example: Idx 0, 1 and a new row with Idx 3 sort to that order and
            // become 0, 1, 2.
            _items.Sort(delegate(ParamElementFilter x, ParamElementFilter y) { return x.Idx.CompareTo(y.Idx); });


            int i = 0;
            // Rebuilt from scratch each time, so panItems.Controls always follows the order in
            // _items.
            panItems.Controls.Clear();
            int top = 0;
            foreach (ParamElementFilter it in _items)
            {
                it.Idx = i++;
                it.Location = new Point(0, top);
                it.Size = new Size(panItems.Width - 20, it.Height);
                panItems.Controls.Add(it);
                top += it.Height;
            }
            UpdateButtons();
        }


        /// <summary>
        /// The new row gets Idx equal to the new count, which is above every existing index, so
        /// UpdateList places it last. It is selected after layout, and its list index is returned.
        /// </summary>
        private int AddItem(ParamElementFilter it)
        {
            _items.Add(it);
            it.Idx = _items.Count;
            it.ElementChanged += ItemFilterChanged;
            UpdateList();
            it.Selected = true;

            return _items.Count - 1;
        }
        #endregion

        #region events

        private void ItemFilterChanged(object sender, EventArgs e)
        {
            OnFilterChanged(sender, e);
        }

        #endregion

        #region  Button events

        private void btAddItem_Click(object sender, EventArgs e)
        {
            AddItem(new ParamElementFilter(dm));
            SetPanItemsHeighth();
        }


        /// <summary>
        /// Removes the first selected row. btDelItem is enabled only with more than one row, so the
        /// button cannot remove the last row.
        /// </summary>
        private void btDelItem_Click(object sender, EventArgs e)
        {
            ParamElementFilter it = _items.FirstOrDefault(i => i.Selected);

            if (it != null)
            {
                panItems.Controls.Remove(it);
                _items.Remove(it);
                UpdateList();
            }
            SetPanItemsHeighth();
        }

        /// <summary>
        /// Clears filter mode, assigns the (possibly cached) node list to the tree, and then shows
        /// the find row only if the tree reports filter mode. Sorting stays disabled until
        /// btClearFilter_Click.
        /// </summary>
        private void btSearch_Click(object sender, EventArgs e)
        {
            if (Tree != null)
                try
                {
                    Cursor = Cursors.WaitCursor;

                    Tree.OnFilterMode = false;
                    Tree.FilterNodes = FilterNodes;
                    panFind.Visible = Tree.OnFilterMode;
                    ClearLastSearchNode();
                    btnSort.Enabled = ButtonEnabled.False;
                }
                finally
                {
                    SetPanItemsHeighth();
                    Cursor = Cursors.Default;
                }
        }

        #endregion

        #region свойства

        /// <summary>
        /// Keeps the collapse arrow in step with the header group: down when collapsed, up when
        /// open.
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        public bool Collapsed
        {
            get { return this.hgrFilter.Collapsed; }
            set
            {
                this.hgrFilter.Collapsed = value;
                this.btnCollapse.Type = this.hgrFilter.Collapsed ? PaletteButtonSpecStyle.ArrowDown : PaletteButtonSpecStyle.ArrowUp;
            }
        }

        /// <summary>
        /// Besides visibility, refreshes the button image and tooltip for the current SortOrder.
        /// The tooltip here names the current order; None gets an empty tooltip.
        /// </summary>
        [Browsable(true)]
        public bool ShowSortButton
        {
            set
            {
                btnSort.Visible = value;
                _showSortButton = value;
                if (value && sortBtn != null)
                {
                    btnSort.Image = imList.Images[sortBtn.SortOrder.ToString()];
                    switch (sortBtn.SortOrder)
                    {
                        case TreeSortOrder.Alphabet:
                            btnSort.ToolTipBody = CommonResource.btnSortToolTipAlphabet;
                            break;

                        case TreeSortOrder.Number:
                            btnSort.ToolTipBody = CommonResource.btnSortToolTipNumber;
                            break;

                        default:
                            btnSort.ToolTipBody = "";
                            break;
                    }
                }
            }
            get { return _showSortButton; }
        }

        public SortButton sortButton
        {
            get { return sortBtn; }
        }

        #endregion


        #region Методы
        /// <summary>
        /// Событие изменения размеров.
        /// </summary>
        private void ParamFilter_SizeChanged(object sender, EventArgs e)
        {
            UpdateList();
        }


        /// <summary>
        /// Collapsed shrinks the control to the 24 px header. Open restores OpenHeight and then
        /// recomputes it from the row count.
        /// </summary>
        private void btnCollapse_Click(object sender, EventArgs e)
        {
            this.Height = (this.hgrFilter.Collapsed ? 24 : OpenHeight);
            if (!this.hgrFilter.Collapsed)
                SetPanItemsHeighth();
        }

        /// <summary>
        /// Collapses the control, drops the cached node list, takes the tree out of filter mode
        /// with no node list, hides the find row, resets the search and lets the sort button follow
        /// its container again.
        /// </summary>
        private void btClearFilter_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                Collapsed = true;
                this.btnCollapse_Click(sender, e);
                _filtersNodes = null;
                if (Tree != null)
                {
                    Tree.OnFilterMode = false;
                    Tree.FilterNodes = null;
                }
            }
            finally
            {
                if (Tree != null)
                    Tree.OnFilterMode = false;
                Cursor = Cursors.Default;
            }

            panFind.Visible = false;
            ClearLastSearchNode();
            btnSort.Enabled = ButtonEnabled.Container;
        }

        /// <summary>
        /// Opens the parameter editor, passing the user id when useEcRole is on and 0 otherwise.
        /// After OK, every row reloads its parameter list so new or changed parameters appear.
        /// </summary>
        private void btSet_Click(object sender, EventArgs e)
        {
            using (ParamFilterEdit form = new ParamFilterEdit(dm, MainVar.UserInfo.useEcRole ? MainVar.UserInfo.userId: 0))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    foreach (ParamElementFilter it in _items)
                    {
                        it.ReloadParamList();
                    }
                }
            }
        }

        /// <summary>
        /// The tree's KeyPress handler is removed and then added, so it is attached exactly once
        /// however often Find is pressed. A failed search shows "complete" if this round already
        /// found something and "not found" otherwise, then resets the button text. Because FindNode
        /// clears _lastSearchNode on its way past it, the next click starts again from the top.
        /// </summary>
        private void btFind_Click(object sender, EventArgs e)
        {
            if (Tree != null && Tree.SchemeTree != null)
            {
                Tree.SchemeTree.KeyPress -= new KeyPressEventHandler(TreeView_KeyPress);
                Tree.SchemeTree.KeyPress += new KeyPressEventHandler(TreeView_KeyPress);
            }
            if (string.IsNullOrEmpty(edFind.Text) || Tree == null || Tree.SchemeTree == null)
                return;

            if (!FindNode(Tree.SchemeTree.Nodes, edFind.Text.ToLower()))
            {
                string message = hasSome ? CommonResource.mnSearchCompleteMessage : CommonResource.mnNotFoundErr;
                MessageBox.Show(message, CommonResource.cMessage, MessageBoxButtons.OK, MessageBoxIcon.Information);
                btFind.Text = CommonResource.btSearch;
            }
            else
            {
                btFind.Text = CommonResource.btnSearchNext;
                hasSome = true;
                Tree.Focus();
            }
        }

        /// <summary>
        /// Enter in the tree repeats the search while the find row is visible and holds text.
        /// </summary>
        private void TreeView_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Tree.SchemeTree != null && panFind.Visible && !string.IsNullOrEmpty(edFind.Text) && e.KeyChar == '\r')
                btFind.PerformClick();
        }

        /// <summary>
        /// Поиск в дереве нужного узла.
        /// </summary>
        /// <param name="Nodes">Рекурсивно передаваемая коллекция узлов</param>
        /// <param name="FindText">Текст для поиска, в нижнем регистре</param>
        /// <returns></returns>
        private bool FindNode(TreeNodeCollection Nodes, string FindText)
        {
            foreach (TreeNode node in Nodes)
            {
                long serial = -1;
                if (node is ViewTreeNode || node is ConfTreeNode)
                {
                    // Text that is not a number leaves serial at -1.
                    if (!long.TryParse(FindText, out serial))
                        serial = -1;
                }
                if (_lastSearchNode != null)
                {
                    if (_lastSearchNode == node)
                        _lastSearchNode = null;
                }
                else if ((node is ViewTreeNode && ((ViewTreeNode)node).Serial == serial) || node.Text.ToLower().Contains(FindText))
                {
                    _lastSearchNode = node;

                    var tv = Tree.SchemeTree;
                    // In multi-select trees the old selection is cleared first, so only the found
                    // node stays selected.
                    if (tv != null && tv.MultiSelect == BelleTor.TreeViewMultiSelect.Multi)
                    {
                        tv.ClearSelNodes();
                        tv.SelectNode(node, true);
                        Tree.SelectedNode = node;
                    }
                    else
                    {
                        Tree.SelectedNode = node;
                    }
                    return true;
                }
                if (FindNode(node.Nodes, FindText))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Очистка последнего найденного узла
        /// </summary>
        public void ClearLastSearchNode()
        {
            // Resets the search to the top of the tree and the button to its first-search text,
            // and enables Find only when there is text.
            _lastSearchNode = null;
            btFind.Text = CommonResource.btSearch;
            btFind.Enabled = edFind.Text != "";
            hasSome = false;
        }

        /// <summary>
        /// Измениние текста в поисковой строке фильтра
        /// </summary>
        private void edFind_TextChanged(object sender, EventArgs e)
        {
            ClearLastSearchNode();
        }

        private void edFind_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
                btFind.PerformClick();
        }

        #endregion

        //////////// ФИЛЬТРЫ

        #region кнопки
        bool hasSome = false;

        /// <summary>
        /// Serializes the rows and picks an id when idF is 0: one above the largest stored id, or 1
        /// for an empty table (e.g. ids 3 and 7 give 8). Single quotes in the name are doubled for
        /// the SQL literal. A new filter is inserted. An edited one is deleted and inserted again
        /// under the same id. typetree is always written as 0.
        /// </summary>
        private void btSave_Click(object sender, EventArgs e)
        {
            string Qry = "";
            int typeTree = 0;

            try
            {
                var Filter = FilterDataForSaveDB();
                if (idF == 0)
                {
                    idF = dm.GetNumberNE(@"select coalesce( (select max(idfilter) +1 from t_userfilter),1)");
                }
                string filterName = cbFilter.Text.Replace("'", "''");

                if (Filter != string.Empty && dm != null && isNew)
                {
                    Qry = string.Format(@"INSERT INTO t_userfilter(idfilter, filtername, filterdata, typetree, iduser) VALUES({0}, '{1}', '{2}', {3}, {4})",
                        idF, filterName, Filter, typeTree, MainVar.UserInfo.userId);
                    dm.ExecCommandNE(Qry);
                }
                else if (Filter != string.Empty && dm != null)
                {
                    Qry = string.Format(@"delete  from t_userfilter where idfilter = {0}", idF);
                    dm.ExecCommandNE(Qry);

                    Qry = string.Format(@"INSERT INTO t_userfilter(idfilter, filtername, filterdata, typetree, iduser) VALUES({0}, '{1}', '{2}', {3}, {4})",
                        idF, filterName, Filter, typeTree, MainVar.UserInfo.userId);
                    dm.ExecCommandNE(Qry);
                }
            }
            finally
            {
                // Runs even after a failure. It refills the list without triggering a load,
                // selects the saved id, leaves add/edit mode and re-attaches the text handlers
                // that btAddF_Click or btEditF_Click detached.
                cbFilter.SelectedValueChanged -= this.cbFilter_SelectedValueChanged;
                fillCBFilter();
                cbFilter.SelectedValueChanged += this.cbFilter_SelectedValueChanged;
                cbFilter.SelectedValue = idF;
                isNew = false;
                isEdit = false;
                UpdateButtons();
                cbFilter.TextChanged += new System.EventHandler(this.cbFilter_TextChanged);
                cbFilter.TextUpdate += new System.EventHandler(this.cbFilter_TextUpdate);
            }
        }

        /// <summary>
        /// Produces the JSON stored in filterdata. Any exception returns an empty string, which
        /// btSave_Click treats as nothing to save.
        /// </summary>
        public string FilterDataForSaveDB()
        {
            try
            {
                UserFilterRows FilRows = new UserFilterRows();

                foreach (ParamElementFilter it in _items)
                {
                    FilRows.Rows.Add(new ParamElementFilterRow()
                    {
                        elementAndOr = it.AndOrStr,
                        elementParam = new sParam
                        {
                            ParamDenom = it.SelectedParam?.ParamDenom,
                            ParamName = it.SelectedParam?.ParamName,
                            ParamType = it.SelectedParam?.ParamType ?? default(char),
                            ParamDescr = it.SelectedParam?.ParamDescr,
                            VocabSql = it.SelectedParam?.VocabSql
                        },
                        elementOperator = it.Operator,
                        elementValue = ""
                    });
                }

                var serializer = new JavaScriptSerializer();
                var result = serializer.Serialize(FilRows);
                return result;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes the filter with id idF, which is passed as the
        /// argument for the {0} placeholder. The list is refilled with all combo handlers detached,
        /// idF is reset to 0, and the selection is set back to that value.
        /// </summary>
        private void btDel_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(CommonResource.lblDelFilter + ": " + cbFilter.Text + "?", CommonResource.cMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            dm.ExecCommandNE("delete  from t_userfilter where idfilter = {0}", idF);
            cbFilter.SelectedValueChanged -= this.cbFilter_SelectedValueChanged;
            cbFilter.TextChanged -= new System.EventHandler(this.cbFilter_TextChanged);
            cbFilter.TextUpdate -= new System.EventHandler(this.cbFilter_TextUpdate);
            idF = 0;
            fillCBFilter();
            cbFilter.SelectedValueChanged += this.cbFilter_SelectedValueChanged;
            cbFilter.TextChanged += new System.EventHandler(this.cbFilter_TextChanged);
            cbFilter.TextUpdate += new System.EventHandler(this.cbFilter_TextUpdate);
            cbFilter.SelectedValue = idF;
            if (cbFilter.DroppedDown)
            {
                cbFilter.DroppedDown = false;
            }
        }

        /// <summary>
        /// Loads filter filterId: idF becomes the parsed number, or 0 if it is not one. The stored
        /// JSON is read, the current rows are removed, and one row is rebuilt per stored entry.
        /// Each new row reloads its parameter list before its values are set. Any exception is
        /// swallowed and leaves whatever rows were already built.
        /// </summary>
        public void FilterDataFromDB(string filterId)
        {
            try
            {
                int.TryParse(filterId, out idF);

                var Qry = string.Format(@"select filterdata from t_userfilter where idfilter={0}", idF);
                string jsonV = dm.GetStringNE(Qry);

                var serializerV = new JavaScriptSerializer();
                var userFilter = serializerV.Deserialize<UserFilterRows>(jsonV);

                foreach (ParamElementFilter it in _items)
                {
                    panItems.Controls.Remove(it);
                }
                _items.Clear();
                UpdateList();


                foreach (var filterParam in userFilter.Rows)
                {
                    ParamElementFilter item = new ParamElementFilter(dm);
                    item.ReloadParamList();
                    item.AndOrStr = filterParam.elementAndOr;
                    item.Operator = filterParam.elementOperator;
                    if (filterParam.elementParam != null)
                    {
                        ParamElementFilter.sParam sp = new ParamElementFilter.sParam
                        {
                            ParamDenom = filterParam.elementParam.ParamDenom,
                            ParamName = filterParam.elementParam.ParamName,
                            ParamType = filterParam.elementParam.ParamType,
                            ParamDescr = filterParam.elementParam.ParamDescr,
                            VocabSql = filterParam.elementParam.VocabSql
                        };
                        item.SelectedParam = sp;
                    }

                    AddItem(item);

                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Enters add mode with idF 0. The text handlers are detached so the typed name is not used
        /// for type-ahead filtering. Moving to index 0 selects the blank -1 row, whose
        /// SelectedValueChanged resets the rows to one empty row.
        /// </summary>
        private void btAddF_Click(object sender, EventArgs e)
        {
            isNew = true;
            cbFilter.TextChanged -= new System.EventHandler(this.cbFilter_TextChanged);
            cbFilter.TextUpdate -= new System.EventHandler(this.cbFilter_TextUpdate);
            idF = 0;
            cbFilter.SelectedIndex = 0;
            UpdateButtons();
            SetPanItemsHeighth();
        }

        /// <summary>
        /// Enters edit mode and keeps the current rows and idF, so btSave_Click replaces the stored
        /// filter under the same id.
        /// </summary>
        private void btEditF_Click(object sender, EventArgs e)
        {
            isEdit = true;
            cbFilter.TextChanged -= new System.EventHandler(this.cbFilter_TextChanged);
            cbFilter.TextUpdate -= new System.EventHandler(this.cbFilter_TextUpdate);
            UpdateButtons();
        }

        /// <summary>
        /// Wraps the characters that DataTable.Select's LIKE treats specially in brackets. Example:
        /// "50%" becomes "50[%]".
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            var sb = new System.Text.StringBuilder();
            foreach (char c in value)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Type-ahead for the filter list. Its own handlers are detached because it changes Text
        /// and DataSource itself. Rows of tblInit whose Value contains the typed text are kept,
        /// together with the blank -1 row. Example: typing ab'c gives "Value LIKE '%ab''c%' or Key
        /// = -1". On a match the list is rebound, dropped down, and the typed text and caret
        /// restored. Otherwise the last typed character is removed.
        /// </summary>
        private void cbFilter_TextChanged(object sender, EventArgs e)
        {
            cbFilter.TextChanged -= new System.EventHandler(this.cbFilter_TextChanged);
            cbFilter.SelectedValueChanged -= this.cbFilter_SelectedValueChanged;
            filterTextStart = cbFilter.Text.Trim();
            filterText = cbFilter.Text.Replace("'", "''").Trim();
            string filterStr = "";
            if (string.IsNullOrEmpty(filterText))
            {
                filterStr = "";
            }
            else
            {
                filterStr = string.Format("Value LIKE '%{0}%' or Key = -1", EscapeLikeValue(filterText));
            }

            if (tblInit.Select(filterStr).Length != 0)
            {
                tblFilter = tblInit.Select(filterStr).CopyToDataTable();

                cbFilter.DisplayMember = "Value";
                cbFilter.ValueMember = "Key";
                cbFilter.DataSource = tblFilter;
                cbFilter.DroppedDown = true;
                cbFilter.Text = filterTextStart;
                cbFilter.SelectionStart = filterText.Length;
                cbFilter.SelectionLength = 0;
                Cursor.Current = Cursors.Default;
            }
            else
            {
                cbFilter.Text = filterTextStart.Substring(0, filterTextStart.Length - 1);
                cbFilter.SelectionStart = cbFilter.Text.Length;
                cbFilter.SelectionLength = 0;
                cbFilter.SelectedIndex = -1;
                Cursor.Current = Cursors.Default;
            }
            UpdateButtons();

            cbFilter.TextChanged += new System.EventHandler(this.cbFilter_TextChanged);
            cbFilter.SelectedValueChanged += this.cbFilter_SelectedValueChanged;
        }
        private void cbFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Save and delete depend on the combo text, so the buttons are rechecked on every edit.
        /// </summary>
        private void cbFilter_TextUpdate(object sender, EventArgs e)
        {
            UpdateButtons();
        }
        /// <summary>
        /// Height is 110 with the filter list shown (102 without), plus 21 per extra row, plus the
        /// find row when visible. Example: 3 rows with the find row at its designed 26 give 110 +
        /// 42 + 26 = 178.
        /// </summary>
        private void SetPanItemsHeighth()
        { 
            if (visFilter.GetValueOrDefault())
            {
                Height = 110 + 21 * (_items.Count - 1);
                if (panFind.Visible)
                {
                    Height += panFind.Height;
                }
            }
            else
            {
                Height = 102 + 21 * (_items.Count - 1);
            }

        }

        /// <summary>
        /// Keeps the dropdown exactly as wide as the combo.
        /// </summary>
        private void cbFilter_Resize(object sender, EventArgs e)
        {
            if (cbFilter.Width > 0)
                cbFilter.DropDownWidth = cbFilter.Width;
        }

        /// <summary>
        /// Widens the dropdown to the widest item text measured in the combo's font, plus the
        /// scroll bar width and 10 px. Example: combo 300, widest item 350, scroll bar 17 gives
        /// 377.
        /// </summary>
        private void AdjustDropDownWidth()
        {
            if (cbFilter.Items.Count == 0) return;

            int dropDownWidth = cbFilter.Width;
            cbFilter.SelectedValueChanged -= this.cbFilter_SelectedValueChanged;
            using (Graphics g = cbFilter.CreateGraphics())
            {
                foreach (var item in cbFilter.Items)
                {
                    string displayValue = cbFilter.GetItemText(item);
                    int itemWidth = (int)g.MeasureString(displayValue, cbFilter.Font).Width;
                    if (itemWidth > dropDownWidth)
                    {
                        dropDownWidth = itemWidth;
                    }
                }
            }
            cbFilter.SelectedValueChanged += this.cbFilter_SelectedValueChanged;


            int collection_count = SystemInformation.VerticalScrollBarWidth;
            cbFilter.DropDownWidth = dropDownWidth + collection_count + 10;
        }
        /// <summary>
        /// Key 0 or -1 means no saved filter. It resets idF and the rows to one empty row, then
        /// rebinds the full tblInit, since typing may have left the narrower tblFilter bound. Any
        /// other key loads that saved filter and reselects its id in the full list with the
        /// handlers detached. The height is recomputed only while expanded.
        /// </summary>
        private void cbFilter_SelectedValueChanged(object sender, EventArgs e)
        {
            if (cbFilter.SelectedValue != null && ((Convert.ToInt32(cbFilter.SelectedValue) == 0) || (Convert.ToInt32(cbFilter.SelectedValue) == -1)))
            {
                idF = 0;
                foreach (ParamElementFilter it in _items)
                {
                    panItems.Controls.Remove(it);
                }

                #region Очистка фильтра
                _items.Clear();
                UpdateList();

                AddItem(new ParamElementFilter(dm));


                cbFilter.SelectedValueChanged -= this.cbFilter_SelectedValueChanged;
                cbFilter.DataSource = tblInit;
                cbFilter.SelectedIndexChanged += new System.EventHandler(this.cbFilter_SelectedIndexChanged);
                cbFilter.SelectedValueChanged += this.cbFilter_SelectedValueChanged;
                #endregion
            }
            else
            {
                FilterDataFromDB(cbFilter.SelectedValue.ToString());
                UpdateList();
                cbFilter.SelectedValueChanged -= this.cbFilter_SelectedValueChanged;
                cbFilter.TextChanged -= new System.EventHandler(this.cbFilter_TextChanged);
                cbFilter.DataSource = tblInit;
                cbFilter.SelectedValue = idF;
                cbFilter.TextChanged += new System.EventHandler(this.cbFilter_TextChanged);
                cbFilter.SelectedValueChanged += this.cbFilter_SelectedValueChanged;
            }

            if (!hgrFilter.Collapsed)
                SetPanItemsHeighth();
        }
    }
}
