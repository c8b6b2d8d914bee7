/*
 * Shows which data the chosen lines display and for which period. The constructor builds the
 * controls while noRefresh is still set, so their change events return at once; it then clears the
 * flag and lays the panel out once through AdjustControlsEx. Later changes of mode, period or time
 * boxes re-lay the panel, while a start date change moves the end date under noRefresh so nothing
 * re-enters.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using VSControls;

namespace ARM
{
    /// <summary>
    /// View of the data of the chosen lines (selFiders): what to show (readings, consumption,
    /// power, technical readings) and for which period. AdjustControlsEx lays the period panel
    /// out for the chosen data type and period type.
    /// </summary>
    public partial class fViewGr : fForm
    {
        /// <summary>Tables a last data date is read from.</summary>
        public enum DataType { Auto, Gr, Gr30 }

        /// <summary>
        /// Comma-separated ids of the lines; never null, since the constructor turns null into an
        /// empty string.
        /// </summary>
        public string selFiders;
        public int eType;
        /// <summary>
        /// True while events must not re-lay out the panel: during construction and while
        /// DtSut1Changed moves the dates.
        /// </summary>
        private bool noRefresh = true;
        private readonly DM nq;
        private readonly DataSet ds = new DataSet();
        /// <summary>
        /// Heights of panSut: the plain one, and for period types 2 and 5 one with the time or
        /// shift box checked and one without.
        /// </summary>
        private int panSutHeight = 92, panSutHeightTime = 110, panSutHeightTime2 = 104;

        /// <summary>
        /// Period type: 0 up to a date, 1 a month, 2 days with a time, 3 the last data date,
        /// 4 a set of dates, 5 a period up to now.
        /// </summary>
        public int SutType
        {
            // The period type is the combo index itself; setting it raises SelectedIndexChanged,
            // so Panel_Changed runs unless noRefresh is set.
            get { return cbSutType.SelectedIndex; }
            set { cbSutType.SelectedIndex = value; }
        }

        private bool TimeRefreshChecked
        {
            get { return cbTimeRefresh.Checked; }
        }

        public fViewGr(DM dm, string fiders, int eType)
        {
            nq = dm;
            selFiders = fiders ?? "";
            this.eType = eType;
            InitializeComponent();
            dtSutBeg.Value = dtSutEnd.Value = DateTime.Today;
            SutType = 0;
            cbZone.SelectedIndex = cbUnits.SelectedIndex = 0;
            noRefresh = false;
            AdjustControlsEx();
            if (ds.Tables.Contains("tblDRall"))
            {
                cbDS.DisplayMember = "name_param";
                cbDS.ValueMember = "val";
                cbDS.DataSource = ds.Tables["tblDRall"];
            }
        }

        private bool isTxtMode()
        {
            return btTxtMode.Checked;
        }

        private void setPanelHeigth()
        {
            // For example SutType 2 with cbTime checked gives 110, SutType 2 with neither box
            // checked gives 104, and SutType 3 gives 92.
            panSut.Height = (SutType == 5 || SutType == 2) ? (cbTime.Checked || cbShiftTime.Checked ? panSutHeightTime : panSutHeightTime2) : panSutHeight;
        }

        /// <summary>
        /// The end date follows the start date: the same day up to a date, the month's last day
        /// for a month (whose start is then the month's first day).
        /// </summary>
        private void DtSut1Changed()
        {
            if (SutType == 0)
                dtSutEnd.Value = dtSutBeg.Value;
            else if (SutType == 1)
            {
                // A start on the 17th snaps to the 1st, and the end becomes that day plus one
                // month minus one day, the month's last day; the second write to dtSutBeg is
                // stopped by noRefresh.
                DateTime d = new DateTime(dtSutBeg.Value.Year, dtSutBeg.Value.Month, 1);
                if (dtSutBeg.Value != d)
                    dtSutBeg.Value = d;
                dtSutEnd.Value = d.AddMonths(1).AddDays(-1);
            }
        }

        /// <summary>
        /// The day of the latest data of the lines (all lines when none is chosen) in the table of
        /// the data type; today when there is none.
        /// </summary>
        private DateTime getLastDataDate(string fiders, DataType type)
        {
            string tab = type == DataType.Auto ? "d_autoread" : type == DataType.Gr30 ? "d_gr30" : "d_gr";
            // Commas at the ends are trimmed first, so ",12,15," filters on "in (12,15)", while ""
            // or "," gives no filter at all.
            DateTime d = nq.GetDateTimeNE("select max(dt) from " + tab + (fiders.Trim(',') == "" ? "" : " where idfiders in (" + fiders.Trim(',') + ")"));
            // DateTime.MinValue is read as no data; otherwise the time part is dropped.
            return d == DateTime.MinValue ? DateTime.Today : d.Date;
        }

        private void Panel_Changed(object sender, EventArgs e)
        {
            if (noRefresh) return;
            if (sender == btTxtMode)
                panLim.Visible = btTxtMode.Checked;
            AdjustControlsEx();
        }

        private void dtSutBeg_ValueChanged(object sender, EventArgs e)
        {
            if (noRefresh) return;
            // Setting the flag keeps the date writes inside from calling back here or into
            // Panel_Changed; finally clears it even if they throw.
            noRefresh = true;
            try { DtSut1Changed(); }
            finally { noRefresh = false; }
        }

        /// <summary>A time of day picker whose value is the time as a TimeSpan.</summary>
        public class TimeSpanEdit : KryptonDateTimePicker
        {
            public TimeSpanEdit()
            {
                Format = DateTimePickerFormat.Custom;
                CustomFormat = "HH:mm";
                ShowUpDown = true;
                // The date part starts as today; Value keeps it and changes only the time, so
                // setting 08:30 gives today at 08:30.
                base.Value = DateTime.Today;
            }

            public new TimeSpan Value
            {
                get { return base.Value.TimeOfDay; }
                set { base.Value = base.Value.Date + value; }
            }
        }

        #region controls
        private KryptonPanel panSut, panZoneSut, panUnits, panDate, panPred, panDS, panLim;
        private KryptonComboBox cbSutType, cbZone, cbUnits, cbDS;
        private RadioButton rbPokaz, rbPotr, rbPower, rbTech;
        private KryptonCheckButton btnSum, btInOut, btGr1, btTxtMode;
        private KryptonButton btDateSet;
        private KryptonLabel labdtSut1, labdtSut2, lblTime, lblLim;
        private KryptonDateTimePicker dtSutBeg, dtSutEnd;
        private DateChangeButton btDelMonthB_GR, btDelDayB_GR, btAddDayB_GR, btAddMonthB_GR, btDelMonthE_GR, btDelDayE_GR, btAddDayE_GR, btAddMonthE_GR;
        private KryptonCheckBox cbTime, cbShiftTime, cbUsePred, cbTimeRefresh;
        private TimeSpanEdit stmTime, stmTime2;
        private KryptonTextBox edLim;

        private DateChangeButton StepButton(KryptonDateTimePicker dt, DateOper op, string text)
        {
            return new DateChangeButton { DateControl = dt, DateOperation = op, Text = text, Size = new Size(28, 22) };
        }

        /// <summary>
        /// Handlers are attached after the starting values are set, so rbPotr being checked raises
        /// no event; check buttons report by Click, combos by SelectedIndexChanged.
        /// </summary>
        private void InitializeComponent()
        {
            panSut = new KryptonPanel { Dock = DockStyle.Top };
            rbPokaz = new RadioButton { Text = "Показники", Location = new Point(6, 4), AutoSize = true };
            rbPotr = new RadioButton { Location = new Point(110, 4), AutoSize = true, Checked = true };
            rbPower = new RadioButton { Location = new Point(214, 4), AutoSize = true };
            rbTech = new RadioButton { Text = "Техн.", Location = new Point(318, 4), AutoSize = true };
            btGr1 = new KryptonCheckButton { Text = "Графік", Location = new Point(6, 30), Size = new Size(70, 24), Checked = true };
            btnSum = new KryptonCheckButton { Text = "Σ", Location = new Point(80, 30), Size = new Size(30, 24) };
            btInOut = new KryptonCheckButton { Text = "Вх/Вих", Location = new Point(114, 30), Size = new Size(60, 24) };
            btTxtMode = new KryptonCheckButton { Text = "Таблиця", Location = new Point(178, 30), Size = new Size(70, 24) };
            cbSutType = new KryptonComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(252, 30), Width = 120 };
            cbSutType.Items.AddRange(new object[] { "На дату", "Місяць", "Доба", "Останні дані", "Набір дат", "Період" });
            panZoneSut = new KryptonPanel { Location = new Point(376, 28), Size = new Size(90, 28) };
            cbZone = new KryptonComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            cbZone.Items.AddRange(new object[] { "Σ", "T1", "T2", "T3", "T4" });
            panZoneSut.Controls.Add(cbZone);
            panUnits = new KryptonPanel { Location = new Point(470, 28), Size = new Size(70, 28) };
            cbUnits = new KryptonComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            cbUnits.Items.AddRange(new object[] { "кВт", "МВт" });
            panUnits.Controls.Add(cbUnits);

            panDate = new KryptonPanel { Location = new Point(544, 0), Size = new Size(300, 60) };
            labdtSut1 = new KryptonLabel { Location = new Point(40, 2), AutoSize = true };
            labdtSut2 = new KryptonLabel { Location = new Point(170, 2), AutoSize = true };
            dtSutBeg = new KryptonDateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(40, 20), Width = 118 };
            dtSutEnd = new KryptonDateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(170, 20), Width = 118 };
            btDelMonthB_GR = StepButton(dtSutBeg, DateOper.DelMonths, "<<");
            btDelDayB_GR = StepButton(dtSutBeg, DateOper.DelDay, "<");
            btAddDayB_GR = StepButton(dtSutBeg, DateOper.AddDay, ">");
            btAddMonthB_GR = StepButton(dtSutBeg, DateOper.AddMonth, ">>");
            btDelMonthE_GR = StepButton(dtSutEnd, DateOper.DelMonths, "<<");
            btDelDayE_GR = StepButton(dtSutEnd, DateOper.DelDay, "<");
            btAddDayE_GR = StepButton(dtSutEnd, DateOper.AddDay, ">");
            btAddMonthE_GR = StepButton(dtSutEnd, DateOper.AddMonth, ">>");
            btDateSet = new KryptonButton { Text = "Дати...", Location = new Point(40, 20), Size = new Size(118, 24) };
            lblTime = new KryptonLabel { Text = "Час", AutoSize = true };
            stmTime = new TimeSpanEdit { Width = 70 };
            stmTime2 = new TimeSpanEdit { Width = 70, Location = new Point(170, 71) };
            cbTime = new KryptonCheckBox { Text = "Час", Location = new Point(6, 86), AutoSize = true };
            cbShiftTime = new KryptonCheckBox { Text = "Зсув", Location = new Point(90, 86), AutoSize = true };
            cbTimeRefresh = new KryptonCheckBox { Text = "Оновлювати", Location = new Point(448, 62), AutoSize = true };
            panDate.Controls.AddRange(new Control[] { labdtSut1, labdtSut2, dtSutBeg, dtSutEnd, btDelMonthB_GR, btDelDayB_GR, btAddDayB_GR, btAddMonthB_GR,
                btDelMonthE_GR, btDelDayE_GR, btAddDayE_GR, btAddMonthE_GR, btDateSet, lblTime, stmTime, stmTime2 });

            panPred = new KryptonPanel { Location = new Point(6, 60), Size = new Size(150, 24) };
            cbUsePred = new KryptonCheckBox { Text = "Прогноз", Dock = DockStyle.Fill };
            panPred.Controls.Add(cbUsePred);
            panDS = new KryptonPanel { Location = new Point(160, 60), Size = new Size(140, 24) };
            cbDS = new KryptonComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
            panDS.Controls.Add(cbDS);
            panLim = new KryptonPanel { Location = new Point(304, 60), Size = new Size(140, 24), Visible = false };
            lblLim = new KryptonLabel { Text = "Ліміт", Dock = DockStyle.Left, AutoSize = true };
            edLim = new KryptonTextBox { Dock = DockStyle.Fill };
            panLim.Controls.Add(edLim);
            panLim.Controls.Add(lblLim);

            panSut.Controls.AddRange(new Control[] { rbPokaz, rbPotr, rbPower, rbTech, btGr1, btnSum, btInOut, btTxtMode, cbSutType, panZoneSut, panUnits, panDate, panPred, panDS, panLim, cbTime, cbShiftTime, cbTimeRefresh });
            foreach (Control c in new Control[] { rbPokaz, rbPotr, rbPower, rbTech, btGr1, btTxtMode, cbSutType, cbTime, cbShiftTime, cbTimeRefresh })
            {
                if (c is RadioButton) ((RadioButton)c).CheckedChanged += Panel_Changed;
                else if (c is CheckBox) ((CheckBox)c).CheckedChanged += Panel_Changed;
                else if (c is KryptonCheckButton) c.Click += Panel_Changed;
                else ((ComboBox)c).SelectedIndexChanged += Panel_Changed;
            }
            dtSutBeg.ValueChanged += dtSutBeg_ValueChanged;
            stmTime.VisibleChanged += (s, e) => lblTime.Visible = stmTime.Visible;
            Controls.Add(panSut);
            ClientSize = new Size(900, 500);
            Text = "Перегляд даних";
        }
        #endregion
    }
}
