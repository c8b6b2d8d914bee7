/*
 * Builds a balance report in grdZ for the node chosen in Tree. For each selected OBJECT node it
 * lists the cells inside it, the feeders or links in each cell with their meter readings and
 * consumption per direction, and each station fed from that feeder during the period. Each cell
 * ends with totals and a loss figure. RefreshGrid drives the whole path: it turns the selection
 * into a comma list of node ids, runs SQL through TreeDM into named tables of the shared DataSet
 * ds, then appends grid rows and sums values as it goes. The period comes from dtBeg and dtEnd,
 * and txtDeep and txtDeep2 set how many days before the start a reading may date from.
 */
using ARM;
using ARM.Consol;
using ARM.Forms;
using ARM.Print;
using ARM.Properties;
using ARM.RetailParamForms;
using ComponentFactory.Krypton.Toolkit;
using ComponentFactory.Krypton.Navigator;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using Select.HtmlToPdf;
using ZedGraph;
using ARM.CustomForms;
using ARM.Data;
using System.Security.Principal;
using System.Xml.Serialization;
using System.Collections;
using ARM.Express;

namespace ARM
{   
    public partial class AccZvitBForm : Form
    {
        /// <summary>
        /// Rows are appended in a fixed order: object header, cell row, one row per cell feeder and
        /// direction, one row per station feeder, and a summary row closing each cell.
        /// </summary>
        void RefreshGrid()
        {
            // Clearing first means an empty selection leaves an empty grid rather than the
            // previous report.
            grdZ.Rows.Clear();
            if (Tree.SelectedNode == null) return;


            // The report is built from the node GetResOBJNode returns for the selected tree node;
            // if there is none, the call ends with the grid empty.
            curNode = GetResOBJNode((ConfTreeNode)Tree.SelectedNode, "");
                if (curNode == null) return;
           

            // The wait form is created once and kept in the field, so later refreshes reuse the
            // same instance.
            if (waitForm == null)
                waitForm = new DoWait(null, null, CommonResource.lbMessage + "...", null) { FormStyle = DoWait.Style.Marquee };

            waitForm.Busy();

            // nodeLS is a comma-separated list of node ids below curNode; it is used both for the
            // feeder check below and inside the IN lists of later queries.
            string nodeLS = GetNodeListDown(curNode, "" ); //выбранные узлы

            if (nodeLS == "") nodeLS = "0"; //если не выбрали узлы, устанавливаем 0 для запросов

            string q = "";
            string fidersIDLS = "";

            // Each id in the list is queried on its own, so one bad id only drops that id's
            // feeders.
            List<string> spz = nodeLS.Split(',').ToList();
            List<string> idz = new List<string>();
            List<string> temp_idz = new List<string>();

            foreach (string n in spz)
            {
                // fgetnodefidersid returns the feeder ids under one node.
                q = string.Format("select id as idfiders from fgetnodefidersid({0})", n);
                try
                {
                    // temp_idz is reassigned on the next line, so Clear only empties the list left
                    // from the previous pass.
                    temp_idz.Clear();
                    temp_idz = MainVar.localDM.ExecQryNE(q, new object[0]).Rows.Cast<DataRow>()
                                    .Select(r => r["idfiders"].ToString()).ToList();
                    
                    // Union merges without duplicates, e.g. {1,2} followed by {2,5} gives {1,2,5};
                    // a node whose query throws is skipped by the catch.
                    IEnumerable<string> Union = idz.Union(temp_idz);

                    idz = Union.ToList();
                }
                catch{continue; }
                
            }

            // The joined list is only used to test whether any feeder lies under the selection.
            if (idz.Count > 0) fidersIDLS = string.Join(",", idz);

            // With no feeders the wait form is hidden and the grid stays empty.
            if (fidersIDLS == "")
            {
                waitForm.NotBusy();
                return;
            }

            string tmpNodeList = nodeLS;
            List<string> tmpNodeList2 = new List<string>();

            // Duplicate ids are removed from nodeLS, e.g. "4,7,4" becomes "4,7", before it goes
            // into the IN lists.
            tmpNodeList2 = tmpNodeList.Split(',')
                .Select(x => x)
                    .Distinct().ToList();
            
            tmpNodeList = string.Join(",", tmpNodeList2.ToArray());
            
            nodeLS = tmpNodeList;

            if (nodeLS == "")
            {
                waitForm.NotBusy();
                return;
            }

            // Both header grids get centred column headers.
            DataGridViewCellStyle hdrStyle = grdZH.ColumnHeadersDefaultCellStyle;
            DataGridViewCellStyle hdrStyle2 = grdZH2.ColumnHeadersDefaultCellStyle;
            hdrStyle2.Alignment = hdrStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            string startDate, dtNextBegDay, dtPreBegDay, plusStartDate;
            int dayDeep, dayDeep2;
            string dayDeepBegDate, dayDeep2BegDate;
            int showBytesTips;
            string fiderQry;
            string fiderSql;
            string calcPowerFormula;
            string oldRecQry;

            // Every row defaults to AliceBlue, selection included; object header and summary rows
            // override the colour below.
            grdZ.DefaultCellStyle.BackColor = grdZ.DefaultCellStyle.SelectionBackColor = Color.AliceBlue;

            DateTime dtPlus = dtBeg.Value;
            // startDate is the first day of the period.
            startDate = MainVar.DateToDateFormat(dtPlus.Date);
            dtPlus = dtEnd.Value;
            // dtNextBegDay is the day after the last day, used as an exclusive end bound.
            dtNextBegDay = MainVar.DateToDateFormat(dtPlus.Date.AddDays(1));
            dtPlus = dtEnd.Value;
            dtPreBegDay = MainVar.DateToDateFormat(dtPlus.Date.AddDays(-1));


            dayDeep = 0;
            // An empty field is written back as "0"; text that does not parse leaves dayDeep at 0,
            // since TryParse sets it to 0 on failure.
            txtDeep.Text = txtDeep.Text.Trim() == "" ? "0" : txtDeep.Text.Trim();
            int.TryParse(txtDeep.Text, out dayDeep);

            dtPlus = dtBeg.Value;
            // dayDeepBegDate is the earliest date a start reading may come from, e.g. a start on
            // the 10th with depth 3 gives the 7th.
            dayDeepBegDate = MainVar.DateToDateFormat(dtPlus.Date.AddDays(-1 * dayDeep));


            dayDeep2 = 0;
            txtDeep2.Text = txtDeep2.Text.Trim() == "" ? "0" : txtDeep2.Text.Trim();
            int.TryParse(txtDeep2.Text, out dayDeep2);

            dtPlus = dtBeg.Value;
            // dayDeep2BegDate works the same way but bounds how old the end reading in fiderQry
            // may be.
            dayDeep2BegDate = MainVar.DateToDateFormat(dtPlus.Date.AddDays(-1 * dayDeep2));


            dtPlus = dtBeg.Value;
            // plusStartDate and plusEndDate are date-time bounds of the whole period; the end is
            // midnight after dtEnd, so the last day is included.
            plusStartDate = MainVar.DateToDateTimeFormat(dtPlus.Date);
            dtPlus = dtEnd.Value;
            string plusEndDate = MainVar.DateToDateTimeFormat(dtPlus.Date.AddDays(1));



            // This is the divisor {4} in the consumption formula; with 1, real_potr equals potr
            // times koef.
            showBytesTips = 1;

            // MsDb picks the cast syntax used to turn eval minus bval into potr.
            bool MsDb = MainVar.cDB_TYPE == "MS";


            fiderSql = "";
            // Template for feeders and links directly under the node given in {21}. The join with
            // generate_series(1,2) yields two rows per node, dr 1 and dr 2, one per direction.
            // bval is the newest zn1 with dt from {23} to {5}, eval the newest from {24} to {6}.
            // potr is their difference rounded to five decimals, and real_potr is potr times koef
            // divided by {4}. The meter join keeps meters whose span overlaps {5}..{6}. Because
            // {1} is passed as "1 <> 1", the CASE always appends the meter serial to namefider.
            fiderQry = @"
     SELECT {0}fgetfiderpath(objref, 0) as fiderpath,
     CASE WHEN {1} THEN namefider ELSE namefider {2} ' (' {2} (SELECT cast(serial as {10}) FROM t_schet WHERE idschet = {0}fgetidschet(objref,null)) {2} ')' END as namefider, serial,
     dr as drs, bval, eval, {3} as potr, koef, {3} * koef / {4} as real_potr, objref, 1 as zn, dr, '' as vt, '' as nb1, '' as nb2, '' as prim1, '' as prim2,
    idnode, {0}fgetparentnodeid(idnode, 'OBJECT') as parOBJ, {0}fgetparentnodeid(idnode, '{20}') as parKTP, typedenom, parentref, idschet
 FROM
 (	select objref, nodename as namefider, s.serial, s.idschet, tdr.dr as dr,
     (select zn1 from d_autoread where idFiders=objref and dt<= {5} and dt >= {23} and dr = tdr.dr order by dt desc limit 1) as bval,
     (select zn1 from d_autoread where idFiders=objref and dt<= {6} and dt >= {24} and dr = tdr.dr order by dt desc limit 1) as eval,
     {0}fgetfiderkoefau(objref, {22}) as koef, idnode, typedenom, parentref
from t_conftree ct join generate_series(1,2) as tdr(dr) on 1=1
 left join t_schet s on ct.objref=s.idfiders and ((s.dt_end is null or s.dt_end >= {5}) and s.dt_start <={6} )
where (typedenom = 'FIDER' OR typedenom = 'LINK') and parentref = {21}
 ) v
 ORDER BY parOBJ, parKTP, dr ";

            // Sums real_val minus real_val2 in d_gr30 for direction 1 of the feeder behind node
            // {0}, over dt from {1} up to but not including {2}.
            calcPowerFormula = @"select sum(real_val - real_val2) from d_gr30
where idfiders = (select objref from t_conftree where idnode = {0} and typedenom in ('FIDER','LINK') )
and dr=1 and dt >= {1} and dt < {2}";

            // For each feeder or link under node {0}, this gives which dr counts as incoming and
            // which as outgoing. The node parameters HP_CALC_DR_IN/OUT are used when
            // HP_LINK_SPEC_PARAM is '1', otherwise the feeder parameters CALC_DR_IN/OUT.
            oldRecQry = @"
select ct.idnode, objref as idfiders,
case when np1.paramval='1' then np2.paramval else fp1.val end as DR_IN,
case when np1.paramval='1' then np3.paramval else fp2.val end as DR_OUT
from t_conftree ct
 left join t_nodeparam np1 on ct.idnode=np1.idnode and np1.paramdenom='HP_LINK_SPEC_PARAM'
 left join t_nodeparam np2 on ct.idnode=np2.idnode and np2.paramdenom='HP_CALC_DR_IN'
 left join t_nodeparam np3 on ct.idnode=np3.idnode and np3.paramdenom='HP_CALC_DR_OUT'
 left join t_fidersparam fp1 on ct.objref=fp1.idfiders and fp1.paramname='CALC_DR_IN'
 left join t_fidersparam fp2 on ct.objref=fp2.idfiders and fp2.paramname='CALC_DR_OUT'
where ct.parentref={0} and (typedenom='FIDER' or typedenom='LINK')";

            //запросы
            string nodeQry = string.Format(
               @"select idnode, nodename from t_conftree where typedenom = 'OBJECT' and idnode in ({0}) order by sortnum ", nodeLS); //узлы 

            // Loads the selected OBJECT nodes, in sortnum order, into dsPS; a failed query ends
            // the method here.
            if (string.IsNullOrEmpty(nodeQry) || !TreeDM.ExecQry(ds, "dsPS", nodeQry, new object[0])) return; //проверка запроса, если не пустой, то выполняем



            // The value column headers show the period bounds.
            grdZH2.Columns["col06"].HeaderText = CommonResource.lblFrom + " " + dtBeg.Value.ToShortDateString();
            grdZH2.Columns["col07"].HeaderText = CommonResource.lblTo + " " + dtEnd.Value.ToShortDateString();




            // Each object gets a light blue header row with its name in bold in col101.
            foreach (DataRow thisPS in ds.Tables["dsPS"].Rows)
            {
                int newRow = grdZ.Rows.Add();

                grdZ["col101", newRow].Style.Font = new Font(grdZ.Font, FontStyle.Bold);
                grdZ.Rows[newRow].DefaultCellStyle.BackColor = Color.LightBlue;

                string idPS = thisPS["idnode"].ToString();

               grdZ.Rows[newRow].Cells["col101"].Value = thisPS["nodename"].ToString();

                // Selects the feeders and links in nodeLS that sit inside a PL node of this
                // object. In the result, idnode is the PL node, while nodename and objref belong
                // to the feeder itself.
                string lsQry = string.Format(
                    @"select pl.idnode, cn.nodename, cn.typedenom, cn.objref from t_conftree cn inner join 
(select idnode, nodename from t_conftree where typedenom = 'PL' and parentref = {1} ) pl  on cn.parentref = pl.idnode
where (cn.typedenom = 'FIDER' or cn.typedenom = 'LINK') and cn.idnode in ({0}) 
order by cn.sortnum  ",
                    nodeLS, idPS);

                // A failed query skips the object; only its header row remains.
                if (string.IsNullOrEmpty(lsQry) || !TreeDM.ExecQry(ds, "dsPL", lsQry, new object[0])) continue; //фидера привязанные к ячейкам

                foreach (DataRow thisLSVL in ds.Tables["dsPL"].Rows)
                {
                    // Per-cell totals: F1PL/F2PL hold the cell feeder consumption in its incoming
                    // and outgoing directions, KtpF1/KtpF2 the station consumption in dr 1 and dr
                    // 2, and OutToKTP the d_gr30 sums for station feeders.
                    double totalF1PL, totalF2PL;
                    totalF1PL = 0;
                    totalF2PL = 0;
                    double totalKtpF1 = 0;
                    double totalKtpF2 = 0;
                    double totalOutToKTP = 0;

                    // Fills dsFider with the feeders under this PL node, read at the period start
                    // and at midnight after the period end.
                    fiderSql = string.Format(fiderQry, MainVar.FuncPrefix, "1 <> 1",
                        MainVar.DbPlus, MsDb ? "cast(str(eval - bval, 15, 5) as float)" : "cast(round(cast(eval - bval as numeric), 5) as double precision)", showBytesTips,
                        plusStartDate, plusEndDate, "", "", "",
                        MainVar.cDB_TYPE == "ORA" ? "varchar2(20)" : "varchar", "", "", "", "", "", "", "", "", "", nodeKTP, thisLSVL["idnode"].ToString(), startDate,
                        dayDeepBegDate, dayDeep2BegDate);

                    if (string.IsNullOrEmpty(fiderSql) || !TreeDM.ExecQry(ds, "dsFider", fiderSql, new object[0])) continue; //выполнение запроса, если не пустой

                    // Only the first row of dsInOut is read below, so the first feeder listed
                    // under the cell decides which directions count as in and out.
                    TreeDM.ExecQry(ds, "dsInOut", oldRecQry, thisLSVL["idnode"].ToString());


                    newRow = grdZ.Rows.Add();

                    // curRow keeps the cell row, so the loss figures computed after all stations
                    // can be written back into it.
                    int curRow = newRow;

                    grdZ.Rows[newRow].Cells["col102"].Value = thisLSVL["nodename"].ToString();

                    Dictionary<int, List<DateTime>> dict = new Dictionary<int, List<DateTime>>();
                    List<int> listSchetID = new List<int>();

                    // Lists the distinct meters behind the cell's feeder rows; rows without a
                    // meter are left out.
                    listSchetID = ds.Tables["dsFider"].AsEnumerable().Where(row => !row.IsNull("idschet")).Select(row => row.Field<int>("idschet")).Distinct().ToList();

                    
                    // More than one meter means the meter changed within the period; readings are
                    // then taken per meter instead of from fiderQry.
                    bool MSS = listSchetID.Count > 1;

                   
                    if (MSS)
                    {
                       
                        foreach(int ID in listSchetID)
                        {
                            // Each meter's start is moved up to the period start if earlier, e.g.
                            // a meter started on the 1st with a period from the 5th gets the 5th.
                            DateTime DT_Start = TreeDM.GetDateTimeNE(string.Format("select dt_start from t_schet where idschet = {0}", ID), new object[0]);
                            DateTime DT_End = TreeDM.GetDateTimeNE(string.Format("select dt_end from t_schet where idschet = {0}", ID), new object[0]);
                            DT_Start = DT_Start < dtBeg.Value.Date ? dtBeg.Value.Date : DT_Start;
                            // A meter with no end date is treated as running to the end of the
                            // period, that is to the start of the day after it.
                            DT_End = DT_End == DateTime.MinValue ? dtEnd.Value.Date.AddDays(1) : DT_End;
                            // dict maps each meter id to its clamped start and its end.
                            dict[ID] = new List<DateTime> { DT_Start, DT_End };
                           
                        }

                    }

                    // One row per feeder and direction; serial, bval and eval come from fiderQry
                    // first and may be replaced below.
                    foreach (DataRow thisFider in ds.Tables["dsFider"].Rows)
                    {


                        double CalcVal = 0, bval = 0, eval = 0;

                        // The end reading uses a strict dt < bound, so a reading exactly at a
                        // meter's end is not taken as its end value; the start query includes its
                        // bound.
                        string oldReadingEND = @"
select zn1 from d_autoread where idFiders = {0}
and dt< {2}  
and dt >= {3}  
and dr = {1} order by dt desc limit 1";

                        string oldReadingSTART = @"
select zn1 from d_autoread where idFiders = {0}
and dt<= {2}  
and dt >= {3}  
and dr = {1} order by dt desc limit 1";

                        newRow = grdZ.Rows.Add();
                        grdZ.Rows[newRow].Cells["col105"].Value = thisFider["serial"].ToString();
                        grdZ.Rows[newRow].Cells["col106"].Value = thisFider["bval"].ToString();
                        grdZ.Rows[newRow].Cells["col107"].Value = thisFider["eval"].ToString();

                        if (MSS)
                        {
                            if (!thisFider.IsNull("idschet") && dict.ContainsKey(int.Parse(thisFider["idschet"].ToString())))
                            {
                                // Both per-meter readings use the period start minus dayDeep as
                                // their lower bound; dayDeep2 plays no part here.
                                string localStartDate = MainVar.DateToDateFormat(dtBeg.Value.Date.AddDays(-1 * dayDeep));

                                List<DateTime> temp = dict[int.Parse(thisFider["idschet"].ToString())];
                                DateTime dtDayEndIntervalSchet = temp[1];

                                // The meter's end is used as the reading bound only if it is no
                                // later than the day after the period end. Otherwise the start of
                                // the day after the period end is used.
                                string plusEndDateForSchet = dtDayEndIntervalSchet <= dtEnd.Value.AddDays(1) ?
                                    MainVar.DateToDateTimeFormat(dtDayEndIntervalSchet) : MainVar.DateToDateTimeFormat(dtEnd.Value.Date.AddDays(1));

                                // The start reading is the last one at or before the meter's
                                // start, the end reading the last one before its end; both are no
                                // earlier than the same earliest date.
                                bval = Convert.ToDouble(TreeDM.GetDoubleNE(string.Format(oldReadingSTART,
                                    thisFider["objref"].ToString(), thisFider["dr"].ToString(), MainVar.DateToDateTimeFormat(temp[0]), localStartDate)));
                                
                                // eval is the last reading before the meter's end bound, no older
                                // than the same lower bound.
                                eval = Convert.ToDouble(TreeDM.GetDoubleNE(string.Format(oldReadingEND, thisFider["objref"].ToString(),
                                    thisFider["dr"].ToString(), plusEndDateForSchet, localStartDate)));

                                grdZ.Rows[newRow].Cells["col106"].Value = bval.ToString();
                                grdZ.Rows[newRow].Cells["col107"].Value = eval.ToString();
                            }
                            
                        }

                        grdZ.Rows[newRow].Cells["col108"].Value = thisFider["koef"].ToString();
                        if (MSS)
                        {
                            // With several meters, consumption is (eval - bval) times koef, e.g.
                            // (150 - 100) × 20 = 1000. A row whose meter is not in dict keeps bval
                            // and eval at 0 and shows 0.
                            CalcVal = (eval - bval) * Convert.ToDouble(thisFider["koef"].ToString());
                            grdZ.Rows[newRow].Cells["col109"].Value = CalcVal == 0 ? "0" : CalcVal.ToString("F0");
                        }
                        else {
                            // With one meter or none, real_potr from the query is shown, rounded
                            // to whole units; an empty value shows as 0.
                            grdZ.Rows[newRow].Cells["col109"].Value = (thisFider["real_potr"].ToString() == "") ? "0" : Convert.ToDouble(thisFider["real_potr"].ToString()).ToString("F0");
                        }



                        // The displayed, rounded value is what gets added, so the totals are sums
                        // of rounded numbers. A row whose dr matches both dr_in and dr_out counts
                        // in both totals.
                        if (thisFider["dr"].ToString() == ds.Tables["dsInOut"].Rows[0]["dr_in"].ToString())
                            totalF1PL += Convert.ToDouble(grdZ.Rows[newRow].Cells["col109"].Value.ToString());
                        if (thisFider["dr"].ToString() == ds.Tables["dsInOut"].Rows[0]["dr_out"].ToString())
                            totalF2PL += Convert.ToDouble(grdZ.Rows[newRow].Cells["col109"].Value.ToString());


                    }

                   
                    // Each switch record gets dtend set to the next switch date of the same
                    // station, or to the day after the period if there is none. The kept records
                    // belong to this feeder and overlap the period, so each row is one span during
                    // which the station hung on this feeder.
                    string kTPSMenu = string.Format(@"select idktp, idfider, dt, dtend, c.nodename  from
(select *, coalesce((select min(dt) from t_switchktp s2 where s2.idktp=s1.idktp and s2.dt>s1.dt), {2}) as dtend
 from t_switchktp s1) s left join t_conftree c   on s.idktp = c.idnode
   where idfider={0} and dt < {2} and dtend > {1}
    order by idktp, dt, dtend ", thisLSVL["objref"].ToString(), startDate, dtNextBegDay, dtPreBegDay);

                    // If this query fails, the cell gets no station rows and no summary row.
                    if (string.IsNullOrEmpty(kTPSMenu) || !TreeDM.ExecQry(ds, "dsKTP", kTPSMenu, new object[0])) continue;
                    


                    foreach (DataRow thisKTP in ds.Tables["dsKTP"].Rows)
                    {

                        // The window for this span is the switch time when it is real and inside
                        // the period, otherwise the period edge. E.g. a period of the 1st to 31st
                        // with a switch on the 10th and the next on the 20th gives the 10th to the
                        // 20th.
                        string localStartDate2 = (DateTime)thisKTP["dt"] != getMinDt() && ((DateTime)thisKTP["dt"]) > dtBeg.Value.Date ? MainVar.DateToDateTimeFormat((DateTime)thisKTP["dt"]) : startDate;
                        string localEndDT2 = (DateTime)thisKTP["dtend"] != getMinDt() && ((DateTime)thisKTP["dtend"]) < dtEnd.Value.Date.AddDays(1) ? MainVar.DateToDateTimeFormat((DateTime)thisKTP["dtend"]) : dtNextBegDay;

                        // Fills dsFider again with the feeders under the station, read at the span
                        // bounds, so consumption covers only the time the station was on this
                        // feeder.
                        fiderSql = string.Format(fiderQry, MainVar.FuncPrefix, "1 <> 1",
                            MainVar.DbPlus, MsDb ? "cast(str(eval - bval, 15, 5) as float)" : "cast(round(cast(eval - bval as numeric), 5) as double precision)", showBytesTips,
                            localStartDate2, localEndDT2, "", "", "",
                            MainVar.cDB_TYPE == "ORA" ? "varchar2(20)" : "varchar", "", "", "", "", "", "", "", "", "", nodeKTP, thisKTP["idktp"].ToString(),
                            startDate, dayDeepBegDate, dayDeep2BegDate);

                        if (string.IsNullOrEmpty(fiderSql) || !TreeDM.ExecQry(ds, "dsFider", fiderSql, new object[0])) continue;


                        foreach (DataRow thisFider in ds.Tables["dsFider"].Rows)
                        {
                             // A dr 2 row is shown only when potr is neither "0" nor empty; dr 1
                             // rows always are.
                             if (thisFider["dr"].ToString() == "2" && !(thisFider["potr"].ToString() != null && thisFider["potr"].ToString() != "0" && thisFider["potr"].ToString() != ""))
                             continue;

                            newRow = grdZ.Rows.Add();
                            // The reverse direction is marked with " (A-)", and the Tag keeps the
                            // station id.
                            grdZ.Rows[newRow].Cells["col103"].Value = (thisFider["dr"].ToString() == "1")
                                ? thisKTP["nodename"].ToString() : thisKTP["nodename"].ToString() + " (A-)";
                            grdZ.Rows[newRow].Cells["col103"].Tag = thisKTP["idktp"].ToString();
                            
                                // col104 shows the SH parameter of the transformer whose id is
                                // stored as ACC_TRANS_POWER on the feeder's node.
                                if (thisFider["typedenom"].ToString() == "FIDER")
                                    grdZ.Rows[newRow].Cells["col104"].Value = TreeDM.GetStringNE(@"select paramval from sp_transparam where paramdenom = 'SH' and idtrans = 
    (select CAST(coalesce(paramval, '0') AS integer) as idT from t_nodeparam where idnode = {0} and paramdenom = 'ACC_TRANS_POWER')", thisFider["idnode"].ToString());
                                else
                                {
                                    // For a LINK, the FIDER node with the same objref is looked up
                                    // first and its parameter is used.
                                    int NODE = TreeDM.GetNumberNE("select idnode from t_conftree where typedenom = 'FIDER' and objref = {0}", thisFider["objref"].ToString());
                                    grdZ.Rows[newRow].Cells["col104"].Value = TreeDM.GetStringNE(@"select paramval from sp_transparam where paramdenom = 'SH' and idtrans = 
    (select CAST(coalesce(paramval, '0') AS integer) as idT from t_nodeparam where idnode = {0} and paramdenom = 'ACC_TRANS_POWER')", NODE);
                                }
                            



                            grdZ.Rows[newRow].Cells["col105"].Value = thisFider["serial"].ToString();
                            grdZ.Rows[newRow].Cells["col106"].Value = thisFider["bval"].ToString();
                            // Tags on the reading cells keep the window bounds the readings were
                            // taken for.
                            grdZ.Rows[newRow].Cells["col106"].Tag = localStartDate2;
                            grdZ.Rows[newRow].Cells["col107"].Value = thisFider["eval"].ToString();
                            grdZ.Rows[newRow].Cells["col107"].Tag = localEndDT2;
                            grdZ.Rows[newRow].Cells["col108"].Value = thisFider["koef"].ToString();
                            grdZ.Rows[newRow].Cells["col109"].Value = (thisFider["real_potr"].ToString() == "") ? "0" : Convert.ToDouble(thisFider["real_potr"].ToString()).ToString("F0");
                           
                            if (thisFider["dr"].ToString() == "1")
                            {
                                totalKtpF1 += Convert.ToDouble(grdZ.Rows[newRow].Cells["col109"].Value.ToString());
                                // Only dr 1 rows get a d_gr30 sum; its rounded form is what is
                                // added to totalOutToKTP.
                                double calcPower = TreeDM.GetDouble(calcPowerFormula, thisFider["idnode"].ToString(), localStartDate2, localEndDT2);
                                grdZ.Rows[newRow].Cells["col110"].Value = calcPower.ToString("F0");
                                totalOutToKTP += Convert.ToDouble(grdZ.Rows[newRow].Cells["col110"].Value.ToString());
                            }
                            else
                                totalKtpF2 += Convert.ToDouble(grdZ.Rows[newRow].Cells["col109"].Value.ToString());

                            // col114 holds the station's ACC_PRIM_OWNER parameter.
                            grdZ.Rows[newRow].Cells["col114"].Value = TreeDM.GetStringNE("select paramval FROM t_nodeparam WHERE idnode = {0} and paramdenom = '{1}' ", thisKTP["idktp"].ToString(), "ACC_PRIM_OWNER");

                           // parentKTP first holds the station's tree parent id and is later
                           // reused for a node or feeder name.
                           string parentKTP = TreeDM.GetStringNE("select parentref from t_conftree where idnode = {0} ", thisKTP["idktp"].ToString());

                            // When the station's tree parent is a different cell, the station was
                            // switched onto this feeder from elsewhere. col102 then names its home
                            // node, this feeder and the switch time, col113 gets ACC_PRIM_WORK
                            // dated at the window start, and Tag "1" marks the row.
                            if (thisLSVL["idnode"].ToString() != parentKTP && thisFider["dr"].ToString() == "1")
                            {
                                grdZ.Rows[newRow].Cells["col113"].Value = TreeDM.GetStringNE("select paramval FROM t_nodeparam WHERE idnode = {0} and paramdenom = '{1}' and dateval = {2} ",
                                    thisKTP["idktp"].ToString(), "ACC_PRIM_WORK", localStartDate2); //принадлежность потребителя
                                parentKTP = TreeDM.GetStringNE("select nodename from t_conftree where idnode = {0} ", parentKTP);
                                grdZ.Rows[newRow].Cells["col102"].Value = string.Format(CommonResource.msgSwitchKtp, parentKTP, thisLSVL["nodename"].ToString(),  thisKTP["dt"].ToString() );
                                grdZ.Rows[newRow].Cells["col113"].Tag = "1";
                            }                                                                                               
                            else
                            {
                                // Otherwise a switch record exactly at the window start or end
                                // shows that the station moved. The match is by equality, so a
                                // bound taken from the period edge only matches a switch at that
                                // exact time.
                                string idfiderKTP_Start = TreeDM.GetStringNE("select idfider from t_switchktp where idktp = {0} and dt = {1}", thisKTP["idktp"].ToString(), localStartDate2);
                                string idfiderKTP_End = TreeDM.GetStringNE("select idfider from t_switchktp where idktp = {0} and dt = {1}", thisKTP["idktp"].ToString(), localEndDT2);

                                if (idfiderKTP_Start != string.Empty)
                                {
                                    grdZ.Rows[newRow].Cells["col113"].Value = TreeDM.GetStringNE("select paramval FROM t_nodeparam WHERE idnode = {0} and paramdenom = '{1}' and dateval = {2} ",
                                    thisKTP["idktp"].ToString(), "ACC_PRIM_WORK", localStartDate2); //принадлежность потребителя

                                    // Names the feeder the station was on before the window start,
                                    // taken from the latest switch earlier than that start.
                                    parentKTP = TreeDM.GetStringNE(@"select namefider from t_fiders
                                    where idfiders = (select idfider from t_switchktp where idktp = {0} and
                                      dt = (select max(dt) from t_switchktp where idktp = {0} and dt<{1}))", thisKTP["idktp"].ToString(), localStartDate2);
                                     grdZ.Rows[newRow].Cells["col102"].Value = string.Format(CommonResource.msgSwitchKtp, parentKTP, thisLSVL["nodename"].ToString(),  thisKTP["dt"].ToString() );
                                    grdZ.Rows[newRow].Cells["col113"].Tag = "1";

                                }
                                else if (idfiderKTP_End != string.Empty)
                                {
                                    grdZ.Rows[newRow].Cells["col113"].Value = TreeDM.GetStringNE("select paramval FROM t_nodeparam WHERE idnode = {0} and paramdenom = '{1}' and dateval = {2} ",
                                    thisKTP["idktp"].ToString(), "ACC_PRIM_WORK", localStartDate2); //принадлежность потребителя


                                    // Names the feeder the station was on before the window end.
                                    parentKTP = TreeDM.GetStringNE(@"select namefider from t_fiders
                                    where idfiders = (select idfider from t_switchktp where idktp = {0} and
                                      dt = (select max(dt) from t_switchktp where idktp = {0} and dt<{1}))", thisKTP["idktp"].ToString(), localEndDT2);
                                    // Names the feeder the station was switched to at the window
                                    // end.
                                    string fiderPathKTP_END = TreeDM.GetStringNE("select namefider from t_fiders where idfiders={0}", idfiderKTP_End);
                                    // The message date is the span end when it falls inside the
                                    // period, otherwise dtEnd's date.
                                    DateTime dtEndd = (DateTime)thisKTP["dtend"] != getMinDt() && ((DateTime)thisKTP["dtend"]) < dtEnd.Value.Date.AddDays(1) ? (DateTime)thisKTP["dtend"] : dtEnd.Value.Date;
                                    grdZ.Rows[newRow].Cells["col102"].Value = string.Format(CommonResource.msgSwitchKtp, parentKTP, fiderPathKTP_END, dtEndd.ToString());
                                    grdZ.Rows[newRow].Cells["col113"].Tag = "1";
                                }
                            }

                        }

                    }

                    // The summary row closes the cell with net station consumption (dr 1 minus dr
                    // 2) and the total d_gr30 output.
                    newRow = grdZ.Rows.Add();
                    grdZ.Rows[newRow].DefaultCellStyle.BackColor = Color.GreenYellow;

                   grdZ.Rows[newRow].Cells["col102"].Value = CommonResource.cSumAll;


                    grdZ.Rows[newRow].Cells["col109"].Value = (totalKtpF1 - totalKtpF2).ToString("F0");
                    grdZ.Rows[newRow].Cells["col110"].Value = totalOutToKTP.ToString("F0");
                    // Loss equals cell input minus output, minus net station consumption, minus
                    // station output. E.g. 10000 in, 0 out, 8000 net and 500 output gives 1500,
                    // which is 15% of input. A zero input leaves the percentage at 0.
                    double totalPowOutKTP = totalF1PL - totalF2PL - (totalKtpF1 - totalKtpF2) - totalOutToKTP;
                    double IzPotr = 0;
                    if (totalF1PL != 0)
                        IzPotr = totalPowOutKTP / totalF1PL * 100;

                    // The loss is written into the cell row saved in curRow, not into the summary
                    // row.
                    grdZ.Rows[curRow].Cells["col111"].Value = IzPotr.ToString("F0");
                    grdZ.Rows[curRow].Cells["col112"].Value = totalPowOutKTP.ToString("F0");
                }
            }
            // The wait form is hidden once every object has been processed.
            waitForm.NotBusy();
        }
    }
}
