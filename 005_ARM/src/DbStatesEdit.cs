/*
 * Dialog that edits one DbStates condition: an object type, an object (signal reference), a
 * required state and a logical operation. The constructor fills the three combo boxes from queries
 * run through Dm, then copies any stored values from DbState into the controls. Control changes
 * write straight back into the same DbState instance, so the caller sees edits through the object
 * it passed in. OK copies all combo values once more and closes with DialogResult.OK; Cancel
 * leaves whatever edits were already written.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using ARM.Properties;
using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    public class DbStatesEdit : KryptonForm
    {
        private KryptonPanel kryptonPanel1;
        private KryptonButton btSelectObject;
        private KryptonTextBox tbObject;
        private KryptonComboBox cbObjectState;
        private KryptonLabel labelObjectState;
        private KryptonLabel labelObjectPath;
        private KryptonLabel labelObjType;
        private KryptonComboBox cbObjectType;
        private KryptonPanel kryptonPanel2;
        private KryptonButton btOk;
        private KryptonButton btCancel;
        private KryptonComboBox cbLogicalOperation;
        private KryptonLabel labelLogicalOperation;

        public DbStates DbState { get; set; }
        public DM Dm { get; set; }

        private IContainer components = null;
        
        /// <summary>
        /// The call order matters: combo data sources must be bound before LoadDbStateData sets
        /// SelectedValue, or the stored values find no matching item.
        /// </summary>
        public DbStatesEdit(DM dm, DbStates state)
        {
            DbState = state;
            Dm = dm;
            InitializeComponent();
            SetLang();
            LoadObjectTypes();
            LoadObjectStates();
            LoadDbStateData();
        }

        private void SetLang()
        {
            btOk.Text = Resources.msgOk2; btCancel.Text = Resources.btCancel;
            labelObjType.Text = Resources.cStateObjectType;
            labelObjectPath.Text = Resources.cStateObjectPath;
            labelObjectState.Text = Resources.cNeedState;
            labelLogicalOperation.Text = Resources.LogicalOperation;
            // Item order must follow the numbering of DbStates.Operation, because the selected
            // index is cast to that enum.
            cbLogicalOperation.Items.Clear();
            cbLogicalOperation.Items.Add(Resources.AND);
            cbLogicalOperation.Items.Add(Resources.OR);
        }

        private void LoadObjectStates()
        {
            string qry = "select paramdescr as txt, val from  t_sysparam where paramname='STATE_DENOM'";
            // With an object chosen (MasterRef above zero), the list holds the commands of the
            // object that the signal's stateref points to instead of the general state list.
            if (DbState.MasterRef > 0)
            {
                qry = string.Format("select denom as val,txt from sp_TU_command where objref in (select objid from sp_tu_object where objid = " +
                    "(select stateref from v_signal where idsignal = {0})) ", DbState.MasterRef);
            }
            cbObjectState.ValueMember = "val";
            cbObjectState.DisplayMember = "txt";
            cbObjectState.DataSource = Dm.ExecQryNE(qry);
        }

        private void LoadObjectTypes()
        {
            cbObjectType.ValueMember = "val";
            cbObjectType.DisplayMember = "txt";
            cbObjectType.DataSource = Dm.ExecQryNE("select paramdescr as txt, val from  t_sysparam where paramname='STATE_OBJECT'");
        }

        private void LoadDbStateData()
        {
            // Setting SelectedIndex fires cbLogicalOperation_SelectedIndexChanged, which
            // overwrites DbState.LogicalOperation with index 0, so the stored value is captured
            // first.
            var storedOperation = DbState.LogicalOperation;
            cbLogicalOperation.SelectedIndex = 0;
            // A new condition keeps the defaults: first operation selected, other controls
            // untouched.
            if (!DbState.ExistsInBase) return;
            cbObjectType.SelectedValue = DbState.MasterDenom;
            cbObjectState.SelectedValue = DbState.MasterState;
            tbObject.Text = DbState.MasterName;
            cbLogicalOperation.SelectedIndex = (int) storedOperation;
        }

        private void btSelectObject_Click(object sender, EventArgs e)
        {
            var ts = new TreeSignalSelect(Dm, false, "", 0, MainVar.eTYPE.SpecAcc, SignalType.TI, false);
            ts.incTI = false; ts.incTU = false;
            if (ts.ShowDialog(this) == DialogResult.OK)
            {
                // MasterRef changes before reading MasterName and reloading states, since both use
                // the new reference.
                DbState.MasterRef = int.Parse(ts.SelectedSignal);
                tbObject.Text = DbState.MasterName;
                LoadObjectStates();
            }
        }

        /// <summary>
        /// Wired to SelectionChangeCommitted, so it runs only on a user pick, not on programmatic
        /// selection.
        /// </summary>
        private void cbObjectType_SelectedValueChanged(object sender, EventArgs e)
        {
            if (cbObjectType.SelectedValue != null) DbState.MasterDenom=cbObjectType.SelectedValue.ToString();
        }

        private void cbObjectState_SelectedValueChanged(object sender, EventArgs e)
        {
            if (cbObjectState.SelectedValue != null) DbState.MasterState=cbObjectState.SelectedValue.ToString();
        }

        private void cbLogicalOperation_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 becomes (DbStates.Operation)1; index -1 would be cast as well.
            DbState.LogicalOperation = (DbStates.Operation)cbLogicalOperation.SelectedIndex;
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(tbObject.Text))
            {
                Msg.ShowError(this,Resources.msgEmptyObjectField);
                return;
            }
            // The combo handlers run only on user picks, so the current selections are copied here
            // to cover values set in code or never changed.
            cbObjectType_SelectedValueChanged(null, null);
            cbObjectState_SelectedValueChanged(null, null);
            cbLogicalOperation_SelectedIndexChanged(null, null);
            // Text such as "#42" sets MasterRef to 42, letting a reference be typed by hand.
            if (tbObject.Text.StartsWith("#")) DbState.MasterRef = int.Parse(tbObject.Text.TrimStart('#'));
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Releases the designer component container with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DbStatesEdit));
            kryptonPanel1 = new KryptonPanel();
            cbLogicalOperation = new KryptonComboBox();
            labelLogicalOperation = new KryptonLabel();
            btSelectObject = new KryptonButton();
            tbObject = new KryptonTextBox();
            cbObjectState = new KryptonComboBox();
            labelObjectState = new KryptonLabel();
            labelObjectPath = new KryptonLabel();
            labelObjType = new KryptonLabel();
            cbObjectType = new KryptonComboBox();
            kryptonPanel2 = new KryptonPanel();
            btOk = new KryptonButton();
            btCancel = new KryptonButton();
            ((ISupportInitialize)kryptonPanel1).BeginInit();
            kryptonPanel1.SuspendLayout();
            ((ISupportInitialize)cbLogicalOperation).BeginInit();
            ((ISupportInitialize)cbObjectState).BeginInit();
            ((ISupportInitialize)cbObjectType).BeginInit();
            ((ISupportInitialize)kryptonPanel2).BeginInit();
            kryptonPanel2.SuspendLayout();
            SuspendLayout();
            // 
            // kryptonPanel1
            // 
            kryptonPanel1.Controls.Add(cbLogicalOperation);
            kryptonPanel1.Controls.Add(labelLogicalOperation);
            kryptonPanel1.Controls.Add(btSelectObject);
            kryptonPanel1.Controls.Add(tbObject);
            kryptonPanel1.Controls.Add(cbObjectState);
            kryptonPanel1.Controls.Add(labelObjectState);
            kryptonPanel1.Controls.Add(labelObjectPath);
            kryptonPanel1.Controls.Add(labelObjType);
            kryptonPanel1.Controls.Add(cbObjectType);
            kryptonPanel1.Dock = DockStyle.Fill;
            kryptonPanel1.Location = new Point(0, 0);
            kryptonPanel1.Name = "kryptonPanel1";
            kryptonPanel1.PaletteMode = PaletteMode.Global;
            kryptonPanel1.PanelBackStyle = PaletteBackStyle.PanelClient;
            kryptonPanel1.Size = new Size(451, 195);
            kryptonPanel1.TabIndex = 0;
            // 
            // cbLogicalOperation
            // 
            cbLogicalOperation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cbLogicalOperation.DropBackStyle = PaletteBackStyle.ControlClient;
            cbLogicalOperation.DropButtonStyle = ButtonStyle.InputControl;
            cbLogicalOperation.DropDownStyle = ComboBoxStyle.DropDownList;
            cbLogicalOperation.DropDownWidth = 234;
            cbLogicalOperation.InputControlStyle = InputControlStyle.Standalone;
            cbLogicalOperation.ItemStyle = ButtonStyle.ListItem;
            cbLogicalOperation.Location = new Point(169, 104);
            cbLogicalOperation.Name = "cbLogicalOperation";
            cbLogicalOperation.PaletteMode = PaletteMode.Global;
            cbLogicalOperation.Size = new Size(270, 21);
            cbLogicalOperation.TabIndex = 141;
            cbLogicalOperation.SelectedIndexChanged += new EventHandler(cbLogicalOperation_SelectedIndexChanged);
            // 
            // labelLogicalOperation
            // 
            labelLogicalOperation.LabelStyle = LabelStyle.NormalControl;
            labelLogicalOperation.Location = new Point(7, 102);
            labelLogicalOperation.Name = "labelLogicalOperation";
            labelLogicalOperation.PaletteMode = PaletteMode.Global;
            labelLogicalOperation.Size = new Size(134, 20);
            labelLogicalOperation.TabIndex = 142;
            labelLogicalOperation.Text = "Логическая операция";
            labelLogicalOperation.Values.ExtraText = "";
            labelLogicalOperation.Values.Image = null;
            labelLogicalOperation.Values.Text = "Логическая операция";
            // 
            // btSelectObject
            // 
            btSelectObject.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btSelectObject.ButtonStyle = ButtonStyle.Standalone;
            btSelectObject.Location = new Point(417, 46);
            btSelectObject.Name = "btSelectObject";
            btSelectObject.PaletteMode = PaletteMode.Global;
            btSelectObject.Size = new Size(20, 24);
            btSelectObject.TabIndex = 140;
            btSelectObject.Text = "...";
            btSelectObject.Values.ExtraText = " ";
            btSelectObject.Values.Image = null;
            btSelectObject.Values.ImageStates.ImageCheckedNormal = null;
            btSelectObject.Values.ImageStates.ImageCheckedPressed = null;
            btSelectObject.Values.ImageStates.ImageCheckedTracking = null;
            btSelectObject.Values.Text = "...";
            btSelectObject.Click += new EventHandler(btSelectObject_Click);
            // 
            // tbObject
            // 
            tbObject.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tbObject.BackColor = SystemColors.Window;
            tbObject.InputControlStyle = InputControlStyle.Standalone;
            tbObject.Location = new Point(169, 49);
            tbObject.Name = "tbObject";
            tbObject.PaletteMode = PaletteMode.Global;
            tbObject.Size = new Size(241, 20);
            tbObject.TabIndex = 139;
            // 
            // cbObjectState
            // 
            cbObjectState.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cbObjectState.DropBackStyle = PaletteBackStyle.ControlClient;
            cbObjectState.DropButtonStyle = ButtonStyle.InputControl;
            cbObjectState.DropDownStyle = ComboBoxStyle.DropDownList;
            cbObjectState.DropDownWidth = 234;
            cbObjectState.InputControlStyle = InputControlStyle.Standalone;
            cbObjectState.ItemStyle = ButtonStyle.ListItem;
            cbObjectState.Location = new Point(169, 77);
            cbObjectState.Name = "cbObjectState";
            cbObjectState.PaletteMode = PaletteMode.Global;
            cbObjectState.Size = new Size(270, 21);
            cbObjectState.TabIndex = 21;
            cbObjectState.SelectionChangeCommitted += new EventHandler(cbObjectState_SelectedValueChanged);
            // 
            // labelObjectState
            // 
            labelObjectState.LabelStyle = LabelStyle.NormalControl;
            labelObjectState.Location = new Point(7, 75);
            labelObjectState.Name = "labelObjectState";
            labelObjectState.PaletteMode = PaletteMode.Global;
            labelObjectState.Size = new Size(119, 20);
            labelObjectState.TabIndex = 22;
            labelObjectState.Text = "Состояние объекта";
            labelObjectState.Values.ExtraText = "";
            labelObjectState.Values.Image = null;
            labelObjectState.Values.Text = "Состояние объекта";
            // 
            // labelObjectPath
            // 
            labelObjectPath.LabelStyle = LabelStyle.NormalControl;
            labelObjectPath.Location = new Point(7, 49);
            labelObjectPath.Name = "labelObjectPath";
            labelObjectPath.PaletteMode = PaletteMode.Global;
            labelObjectPath.Size = new Size(52, 20);
            labelObjectPath.TabIndex = 19;
            labelObjectPath.Text = "Объект";
            labelObjectPath.Values.ExtraText = "";
            labelObjectPath.Values.Image = null;
            labelObjectPath.Values.Text = "Объект";
            // 
            // labelObjType
            // 
            labelObjType.LabelStyle = LabelStyle.NormalControl;
            labelObjType.Location = new Point(7, 23);
            labelObjType.Name = "labelObjType";
            labelObjType.PaletteMode = PaletteMode.Global;
            labelObjType.Size = new Size(80, 20);
            labelObjType.TabIndex = 15;
            labelObjType.Text = "Тип объекта";
            labelObjType.Values.ExtraText = "";
            labelObjType.Values.Image = null;
            labelObjType.Values.Text = "Тип объекта";
            // 
            // cbObjectType
            // 
            cbObjectType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cbObjectType.DropBackStyle = PaletteBackStyle.ControlClient;
            cbObjectType.DropButtonStyle = ButtonStyle.InputControl;
            cbObjectType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbObjectType.DropDownWidth = 234;
            cbObjectType.InputControlStyle = InputControlStyle.Standalone;
            cbObjectType.ItemStyle = ButtonStyle.ListItem;
            cbObjectType.Location = new Point(169, 22);
            cbObjectType.Name = "cbObjectType";
            cbObjectType.PaletteMode = PaletteMode.Global;
            cbObjectType.Size = new Size(270, 21);
            cbObjectType.TabIndex = 16;
            cbObjectType.SelectionChangeCommitted += new EventHandler(cbObjectType_SelectedValueChanged);
            // 
            // kryptonPanel2
            // 
            kryptonPanel2.Controls.Add(btOk);
            kryptonPanel2.Controls.Add(btCancel);
            kryptonPanel2.Dock = DockStyle.Bottom;
            kryptonPanel2.Location = new Point(0, 146);
            kryptonPanel2.Name = "kryptonPanel2";
            kryptonPanel2.PaletteMode = PaletteMode.Global;
            kryptonPanel2.PanelBackStyle = PaletteBackStyle.PanelClient;
            kryptonPanel2.Size = new Size(451, 49);
            kryptonPanel2.TabIndex = 15;
            // 
            // btOk
            // 
            btOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btOk.ButtonStyle = ButtonStyle.Standalone;
            btOk.Location = new Point(217, 9);
            btOk.Name = "btOk";
            btOk.PaletteMode = PaletteMode.Global;
            btOk.Size = new Size(101, 28);
            btOk.TabIndex = 0;
            btOk.Text = "Ок";
            btOk.Values.ExtraText = "";
            btOk.Values.Image = null;
            btOk.Values.ImageStates.ImageCheckedNormal = null;
            btOk.Values.ImageStates.ImageCheckedPressed = null;
            btOk.Values.ImageStates.ImageCheckedTracking = null;
            btOk.Values.Text = "Ок";
            btOk.Click += new EventHandler(btOk_Click);
            // 
            // btCancel
            // 
            btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btCancel.ButtonStyle = ButtonStyle.Standalone;
            btCancel.DialogResult = DialogResult.Cancel;
            btCancel.Location = new Point(324, 9);
            btCancel.Name = "btCancel";
            btCancel.PaletteMode = PaletteMode.Global;
            btCancel.Size = new Size(101, 28);
            btCancel.TabIndex = 1;
            btCancel.Text = "Отмена";
            btCancel.Values.ExtraText = "";
            btCancel.Values.Image = null;
            btCancel.Values.ImageStates.ImageCheckedNormal = null;
            btCancel.Values.ImageStates.ImageCheckedPressed = null;
            btCancel.Values.ImageStates.ImageCheckedTracking = null;
            btCancel.Values.Text = "Отмена";
            // 
            // DbStatesEdit
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(451, 195);
            Controls.Add(kryptonPanel2);
            Controls.Add(kryptonPanel1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "DbStatesEdit";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Условие блокировки";
            ((ISupportInitialize)kryptonPanel1).EndInit();
            kryptonPanel1.ResumeLayout(false);
            kryptonPanel1.PerformLayout();
            ((ISupportInitialize)cbLogicalOperation).EndInit();
            ((ISupportInitialize)cbObjectState).EndInit();
            ((ISupportInitialize)cbObjectType).EndInit();
            ((ISupportInitialize)kryptonPanel2).EndInit();
            kryptonPanel2.ResumeLayout(false);
            ResumeLayout(false);
        }

    }
}
