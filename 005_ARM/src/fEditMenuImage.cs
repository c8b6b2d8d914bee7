/*
 * Runs a dialog that adds or edits one image row in sc_ElementImage for the menu element
 * selNodeId. On load it binds the value combo to the TU commands of that element's TU object. It
 * reads imgType to choose between a WMF preview in picInFile and a user-object preview in
 * sControl. In edit mode it also extracts the stored blob to a temporary file and shows it.
 * btReadFile_Click stores the chosen path in fName, and edValue_TextChanged recomputes whether
 * Save is allowed. btSave_Click then writes the value and, when fName is set, the file contents as
 * the blob.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.ComponentModel;
using ComponentFactory.Krypton.Toolkit;

namespace ARM {
	public class fEditMenuImage : KryptonForm {
		/// <summary>
		/// 0 creates a new row in btSave_Click; any other value edits the existing row idIm.
		/// </summary>
		private int mode = 0;
		private int idIm;
		private int selNodeId;
		/// <summary>
		/// Path picked in btReadFile_Click; empty means no new file, which blocks Save in new mode
		/// and keeps the stored blob in edit mode.
		/// </summary>
		private string fName = "";
		private DataSet ds = new DataSet();
		/// <summary>
		/// Set in Load when the element's imgType is "O"; switches the preview to sControl and the
		/// file dialog to scObj files.
		/// </summary>
		private bool isObjMenu = false;
		private KryptonPanel kryptonPanel;
		private KryptonButton btSave;
		private KryptonButton btReadFile;
		private PictureBox picInFile;
		private KryptonLabel kryptonLabel2;
		private KryptonComboBox edValue;
		private SchemeControl sControl;
		private IContainer components = null;

		public fEditMenuImage() {
			InitializeComponent();
		}

        /// <summary>
        /// Switches off A4 and CanResize, overriding the designer's true values, so sControl acts
        /// as a fixed preview.
        /// </summary>
        public fEditMenuImage(int _mode, int _idIm, int _selNodeId)
        {
            InitializeComponent();
            mode = _mode;
            idIm = _idIm;
            selNodeId = _selNodeId;
            sControl.A4 = false;
            sControl.CanResize = false;
        }

        private void fEditMenuImage_Load(object sender, EventArgs e)
        {
            // Offers only the commands whose objref matches the tuobjref of this menu element; if
            // the query fails the combo stays unbound.
            if (MainVar.localDM.ExecQry(ds, "img_tp", "select val,txt as paramdescr from sp_TU_command where objref in " +
                                                    "(select tuobjref from sc_elementmenu where idelement=" + selNodeId.ToString() + ") order by val"))
            {
                edValue.DataSource = ds.Tables["img_tp"];
                edValue.ValueMember = "val";
                edValue.DisplayMember = "paramdescr";
            }
            isObjMenu = MainVar.localDM.GetString("select imgType from sc_elementMenu where idElement={0}", selNodeId) == "O";
            picInFile.Visible = !isObjMenu;
            sControl.Visible = isObjMenu;
            if (mode == 0)
            {
                if (isObjMenu)
                    this.Text = "Нове зображення  (користувацький об'єкт)";
                else
                    this.Text = "Нове зображення";
                // A new image starts with value 0 preselected.
                edValue.SelectedValue = 0;
            }
            else
            {
                if (isObjMenu)
                    this.Text = "Редагування зображення (користувацький об'єкт)";
                else
                    this.Text = "Редагування зображення";
                // Edit mode preselects the val already stored for this image.
                edValue.SelectedValue = MainVar.localDM.GetNumber("select val from sc_elementimage where idimage={0}", idIm);
                string tFName = "";
                if (!isObjMenu)
                {
                    tFName = string.Format(@".\{0}\tmp.wmf", Config.Instance.ImgDir);
                    // Keeps only the file name, so the temporary file lands in the working
                    // directory, e.g. ".\img\tmp.wmf" becomes "tmp.wmf".
                    tFName = Path.GetFileName(tFName.Replace('\\', Path.DirectorySeparatorChar));
                    // Dumps the stored img blob into the temporary file so picInFile can load it
                    // from disk.
                    MainVar.localDM.Blob2Image(tFName, "select img from sc_elementimage where idimage=" + idIm.ToString(), false);
                    picInFile.Load(tFName);
                }
                else
                {
                    tFName = string.Format(@".\{0}\tmp.uobj", Config.Instance.ImgDir);
                    tFName = Path.GetFileName(tFName.Replace('\\', Path.DirectorySeparatorChar));
                    MainVar.localDM.Blob2Image(tFName, "select img from sc_elementimage where idimage=" + idIm.ToString(), false);
                    UserObject uoTmp;
                    // Fits the object by its longer side; e.g. sControl 193 wide and an object 386
                    // by 200 gives Zoom 193/386 = 0.5. sControl is then resized to the picture box
                    // size.
                    if (sControl.UserObjectLoader(tFName, out uoTmp, true, true, true))
                    {
                        if (uoTmp.Width > uoTmp.Height)
                            sControl.Zoom = (float)sControl.Width / (float)uoTmp.Width;
                        else
                            sControl.Zoom = (float)sControl.Height / (float)uoTmp.Height;
                        sControl.Width = picInFile.Width;
                        sControl.Height = picInFile.Height;
                    }
                }
            }
        }

        /// <summary>
        /// A null sender writes value 0 instead of the combo selection. On any exception the error
        /// is shown and the dialog stays open; DialogResult is set to OK only after success.
        /// </summary>
        internal void btSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (mode == 0)
                {
                    // The new row takes the id from GetMaxInt and is inserted with a null img,
                    // which the next update fills from fName.
                    idIm = MainVar.localDM.GetMaxInt("idimage", "sc_elementimage");
                    MainVar.localDM.ExecCommand("insert into sc_ElementImage values ({0},{1},{2},null)", idIm, selNodeId, sender == null ? 0 : edValue.SelectedValue);
                    string qry = "update sc_ElementImage set img={0} where idImage=" + idIm.ToString();
                    MainVar.localDM.Img2Blob(fName, qry);
                }
                else
                {
                    // With a new file, img and val are replaced in one update; without one, only
                    // val changes.
                    if (fName != "")
                    {
                        string qry = "update sc_ElementImage set img={0},val=" + (sender == null ? 0 : edValue.SelectedValue) + " where idImage=" + idIm.ToString();
                        MainVar.localDM.Img2Blob(fName, qry);
                    }
                    else
                        MainVar.localDM.ExecCommand("update sc_ElementImage set val={0} where idImage={1}", sender == null ? 0 : edValue.SelectedValue, idIm);
                }
            }
            catch (Exception ex)
            {
                Err.ShowError("Помилка при зберіганні", ex.Message);
                return;
            }
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Opens in the last used directory with a filter for scObj or wmf, depending on isObjMenu.
        /// </summary>
        internal void btReadFile_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.InitialDirectory = Config.Instance.LastObjDir;
                if (isObjMenu)
                {
                    dlg.DefaultExt = "scObj";
                    dlg.Title = "Завантаження файлу scObj";
                    dlg.Filter = "файли об'єктів (*.scObj)|*.scObj|Усі файли (*.*)|*.*";
                }
                else
                {
                    dlg.DefaultExt = "wmf";
                    dlg.Title = "Завантаження зображення";
                    dlg.Filter = "файли об'єктів (*.wmf)|*.wmf|Усі файли (*.*)|*.*";
                };
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    fName = dlg.FileName;
                    if (isObjMenu)
                    {
                        UserObject uoTmp;
                        // A scObj file that fails to load clears fName, so a new image cannot be
                        // saved with it.
                        if (sControl.UserObjectLoader(fName, out uoTmp, true, false, true))
                        {
                            if (uoTmp.Width > uoTmp.Height)
                                sControl.Zoom = (float)sControl.Width / (float)uoTmp.Width;
                            else
                                sControl.Zoom = (float)sControl.Height / (float)uoTmp.Height;
                            sControl.Width = picInFile.Width;
                            sControl.Height = picInFile.Height;
                        }
                        else
                            fName = "";
                    }
                    else
                        picInFile.Load(fName);
                    // Recomputes Save now that fName may have changed.
                    edValue_TextChanged(null, null);
                    Config.Instance.LastObjDir = Path.GetDirectoryName(dlg.FileName);
                }
            }
            catch (Exception ex)
            {
                // A failed load forgets the file and re-evaluates Save before reporting the error.
                fName = "";
                edValue_TextChanged(null, null);
                Err.ShowError("Помилка при завантаженні", ex.Message);
            }
        }

        /// <summary>
        /// Wired to SelectedIndexChanged. Save needs a selected value, and in new mode also a
        /// chosen file.
        /// </summary>
        private void edValue_TextChanged(object sender, EventArgs e)
        {
            btSave.Enabled = edValue.SelectedIndex >= 0;
            if (mode == 0)
                btSave.Enabled = btSave.Enabled && (fName.Length > 0);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.kryptonPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.sControl = new SchemeControl();
            this.edValue = new ComponentFactory.Krypton.Toolkit.KryptonComboBox();
            this.kryptonLabel2 = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.btSave = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.btReadFile = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.picInFile = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).BeginInit();
            this.kryptonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picInFile)).BeginInit();
            this.SuspendLayout();
            // 
            // kryptonPanel
            // 
            this.kryptonPanel.Controls.Add(this.sControl);
            this.kryptonPanel.Controls.Add(this.edValue);
            this.kryptonPanel.Controls.Add(this.kryptonLabel2);
            this.kryptonPanel.Controls.Add(this.btSave);
            this.kryptonPanel.Controls.Add(this.btReadFile);
            this.kryptonPanel.Controls.Add(this.picInFile);
            this.kryptonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel.Name = "kryptonPanel";
            this.kryptonPanel.Size = new System.Drawing.Size(407, 228);
            this.kryptonPanel.TabIndex = 0;
            // 
            // sControl
            // 
            this.sControl.A4 = true;
            this.sControl.Active = false;
            this.sControl.AllowDrop = true;
            this.sControl.BackColor = System.Drawing.Color.Transparent;
            this.sControl.BackGroundColor = System.Drawing.Color.Transparent;
            this.sControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sControl.CanResize = true;
            this.sControl.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
            this.sControl.dx = 0;
            this.sControl.dy = 0;
            this.sControl.Frozen = false;
            this.sControl.HistoryDate = new System.DateTime(((long)(0)));
            this.sControl.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
            this.sControl.IsEmbedded = false;
            this.sControl.Location = new System.Drawing.Point(196, 23);
            this.sControl.Name = "sControl";
            this.sControl.RefreshInterval = 1000;
            this.sControl.SchemeName = "noName";
            this.sControl.SchemeSize = new System.Drawing.Size(193, 183);
            this.sControl.SchemeType = eSchemeType.None;
            this.sControl.ShowDebug = false;
            this.sControl.ShowTransparant = true;
            this.sControl.Size = new System.Drawing.Size(193, 183);
            this.sControl.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            this.sControl.TabIndex = 16;
            this.sControl.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            this.sControl.Visible = false;
            this.sControl.Zoom = 1F;
            // 
            // edValue
            // 
            this.edValue.DropDownWidth = 118;
            this.edValue.Location = new System.Drawing.Point(32, 115);
            this.edValue.Name = "edValue";
            this.edValue.Size = new System.Drawing.Size(142, 21);
            this.edValue.TabIndex = 14;
            this.edValue.SelectedIndexChanged += new System.EventHandler(this.edValue_TextChanged);
            // 
            // kryptonLabel2
            // 
            this.kryptonLabel2.Location = new System.Drawing.Point(32, 87);
            this.kryptonLabel2.Name = "kryptonLabel2";
            this.kryptonLabel2.Size = new System.Drawing.Size(88, 20);
            this.kryptonLabel2.TabIndex = 13;
            this.kryptonLabel2.Values.Text = "Тип значення";
            // 
            // btSave
            // 
            this.btSave.Enabled = false;
            this.btSave.Location = new System.Drawing.Point(32, 176);
            this.btSave.Name = "btSave";
            this.btSave.Size = new System.Drawing.Size(142, 30);
            this.btSave.TabIndex = 10;
            this.btSave.Values.Image = global::ARM.Properties.Resources.ok16;
            this.btSave.Values.Text = "Зберегти";
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // btReadFile
            // 
            this.btReadFile.Location = new System.Drawing.Point(32, 21);
            this.btReadFile.Name = "btReadFile";
            this.btReadFile.Size = new System.Drawing.Size(142, 33);
            this.btReadFile.TabIndex = 9;
            this.btReadFile.Values.Text = "Завантажити з файлу";
            this.btReadFile.Click += new System.EventHandler(this.btReadFile_Click);
            // 
            // picInFile
            // 
            this.picInFile.BackColor = System.Drawing.Color.Transparent;
            this.picInFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picInFile.Location = new System.Drawing.Point(195, 21);
            this.picInFile.Name = "picInFile";
            this.picInFile.Size = new System.Drawing.Size(194, 185);
            this.picInFile.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picInFile.TabIndex = 7;
            this.picInFile.TabStop = false;
            // 
            // fEditMenuImage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(407, 228);
            this.Controls.Add(this.kryptonPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fEditMenuImage";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "fEditMenuImage";
            this.Load += new System.EventHandler(this.fEditMenuImage_Load);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).EndInit();
            this.kryptonPanel.ResumeLayout(false);
            this.kryptonPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picInFile)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

    }
}
