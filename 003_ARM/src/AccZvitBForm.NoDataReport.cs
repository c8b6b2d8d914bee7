using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using BelleTor;
using DataTreeDenominator;
using ARM.Properties;


#if usesynhro
using ARMSinhro;
#endif


namespace ARM 
    {
    public partial class AccZvitBForm : Form
        {
        void RefreshGridNoData()
            {
            Dictionary<string, string> DType = new Dictionary<string, string>();
            List<ConfTreeNode> DictREMFider = new List<ConfTreeNode>();
            panND.Visible = false;
            panNDItog.Visible = true;
            panNDItog.Dock = DockStyle.Fill;
            grdND.Rows.Clear();
            if(Tree.SelectedNode == null)
                return;
            string strdr = "1";
            string nodeliststr = "";
            string nodelistAll = "";
            string nodelistFider = "";
            List<string> nodelist = new List<string>();
            foreach(MWTreeNodeWrapper w in Tree.SelNodes.Values)
                {
                if(((ConfTreeNode)w.Node).TypeDenom == "BALANCE04")
                    {
                    DictREMFider = GetNodeListDownREM((ConfTreeNode)w.Node);
                    break;
                    }
                else
                    {
                    curNode = GetResOBJNode((ConfTreeNode)w.Node, "REM");
                    if(!DictREMFider.Contains(curNode))
                        DictREMFider.Add(curNode);
                    }
                }
            foreach(ConfTreeNode n in DictREMFider)
                {
                nodeliststr = GetNodeListDownWithoutLinkPL(n, "");
                DType.Add(n.Name, nodeliststr);
                nodelistAll = nodelistAll + "," + nodeliststr;
                }
            nodelistAll = nodelistAll.Trim(',');
            nodelist = nodelistAll.Split(',').Select(x => x).Distinct().ToList();
            nodelistFider = string.Join(",", nodelist.ToArray());
            if(nodelistFider == "") return;
            if(waitForm == null) waitForm = new DoWait(null, null, CommonResource.lbMessage + "...") { FormStyle = DoWait.Style.Marquee };
            waitForm.Busy();
            string dataTimeStr = MainVar.DateToDateFormat(System.DateTime.Now.Date);
            string sql = String.Empty;
            string TableName = String.Empty;
            TableName = "tblND";
            sql = string.Format(@"
SELECT 
	bval,  dr, idfiders, idnode, {0}fgetparentnodeid(idnode, 'OBJECT') as parOBJ, 
{0}fgetparentnodeid(idnode, 'SHINA_KTP') as parKTP, {0}fgetparentnodeid(idnode, 'REM') as parREM
FROM
(	SELECT f.idfiders, {0}fgetpokaz(f.idfiders, {1}, tdr.dr,1) as bval, ct.idnode, tdr.dr as dr
	FROM
	 t_fiders f  join channels_get_all() tdr on f.idfiders=tdr.idfiders  
     join t_conftree ct on f.idfiders = ct.objref 
      and  idnode in ({3})  
      and tdr.dr in ({2})
) v
WHERE bval is null   
ORDER BY parRem, parOBJ, parKTP, idfiders ", MainVar.FuncPrefix, dataTimeStr, strdr, nodelistFider);
            if(string.IsNullOrEmpty(sql) || !TreeDM.ExecQry(ds, TableName, sql))
                {
                waitForm.NotBusy();
                return;
                }
            grdND.ColumnHeadersDefaultCellStyle.Alignment = grdND2.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grdND.DefaultCellStyle.BackColor = grdND2.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.AliceBlue;
            int j, cntND, cntNDItog, allpointND, allpointWithoutND;
            string subqry = @"
SELECT count(distinct id) FROM fgetnodefidersid({0}) as f LEFT JOIN t_schet s ON f.id = s.idfiders AND coalesce(s.dt_end, {1}) > {2}
inner join t_conftree as c on f.id = c.objref and  idnode in ({3}) ";
            cntND = 0;
            cntNDItog = 0;
            allpointND = 0;
            allpointWithoutND = 0;
            var listSortREM = new List<int>();
            foreach(int idREM in ds.Tables[TableName].AsEnumerable().Select(row => row.Field<int>("parREM")).ToList().Distinct().ToList())
                {
                cntND = 0;
                cntNDItog = 0;
                j = grdND.Rows.Add();
                grdND.Rows[j].Cells["colND1"].Value = TreeDM.GetStringNE("select nodename from t_conftree where idnode = {0}", idREM);
                cntND = ds.Tables[TableName].AsEnumerable().Count(row => row.Field<int>("parREM") == idREM);
                nodeliststr = DType[idREM.ToString()];
                cntNDItog = TreeDM.GetNumber(subqry, idREM, MainVar.DateToDateFormat(System.DateTime.MaxValue), MainVar.DateToDateTimeFormat(System.DateTime.Now), nodeliststr);
                int prc = (int)System.Math.Round((cntND * 100.0) / cntNDItog);
                grdND.Rows[j].Cells["colND2"].Value = cntNDItog; 
                grdND.Rows[j].Cells["colND3"].Value = cntND; 
                grdND.Rows[j].Cells["colND4"].Value = prc.ToString() + "%";
                grdND.Rows[j].Cells["colND4"].Style.ForeColor = System.Drawing.Color.Red;
                allpointND += cntND;
                allpointWithoutND += cntNDItog;
                }
            j = grdND.Rows.Add();
            grdND.Rows[j].DefaultCellStyle.Font = new Font(grdND.Font, FontStyle.Bold);
            grdND.Rows[j].DefaultCellStyle.BackColor = Color.GreenYellow;
            grdND.Rows[j].Cells["colND1"].Value = "Всього:";
            int prc1 = allpointWithoutND == 0 ? 0 : (int)System.Math.Round((allpointND * 100.00) / allpointWithoutND);
            grdND.Rows[j].Cells["colND2"].Value = allpointWithoutND;
            grdND.Rows[j].Cells["colND3"].Value = allpointND;
            grdND.Rows[j].Cells["colND4"].Value = prc1.ToString() + "%";
            grdND.Rows[j].Cells["colND4"].Style.ForeColor = System.Drawing.Color.Red;
            waitForm.NotBusy();
            RefreshMenu();
            }
        void RefreshGridNoDataDetail()
            {
            Dictionary<string, string> DType = new Dictionary<string, string>();
            List<ConfTreeNode> DictREMFider = new List<ConfTreeNode>();
            panNDItog.Visible = false;
            panND.Visible = true;
            panND.Dock = DockStyle.Fill;
            grdND2.Rows.Clear();
            if(Tree.SelectedNode == null)
                return;
            string strdr = "1";
            string nodeliststr = "";
            string nodelistAll = "";
            string nodelistFider = "";
            List<string> nodelist = new List<string>();
            foreach(MWTreeNodeWrapper w in Tree.SelNodes.Values)
                {
                if(((ConfTreeNode)w.Node).TypeDenom == "BALANCE04")
                    {
                    DictREMFider = GetNodeListDownREM((ConfTreeNode)w.Node);
                    break;
                    }
                else
                    {
                    curNode = GetResOBJNode((ConfTreeNode)w.Node, "REM");
                    if(!DictREMFider.Contains(curNode))
                        DictREMFider.Add(curNode);
                    }
                }
            foreach(ConfTreeNode n in DictREMFider)
                {
                nodeliststr = GetNodeListDownWithoutLinkPL(n, "");
                DType.Add(n.Name, nodeliststr);
                nodelistAll = nodelistAll + "," + nodeliststr;
                }
            nodelistAll = nodelistAll.Trim(',');
            nodelist = nodelistAll.Split(',').Select(x => x).Distinct().ToList();
            nodelistFider = string.Join(",", nodelist.ToArray());
            if(nodelistFider == "") return;

            if(waitForm == null) waitForm = new DoWait(null, null, CommonResource.lbMessage + "...") { FormStyle = DoWait.Style.Marquee };
            waitForm.Busy();
            string dataTimeStr = MainVar.DateToDateFormat(System.DateTime.Now.Date);
            string sql = String.Empty;
            string TableName = String.Empty;
            TableName = "tblND";
            sql = string.Format(@"
SELECT 
	bval,  dr, idfiders, idnode, {0}fgetparentnodeid(idnode, 'OBJECT') as parOBJ, 
{0}fgetparentnodeid(idnode, 'SHINA_KTP') as parKTP, {0}fgetparentnodeid(idnode, 'REM') as parREM
FROM
(	SELECT f.idfiders, {0}fgetpokaz(f.idfiders, {1}, tdr.dr,1) as bval, ct.idnode, tdr.dr as dr
	FROM
	 t_fiders f  join channels_get_all() tdr on f.idfiders=tdr.idfiders  
     join t_conftree ct on f.idfiders = ct.objref 
      and  idnode in ({3})  
      and tdr.dr in ({2})
) v
WHERE bval is null   
ORDER BY parREM, parOBJ, parKTP, idfiders ", MainVar.FuncPrefix, dataTimeStr, strdr, nodelistFider);
            if(string.IsNullOrEmpty(sql) || !TreeDM.ExecQry(ds, TableName, sql))
                {
                waitForm.NotBusy();
                return;
                }

            grdND2.ColumnHeadersDefaultCellStyle.Alignment = grdND2.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            grdND2.DefaultCellStyle.BackColor = grdND2.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.AliceBlue;
            int j;
            int prevREM;
            prevREM = -1;
            var listSortREM = new List<int>();
            foreach(int idREM in ds.Tables[TableName].AsEnumerable().Select(row => row.Field<int>("parREM")).ToList().Distinct().ToList())
                {
                if(prevREM != -1)
                    {
                    j = grdND2.Rows.Add();
                    grdND2.Rows[j].DefaultCellStyle.BackColor = System.Drawing.Color.Yellow;
                    }
                var listSortPS = new List<int>();
                listSortPS = ds.Tables[TableName].AsEnumerable().Where(row => row.Field<int>("parREM") == idREM).Select(row => row.Field<int>("parOBJ")).ToList().Distinct().ToList();

                int prevPSOBJ, prevFider, fiderId;
                prevPSOBJ = -1;
                prevFider = -1;
                foreach(int idPSOBJ in listSortPS)
                    {
                    var listSortKTP = new List<int>();
                    listSortKTP = ds.Tables[TableName].AsEnumerable().Where(row => row.Field<int>("parREM") == idREM && row.Field<int>("parOBJ") == idPSOBJ).Select(row => row.Field<int>("parKTP")).ToList().Distinct().ToList();
                    foreach(int idKTP in listSortKTP)
                        {
                        j = grdND2.Rows.Add();
                        if(idREM != prevREM)
                            {
                            grdND2.Rows[j].Cells["colREM22"].Value = TreeDM.GetStringNE("select nodename from t_conftree where idnode = {0}", idREM);
                            }
                        if(idPSOBJ != prevPSOBJ)
                            {
                            grdND2.Rows[j].Cells["colPS2"].Value = TreeDM.GetStringNE("select nodename from t_conftree where idnode = {0}", idPSOBJ);
                            }
                        grdND2.Rows[j].Cells["colKTP2"].Value = TreeDM.GetStringNE("select nodename from t_conftree where idnode = {0}", idKTP);
                        fiderId = TreeDM.GetNumber("SELECT idfider FROM t_switchktp where idktp = {0} and dt = (select max(dt) from t_switchktp where idktp = {0}) ", idKTP);
                        if(fiderId != prevFider)
                            {
                            grdND2.Rows[j].Cells["colFider2"].Value = TreeDM.GetStringNE("SELECT namefider FROM t_fiders where idfiders= {0} ", fiderId);
                            }
                        else
                            {
                            grdND2.Rows[j].Cells["colFider2"].Value = (j == 1) ? "" : grdND2.Rows[j - 1].Cells["colFider2"].Value;
                            }
                        prevFider = fiderId;
                        prevPSOBJ = idPSOBJ;
                        prevREM = idREM;
                        }
                    }
                }
            waitForm.NotBusy();
            RefreshMenu();
            }
        void RefreshMenu()
            {
            btExcel.Enabled = (TCZ.SelectedPage == tabZvitB) ? grdZ.Rows.GetRowCount(DataGridViewElementStates.Visible) > 0 :
            (TCZ.SelectedPage == tabZvitI)                   ? grdInput.Rows.GetRowCount(DataGridViewElementStates.Visible) > 0 :
            (TCZ.SelectedPage == tabZvitP)                   ? grdP.Rows.GetRowCount(DataGridViewElementStates.Visible) > 0 :
            grdND.Rows.GetRowCount(DataGridViewElementStates.Visible) > 0 && !cbDetail.Checked || grdND2.Rows.GetRowCount(DataGridViewElementStates.Visible) > 0 && cbDetail.Checked;
            }

        private static string GetFiderList(ConfTreeNode CurNode, Boolean fromLinks = true)
            {
            if(CurNode.TypeDenom == "FIDER" || fromLinks && CurNode.TypeDenom == "LINK") return CurNode.IdReal.ToString();
            if(CurNode.TypeDenom == "METER") return ((ConfTreeNode)CurNode.Parent).IdReal.ToString();
            string res = "";
            string comma = "";
            foreach(ConfTreeNode n in CurNode.Nodes)
                {
                if(n.TypeDenom == "FIDER" || fromLinks && CurNode.TypeDenom == "LINK")
                    {
                    res = res + comma + n.IdReal.ToString();
                    comma = ",";
                    }
                else
                    {
                    string tmp = GetFiderList(n, fromLinks);
                    if(tmp != "")
                        {
                        res = res + comma + tmp;
                        comma = ",";
                        }
                    }
                }
            return (res);
            }

        private string GetNodeListDown(ConfTreeNode curNode, string nodetype = "")
            {
            string res = string.Empty;
            if(curNode != null)
                {
                if(nodetype == "")
                    {
                    if(curNode.TypeDenom == "FIDER" || curNode.TypeDenom == "LINK") return curNode.Name;
                    if(curNode.TypeDenom == "METER") return curNode.Parent.Name;
                    }
                else
                    {
                    if(curNode.TypeDenom == nodetype) return curNode.Name;
                    }

                if(nodetype == "")
                    res = curNode.Name;
                else
                    {
                    if(curNode.TypeDenom == nodetype) res = curNode.Name;
                    }
                }
            foreach(ConfTreeNode n in curNode == null ? Tree.Nodes : curNode.Nodes)
                {
                string tmp = GetNodeListDown(n, nodetype);
                if(tmp != "")
                    res = res + "," + tmp;
                }
            return (res.Trim(','));
            }
        private string GetNodeListDownWithoutLinkPL(ConfTreeNode curNode, string nodetype = "")
            {
            string res = string.Empty;
            if(curNode != null)
                {
                if(nodetype == "")
                    {
                    if(curNode.TypeDenom == "FIDER" || curNode.TypeDenom == "LINK" && ((ConfTreeNode)curNode.Parent).TypeDenom == "SHINA_KTP") return curNode.Name;
                    if(curNode.TypeDenom == "METER") return curNode.Parent.Name;
                    }
                else
                    {
                    if(curNode.TypeDenom == nodetype) return curNode.Name;
                    }

                if(nodetype == "" && curNode.TypeDenom == "LINK" && ((ConfTreeNode)curNode.Parent).TypeDenom == "SHINA_KTP")
                    res = curNode.Name;
                else
                    {
                    if(curNode.TypeDenom == nodetype) res = curNode.Name;
                    }
                }
            foreach(ConfTreeNode n in curNode == null ? Tree.Nodes : curNode.Nodes)
                {
                string tmp = GetNodeListDownWithoutLinkPL(n, nodetype);
                if(tmp != "")
                    res = res + "," + tmp;
                }
            return (res.Trim(','));
            }

        private List<ConfTreeNode> GetNodeListDownREM(ConfTreeNode curNode)
            {
            List<ConfTreeNode> retDict = new List<ConfTreeNode>();
            if(curNode != null)
                {
                if(curNode.TypeDenom == "BALANCE04")
                    {
                    foreach(ConfTreeNode n in curNode == null ? Tree.Nodes : curNode.Nodes)
                        {
                        if(n.TypeDenom == "RES" || n.TypeDenom == "REM")
                            retDict.Add(n);
                        }
                    }
                }
            return (retDict);
            }

        private void Tree_AfterSelect(object sender, EventArgs e)
            {
            }

        private void pmnCut_Click(object sender, EventArgs e)
            {
            ConfTreeNode node = (ConfTreeNode)Tree.SelectedNode;
            if(node == null || node.TypeDenom == "METER") return;
            else cutNode = node;
            }

        private void pmnPaste_Click(object sender, EventArgs e)
            {
            ConfTreeNode paste_node = (ConfTreeNode)Tree.SelectedNode;
            if(cutNode == null || paste_node == null) return;
            int idNode = int.Parse(cutNode.Name);
            int parent_id = int.Parse(paste_node.Name);
            if(idNode == parent_id) return;
            for(ConfTreeNode p = paste_node; p != null; p = (ConfTreeNode)p.Parent)
                if(p == cutNode) return;
            cutNode.Remove();
            TreeDM.ExecCommand("update t_ConfTree set ParentRef={0} where idNode={1}", parent_id, idNode);
            paste_node.Nodes.Add(cutNode);
            paste_node.Expand();
            Tree.Invalidate();

            string s = string.Format(CommonResource.mMovePoint, cutNode.Text);
            MainVar.ToDbLog(MainVar.DbLogMessageType.MoveNode, idNode, s);
            cutNode = null;
            }

        private void sortBtn_BtnSortClickEvent(object sender, EventArgs e)
            {
            Tree.Param.sortChanged = true;
            Tree.LoadTree("0", false);
            Tree.Param.sortChanged = false;
            delNodes.Clear();
            HideUselessNodes(Tree.Nodes.Cast<ConfTreeNode>().ToList());
            delNodes.ForEach(n => { n.Remove(); });
            }

        private void mnRefresh_Click(object sender, EventArgs e)
            {
            if(Tree.SelectedNode != null)
                {
                Tree.Param.doSelectNode = true;
                Tree.LoadTree(Tree.SelectedNode.Name, Tree.SelectedNode.Parent == null);
                Tree.Param.doSelectNode = false;
                }
            else
                Tree.LoadTree("0", true);
            }
        private void btExcel_Click(object sender, EventArgs e)
            {
            if(TCZ.SelectedPage == tabZvitB) ToExcelLocal(grdZH, grdZH2, grdZ, "RepBalREM");
            if(TCZ.SelectedPage == tabZvitI) ToExcelLocal2(grdInput, grdInputH, grdInputH2, grdInputH3, "RepInputREM");
            if(TCZ.SelectedPage == tabZvitP) ToExcelLocal3(grdPH, grdPH2, grdP, "RepFillREM");
            if(TCZ.SelectedPage == tabZvitND)
                {
                if(cbDetail.Checked)
                    ToExcelLocal4(grdND2, "RepNoData");
                else
                    ToExcelLocal4_Itog(grdND, "RepNoDataItog");
                }
            }



        public void ToExcelLocal(DataGridView grd1, DataGridView grd2, DataGridView grd3, string NameFile)
            {


            try
                {
                Office.ATableDocument ss = Office.ATableDocument.GetInstance();
                if(ss == null)
                    {
                    Err.ShowError(CommonResource.cError + "!", CommonResource.mTableEditorErr);
                    return;
                    }

                string rptPath_ = Application.StartupPath + "\\Reports\\Templates\\" + NameFile + "." + ss.GetDefaultTemplateExtX();
                if(!File.Exists(rptPath_))
                    {
                    rptPath_ = Application.StartupPath + "\\Reports\\Templates\\" + NameFile + "." + ss.GetDefaultTemplateExt();

                    if(!File.Exists(rptPath_))
                        {
                        MessageBox.Show(CommonResource.mReportNotFound + rptPath_);
                        return;
                        }
                    }
                if(waitForm == null) waitForm = new DoWait(null, null, CommonResource.lbMessage + "...") { FormStyle = DoWait.Style.Marquee };
                waitForm.Busy();
                ss.Create(rptPath_, 1);
                int cnt1 = grd1.Columns.Cast<DataGridViewColumn>().Count(c => c.Visible);
                int cnt2 = grd2.Columns.Cast<DataGridViewColumn>().Count(c => c.Visible);
                int cnt3 = grd3.Columns.Cast<DataGridViewColumn>().Count(c => c.Visible);

                ss.SetCellValue(2, 1, curNode.Text);
                string zag = "";
                if(cbTypeDt.SelectedIndex == 0)
                    zag = CommonResource.lblOf + " " + MainVar.GetMonthName(dtBeg.Value.Month) + "  " + dtBeg.Value.Year.ToString() + " " + CommonResource.cYear2;
                else
                    zag = CommonResource.lblOf + " " + CommonResource.cbPeriod + " " + CommonResource.lblFrom + grdZH2.Columns["col06"].HeaderText + " " + CommonResource.lblTo + " " + grdZH2.Columns["col07"].HeaderText;
                ss.SetCellValue(3, 1, zag);

                ss.SetCellValue(6, 6, grdZH2.Columns["col06"].HeaderText);
                ss.SetCellValue(6, 7, grdZH2.Columns["col07"].HeaderText);

                // вывод данных из грида grd3 на лист
                object[,] values = new object[grd3.RowCount, cnt3];
                for(int i = 0; i < grd3.RowCount; i++)
                    {
                    int col = 0;
                    for(int k = 0; k < grd3.Columns.Count; k++)
                        {

                        if(grd3.Columns[k].Visible)
                            {
                            try
                                {
                                string str = grd3.Rows[i].Cells[k].Value.ToString();
                                if(k > 2) str = str.Replace('.', ',');
                                values[i, col] = str;
                                }
                            catch
                                {
                                values[i, col] = grd3.Rows[i].Cells[k].Value;
                                }
                            col++;
                            }
                        }
                    }

                for(int i = 1; i < grd3.RowCount + 4; i++)
                    {
                    int j = 0;
                    for(int k = 1; k < grd3.Columns.Count + 1; k++)
                        {
                        ss.SetCellTextFormat(i, k);
                        j = k;
                        }
                    ss.SetRangeBorder(i + 7, j, 1);
                    //форматирование итоговой строки
                    try
                        {
                        if(values[i, 1] != null)
                            {
                            if(values[i, 1].ToString() == CommonResource.cSumAll)
                                {
                                for(int k = 1; k < grd3.Columns.Count + 1; k++)
                                    {
                                    ss.SetCellColor(i + 8, k, System.Drawing.Color.GreenYellow);
                                    }
                                }
                            }
                        }
                    catch(System.Exception ex)
                        {
                        }
                    }

                ss.SetRangeValue(8, 1, 8 + grd3.Rows.GetRowCount(DataGridViewElementStates.Visible) - 1, 1 + cnt3 - 1, values);

                waitForm.NotBusy();
                ss.Show();
                ss.Release();
                }

            catch(Exception ex)
                {
                waitForm.NotBusy();
                MessageBox.Show(CommonResource.cError + ": " + ex.Message + " " + CommonResource.cLine + ": " +
                    ex.Source, CommonResource.cError);
                }
            }
        }
    }
