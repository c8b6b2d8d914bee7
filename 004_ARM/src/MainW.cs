/*
 * Reloads the grid on whichever TCData tab is showing, for the feeders chosen by
 * GetSelectedFiders. It reads through dm into the shared DataSet ds and writes the grid rows cell
 * by cell. Each feeder's id, name and coefficient are loaded into the "fid" table first. The loop
 * then builds that feeder's rows: daily autoread directions, hourly or half-hour profile values
 * aggregated in SQL, a consumption total, or gaps found by walking profile timestamps. Row counter
 * i runs across all feeders, so their rows follow each other in one grid. Cell Tags hold each
 * value's rcode (107 for placeholders, 1 for zero fill), and ReadOnly depends on rcode and
 * Config.Instance.AllowMeterDataEdit.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using ComponentFactory.Krypton.Navigator;
using ComponentFactory.Krypton.Toolkit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using static System.Convert;

using DataGridViewButtonColumn = System.Windows.Forms.DataGridViewButtonColumn;
using DataGridViewCellStyle = System.Windows.Forms.DataGridViewCellStyle;
using DataGridViewColumn = System.Windows.Forms.DataGridViewColumn;
using DataGridViewColumnCollection = System.Windows.Forms.DataGridViewColumnCollection;
using DataGridViewComboBoxColumn = System.Windows.Forms.DataGridViewComboBoxColumn;
using DataGridViewComboBoxDisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle;
using DataGridViewRow = System.Windows.Forms.DataGridViewRow;

namespace ARM
{
    public partial class MainW : System.Windows.Forms.Form
    {
        #region Fix Form

        /// <summary>
        /// Takes no arguments: every input comes from form controls (tab, date pickers, check
        /// boxes, channel pickers) and every output is a grid or button state, so it can be called
        /// again whenever one of them changes. Nothing happens until the loaded flag is set.
        /// </summary>
        public void RefreshGridData()
        {
            if (!loaded) return;

            // The result serves as a sentinel and is also spliced directly into SQL "in (...)"
            // lists, so it has to be a comma-separated list of numeric ids; "" or "-1" means
            // nothing is chosen.
            string sIdFiders = GetSelectedFiders();

            // FixForm handles the fix tab by itself. With a non-empty selection the code below
            // still runs, but no branch matches tabFix, so only the grid clearing and button
            // disabling take effect.
            if (TCData.SelectedPage == tabFix)
                FixForm.RefreshGridData(sIdFiders);
            
            if (sIdFiders == "" || sIdFiders == "-1")
            {
                // Only the visible tab's grid is emptied; the others keep their rows until their
                // own tab is refreshed. gridPotr is bound to the "potr" table, so the table is
                // cleared instead of the grid, and the Contains check covers a table that has not
                // been loaded yet.
                if (TCData.SelectedPage == tabAuto)
                    gridAuto.Rows.Clear();
                else if (TCData.SelectedPage == tabGr)
                    gridGr.Rows.Clear();
                else if (TCData.SelectedPage == tabGr30)
                    gridGr30.Rows.Clear();
                else if (TCData.SelectedPage == tcPotr && ds.Tables.Contains("potr"))
                    ds.Tables["potr"]?.Rows.Clear();
                else if (TCData.SelectedPage == tabNoBalance)
                    grTn.Rows.Clear();
                return;
            }

            // Saved so the finally block can put it back on every exit path, including the returns
            // inside the loop.
            Cursor c = Cursor.Current;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                string sTable;
                // Stays 15 when several feeders are selected or no meter record is found; it is
                // only handed to GetNeedDr together with a direction number.
                int n = 15;
                if (sIdFiders.IndexOf(',') < 0)//выбранную ТУ опрашиваем?
                {
                    // Finds the meter record whose period covers dtGr's date, even when the
                    // autoread tab is showing. A null dt_end is replaced by a date 20 years ahead,
                    // so an open-ended record counts as running.
                    object o = dm.GetObject("select drmeter from t_schet where idfiders={0} and dt_start<={1} and coalesce(dt_end,{2})>{1}",
                        sIdFiders, MainVar.DateToDateFormat(dtGr.Value), MainVar.DateToDateFormat(DateTime.Today.AddYears(20)));
                    if (o != null)
                        n = Convert.ToInt32(o);
                }
                // Column 0 of "fid" is the feeder id, column 1 the name and "koef" the
                // coefficient; the branches below read them as r[0], r[1] and r["koef"]. If the
                // query fails the method ends with the grids untouched.
                string s = string.Format("select idFiders,NameFider, {0}fGetFiderKoef(idFiders, null) as koef from t_Fiders where idFiders in ({1}) order by 1",
                    MainVar.FuncPrefix, sIdFiders);
                if (dm.ExecQry(ds, "fid", s))
                {
                    // Next row index for whichever grid is being filled. It is not reset between
                    // feeders.
                    int i = 0;
                    // Every grid is emptied and the posting buttons disabled before any branch
                    // runs. Only the hourly branch turns btCancel on again, when it shows a row
                    // with dr above 11120.
                    btCancel.Enabled = false;
                    btPostAutoread.Enabled = false;
                    btPostGr.Enabled = false;
                    gridAuto.Rows.Clear();
                    gridGr.Rows.Clear();
                    gridGr30.Rows.Clear();
                    grTn.Rows.Clear();
                    // Layout used by the autoread branch: 0 name, 1 direction text, 2–5 zn1–zn4, 6
                    // feeder id, 7 direction number, 8 rcode.
                    gridAuto.ColumnCount = 9;
                    // Set by the consumption branch, whose single query already covers every
                    // selected feeder, so the loop stops after its first pass.
                    bool bPotrLoaded = false;
                    foreach (DataRow r in ds.Tables["fid"].Rows)
                    {
                        if (TCData.SelectedPage == tabAuto)
                        {
                            string s1 = "";
                            s1 = clcDr.GetAllChannelsStr;
                            if (s1.Length > 0)
                                if (eType == 1)
                                    s1 = s1 + ",-1,-2,-3,-4";

                            sTable = "ds_Auto";
                            if (eType == 1)
                            {
                                int j = 1;
                                // j is the next direction expected for this feeder, starting from
                                // 1 as adjusted by GetNeedDr with the meter's n. A result of 0
                                // ends the whole method, not just this feeder.
                                j = GetNeedDr(j, n);
                                if (j == 0) return;//нет прибора

                                // The source type shifts the dr window. With no source type shown
                                // the window is -4..10; with a value of 100 it becomes 96..110,
                                // and the subtraction below folds those back to -4..10.
                                int v1 = -4 + (grbSourceTypePokaz.Visible ? Convert.ToInt32(cbbSourceTypePokaz.SelectedValue) : 0);
                                int v2 = 10 + (grbSourceTypePokaz.Visible ? Convert.ToInt32(cbbSourceTypePokaz.SelectedValue) : 0);
                                // Rows with a null rcode are left out, and ordering by dr lets the
                                // gap filling below walk j upward towards each reading's
                                // direction.
                                sql = string.Format(
                                    "SELECT idfiders, dr, zn1, zn2, zn3, zn4, rcode FROM d_autoread " +
                                    "WHERE rcode is not null and idfiders = {0} AND dt = {1} and dr>={2} and dr <={3}  " +
                                    "ORDER BY idfiders, dt, dr", r[0], MainVar.DateToDateFormat(dtAuto.Value), v1, v2);

                                if (dm.ExecQry(ds, sTable, sql))
                                {
                                    bool bFound = false;
                                    foreach (DataRow r1 in ds.Tables[sTable].Rows)
                                    {
                                        bFound = true;
                                        int dr = Convert.ToInt32(r1["dr"]);
                                        // The source-type offset is taken off only when an item
                                        // after the first is selected, whereas the query window
                                        // above moves whenever the group box is visible.
                                        if (cbbSourceTypePokaz.SelectedIndex > 0 && grbSourceTypePokaz.Visible)
                                            dr -= Convert.ToInt32(cbbSourceTypePokaz.SelectedValue);
                                        // Only positive directions get gap filling; zero and
                                        // negative directions from the window are written
                                        // directly, with no placeholders before them.
                                        if (dr > 0)
                                        {
                                            //заполняем пустые направления, если перескочили через них без данных
                                            while (dr != j)
                                            {
                                                gridAuto.Rows.Add();
                                                gridAuto[0, i].Value = r[1];
                                                gridAuto[1, i].Value = MainVar.DirectionToStr(j, eType);
                                                gridAuto[6, i].Value = r[0];
                                                gridAuto[7, i].Value = j;
                                                gridAuto[8, i].Value = 107;

                                                j++;
                                                j = GetNeedDr(j, n);
                                                if (j == 0) break;//нет прибора

                                                i++;
                                                if (j > 4) break;//не больше 4
                                            }
                                        }
                                        // Sets the next expected direction, wrapping to 1 past 4
                                        // and also when dr is -1 (which gives 0): dr 2 → 3, dr 4 →
                                        // 5 → 1, dr -1 → 0 → 1.
                                        j = dr + 1;
                                        if (j > 4 || j == 0) j = 1;
                                        gridAuto.Rows.Add();
                                        gridAuto[0, i].Value = r[1];
                                        gridAuto[1, i].Value = MainVar.DirectionToStr(dr, eType);
                                        gridAuto[2, i].Value = r1["zn1"];
                                        // Each value cell's Tag carries the reading's rcode.
                                        gridAuto[2, i].Tag = r1[6];
                                        gridAuto[3, i].Value = r1["zn2"];
                                        gridAuto[3, i].Tag = r1[6];
                                        gridAuto[4, i].Value = r1["zn3"];
                                        gridAuto[4, i].Tag = r1[6];
                                        gridAuto[5, i].Value = r1["zn4"];
                                        gridAuto[5, i].Tag = r1[6];
                                        gridAuto[6, i].Value = r[0];
                                        gridAuto[7, i].Value = dr;
                                        gridAuto[8, i].Value = r1[6];

                                        //откинутое значение
                                        double dZn1 = ObjToDouble(r1["zn1"]);
                                        // Tag 3 on the direction cell marks a reading where zn1
                                        // differs from zn2+zn3+zn4 by more than 0.003 once both
                                        // are rounded to ten places. For example, zn1 = 10.000
                                        // with a sum of 9.996 gives 0.004 and is marked; a sum of
                                        // 9.998 is not.
                                        double dZnSum = ObjToDouble(r1["zn2"]) + ObjToDouble(r1["zn3"]) + ObjToDouble(r1["zn4"]);
                                        if (Math.Abs(Math.Round(dZn1, 10) - Math.Round(dZnSum, 10)) > 0.003)
                                        {
                                            gridAuto[1, i].Tag = 3;
                                        }

                                        // Readings with rcode 100 are locked unless the
                                        // configuration allows editing meter data.
                                        if (Convert.ToInt32(r1[6]) == 100 && !Config.Instance.AllowMeterDataEdit)
                                        {
                                            gridAuto[2, i].ReadOnly = true;
                                            gridAuto[3, i].ReadOnly = true;
                                            gridAuto[4, i].ReadOnly = true;
                                            gridAuto[5, i].ReadOnly = true;
                                        }
                                        i++;
                                    }
                                    //Если не нашли значений за сегодня или есть значения но нашли не все и осталась не проверенно часть
                                    if ((!bFound || (bFound && j > 1)))
                                    {
                                        // The loop variable is replaced by GetNeedDr's result on
                                        // each pass, so directions it skips get no row and 0 ends
                                        // the loop. Each row added here is a rcode 107
                                        // placeholder.
                                        for (int u = j; u <= 4; u++)
                                        {
                                            u = GetNeedDr(u, n);
                                            if (u == 0) break;
                                            gridAuto.Rows.Add();
                                            gridAuto[0, i].Value = r[1];
                                            gridAuto[1, i].Value = MainVar.DirectionToStr(u, eType);
                                            gridAuto[6, i].Value = r[0];
                                            gridAuto[7, i].Value = u;
                                            gridAuto[8, i].Value = 107;
                                            i++;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // For other eType values the directions come from channel
                                // configuration instead of a fixed range. s1 becomes the comma
                                // list for the SQL, and drs the set of directions still lacking a
                                // reading.
                                s1 = "";
                                //выбор контролируемых каналов из Св
                                List<int> drs = new List<int>();
                                // The subquery keeps only channels on the lowest noderef used for
                                // their paramref, and eType is spliced into the etype filter.
                                s = string.Format(@"select dr from t_channels c1
                                    left join sp_quality q1 on paramref=idparam
                                    where dr > 0 and etype in ({0})
                                    and noderef in (select min(noderef) from t_channels c2
                                    where c2.paramref=c1.paramref)
                                    order by dr", eType.ToString());
                                sTable = "ds1";
                                // A separate DataSet holds this lookup, so it stays apart from the
                                // tables in ds.
                                DataSet ds1 = new DataSet();
                                if (dm.ExecQry(ds1, sTable, s))
                                    foreach (DataRow r1 in ds1.Tables[sTable].Rows)
                                    {
                                        s1 = s1 + "," + r1["dr"];
                                        drs.Add(Convert.ToInt32(r1["dr"]));
                                    }
                                // Drops the leading comma: directions 1, 2, 5 build ",1,2,5",
                                // which becomes "1,2,5".
                                if (s1.Length > 0 && s1.Substring(0, 1) == ",")
                                    s1 = s1.Substring(1, s1.Length - 1);

                                // With no configured channels, directions 1–4 are used for both
                                // the query and the placeholder list.
                                if (s1 == "")
                                {
                                    s1 = "1,2,3,4";
                                    drs.Add(1);
                                    drs.Add(2);
                                    drs.Add(3);
                                    drs.Add(4);
                                }

                                sTable = "ds_Auto";
                                sql = string.Format("SELECT idfiders, dr, zn1, zn2, zn3, zn4, rcode FROM d_autoread WHERE rcode is not null and idfiders = {0} AND dt = {1} and dr in ({2}) ORDER BY idfiders, dt, dr",
                                    r[0], MainVar.DateToDateFormat(dtAuto.Value), s1);

                                if (dm.ExecQry(ds, sTable, sql))
                                {
                                    bool bFound = false;
                                    foreach (DataRow r1 in ds.Tables[sTable].Rows)
                                    {
                                        bFound = true;
                                        int dr = Convert.ToInt32(r1["dr"]);
                                        // Each direction that has a reading is taken out of drs,
                                        // so only missing directions are left for the placeholder
                                        // loop.
                                        drs.Remove(dr);


                                        gridAuto.Rows.Add();
                                        gridAuto[0, i].Value = r[1];
                                        gridAuto[1, i].Value = MainVar.DirectionToStr(dr, eType);
                                        gridAuto[2, i].Value = r1["zn1"];
                                        gridAuto[2, i].Tag = r1[6];
                                        gridAuto[3, i].Value = r1["zn2"];
                                        gridAuto[3, i].Tag = r1[6];
                                        gridAuto[4, i].Value = r1["zn3"];
                                        gridAuto[4, i].Tag = r1[6];
                                        gridAuto[5, i].Value = r1["zn4"];
                                        gridAuto[5, i].Tag = r1[6];
                                        gridAuto[6, i].Value = r[0];
                                        gridAuto[7, i].Value = dr;
                                        gridAuto[8, i].Value = r1[6];

                                        //откинутое значение
                                        double dZn1 = ObjToDouble(r1["zn1"]);
                                        double dZnSum = ObjToDouble(r1["zn2"]) + ObjToDouble(r1["zn3"]) + ObjToDouble(r1["zn4"]);
                                        if (Math.Abs(Math.Round(dZn1, 10) - Math.Round(dZnSum, 10)) > 0.003)
                                        {
                                            gridAuto[1, i].Tag = 3;
                                        }
                                        if (Convert.ToInt32(r1[6]) == 100 && !Config.Instance.AllowMeterDataEdit)
                                        {
                                            gridAuto[2, i].ReadOnly = true;
                                            gridAuto[3, i].ReadOnly = true;
                                            gridAuto[4, i].ReadOnly = true;
                                            gridAuto[5, i].ReadOnly = true;
                                        }
                                        i++;
                                    }
                                    // Placeholders for missing directions come after all real
                                    // readings, in channel-query order, not merged into dr order.
                                    foreach (int dr in drs)
                                    {

                                        gridAuto.Rows.Add();
                                        gridAuto[0, i].Value = r[1];
                                        gridAuto[1, i].Value = MainVar.DirectionToStr(dr, eType);
                                        gridAuto[6, i].Value = r[0];
                                        gridAuto[7, i].Value = dr;
                                        gridAuto[8, i].Value = 107;
                                        i++;
                                    }
                                }
                            }
                        }
                        else if (TCData.SelectedPage == tabGr)
                        {
                            // Without the forecast option, the hourly view sums d_gr profile
                            // values for channel GrDr over dtGr's day into hours. With it,
                            // half-hour forecast values are read from d_gr30 instead.
                            if (!chbMonthGrForecast.Checked)
                            {
                                //Выбираем интервал опрашиваемой ТУ
                                if (Config.Instance.DB_TYPE == "MS")
                                {
                                    // Both dialects compute the hour as the truncated
                                    // (ind-1)/(60/grinterval) plus 1; SQL Server's ROUND truncates
                                    // when its third argument is non-zero. With 30-minute data,
                                    // inds 1 and 2 give hour 1 and inds 3 and 4 give hour 2.
                                    // Meters with intervals above 60 minutes are excluded, and the
                                    // interval comes from the meter record fgetidschet picks for
                                    // each date.
                                    sql = @"SELECT v.idfiders, min(v.dt) AS dt, round(max(v.ind-1)/(60/v.grinterval),0,1) + 1 AS ind, v.dr, sum(v.val) AS val,  max(v.rcode) AS rcode, max(h25) as h25 FROM (SELECT d.val, d.rcode, d.val_pokaz, d.idfiders, d.dt, d.ind, d.dr, g.value AS grinterval, h25 FROM d_gr d, t_schet s, sp_grcom g WHERE d.idfiders={0} and d.dt>={1} and dt<{2} and dr={3} and d.idfiders = s.idfiders AND s.idschet = {4}fgetidschet(d.idfiders, d.dt) AND s.idgrcom = g.idgrcom ) v WHERE v.grinterval <= 60 GROUP BY v.idfiders, v.dr, v.grinterval, round((v.ind - 1) / (60 / v.grinterval),0,1), h25 order by idfiders,h25,ind,dr";
                                }
                                else
                                {
                                    sql = @"SELECT v.idfiders, min(v.dt) AS dt, trunc(max(v.ind-1)/(60/v.grinterval)) + 1 AS ind, v.dr, sum(v.val) AS val,  max(v.rcode) AS rcode, max(h25) as h25 FROM (SELECT d.val, d.rcode, d.val_pokaz, d.idfiders, d.dt, d.ind, d.dr, g.value AS grinterval, h25 FROM d_gr d, t_schet s, sp_grcom g WHERE d.idfiders={0} and d.dt>={1} and dt<{2} and dr={3} and d.idfiders = s.idfiders AND s.idschet = {4}fgetidschet(d.idfiders, d.dt) AND s.idgrcom = g.idgrcom ) v WHERE v.grinterval <= 60 GROUP BY v.idfiders, v.dr, v.grinterval, trunc((v.ind - 1) / (60 / v.grinterval)), h25 order by idfiders,h25,ind,dr";
                                }
                                sql = string.Format(sql, r[0], MainVar.DateToDateFormat(dtGr.Value), MainVar.DateToDateFormat(dtGr.Value.AddDays(1)), GrDr, MainVar.FuncPrefix);
                            }
                            else
                            {
                                // The forecast pairs half-hours into hours through (ind-1)/2 and
                                // sums pr_val rounded to 2 places. It reads channel GrDr and 11120
                                // + GrDr (GrDr 1 also reads 11121), ordered by dr so each
                                // channel's hours arrive together.
                                sql = " " +
                                    " SELECT d.idfiders, min(dt) as dt,  (cast((max(ind - 1) / 2) as integer)) + 1 as ind, d.dr, round(sum(pr_val),2) as val, max(d.rcode) as rcode, max(h25) as h25" +
                                    "   FROM d_gr30 d, t_schet s, sp_grcom g " +
                                    "   WHERE d.idfiders ={0} and d.dt >= {1} and dt < {2} " +
                                    "   and (dr = {3} or dr = {5}) and d.idfiders = s.idfiders AND s.idschet = {4}fgetidschet(d.idfiders, d.dt) " +
                                    "AND s.idgrcom = g.idgrcom " +
                                    "   GROUP BY d.idfiders, dr, h25, g.value, ((ind - 1) / 2) order by dr, ind " +
                                    "";
                                sql = string.Format(sql, r[0], MainVar.DateToDateFormat(dtGr.Value), MainVar.DateToDateFormat(dtGr.Value.AddDays(1)), GrDr, MainVar.FuncPrefix, 11120 + GrDr);
                            }
                            sTable = "ds_Gr";

                            if (dm.ExecQry(ds, sTable, sql))
                            {
                                bool row1 = true;
                                bool foundRow = false;
                                // Starts at 0, so the first row always counts as a channel change.
                                int drCurrent = 0;
                                foreach (DataRow r1 in ds.Tables[sTable].Rows)
                                {
                                    foundRow = true;

                                    // A new dr closes the previous channel's row. RefreshPotr is
                                    // called with the current index before the next row starts,
                                    // and any exception it throws is swallowed.
                                    if (drCurrent != int.Parse(r1["dr"].ToString()))
                                    {
                                        //если канал сменился, то обновляем потребление 
                                        //и обнуляем начало строки
                                        row1 = true;
                                        try
                                        {
                                            RefreshPotr(i);
                                        }
                                        catch (Exception e)
                                        {

                                        }
                                    }

                                    if (row1)
                                    {
                                        //новый канал
                                        drCurrent = int.Parse(r1["dr"].ToString());
                                        //создаем пустую строку
                                        i = gridGr.Rows.Add();
                                        //заполняем 0
                                        if (cbUseEmpty60.Checked)
                                        {
                                            // Zero fill writes "0" tagged 1 into every column from
                                            // 2 on; without it, hours with no reading stay blank.
                                            for (int j1 = 2; j1 < gridGr.Columns.Count; j1++)
                                            {
                                                gridGr[j1, i].Value = "0";
                                                gridGr[j1, i].Tag = 1;
                                            }
                                        }
                                        //заполняем направление
                                        gridGr[0, i].Value = r[1];
                                        //ставим фидер
                                        gridGr[FID_IDX, i].Value = r1["idfiders"];
                                        //ставим в коэф
                                        gridGr["koef60", i].Value = r["koef"];
                                        //гасим флаг обнов строки
                                        row1 = false;

                                        // Rows of the 11120-offset channel, which only the
                                        // forecast query returns, get a lavender background and
                                        // enable btCancel.
                                        if (int.Parse(r1["dr"].ToString()) > 11120)
                                        {
                                            gridGr.Rows[i].DefaultCellStyle.BackColor = Color.Lavender;
                                            btCancel.Enabled = true;
                                        }

                                    }
                                    //получили индекс часа
                                    int idx = Convert.ToInt32(r1["ind"]);
                                    // ind is the hour number, but a row with h25 = "1" goes to
                                    // hour 25, and the ed25 column and cb25h are switched on.
                                    // Values land in column idx + 1, so hour 1 is column 2.
                                    if (r1["h25"].ToString() == "1")
                                    {
                                        idx = 25;
                                        gridGr.Columns["ed25"].Visible = true;
                                        cb25h.Checked = true;
                                        cb25h.Enabled = true;
                                    }

                                    //если надо писать коэф, то пересчитываем
                                    if (cb60Koef.Checked)
                                    {
                                        // With cb60Koef checked, the stored value is multiplied by
                                        // the feeder's coefficient and written as text: 1.5 with
                                        // koef 40 becomes "60". An empty val leaves the cell as it
                                        // was.
                                        if (r1["val"].ToString() != "")
                                            //заполняем значениями с учетом к-та
                                            gridGr[idx + 1, i].Value = (double.Parse(r1["val"].ToString()) *
                                                double.Parse(r["koef"].ToString())).ToString();
                                    }
                                    else
                                        gridGr[idx + 1, i].Value = r1["val"];
                                    //получили признак значения
                                    int rc = Convert.ToInt32(r1["rcode"]);
                                    // Only rcode 100 locks an hourly cell; the half-hour grid
                                    // below uses a different rule.
                                    gridGr[idx + 1, i].Tag = rc;
                                    if (rc == 100 && !Config.Instance.AllowMeterDataEdit)//если расчетное значение
                                        gridGr[idx + 1, i].ReadOnly = true;
                                }
                                // нет строки, создаем пустую
                                if (!foundRow)
                                {
                                    // A feeder with no profile data still gets one row carrying
                                    // its name, id and coefficient, with the same zero-fill rule.
                                    i = gridGr.Rows.Add();
                                    //заполняем 0
                                    if (cbUseEmpty60.Checked)
                                    {
                                        for (int j1 = 2; j1 < gridGr.Columns.Count; j1++)
                                        {
                                            gridGr[j1, i].Value = "0";
                                            gridGr[j1, i].Tag = 1;
                                        }
                                    }

                                    //заполняем направление
                                    gridGr[0, i].Value = r[1];
                                    //ставим фидер
                                    gridGr[FID_IDX, i].Value = r[0];
                                    //ставим в коэф
                                    gridGr["koef60", i].Value = r["koef"];
                                }
                                // The last channel's row never sees a dr change, so RefreshPotr
                                // runs for it here. The next feeder's first row takes its index
                                // from Rows.Add anyway.
                                if (i >= 0)
                                    RefreshPotr(i);
                                i++;
                            }
                        }
                        else if (TCData.SelectedPage == tabGr30)
                        {
                            // v is the interval of the feeder's meter record with no end date. It
                            // decides below whether half-hour cells are locked.
                            int v = dm.GetNumberNE("SELECT s.value FROM t_schet t, sp_grcom s WHERE idfiders = {0} AND dt_end is null AND t.idgrcom = s.idgrcom", r[0]);                            

                            if (Config.Instance.DB_TYPE == "MS")
                            {
                                // Same aggregation as the hourly query, but into half-hours,
                                // (ind-1)/(30/grinterval) + 1, and intervals above 30 minutes are
                                // excluded. With 15-minute data, inds 1 and 2 give 1 and inds 3
                                // and 4 give 2; with 30-minute data ind is unchanged.
                                sql = @"SELECT v.idfiders, min(v.dt) AS dt, round(max(v.ind-1)/(30/v.grinterval),0,1) + 1 AS ind, v.dr, sum(v.val) AS val,  max(v.rcode) AS rcode, max(h25) as h25 FROM (SELECT d.val, d.rcode, d.val_pokaz, d.idfiders, d.dt, d.ind, d.dr, g.value AS grinterval, h25 FROM d_gr d, t_schet s, sp_grcom g WHERE d.idfiders={0} and d.dt>={1} and dt<{2} and dr={3} and d.idfiders = s.idfiders AND s.idschet = {4}fgetidschet(d.idfiders, d.dt) AND s.idgrcom = g.idgrcom ) v WHERE v.grinterval <= 30 GROUP BY v.idfiders, v.dr, v.grinterval, round((v.ind-1)/(30/v.grinterval),0,1), h25 order by idfiders,h25,ind,dr";
                            }
                            else
                            {
                                sql = @"SELECT v.idfiders, min(v.dt) AS dt, trunc(max(v.ind - 1)/(30/v.grinterval)) + 1 AS ind, v.dr, sum(v.val) AS val,  max(v.rcode) AS rcode, max(h25) as h25 FROM (SELECT d.val, d.rcode, d.val_pokaz, d.idfiders, d.dt, d.ind, d.dr, g.value AS grinterval, h25 FROM d_gr d, t_schet s, sp_grcom g WHERE d.idfiders={0} and d.dt>={1} and dt<{2} and dr={3} and d.idfiders = s.idfiders AND s.idschet = {4}fgetidschet(d.idfiders, d.dt) AND s.idgrcom = g.idgrcom ) v WHERE v.grinterval <= 30 GROUP BY v.idfiders, v.dr, v.grinterval, trunc((v.ind-1)/(30/v.grinterval)), h25 order by idfiders,h25,ind,dr";
                            }
                            sql = string.Format(sql, r[0], MainVar.DateToDateFormat(dtGr30.Value), MainVar.DateToDateFormat(dtGr30.Value.AddDays(1)), GrDr30, MainVar.FuncPrefix);
                            

                            sTable = "ds_Gr30";

                            if (dm.ExecQry(ds, sTable, sql))
                            {
                                // Unlike the hourly branch, row1 is never set back, and the query
                                // asks for the single channel GrDr30, so each feeder gets one row.
                                // The result of Rows.Add is not kept, and i matches the new row
                                // only because every earlier feeder added exactly one row.
                                bool row1 = true;
                                bool foundRow = false;
                                foreach (DataRow r1 in ds.Tables[sTable].Rows)
                                {
                                    //30-минутки в графиках
                                    foundRow = true;

                                    if (row1)
                                    {
                                        //создаем пустую строку
                                        gridGr30.Rows.Add();
                                        //заполняем 0
                                        if (cbUseEmpty30.Checked)
                                        {
                                            for (int j1 = 2; j1 < gridGr30.Columns.Count; j1++)
                                            {
                                                gridGr30[j1, i].Value = "0";
                                                gridGr30[j1, i].Tag = 1;
                                            }
                                        }
                                        else if (v > 30)
                                        {
                                            for (int j1 = 2; j1 < gridGr30.Columns.Count; j1++)
                                            {
                                                gridGr30[j1, i].ReadOnly = true;
                                                gridGr30[j1, i].Style.BackColor = Color.LightGray;
                                            }
                                        }
                                        //заполняем направление
                                        gridGr30[0, i].Value = r[1];
                                        //ставим фидер
                                        gridGr30[FID_IDX30, i].Value = r1[0];
                                        //ставим в коэф
                                        gridGr30["koef30", i].Value = r["koef"];
                                        //гасим флаг обнов строки
                                        row1 = false;
                                    }
                                    //получили индекс получасовки
                                    int idx = Convert.ToInt32(r1["ind"]);
                                    if (r1["h25"].ToString() == "1")
                                    {
                                        // Rows flagged h25 = "1" move 42 places, so inds 7 and 8
                                        // become 49 and 50. The ed49_30 and ed50_30 columns are
                                        // then shown and, when v exceeds 30, locked and greyed as
                                        // well.
                                        idx += 42;
                                        gridGr30.Columns["ed49_30"].Visible = true;
                                        gridGr30.Columns["ed50_30"].Visible = true;
                                        cb25h30.Checked = true;
                                        cb25h30.Enabled = true;
                                        if (v > 30)
                                        {
                                            gridGr30["ed49_30", i].ReadOnly = true;
                                            gridGr30["ed50_30", i].ReadOnly = true;
                                            gridGr30["ed49_30", i].Style.BackColor = Color.LightGray;
                                            gridGr30["ed50_30", i].Style.BackColor = Color.LightGray;
                                        }
                                    }

                                    //если надо писать коэф, то пересчитываем
                                    if (cb30Koef.Checked)
                                    {
                                        if (r1["val"].ToString() != "")
                                            gridGr30[idx + 1, i].Value = (double.Parse(r1["val"].ToString()) *
                                                double.Parse(r["koef"].ToString())).ToString();
                                    }
                                    else
                                        gridGr30[idx + 1, i].Value = r1["val"];
                                    //получили признак получасовки
                                    int rc = Convert.ToInt32(r1[5]);
                                    gridGr30[idx + 1, i].Tag = rc;
                                    if (rc != 107 && !Config.Instance.AllowMeterDataEdit)//если расчетное значение
                                        gridGr30[idx + 1, i].ReadOnly = true;
                                }
                                // нет строки, создаем пустую
                                if (!foundRow)
                                {
                                    // An empty result still gives the feeder one row, under the
                                    // same zero-fill and lock rules.
                                    gridGr30.Rows.Add();
                                    //заполняем 0
                                    if (cbUseEmpty30.Checked)
                                    {
                                        for (int j1 = 2; j1 < gridGr30.Columns.Count; j1++)
                                        {
                                            gridGr30[j1, i].Value = "0";
                                            gridGr30[j1, i].Tag = 1;
                                        }
                                    }
                                    else if (v > 30)
                                    {
                                        for (int j1 = 2; j1 < gridGr30.Columns.Count; j1++)
                                        {
                                            gridGr30[j1, i].ReadOnly = true;
                                            gridGr30[j1, i].Style.BackColor = Color.LightGray;
                                        }
                                    }
                                    //заполняем направление
                                    gridGr30[0, i].Value = r[1];
                                    //ставим фидер
                                    gridGr30[FID_IDX30, i].Value = r[0];
                                    //ставим в коэф
                                    gridGr30["koef30", i].Value = r["koef"];
                                }
                                // Half-hour totals are refreshed through RefreshPotr30 for the
                                // feeder's row, and then i moves on to the next feeder's index.
                                if (i >= 0)
                                    RefreshPotr30(i);
                                i++;
                            }
                        }
                        else if (TCData.SelectedPage == tcPotr)
                        {
                            // Sums val by default, real_val with cbPotrKoef and pr_val with
                            // cbPotrPrognosis, which wins when both are checked. The column name
                            // is spliced into the SQL as {0}.
                            string ss = "val";
                            if (cbPotrKoef.Checked)
                                ss = "real_val";
                            if (cbPotrPrognosis.Checked)
                                ss = "pr_val";
                            //выводим значения со всех направлений на выбранную дату и все сут.
                            dm.ExecQry(ds, "potr",
                                "select NameFider, coalesce(val, 0) as Val, cast(null as double precision) as new_val, f.idFiders, " +
                                    "(select max(dt) from t_FidersControlDate cd " +
                                    "where cd.idFiders=f.idFiders and dt<={1}) as edGRControlDate " +
                                    "from t_Fiders f " +
                                    "left join (" +
                                        "select cast(round(cast(sum({0}) as " + (Config.Instance.DB_TYPE == "MS" ? "double precision" : "numeric") + "), 5) as double precision) as val, idFiders " +
                                        "from d_gr30 " +
                                        "where idFiders in ({3}) and dr={4} and dt>={1} and dt<{2} " +
                                        "group by idFiders" +
                                    ") d on f.idFiders=d.idFiders " +
                                    "where f.idFiders in ({3}) " +
                                    "order by f.idFiders",
                                    ss, MainVar.DateToDateFormat(dtPotrB.Value.Date),
                                    MainVar.DateToDateFormat(dtPotrE.Value.Date.AddDays(1)),
                                    sIdFiders, GrDrCons);
                            // The grid shows ds's "potr" table, which is why the empty-selection
                            // path clears that table rather than the grid.
                            gridPotr.DataSource = ds;
                            gridPotr.DataMember = "potr";
                            //гасим подсветку для типа обходчика 107 - результат расчета разности
                            for (int t = 0; t < gridPotr.Rows.Count; t++)
                            {
                                // The Tags are set again after every binding.
                                gridPotr[1, t].Tag = 100;
                                gridPotr[2, t].Tag = 107;
                            }
                            bPotrLoaded = true;
                        }

                        else if (TCData.SelectedPage == tabNoBalance)
                        {
                            //получаем дату учета
                            DateTime dt = new DateTime(0);
                            // Start date of the feeder's open meter record. Without a record, dt
                            // stays at DateTime(0), the year-1 minimum, so the check below never
                            // fires.
                            object o = dm.GetObjectEx("select dt_start from t_schet where idfiders={0} and dt_end is null", r[0]);
                            if (o != null)
                                dt = (DateTime)o;
                            // A search start earlier than the meter start shows a warning, moves
                            // dtB to the meter start and ends the whole refresh with no gaps
                            // listed for any feeder.
                            if (dt > dtB.Value)
                            {
                                Err.ShowError(ARM.Properties.CommonResource.cWarning,
                                    ARM.Properties.CommonResource.cSearchDate + " " + dt.ToString(MainVar.cDTime));
                                dtB.Value = dt;
                                return;
                            }

                            //Устанавливаем длительность периода поиска
                            o = dm.GetObjectEx("select s.value from t_schet t, sp_grcom s where idfiders={0} and dt_end is null and t.idgrcom = s.idgrcom", r[0]);
                            int PeriodLen = 30;
                            // The profile interval in minutes defaults to 30. A failed TryParse
                            // writes 0 into PeriodLen, hence the reset.
                            if (o != null && !int.TryParse(o.ToString(), out PeriodLen))
                                PeriodLen = 30;

                            btTnPost.Enabled = false;
                            // Readings run from dtB to the end of dtE's day, ordered by dt. The
                            // clcDrTn channel string is spliced in as "dr = value", so it has to
                            // hold a single number.
                            sql = "select idfiders,dt,ind,rcode,dr,val from d_gr where idfiders={0} and dt>={1} and dt<{2} and dr={3} order by dt";
                            sql = string.Format(sql, r[0], MainVar.DateToDateFormat(dtB.Value), MainVar.DateToDateFormat(dtE.Value.AddDays(1))
                                , clcDrTn.GetChannelsStr);
                            sTable = "ds_Tn";

                            // Gap-scan state: dtCurr is the timestamp expected next, eStarted
                            // marks an open gap, endDT is the gap's start, and dVal is the sum of
                            // rcode 202/107 values inside it (-1 when there are none).
                            bool eStarted = false;
                            DateTime endDT = new DateTime(0);

                            DateTime eDT;
                            double dVal = -1;
                            bool firstTime = true;

                            if (dm.ExecQry(ds, sTable, sql))
                            {
                                DateTime dtCurr = dtB.Value.Date;
                                int rcode = 0;
                                foreach (DataRow dr in ds.Tables[sTable].Rows)
                                {
                                    // The if only governs the assignment: the braced block after
                                    // it runs for every row, and firstTime turns false as soon as
                                    // any row exists.
                                    if (firstTime)
                                        firstTime = false;
                                    {
                                        if (!eStarted)
                                        {
                                            // A gap opens when a row's time differs from the
                                            // expected one or its rcode is 202 or 107. It starts
                                            // at the expected time, not at the row's time, and the
                                            // opening rcode is kept for tagging.
                                            if (dtCurr != (DateTime)dr[1] || Convert.ToInt32(dr[3]) == 202 || Convert.ToInt32(dr[3]) == 107)
                                            {
                                                endDT = dtCurr;
                                                eStarted = true;
                                                dVal = -1;
                                                rcode = Convert.ToInt32(dr[3]);
                                            }
                                        }
                                        if (eStarted)
                                        {
                                            // Inside a gap, rcode 202/107 rows add their val, and
                                            // any other rcode closes the gap at that row's time,
                                            // even the row that opened it. With PeriodLen 30:
                                            // 00:00 normal, 00:30 rcode 202 val 2, 01:00 rcode 202
                                            // val 3, 01:30 normal gives 00:30–01:30, 60 minutes,
                                            // sum 5.
                                            if (Convert.ToInt32(dr[3]) == 202 || Convert.ToInt32(dr[3]) == 107)
                                            {
                                                if (dVal < 0) dVal = 0;
                                                dVal = dVal + (double)dr[5];
                                            }
                                            else
                                            {
                                                eDT = (DateTime)dr[1];
                                                eStarted = false;
                                                // Expectation resumes one period after the reading
                                                // that closed the gap.
                                                dtCurr = eDT.AddMinutes(PeriodLen);
                                                grTn.Rows.Add();
                                                grTn[0, i].Value = r[1];
                                                grTn[1, i].Value = endDT.ToString("dd.MM.yyyy HH:mm") + "-" + eDT.ToString("dd.MM.yyyy HH:mm");
                                                grTn[2, i].Value = (eDT - endDT).TotalMinutes;
                                                if (dVal >= 0)
                                                {
                                                    grTn[3, i].Value = Math.Round(dVal, 5);
                                                    if (rcode == 107)
                                                        grTn[3, i].Tag = 107;
                                                }
                                                grTn[4, i].Value = 0.0;
                                                grTn[5, i].Value = r[0];
                                                grTn[6, i].Value = dr[4];
                                                grTn[7, i].Value = endDT;
                                                grTn[8, i].Value = eDT;
                                                grTn[9, i].Value = PeriodLen;
                                                i++;
                                                rcode = 0;
                                            }
                                        }
                                        else dtCurr = dtCurr.AddMinutes(PeriodLen);
                                    }
                                }
                            }
                            // A gap still open after the last row runs to the end of dtE's day. No
                            // rows at all, from an empty result or a failed query, is one gap over
                            // the whole range, unless that range ends after now; then continue
                            // skips the feeder. Here column 6 gets the channel string and dVal is
                            // not rounded.
                            if (eStarted || firstTime)
                            {
                                DateTime dtE1 = dtE.Value.Date.AddDays(1);
                                if (firstTime)
                                {
                                    if (dtE1 > DateTime.Now)
                                        continue;
                                    endDT = dtB.Value.Date;
                                }
                                eDT = dtE.Value.Date.AddDays(1);
                                grTn.Rows.Add();
                                grTn[0, i].Value = r[1];
                                grTn[1, i].Value = endDT.ToString("dd.MM.yyyy HH:mm") + "-" + eDT.ToString("dd.MM.yyyy HH:mm");
                                grTn[2, i].Value = (eDT - endDT).TotalMinutes;
                                if (dVal >= 0)
                                    grTn[3, i].Value = dVal;
                                grTn[4, i].Value = 0.0;
                                grTn[5, i].Value = r[0];
                                grTn[6, i].Value = clcDrTn.GetChannelsStr;
                                grTn[7, i].Value = endDT;
                                grTn[8, i].Value = eDT;
                                grTn[9, i].Value = PeriodLen;
                                i++;
                            }
                        }
                        // Only the consumption branch sets this; the return still runs the finally
                        // block.
                        if (bPotrLoaded) return;
                    }
                }
            }
            finally
            { Cursor.Current = c; }
        }

        #endregion
    }
}
