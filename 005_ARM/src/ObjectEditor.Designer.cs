using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    partial class ObjectEditor
    {
        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region « Объявление переменных »
        /// <summary>
        /// Данные Windows Forms
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel;
        protected ToolStrip toolStrip;
        private ToolStripButton btLoad2;
        private ToolStripButton btSave;
        protected ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btDublicate;
        private ToolStripButton btCopy;
        private ToolStripButton btCut;
        private ToolStripButton btPaste;
        private ToolStripButton btDel;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton btUndo;
        private ToolStripButton btRedo;
        private ToolStripSeparator toolStripSeparator4;
        private TrackBar slZoom;
        private ToolStripSplitButton btGrid;
        private ToolStripMenuItem mnGridOff;
        private ToolStripMenuItem mnGrid;
        private ToolStripMenuItem toolStripMenuItem4;
        private ToolStripMenuItem toolStripMenuItem5;
        private ToolStripMenuItem toolStripMenuItem6;
        private ToolStripMenuItem toolStripMenuItem7;
        private ToolStripMenuItem toolStripMenuItem8;
        private ToolStripMenuItem toolStripMenuItem9;
        private ToolStripTextBox edGrid;
        protected ToolStripSeparator toolStripSeparator2;
        private ToolStripButton btGroup;
        private ToolStripButton btDelGroup;
        private ToolStripButton btBringToFront;
        private ToolStripButton btSendToBack;
        private ToolStripSplitButton btnSpacing;
        private ToolStripMenuItem btnSpacingHorizontal;
        private ToolStripMenuItem btnSpacingVertical;
        private ToolStripSplitButton btnAlign;
        private ToolStripMenuItem btnAlignLeft;
        private ToolStripMenuItem btnAlignCenter;
        private ToolStripMenuItem btnAlignRight;
        private ToolStripSeparator toolStripMenuItem17;
        private ToolStripMenuItem btnAlignTop;
        private ToolStripMenuItem btnAlignMiddle;
        private ToolStripMenuItem btnAlignBottom;
        private ToolStripButton btnRotateRight;
        private ToolStripButton btnRotateLeft;
        protected ToolStripSeparator toolStripSeparator5;
        private ToolStripButton btTestScheme;
        private ComponentFactory.Krypton.Toolkit.KryptonSplitContainer cont1;
        private ComponentFactory.Krypton.Toolkit.KryptonSplitContainer cont2;
        private SchemeControl schemeControl;
        private PropertyGrid propertyGrid;
        private ListView testListV;
        public MenuStrip mainMenu;
        private ToolStripMenuItem mnWork;
        private ToolStripMenuItem mnNew;
        private ToolStripMenuItem mnOpen;
        private ToolStripMenuItem mnSave;
        private ToolStripSeparator toolStripMenuItem15;
        private ToolStripMenuItem mnExport;
        private ToolStripMenuItem mnImport;
        private ToolStripSeparator toolStripMenuItem16;
        private ToolStripMenuItem mnTestScheme;
        private ToolStripSeparator toolStripMenuItem13;
        private ToolStripMenuItem mnExit;
        private ToolStripMenuItem mnEditMain;
        private ToolStripMenuItem mnDublicate;
        private ToolStripMenuItem mnCopy;
        private ToolStripMenuItem mnCut;
        private ToolStripMenuItem mnPaste;
        private ToolStripMenuItem mnDel;
        private ToolStripSeparator toolStripMenuItem11;
        private ToolStripMenuItem mnUndo;
        private ToolStripMenuItem mnRedo;
        private ToolStripSeparator toolStripMenuItem14;
        private ToolStripMenuItem mnGroup;
        private ToolStripMenuItem mnDelGroup;
        private ToolStripMenuItem mnBringToFront;
        private ToolStripMenuItem mnSendToBack;
        private ToolStripSeparator toolStripMenuItem18;
        private ToolStripMenuItem mnRotateRight;
        private ToolStripMenuItem mnRotateLeft;
        private ToolStripButton btNew;
        private Timer timSlider;
        #endregion

        #region « Инициализация компонентов »

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
            "test1",
            "452353",
            "453"}, 0);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("test2", 1);

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectEditor));
            this.kryptonPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.cont1 = new ComponentFactory.Krypton.Toolkit.KryptonSplitContainer();
            this.testListV = new System.Windows.Forms.ListView();
            this.cont2 = new ComponentFactory.Krypton.Toolkit.KryptonSplitContainer();
            this.schemeControl = new ARM.SchemeControl();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btNew = new System.Windows.Forms.ToolStripButton();
            this.btLoad2 = new System.Windows.Forms.ToolStripButton();
            this.btSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btDublicate = new System.Windows.Forms.ToolStripButton();
            this.btCopy = new System.Windows.Forms.ToolStripButton();
            this.btCut = new System.Windows.Forms.ToolStripButton();
            this.btPaste = new System.Windows.Forms.ToolStripButton();
            this.btDel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btUndo = new System.Windows.Forms.ToolStripButton();
            this.btRedo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.btGrid = new System.Windows.Forms.ToolStripSplitButton();
            this.mnGridOff = new System.Windows.Forms.ToolStripMenuItem();
            this.mnGrid = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
            this.edGrid = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btGroup = new System.Windows.Forms.ToolStripButton();
            this.btDelGroup = new System.Windows.Forms.ToolStripButton();
            this.btBringToFront = new System.Windows.Forms.ToolStripButton();
            this.btSendToBack = new System.Windows.Forms.ToolStripButton();
            this.btnSpacing = new System.Windows.Forms.ToolStripSplitButton();
            this.btnSpacingVertical = new System.Windows.Forms.ToolStripMenuItem();
            this.btnSpacingHorizontal = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAlign = new System.Windows.Forms.ToolStripSplitButton();
            this.btnAlignLeft = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAlignCenter = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAlignRight = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem17 = new System.Windows.Forms.ToolStripSeparator();
            this.btnAlignTop = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAlignMiddle = new System.Windows.Forms.ToolStripMenuItem();
            this.btnAlignBottom = new System.Windows.Forms.ToolStripMenuItem();
            this.btnRotateRight = new System.Windows.Forms.ToolStripButton();
            this.btnRotateLeft = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.btTestScheme = new System.Windows.Forms.ToolStripButton();
            this.slZoom = new System.Windows.Forms.TrackBar();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.mnWork = new System.Windows.Forms.ToolStripMenuItem();
            this.mnNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnSave = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem15 = new System.Windows.Forms.ToolStripSeparator();
            this.mnExport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnImport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem16 = new System.Windows.Forms.ToolStripSeparator();
            this.mnTestScheme = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem13 = new System.Windows.Forms.ToolStripSeparator();
            this.mnExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnEditMain = new System.Windows.Forms.ToolStripMenuItem();
            this.mnDublicate = new System.Windows.Forms.ToolStripMenuItem();
            this.mnCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnCut = new System.Windows.Forms.ToolStripMenuItem();
            this.mnPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.mnDel = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
            this.mnUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.mnRedo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem14 = new System.Windows.Forms.ToolStripSeparator();
            this.mnGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnDelGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnBringToFront = new System.Windows.Forms.ToolStripMenuItem();
            this.mnSendToBack = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem18 = new System.Windows.Forms.ToolStripSeparator();
            this.mnRotateRight = new System.Windows.Forms.ToolStripMenuItem();
            this.mnRotateLeft = new System.Windows.Forms.ToolStripMenuItem();
            this.timSlider = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).BeginInit();
            this.kryptonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cont1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cont1.Panel1)).BeginInit();
            this.cont1.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cont1.Panel2)).BeginInit();
            this.cont1.Panel2.SuspendLayout();
            this.cont1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cont2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cont2.Panel1)).BeginInit();
            this.cont2.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cont2.Panel2)).BeginInit();
            this.cont2.Panel2.SuspendLayout();
            this.cont2.SuspendLayout();
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.slZoom)).BeginInit();
            this.mainMenu.SuspendLayout();
            this.SuspendLayout();
            // kryptonPanel
            this.kryptonPanel.Controls.Add(this.cont1);
            this.kryptonPanel.Controls.Add(this.toolStrip);
            this.kryptonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel.Location = new System.Drawing.Point(0, 24);
            this.kryptonPanel.Name = "kryptonPanel";
            this.kryptonPanel.Size = new System.Drawing.Size(721, 386);
            this.kryptonPanel.TabIndex = 0;
            // cont1
            this.cont1.Cursor = System.Windows.Forms.Cursors.Default;
            this.cont1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cont1.Location = new System.Drawing.Point(0, 28);
            this.cont1.Name = "cont1";
            // cont1.Panel1
            this.cont1.Panel1.Controls.Add(this.testListV);
            // cont1.Panel2
            this.cont1.Panel2.Controls.Add(this.cont2);
            this.cont1.Size = new System.Drawing.Size(721, 358);
            this.cont1.SplitterDistance = 173;
            this.cont1.TabIndex = 13;
            // testListV
            this.testListV.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.testListV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.testListV.FullRowSelect = true;
            this.testListV.HideSelection = false;
            this.testListV.HotTracking = true;
            this.testListV.HoverSelection = true;
            listViewItem1.StateImageIndex = 0;
            listViewItem2.StateImageIndex = 0;
            this.testListV.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2});
            this.testListV.Location = new System.Drawing.Point(0, 0);
            this.testListV.MultiSelect = false;
            this.testListV.Name = "testListV";
            this.testListV.OwnerDraw = true;
            this.testListV.ShowItemToolTips = true;
            this.testListV.Size = new System.Drawing.Size(173, 358);
            this.testListV.TabIndex = 11;
            this.testListV.UseCompatibleStateImageBehavior = false;
            // cont2
            this.cont2.Cursor = System.Windows.Forms.Cursors.Default;
            this.cont2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cont2.Location = new System.Drawing.Point(0, 0);
            this.cont2.Name = "cont2";
            // cont2.Panel1
            this.cont2.Panel1.Controls.Add(this.schemeControl);
            // cont2.Panel2
            this.cont2.Panel2.Controls.Add(this.propertyGrid);
            this.cont2.Size = new System.Drawing.Size(543, 358);
            this.cont2.SplitterDistance = 357;
            this.cont2.TabIndex = 0;
            // schemeControl
            this.schemeControl.A4 = false;
            this.schemeControl.Active = false;
            this.schemeControl.AllowDrop = true;
            this.schemeControl.BackColor = System.Drawing.Color.White;
            this.schemeControl.BackGroundColor = System.Drawing.Color.White;
            this.schemeControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.schemeControl.CanResize = true;
            this.schemeControl.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.Default;
            this.schemeControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.schemeControl.dx = 0;
            this.schemeControl.dy = 0;
            this.schemeControl.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this.schemeControl.Frozen = false;
            this.schemeControl.gridSize = 5;
            this.schemeControl.HistoryDate = new System.DateTime(((long)(0)));
            this.schemeControl.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
            this.schemeControl.IsEmbedded = false;
            this.schemeControl.Location = new System.Drawing.Point(0, 0);
            this.schemeControl.Name = "schemeControl";
            this.schemeControl.RefreshInterval = 1000;
            this.schemeControl.SchemeName = "Схема 1";
            this.schemeControl.SchemeSize = new System.Drawing.Size(357, 358);
            this.schemeControl.SchemeType = eSchemeType.None;
            this.schemeControl.ShowDebug = false;
            this.schemeControl.ShowTransparant = true;
            this.schemeControl.Size = new System.Drawing.Size(357, 358);
            this.schemeControl.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            this.schemeControl.TabIndex = 1;
            this.schemeControl.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            this.schemeControl.Zoom = 1F;
            this.schemeControl.objectSelected += new ARM.ObjectSelected(this.OnObjectSelected);
            this.schemeControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.schemeControl_KeyDown);
            // propertyGrid
            this.propertyGrid.CategoryForeColor = System.Drawing.SystemColors.MenuText;
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.HelpBackColor = System.Drawing.SystemColors.ButtonFace;
            this.propertyGrid.HelpForeColor = System.Drawing.SystemColors.MenuText;
            this.propertyGrid.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
            this.propertyGrid.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(181, 358);
            this.propertyGrid.TabIndex = 4;
            // toolStrip
            this.toolStrip.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btNew,
            this.btLoad2,
            this.btSave,
            this.toolStripSeparator1,
            this.btDublicate,
            this.btCopy,
            this.btCut,
            this.btPaste,
            this.btDel,
            this.toolStripSeparator3,
            this.btUndo,
            this.btRedo,
            this.toolStripSeparator4,
            this.btGrid,
            this.toolStripSeparator2,
            this.btGroup,
            this.btDelGroup,
            this.btBringToFront,
            this.btSendToBack,
            this.btnSpacing,
            this.btnAlign,
            this.btnRotateRight,
            this.btnRotateLeft,
            this.toolStripSeparator5,
            this.btTestScheme});
            this.toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(721, 28);
            this.toolStrip.TabIndex = 12;
            this.toolStrip.Text = "toolStrip";
            // btNew
            this.btNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btNew.Image = global::ARM.Properties.Resources.new16;
            this.btNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btNew.Name = "btNew";
            this.btNew.Size = new System.Drawing.Size(23, 25);
            this.btNew.Text = "Створити";
            // btLoad2
            this.btLoad2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btLoad2.Image = global::ARM.Properties.Resources.open16;
            this.btLoad2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btLoad2.Name = "btLoad2";
            this.btLoad2.Size = new System.Drawing.Size(23, 25);
            this.btLoad2.Tag = "1";
            this.btLoad2.Text = "Відкрити";
            this.btLoad2.Click += new System.EventHandler(this.mnOpen_Click);
            // btSave
            this.btSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btSave.Image = global::ARM.Properties.Resources.save16;
            this.btSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btSave.Name = "btSave";
            this.btSave.Size = new System.Drawing.Size(23, 25);
            this.btSave.Tag = "1";
            this.btSave.Text = "Зберегти";
            this.btSave.Click += new System.EventHandler(this.mnSave_Click);
            // toolStripSeparator1
            this.toolStripSeparator1.AutoSize = false;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(20, 28);
            // btDublicate
            this.btDublicate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btDublicate.Enabled = false;
            this.btDublicate.Image = global::ARM.Properties.Resources.copy16;
            this.btDublicate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btDublicate.Name = "btDublicate";
            this.btDublicate.Size = new System.Drawing.Size(23, 25);
            this.btDublicate.Text = "Клонувати";
            // btCopy
            this.btCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btCopy.Enabled = false;
            this.btCopy.Image = global::ARM.Properties.Resources.copy16;
            this.btCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btCopy.Name = "btCopy";
            this.btCopy.Size = new System.Drawing.Size(23, 25);
            this.btCopy.Text = "Копіювати";
            // btCut
            this.btCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btCut.Enabled = false;
            this.btCut.Image = global::ARM.Properties.Resources.cut16;
            this.btCut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btCut.Name = "btCut";
            this.btCut.Size = new System.Drawing.Size(23, 25);
            this.btCut.Text = "Вирізати";
            this.btCut.Visible = false;
            // btPaste
            this.btPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btPaste.Enabled = false;
            this.btPaste.Image = global::ARM.Properties.Resources.paste16;
            this.btPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btPaste.Name = "btPaste";
            this.btPaste.Size = new System.Drawing.Size(23, 25);
            this.btPaste.Text = "Вставити";
            this.btPaste.Click += new System.EventHandler(this.mnPaste_Click);
            // btDel
            this.btDel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btDel.Enabled = false;
            this.btDel.Image = global::ARM.Properties.Resources.delete16;
            this.btDel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btDel.Name = "btDel";
            this.btDel.Size = new System.Drawing.Size(23, 25);
            this.btDel.Text = "Видалити";
            this.btDel.Click += new System.EventHandler(this.mnDel_Click);
            // toolStripSeparator3
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 28);
            // btUndo
            this.btUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btUndo.Enabled = false;
            this.btUndo.Image = global::ARM.Properties.Resources.undo16;
            this.btUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btUndo.Name = "btUndo";
            this.btUndo.Size = new System.Drawing.Size(23, 25);
            this.btUndo.Text = "Відмінити";
            this.btUndo.Click += new System.EventHandler(this.mnUndo_Click);
            // btRedo
            this.btRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btRedo.Enabled = false;
            this.btRedo.Image = global::ARM.Properties.Resources.redo16;
            this.btRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btRedo.Name = "btRedo";
            this.btRedo.Size = new System.Drawing.Size(23, 25);
            this.btRedo.Text = "Застосувати";
            this.btRedo.Click += new System.EventHandler(this.mnRedo_Click);
            // toolStripSeparator4
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 28);
            // btGrid
            this.btGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btGrid.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnGridOff,
            this.mnGrid,
            this.toolStripMenuItem4,
            this.toolStripMenuItem5,
            this.toolStripMenuItem6,
            this.toolStripMenuItem7,
            this.toolStripMenuItem8,
            this.toolStripMenuItem9,
            this.edGrid});
            this.btGrid.Image = ((System.Drawing.Image)(resources.GetObject("btGrid.Image")));
            this.btGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btGrid.Name = "btGrid";
            this.btGrid.Size = new System.Drawing.Size(51, 25);
            this.btGrid.Text = "Сітка";
            // mnGridOff
            this.mnGridOff.Name = "mnGridOff";
            this.mnGridOff.Size = new System.Drawing.Size(180, 22);
            this.mnGridOff.Text = "Відключити";
            this.mnGridOff.Click += new System.EventHandler(this.mnGridOff_Click);
            // mnGrid
            this.mnGrid.Name = "mnGrid";
            this.mnGrid.Size = new System.Drawing.Size(180, 22);
            this.mnGrid.Text = "3";
            this.mnGrid.Click += new System.EventHandler(this.mnGrid_Click);
            // toolStripMenuItem4
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuItem4.Text = "5";
            this.toolStripMenuItem4.Click += new System.EventHandler(this.mnGrid_Click);
            // toolStripMenuItem5
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuItem5.Text = "8";
            this.toolStripMenuItem5.Click += new System.EventHandler(this.mnGrid_Click);
            // toolStripMenuItem6
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuItem6.Text = "10";
            this.toolStripMenuItem6.Click += new System.EventHandler(this.mnGrid_Click);
            // toolStripMenuItem7
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuItem7.Text = "12";
            this.toolStripMenuItem7.Click += new System.EventHandler(this.mnGrid_Click);
            // toolStripMenuItem8
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuItem8.Text = "15";
            this.toolStripMenuItem8.Click += new System.EventHandler(this.mnGrid_Click);
            // toolStripMenuItem9
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Size = new System.Drawing.Size(180, 22);
            this.toolStripMenuItem9.Text = "20";
            this.toolStripMenuItem9.Click += new System.EventHandler(this.mnGrid_Click);
            // edGrid
            this.edGrid.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.edGrid.MaxLength = 4;
            this.edGrid.Name = "edGrid";
            this.edGrid.Size = new System.Drawing.Size(100, 23);
            this.edGrid.TextChanged += new System.EventHandler(this.edGrid_TextChanged);
            // toolStripSeparator2
            this.toolStripSeparator2.AutoSize = false;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(20, 28);
            // btGroup
            this.btGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btGroup.Enabled = false;
            this.btGroup.Image = global::ARM.Properties.Resources.sel_group16;
            this.btGroup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btGroup.Name = "btGroup";
            this.btGroup.Size = new System.Drawing.Size(23, 25);
            this.btGroup.Text = "Групувати";
            this.btGroup.Click += new System.EventHandler(this.mnGroup_Click);
            // btDelGroup
            this.btDelGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btDelGroup.Enabled = false;
            this.btDelGroup.Image = global::ARM.Properties.Resources.del_group16;
            this.btDelGroup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btDelGroup.Name = "btDelGroup";
            this.btDelGroup.Size = new System.Drawing.Size(23, 25);
            this.btDelGroup.Text = "Розгрупувати";
            this.btDelGroup.Click += new System.EventHandler(this.mnDelGroup_Click);
            // btBringToFront
            this.btBringToFront.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btBringToFront.Enabled = false;
            this.btBringToFront.Image = global::ARM.Properties.Resources.BringToFront;
            this.btBringToFront.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btBringToFront.Name = "btBringToFront";
            this.btBringToFront.Size = new System.Drawing.Size(23, 25);
            this.btBringToFront.Text = "На передній план";
            this.btBringToFront.Click += new System.EventHandler(this.mnBringToFront_Click);
            // btSendToBack
            this.btSendToBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btSendToBack.Enabled = false;
            this.btSendToBack.Image = global::ARM.Properties.Resources.SendToBack;
            this.btSendToBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btSendToBack.Name = "btSendToBack";
            this.btSendToBack.Size = new System.Drawing.Size(23, 25);
            this.btSendToBack.Text = "На задній план";
            this.btSendToBack.Click += new System.EventHandler(this.mnSendToBack_Click);
            // btnSpacing
            this.btnSpacing.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSpacing.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSpacingVertical,
            this.btnSpacingHorizontal});
            this.btnSpacing.Enabled = false;
            this.btnSpacing.Image = ((System.Drawing.Image)(resources.GetObject("btnSpacing.Image")));
            this.btnSpacing.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSpacing.Name = "btnSpacing";
            this.btnSpacing.Size = new System.Drawing.Size(32, 25);
            this.btnSpacing.Text = "Расположение";
            this.btnSpacing.ButtonClick += new System.EventHandler(this.btnSpacing_Click);
            // btnSpacingVertical
            this.btnSpacingVertical.Image = ((System.Drawing.Image)(resources.GetObject("btnSpacingVertical.Image")));
            this.btnSpacingVertical.Name = "btnSpacingVertical";
            this.btnSpacingVertical.Size = new System.Drawing.Size(223, 22);
            this.btnSpacingVertical.Tag = "1";
            this.btnSpacingVertical.Text = "Рівномірно по вертикалі";
            this.btnSpacingVertical.Click += new System.EventHandler(this.btnSpacing_Click);
            // btnSpacingHorizontal
            this.btnSpacingHorizontal.Image = ((System.Drawing.Image)(resources.GetObject("btnSpacingHorizontal.Image")));
            this.btnSpacingHorizontal.Name = "btnSpacingHorizontal";
            this.btnSpacingHorizontal.Size = new System.Drawing.Size(223, 22);
            this.btnSpacingHorizontal.Tag = "0";
            this.btnSpacingHorizontal.Text = "Рівномірно по горизонталі";
            this.btnSpacingHorizontal.Click += new System.EventHandler(this.btnSpacing_Click);
            // btnAlign
            this.btnAlign.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnAlign.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAlignLeft,
            this.btnAlignCenter,
            this.btnAlignRight,
            this.toolStripMenuItem17,
            this.btnAlignTop,
            this.btnAlignMiddle,
            this.btnAlignBottom});
            this.btnAlign.Enabled = false;
            this.btnAlign.Image = ((System.Drawing.Image)(resources.GetObject("btnAlign.Image")));
            this.btnAlign.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAlign.Name = "btnAlign";
            this.btnAlign.Size = new System.Drawing.Size(32, 25);
            this.btnAlign.Text = "Выравнивание";
            this.btnAlign.ButtonClick += new System.EventHandler(this.btnAlign_Click);
            // btnAlignLeft
            this.btnAlignLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignLeft.Image")));
            this.btnAlignLeft.Name = "btnAlignLeft";
            this.btnAlignLeft.Size = new System.Drawing.Size(185, 22);
            this.btnAlignLeft.Tag = "0";
            this.btnAlignLeft.Text = "По лівому краю";
            this.btnAlignLeft.Click += new System.EventHandler(this.btnAlign_Click);
            // btnAlignCenter
            this.btnAlignCenter.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignCenter.Image")));
            this.btnAlignCenter.Name = "btnAlignCenter";
            this.btnAlignCenter.Size = new System.Drawing.Size(185, 22);
            this.btnAlignCenter.Tag = "1";
            this.btnAlignCenter.Text = "По центру";
            this.btnAlignCenter.Click += new System.EventHandler(this.btnAlign_Click);
            // btnAlignRight
            this.btnAlignRight.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignRight.Image")));
            this.btnAlignRight.Name = "btnAlignRight";
            this.btnAlignRight.Size = new System.Drawing.Size(185, 22);
            this.btnAlignRight.Tag = "2";
            this.btnAlignRight.Text = "По правому краю";
            this.btnAlignRight.Click += new System.EventHandler(this.btnAlign_Click);
            // toolStripMenuItem17
            this.toolStripMenuItem17.Name = "toolStripMenuItem17";
            this.toolStripMenuItem17.Size = new System.Drawing.Size(182, 6);
            // btnAlignTop
            this.btnAlignTop.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignTop.Image")));
            this.btnAlignTop.Name = "btnAlignTop";
            this.btnAlignTop.Size = new System.Drawing.Size(185, 22);
            this.btnAlignTop.Tag = "3";
            this.btnAlignTop.Text = "По верхньому краю";
            this.btnAlignTop.Click += new System.EventHandler(this.btnAlign_Click);
            // btnAlignMiddle
            this.btnAlignMiddle.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignMiddle.Image")));
            this.btnAlignMiddle.Name = "btnAlignMiddle";
            this.btnAlignMiddle.Size = new System.Drawing.Size(185, 22);
            this.btnAlignMiddle.Tag = "4";
            this.btnAlignMiddle.Text = "Посередині";
            this.btnAlignMiddle.Click += new System.EventHandler(this.btnAlign_Click);
            // btnAlignBottom
            this.btnAlignBottom.Image = ((System.Drawing.Image)(resources.GetObject("btnAlignBottom.Image")));
            this.btnAlignBottom.Name = "btnAlignBottom";
            this.btnAlignBottom.Size = new System.Drawing.Size(185, 22);
            this.btnAlignBottom.Tag = "5";
            this.btnAlignBottom.Text = "По нижньому краю";
            this.btnAlignBottom.Click += new System.EventHandler(this.btnAlign_Click);
            // btnRotateRight
            this.btnRotateRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRotateRight.Enabled = false;
            this.btnRotateRight.Image = ((System.Drawing.Image)(resources.GetObject("btnRotateRight.Image")));
            this.btnRotateRight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRotateRight.Name = "btnRotateRight";
            this.btnRotateRight.Size = new System.Drawing.Size(23, 25);
            this.btnRotateRight.Text = "Повернути за годинниковою стрілкою";
            this.btnRotateRight.Click += new System.EventHandler(this.mnRotateRight_Click);
            // btnRotateLeft
            this.btnRotateLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRotateLeft.Enabled = false;
            this.btnRotateLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnRotateLeft.Image")));
            this.btnRotateLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRotateLeft.Name = "btnRotateLeft";
            this.btnRotateLeft.Size = new System.Drawing.Size(23, 25);
            this.btnRotateLeft.Text = "Повернути проти годинникової стрілки";
            this.btnRotateLeft.Click += new System.EventHandler(this.mnRotateLeft_Click);
            // toolStripSeparator5
            this.toolStripSeparator5.AutoSize = false;
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(20, 28);
            this.toolStripSeparator5.Visible = false;
            // btTestScheme
            this.btTestScheme.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btTestScheme.Image = global::ARM.Properties.Resources.setting16;
            this.btTestScheme.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btTestScheme.Name = "btTestScheme";
            this.btTestScheme.Size = new System.Drawing.Size(23, 25);
            this.btTestScheme.Text = "Тестування";
            this.btTestScheme.Click += new System.EventHandler(this.btTestScheme_Click);
            // slZoom
            this.slZoom.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.slZoom.Location = new System.Drawing.Point(0, 0);
            this.slZoom.Name = "slZoom";
            this.slZoom.Size = new System.Drawing.Size(140, 45);
            this.slZoom.TabIndex = 0;
            // mainMenu
            this.mainMenu.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnWork,
            this.mnEditMain});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(721, 24);
            this.mainMenu.TabIndex = 20;
            this.mainMenu.Text = "MenuStrip";
            // mnWork
            this.mnWork.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnNew,
            this.mnOpen,
            this.mnSave,
            this.toolStripMenuItem15,
            this.mnExport,
            this.mnImport,
            this.toolStripMenuItem16,
            this.mnTestScheme,
            this.toolStripMenuItem13,
            this.mnExit});
            this.mnWork.Name = "mnWork";
            this.mnWork.Size = new System.Drawing.Size(48, 20);
            this.mnWork.Text = "&Файл";
            // mnNew
            this.mnNew.Image = global::ARM.Properties.Resources.new16;
            this.mnNew.Name = "mnNew";
            this.mnNew.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.mnNew.Size = new System.Drawing.Size(180, 22);
            this.mnNew.Text = "Створити";
            // mnOpen
            this.mnOpen.Image = global::ARM.Properties.Resources.open16;
            this.mnOpen.Name = "mnOpen";
            this.mnOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.mnOpen.Size = new System.Drawing.Size(180, 22);
            this.mnOpen.Text = "Відкрити";
            this.mnOpen.Click += new System.EventHandler(this.mnOpen_Click);
            // mnSave
            this.mnSave.Image = global::ARM.Properties.Resources.save16;
            this.mnSave.Name = "mnSave";
            this.mnSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.mnSave.Size = new System.Drawing.Size(180, 22);
            this.mnSave.Tag = "1";
            this.mnSave.Text = "Зберегти";
            this.mnSave.Click += new System.EventHandler(this.mnSave_Click);
            // toolStripMenuItem15
            this.toolStripMenuItem15.Name = "toolStripMenuItem15";
            this.toolStripMenuItem15.Size = new System.Drawing.Size(177, 6);
            // mnExport
            this.mnExport.Image = global::ARM.Properties.Resources.export16;
            this.mnExport.Name = "mnExport";
            this.mnExport.Size = new System.Drawing.Size(180, 22);
            this.mnExport.Text = "Експорт";
            // mnImport
            this.mnImport.Image = global::ARM.Properties.Resources.import16;
            this.mnImport.Name = "mnImport";
            this.mnImport.Size = new System.Drawing.Size(180, 22);
            this.mnImport.Text = "Імпорт";
            // toolStripMenuItem16
            this.toolStripMenuItem16.Name = "toolStripMenuItem16";
            this.toolStripMenuItem16.Size = new System.Drawing.Size(177, 6);
            // mnTestScheme
            this.mnTestScheme.Image = global::ARM.Properties.Resources.setting16;
            this.mnTestScheme.Name = "mnTestScheme";
            this.mnTestScheme.Size = new System.Drawing.Size(180, 22);
            this.mnTestScheme.Text = "Тестування";
            // toolStripMenuItem13
            this.toolStripMenuItem13.Name = "toolStripMenuItem13";
            this.toolStripMenuItem13.Size = new System.Drawing.Size(177, 6);
            // mnExit
            this.mnExit.Image = ((System.Drawing.Image)(resources.GetObject("mnExit.Image")));
            this.mnExit.Name = "mnExit";
            this.mnExit.Size = new System.Drawing.Size(180, 22);
            this.mnExit.Text = "Вихід";
            // mnEditMain
            this.mnEditMain.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnDublicate,
            this.mnCopy,
            this.mnCut,
            this.mnPaste,
            this.mnDel,
            this.toolStripMenuItem11,
            this.mnUndo,
            this.mnRedo,
            this.toolStripMenuItem14,
            this.mnGroup,
            this.mnDelGroup,
            this.mnBringToFront,
            this.mnSendToBack,
            this.toolStripMenuItem18,
            this.mnRotateRight,
            this.mnRotateLeft});
            this.mnEditMain.Name = "mnEditMain";
            this.mnEditMain.Size = new System.Drawing.Size(87, 20);
            this.mnEditMain.Text = "Р&едагування";
            // mnDublicate
            this.mnDublicate.Enabled = false;
            this.mnDublicate.Image = global::ARM.Properties.Resources.copy16;
            this.mnDublicate.Name = "mnDublicate";
            this.mnDublicate.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.mnDublicate.Size = new System.Drawing.Size(198, 22);
            this.mnDublicate.Text = "Клонувати";
            this.mnDublicate.Click += new System.EventHandler(this.mnDublicate_Click);
            // mnCopy
            this.mnCopy.Enabled = false;
            this.mnCopy.Image = global::ARM.Properties.Resources.copy16;
            this.mnCopy.Name = "mnCopy";
            this.mnCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.mnCopy.Size = new System.Drawing.Size(198, 22);
            this.mnCopy.Text = "Копіювати";
            this.mnCopy.Click += new System.EventHandler(this.mnCopy_Click);
            // mnCut
            this.mnCut.Enabled = false;
            this.mnCut.Image = global::ARM.Properties.Resources.cut16;
            this.mnCut.Name = "mnCut";
            this.mnCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.mnCut.Size = new System.Drawing.Size(198, 22);
            this.mnCut.Text = "Вирізати";
            this.mnCut.Visible = false;
            // mnPaste
            this.mnPaste.Enabled = false;
            this.mnPaste.Image = global::ARM.Properties.Resources.paste16;
            this.mnPaste.Name = "mnPaste";
            this.mnPaste.ShortcutKeyDisplayString = "Ctrl+V";
            this.mnPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.mnPaste.Size = new System.Drawing.Size(198, 22);
            this.mnPaste.Text = "Вставити";
            this.mnPaste.Click += new System.EventHandler(this.mnPaste_Click);
            // mnDel
            this.mnDel.Enabled = false;
            this.mnDel.Image = global::ARM.Properties.Resources.delete16;
            this.mnDel.Name = "mnDel";
            this.mnDel.ShortcutKeyDisplayString = "Del";
            this.mnDel.Size = new System.Drawing.Size(198, 22);
            this.mnDel.Text = "Видалити";
            this.mnDel.Click += new System.EventHandler(this.mnDel_Click);
            // toolStripMenuItem11
            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            this.toolStripMenuItem11.Size = new System.Drawing.Size(195, 6);
            // mnUndo
            this.mnUndo.Enabled = false;
            this.mnUndo.Image = global::ARM.Properties.Resources.undo16;
            this.mnUndo.Name = "mnUndo";
            this.mnUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.mnUndo.Size = new System.Drawing.Size(198, 22);
            this.mnUndo.Text = "Відмінити";
            this.mnUndo.Click += new System.EventHandler(this.mnUndo_Click);
            // mnRedo
            this.mnRedo.Enabled = false;
            this.mnRedo.Image = global::ARM.Properties.Resources.redo16;
            this.mnRedo.Name = "mnRedo";
            this.mnRedo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            this.mnRedo.Size = new System.Drawing.Size(198, 22);
            this.mnRedo.Text = "Застосувати";
            this.mnRedo.Click += new System.EventHandler(this.mnRedo_Click);
            // toolStripMenuItem14
            this.toolStripMenuItem14.Name = "toolStripMenuItem14";
            this.toolStripMenuItem14.Size = new System.Drawing.Size(195, 6);
            // mnGroup
            this.mnGroup.Enabled = false;
            this.mnGroup.Image = global::ARM.Properties.Resources.sel_group16;
            this.mnGroup.Name = "mnGroup";
            this.mnGroup.Size = new System.Drawing.Size(198, 22);
            this.mnGroup.Text = "Групувати";
            this.mnGroup.Click += new System.EventHandler(this.mnGroup_Click);
            // mnDelGroup
            this.mnDelGroup.Enabled = false;
            this.mnDelGroup.Image = global::ARM.Properties.Resources.del_group16;
            this.mnDelGroup.Name = "mnDelGroup";
            this.mnDelGroup.Size = new System.Drawing.Size(198, 22);
            this.mnDelGroup.Text = "Розгрупувати";
            this.mnDelGroup.Click += new System.EventHandler(this.mnDelGroup_Click);
            // mnBringToFront
            this.mnBringToFront.Enabled = false;
            this.mnBringToFront.Image = global::ARM.Properties.Resources.BringToFront;
            this.mnBringToFront.Name = "mnBringToFront";
            this.mnBringToFront.Size = new System.Drawing.Size(198, 22);
            this.mnBringToFront.Text = "На передній план";
            this.mnBringToFront.Click += new System.EventHandler(this.mnBringToFront_Click);
            // mnSendToBack
            this.mnSendToBack.Enabled = false;
            this.mnSendToBack.Image = global::ARM.Properties.Resources.SendToBack;
            this.mnSendToBack.Name = "mnSendToBack";
            this.mnSendToBack.Size = new System.Drawing.Size(198, 22);
            this.mnSendToBack.Text = "На задній план";
            this.mnSendToBack.Click += new System.EventHandler(this.mnSendToBack_Click);
            // toolStripMenuItem18
            this.toolStripMenuItem18.Name = "toolStripMenuItem18";
            this.toolStripMenuItem18.Size = new System.Drawing.Size(195, 6);
            // mnRotateRight
            this.mnRotateRight.Enabled = false;
            this.mnRotateRight.Name = "mnRotateRight";
            this.mnRotateRight.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
            this.mnRotateRight.Size = new System.Drawing.Size(198, 22);
            this.mnRotateRight.Text = "Повернути +90";
            this.mnRotateRight.Click += new System.EventHandler(this.mnRotateRight_Click);
            // mnRotateLeft
            this.mnRotateLeft.Enabled = false;
            this.mnRotateLeft.Name = "mnRotateLeft";
            this.mnRotateLeft.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L)));
            this.mnRotateLeft.Size = new System.Drawing.Size(198, 22);
            this.mnRotateLeft.Text = "Повернути -90";
            this.mnRotateLeft.Click += new System.EventHandler(this.mnRotateLeft_Click);
            // timSlider
            this.timSlider.Interval = 500;
            this.timSlider.Tick += new System.EventHandler(this.timSlider_Tick);
            // ObjectEditor
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(721, 410);
            this.Controls.Add(this.kryptonPanel);
            this.Controls.Add(this.mainMenu);
            this.Name = "ObjectEditor";
            this.Text = "Редактор користувацького об'єкту";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ObjectEditor_FormClosed);
            this.Load += new System.EventHandler(this.ObjectEditor_Load);
            this.Shown += new System.EventHandler(this.ObjectEditor_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).EndInit();
            this.kryptonPanel.ResumeLayout(false);
            this.kryptonPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cont1.Panel1)).EndInit();
            this.cont1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cont1.Panel2)).EndInit();
            this.cont1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cont1)).EndInit();
            this.cont1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cont2.Panel1)).EndInit();
            this.cont2.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cont2.Panel2)).EndInit();
            this.cont2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cont2)).EndInit();
            this.cont2.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.slZoom)).EndInit();
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
