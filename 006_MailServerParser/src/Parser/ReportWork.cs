using System;
using System.Data;
using ARM;
using Common;
using OfficeOpenXml;

namespace MailServer.Parser
{
    /// <summary>
    /// Fills a report template sheet. A template row holding "{DAY}" is repeated for each day of the
    /// period; "{REPORT}", "{DT_BEGIN}" and "{DT_END}" take the report name and the period; a cell
    /// "{name}" takes the value of the report parameter of that name: its query run with {0} the
    /// chosen feeders (or all), {1} the first day and {2} the day after the last (the day of its
    /// row, in a repeated row).
    /// </summary>
    static class ReportWork
    {
        public static void CopyRowsCols_NewDLL(ReportParams rp, ExcelWorksheet ws, DateTime dtEnd, DateTime dtStart)
        {
            if (ws.Dimension == null) return;
            int lastCol = ws.Dimension.End.Column;
            for (int row = ws.Dimension.Start.Row; row <= ws.Dimension.End.Row; row++)
            {
                for (int col = 1; col <= lastCol; col++)
                {
                    if ((ws.Cells[row, col].Value as string) != "{DAY}") continue;
                    int days = Math.Max(1, (int)(dtEnd.Date - dtStart.Date).TotalDays + 1);
                    if (days > 1) ws.InsertRow(row + 1, days - 1, row);
                    for (int i = 0; i < days; i++)
                    {
                        if (i > 0) ws.Cells[row, 1, row, lastCol].Copy(ws.Cells[row + i, 1]);
                        ws.Cells[row + i, col].Value = dtStart.Date.AddDays(i);
                        ws.Cells[row + i, col].Style.Numberformat.Format = "dd.MM.yyyy";
                    }
                    row += days - 1;
                    break;
                }
            }
        }

        public static void MakeShablon(ExcelWorksheet ws, object form, bool useDb, object tree, ReportParams rp, DataTable dtParam, int idNode,
            string s1, string s2, string s3, bool b1, int i1, DateTime dtStart, DateTime dtEnd)
        {
            if (ws.Dimension == null) return;
            string fiders = String.IsNullOrEmpty(rp.selFiders) ? "select idfiders from t_fiders" : rp.selFiders;
            for (int row = ws.Dimension.Start.Row; row <= ws.Dimension.End.Row; row++)
            {
                DateTime? day = null;
                for (int col = 1; col <= ws.Dimension.End.Column; col++)
                    if (ws.Cells[row, col].Value is DateTime) day = (DateTime)ws.Cells[row, col].Value;
                for (int col = 1; col <= ws.Dimension.End.Column; col++)
                {
                    string text = ws.Cells[row, col].Value as string;
                    if (text == null || !text.StartsWith("{") || !text.EndsWith("}")) continue;
                    string name = text.Substring(1, text.Length - 2);
                    if (name == "REPORT") ws.Cells[row, col].Value = rp.reportName;
                    else if (name == "DT_BEGIN") ws.Cells[row, col].Value = dtStart.ToString(MainVar.cDT);
                    else if (name == "DT_END") ws.Cells[row, col].Value = dtEnd.ToString(MainVar.cDT);
                    else
                    {
                        foreach (DataRow p in dtParam.Rows)
                        {
                            if (p["name"].ToString() != name) continue;
                            DateTime b = day ?? dtStart.Date, e = (day ?? dtEnd.Date).AddDays(1);
                            DataTable v = DataModule.localDM.ExecQryNE(p["sqltext"].ToString(), fiders, MainVar.DateToDateFormat(b), MainVar.DateToDateFormat(e));
                            ws.Cells[row, col].Value = v != null && v.Rows.Count > 0 && !(v.Rows[0][0] is DBNull) ? v.Rows[0][0] : null;
                        }
                    }
                }
            }
        }
    }
}
