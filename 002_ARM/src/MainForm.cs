using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    /// <summary>
    /// Main window of the database tool: the backup folders, backup/restore of a database with
    /// PostgreSQL's pg_dump/pg_restore, renaming a database and the archive database dialog.
    /// </summary>
    public class MainForm : KryptonForm
    {
        public KryptonTextBox tbDir;
        public KryptonTextBox txtAlternatePath;
        private KryptonLabel lDir, lAlternatePath;
        private KryptonButton btArcBase;

        public MainForm()
        {
            lDir = new KryptonLabel { Text = "Backup dir", Location = new System.Drawing.Point(12, 12), AutoSize = true };
            tbDir = new KryptonTextBox { Location = new System.Drawing.Point(12, 32), Width = 360, Text = Path.Combine(Application.StartupPath, "backup") };
            lAlternatePath = new KryptonLabel { Text = "Alternate path (copy of backup)", Location = new System.Drawing.Point(12, 62), AutoSize = true };
            txtAlternatePath = new KryptonTextBox { Location = new System.Drawing.Point(12, 82), Width = 360 };
            btArcBase = new KryptonButton { Location = new System.Drawing.Point(12, 120), Size = new System.Drawing.Size(360, 28) };
            btArcBase.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Архівна БД", "Arc database", "Архивная БД");
            btArcBase.Click += (s, e) => { using (MakeArcBaseF f = new MakeArcBaseF()) f.ShowDialog(this); };
            Controls.AddRange(new Control[] { lDir, tbDir, lAlternatePath, txtAlternatePath, btArcBase });
            Text = "calriVex - " + Config.Instance.Server + ":" + Config.Instance.DataBase;
            ClientSize = new System.Drawing.Size(386, 162);
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Runs a PostgreSQL client program against the operative server with the configured
        /// account; returns its exit code, the error output in err.
        /// </summary>
        private static int RunPg(string exe, string args, out string err)
        {
            string[] srv = Config.Instance.Server.Split(':');
            ProcessStartInfo si = new ProcessStartInfo(exe, "-h \"" + srv[0] + "\" -p " + (srv.Length > 1 ? srv[1] : MainVar.DbPort.ToString())
                + " -U \"" + Config.Instance.UserName + "\" -w " + args)
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true, CreateNoWindow = true };
            si.EnvironmentVariables["PGPASSWORD"] = Config.Instance.Password;
            using (Process p = Process.Start(si))
            {
                p.OutputDataReceived += (s, e) => { };
                p.BeginOutputReadLine();
                err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        // The time-series tables the archive database takes over.
        private static readonly string[] arcTabNames = { "d_autoread", "d_gr", "d_gr30", "d_quality", "d_jurnal", "d_log" };

        /// <summary>
        /// Backs the operative database up into dir (custom format; without the rows of the
        /// archived tables if asked) and copies the file to altPath when one is given. namebak
        /// returns the file, or the error.
        /// </summary>
        public bool Backup(string dir, string altPath, ref string namebak, bool withoutArcData, bool quiet)
        {
            try
            {
                Directory.CreateDirectory(dir);
                namebak = Path.Combine(dir, Config.Instance.DataBase + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".backup");
                string err;
                int code = RunPg("pg_dump", "-F c" + (withoutArcData ? " --exclude-table-data=" + string.Join(" --exclude-table-data=", arcTabNames) : "") + " -f \"" + namebak + "\" \"" + Config.Instance.DataBase + "\"", out err);
                if (code != 0)
                    throw new Exception("pg_dump exitcode = " + code + " " + err);
                if (!string.IsNullOrEmpty(altPath))
                {
                    Directory.CreateDirectory(altPath);
                    File.Copy(namebak, Path.Combine(altPath, Path.GetFileName(namebak)), true);
                }
                calriVex.Program.Logger.ToLog("Backup " + namebak + " created");
                return true;
            }
            catch (Exception x)
            {
                namebak = x.Message;
                calriVex.Program.Logger.ToLog("Backup error: " + x.Message);
                if (!quiet)
                    MessageBox.Show(this, x.Message, Properties.CommonResource.cError);
                return false;
            }
        }

        /// <summary>
        /// Restores a backup file into an existing database; err returns pg_restore's exit code and
        /// its messages when it fails.
        /// </summary>
        public bool Restore(string fileName, string dbName, out string err)
        {
            int code = RunPg("pg_restore", "-d \"" + dbName + "\" \"" + fileName + "\"", out err);
            calriVex.Program.Logger.ToLog("Restore " + fileName + " into " + dbName + ": exitcode = " + code);
            if (code == 0)
                return true;
            err = "pg_restore exitcode = " + code + " " + err;
            return false;
        }

        /// <summary>
        /// Deletes a backup file and, with withCopy, its copy in the alternate path.
        /// </summary>
        public void DelBkpFile(bool withCopy, string fileName)
        {
            if (File.Exists(fileName))
                File.Delete(fileName);
            string copy = txtAlternatePath.Text.Length > 0 ? Path.Combine(txtAlternatePath.Text, Path.GetFileName(fileName)) : "";
            if (withCopy && copy != "" && File.Exists(copy))
                File.Delete(copy);
        }

        /// <summary>
        /// Renames a database through a connection to another database of the server (sysDm),
        /// closing the sessions that still use it.
        /// </summary>
        public void RenameDB(string oldName, string newName, DM sysDm)
        {
            if (MainVar.localDM != null)
                MainVar.localDM.Disconnect();
            Npgsql.NpgsqlConnection.ClearAllPools();
            using (IDbCommand cmd = sysDm.DBCon.CreateCommand())
            {
                cmd.CommandText = "select pg_terminate_backend(pid) from pg_stat_activity where datname = @db and pid <> pg_backend_pid()";
                MainVar.AddParameter(cmd, "db", oldName);
                cmd.ExecuteNonQuery();
            }
            sysDm.ExecCommandNE("ALTER DATABASE \"" + oldName.Replace("\"", "\"\"") + "\" RENAME TO \"" + newName.Replace("\"", "\"\"") + "\"");
            calriVex.Program.Logger.ToLog("Database " + oldName + " renamed to " + newName);
        }

        /// <summary>
        /// Connects the program's data module to the database of that name again.
        /// </summary>
        public void ReconnectToDB(string dbName)
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder { ConnectionString = MainVar.ConStr };
            b["Database"] = dbName;
            MainVar.ConStr = b.ConnectionString;
            if (MainVar.localDM == null)
                MainVar.localDM = new DM();
            MainVar.localDM.Disconnect();
            MainVar.localDM.Connect(MainVar.ConStr);
        }
    }
}
