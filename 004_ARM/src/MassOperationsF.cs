/*
 * Lists bulk meter tasks created within a chosen date range, optionally narrowed to tasks that
 * contain a matching EIC or meter serial, and drives the panels showing each task's DCU and meter
 * rows. On Load the form restores its saved layout, fills the resource combo and the tree, sets
 * the captions, works out the user's grants and finds grid column indexes by name. It then calls
 * RefreshTasks. RefreshTasks fills the shared DataSet table "Tasks", computes threshold cells,
 * picks a task id and passes it to RefreshDCUs, RefreshMeters and refreshButtons. The column
 * indexes must be resolved before RefreshTasks runs, because it reads cells by those indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ARM
{
    public partial class MassOperationsF : ComponentFactory.Krypton.Toolkit.KryptonForm
    {
        /// <summary>
        /// Assigned only by the DM constructor; Load, LoadResources, LoadTreeView, the tree
        /// parameters and RefreshTasks all use it for queries and grant checks.
        /// </summary>
        private readonly DM dm;

        /// <summary>
        /// One DataSet holds both the "tblResources" and "Tasks" tables; the combo and grTasks bind
        /// directly to these tables, so a re-query under the same table name changes what they
        /// show.
        /// </summary>
        private readonly System.Data.DataSet ds = new System.Data.DataSet();

        /// <summary>
        /// Selected resource type, starting at 1; LoadTreeView copies it into Tree.Param.eType and
        /// Load uses it as the combo's initial SelectedValue.
        /// </summary>
        private int eType = 1;
        private int curFider = -1;

        /// <summary>
        /// Load computes both grant flags; a userId of -1 gets both without a permission check.
        /// </summary>
        private bool haveCreateGrant;
        private bool haveConfirmGrant;
        /// <summary>
        /// Set to true in RefreshTasks just before the task query and the row reselection, and
        /// cleared afterwards even if the query fails, so other code can tell a programmatic refill
        /// from user action.
        /// </summary>
        private bool onRefreshTasks;
        private int? idTask;

        /// <summary>
        /// Maps from each enum value to its description text, built once per form instance.
        /// </summary>
        private readonly Dictionary<eTaskType, string> taskTypeDescr = EnumExt.GetDescriptionsMap<eTaskType>();
        private readonly Dictionary<eTaskState, string> taskStateDescr = EnumExt.GetDescriptionsMap<eTaskState>();
        /// <summary>
        /// These column indexes are only fallbacks; Load overwrites each one by searching the grid
        /// columns by DataPropertyName or Name, and some of them become -1 when the column is
        /// absent.
        /// </summary>
        private int taskTypeIdx = 2;
        private int taskStateIdx = 3;
        private int mRelayStateIdx = 10;
        private int mDataIdx = 11;
        private int mStatusIdx = 8;
        private int mStatusIdx2 = -1;
        private int taskProcIdx = 10;
        private int mDcuStateIdx = 6;
        private int mDcuStatusIdx = 9;
        private int mThresholdIdx = 12;
        private int mTaskDataIdx = 9;

        private int prevIdDCU = -1;
        private int timerCnt;

        private System.ComponentModel.IContainer components;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel wpan;
        private ComponentFactory.Krypton.Toolkit.KryptonSplitContainer split1;
        private TreeControl Tree;
        private GroupBox gbTasks;
        private ComponentFactory.Krypton.Toolkit.KryptonDataGridView grTasks;
        private ComponentFactory.Krypton.Toolkit.KryptonHeaderGroup hgrFinder;
        private ComponentFactory.Krypton.Toolkit.ButtonSpecHeaderGroup btnShowFinder;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel17;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel18;
        private ComponentFactory.Krypton.Toolkit.KryptonButton btnFind;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel19;
        public ComponentFactory.Krypton.Toolkit.KryptonTextBox txtFinder;
        private ComponentFactory.Krypton.Toolkit.KryptonHeaderGroup hgrResource;
        private ComponentFactory.Krypton.Toolkit.ButtonSpecHeaderGroup btnShowResource;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel21;
        public ComponentFactory.Krypton.Toolkit.KryptonComboBox cbbResource;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel11;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckButton btnFinder;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckButton btnResource;
        public ComponentFactory.Krypton.Toolkit.KryptonSplitContainer spDev;
        private GroupBox gbMeters;
        private ComponentFactory.Krypton.Toolkit.KryptonDataGridView grMeters;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel1;
        public ToolStrip cpPort;
        public ToolStripButton btNewTask;
        public ToolStripButton btEditTask;
        public ToolStripButton btDelTask;
        private ToolStripSeparator toolSep1;
        public ToolStrip cpMeters;
        public ToolStripButton btAddMeter;
        public ToolStripButton btDelMeter;
        private ToolStripSeparator toolStripSeparator1;
        public ToolStripButton btConfirm;
        private Timer taskTimer;
        private ToolStripSeparator toolStripSeparator2;
        public ToolStripButton btRefresh;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel panFilter;
        private VSControls.DateChangeButton btDelMonthB_Param;
        private ComponentFactory.Krypton.Toolkit.KryptonDateTimePicker dtBeg;
        private VSControls.DateChangeButton btDelDayB_Param;
        private VSControls.DateChangeButton btAddDayB_Param;
        private VSControls.DateChangeButton btAddMonthB_Param;
        private ComponentFactory.Krypton.Toolkit.KryptonDateTimePicker dtEnd;
        private VSControls.DateChangeButton btDelMonthE_Param;
        private VSControls.DateChangeButton btDelDayE_Param;
        private VSControls.DateChangeButton btAddMonthE_Param;
        private VSControls.DateChangeButton btAddDayE_Param;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel ldEnd;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel ldBeg;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton btExcel;
        private ContextMenuStrip taskMenu;
        private ToolStripMenuItem mnCreateTaskByPart;
        private Timer refreshTimer;
        private ToolStripButton btCheckIfFail;
        private ComponentFactory.Krypton.Toolkit.KryptonSplitContainer tasksPan;
        private GroupBox gbTaskOnDCU;
        private ComponentFactory.Krypton.Toolkit.KryptonDataGridView grTaskOnDCU;
        public ToolStrip cpDCU;
        private DataGridViewTextBoxColumn fdcuIdTask;
        private DataGridViewTextBoxColumn fdcuIdDCU;
        private DataGridViewTextBoxColumn fdcuidOnDCU;
        private DataGridViewTextBoxColumn fdcuDCUInfo;
        private DataGridViewTextBoxColumn fdcuSerial;
        private DataGridViewTextBoxColumn fdcudcuvers;
        private DataGridViewTextBoxColumn fdcuState;
        private DataGridViewTextBoxColumn fdcuProc;
        private DataGridViewTextBoxColumn fdcuError;
        private DataGridViewTextBoxColumn fdcuData;
        private DataGridViewTextBoxColumn fdcustatus;
        private DataGridViewTextBoxColumn fTaskid1;
        private DataGridViewTextBoxColumn fidDCU;
        private DataGridViewTextBoxColumn fidF;
        private DataGridViewTextBoxColumn fEicCode;
        private DataGridViewTextBoxColumn fDCUInfo;
        private DataGridViewTextBoxColumn fSerial;
        private DataGridViewTextBoxColumn fdcuvers;
        private DataGridViewTextBoxColumn fPoint;
        private DataGridViewTextBoxColumn fPath;
        private DataGridViewTextBoxColumn fMetState;
        private DataGridViewTextBoxColumn fRelay;
        private DataGridViewTextBoxColumn fError;
        private DataGridViewTextBoxColumn fData1;
        private DataGridViewTextBoxColumn fState2;
        private DataGridViewTextBoxColumn idOnDCU;
        private DataGridViewTextBoxColumn fIdTask;
        private DataGridViewTextBoxColumn fNameTask;
        private DataGridViewTextBoxColumn fType;
        private DataGridViewTextBoxColumn fThreshold;
        private DataGridViewTextBoxColumn fTaskState;
        private DataGridViewTextBoxColumn fCreateDate;
        private DataGridViewTextBoxColumn fuser;
        private DataGridViewTextBoxColumn fdtConfirm;
        private DataGridViewTextBoxColumn fuadmin;
        private DataGridViewTextBoxColumn fdtDone;
        private DataGridViewTextBoxColumn fData;
        private DataGridViewTextBoxColumn fProc;
        private DataGridViewTextBoxColumn fInfo;
        private DataGridViewTextBoxColumn userid;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox edFilter;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lFilter;

        /// <summary>
        /// Builds only the controls and leaves dm unassigned, so Load, which calls through dm,
        /// needs the DM overload.
        /// </summary>
        public MassOperationsF()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Controls are created first, then the data manager is stored for later queries.
        /// </summary>
        public MassOperationsF(DM _dm)
        {
            this.InitializeComponent();
            this.dm = _dm;
        }
        /// <summary>
        /// Each localized text comes from MainVar.ToLang, which picks one of three strings
        /// (Ukrainian, English, Russian) by the active language; other texts come from shared
        /// resources. Column headers are looked up by column Name, so every named column must exist
        /// in its grid.
        /// </summary>
        private void SetLang()
        {
            Text = MainVar.ToLang(Config.Instance.activeLanguage,
                "Масові операції з лічильниками",
                "Bulk operations with meters",
                "Массовые операции со счетчиками");

            // Adds the product version and either the system-user caption (userId -1) or the user
            // caption joined to the user name by a dash.
            Text += " (v." + Application.ProductVersion + " " +
                    (MainVar.UserInfo.userId == -1 ? Properties.CommonResource.cSysUser : Properties.CommonResource.cUser + "-" + MainVar.UserInfo.userName) + ")";
            hgrResource.ValuesPrimary.Heading = Properties.CommonResource.lblRes;
            hgrFinder.ValuesPrimary.Heading = Properties.CommonResource.lblFind;
            btnFind.Text = Properties.CommonResource.btSearch;

            btNewTask.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Створити завдання", "Create task", "Создать задание");
            btEditTask.Text = Properties.CommonResource.btEdit;
            btDelTask.Text = Properties.CommonResource.btDelete;
            btConfirm.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Підтвердити та виконати", "Confirm and execute", "Подтвердить и выполнить");
            btRefresh.Text = Properties.CommonResource.btRefresh;
            btExcel.Text = Properties.CommonResource.mnExcelExport;
            // The tooltip embeds the configured auto-check interval in minutes into each language
            // variant.
            btCheckIfFail.ToolTipText = MainVar.ToLang(Config.Instance.activeLanguage, 
                "Автоперевірка кожні " + Config.Instance.AutoCheckIntervalForFailTasksMin.ToString() + " хвилин, якщо завдання ще не виконалось на DCU",
                "Auto-check every " + Config.Instance.AutoCheckIntervalForFailTasksMin.ToString() + " minutes if the task has not yet been completed on the DCU",
                "Автопроверка каждые " + Config.Instance.AutoCheckIntervalForFailTasksMin.ToString() + " минут, если задание еще не выполнилось на DCU"
                );

            this.ldBeg.Text = Properties.CommonResource.lblDateFrom;
            this.ldEnd.Text = Properties.CommonResource.lblTo;
            // Both pickers start at today; because RefreshTasks uses the day after dtEnd as an
            // exclusive bound, the default range covers exactly today's tasks.
            dtBeg.Value = DateTime.Today;
            dtEnd.Value = DateTime.Today;

            this.gbTasks.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Завдання", "Tasks", "Задания");
            this.grTasks.Columns["fNameTask"].HeaderText = Properties.CommonResource.cName;
            this.grTasks.Columns["fType"].HeaderText = Properties.CommonResource.fType;
            this.grTasks.Columns["fTaskState"].HeaderText = Properties.CommonResource.lblState;
            this.grTasks.Columns["fCreateDate"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "Дата створення", "Create date", "Дата создания");
            this.grTasks.Columns["fuser"].HeaderText = Properties.CommonResource.cUser;
            this.grTasks.Columns["fdtConfirm"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "Дата підтвердження", "Confirm date", "Дата подтверждения");
            this.grTasks.Columns["fuadmin"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "Адмін", "Admin", "Админ");
            this.grTasks.Columns["fdtDone"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "Дата виконання", "Done date", "Дата выполнения");
            this.grTasks.Columns["fInfo"].HeaderText = Properties.CommonResource.cDopInfo;
            this.grTasks.Columns["fProc"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "% Успішного виконання", "% of Success", "% Успешного выполнения");
            this.grTasks.Columns["fThreshold"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "Поріг, кВт", "Threshold, kW", "Порог, кВт");

            this.gbTaskOnDCU.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Завдання на ДЦУ", "Task on DCU", "Задание на ДЦУ");
            this.grTaskOnDCU.Columns["fdcuidOnDCU"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "ID на ДЦУ", "ID on DCU", "ID на ДЦУ");
            this.grTaskOnDCU.Columns["fdcuDCUInfo"].HeaderText = "DCU";
            this.grTaskOnDCU.Columns["fdcuSerial"].HeaderText = Properties.CommonResource.LSer;
            this.grTaskOnDCU.Columns["fdcudcuvers"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "Версія", "Vers", "Версия");
            this.grTaskOnDCU.Columns["fdcuState"].HeaderText = Properties.CommonResource.lblState;
            this.grTaskOnDCU.Columns["fdcuError"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "Опис помилки", "Error", "Ошибка");
            this.grTaskOnDCU.Columns["fdcuProc"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "Виконано (%)", "Completed (%)", "Выполнено (%)");

            this.gbMeters.Text = Properties.CommonResource.cPoint;
            this.grMeters.Columns["fEicCode"].HeaderText = Properties.CommonResource.lEICCode;
            this.grMeters.Columns["fDCUInfo"].HeaderText = "DCU";
            this.grMeters.Columns["fSerial"].HeaderText = Properties.CommonResource.LSer;
            this.grMeters.Columns["fdcuvers"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "Версія", "Vers", "Версия");
            this.grMeters.Columns["fPoint"].HeaderText = Properties.CommonResource.cPoint;
            this.grMeters.Columns["fPath"].HeaderText = Properties.CommonResource.cPath;
            this.grMeters.Columns["fMetState"].HeaderText = Properties.CommonResource.lblState;
            this.grMeters.Columns["fRelay"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "Ліміт/Стан реле", "Limit/Relay state", "Лимит/Состояние реле");
            this.grMeters.Columns["fError"].HeaderText = MainVar.ToLang(Config.Instance.activeLanguage, "Опис помилки", "Error", "Ошибка");

            this.mnCreateTaskByPart.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Створити завдання по списку EIC, що не виконались", "Create a task based on the list of EICs that have not been completed", "Создать задание списку EIC, которые не выполнились");

            lFilter.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Фільтр по \nEIC або сер.номеру", "Filter by \nEIC or serial", "Фильтр по \nEIC или сер.номеру");
        }
        /// <summary>
        /// Load event handler. It runs layout restore, data loading, localization, grants and index
        /// lookup in that order, then ends with RefreshTasks, which depends on the indexes computed
        /// here.
        /// </summary>
        private void MassOperationsF_Load(Object sender, EventArgs e)
        {
            // Both toolstrips start hidden and the first split panel starts collapsed.
            this.cpDCU.Visible = false;
            this.cpMeters.Visible = false;
            this.split1.Panel1Collapsed = true;

            // The saved size, position and both splitter distances are applied only together and
            // only when the size is positive and the position non-negative; otherwise the designer
            // layout stays.
            if (Config.Instance.wSizeMass.Height > 0 && Config.Instance.wSizeMass.Width > 0 && Config.Instance.wPointMass.X >= 0 &&
                Config.Instance.wPointMass.Y >= 0)
            {
                this.Size = Config.Instance.wSizeMass;
                this.Location = Config.Instance.wPointMass;
                this.spDev.SplitterDistance = Config.Instance.massSplitter2;
                this.tasksPan.SplitterDistance = Config.Instance.massSplitter1;
            }
            
            // Applied only when the combo already has items; LoadResources has not yet run at this
            // point in this method.
            if (this.cbbResource.Items.Count > 0)
                this.cbbResource.SelectedValue = this.eType;

            // The tree is single-select, hides meters and fiders, and uses hgrFinder as its search
            // panel.
            this.Tree.SchemeTree.ImageList = MainVar.ilConfTree;
            this.Tree.Type = TreeControl.eTreeType.ARMTree;
            this.Tree.UseMultiSelect = false;
            this.Tree.TreeDM = this.dm;
            this.Tree.Param.dm = this.dm;
            this.Tree.Param.useSerial = false;
            this.Tree.Param.eType = this.eType;
            this.Tree.Param.schetMode = "0";
            this.Tree.Param.useLink = true;
            this.Tree.Param.showMeters = false;
            this.Tree.Param.showFiders = false;
            this.Tree.Param.useCalcData = false;
            this.Tree.Param.multiSelect = false;
            this.Tree.Param.useDel = false;
            this.Tree.Param.delEmpty = true;
            this.Tree.OldFinderPanel = this.hgrFinder;
            this.Tree.OldTreeFinder = null;
            this.Tree.OldSortBtn = null;
            
            // Turning off auto-generation keeps only the designer columns, so the index lookups
            // below match what is displayed.
            this.grTasks.AutoGenerateColumns = false;
            this.grTaskOnDCU.AutoGenerateColumns = false;
            this.grMeters.AutoGenerateColumns = false;
            // Resources and the tree are loaded before SetLang, and SetLang resets the date
            // pickers before RefreshTasks reads them.
            this.LoadResources();
            this.LoadTreeView();

            this.SetLang();

            // MassTaskCreate and MassTaskConfirm are checked separately; the denial detail
            // returned through the out parameter is discarded.
            this.haveCreateGrant = (MainVar.UserInfo.userId == -1) || MainVar.UserInfo.IsFuncAllowed(this.dm, UserFunctions.MassTaskCreate, out _);
            this.haveConfirmGrant = (MainVar.UserInfo.userId == -1) || MainVar.UserInfo.IsFuncAllowed(this.dm, UserFunctions.MassTaskConfirm, out _);

            // Matches DataPropertyName without regard to case; for example, if no column is bound
            // to "type", taskTypeIdx stays at 2.
            taskTypeIdx = grTasks.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.DataPropertyName.ToLower() == "type")?.Index ?? 2;
            taskStateIdx = grTasks.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.DataPropertyName.ToLower() == "state")?.Index ?? 3;
            taskProcIdx = grTasks.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Name.ToLower() == "fproc")?.Index ?? -1;

            mRelayStateIdx = grMeters.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.DataPropertyName.ToLower() == "relaystate")?.Index ?? 10;
            mDataIdx = grMeters.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.DataPropertyName.ToLower() == "data")?.Index ?? 11;
            mStatusIdx2 = grMeters.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.DataPropertyName.ToLower() == "status")?.Index ?? 8;

            // These lookups compare Name with exact case and fall back to -1 when the column is
            // missing.
            mStatusIdx = grMeters.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Name == "fMetState")?.Index ?? -1;
            mDcuStateIdx = grTaskOnDCU.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Name == "fdcuState")?.Index ?? -1;
            mDcuStatusIdx = grTaskOnDCU.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Name == "fdcustatus")?.Index ?? -1;

            // RefreshTasks uses both indexes only for type-4 rows; a -1 there makes the cell
            // access throw inside its try, and the empty catch swallows it, leaving the row
            // unchanged.
            mThresholdIdx = grTasks.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Name == "fThreshold")?.Index ?? -1;
            mTaskDataIdx = grTasks.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Name == "fData")?.Index ?? -1;

            // Called with no id, so the current or first task row becomes the one whose details
            // are shown.
            this.RefreshTasks();
        }

        /// <summary>
        /// Selects ETYPE entries from t_sysparam whose value is positive and appears as an etype in
        /// t_fiders, ordered by id. ValueMember and DisplayMember are set before DataSource so the
        /// binding uses them at once.
        /// </summary>
        private void LoadResources()
        {
            this.dm.ExecQry(
                this.ds,
                "tblResources",
                 @"
SELECT val as idres, paramdescr as nameres
FROM t_sysparam
WHERE paramname = 'ETYPE' AND cast(val as int) > 0 AND cast(val as int) IN (SELECT distinct etype FROM t_fiders) order by 1");
            this.cbbResource.ValueMember = "idres";
            this.cbbResource.DisplayMember = "nameres";
            this.cbbResource.DataSource = this.ds.Tables["tblResources"];
        }

        /// <summary>
        /// Full refresh is off only when UseSpeedTree is on and DB_TYPE is "PG"; for example,
        /// UseSpeedTree true with DB_TYPE "MS" still gives a full refresh.
        /// </summary>
        private void LoadTreeView()
        {
            this.Tree.Param.eType = this.eType;
            this.Tree.Param.fullRefresh = !Config.Instance.UseSpeedTree || Config.Instance.DB_TYPE != "PG";
            this.Tree.LoadTree("0", this.Tree.Param.fullRefresh);
        }
        /// <summary>
        /// Reloads the task list and, when id is given, scrolls to that task's row; then it chooses
        /// the task id whose DCU and meter rows are shown. isAuto is not read here.
        /// </summary>
        private void RefreshTasks(int? id = null, bool isAuto = false)
        {
            // With filter text present, each task is joined to its t_MassFiders rows and to the
            // meter resolved by the prefixed fgetidschet function; with empty text both fragments
            // are empty, so the {4} and {5} slots vanish from the query.
            var outerFinder = this.edFilter.Text.Length > 0 ? $"\njoin t_MassFiders f ON f.idtask=t.idtask\nleft join t_schet m ON m.idschet = {MainVar.FuncPrefix}fgetidschet(f.idf, null)\n" : "";
            // The text is upper-cased and single quotes are doubled so it stays inside the SQL
            // string literal.
            var filterText = this.edFilter.Text.ToUpper().Replace("'", "''");
            // Keeps a task when any of its fider EIC codes, or its meter serial cast to
            // VARCHAR(20), contains the text anywhere.
            var metFinder = this.edFilter.Text.Length > 0 ? $"\nAND (f.eiccode LIKE ('%{filterText}%') OR CAST(m.serial AS VARCHAR(20)) LIKE ('%{filterText}%'))\n" : "";

            // Slots: {0} is the name shown when a user or admin id has no web_users row, {1} and
            // {2} are the date bounds, {3} is the status counted as done, {4} the join and {5} the
            // filter. proc_done is the percentage of the task's fider rows with that status,
            // rounded to 2 places, for example 3 of 8 gives 37.5; NULLIF turns a zero count into
            // NULL instead of a division error. Rows are sorted by their first column, descending.
            string qry = @"select t.*, 
case when t.userid is null then '' else coalesce(u1.un,'{0}') end as username, 
case when t.adminid is null then '' else coalesce(u2.un,'{0}') end as admname,
p.proc_done
FROM t_MassTasks t {4}
left join web_users u1 ON u1.id=t.userid 
left join web_users u2 ON u2.id=t.adminid
LEFT JOIN
( SELECT idTask,
  ROUND(100.0 * SUM(CASE WHEN CAST(status as varchar(10)) = '{3}' THEN 1 ELSE 0 END)/NULLIF(COUNT(idTask), 0),2) AS proc_done
  FROM t_MassFiders GROUP BY idTask
) p
    ON p.idTask = t.idTask
where t.dtCreate>={1} and t.dtCreate<{2} {5}
order by 1 desc";

            // The upper bound is the day after dtEnd and is exclusive, so a range of today to
            // today includes all of today; the fallback user name is "sa" on MS and "postgres"
            // otherwise.
            string qrs = string.Format(qry,
                MainVar.cDB_TYPE == "MS" ? "sa" : "postgres",
                MainVar.DateToDateFormat(this.dtBeg.Value),
                MainVar.DateToDateFormat(this.dtEnd.Value.AddDays(1)),
                "completed",
                outerFinder,
                metFinder);

            this.onRefreshTasks = true;
            // On failure the grid keeps its previous data source and the threshold and reselection
            // steps are skipped.
            if (this.dm.ExecQry(this.ds, "Tasks", qrs, false))
            {
                this.grTasks.DataSource = this.ds.Tables["Tasks"];

                foreach (DataGridViewRow row in this.grTasks.Rows)
                {
                    // For type-4 tasks the data cell is parsed as a limiter, and threshold_normal
                    // divided by 1000 fills the kW column; for example, 5000 shows as 5. A parse
                    // failure leaves the cell as it was.
                    if (Convert.ToInt32(row.Cells[this.taskTypeIdx].Value) == 4)
                    {
                        try
                        {
                            string value = row.Cells[this.mTaskDataIdx].Value?.ToString();
                            if (value != null)
                            {
                                var limiter = new ClientAPI.cApiLimiter();
                                limiter.LoadFromString(value);
                                row.Cells[this.mThresholdIdx].Value = limiter.threshold_normal / 1000.0;
                            }
                        }
                        catch
                        {

                        }
                    }
                }

                // Finds the row whose first cell equals the id, clears the selection, moves the
                // current cell to that row's name cell only when a current cell exists on another
                // row, and scrolls the row to the top. Any exception from these grid updates is
                // ignored.
                if (id.HasValue)
                {
                    try
                    {
                        foreach (DataGridViewRow row in this.grTasks.Rows)
                        {
                            if (row.Cells[0].Value != null && Convert.ToInt32(row.Cells[0].Value) == id)
                            {
                                this.grTasks.ClearSelection();
                                if (this.grTasks.CurrentCell != null && this.grTasks.CurrentCell.RowIndex != row.Index)
                                    this.grTasks.CurrentCell = row.Cells["fNameTask"];
                                this.grTasks.FirstDisplayedScrollingRowIndex = row.Index;
                                break;
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            // Lowered whether or not the query succeeded.
            this.onRefreshTasks = false;
            // Without a requested id, the current row's id is used, or the first row's id when
            // there is no current row.
            if (!id.HasValue && this.grTasks.Rows.Count > 0)
            {
                if (this.grTasks.CurrentRow == null)
                    id = Convert.ToInt32(this.grTasks.Rows[0].Cells[0].Value);
                else
                    id = Convert.ToInt32(this.grTasks.CurrentRow.Cells[0].Value);
            }

            // An empty grid clears any requested id, so the dependent panels are refreshed with
            // null.
            if (id.HasValue && this.grTasks.Rows.Count == 0)
                id = null;

            // The DCU and meter panels are refreshed with the chosen id, and the buttons are then
            // refreshed with a null user id.
            this.RefreshDCUs(id, false);
            this.RefreshMeters(id, false);

            int? uid = null;
            this.refreshButtons(uid);
        }

    }
}
