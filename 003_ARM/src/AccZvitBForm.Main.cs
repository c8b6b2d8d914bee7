using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ARM.Properties;

namespace ARM
{
    /// <summary>
    /// Balance of the 0.4 kV network: the configuration tree on the left, the reports on the
    /// pages of TCZ (balance per line, input, fill, points without today's data).
    /// </summary>
    public partial class AccZvitBForm : Form
    {
        private DM TreeDM;
        private readonly DataSet ds = new DataSet();
        private DoWait waitForm;
        private ConfTreeNode curNode;
        private ConfTreeNode cutNode;
        private readonly List<ConfTreeNode> delNodes = new List<ConfTreeNode>();
        // Tree node type of a transformer substation's bus (the level under a 0.4 kV line).
        private readonly string nodeKTP = "SHINA_KTP";

        public AccZvitBForm()
        {
            InitializeComponent();
            // The header grids above grdZ scroll with it.
            grdZ.Scroll += (s, e) => grdZH.HorizontalScrollingOffset = grdZH2.HorizontalScrollingOffset = grdZ.HorizontalScrollingOffset;
        }

        private void AccZvitBForm_Load(object sender, EventArgs e)
        {
            TreeDM = new DM();
            cbTypeDt.SelectedIndex = 0;
            if (MainVar.ilConfTree == null)
            {
                MainVar.ilConfTree = new imListControl().ilConfTree;
                TreeDM.LoadTreeImg(MainVar.ilConfTree);
            }
            Tree.SchemeTree.ImageList = MainVar.ilConfTree;
            Tree.SchemeTree.ContextMenuStrip = pmTree;
            Tree.UseMultiSelect = true;
            Tree.TreeDM = TreeDM;
            Tree.sortBtn = sortBtn;
            Tree.Param.dm = TreeDM;
            Tree.Param.pMenu = pmTree;
            Tree.Param.eType = 1;
            Tree.Param.useLink = true;
            sortBtn_BtnSortClickEvent(null, null);
        }

        private void btRefresh_Click(object sender, EventArgs e)
        {
            if (TCZ.SelectedPage == tabZvitB)
                RefreshGrid();
            else if (TCZ.SelectedPage == tabZvitND)
            {
                if (cbDetail.Checked)
                    RefreshGridNoDataDetail();
                else
                    RefreshGridNoData();
            }
            RefreshMenu();
        }

        private void TCZ_SelectedPageChanged(object sender, EventArgs e)
        {
            RefreshMenu();
        }

        // A month report covers the whole month of the start date; a period is free.
        private void cbTypeDt_SelectedIndexChanged(object sender, EventArgs e)
        {
            dtEnd.Enabled = cbTypeDt.SelectedIndex != 0;
            if (cbTypeDt.SelectedIndex == 0)
            {
                DateTime d = new DateTime(dtBeg.Value.Year, dtBeg.Value.Month, 1);
                if (dtBeg.Value != d)
                    dtBeg.Value = d;
                dtEnd.Value = d.AddMonths(1).AddDays(-1);
            }
        }

        /// <summary>
        /// The node of the given type (OBJECT when empty) at or above node. A node above that level
        /// stands for itself, so the report covers every such node under it.
        /// </summary>
        private ConfTreeNode GetResOBJNode(ConfTreeNode node, string nodeType)
        {
            string t = nodeType == "" ? "OBJECT" : nodeType;
            for (ConfTreeNode n = node; n != null; n = n.Parent as ConfTreeNode)
            {
                if (n.TypeDenom == t)
                    return n;
            }
            return node;
        }

        /// <summary>
        /// The date that stands for "no boundary" in a switch record.
        /// </summary>
        private DateTime getMinDt()
        {
            return DateTime.MinValue;
        }

        /// <summary>
        /// Collects into delNodes the branches that hold no line (FIDER or LINK): the reports have
        /// nothing to show for them. Returns whether any of nodes holds a line.
        /// </summary>
        private bool HideUselessNodes(List<ConfTreeNode> nodes)
        {
            bool any = false;
            foreach (ConfTreeNode n in nodes)
            {
                bool has = n.TypeDenom == "FIDER" || n.TypeDenom == "LINK" || n.TypeDenom == "METER";
                if (HideUselessNodes(n.Nodes.Cast<ConfTreeNode>().ToList()))
                    has = true;
                if (!has)
                    delNodes.Add(n);
                any |= has;
            }
            return any;
        }

        /// <summary>
        /// Opens the report template Reports\Templates\NameFile next to the program; null (after a
        /// message) when there is no spreadsheet or no template.
        /// </summary>
        private Office.ATableDocument OpenTemplate(string NameFile)
        {
            Office.ATableDocument ss = Office.ATableDocument.GetInstance();
            if (ss == null)
            {
                Err.ShowError(CommonResource.cError + "!", CommonResource.mTableEditorErr);
                return null;
            }
            string rptPath_ = Application.StartupPath + "\\Reports\\Templates\\" + NameFile + "." + ss.GetDefaultTemplateExtX();
            if (!File.Exists(rptPath_))
            {
                rptPath_ = Application.StartupPath + "\\Reports\\Templates\\" + NameFile + "." + ss.GetDefaultTemplateExt();
                if (!File.Exists(rptPath_))
                {
                    MessageBox.Show(CommonResource.mReportNotFound + rptPath_);
                    return null;
                }
            }
            ss.Create(rptPath_, 1);
            return ss;
        }

        /// <summary>
        /// Writes the visible rows and columns of grd into the template NameFile from row firstRow,
        /// with title in cell (2, 1), bordered, and shows the document.
        /// </summary>
        private void ExportGrid(DataGridView grd, string NameFile, int firstRow, string title)
        {
            try
            {
                Office.ATableDocument ss = OpenTemplate(NameFile);
                if (ss == null)
                    return;
                if (waitForm == null) waitForm = new DoWait(null, null, CommonResource.lbMessage + "...") { FormStyle = DoWait.Style.Marquee };
                waitForm.Busy();
                ss.SetCellValue(2, 1, title);
                List<DataGridViewColumn> cols = grd.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
                List<DataGridViewRow> rows = grd.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).ToList();
                object[,] values = new object[rows.Count, cols.Count];
                for (int i = 0; i < rows.Count; i++)
                {
                    for (int k = 0; k < cols.Count; k++)
                    {
                        values[i, k] = rows[i].Cells[cols[k].Index].Value;
                        ss.SetCellTextFormat(firstRow + i, k + 1);
                    }
                    ss.SetRangeBorder(firstRow + i, cols.Count, 1);
                }
                if (rows.Count > 0)
                    ss.SetRangeValue(firstRow, 1, firstRow + rows.Count - 1, cols.Count, values);
                waitForm.NotBusy();
                ss.Show();
                ss.Release();
            }
            catch (Exception ex)
            {
                if (waitForm != null) waitForm.NotBusy();
                MessageBox.Show(CommonResource.cError + ": " + ex.Message + " " + CommonResource.cLine + ": " + ex.Source, CommonResource.cError);
            }
        }

        private string ReportTitle()
        {
            return (curNode != null ? curNode.Text + ", " : "") + dtBeg.Value.ToString(MainVar.cDT) + " - " + dtEnd.Value.ToString(MainVar.cDT);
        }

        public void ToExcelLocal2(DataGridView grd, DataGridView grdH, DataGridView grdH2, DataGridView grdH3, string NameFile)
        {
            ExportGrid(grd, NameFile, 8, ReportTitle());
        }

        public void ToExcelLocal3(DataGridView grdH, DataGridView grdH2, DataGridView grd, string NameFile)
        {
            ExportGrid(grd, NameFile, 8, ReportTitle());
        }

        public void ToExcelLocal4(DataGridView grd, string NameFile)
        {
            ExportGrid(grd, NameFile, 5, DateTime.Now.ToString(MainVar.cDT));
        }

        public void ToExcelLocal4_Itog(DataGridView grd, string NameFile)
        {
            ExportGrid(grd, NameFile, 5, DateTime.Now.ToString(MainVar.cDT));
        }
    }
}
