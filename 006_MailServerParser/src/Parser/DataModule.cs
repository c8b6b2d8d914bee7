using System;
using System.Data;
using System.IO;
using ARM;
using Common;

namespace MailServer.Parser
{
    /// <summary>
    /// The reports of the report maket: their description (rt_report), templates kept in the
    /// database (rt_reportxls) and parameters (rt_reportparam).
    /// </summary>
    static class DataModule
    {
        public static DM localDM;

        /// <summary>
        /// Fills rp from the rt_report row of rp.reportId: name, template file or the id of the
        /// template kept in the database (-1 for none), sheet number, whether the task's feeders
        /// choose the data.
        /// </summary>
        public static void GetReportParams(ReportParams rp)
        {
            DataTable t = localDM.ExecQryNE("select r.*, x.sha1 from rt_report r left join rt_reportxls x on x.id = r.r_xls where r.r_id = {0}", rp.reportId);
            if (t.Rows.Count == 0) return;
            DataRow r = t.Rows[0];
            rp.reportName = r["r_name"].ToString();
            rp.templateFile = r["r_file"].ToString();
            rp.reportXls = r["r_xls"] is DBNull ? -1 : Convert.ToInt32(r["r_xls"]);
            rp.pageNum = r["r_page"] is DBNull ? 1 : Convert.ToInt32(r["r_page"]);
            rp.chooseFiders = r["choose_fiders"] is DBNull ? 0 : Convert.ToInt32(r["choose_fiders"]);
            rp.sha1 = r["sha1"].ToString();
            rp.ext = rp.reportXls == -1 ? Path.GetExtension(rp.templateFile).TrimStart('.') : "xlsx";
        }

        /// <summary>
        /// Writes the template kept in the database under id to path; with useCache off, or when
        /// the file on disk is not the template's (sha1), the file is written again.
        /// </summary>
        public static int Blob2File(string path, int id, bool noCache, string sha1)
        {
            bool useCache = !noCache && File.Exists(path) && Sha1(path) == (sha1 ?? "").ToUpperInvariant();
            return localDM.Blob2Image(path, "select data from rt_reportxls where id = " + id, useCache);
        }

        private static string Sha1(string path)
        {
            using (var sha = System.Security.Cryptography.SHA1.Create())
            using (var f = File.OpenRead(path))
                return BitConverter.ToString(sha.ComputeHash(f)).Replace("-", "");
        }

        /// <summary>
        /// The parameters of a report (name and query), in a table named alias.
        /// </summary>
        public static DataSet GetParamList(int reportId, string alias)
        {
            var ds = new DataSet();
            localDM.ExecQryNE(ds, alias, "select name, sqltext from rt_reportparam where r_id = {0} order by sortnum", reportId);
            return ds;
        }
    }
}
