using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Navigator;
using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    partial class AccZvitBForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// A grid of the report: header grids show only their column headers, data grids only rows.
        /// </summary>
        private static DataGridView NewGrid(string name, bool header, params string[] cols)
        {
            DataGridView g = new DataGridView
            {
                Name = name, AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false,
                ColumnHeadersVisible = header, Dock = header ? DockStyle.Top : DockStyle.Fill, BackgroundColor = SystemColors.Window,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing, ColumnHeadersHeight = 40,
                ScrollBars = header ? ScrollBars.None : ScrollBars.Both
            };
            if (header) g.Height = 41;
            for (int i = 0; i + 1 < cols.Length; i += 2)
                g.Columns.Add(new DataGridViewTextBoxColumn { Name = cols[i], HeaderText = cols[i + 1], Width = 90, SortMode = DataGridViewColumnSortMode.NotSortable });
            return g;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.split = new KryptonSplitContainer();
            this.Tree = new ARM.TreeControl();
            this.sortBtn = new ARM.Common.SortButton();
            this.pmTree = new ContextMenuStrip(this.components);
            this.pmnCut = new ToolStripMenuItem();
            this.pmnPaste = new ToolStripMenuItem();
            this.mnRefresh = new ToolStripMenuItem();
            this.panTop = new KryptonPanel();
            this.cbTypeDt = new KryptonComboBox();
            this.dtBeg = new KryptonDateTimePicker();
            this.dtEnd = new KryptonDateTimePicker();
            this.lblDeep = new KryptonLabel();
            this.txtDeep = new KryptonTextBox();
            this.lblDeep2 = new KryptonLabel();
            this.txtDeep2 = new KryptonTextBox();
            this.cbDetail = new KryptonCheckBox();
            this.btRefresh = new KryptonButton();
            this.btExcel = new KryptonButton();
            this.TCZ = new KryptonNavigator();
            this.tabZvitB = new KryptonPage();
            this.tabZvitI = new KryptonPage();
            this.tabZvitP = new KryptonPage();
            this.tabZvitND = new KryptonPage();
            this.panND = new Panel();
            this.panNDItog = new Panel();
            this.grdZH = NewGrid("grdZH", true, "col01", "", "col02", "", "col03", "", "col04", "", "col05", "",
                "col06", "Показ", "col07", "", "col08", "", "col09", "", "col10", "", "col11", "Небаланс", "col12", "", "col13", "", "col14", "");
            this.grdZH2 = NewGrid("grdZH2", true, "col01", "ПС", "col02", "Лінія 0,4 кВ", "col03", "КТП", "col04", "Схема", "col05", "№ лічильника",
                "col06", "", "col07", "", "col08", "Коеф.", "col09", "Спожито", "col10", "Розрах. відпуск", "col11", "%", "col12", "кВт*год",
                "col13", "Примітка", "col14", "Власник");
            this.grdZ = NewGrid("grdZ", false, "col101", "", "col102", "", "col103", "", "col104", "", "col105", "", "col106", "", "col107", "",
                "col108", "", "col109", "", "col110", "", "col111", "", "col112", "", "col113", "", "col114", "");
            this.grdInputH = NewGrid("grdInputH", true, "colI01", "");
            this.grdInputH2 = NewGrid("grdInputH2", true, "colI01", "");
            this.grdInputH3 = NewGrid("grdInputH3", true, "colI01", "");
            this.grdInput = NewGrid("grdInput", false, "colI101", "");
            this.grdPH = NewGrid("grdPH", true, "colP01", "");
            this.grdPH2 = NewGrid("grdPH2", true, "colP01", "");
            this.grdP = NewGrid("grdP", false, "colP101", "");
            this.grdND = NewGrid("grdND", false, "colND1", "РЕМ", "colND2", "Точок обліку", "colND3", "Без даних", "colND4", "%");
            this.grdND.ColumnHeadersVisible = true;
            this.grdND2 = NewGrid("grdND2", false, "colREM22", "РЕМ", "colPS2", "ПС", "colKTP2", "КТП", "colFider2", "Фідер");
            this.grdND2.ColumnHeadersVisible = true;
            this.split.Panel1.SuspendLayout();
            this.split.Panel2.SuspendLayout();
            this.SuspendLayout();
            //
            // pmTree
            //
            this.pmnCut.Text = "Вирізати";
            this.pmnCut.Click += new System.EventHandler(this.pmnCut_Click);
            this.pmnPaste.Text = "Вставити";
            this.pmnPaste.Click += new System.EventHandler(this.pmnPaste_Click);
            this.mnRefresh.Text = "Оновити";
            this.mnRefresh.Click += new System.EventHandler(this.mnRefresh_Click);
            this.pmTree.Items.AddRange(new ToolStripItem[] { this.pmnCut, this.pmnPaste, this.mnRefresh });
            //
            // Tree
            //
            this.Tree.Dock = DockStyle.Fill;
            this.Tree.Name = "Tree";
            this.Tree.ShowFilter = false;
            this.Tree.Type = ARM.TreeControl.eTreeType.ConfTree;
            this.Tree.AfterSelect += new System.EventHandler(this.Tree_AfterSelect);
            this.sortBtn.Dock = DockStyle.Top;
            this.sortBtn.Name = "sortBtn";
            this.sortBtn.Size = new Size(26, 22);
            this.sortBtn.SortOrder = ARM.TreeSortOrder.Number;
            this.sortBtn.BtnSortClickEvent += new System.EventHandler(this.sortBtn_BtnSortClickEvent);
            this.split.Panel1.Controls.Add(this.Tree);
            this.split.Panel1.Controls.Add(this.sortBtn);
            //
            // panTop
            //
            this.panTop.Dock = DockStyle.Top;
            this.panTop.Height = 36;
            this.cbTypeDt.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbTypeDt.Items.AddRange(new object[] { "Місяць", "Період" });
            this.cbTypeDt.SetBounds(6, 6, 90, 23);
            this.cbTypeDt.SelectedIndexChanged += new System.EventHandler(this.cbTypeDt_SelectedIndexChanged);
            this.dtBeg.SetBounds(100, 6, 110, 23);
            this.dtBeg.Format = DateTimePickerFormat.Short;
            this.dtBeg.ValueChanged += new System.EventHandler(this.cbTypeDt_SelectedIndexChanged);
            this.dtEnd.SetBounds(214, 6, 110, 23);
            this.dtEnd.Format = DateTimePickerFormat.Short;
            this.lblDeep.Text = "Глибина, діб";
            this.lblDeep.SetBounds(330, 9, 85, 20);
            this.txtDeep.SetBounds(416, 6, 34, 23);
            this.txtDeep.Text = "0";
            this.lblDeep2.Text = "/";
            this.lblDeep2.SetBounds(452, 9, 12, 20);
            this.txtDeep2.SetBounds(466, 6, 34, 23);
            this.txtDeep2.Text = "0";
            this.cbDetail.Text = "Детально";
            this.cbDetail.SetBounds(506, 8, 90, 20);
            this.cbDetail.CheckedChanged += new System.EventHandler(this.btRefresh_Click);
            this.btRefresh.Text = "Сформувати";
            this.btRefresh.SetBounds(600, 4, 100, 27);
            this.btRefresh.Click += new System.EventHandler(this.btRefresh_Click);
            this.btExcel.Text = "Excel";
            this.btExcel.SetBounds(704, 4, 70, 27);
            this.btExcel.Enabled = false;
            this.btExcel.Click += new System.EventHandler(this.btExcel_Click);
            this.panTop.Controls.AddRange(new Control[] { this.cbTypeDt, this.dtBeg, this.dtEnd, this.lblDeep, this.txtDeep, this.lblDeep2, this.txtDeep2, this.cbDetail, this.btRefresh, this.btExcel });
            //
            // TCZ and its pages
            //
            this.TCZ.Dock = DockStyle.Fill;
            this.TCZ.Name = "TCZ";
            this.tabZvitB.Text = "Баланс 0,4 кВ";
            this.tabZvitB.Controls.Add(this.grdZ);
            this.tabZvitB.Controls.Add(this.grdZH2);
            this.tabZvitB.Controls.Add(this.grdZH);
            this.tabZvitI.Text = "Вхід";
            this.tabZvitI.Controls.Add(this.grdInput);
            this.tabZvitI.Controls.Add(this.grdInputH3);
            this.tabZvitI.Controls.Add(this.grdInputH2);
            this.tabZvitI.Controls.Add(this.grdInputH);
            this.tabZvitP.Text = "Заповнення";
            this.tabZvitP.Controls.Add(this.grdP);
            this.tabZvitP.Controls.Add(this.grdPH2);
            this.tabZvitP.Controls.Add(this.grdPH);
            this.tabZvitND.Text = "Немає даних";
            this.panND.Controls.Add(this.grdND2);
            this.panNDItog.Controls.Add(this.grdND);
            this.panND.Visible = false;
            this.panNDItog.Dock = DockStyle.Fill;
            this.tabZvitND.Controls.Add(this.panND);
            this.tabZvitND.Controls.Add(this.panNDItog);
            this.TCZ.Pages.AddRange(new KryptonPage[] { this.tabZvitB, this.tabZvitI, this.tabZvitP, this.tabZvitND });
            this.TCZ.SelectedPageChanged += new System.EventHandler(this.TCZ_SelectedPageChanged);
            this.split.Panel2.Controls.Add(this.TCZ);
            this.split.Panel2.Controls.Add(this.panTop);
            //
            // split
            //
            this.split.Dock = DockStyle.Fill;
            this.split.Size = new Size(1100, 640);
            this.split.FixedPanel = FixedPanel.Panel1;
            this.split.SplitterDistance = 260;
            //
            // AccZvitBForm
            //
            this.ClientSize = new Size(1100, 640);
            this.Controls.Add(this.split);
            this.Name = "AccZvitBForm";
            this.Text = "Баланс 0,4 кВ";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.AccZvitBForm_Load);
            this.split.Panel1.ResumeLayout(false);
            this.split.Panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private KryptonSplitContainer split;
        private ARM.TreeControl Tree;
        private ARM.Common.SortButton sortBtn;
        private ContextMenuStrip pmTree;
        private ToolStripMenuItem pmnCut, pmnPaste, mnRefresh;
        private KryptonPanel panTop;
        private KryptonComboBox cbTypeDt;
        private KryptonDateTimePicker dtBeg, dtEnd;
        private KryptonLabel lblDeep, lblDeep2;
        private KryptonTextBox txtDeep, txtDeep2;
        private KryptonCheckBox cbDetail;
        private KryptonButton btRefresh, btExcel;
        private KryptonNavigator TCZ;
        private KryptonPage tabZvitB, tabZvitI, tabZvitP, tabZvitND;
        private Panel panND, panNDItog;
        private DataGridView grdZH, grdZH2, grdZ, grdInputH, grdInputH2, grdInputH3, grdInput, grdPH, grdPH2, grdP, grdND, grdND2;
    }
}
