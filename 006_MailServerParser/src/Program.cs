using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ARM;
using ARM.Properties;
using Common;
using MailServer.Parser;

namespace MailServer
{
    /// <summary>
    /// The mail server. Every TaskDurationInMin minutes it runs the mail tasks (ms_tasks): the files
    /// of an incoming transport's folder ('I', ms_transport.outbox) go one by one through the parsers
    /// of the transport's tasks into the database, and each file moves to the folder's "done"
    /// subfolder, or to "error" when no task could read and store it; a task of an outgoing
    /// transport ('O') writes its maket of the day before into the transport's folder.
    /// Arguments: "-once" runs one pass and ends; "-date dd.MM.yyyy" sets the day of outgoing makets.
    /// </summary>
    public static class Program
    {
        public static ecLogger Logger;
        public static dbManager dbManager;

        [STAThread]
        static int Main(string[] args)
        {
            Config.Reload();
            MainVar.CurrentAppName = AppList.MAILSERV;
            Logger = new ecLogger(Config.Instance.logDir, MsgType.TRACE, IntPtr.Zero, null);
            Logger.AddPort = false;
            WWErrors.Logger = Logger;

            bool once = args.Contains("-once");
            int d = Array.IndexOf(args, "-date");
            DateTime? date = d >= 0 && d + 1 < args.Length ? DateTime.ParseExact(args[d + 1], MainVar.cDT, null) : (DateTime?)null;

            string[] srv = Config.Instance.Server.Split(':');
            if (srv.Length == 2) int.TryParse(srv[1], out MainVar.DbPort);
            MainVar.ConStr = String.Format(MainVar.GetConStr(), MainVar.GetProviderName(), Config.Instance.UserName, Config.Instance.Password,
                srv[0], Config.Instance.DataBase, MainVar.DbPort);
            MainVar.localDM = new DM();
            if (!MainVar.localDM.Connect(null))
            {
                WWErrors.ToConsole(1, 0, MainVar.localDM.LastError);
                return 1;
            }
            dbManager = new dbManager(MainVar.localDM);

            while (true)
            {
                try
                {
                    RunTasks(date ?? DateTime.Today.AddDays(-1));
                }
                catch (Exception e)
                {
                    WWErrors.ToConsole(1, 0, e.ToString());
                    if (e.Source == DM.DbConnectionLost) MainVar.localDM.Connect(null);
                }
                if (once) return 0;
                Thread.Sleep(TimeSpan.FromMinutes(Math.Max(1, Config.Instance.TaskDurationInMin)));
            }
        }

        public static void RunTasks(DateTime day)
        {
            DataTable tasks = MainVar.localDM.ExecQryNE("select t.idtask, r.direction, r.outbox from ms_tasks t join ms_transport r on r.idtransport = t.idtransport order by t.idtask");
            var incoming = new Dictionary<string, List<MailTaskRecord>>();
            var outgoing = new List<KeyValuePair<MailTaskRecord, string>>();
            foreach (DataRow row in tasks.Rows)
            {
                MailTaskRecord task = dbManager.GetTaskById(Convert.ToInt32(row["idtask"]), day);
                string folder = Path.GetFullPath(row["outbox"].ToString());
                if (row["direction"].ToString().Trim() != "I")
                    outgoing.Add(new KeyValuePair<MailTaskRecord, string>(task, folder));
                else if (incoming.ContainsKey(folder))
                    incoming[folder].Add(task);
                else
                    incoming[folder] = new List<MailTaskRecord> { task };
            }
            foreach (var folder in incoming)
                ReadFolder(folder.Key, folder.Value.ToArray());
            foreach (var task in outgoing)
                WriteMaket(task.Key, day, task.Value);
        }

        /// <summary>
        /// The parser of a task's maket (ms_maket.idmaket; 9 is the 30817 "P" variant).
        /// </summary>
        public static IPMaket CreateParser(MailTaskRecord task)
        {
            switch ((MaketTypes)(task.MaketId == 9 ? (int)MaketTypes.Maket_30817 : task.MaketId))
            {
                case MaketTypes.Maket_30817: return new PMaket30817(task);
                case MaketTypes.Maket_30900: return new PMaket30900(task);
                case MaketTypes.MaketJournal: return new PMaketJournal(task);
                case MaketTypes.Maket_GenerateXLS: return new PMaket_GenerateXLS(task);
                case MaketTypes.Maket_DATAHUB_XLS: return new PMaketDatahubXLS(task);
                case MaketTypes.Maket_MoldovaRB: return new PMaketMoldovaRB(task);
                case MaketTypes.Maket_MoldovaXLS: return new PMaketMoldovaXLS(task);
            }
            return null;
        }

        /// <summary>
        /// Hands each file of an incoming folder to the tasks of the folder's transport in turn,
        /// until one of them reads and stores it.
        /// </summary>
        public static void ReadFolder(string folder, params MailTaskRecord[] tasks)
        {
            if (!Directory.Exists(folder)) return;
            foreach (string file in Directory.GetFiles(folder).OrderBy(f => f))
            {
                string dest = Path.Combine(folder, tasks.Any(t => ReadFile(t, file)) ? "done" : "error");
                Directory.CreateDirectory(dest);
                dest = Path.Combine(dest, Path.GetFileName(file));
                if (File.Exists(dest)) File.Delete(dest);
                File.Move(file, dest);
            }
        }

        /// <summary>
        /// Reads one maket file with the parser of the task's maket and stores it with that same
        /// parser (some parsers hand back their data in an object of another parser's class).
        /// False when the file is not a maket of the task or could not be stored.
        /// </summary>
        public static bool ReadFile(MailTaskRecord task, string file)
        {
            IPMaket parser = CreateParser(task);
            if (parser == null)
            {
                WWErrors.ToConsole(1, task.TransportId, CommonResource.logErrPacketType, task.MaketId, Path.GetFileName(file));
                return false;
            }
            try
            {
                var parsed = new SMaketProcessingResult();
                IPMaket maket;
                using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    maket = parser.DoParsing(fs, ref parsed, task.TransportId);
                if (maket == null || maket.ParamList == null)
                {
                    WWErrors.ToConsole(1, task.TransportId, CommonResource.errProcessBody + " " + Path.GetFileName(file));
                    return false;
                }
                SMaketProcessingResult stored = parser.AddToDataBase(task.TaskId, new IPMaket.SMaketItem { Maket = maket });
                WWErrors.ToConsole(3, task.TransportId, "{0}: {1} {2}%", Path.GetFileName(file), stored.ReturnCode, stored.DataPercentage);
                return true;
            }
            catch (Exception e)
            {
                WWErrors.ToConsole(1, task.TransportId, CommonResource.errProcessBody + " " + Path.GetFileName(file) + ": " + e.Message);
                if (e.Source == DM.DbConnectionLost) throw;
                return false;
            }
        }

        /// <summary>
        /// Writes a task's maket of the given day into the folder, under the task's file mask. A
        /// maket not to be sent (DontSend, or incomplete data for a task that sends only full data)
        /// leaves no file. Returns the file written, or null.
        /// </summary>
        public static string WriteMaket(MailTaskRecord task, DateTime day, string folder)
        {
            IPMaket parser = CreateParser(task);
            if (parser == null) return null;
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, MaskEditF.GetFileNameByMask(task.FileMask, day, task.ObjectId, task.IsFiderListFromRP));
            string specialFileName = "", specialEmailSubject = "";
            SMaketProcessingResult result;
            using (var writer = new StreamWriter(path, false, Encoding.GetEncoding(1251)) { NewLine = "\r\n" })
                result = parser.DoDeParsing(task, day, writer, ref specialFileName, ref specialEmailSubject);
            WWErrors.ToConsole(3, task.TransportId, "{0}: {1} {2}%", Path.GetFileName(path), result.ReturnCode, result.DataPercentage);
            if (result.ReturnCode == eMaketReturnCode.DontSend || (result.ReturnCode == eMaketReturnCode.DataError && task.SendFullDataOnly))
            {
                File.Delete(path);
                return null;
            }
            if (!String.IsNullOrEmpty(specialFileName))
            {
                string special = Path.Combine(folder, specialFileName);
                if (File.Exists(special)) File.Delete(special);
                File.Move(path, special);
                path = special;
            }
            if (result.DataArchiveRequest != null) result.DataArchiveRequest();
            return path;
        }
    }
}
