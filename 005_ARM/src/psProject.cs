/*
 * Edits and persists a project: a description, an ordered list of schemes taken from disk files or
 * from the database, and the position of the start scheme. The psProject control keeps its ListBox
 * as the working copy of the scheme list and copies it into the ProjectData object after each add
 * or delete, while the description box writes straight into that object. Saving appends an edit
 * record with the current user and time, then serializes the whole ProjectData with
 * BinaryFormatter to a file or to a memory stream for the database. Loading deserializes a new
 * ProjectData and rebuilds the controls from it. Start opens the start scheme in a borderless form
 * that fills a given parent control.
 */
namespace ARM
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Windows.Forms;
    using ComponentFactory.Krypton.Toolkit;
    using ARM.Properties;
    using Eeprom;

    public class psProject : UserControl
    {
        /// <summary>
        /// Data connection passed in by the owner; used by the database scheme picker and by the
        /// scheme-id lookup in LoaderFromBd, while Start and SaverFast use MainVar.localDM instead.
        /// </summary>
        private readonly DM dm;
        private KryptonPanel projPan;
        private KryptonLabel kryptonLabel1;
        private KryptonTextBox edInfo;
        private ListBox edList;
        private KryptonTextBox edStart;
        private KryptonLabel kryptonLabel3;
        private KryptonButton btSetStart;
        private KryptonButton btDelScheme;
        private KryptonButton btAddFromDisk;
        private KryptonLabel kryptonLabel2;
        private KryptonButton btAddFromDB;
        /// <summary>
        /// The project being edited; every load replaces this object, so a reference taken earlier
        /// through GetProjectData keeps pointing at the old one.
        /// </summary>
        private ProjectData p = new ProjectData();
        private ToolTip tt = new ToolTip();
        /// <summary>
        /// True until a save or load succeeds; cancelled or failed attempts leave it unchanged.
        /// </summary>
        private bool isnew = true;
        private IContainer components = null;

        public psProject(DM _dm)
        {
            // InitializeComponent must run before the tooltips are set, since it creates the
            // buttons they attach to.
            InitializeComponent();
            dm = _dm;
            isnew = true;
            // подсказки
            tt.SetToolTip(btAddFromDisk, "Додати схему з диску");
            tt.SetToolTip(btAddFromDB, "Додати схему з бази даних");
            tt.SetToolTip(btDelScheme, "Видалити схему з проекту");
            tt.SetToolTip(btSetStart, "Встановити стартову схему проекту");
        }

        public string ProjectName
        {
            get { return p.ProjName; }
            set { p.ProjName = value; }
        }

        public string ProjectPath
        {
            get { return p.ProjPath; }
            set { p.ProjPath = value; }
        }

        /// <summary>
        /// Returns the live object, not a copy, so changes made through it end up in the next save.
        /// </summary>
        public ProjectData GetProjectData
        {
            get { return p; }
        }

        public SchemeDescr getStartScheme
        {
            get { return p.getStartSchemeDescr(); }
        }

        public bool isNew
        {
            get { return isnew; }
        }

        /// <summary>
        /// Shows a scheme only when startSchemeIdx points inside the list; with 3 schemes, an index
        /// of 3 or -1 does nothing. A type 0 entry goes to fShowScheme as is, while any other type
        /// is treated as a database entry whose shPath is parsed as the integer scheme id, so a
        /// non-numeric shPath throws here and is not caught.
        /// </summary>
        public void Start(Control cParent)
        {
            if (p.startSchemeIdx >= 0 && p.listScheme.Count > p.startSchemeIdx)
            {
                if (p.listScheme[p.startSchemeIdx].shType == 0)
                {
                    // загрузить файл
                    fShowScheme f = new fShowScheme(p.listScheme[p.startSchemeIdx], dm);
                    f.TopLevel = false;
                    f.Parent = cParent;
                    f.WindowState = FormWindowState.Normal;
                    f.FormBorderStyle = FormBorderStyle.None;
                    f.Dock = DockStyle.Fill;
                    f.Show();
                }
                else
                {
                    // загрузить из БД
                    DbScheme ss = new DbScheme { Id = int.Parse(p.listScheme[p.startSchemeIdx].shPath), Dm = MainVar.localDM };
                    // If the download fails, no form is shown and no message is given here.
                    if (ss.DownloadFile())
                    {
                        fShowScheme f = new fShowScheme(ss, MainVar.localDM);
                        f.TopLevel = false;
                        f.Parent = cParent;
                        f.WindowState = FormWindowState.Normal;
                        f.FormBorderStyle = FormBorderStyle.None;
                        f.Dock = DockStyle.Fill;
                        f.Show();
                    }
                }
                Stop();
            }
        }
        
        public void Stop()
        {
        }

        /// <summary>
        /// SelectedIndex is -1 when nothing is selected, which clears the start scheme; the start
        /// is stored as a position in the list rather than as the entry itself.
        /// </summary>
        private void btSetStart_Click(object sender, EventArgs e)
        {
            p.startSchemeIdx = edList.SelectedIndex;
            edStart.Text = p.startSchemeIdx >= 0 ? edList.SelectedItem.ToString() : "";
        }

        private void btAddScheme_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.InitialDirectory = Config.Instance.LastDir;
                ofd.DefaultExt = "shape";
                ofd.Title = "Вибір файлу схеми";
                ofd.Filter = "Файли схем (*.shape)|*.shape|Всі файли (*.*)|*.*";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // For disk schemes the result of ScadaVar.RelativePath on the chosen file is
                    // kept as shName and shPath stays empty; LoaderFromBd relies on that empty
                    // shPath to look such entries up by name.
                    SchemeDescr sd;
                    sd.shName = ScadaVar.RelativePath(ofd.FileName);
                    sd.shType = 0;
                    sd.shPath = "";
                    edList.Items.Add(sd);
                    // The list box gets the item first and refreshList then copies all items into
                    // p.listScheme, so both keep the same order.
                    refreshList();
                    Config.Instance.LastDir = Path.GetDirectoryName(ofd.FileName);
                }
            }
        }

        private void btAddFromDB_Click(object sender, EventArgs e)
        {
            using (TreeSchemesSelect tss = new TreeSchemesSelect(dm, SelectionMode.One, string.Empty, TreeSchemesSelect.EditMode.Disable, DbScheme.ElemType.Scheme, string.Empty, false))
            {
                if (tss.ShowDialog() == DialogResult.OK)
                {
                    // Database schemes keep their display name in shName and the numeric id as
                    // text in shPath, which Start later parses back with int.Parse.
                    SchemeDescr sd;
                    sd.shName = tss.SelectedNode.Scheme.Name;
                    sd.shType = 1;
                    sd.shPath = tss.SelectedNode.Scheme.Id.ToString();
                    edList.Items.Add(sd);
                    refreshList();
                }
            }
        }

        private void btDelScheme_Click(object sender, EventArgs e)
        {
            // Nothing happens without a selection or when the user declines the confirmation.
            if(edList.SelectedIndex >=0 && Msg.ShowQuestion(this, "Видалити схему з проекту?", CommonResource.cDelete)) 
            {
                edList.Items.Remove(edList.SelectedItem);
                refreshList();
            }
        }

        /// <summary>
        /// Rebuilds p.listScheme from the list box items in order; SchemeDescr is a struct, so each
        /// item is copied into the project list.
        /// </summary>
        private void refreshList()
        {
            p.listScheme.Clear();
            foreach(SchemeDescr sd in  edList.Items)
            {
                p.listScheme.Add(sd);
            }
        }

        /// <summary>
        /// Asks for a file name and writes the project there; returns false when the dialog is
        /// cancelled or when an exception is shown to the user.
        /// </summary>
        public bool Saver()
        {
            try
            {
                Stream strm;
                SaveFileDialog sFileDlg = new SaveFileDialog();
                sFileDlg.InitialDirectory = Config.Instance.LastDir;
                sFileDlg.DefaultExt = "scProj";
                sFileDlg.Title = "Зберегти проект";
                sFileDlg.Filter = "Файли проектів (*.scProj)|*.scProj|Всі файли (*.*)|*.*";
                if (sFileDlg.ShowDialog() == DialogResult.OK)
                {
                    if ((strm = sFileDlg.OpenFile()) != null)
                    {
                        BinaryFormatter formatter = new BinaryFormatter();

                        // The edit record is added before serializing so the saved data includes
                        // this save; each successful save grows editList by one entry.
                        ProjEdit pe;
                        pe.dtEdit = DateTime.Now;
                        pe.userName = MainVar.UserInfo.userName;
                        p.editList.Add(pe);

                        // Name and path come from the chosen file and isDB is cleared, so a later
                        // SaverFast writes back to this same file.
                        p.ProjName = Path.GetFileName(sFileDlg.FileName);
                        p.ProjPath = sFileDlg.FileName;
                        p.isDB = false;
                        formatter.Serialize(strm, p);
                        strm.Close();
                        Config.Instance.LastDir = Path.GetDirectoryName(sFileDlg.FileName);
                        isnew = false;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Msg.ShowMessage(this, "Exception:" + e, "Save project error:", MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// Saves without asking, to where the project was last saved or loaded. For a database
        /// project ProjPath holds the scheme record id, which is parsed as an integer; the project
        /// is serialized into that record's File stream, and CommitFile runs only if that
        /// succeeded. For a file project ProjPath is opened with FileMode.Create, replacing the old
        /// content; an empty or bad path raises an exception that is reported and yields false.
        /// </summary>
        public bool SaverFast()
        {
            try
            {
                if (p.isDB)
                {
                    DbScheme ss = new DbScheme { Id = int.Parse(p.ProjPath), Dm = MainVar.localDM };
                    return SaverToBd(ss.File, p.ProjName) && ss.CommitFile();
                }

                Stream strm = new FileStream(p.ProjPath, FileMode.Create);
                if (strm != null)
                { 
                    BinaryFormatter formatter = new BinaryFormatter();

                    ProjEdit pe;
                    pe.dtEdit = DateTime.Now;
                    pe.userName = MainVar.UserInfo.userName;
                    p.editList.Add(pe);

                    formatter.Serialize(strm, p);
                    strm.Close();
                    
                    isnew = false;
                    return true;
                }
            }
            catch (Exception e)
            {
                Msg.ShowMessage(this, "Exception:" + e, "Save project error:", MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// Serializes the project into the given stream from its start, marks it as a database
        /// project and takes only the file-name part of name, so "dir\plant.scProj" gives ProjName
        /// "plant.scProj". The stream stays open with its position after the written data; storing
        /// it is left to the caller, as SaverFast does with CommitFile.
        /// </summary>
        public bool SaverToBd(MemoryStream stream, string name)
        {
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                BinaryFormatter formatter = new BinaryFormatter();

                ProjEdit pe;
                pe.dtEdit = DateTime.Now;
                pe.userName = MainVar.UserInfo.userName;
                p.editList.Add(pe);

                p.ProjName = Path.GetFileName(name);
                p.isDB = true;
                formatter.Serialize(stream, p);
                isnew = false;
                return true;
            }
            catch (Exception e)
            {
                Msg.ShowMessage(this, "Exception:" + e, "Save project error:", MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// Lets the user pick a project file, deserializes it through psSerializationBinder and
        /// replaces p with the result before filling the controls.
        /// </summary>
        public bool Loader()
        {
            try
            {
                Stream strm;
                OpenFileDialog oFileDlg = new OpenFileDialog();
                oFileDlg.InitialDirectory = Config.Instance.LastDir;
                oFileDlg.DefaultExt = "scProj";
                oFileDlg.Title = "Завантажити проект";
                oFileDlg.Filter = "Файли проектів (*.scProj)|*.scProj|Всі файли (*.*)|*.*";
                if (oFileDlg.ShowDialog() == DialogResult.OK)
                {
                    if ((strm = oFileDlg.OpenFile()) != null)
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Binder = new psSerializationBinder();
                        p = (ProjectData)formatter.Deserialize(strm);
                        strm.Close();
                        Config.Instance.LastDir = Path.GetDirectoryName(oFileDlg.FileName);
                        // p is replaced before edInfo.Text is set, so the TextChanged handler
                        // writes the same description into the newly loaded object rather than the
                        // old one.
                        edInfo.Text = p.ProjInfo;
                        // getStartSchemeDescr gives an empty name when the stored index is outside
                        // the list, so the box is simply cleared.
                        edStart.Text = p.getStartSchemeDescr().shName;
                        edList.Items.Clear();
                        foreach (SchemeDescr s in p.listScheme)
                        {
                            edList.Items.Add(s);
                        }
                        isnew = false;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Msg.ShowMessage(this, "Exception:" + e, "Load project error:", MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// Reads a project written by SaverToBd, rewinding the stream first, and turns every scheme
        /// into a database scheme with an id.
        /// </summary>
        public bool LoaderFromBd(MemoryStream stream)
        {
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new psSerializationBinder();
                p = (ProjectData)formatter.Deserialize(stream);
                edInfo.Text = p.ProjInfo;
                edStart.Text = p.getStartSchemeDescr().shName;
                edList.Items.Clear();
                // Reused for each item; all three fields are assigned before it is added, so no
                // value carries over from the previous entry.
                SchemeDescr sdd;
                foreach (SchemeDescr s in p.listScheme)
                {
                    sdd.shName = s.shName;
                    sdd.shPath = s.shPath;
                    sdd.shType = s.shType;
                    sdd.shType = 1;
                    // Entries added from disk have an empty shPath, so their id is looked up by
                    // scheme name: the name fills {0} with single quotes doubled, and the MainVar
                    // prefix and suffix fill {1} and {2}. An entry named a.shape found with id 17
                    // becomes type 1 with shPath "17". If the lookup returns an empty string the
                    // load stops with an exception, after p has been replaced and the list box
                    // holds only the entries before the failing one.
                    if (sdd.shPath == "")
                    {
                        sdd.shPath = dm.GetStringNE("select {1} idscheme from sc_scheme where schemename='{0}' {2}", (s.shName ?? "").Replace("'", "''"), MainVar.PrefixTop(1), MainVar.SuffixLimit(1));
                        if (sdd.shPath == "") throw new Exception("Схему не знайдено " + s.shName);
                    }
                    edList.Items.Add(sdd);
                }
                // Copies the converted items back into p.listScheme, so the loaded object also
                // holds the type 1 entries and their ids.
                refreshList();
                isnew = false;
                p.isDB = true;
                return true;
            }
            catch (Exception e)
            {
                Msg.ShowMessage(this, CommonResource.cError + ": " + e.Message, "Помилка завантаження проекту", MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// Loads from a given path without a dialog; a null or empty name returns false at once,
        /// and unlike the dialog version the last directory is not updated.
        /// </summary>
        public bool Loader(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return false;
            try
            {
                using (FileStream strm = new FileStream(fileName, FileMode.Open))
                {
                    if (strm != null)
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Binder = new psSerializationBinder();
                        p = (ProjectData)formatter.Deserialize(strm);
                        strm.Close();
                        edInfo.Text = p.ProjInfo;
                        edStart.Text = p.getStartSchemeDescr().shName;
                        edList.Items.Clear();
                        foreach (SchemeDescr s in p.listScheme)
                        {
                            edList.Items.Add(s);
                        }
                        isnew = false;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Msg.ShowMessage(this, "Exception:" + e, "Load project error:", MessageBoxIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// Keeps ProjInfo in step with every change of the box, so nothing needs copying before a
        /// save.
        /// </summary>
        private void edInfo_TextChanged(object sender, EventArgs e)
        {
            p.ProjInfo = edInfo.Text;
        }

        /// <summary>
        /// Disposes designer components only on an explicit dispose, then lets the base class
        /// release the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.projPan = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.btAddFromDB = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.edStart = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.kryptonLabel3 = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.btSetStart = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.btDelScheme = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.btAddFromDisk = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.kryptonLabel2 = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.edList = new System.Windows.Forms.ListBox();
            this.kryptonLabel1 = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.edInfo = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.projPan)).BeginInit();
            this.projPan.SuspendLayout();
            this.SuspendLayout();
            // 
            // projPan
            // 
            this.projPan.Controls.Add(this.btAddFromDB);
            this.projPan.Controls.Add(this.edStart);
            this.projPan.Controls.Add(this.kryptonLabel3);
            this.projPan.Controls.Add(this.btSetStart);
            this.projPan.Controls.Add(this.btDelScheme);
            this.projPan.Controls.Add(this.btAddFromDisk);
            this.projPan.Controls.Add(this.kryptonLabel2);
            this.projPan.Controls.Add(this.edList);
            this.projPan.Controls.Add(this.kryptonLabel1);
            this.projPan.Controls.Add(this.edInfo);
            this.projPan.Dock = System.Windows.Forms.DockStyle.Fill;
            this.projPan.Location = new System.Drawing.Point(0, 0);
            this.projPan.Name = "projPan";
            this.projPan.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.projPan.PanelBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.PanelClient;
            this.projPan.Size = new System.Drawing.Size(369, 263);
            this.projPan.TabIndex = 0;
            // 
            // btAddFromDB
            // 
            this.btAddFromDB.ButtonStyle = ComponentFactory.Krypton.Toolkit.ButtonStyle.Standalone;
            this.btAddFromDB.Location = new System.Drawing.Point(285, 87);
            this.btAddFromDB.Name = "btAddFromDB";
            this.btAddFromDB.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.btAddFromDB.Size = new System.Drawing.Size(34, 25);
            this.btAddFromDB.TabIndex = 3;
            this.btAddFromDB.Values.ExtraText = "";
            this.btAddFromDB.Values.Text = "";
            this.btAddFromDB.Values.Image = global::ARM.Properties.Resources.db_add16;
            this.btAddFromDB.Values.ImageStates.ImageCheckedNormal = null;
            this.btAddFromDB.Values.ImageStates.ImageCheckedPressed = null;
            this.btAddFromDB.Values.ImageStates.ImageCheckedTracking = null;
            this.btAddFromDB.Click += new System.EventHandler(this.btAddFromDB_Click);
            // 
            // edStart
            // 
            this.edStart.InputControlStyle = ComponentFactory.Krypton.Toolkit.InputControlStyle.Standalone;
            this.edStart.Location = new System.Drawing.Point(136, 198);
            this.edStart.Name = "edStart";
            this.edStart.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.edStart.ReadOnly = true;
            this.edStart.Size = new System.Drawing.Size(143, 21);
            this.edStart.TabIndex = 6;
            // 
            // kryptonLabel3
            // 
            this.kryptonLabel3.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalControl;
            this.kryptonLabel3.Location = new System.Drawing.Point(24, 200);
            this.kryptonLabel3.Name = "kryptonLabel3";
            this.kryptonLabel3.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.kryptonLabel3.Size = new System.Drawing.Size(97, 19);
            this.kryptonLabel3.TabIndex = 7;
            this.kryptonLabel3.Text = "Стартовая схема";
            this.kryptonLabel3.Values.ExtraText = "";
            this.kryptonLabel3.Values.Image = null;
            this.kryptonLabel3.Values.Text = "Стартовая схема";
            // 
            // btSetStart
            // 
            this.btSetStart.ButtonStyle = ComponentFactory.Krypton.Toolkit.ButtonStyle.Standalone;
            this.btSetStart.Location = new System.Drawing.Point(285, 165);
            this.btSetStart.Name = "btSetStart";
            this.btSetStart.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.btSetStart.Size = new System.Drawing.Size(34, 25);
            this.btSetStart.TabIndex = 5;
            this.btSetStart.Values.ExtraText = "";
            this.btSetStart.Values.Text = "";
            this.btSetStart.Values.Image = global::ARM.Properties.Resources.start_scheme16;
            this.btSetStart.Values.ImageStates.ImageCheckedNormal = null;
            this.btSetStart.Values.ImageStates.ImageCheckedPressed = null;
            this.btSetStart.Values.ImageStates.ImageCheckedTracking = null;
            this.btSetStart.Click += new System.EventHandler(this.btSetStart_Click);
            // 
            // btDelScheme
            // 
            this.btDelScheme.ButtonStyle = ComponentFactory.Krypton.Toolkit.ButtonStyle.Standalone;
            this.btDelScheme.Location = new System.Drawing.Point(285, 118);
            this.btDelScheme.Name = "btDelScheme";
            this.btDelScheme.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.btDelScheme.Size = new System.Drawing.Size(34, 25);
            this.btDelScheme.TabIndex = 4;
            this.btDelScheme.Values.ExtraText = "";
            this.btDelScheme.Values.Text = "";
            this.btDelScheme.Values.Image = global::ARM.Properties.Resources.delete16_2;
            this.btDelScheme.Values.ImageStates.ImageCheckedNormal = null;
            this.btDelScheme.Values.ImageStates.ImageCheckedPressed = null;
            this.btDelScheme.Values.ImageStates.ImageCheckedTracking = null;
            this.btDelScheme.Click += new System.EventHandler(this.btDelScheme_Click);
            // 
            // btAddFromDisk
            // 
            this.btAddFromDisk.ButtonStyle = ComponentFactory.Krypton.Toolkit.ButtonStyle.Standalone;
            this.btAddFromDisk.Location = new System.Drawing.Point(285, 56);
            this.btAddFromDisk.Name = "btAddFromDisk";
            this.btAddFromDisk.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.btAddFromDisk.Size = new System.Drawing.Size(34, 25);
            this.btAddFromDisk.TabIndex = 2;
            this.btAddFromDisk.Values.ExtraText = "";
            this.btAddFromDisk.Values.Text = "";
            this.btAddFromDisk.Values.Image = global::ARM.Properties.Resources.add_folder16;
            this.btAddFromDisk.Values.ImageStates.ImageCheckedNormal = null;
            this.btAddFromDisk.Values.ImageStates.ImageCheckedPressed = null;
            this.btAddFromDisk.Values.ImageStates.ImageCheckedTracking = null;
            this.btAddFromDisk.Click += new System.EventHandler(this.btAddScheme_Click);
            // 
            // kryptonLabel2
            // 
            this.kryptonLabel2.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalControl;
            this.kryptonLabel2.Location = new System.Drawing.Point(24, 56);
            this.kryptonLabel2.Name = "kryptonLabel2";
            this.kryptonLabel2.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.kryptonLabel2.Size = new System.Drawing.Size(74, 19);
            this.kryptonLabel2.TabIndex = 3;
            this.kryptonLabel2.Text = "Список схем";
            this.kryptonLabel2.Values.ExtraText = "";
            this.kryptonLabel2.Values.Image = null;
            this.kryptonLabel2.Values.Text = "Список схем";
            // 
            // edList
            // 
            this.edList.FormattingEnabled = true;
            this.edList.Location = new System.Drawing.Point(104, 56);
            this.edList.Name = "edList";
            this.edList.Size = new System.Drawing.Size(175, 134);
            this.edList.TabIndex = 1;
            // 
            // kryptonLabel1
            // 
            this.kryptonLabel1.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.NormalControl;
            this.kryptonLabel1.Location = new System.Drawing.Point(24, 30);
            this.kryptonLabel1.Name = "kryptonLabel1";
            this.kryptonLabel1.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.kryptonLabel1.Size = new System.Drawing.Size(61, 19);
            this.kryptonLabel1.TabIndex = 1;
            this.kryptonLabel1.Text = "Описание";
            this.kryptonLabel1.Values.ExtraText = "";
            this.kryptonLabel1.Values.Image = null;
            this.kryptonLabel1.Values.Text = "Описание";
            // 
            // edInfo
            // 
            this.edInfo.InputControlStyle = ComponentFactory.Krypton.Toolkit.InputControlStyle.Standalone;
            this.edInfo.Location = new System.Drawing.Point(104, 28);
            this.edInfo.Name = "edInfo";
            this.edInfo.PaletteMode = ComponentFactory.Krypton.Toolkit.PaletteMode.Global;
            this.edInfo.Size = new System.Drawing.Size(215, 21);
            this.edInfo.TabIndex = 0;
            this.edInfo.TextChanged += new System.EventHandler(this.edInfo_TextChanged);
            // 
            // psProject
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.projPan);
            this.Name = "psProject";
            this.Size = new System.Drawing.Size(369, 263);
            ((System.ComponentModel.ISupportInitialize)(this.projPan)).EndInit();
            this.projPan.ResumeLayout(false);
            this.projPan.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }

    /// <summary>
    /// One scheme entry of a project; ToString returns shName so the list box and edStart show the
    /// name, and it is serializable because lists of it are saved with the project.
    /// </summary>
    [Serializable]
    public struct SchemeDescr
    {
        public byte shType; // 0 файл, 1 из БД
        public string shName;
        public string shPath;       // путь или ид
        public override string ToString()   // переопределяем вывод
        {
            return shName;
        }
    }

    /// <summary>
    /// Everything stored in a project file or database record; BinaryFormatter writes all these
    /// fields, including the edit history.
    /// </summary>
    [Serializable]
    public class ProjectData
    {
        public string ProjName = "";
        public string ProjInfo = "";
        public List<SchemeDescr> listScheme; // список схем для проекта
        public int startSchemeIdx = -1;      // стартовая схема
        public List<ProjEdit> editList = new List<ProjEdit>();    // список редактирования
        public bool isDB = false;
        public string ProjPath = "";
        
        /// <summary>
        /// Returns the start entry, or an entry with empty name and path and type 0 when
        /// startSchemeIdx is -1 or past the end of the list.
        /// </summary>
        public SchemeDescr getStartSchemeDescr()
        {
            if (startSchemeIdx >= 0 && startSchemeIdx < listScheme.Count)
                return listScheme[startSchemeIdx];
            SchemeDescr sd;
            sd.shName = "";
            sd.shType = 0;
            sd.shPath = "";
            return sd;
        }

        /// <summary>
        /// Creating the list here gives a new project an empty scheme list, with startSchemeIdx at
        /// -1.
        /// </summary>
        public ProjectData()    // Конструктор
        {
            listScheme = new List<SchemeDescr>();
        }
    }
}
