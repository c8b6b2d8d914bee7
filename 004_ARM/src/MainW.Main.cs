using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// The main window of ecManual: the tree of metering points on the left and, for the points
    /// chosen in it, the tabs of their data (readings, hourly and half-hour profile, consumption,
    /// gaps, fixing).
    /// </summary>
    public partial class MainW : Form
    {
        private DM dm;
        private readonly DataSet ds = new DataSet();
        private string sql;
        private bool loaded;
        private int eType = 1;
        /// <summary>Column of the point id in the hourly and half-hour grids.</summary>
        private int FID_IDX, FID_IDX30;
        public string ErrorStr;

        private int GrDr { get { return int.Parse(clcDrGr.GetChannelsStr); } }
        private int GrDr30 { get { return int.Parse(clcDrGr30.GetChannelsStr); } }
        private int GrDrCons { get { return int.Parse(clcDrPotr.GetChannelsStr); } }

        public MainW()
        {
            InitializeComponent();
            FID_IDX = gridGr.Columns["edFiderGr"].Index;
            FID_IDX30 = gridGr30.Columns["edFiderGr30"].Index;
        }

        private void MainW_Load(object sender, EventArgs e)
        {
            if (Pwd.CheckPwd(Properties.CommonResource.cUserIdent, "", true, 5, true) != 0)
            {
                Close();
                return;
            }
            dm = MainVar.localDM = new DM();
            // The tree is shown (and its controls load) only after login: its filter takes the database (MainVar.localDM) in its own Load, which runs before the window's.
            Tree.Visible = true;
            Text += " (" + Properties.CommonResource.cUser + "-" + MainVar.UserInfo.userName + ")";
            MainVar.ilConfTree = new imListControl().ilConfTree;
            dm.LoadTreeImg(MainVar.ilConfTree);
            foreach (var c in new[] { clcDr, clcDrGr, clcDrGr30, clcDrPotr, clcDrTn })
                c.Fill(eType);
            foreach (var d in new[] { dtAuto, dtGr, dtGr30, dtPotrB, dtPotrE, dtB, dtE })
                d.Value = DateTime.Today;
            cbPotrFillType.SelectedIndex = 0;
            cbPrognosisFillType.SelectedIndex = 0;
            ShowFillTypeCbb();

            Tree.SchemeTree.ImageList = MainVar.ilConfTree;
            Tree.Type = TreeControl.eTreeType.ARMTree;
            Tree.UseMultiSelect = false;
            Tree.TreeDM = dm;
            Tree.Param.dm = dm;
            Tree.Param.eType = eType;
            Tree.Param.schetMode = "0";
            Tree.Param.showFiders = true;
            Tree.Param.useCalcData = true;
            Tree.LoadTree("0", true);
            loaded = true;
        }

        private void Data_Changed(object sender, EventArgs e)
        {
            RefreshGridData();
        }

        private void btFind_Click(object sender, EventArgs e)
        {
            RefreshGridData();
        }

        private void mnMassOperations_Click(object sender, EventArgs e)
        {
            new MassOperationsF(dm).Show(this);
        }

        /// <summary>An edited cell gets Tag 1 (as gridGr30 and gridPotr mark theirs) and its tab's save button is enabled.</summary>
        private void grid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var g = (DataGridView)sender;
            g[e.ColumnIndex, e.RowIndex].Tag = 1;
            (g == gridAuto ? btPostAutoread : g == gridGr ? btPostGr : btTnPost).Enabled = true;
        }

        private bool Edited(DataGridView g, int col, int row)
        {
            return g[col, row].Tag is int t && t == 1 && g[col, row].Value != null && g[col, row].Value.ToString() != "";
        }

        private double CellVal(DataGridView g, int col, int row)
        {
            return double.Parse(g[col, row].Value.ToString().ReplaceDecSeparator("."), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Writes an edited period of the profile (d_gr) of a point through Recalc and rebuilds its half-hour profile.</summary>
        private void SaveProfile(int fiderId, int dr, DateTime dtBegin, DateTime dtEnd, double val)
        {
            int idSchet = dm.GetNumber($"SELECT {MainVar.FuncPrefix}fgetidschet({fiderId}, {MainVar.StrToDateTimeFormatNoZone(dtBegin.ToString())}){MainVar.OraDual}");
            object ret = Recalc.FillMeterData(dm, fiderId, idSchet, dr, 0, "-1", dtBegin, dtEnd, val, MainVar.Rcode.HandEditedValue, false, true, 6);
            if (ret is string s)
                Err.ShowError(Properties.CommonResource.cError, s);
            else
                dm.ExecSQL((string[])((System.Collections.ArrayList)ret).ToArray(typeof(string)));
        }

        private void btPostAutoread_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gridAuto.Rows.Count; i++)
                for (int c = 2; c <= 5; c++)
                    if (Edited(gridAuto, c, i))
                        dm.ExecCommand(MainVar.MakeExecSQL("AddToData", gridAuto[6, i].Value + ", '" + dtAuto.Value.Date.ToString(MainVar.cDTime) + "', "
                            + CellVal(gridAuto, c, i).ToString(System.Globalization.CultureInfo.InvariantCulture) + ", 1, 1, " + gridAuto[7, i].Value + ", 8, " + (c - 2) + ", 255, " + (int)MainVar.Rcode.HandEditedValue + ", 0"));
            RefreshGridData();
        }

        /// <summary>Each edited hour is spread over the meter's intervals of that hour (the 25th hour of a day is not written).</summary>
        private void btPostGr_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gridGr.Rows.Count; i++)
            {
                int fiderId = Convert.ToInt32(gridGr[FID_IDX, i].Value);
                for (int h = 1; h <= 24; h++)
                    if (Edited(gridGr, h + 1, i))
                        SaveProfile(fiderId, GrDr, dtGr.Value.Date.AddHours(h - 1), dtGr.Value.Date.AddHours(h),
                            CellVal(gridGr, h + 1, i) / (cb60Koef.Checked ? ObjToDouble(gridGr["koef60", i].Value) : 1));
                dm.CopyGrToGr30(fiderId, dtGr.Value.Date, dtGr.Value.Date.AddDays(1));
            }
            RefreshGridData();
        }

        private void btPostGr30_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < gridGr30.Rows.Count; i++)
            {
                int fiderId = Convert.ToInt32(gridGr30[FID_IDX30, i].Value);
                for (int h = 1; h <= 48; h++)
                    if (Edited(gridGr30, h + 1, i))
                        SaveProfile(fiderId, GrDr30, dtGr30.Value.Date.AddMinutes((h - 1) * 30), dtGr30.Value.Date.AddMinutes(h * 30),
                            CellVal(gridGr30, h + 1, i) / (cb30Koef.Checked ? ObjToDouble(gridGr30["koef30", i].Value) : 1));
                dm.CopyGrToGr30(fiderId, dtGr30.Value.Date, dtGr30.Value.Date.AddDays(1));
            }
            RefreshGridData();
        }

        /// <summary>The new value of a gap is spread over its empty intervals only.</summary>
        private void btTnPost_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < grTn.Rows.Count; i++)
                if (Edited(grTn, 4, i))
                {
                    int fiderId = Convert.ToInt32(grTn[5, i].Value);
                    DateTime b = (DateTime)grTn[7, i].Value, en = (DateTime)grTn[8, i].Value;
                    int idSchet = dm.GetNumber($"SELECT {MainVar.FuncPrefix}fgetidschet({fiderId}, {MainVar.StrToDateTimeFormatNoZone(b.ToString())}){MainVar.OraDual}");
                    object ret = Recalc.FillMeterData(dm, fiderId, idSchet, Convert.ToInt32(grTn[6, i].Value), -1, "-1", b, en, CellVal(grTn, 4, i), MainVar.Rcode.HandEditedValue, false, false, 6);
                    if (ret is string s)
                        Err.ShowError(Properties.CommonResource.cError, s);
                    else
                    {
                        dm.ExecSQL((string[])((System.Collections.ArrayList)ret).ToArray(typeof(string)));
                        dm.CopyGrToGr30(fiderId, b, en);
                    }
                }
            RefreshGridData();
        }

        /// <summary>
        /// Imports consumption from a file laid out as TemplateConsumption: from row 2, the point's
        /// EIC, the direction, the first and last day, the value; saved as the consumption tab saves.
        /// </summary>
        private void btImportConsumption_Click(object sender, EventArgs e)
        {
            if (ofdImport.ShowDialog(this) != DialogResult.OK)
                return;
            var vals = new List<ImportVal>();
            var doc = Office.ATableDocument.GetInstance();
            try
            {
                doc.Create(ofdImport.FileName, (int)Office.eVisible.visHidden);
                var cells = doc.GetRangeValues(1, 2, 5, 10001);
                for (int r = 1; r <= cells.GetLength(0) && cells[r, 1] != null; r++)
                    vals.Add(new ImportVal { FindValue = cells[r, 1].ToString().Trim(), Dr = Convert.ToInt32(cells[r, 2]),
                        DtBegin = ToDate(cells[r, 3]), DtEnd = ToDate(cells[r, 4]), Val = Convert.ToDouble(cells[r, 5]) });
            }
            catch (Exception ex)
            {
                Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cErrLoadConsum, ex.Message);
                return;
            }
            finally
            {
                doc.Release();
            }
            var fiders = dm.ExecQry("select idfiders, eiccode, coalesce(calcdatadr, 0), idtypefider from t_fiders where eiccode is not null").Rows.Cast<DataRow>()
                .Select(r => new FiderInfo { FiderId = Convert.ToInt32(r[0]), FindValue = r[1].ToString(), FiderDr = Convert.ToInt32(r[2]), IsCalcData = Convert.ToInt32(r[3]) == -2 }).ToList();
            int fillType = !cbPotrFillType.Visible || cbPotrFillType.SelectedIndex == cbPotrFillType.Items.Count - 1 ? -1 : (cbPotrFillType.SelectedIndex == 4 ? 5 : cbPotrFillType.SelectedIndex);
            string fillParam = cbbPotrFillParam.Visible ? (cbbPotrFillParam.SelectedValue?.ToString() ?? "-1") : "-1";
            var errors = ImportConsumption(vals, 0, vals.Count, fiders, fillType, fillParam, grbSourceTypeCons.Visible ? Convert.ToInt32(cbbSourceTypeCons.SelectedValue) : 0);
            if (errors.Count > 0)
                Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.cErrLoadConsum, string.Join("\r\n", errors));
            RefreshGridData();
        }

        private static DateTime ToDate(object o)
        {
            return o is double d ? DateTime.FromOADate(d) : Convert.ToDateTime(o);
        }

        /// <summary>Ids of the points under the node chosen in the tree, comma-separated.</summary>
        private string GetSelectedFiders()
        {
            return LoadSelectFidersTree2.GetSelectedFiders(Tree);
        }

        /// <summary>
        /// The first direction from j on (1..4) that the meter has: bit dr-1 of drmeter n. 0 when
        /// none is left.
        /// </summary>
        private int GetNeedDr(int j, int n)
        {
            for (; j <= 4; j++)
                if ((n & (1 << (j - 1))) != 0)
                    return j;
            return 0;
        }

        private double ObjToDouble(object o)
        {
            double d;
            return o == null || o is DBNull || !double.TryParse(o.ToString(), out d) ? 0 : d;
        }

        /// <summary>Total of the hourly row into its second column.</summary>
        private void RefreshPotr(int row)
        {
            if (row < 0 || row >= gridGr.Rows.Count) return;
            gridGr[1, row].Value = Enumerable.Range(2, 25).Sum(c => ObjToDouble(gridGr[c, row].Value));
        }

        /// <summary>Total of the half-hour row into its second column.</summary>
        private void RefreshPotr30(int row)
        {
            if (row < 0 || row >= gridGr30.Rows.Count) return;
            gridGr30[1, row].Value = Enumerable.Range(2, 50).Sum(c => ObjToDouble(gridGr30[c, row].Value));
        }

        /// <summary>The fill type and its parameter (a point to take the profile from) are offered only with filling on.</summary>
        private void ShowFillTypeCbb()
        {
            cbPotrFillType.Visible = cbAutoFill.Checked;
            cbbPotrFillParam.Visible = cbAutoFill.Checked && cbPotrFillType.SelectedIndex == 1;
            if (cbbPotrFillParam.DataSource == null && dm != null && dm.ExecQryNE(ds, "fillParam", "select idfiders, namefider from t_fiders order by namefider"))
            {
                cbbPotrFillParam.DisplayMember = "namefider";
                cbbPotrFillParam.ValueMember = "idfiders";
                cbbPotrFillParam.DataSource = ds.Tables["fillParam"];
                cbPotrFillType.SelectedIndexChanged += (s, e) => ShowFillTypeCbb();
            }
        }
    }

    /// <summary>Chooses a direction (channel) of the points: A+, A-, R+, R-.</summary>
    public class ChannelSelect : ComboBox
    {
        public ChannelSelect()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Width = 120;
        }

        public void Fill(int eType)
        {
            DisplayMember = "Value";
            ValueMember = "Key";
            DataSource = Enumerable.Range(1, 4).ToDictionary(dr => dr, dr => MainVar.DirectionToStr(dr, eType)).ToList();
        }

        /// <summary>The chosen direction.</summary>
        public string GetChannelsStr
        {
            get { return (SelectedValue ?? 1).ToString(); }
        }

        /// <summary>Every direction offered, comma-separated.</summary>
        public string GetAllChannelsStr
        {
            get { return string.Join(",", Enumerable.Range(1, Items.Count)); }
        }
    }

    /// <summary>The fixing tab: for each chosen point its fixed day (FIXED_DAY) and last control date.</summary>
    public class FixForm : UserControl
    {
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        private readonly DataSet ds = new DataSet();

        public FixForm()
        {
            Controls.Add(grid);
        }

        public void RefreshGridData(string idFiders)
        {
            if (string.IsNullOrEmpty(idFiders) || idFiders == "-1")
            {
                grid.DataSource = null;
                return;
            }
            if (MainVar.localDM.ExecQryNE(ds, "fix", "select f.idfiders, f.namefider, p.val as fixed_day, (select max(dt) from t_fiderscontroldate c where c.idfiders=f.idfiders) as control_date " +
                "from t_fiders f left join t_fidersparam p on p.idfiders=f.idfiders and p.paramname='FIXED_DAY' where f.idfiders in ({0}) order by 1", idFiders))
                grid.DataSource = ds.Tables["fix"];
        }
    }

    /// <summary>One value of an imported consumption file: the point's external code, direction, period and value.</summary>
    public class ImportVal
    {
        public string FindValue;
        public int Dr;
        public DateTime DtBegin;
        public DateTime DtEnd;
        public double Val;

        public override string ToString()
        {
            return string.Format("{0} ({1}) {2:d}-{3:d}", FindValue, Dr, DtBegin, DtEnd);
        }
    }

    /// <summary>A point an import value is matched to by its external code (and, for calculated points, the direction).</summary>
    public class FiderInfo
    {
        public int FiderId;
        public string FindValue;
        public int FiderDr;
        public bool IsCalcData;
    }
}

namespace ARM.Export { }
namespace ARM.Meter { }
namespace ARM.Microsvr { }
namespace myForms { }
namespace myServer { }
