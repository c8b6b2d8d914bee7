/*
 * Updates the application's modules from the database after login. Check runs a chain of
 * conditions (time since last check, newer server version, update server reachable, request table
 * readable), asks the user, then starts UpdateInThread while a progress dialog is shown modally.
 * The worker runs DownloadFilesToTempFolder, which compares local SHA1 hashes with the t_update
 * list, writes requests into t_update_b and polls for answered rows with hex-encoded contents,
 * then ReplaceOldFiles, which copies those files over the installed ones. The steps share the
 * static updateFiles map and isDoUp flag.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using ICSharpCode.SharpZipLib.Zip;
using ARM.Properties;

namespace ARM
{
    public class Updater
    {
        /// <summary>
        /// Cast from t_update.update_mode; during download only Update mode is treated differently,
        /// by skipping modules missing locally.
        /// </summary>
        public enum CopyMode { Update = 0, New, Delete }     // значения для t_update.update_mode

        /// <summary>
        /// Minimum time between checks, compared in TimeToCheck with the version file's last access
        /// time; it is one second here.
        /// </summary>
        static readonly TimeSpan checkPeriod = new TimeSpan(0, 0, 0, 1); // период проверки обновлений
        static readonly ecLogger logger;      // вывод информации в лог

        static readonly DM dm;

        /// <summary>
        /// Maps each downloaded file under tempPath to its destination under ecPath; filled by
        /// DownloadFilesToTempFolder and read by ReplaceOldFiles.
        /// </summary>
        static readonly Hashtable updateFiles;

        /// <summary>
        /// Both versions are set by ExistNewVersion and used in the prompt and when the version
        /// file is written.
        /// </summary>
        static Version selfVerion;          // версия нашей программы
        static Version serverVerion;        // версия в БД

        static readonly string ecPath;      // путь к RalroLor
        static readonly string versionPath; // путь к версии (в директории утилиты)

        static readonly string tempPath;    // путь к директории временной загрузки модулей

        static readonly ProgressForm _progressForm;
        public Updater() { }

        /// <summary>
        /// Per-row step and running total of the progress percentage passed to the log.
        /// </summary>
        static int fileProcent;
        static int totalProcent;

        /// <summary>
        /// True when every requested file arrived or nothing needed updating; it decides whether
        /// the version file is rewritten.
        /// </summary>
        static bool isDoUp = false;

        /// <summary>
        /// Set by each UnzipArchive call and read right after it by the download loop.
        /// </summary>
        static bool unzipFailed;            // признак ошибки последней распаковки

        // статический конструктор
        static Updater()
        {
            logger = new ecLogger(".updater");

            dm = MainVar.localDM;

            ecPath = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar;
            // When run from a Utils subfolder, the last six characters ("Utils" plus the
            // separator) are cut, so modules resolve against the parent folder: "...\App\Utils\"
            // becomes "...\App\".
            if (ecPath.EndsWith("Utils" + Path.DirectorySeparatorChar))
                ecPath = ecPath.Remove(ecPath.Length - 6, 6);

            versionPath = ecPath + "version";

            tempPath = Path.GetTempPath() + Path.DirectorySeparatorChar + "RalroLorUpdate" + Path.DirectorySeparatorChar;

            updateFiles = new Hashtable();

            _progressForm = new ProgressForm(CommonResource.mECUpdate);
            // Reading Handle creates the progress form's window, so the logger has a handle before
            // the form is shown.
            logger.WinPtr = _progressForm.Handle;
        } // static Update


        // запустить проверку на обновление
        public static void Check()
        {
            logger.ToLog(CommonResource.logCheckUpdates);

            try
            {
                // The conditions run in order and stop at the first false one, so TimeToCheck runs
                // first and ExistNewVersion fills both versions before the prompt uses them.
                if (!(TimeToCheck() && ExistNewVersion() && MainVar.UpServerWorking() && isTableExist())) return;
                DialogResult dlgres =
                    MessageBox.Show(
                        string.Format(CommonResource.mUpdateAvailable, selfVerion, serverVerion), CommonResource.mECUpdate,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

                if (dlgres != DialogResult.OK) return;

                // The download runs on its own thread while ShowDialog blocks this one until the
                // progress form closes.
                Thread th = new Thread(UpdateInThread);
                th.Start();
              
                _progressForm.ShowDialog();
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so update problems are not passed on to the
                // login that called Check.
                logger.ToLog(CommonResource.logUpdateError + " " + e);
            }
            finally
            {
                logger.ToLog(CommonResource.logCheckUpdatesFinished);
            }
        } // public static void Check()


        static void UpdateInThread()
        {
            try
            {
                // The worker thread sets the configured language itself before it logs anything.
                MainVar.SetLanguage(Config.Instance.activeLanguage);
                Thread.Sleep(500);
                if (!DownloadFilesToTempFolder()) return;
                
                // Replacement runs only after a download pass that did not throw; the static
                // isDoUp decides whether the version file is written.
                if (!ReplaceOldFiles(isDoUp)) return;

                logger.ToLog(CommonResource.logUpdateComplete);
            }
            catch (Exception e)
            {
                logger.ToLog(CommonResource.logUpdateError + " " + e);
            }
            finally
            {
                // Runs on success, early return and error alike, giving the final 100 percent that
                // the per-file steps can fall short of.
                logger.ReportProgress(100);
            }
        } // private static void UpdateInThread()


        // заменить устаревшие программы
        private static bool ReplaceOldFiles(bool isDoUp)
        {
            logger.ToLog(CommonResource.logOldFilesReplace);

            // Stops at the first target that cannot be cleared; files already copied stay, and
            // because the version file is unchanged the update is offered again later.
            foreach (string filePath in updateFiles.Keys)
            {
                string copyTo = (string)updateFiles[filePath];

                if (!TryDeleteFile(copyTo))
                {
                    logger.ToLog(string.Format(CommonResource.logNoFileReplace, copyTo));
                    return false;
                }

                // TryDeleteFile has already removed or renamed any existing target, so this copy
                // does not need to overwrite.
                File.Copy(filePath, copyTo);
                string addStr = "";
                try
                {
                    // The file version only decorates the log line; failing to read it is ignored.
                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(filePath);
                    if (myFileVersionInfo.FileVersion != null) addStr = String.Format(" ({0})", myFileVersionInfo.FileVersion);
                }
                catch
                {
                }
                logger.ToLog($@"Файл {copyTo}{addStr} переміщено в папку ЕнергоЦентр"); //update
            }

            // Writing the server version makes ExistNewVersion report no update next time; after a
            // partial download it stays old, so the update is offered again.
            if (isDoUp) File.WriteAllText(versionPath, serverVerion.ToString());

            return true;
        } // private static bool ReplaceOldFiles()


        // download the modified files from the server to the temporary folder
        private static bool DownloadFilesToTempFolder()
        {
            // Cleared so a repeated run does not keep temp paths from an earlier run.
            updateFiles.Clear();

            List<string> toLoad = new List<string>();

            try
            {
                logger.ToLog(CommonResource.logUpdateStart);

                // прежде всего проверяем есть ли сведения об этом запросе в БД, если нет то вернуть максимальное +1,
                // можно заводить последовательность
                int temp;
                // The code treats int.MinValue as the absence of earlier request rows of type 0;
                // otherwise the highest existing request id is reused.
                int n_id = dm.GetNumberNE("select max(u_id) from t_update_b where u_type = {0}", 0);
                if (n_id == int.MinValue)// нет записей, сначала добавляем
                {
                    logger.ToLog($"Попередніх запитів на оновлення в базі не знайдено");
                    n_id = 1;

                    // преобработка если записей нет, добавляем все для обновления
                    DataTable dt = dm.ExecQryNE("select * from t_update");
                    logger.ToLog($"В довіднику знайдено {dt.Rows.Count} модулів для оновлення"); //update

                    // With 3 rows each step adds 100 / 3 = 33, so the running total ends at 99.
                    fileProcent = (dt.Rows.Count == 0) ? 100 : 100 / dt.Rows.Count;
                    totalProcent = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        totalProcent += fileProcent;
                        string path = (string)dr["path"];
                        // A module path must stay inside both the install folder and the temp
                        // folder; a path such as "..\x.dll" resolves outside them and is skipped.
                        if (!IsUnderFolder(ecPath, path) || !IsUnderFolder(tempPath, path))
                        {
                            logger.ToLog($"Некоректний шлях модуля {path}, оновлення пропущено"); //update
                            continue;
                        }
                        string sha1 = (string)dr["sha1"];
                        CopyMode mode = (CopyMode)Convert.ToInt32(dr["update_mode"]);
                        string filePath = Path.Combine(ecPath, path);

                        // A module in Update mode that is not installed is skipped; in other modes
                        // a missing file hashes to an empty string and is requested.
                        if (mode == CopyMode.Update && !File.Exists(filePath))
                        {
                            logger.ToLog(string.Format(CommonResource.logUpdateFileNotFound, path)); //update
                            continue;
                        }

                        // GetSha1 returns uppercase hex, and it is compared exactly with the sha1
                        // column.
                        string LocalModulesHash = GetSha1(filePath);
                        if (LocalModulesHash != sha1)
                        {
                            logger.ToLog(CommonResource.logNeedUpdate + ": " + path, totalProcent);
                            // No request rows exist yet, so a plain insert under id 1 is used;
                            // single quotes in the path are doubled for the SQL literal.
                            dm.ExecCommandNE("insert into t_update_b(u_id, u_path, u_mode, u_type) values({0}, '{1}', 0, {2}) ",
                                 new object[] { n_id, path.Replace("'", "''"), 0 });
                            // Each path is kept in toLoad only once, so the later updateFiles.Add
                            // never meets a duplicate key.
                            if (!toLoad.Contains(path))
                                toLoad.Add(path);
                        }
                        else
                        {
                            logger.ToLog($@"Контрольна сума локального файлу {path} співпала з базою, оновлення не потрібне"); //update

                    }
                    }
                }
                else  // сначала, если есть старые отчиситить неформированные для добавления записи
                {
                    logger.ToLog($"В базі знайдено попередні запити на оновлення"); //update
                    // The reused request is refreshed: rows with mode -1 are removed, every row
                    // gets the current date, and rows in mode 10 become mode 1 so the polling
                    // below picks them up.
                    dm.ExecCommandNE("delete from t_update_b where u_mode = -1 and u_id = {0}", n_id); //update
                    dm.ExecCommandNE("update t_update_b set u_date = {0} where u_id = {1}",
                         new object[] { MainVar.DateToDateFormat(DateTime.Now), n_id });  //update
                    dm.ExecCommandNE("update t_update_b set u_mode = 1 where u_id = {1} and u_mode = 10",
                        new object[] { MainVar.DateToDateFormat(DateTime.Now), n_id });  //update - для совместимости с предыдущим клиентом

                    // преобработка если записей нет, добавляем все для обновления
                    DataTable dt = dm.ExecQryNE("select * from t_update");
                    logger.ToLog($"В довіднику знайдено {dt.Rows.Count} модулів для оновлення"); //update

                    fileProcent = dt.Rows.Count == 0 ? 100 : 100 / dt.Rows.Count;
                    totalProcent = 0;
                    foreach (DataRow dr in dt.Rows)
                    {
                        totalProcent += fileProcent;

                        string path = (string)dr["path"];
                        if (!IsUnderFolder(ecPath, path) || !IsUnderFolder(tempPath, path))
                        {
                            logger.ToLog($"Некоректний шлях модуля {path}, оновлення пропущено"); //update
                            continue;
                        }
                        string sha1 = (string)dr["sha1"];
                        CopyMode mode = (CopyMode)Convert.ToInt32(dr["update_mode"]);
                        string filePath = Path.Combine(ecPath, path);

                        if (mode == CopyMode.Update && !File.Exists(filePath))
                        {
                            logger.ToLog(string.Format(CommonResource.logUpdateFileNotFound, path)); //update
                            continue;
                        }

                        string LocalModulesHash = GetSha1(filePath);
                        if (LocalModulesHash != sha1)
                        {
                            logger.ToLog(CommonResource.logNeedUpdate + ": " + path, totalProcent);
                            // The not-exists guard keeps a single request row per id and path when
                            // this id already holds earlier requests.
                            dm.ExecCommandNE("insert into t_update_b (u_id, u_path, u_mode, u_type) select {0}, '{1}', 0, {2} {3} where not exists (select 1 from t_update_b where u_id={0} and u_path='{1}')",
                            n_id, path.Replace("'", "''"), 0, MainVar.OraDual);
                            if (!toLoad.Contains(path))
                                toLoad.Add(path);
                        }
                        else
                            {
                            logger.ToLog($@"Контрольна сума локального файлу {path} співпала з базою, оновлення не потрібне");//update

                    }
                }
                }

                // Nothing to download counts as a complete update, so the version file will be
                // written.
                if (toLoad.Count == 0)  // если модификаций нет, то выходим
                {
                    logger.ToLog(CommonResource.mNoResults);
                    isDoUp = true;
                    return true;
                }

                logger.ToLog($"Надіслано запит на оновлення {toLoad.Count} файлів");//update
                // Up to 12 polling passes; each pass that leaves files outstanding is followed by
                // a 15-second sleep, so the wait can reach about three minutes.
                temp = 12;
                while (temp > 0)
                {
                    if (temp == 12)
                        logger.ToLog(CommonResource.lbMessage);
                    temp--;
                    // Iterates backwards so RemoveAt(i) does not shift the entries still to be
                    // visited.
                    for (int i = toLoad.Count - 1; i >= 0; i--)
                    {
                        string path = toLoad[i];
                        // Only rows with mode 1 count as answered; paths without one are retried
                        // on the next pass.
                        DataTable dt = dm.ExecQryNE("select * from t_update_b where u_id = {0} and u_mode = 1 and u_path = '{1}' ",
                                             n_id, path.Replace("'", "''"));

                        if (dt.Rows.Count == 0) // пустая деталька - идём дальше
                            continue;

                        DataRow dr = dt.Rows[0];
                        string tPath = tempPath + path + ".zip";
                        string dirPath = Path.GetDirectoryName(tPath);
                        if (!Directory.Exists(dirPath))
                            Directory.CreateDirectory(dirPath);
                        // With MainVar.UseZipUpdate the blob is written as the path plus ".zip"
                        // and unpacked beside it, otherwise straight to the final temp path; a
                        // write failure leaves the path for the next pass.
                        long sz = Blob2File(path, MainVar.UseZipUpdate ? tPath : tempPath + path, n_id, true);
                        if (sz == -1)
                        {
                            logger.ToLog(string.Format(CommonResource.logFileLoadError, path));
                            continue;
                        }

                        if (MainVar.UseZipUpdate)
                        {
                            logger.ToLog("Розпаковка файла: "+ tPath);
                            UnzipArchive(tPath, String.Empty);
                            // A failed unpack removes any partial output and leaves the path in
                            // toLoad for another pass.
                            if (unzipFailed)
                            {
                                try { File.Delete(tempPath + path); } catch { }
                                continue;
                            }
                        }

                        // Registering the file and removing it from toLoad happen together, so
                        // each path reaches updateFiles at most once.
                        updateFiles.Add(tempPath + path, ecPath + path);
                        toLoad.RemoveAt(i);

                            logger.ToLog(CommonResource.logLoadComlete + ": " + path);//update
                    }

                    if (toLoad.Count == 0)
                        break;

                    Thread.Sleep(15000);
                }
                // Leftover paths mean a partial download: isDoUp becomes false, so the files that
                // did arrive are still copied but the version stays old.
                if (toLoad.Count > 0)
                {
                    logger.ToLog(CommonResource.logNotFoundFiles);
                    isDoUp = false;
                    foreach (string path in toLoad)
                        logger.ToLog(CommonResource.logFileLoadErr + ": " + path);
                }
                else
                    isDoUp = true;

                logger.ToLog(CommonResource.logLoadComlete); //update
                        }
                    catch (Exception e)
                    {
                // Any exception, including those from the SQL calls or the hex parsing in
                // Blob2File, ends the download with false, and UpdateInThread then skips
                // replacement.
                logger.ToLog(CommonResource.logFileLoadErr, e);
                isDoUp = false;
                        return false;
                    }

                    return true;
                }

        private static long Blob2File(string path, string tPath, int id, bool overide)
        {
            // With overide false an existing file is kept and its length returned without a query;
            // the only caller here passes true.
            if (File.Exists(tPath) && !overide)
                return new FileInfo(tPath).Length;

            string sHex =
                dm.GetString(
                    "select u_text from t_update_b where u_id = {0} and u_mode = 1 and u_path = '{1}'",
                    id, path.Replace("'", "''"));
            // The query and hex conversion are outside the try, so their exceptions reach the
            // caller.
            byte[] arBytes = HexToBytes(sHex);
            int size = arBytes.Length;
            try
            {
                FileMode fm = overide ? FileMode.Create : FileMode.CreateNew;
                FileStream fs = new FileStream(tPath, fm, FileAccess.Write, FileShare.Write);
                fs.Write(arBytes, 0, size);
                fs.Close();
            }
            catch (Exception e)
            {
                // -1 signals a write failure; otherwise the number of bytes written is returned.
                size = -1;
                logger.ToLog(CommonResource.logFileLoadErr, e);
            }

            

            return size;
        }

        public static byte[] HexToBytes(string s)
        {
            // Each byte takes two hex digits followed by one separator character, with none after
            // the last, so a string of length 3n-1 holds n bytes: "0A-FF-10" has length 8, giving
            // 8 / 3 + 1 = 3 bytes read at offsets 0, 3 and 6.
            int len = s.Length / 3 + 1;
            byte[] num = new byte[len];
            for (int i = 0; i < len; i++)
                num[i] = byte.Parse(s.Substring(i * 3, 2), NumberStyles.HexNumber);
            return num;
        }

        /// <summary>
        /// распаковываем скачанный модуль
        /// </summary>
        /// <param name="zipFile"></param>
        /// <param name="fileName"></param>
        public static void UnzipArchive(string zipFile, string fileName)
        {
            // Extracts into the archive's own folder, so the module lands at the temp path the
            // caller expects; fileName is FastZip's file filter, and an empty string extracts
            // every entry.
            string outDir = Path.GetDirectoryName(zipFile);
            unzipFailed = false;
            try
            {
                FastZip fastZip = new FastZip();
                fastZip.ExtractZip(zipFile, outDir, fileName);
            }
            catch (Exception e)
            {
                logger.ToLog($"Помилка розпаковки файла {zipFile}", e);
                unzipFailed = true;
                // Only a file named by the filter is removed here; with an empty filter the caller
                // deletes the partial output.
                if (!String.IsNullOrEmpty(fileName) && File.Exists(Path.Combine(outDir, fileName)))
                {
                    try { File.Delete(Path.Combine(outDir, fileName)); } catch { }
                }
            }
            // The archive is deleted whether or not extraction worked.
            try { File.Delete(zipFile); }
            catch { }
        }

        private static bool isTableExist()
        {
            // сначала попробуем дернуть з табли, если нет то выйти и не трогаться
            try
            {
                // An exception or a negative count means the request table cannot be used and the
                // update is skipped; the count value itself is not used.
                int i = dm.GetNumberNE("select count(*) from t_update_b where u_mode = 0");
                if (i < 0) return false;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private static bool ExistNewVersion()
        {
            // The local version file holds a System.Version string; a malformed value throws and
            // is caught in Check.
            selfVerion = new Version(File.ReadAllText(versionPath));

            serverVerion = new Version(dm.GetParamStr("DB_VERSION"));

            logger.ToLog(string.Format(CommonResource.logVersInfo, selfVerion, serverVerion));

            // Only a strictly newer server version leads to an update; equal or older versions do
            // not.
            if (serverVerion <= selfVerion)
                return false;

            return true;
        }

        private static bool TimeToCheck()
        {
            if (!File.Exists(versionPath))
            {
                logger.ToLog(CommonResource.logUpdateNoVersionFile);
                return false;
            }

            // The version file's last access time serves as the last check time; it is set to now
            // before the comparison, so every call that gets this far records a check.
            DateTime lastCheck = File.GetLastAccessTime(versionPath);
            File.SetLastAccessTime(versionPath, DateTime.Now);

            logger.ToLog(CommonResource.logLastCheckDate + " " + lastCheck + ", " + CommonResource.logUpdatePeriod + checkPeriod);

            // With a one-second period, any check more than a second after the previous one goes
            // on.
            if (lastCheck + checkPeriod > DateTime.Now)
                return false;

            // проверяем значение флага запрета обновлений
            bool enable = dm.GetParamStr("UPDATE_ENABLE") == "1";

            logger.ToLog(CommonResource.logUpdateEnable + " " + enable);

            return enable;
        }

        private static bool TryDeleteFile(string copyTo)
        {
            try //Если что-то пойдет не так, то не обноленно. пусть юзает пользователь старую версию
            {
                string dirPath = Path.GetDirectoryName(copyTo);
                // A missing destination folder is created so File.Copy can write into it.
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                else if (File.Exists(copyTo))
                {
                    try { File.Delete(copyTo); }
                    catch (Exception)
                    {
                        // A file that cannot be deleted is renamed with the .old extension,
                        // replacing any earlier .old file, which frees the name for the copy:
                        // "a.dll" becomes "a.old".
                        string newPath = Path.ChangeExtension(copyTo, "old");
                        if (File.Exists(newPath)) File.Delete(newPath);
                        File.Move(copyTo, newPath);
                    }
                }
            }
            catch { return false; }
            return true;
        }
        // проверка, что относительный путь модуля остаётся внутри базовой директории
        private static bool IsUnderFolder(string baseDir, string relPath)
        {
            try
            {
                // The root gets a trailing separator so a sibling such as "App2" does not pass as
                // being inside "App". The relative path is joined by plain concatenation, so
                // baseDir must end with a separator, as ecPath and tempPath do. Case is ignored
                // and any failure gives false.
                string root = Path.GetFullPath(baseDir);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    root += Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(baseDir + relPath);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
        // GetSha1Hash
        public static string GetSha1(string path)
        {
            // Returns the hash as 40 uppercase hex digits without dashes; a missing or unreadable
            // file gives an empty string, which does not match a non-empty stored hash.
            try
            {
                SHA1 sha = SHA1.Create();
                FileStream fs = File.OpenRead(path);
                fs.Position = 0;
                byte[] hashBytes = sha.ComputeHash(fs);
                fs.Close();
                return BitConverter.ToString(hashBytes).Replace("-", String.Empty);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
