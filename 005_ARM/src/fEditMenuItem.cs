/*
 * Runs a dialog that adds or edits one row of sc_elementmenu, which is either a group or an
 * element. The constructor stores the values passed in and looks up the element's tuObjRef. In
 * edit mode it also locks the imgType checkbox to the stored type. Load copies the values into the
 * editors and binds the TU object combo. Save checks that denom and name are filled and that denom
 * is unique, except for "GROUP". It then inserts or updates the row, with text escaped through
 * SqlText. GetId exposes the row id afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using ComponentFactory.Krypton.Toolkit;
using System.Data;

namespace ARM {
	public class fEditMenuItem : KryptonForm {
		private KryptonPanel kryptonPanel;
		private KryptonButton btSave;
		private KryptonLabel kryptonLabel2;
		public KryptonTextBox edDenom;
		public KryptonTextBox edName;
		private KryptonLabel kryptonLabel1;
		private KryptonButton btCancel;
		public KryptonTextBox edNote;
		private KryptonLabel kryptonLabel3;
		private ErrorProvider errorProv;
        private KryptonComboBox cbTuObjRef;
        private KryptonLabel kryptonLabel4;
        private KryptonCheckBox cbImgType;
        /// <summary>
        /// 0 inserts a new row on save; any other value updates row idMn.
        /// </summary>
        private int mode = 0;
        private string denom = "";
        private string mName = "";
        private string mDescr = "";
        /// <summary>
        /// 0 makes the title speak of a group, otherwise of an element; new rows are stored with
        /// this parentref.
        /// </summary>
        private int parRef = 0;
		/// <summary>
		/// Starts as the node id passed in; in add mode btSave_Click replaces it with the newly
		/// allocated id.
		/// </summary>
		private int idMn = -1;
        private int tuObjref = 0;
        private DataSet ds = new DataSet();
		private System.ComponentModel.IContainer components = null;  

		public fEditMenuItem() {
			InitializeComponent();
		}

		public fEditMenuItem(int _mode, string _denom, string _mName, string _descr, int _parRef, int _idNode) {
			InitializeComponent();
			mode = _mode;
			mName = _mName;
			denom = _denom;
			mDescr = _descr;
			parRef = _parRef;
			idMn = _idNode;
            // A negative node id skips the lookup, leaving tuObjref at 0.
            if (_idNode >= 0) tuObjref = MainVar.localDM.GetNumberNE("select tuObjRef from sc_elementmenu where idelement={0}", _idNode);
            if (mode == 0)
                this.Text = "Додавання "+(parRef == 0 ? "групи" : "елементу");
			else
                this.Text = "Редагування "+(parRef == 0 ? "групи" : "елементу");
            if (mode != 0)
            {
                // The image type cannot be changed after creation: the checkbox shows the stored
                // 'O' or 'I' and is disabled.
                cbImgType.Checked = MainVar.localDM.GetString("select imgType from sc_elementmenu where idelement={0}", _idNode) == "O";
                cbImgType.Enabled = false;
            }
		}

		/// <summary>
		/// After a successful add, this returns the newly inserted idelement.
		/// </summary>
		public int GetId() {
			return idMn;
		}

        /// <summary>
        /// Doubles single quotes for use inside quoted SQL literals, e.g. it's becomes it''s.
        /// </summary>
        private static string SqlText(string s)
        {
            return s.Replace("'", "''");
        }

        /// <summary>
        /// Wired to this form's Load event despite its name.
        /// </summary>
        private void fEditMenuImage_Load(object sender, EventArgs e)
        {
            edDenom.Text = denom;
            edName.Text = mName;
            edNote.Text = mDescr;
            if (MainVar.localDM.ExecQry(ds, "img_tp", "select * from sp_TU_object"))
            {
                cbTuObjRef.DataSource = ds.Tables["img_tp"];
                cbTuObjRef.ValueMember = "objid";
                cbTuObjRef.DisplayMember = "txt";
            }
            // Preselects the object from the existing row, or 0 when none was found.
            cbTuObjRef.SelectedValue = tuObjref;
            // A GROUP row keeps its denom read-only and has no TU object choice, and focus moves
            // to the name.
            if (edDenom.Text == "GROUP")
            {
                edDenom.ReadOnly = true;
                cbTuObjRef.Enabled = false;
                edName.Focus();
            }
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Checks denom first, then name, with whitespace-only counting as empty. Each
                // failure marks the field and returns with the dialog still open.
                if (edDenom.Text.Trim().Length <= 0)
                {
                    errorProv.SetError(edDenom, "Не введено деном (код елементу латинськими)");
                    return;
                }
                else
                    if (edName.Text.Trim().Length <= 0)
                    {
                        errorProv.SetError(edName, "Не введено назву елементу");
                        return;
                    }

                if (mode == 0)
                {
                    // GROUP is exempt from the uniqueness check, so several groups can share that
                    // denom.
                    if ((edDenom.Text != "GROUP") && (MainVar.localDM.GetNumber("select count(*) from sc_elementmenu where elementdenom='{0}'", SqlText(edDenom.Text.Trim())) > 0))
                    {
                        errorProv.SetError(edDenom, "Такий деном вже існує в БД (повторення неприпустимі)");
                        return;
                    }
                    idMn = MainVar.localDM.GetMaxInt("idelement", "sc_elementmenu");
                    // Ids below 200 are raised to 200, e.g. 57 from GetMaxInt becomes 200.
                    if (idMn < 200) idMn = 200;
                    // New rows always get elementmode 0 and imgType 'O' when the checkbox is
                    // ticked, otherwise 'I'.
                    MainVar.localDM.ExecCommand("insert into sc_elementmenu(idelement,elementdenom,elementname,elementdescr,parentref,elementmode,tuobjref,imgType) values ({0},'{1}','{2}','{3}',{4},0,{5},'{6}')", idMn, SqlText(edDenom.Text.Trim()), SqlText(edName.Text.Trim()), SqlText(edNote.Text.Trim()), parRef, cbTuObjRef.SelectedValue, cbImgType.Checked ? 'O' : 'I');
                }
                else
                {
                    // The count excludes this row itself, so saving with an unchanged denom
                    // passes.
                    if ((edDenom.Text != "GROUP") && (MainVar.localDM.GetNumber("select count(*) from sc_elementmenu where idelement<>{0} and elementdenom='{1}'", idMn, SqlText(edDenom.Text.Trim())) > 0))
                    {
                        errorProv.SetError(edDenom, "Такий деном вже існує в БД (повторення неприпустимі)");
                        return;
                    }
                    MainVar.localDM.ExecCommand("update sc_elementmenu set elementdenom='{0}',elementname='{1}',elementdescr='{2}',tuobjref={3},imgType='{4}' where idelement={5}", SqlText(edDenom.Text.Trim()), SqlText(edName.Text.Trim()), SqlText(edNote.Text.Trim()), cbTuObjRef.SelectedValue, cbImgType.Checked ? 'O' : 'I', idMn);
                }
            }
            catch (Exception ex)
            {
                Err.ShowError("Помилка збереження", ex.Message);
                return;
            }
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Shared by the denom, name and note boxes, so any edit clears the validation marks.
        /// </summary>
        private void edDenom_TextChanged(object sender, EventArgs e)
        {
            errorProv.Clear();
        }

        protected override void Dispose(bool disposing) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.kryptonPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.cbImgType = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.cbTuObjRef = new ComponentFactory.Krypton.Toolkit.KryptonComboBox();
            this.kryptonLabel4 = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.edNote = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.kryptonLabel3 = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.btCancel = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.edName = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.kryptonLabel1 = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.edDenom = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.kryptonLabel2 = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.btSave = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.errorProv = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).BeginInit();
            this.kryptonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbTuObjRef)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProv)).BeginInit();
            this.SuspendLayout();
            // 
            // kryptonPanel
            // 
            this.kryptonPanel.Controls.Add(this.cbImgType);
            this.kryptonPanel.Controls.Add(this.cbTuObjRef);
            this.kryptonPanel.Controls.Add(this.kryptonLabel4);
            this.kryptonPanel.Controls.Add(this.edNote);
            this.kryptonPanel.Controls.Add(this.kryptonLabel3);
            this.kryptonPanel.Controls.Add(this.btCancel);
            this.kryptonPanel.Controls.Add(this.edName);
            this.kryptonPanel.Controls.Add(this.kryptonLabel1);
            this.kryptonPanel.Controls.Add(this.edDenom);
            this.kryptonPanel.Controls.Add(this.kryptonLabel2);
            this.kryptonPanel.Controls.Add(this.btSave);
            this.kryptonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel.Name = "kryptonPanel";
            this.kryptonPanel.Size = new System.Drawing.Size(374, 249);
            this.kryptonPanel.TabIndex = 0;
            // 
            // cbImgType
            // 
            this.cbImgType.Location = new System.Drawing.Point(23, 151);
            this.cbImgType.Name = "cbImgType";
            this.cbImgType.Size = new System.Drawing.Size(172, 20);
            this.cbImgType.TabIndex = 21;
            this.cbImgType.Values.Text = "Це користувацький об\'єкт";
            // 
            // cbTuObjRef
            // 
            this.cbTuObjRef.DropDownWidth = 118;
            this.cbTuObjRef.Location = new System.Drawing.Point(103, 183);
            this.cbTuObjRef.Name = "cbTuObjRef";
            this.cbTuObjRef.Size = new System.Drawing.Size(244, 21);
            this.cbTuObjRef.TabIndex = 20;
            // 
            // kryptonLabel4
            // 
            this.kryptonLabel4.Location = new System.Drawing.Point(17, 182);
            this.kryptonLabel4.Name = "kryptonLabel4";
            this.kryptonLabel4.Size = new System.Drawing.Size(64, 20);
            this.kryptonLabel4.TabIndex = 19;
            this.kryptonLabel4.Values.Text = "Об\'єкт ТУ";
            // 
            // edNote
            // 
            this.edNote.Location = new System.Drawing.Point(103, 76);
            this.edNote.Multiline = true;
            this.edNote.Name = "edNote";
            this.edNote.Size = new System.Drawing.Size(244, 65);
            this.edNote.TabIndex = 2;
            this.edNote.TextChanged += new System.EventHandler(this.edDenom_TextChanged);
            // 
            // kryptonLabel3
            // 
            this.kryptonLabel3.Location = new System.Drawing.Point(17, 76);
            this.kryptonLabel3.Name = "kryptonLabel3";
            this.kryptonLabel3.Size = new System.Drawing.Size(40, 20);
            this.kryptonLabel3.TabIndex = 18;
            this.kryptonLabel3.Values.Text = "Опис";
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(257, 214);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(90, 25);
            this.btCancel.TabIndex = 4;
            this.btCancel.Values.Image = global::ARM.Properties.Resources.cancel161;
            this.btCancel.Values.Text = "Відмінити";
            // 
            // edName
            // 
            this.edName.Location = new System.Drawing.Point(103, 49);
            this.edName.Name = "edName";
            this.edName.Size = new System.Drawing.Size(244, 23);
            this.edName.TabIndex = 1;
            this.edName.TextChanged += new System.EventHandler(this.edDenom_TextChanged);
            // 
            // kryptonLabel1
            // 
            this.kryptonLabel1.Location = new System.Drawing.Point(17, 49);
            this.kryptonLabel1.Name = "kryptonLabel1";
            this.kryptonLabel1.Size = new System.Drawing.Size(44, 20);
            this.kryptonLabel1.TabIndex = 15;
            this.kryptonLabel1.Values.Text = "Назва";
            // 
            // edDenom
            // 
            this.edDenom.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.edDenom.Location = new System.Drawing.Point(135, 20);
            this.edDenom.Name = "edDenom";
            this.edDenom.Size = new System.Drawing.Size(90, 23);
            this.edDenom.TabIndex = 0;
            this.edDenom.TextChanged += new System.EventHandler(this.edDenom_TextChanged);
            // 
            // kryptonLabel2
            // 
            this.kryptonLabel2.Location = new System.Drawing.Point(17, 22);
            this.kryptonLabel2.Name = "kryptonLabel2";
            this.kryptonLabel2.Size = new System.Drawing.Size(118, 20);
            this.kryptonLabel2.TabIndex = 13;
            this.kryptonLabel2.Values.Text = "Деном (ім\'я файлу)";
            // 
            // btSave
            // 
            this.btSave.Location = new System.Drawing.Point(148, 214);
            this.btSave.Name = "btSave";
            this.btSave.Size = new System.Drawing.Size(90, 25);
            this.btSave.TabIndex = 3;
            this.btSave.Values.Image = global::ARM.Properties.Resources.ok16;
            this.btSave.Values.Text = "Зберегти";
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // errorProv
            // 
            this.errorProv.ContainerControl = this;
            // 
            // fEditMenuItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(374, 249);
            this.Controls.Add(this.kryptonPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fEditMenuItem";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "fEditMenuItem";
            this.Load += new System.EventHandler(this.fEditMenuImage_Load);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).EndInit();
            this.kryptonPanel.ResumeLayout(false);
            this.kryptonPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbTuObjRef)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProv)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

    }
}
