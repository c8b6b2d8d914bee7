/*
 * Edits a mass task in a modal dialog and saves it, with its meters, to the database. The
 * constructor fills the fields from a given task, or with fromPart from the EICs still unprocessed
 * in it. btOk_Click checks and normalises the input and writes it into the shared cMassTask. Save
 * then resolves each EIC to a meter and its DCU before writing anything. GetTask hands the task
 * back only after a successful save has set DialogResult to OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Creates, edits or shows a mass task: its name, type, what to set, and the EICs of its meters.
    /// Saving writes t_MassTasks, one t_MassFiders row per EIC (the meter's DCU found through
    /// t_fiderlink) and one t_MassDCU row per DCU. A meter with no DCU is kept as "excluded".
    /// </summary>
    public class TaskF : Form
    {
        private readonly DM dm;
        private int idTask;
        private readonly cMassTask task;
        private readonly TextBox edName = new TextBox { Left = 120, Top = 12, Width = 340 };
        private readonly ComboBox cbType = new ComboBox { Left = 120, Top = 42, Width = 340, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox cbRelay = new ComboBox { Left = 120, Top = 72, Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly NumericUpDown edThreshold = new NumericUpDown { Left = 300, Top = 72, Width = 160, Maximum = 1000000, Increment = 100 };
        private readonly TextBox edEic = new TextBox { Left = 120, Top = 102, Width = 340, Height = 200, Multiline = true, ScrollBars = ScrollBars.Vertical };
        /// <summary>
        /// DialogResult stays None so a click does not close the form; btOk_Click sets OK only
        /// after Save succeeds, so a failed check or save keeps the dialog open.
        /// </summary>
        private readonly Button btOk = new Button { Left = 290, Top = 315, Width = 80, DialogResult = DialogResult.None };
        private readonly Button btCancel = new Button { Left = 380, Top = 315, Width = 80, DialogResult = DialogResult.Cancel };

        public TaskF(DM dm, int idTask, cMassTask task, bool readOnly = false, bool fromPart = false)
        {
            this.dm = dm;
            this.idTask = idTask;
            // The field always holds a task, a new one with id -1 when none is given; the null
            // test below is on the parameter, so a new task leaves the fields empty.
            this.task = task ?? new cMassTask { id = -1 };
            Text = MainVar.ToLang(Config.Instance.activeLanguage, "Завдання", "Task", "Задание");
            ClientSize = new System.Drawing.Size(480, 350);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            Controls.Add(new Label { Left = 10, Top = 15, Width = 105, Text = Properties.CommonResource.cName });
            Controls.Add(new Label { Left = 10, Top = 45, Width = 105, Text = Properties.CommonResource.fType });
            Controls.Add(new Label { Left = 10, Top = 105, Width = 105, Text = "EIC" });
            Controls.AddRange(new Control[] { edName, cbType, cbRelay, edThreshold, edEic, btOk, btCancel });
            btOk.Text = "OK";
            btCancel.Text = Properties.CommonResource.btCancel;
            AcceptButton = btOk;
            CancelButton = btCancel;

            // Binds key/description pairs of every task type but None, so the list shows the
            // description and SelectedValue yields the eTaskType.
            var types = EnumExt.GetDescriptionsMap<eTaskType>().Where(x => x.Key != eTaskType.None).ToList();
            cbType.DataSource = types;
            cbType.DisplayMember = "Value";
            cbType.ValueMember = "Key";
            cbType.SelectedIndexChanged += (s, e) => ShowSetValue();
            cbRelay.Items.AddRange(new object[] { "connected", "disconnected" });
            cbRelay.SelectedIndex = 1;
            btOk.Click += btOk_Click;

            if (task != null)
            {
                edName.Text = task.name;
                cbType.SelectedValue = task.tp;
                if (task.viewObj is ClientAPI.cApiDisconnectControl dc && dc.output_state != null)
                    cbRelay.SelectedItem = dc.output_state;
                if (task.viewObj is ClientAPI.cApiLimiter lim && lim.threshold_normal != null)
                    edThreshold.Value = lim.threshold_normal.Value;
                // With fromPart the EIC box gets, instead of the saved list, the task's EICs that
                // failed, were excluded or have no result yet.
                edEic.Text = fromPart ? getNotProcessedEicList(dm, task.id, true) : task.eicList;
            }
            // Called after loading so the relay and threshold fields match the initial type even
            // if no selection change fired.
            ShowSetValue();
            if (readOnly)
            {
                // Only the labels, Cancel and the EIC box stay usable, so OK is disabled and
                // nothing can be saved; the EIC box stays enabled but read-only, so its text can
                // still be scrolled and selected.
                foreach (Control c in Controls)
                    c.Enabled = c is Label || c == btCancel || c == edEic;
                edEic.ReadOnly = true;
            }
        }

        private eTaskType SelectedType
        {
            get { return cbType.SelectedValue is eTaskType t ? t : eTaskType.None; }
        }

        private void ShowSetValue()
        {
            cbRelay.Visible = SelectedType == eTaskType.SetRelay;
            edThreshold.Visible = SelectedType == eTaskType.SetThreshold;
        }

        public cMassTask GetTask()
        {
            return DialogResult == DialogResult.OK ? task : null;
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // Splits on commas, semicolons and whitespace, upper-cases and drops repeats: "ab1;
            // AB1,cd2" gives AB1 and CD2.
            var eics = edEic.Text.Split(new[] { ',', ';', ' ', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim().ToUpper()).Distinct().ToList();
            if (edName.Text.Trim() == "" || SelectedType == eTaskType.None || eics.Count == 0)
            {
                Err.ShowError(Properties.CommonResource.cError, MainVar.ToLang(Config.Instance.activeLanguage,
                    "Вкажіть назву, тип та список EIC", "Enter the name, the type and the EIC list", "Укажите название, тип и список EIC"));
                return;
            }
            task.name = edName.Text.Trim();
            task.tp = SelectedType;
            // viewObj and data are rebuilt from the form; the read types get no viewObj, so their
            // data becomes null.
            task.viewObj = null;
            if (task.tp == eTaskType.SetRelay)
                task.viewObj = new ClientAPI.cApiDisconnectControl { output_state = cbRelay.SelectedItem.ToString() };
            else if (task.tp == eTaskType.SetThreshold)
                task.viewObj = new ClientAPI.cApiLimiter { threshold_normal = (int)edThreshold.Value };
            task.data = task.viewObj?.GetDataString();
            task.eicList = string.Join(",", eics);
            try
            {
                // The task's fields above are already changed when Save runs; an exception is
                // shown and the dialog stays open.
                Save(eics);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Err.ShowError(Properties.CommonResource.cError, ex.Message);
            }
        }

        private void Save(List<string> eics)
        {
            var cmds = new List<IDbCommand>();
            // A new task takes its id only once its list is saved: a refused list leaves it new.
            int id = idTask;
            if (id <= 0)
            {
                // The next id is the largest plus one: 41 gives 42, and an empty table gives 1
                // through coalesce.
                id = dm.GetNumber("select coalesce(max(idtask),0)+1 from t_MassTasks");
                cmds.Add(Cmd("insert into t_MassTasks (idtask, name, type, state, dtcreate, userid, data, listeic) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                    id, task.name, (int)task.tp, (int)eTaskState.None, DateTime.Now, MainVar.UserInfo.userId, task.data, task.eicList));
            }
            else
            {
                // An edit rewrites the header and deletes the old meter and DCU rows, which the
                // loop below inserts again from the new list.
                cmds.Add(Cmd("update t_MassTasks set name=@p1, type=@p2, data=@p3, listeic=@p4 where idtask=@p0", id, task.name, (int)task.tp, task.data, task.eicList));
                cmds.Add(Cmd("delete from t_MassFiders where idtask=@p0", id));
                cmds.Add(Cmd("delete from t_MassDCU where idtask=@p0", id));
            }
            var dcus = new List<int>();
            foreach (var eic in eics)
            {
                // The lookups run at once but every write waits in cmds, so an unknown EIC throws
                // before anything is changed. When several meters share an EIC, the lowest id is
                // taken.
                int idF = Number("select min(idfiders) from t_fiders where upper(eiccode)=@p0", eic);
                if (idF <= 0)
                    throw new Exception("EIC " + eic + ": " + Properties.CommonResource.mNoResults);
                // Takes the linked master whose t_schet type is 143, the highest id when there are
                // several; -1 from Number means no DCU.
                int idDcu = Number("select max(l.idmaster) from t_fiderlink l, t_schet s where l.idslave=@p0 and s.idfiders=l.idmaster and s.idtypeschet=143", idF);
                // dcus keeps one t_MassDCU row per DCU however many meters share it.
                if (idDcu > 0 && !dcus.Contains(idDcu))
                {
                    dcus.Add(idDcu);
                    cmds.Add(Cmd("insert into t_MassDCU (idtask, iddcu, state) values (@p0, @p1, @p2)", id, idDcu, (int)eTaskState.None));
                }
                // A meter with no DCU gets a null iddcu and status "excluded", which
                // getNotProcessedEicList reports as not processed.
                cmds.Add(Cmd("insert into t_MassFiders (idtask, iddcu, idf, eiccode, status) values (@p0, @p1, @p2, @p3, @p4)",
                    id, idDcu > 0 ? (object)idDcu : null, idF, eic, idDcu > 0 ? null : "excluded"));
            }
            // Run in the order added, so the task row is inserted, or the old rows deleted, before
            // the new rows for the same id.
            foreach (var c in cmds)
                c.ExecuteNonQuery();
            // Storing the id in idTask makes a later OK in this dialog take the update branch.
            task.id = idTask = id;
        }

        private IDbCommand Cmd(string sql, params object[] vals)
        {
            // vals are listed in the order of @p0, @p1 and so on in the SQL.
            return MainVar.AddParameters(DM.getNewDbCommand(sql, dm.DBCon), vals);
        }

        private int Number(string sql, params object[] vals)
        {
            var o = Cmd(sql, vals).ExecuteScalar();
            // An empty result or a NULL aggregate gives -1, which callers test as <= 0.
            return o == null || o is DBNull ? -1 : Convert.ToInt32(o);
        }

        /// <summary>
        /// EICs of the task's meters that did not complete (error, finished with error, excluded;
        /// with withNotDone also those with no result yet), comma-separated.
        /// </summary>
        public static string getNotProcessedEicList(DM dm, int idTask, bool withNotDone)
        {
            var t = dm.ExecQry("select f.eiccode, m.status from t_MassFiders m join t_fiders f on f.idfiders=m.idf where m.idtask={0} order by 1", idTask);
            // Gives an empty string when the query returns no table.
            if (t == null)
                return "";
            // A null status counts only with withNotDone, and other statuses match
            // case-insensitively. For rows A (null), B ("Error") and C (any other status), true
            // gives "A,B" and false gives "B".
            return string.Join(",", t.Rows.Cast<DataRow>().Where(r => r[1] is DBNull ? withNotDone
                : new[] { "error", "finished with error", "excluded" }.Contains(r[1].ToString().ToLower())).Select(r => r[0].ToString()));
        }
    }
}
