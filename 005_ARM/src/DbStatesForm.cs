/*
 * Shows, for one signal, the dependency records attached to each of its states, and lets the user
 * add, edit or delete them. The constructor loads the signal by id and fills the state combo from
 * a query. Selecting a state fires cbState_SelectedValueChanged, which calls RefreshGrid.
 * RefreshGrid rebinds the grid and stores the chosen state in grid.Tag, and the toolbar handlers
 * read that Tag back. Setting CheckState switches the form into a read-only mode that adds an
 * image column and a current-state column.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace ARM
{
    public partial class DbStatesForm : ComponentFactory.Krypton.Toolkit.KryptonForm
    {
        private bool _checkingMode;
        private DbStates.State _checkState;

        #region Свойства
        /// <summary> Сигнал </summary>
        public DbSignal Signal { get; private set; }
        public DM Dm { get; set; }
        public DbStates.State CheckState
        {
            get { return _checkState; }
            set
            {
                _checkState = value;
                // The flag is set before the selection changes so that the refresh triggered below
                // already builds the check-mode columns.
                _checkingMode = true;
                cbState.Enabled = false;
                toolStrip.Visible = false;
                // Combo values come from the "val" column and are parsed back with Enum.Parse, so
                // the state is selected by its enum name.
                cbState.SelectedValue = Enum.GetName(typeof(DbStates.State), _checkState);
                // This direct call refreshes the grid even when the selected value does not
                // change, since no change event fires in that case.
                cbState_SelectedValueChanged(null, null);
            }
        }
        #endregion
        
        public DbStatesForm(DM dm, int signalRef)
        {
            InitializeComponent();
            Dm = dm;
            Signal = new DbSignal(Dm)
            {
                Id = signalRef
            };
            // The signal must be loaded first, because both the state query and the title in
            // SetLang use it.
            Signal.InitFields();
            LoadObjectStates();
            SetLang();
        }

        #region Язык
        private void SetLang()
        {
            Text = Properties.Resources.cBlocks + @" " + Signal.Name;
            labelState.Text = Properties.Resources.fState;
            btAddOn.Text = Properties.Resources.btAdd;
            btEditOn.Text = Properties.Resources.btEdit;
            btDeleteOn.Text = Properties.Resources.btDelete;
        }

        private void LoadObjectStates()
        {
            // Lists the commands of the object that the signal's stateref points to. Each "val"
            // must be a DbStates.State member name for the selection handler to parse it.
            string qry = string.Format("select denom as val,txt from sp_TU_command where objref in "
                                       +"(select objid from sp_tu_object where objid = (select stateref from v_signal where idsignal = {0})) "
                                       , Signal.Id);

            cbState.ValueMember = "val";
            cbState.DisplayMember = "txt";
            cbState.DataSource = Dm.ExecQryNE(qry);
            // With no rows nothing is selected, so the grid is never bound and its Tag stays null;
            // the toolbar handlers then do nothing.
            if (cbState.Items.Count>0) cbState.SelectedIndex = 0;
        }
 
        #endregion
        private void RefreshGrid(DataGridView grid, DbStates.State state)
        {
            // The table is rebound on every call. Every column is then hidden and only the named
            // ones are shown again, so columns the query adds stay invisible.
            grid.DataSource = DbStates.GetTable(Dm, Signal.Id,state);
            // The Tag is the only link between the grid and its state; the add, edit and delete
            // handlers cast it back to DbStates.State.
            grid.Tag = state;
            foreach (DataGridViewColumn dataGridViewColumn in grid.Columns)
                dataGridViewColumn.Visible = false;
            grid.Columns["objectType"].Visible = true;
            grid.Columns["objectType"].HeaderText = Properties.Resources.cStateObjectType;

            grid.Columns["objectPath"].Visible = true;
            grid.Columns["objectPath"].HeaderText = Properties.Resources.cStateObjectPath;
            
            grid.Columns["objectState"].Visible = true;
            grid.Columns["objectState"].HeaderText = Properties.Resources.cNeedState;

            grid.Columns["operation"].HeaderText = Properties.Resources.LogicalOperation;
            grid.Columns["operation"].Visible = true;
            
            if (_checkingMode)
            {
                // The image column is inserted once in check mode, while the grid's other columns
                // come from the rebound table.
                if (!grid.Columns.Contains("image"))
                {
                    DataGridViewImageColumn col = new DataGridViewImageColumn() { Name = "image" };
                    grid.Columns.Insert(0, col);
                    col.Width = 60;
                }
                grid.Columns["image"].HeaderText = Properties.Resources.fState;

                grid.Columns["nowState"].Visible = true;
                grid.Columns["nowState"].HeaderText = Properties.Resources.cNowState;
            }
        }

        private void btAdd_Click(object sender, EventArgs e)
        {
            DataGridView grid = gridState;
            if (grid.Tag == null) return;
            DbStates.State state = (DbStates.State)grid.Tag;
            // The new record is prefilled with this signal and the current state's name, so the
            // dialog only asks for the rest.
            DbStates obj = new DbStates(Dm) {SlaveRef = Signal.Id, SlaveState = Enum.GetName(typeof(DbStates.State), state)};
            if (obj.New(this))
            {
                RefreshGrid(grid, state);
            }
        }

        private void btEdit_Click(object sender, EventArgs e)
        {
            DataGridView grid = gridState;
            if (grid.Tag == null) return;
            DbStates.State state = (DbStates.State)grid.Tag;
            // Edit and delete act on the first selected row, which relies on the grid's full-row
            // selection mode.
            if (grid.SelectedRows.Count == 0) return;
            DataRowView row = grid.SelectedRows[0].DataBoundItem as DataRowView;
            DbStates obj = new DbStates(Dm);
            if (row != null) obj.InitFields(row.Row);
            
            if (obj.Edit(this))
            {
                RefreshGrid(grid, state);
            }
        }

        private void btDelete_Click(object sender, EventArgs e)
        {
            DataGridView grid = gridState;
            if (grid.Tag == null) return;
            DbStates.State state = (DbStates.State)grid.Tag;
            if (grid.SelectedRows.Count == 0) return;
            // The user must confirm before anything is deleted; declining leaves the grid
            // unchanged.
            if (!Msg.ShowQuestion(this, Properties.Resources.cwDeleteRec,
                                  Properties.Resources.cwDeleteAplay)) return;
            
            DataRowView row = grid.SelectedRows[0].DataBoundItem as DataRowView;
            DbStates obj = new DbStates(Dm); 
            if (row != null) obj.InitFields(row.Row);
            // The grid is reloaded only when the delete reports success.
            if (obj.CommitDelete())
            {
                RefreshGrid(grid, state);
            }
        }

        private void cbState_SelectedValueChanged(object sender, EventArgs e)
        {
            // This guards against binding-time events and CheckState's direct call arriving with
            // no value selected.
            if (cbState.SelectedValue == null || string.IsNullOrEmpty(cbState.SelectedValue.ToString())) return;
            // Enum.Parse is case-sensitive and throws on a value that is not a State name.
            DbStates.State state = (DbStates.State)Enum.Parse(typeof(DbStates.State), cbState.SelectedValue.ToString());
            RefreshGrid(gridState, state);
        }

        private void gridState_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Header cells arrive with index -1 and are left alone.
            if (e.ColumnIndex < 0 || e.RowIndex < 0) return;
            // Only non-null stateCheck values get an icon; a DBNull cell keeps its default
            // display.
            if (gridState.Columns[e.ColumnIndex].Name == "image"
                && gridState.Rows[e.RowIndex].Cells["stateCheck"].Value != DBNull.Value)
            {
                if ((bool)gridState.Rows[e.RowIndex].Cells["stateCheck"].Value)
                    e.Value = Properties.Resources.ok16;
                else
                    e.Value = Properties.Resources.otmena16;
                e.FormattingApplied = true;
            }
            else if (gridState.Columns[e.ColumnIndex].Name == "operation")
            {
                // Operation 0 shows as AND, and any other value, for example 1, shows as OR. The
                // cast requires the cell to hold a boxed int.
                if ((int) gridState.Rows[e.RowIndex].Cells["operation"].Value == 0)
                    e.Value = Properties.Resources.AND;
                else
                    e.Value = Properties.Resources.OR;
                e.FormattingApplied = true;
            }
        }

    }
}
