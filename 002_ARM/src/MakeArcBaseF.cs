/*
 * Builds or refreshes a PostgreSQL archive for the dt-keyed tables in arcTabNames: rows before a
 * split date go to an archive part, later rows stay in an operational part, and both are attached
 * as range partitions of one parent table. The connection check must succeed first, because it
 * creates dm, records the server version and enables the create panel. btCreateUpdate_Click then
 * runs the update route or, for a new archive, one of three creation routes: same database,
 * separate database linked through postgres_fdw, or restored backup. All routes share dm, arcDm,
 * sysDm, dtStart, dtArc and the polled cancelUpdate flag.
 */
using ComponentFactory.Krypton.Toolkit;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace ARM
{
    public partial class MakeArcBaseF : KryptonForm
    {
        /// <summary>
        /// Connection to the operational side. It is created on the first connection check, while
        /// MainVar.ConStr points at the maintenance database. The creation routes later reconnect
        /// it with dmConStr, and UpdateArcDB reconnects it through Connect(null) after
        /// MainVar.ConStr has been pointed at the operational database.
        /// </summary>
        private DM dm;
        private string dmConStr; // coonection string for DM
        /// <summary>
        /// Connection to the archive database, created lazily by whichever step needs it first.
        /// UpdateNewOperDB reconnects it to the freshly restored temporary operational database, so
        /// its target depends on how far the run has gone.
        /// </summary>
        private DM arcDm;
        private string arcDmConStr; // coonection string for ARC DM
        /// <summary>
        /// Connection to a maintenance database, used to drop, create and rename whole databases.
        /// PostgreSQL refuses those operations on the database the session itself is connected to.
        /// </summary>
        private DM sysDm;
        private string sysDmConStr;
        /// <summary>
        /// Maintenance database on the archive server, opened with the archive credentials.
        /// sysDmConStr is the same for the main server with the main credentials.
        /// </summary>
        private string sysArcDmConStr;
        private string currDBName; // Текущая БД (оперативная)
        private string arcBaseName; // Имя создаваемой или обновляемой арх БД (<хост>_<имя базы данных>)
        private string arcHost; // Хост, через который подключаемся к архивной БД
        private int arcPort; // Порт, через который подключаемся к архивной БД
        /// <summary>
        /// arcUser and arcPwd, together with arcHost, arcPort and arcBaseName, are filled at the
        /// start of the creation route, or in UpdateArcDB when arcDm does not exist yet.
        /// CreateLinkArcDB places them in the foreign server options and the user mapping. arcPwd
        /// is taken from the password box in both places, not from Config.
        /// </summary>
        private string arcUser;
        private string arcPwd;
        /// <summary>
        /// Maintenance database name used by the connection check, by sysDm and by the connection
        /// strings built for it.
        /// </summary>
        public static string arcSystemDBName = "postgres";
        /// <summary>
        /// Both flags are set from select version() during the connection check. The 14 flag
        /// decides how a binary file is read back in COPY mode: on the server through arcDm, or
        /// streamed from this machine by ImportBinaryFile. The creation handler can force it to
        /// true.
        /// </summary>
        private bool pgVersion14OrAbove; //Версия PostgreSQL>=14.0
        private bool pgVersion12OrAbove; //Версия PostgreSQL>=12.0
        /// <summary>
        /// Appended verbatim to both CREATE DATABASE statements, so it must begin with a space.
        /// </summary>
        private string tableSpace = " TABLESPACE = pg_default";

        /// <summary>
        /// Line break used in the on-screen log. AddInfo strips it from text sent to the program
        /// log and treats a leading one as a request for an empty line.
        /// </summary>
        private const string cLF = "\r\n";
        /// <summary>
        /// Appended to every INSERT ... SELECT that moves rows. Rows whose key already exists in
        /// the target are skipped instead of aborting the whole statement, so repeating a move adds
        /// only missing rows.
        /// </summary>
        private static string onConflict = " ON CONFLICT DO NOTHING";
        /// <summary>
        /// Lower bound of the rows moved in update mode, parsed in Load from the last split date.
        /// In creation mode nothing sets it, so UpdateArcDB receives DateTime.MinValue and the
        /// range covers all rows earlier than dtArc.
        /// </summary>
        private DateTime dtStart = DateTime.MinValue; // Режим update - дата созд-я архива
        /// <summary>
        /// The archive range of the partitions built in GetAttachSQL ends just before this date.
        /// That matches the moves, which send only rows with dt earlier than dtArc to the archive
        /// side.
        /// </summary>
        private DateTime dtArc = DateTime.MinValue; // Дата i < dtArc будут перенессены в архив
        /// <summary>
        /// Chooses the layout. True keeps archive rows in local tables named &lt;table&gt;_arc next
        /// to &lt;table&gt;_oper. False keeps them in a separate database, seen through foreign
        /// tables in schema arc. It is recomputed in Load, in the connection check and in the
        /// same-database checkbox handler.
        /// </summary>
        private bool arcTabsInTheSameDB = true; // Арх таблицы в той же БД, что и оперативная таблицы
        /// <summary>
        /// Every per-table loop uses this list, and each table needs a dt column (the partition
        /// key) and a case in getOrderBy. Fixed SQL text in this class also names these tables: the
        /// archive CREATE TABLE list, the key list, the IMPORT ... LIMIT TO list and the index list
        /// in UpdateNewOperDB.
        /// </summary>
        private string[] arcTabNames = new string[] { "d_autoread", "d_gr", "d_gr30", "d_quality", "d_jurnal", "d_log" };
        /// <summary>
        /// Start of the current run, reset when work begins and used for the elapsed time logged at
        /// the end.
        /// </summary>
        private DateTime realStartDt = DateTime.Now;

        public MakeArcBaseF()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prepares the form for creation or update according to MainVar.ExistsArcBase. It
        /// translates captions and fills the connection fields; in update mode it also reads the
        /// archive location and the previous split date. btCreateUpdate is enabled here, but its
        /// panel stays disabled until the connection check succeeds.
        /// </summary>
        private void ArcBaseConnectF_Load(object sender, EventArgs e)
        {
            if (MainVar.ExistsArcBase)
            {
                this.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Оновлення архівної БД", "Updating an archive database", "Обновление архивной БД");
            }
            else
            {
                this.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Створення архівної БД", "Creating an archive database", "Создание архивной БД");
            }
            lServer.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Сервер архівної БД", "Arc database server", "Сервер архивной БД");
            lName.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Назва архівної БД", "Arc database name", "Название архивной БД");
            lUser.Text = ARM.Properties.CommonResource.cSysUser;
            lPwd.Text = ARM.Properties.CommonResource.cPassw;
            btCheckConnect.Text = ARM.Properties.CommonResource.cCheckConnect;
            lDtArc.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Дата розподілу архівної\r\nта основної БД", "Distribution date of archive\r\nand main database", "Дата распределения архивной\r\nи основной БД");
            cbVacuum.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Робити VACUUM + REINDEX", "Do VACUUM + REINDEX", "Сделать VACUUM + REINDEX");
            lServerDir.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Директорія сервера", "Server dir", "Директория сервера");
            cbFastCreateMode.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Швидке створення\r\n(архівна БД вже існує\r\nвідновлена з бекапу)", "Quick creation\r\n(archive DB already exists\r\nrestored from backup)", "Быстрое создание\r\n(архивная БД уже существует\r\nвосстановлена \u200B\u200Bиз бекапа)");
            cbAlreadyPrepare.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Бекап вже підготовлено", "Backup is already prepared", "Бекап уже подготовлен");
            // When no archive server or database has been saved, the fields default to the main
            // connection, so the same-database box below starts checked.
            if (Config.Instance.arcServer == "" && Config.Instance.arcDataBase == "")
            { // condition for ARC DB not used
                edDbServer.Text = Config.Instance.Server;
                edDbName.Text = Config.Instance.DataBase;
                edUser.Text = Config.Instance.UserName;
            }
            else
            {
                edDbServer.Text = Config.Instance.arcServer;
                edDbName.Text = Config.Instance.arcDataBase;
                edUser.Text = Config.Instance.arcUserName;
            }
            // Checked only when both the server and the database text match the main
            // configuration; the user name is not compared.
            cbTheSameDB.Checked = (Config.Instance.Server == edDbServer.Text && Config.Instance.DataBase == edDbName.Text);
            if (!MainVar.ExistsArcBase)
            {
                cbTheSameDB.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Створити архів у цій же БД\r\n(рекомендується)", "Create archive in the same DB\r\n(recommended)", "Создать архив в этой же БД\r\n(рекомендуется)");
            }
            else
            {
                cbTheSameDB.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Архівна БД існує", "Archive DB exists", "Архивная БД существует");
                cbTheSameDB.Enabled = false;
                cbTheSameDB.Checked = true;
                // In update mode the archive location comes from the existing link parameters
                // rather than from Config. A comma is appended so the last parameter is also
                // terminated: for a string ending in dbname=x, paramByName finds the added comma
                // and returns x. The port is shown as server:port only when it differs from 5432.
                string dbLinkParams = MainVar.GetArcDBLinkParams;
                if (!string.IsNullOrEmpty(dbLinkParams))
                {
                    dbLinkParams += ",";
                    edDbServer.Text = paramByName(dbLinkParams, "host");
                    if (paramByName(dbLinkParams, "port") != "5432")
                    {
                        edDbServer.Text+=":" + paramByName(dbLinkParams, "port");
                    }
                    edDbName.Text = paramByName(dbLinkParams, "dbname");
                    // The link target is compared with the main connection to choose the layout
                    // used by later steps.
                    arcTabsInTheSameDB = (Config.Instance.Server == edDbServer.Text && Config.Instance.DataBase == edDbName.Text);
                }
                // Called directly to disable the server, database and user fields. Because an
                // archive exists, the handler leaves their text untouched.
                cbTheSameDB_CheckedChanged(null, null);
            }
            cbCopy.Checked = Config.Instance.arcCopy;
            edServerDir.Text = Config.Instance.arcServerDir;
            btCreateUpdate.Enabled = true;

            ToolTip tt1 = new ToolTip();
            tt1.SetToolTip(btPrepareArc, MainVar.ToLang(Config.Instance.activeLanguage,
                "Попереднє видалення даних з архівної БД (до дати розподілу).\r\nТакож можливе виконання Vacuum+Reindex (якщо стоїть галочка)",
                "Preliminary deletion of data from the archive database (from split date).\r\nIt is also possible to perform Vacuum+Reindex (if checked)",
                "Предварительное удаление данных из архивной БД (до даты разделения).\r\nТакже возможно выполнение Vacuum+Reindex (если стоит галочка)"));

            // Fast creation and backup preparation exist only for a new archive, so update mode
            // hides them.
            if (MainVar.ExistsArcBase)
            {
                cbFastCreateMode.Visible = false;
                btPrepareArc.Visible = false;
                cbAlreadyPrepare.Visible = false;
                btCreateUpdate.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Оновити архівну БД", "Update arc database", "Обновить архивную БД");
                string s = MainVar.GetLastArcDate(MainVar.localDM);
                try
                {
                    // If the stored text does not match MainVar.cDT, TryParseExact leaves dtStart
                    // at DateTime.MinValue and the picker keeps its design-time value. On success
                    // the picker cannot go below the previous split date. Choosing that same date
                    // still fails later, because UpdateArcDB requires dtStart to be earlier than
                    // dtArc.
                    if (DateTime.TryParseExact(s, MainVar.cDT, null, System.Globalization.DateTimeStyles.None, out dtStart))
                    {
                        lDtArc.Text += " " + dtStart.ToString(MainVar.cDT);
                        edArcDate.Value = dtStart.Date;
                        edArcDate.MinDate = dtStart.Date;
                    }
                }
                catch (Exception x)
                {
                    AddInfo("ArcBaseConnectF_Load exeption: " + x.Message);
                }
            }
            else
            {
                btCreateUpdate.Text = MainVar.ToLang(Config.Instance.activeLanguage, "Створити архівну БД", "Create arc database", "Создать архивную БД");
                // A new archive defaults to a split at the first of January of the current year.
                edArcDate.Value = new DateTime(DateTime.Today.Year, 1, 1);
            }
        }

        /// <summary>
        /// Reads one value from a comma-separated name=value list; the value must be followed by a
        /// comma. Example: for host=h,port=5433, and name port, IndexOf gives 7, the value starts
        /// at 12 and the next comma is at 16, so Substring returns 5433. A missing name or a
        /// missing trailing comma gives an empty string.
        /// </summary>
        private string paramByName(string dbStr, string pName)
        {
            int p = dbStr.IndexOf(pName + "=");
            if (p >= 0)
            {
                p += pName.Length+1;
                int p1 = dbStr.IndexOf(',', p);
                if (p1 > 0 && p1 > p)
                    return dbStr.Substring(p, p1 - p);
            }
            return String.Empty;
        }

        // Экранирование значения для строкового литерала SQL
        private static string sqlStr(string value)
        {
            // Example: a'b becomes a''b, so the value stays inside one quoted literal; null gives
            // an empty string.
            return (value == null) ? "" : value.Replace("'", "''");
        }

        // Экранирование идентификатора SQL в двойных кавычках
        private static string sqlId(string value)
        {
            // Each double quote becomes two, so a name containing one still forms a single quoted
            // identifier; null gives an empty string.
            return (value == null) ? "" : value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Writes one message to the program log and to the on-screen log, first formatting it with
        /// par. Text with literal braces, which can occur in SQL, makes String.Format throw. The
        /// catch branch then writes the raw text to both logs without a timestamp.
        /// </summary>
        private void AddInfo(string s, params object[] par)
        {
            try
            {
                s = String.Format(s, par);
                // In logged SQL that contains the word password, the first quoted value after it
                // is starred out in both logs. Example: password 'abc' becomes password '****'.
                // Here p is the opening quote, and p1 - p stars replace everything up to the
                // closing quote.
                if (s.StartsWith("SQL:") && s.ToLower().Contains("password"))
                {
                    // hide password in logs
                    int p = s.ToLower().IndexOf("password");
                    if (p > 0)
                    {
                        p = s.IndexOf('\'', p + 8);
                        if (p > 0)
                        {
                            int p1 = s.IndexOf('\'', p + 1);
                            if (p1 > p)
                            {
                                s = s.Substring(0, p + 1) + "".PadRight(p1 - p, '*') + s.Substring(p1);
                            }
                        }
                    }
                }
                // The program log gets the text with every CR-LF removed; only the on-screen copy
                // keeps line breaks and the timestamp.
                calriVex.Program.Logger.ToLog(s.Replace(cLF, ""));
                // A message that starts with CR-LF first adds an empty line on screen. The break
                // is then cut off so the timestamp stays at the start of the line.
                if (s.StartsWith(cLF))
                {
                    txtLog.AppendText(cLF);
                    if (s.Length > 2)
                    {
                        s = s.Substring(2);
                    }
                }
                s = "[" + DateTime.Now.ToString(MainVar.cDTime) + "] " + s + cLF;
                txtLog.AppendText(s);
            }
            catch
            {
                calriVex.Program.Logger.ToLog(s);
                txtLog.AppendText(s);
            }
        }

        /// <summary>
        /// Checks the entered credentials against the maintenance database on the archive server
        /// and logs the server version. On success it saves the archive settings and enables the
        /// create panel. MainVar.ConStr is swapped to that connection only for the check; every
        /// exit path restores it, including the catch, because the last statement runs after it.
        /// </summary>
        private void btCheckConnect_Click(object sender, EventArgs e)
        {
            string s, saveConStr = MainVar.ConStr;
            try
            {
                AddInfo("App vers " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                // The check button stays disabled after this run, whether it succeeds or fails.
                // Only edPwd_TextChanged turns it on again, when one of the four text fields
                // changes.
                btCheckConnect.Enabled = false;
                panCreateUpdate.Enabled = false;
                AddInfo("Check connect to arc db " + edDbServer.Text + ":" + edDbName.Text);
                errorProv.Clear();
                // A server written as host:port is split on the colon; without a port,
                // MainVar.DbPort is used. A non-numeric port makes int.Parse throw, which ends in
                // the catch and shows the message next to the check button.
                string[] srvPort = edDbServer.Text.Split(':');
                MainVar.ConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), edUser.Text, edPwd.Text, srvPort[0], arcSystemDBName, srvPort.Length > 1 ? int.Parse(srvPort[1]) : MainVar.DbPort);
                // dm is created once, on the first check, with the command timeout set to 0 before
                // construction. The same create-once pattern is repeated for arcDm and sysDm.
                if (dm == null)
                {
                    Config.Instance.CommandTimeout = 0; // безконечно
                    dm = new DM();
                    MainVar.CommandTimeout = 0;
                }
                if (!dm.ConnectWithoutMessage(out s))
                {
                    MainVar.ConStr = saveConStr;
                    throw new Exception(s);
                }
                string vers = dm.GetString("select version()");
                AddInfo(vers);
                dm.Disconnect();
                // The version text has the form PostgreSQL N.M on ..., so the second word, trimmed
                // of spaces and commas, is compared with 14.0 and 12.0. A server at or above 12.0
                // but below 14.0 sets only pgVersion12OrAbove. A reply in another form leaves both
                // flags as they were.
                if (vers != "" && vers.StartsWith("PostgreSQL ") && vers.Split().Length > 1)
                {
                    this.pgVersion14OrAbove = (MainVar.CompareVersion(vers.Split()[1].Trim(' ', ','), "14.0") >= 0);
                    this.pgVersion12OrAbove = (MainVar.CompareVersion(vers.Split()[1].Trim(' ', ','), "12.0") >= 0);
                }
                // The archive settings are saved as soon as the connection works, before the
                // archive's existence is checked. The password is not put into Config here.
                Config.Instance.arcServer = edDbServer.Text;
                Config.Instance.arcDataBase = edDbName.Text;
                Config.Instance.arcUserName = edUser.Text;
                Config.Instance.Save();
                // The flags are left as they are, so an existing archive goes through the branch
                // below and is never sent down the creation path.

                if (MainVar.ExistsArcBase)
                {
                    // In update mode the check also needs MainVar.ConnectArcBase to succeed. If it
                    // does not, the method returns with the create panel still disabled.
                    if (MainVar.ConnectArcBase)
                    {
                        string s1 = MainVar.localDM.GetParamStr("LAST_ARCBASE_DATE");
                        AddInfo("The archive database exists! Database split date is " + s1);
                    }
                    else
                    {
                        AddInfo("Error. The archive database exists... But failed to connect");
                        MainVar.ConStr = saveConStr;
                        return;
                    }
                }
                // The same-database layout is also chosen when the saved archive server and
                // database equal the main ones, even if the box is unchecked.
                arcTabsInTheSameDB = (cbTheSameDB.Checked || (Config.Instance.Server == Config.Instance.arcServer && Config.Instance.DataBase == Config.Instance.arcDataBase));
                AddInfo("Check OK");
                panCreateUpdate.Enabled = true;
                // Fast creation is offered only for a new archive. The fast-mode controls are
                // hidden when the archive stays in the same database.
                cbFastCreateMode.Enabled = !MainVar.ExistsArcBase;
                if (arcTabsInTheSameDB)
                {
                    cbFastCreateMode.Visible = false;
                    cbAlreadyPrepare.Visible = false;
                    btPrepareArc.Visible = false;
                }
            }
            catch (Exception x)
            {
                AddInfo("Check exception " + x.Message);
                errorProv.SetError(btCheckConnect, x.Message);
            }
            MainVar.ConStr = saveConStr;
        }

        /// <summary>
        /// Only in COPY mode with a server directory: connects arcDm to the archive database. The
        /// server then writes a one-row binary file there with COPY TO and reads it back into a
        /// temporary table, showing the server process can use the path. It returns true without
        /// any check when COPY mode is off or the directory is empty. Only a failed connection or
        /// an exception returns false.
        /// </summary>
        private bool checkCopyMode()
        {
            if (cbCopy.Checked && edServerDir.Text.Length > 0)
            {
                try
                {
                    string[] srvPort = edDbServer.Text.Split(':');
                    if (arcDm == null)
                    {
                        Config.Instance.CommandTimeout = 0; // безконечно
                        arcDm = new DM();
                        MainVar.CommandTimeout = 0;
                    }
                    else
                        arcDm.Disconnect();

                    arcDmConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), edUser.Text, edPwd.Text, srvPort[0], edDbName.Text, srvPort.Length > 1 ? int.Parse(srvPort[1]) : MainVar.DbPort);
                    if (!arcDm.Connect(arcDmConStr))
                    {
                        AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(arcDmConStr));
                        return false;
                    }

                    string tmpFileName;
                    // A directory starting with / is treated as a server-side Unix path and joined
                    // with /; otherwise this machine's separator is used. Example: /data/tmp/
                    // gives /data/tmp/arc.tmp. UpdateArcDB and UpdateNewOperDB build their file
                    // name by the same rule.
                    if (edServerDir.Text.Length > 0 && edServerDir.Text[0] == '/')
                        tmpFileName = edServerDir.Text.TrimEnd('/') + "/arc.tmp";
                    else
                        tmpFileName = edServerDir.Text + Path.DirectorySeparatorChar + "arc.tmp";
                    arcDm.ExecCommandNE("COPY (select now() as dt) TO '" + sqlStr(tmpFileName) + "' WITH BINARY");
                    arcDm.ExecCommandNE("CREATE TEMPORARY TABLE IF NOT EXISTS temp_data (dt timestamp)");
                    arcDm.ExecCommandNE("COPY temp_data FROM '"+ sqlStr(tmpFileName) + "' WITH BINARY");
                    return true;
                }
                catch (Exception e)
                {
                    AddInfo("Check Copy Mode exception:" + e.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Cancellation flag. Long loops read cancelUpdate after each statement and stop with
        /// return.
        /// </summary>
        bool _cancelUpdate = false;
        bool cancelUpdate
        {
            get 
            {
                // While the flag is clear, each read pumps the message queue with
                // Application.DoEvents. This keeps the window responsive during the run and lets a
                // close request set the flag. Once the flag is set, reads return immediately
                // without processing further events.
                if (!_cancelUpdate)
                    Application.DoEvents();
                return _cancelUpdate; 
            }
            set { _cancelUpdate = value; }
        }

        /// <summary>
        /// Runs the whole creation or update after confirmation. Two buttons share it: btPrepareArc
        /// only prepares a restored backup and stops, while btCreateUpdate runs everything. The
        /// order is move rows, delete the moved copies, detach and reattach partitions at dtArc,
        /// then store the split date. A failing step logs and returns, leaving earlier steps in
        /// place. The panel stays disabled afterwards, except at the end of the preparation step.
        /// </summary>
        private void btCreateUpdate_Click(object sender, EventArgs e)
        {
            // dtArc is read again so the run uses the value shown in the picker at click time.
            dtArc = edArcDate.Value.Date;
            string s;
            if (MainVar.ExistsArcBase)
                s = MainVar.ToLang(Config.Instance.activeLanguage, "Оновлення архівної бази даних забере багато часу. Продовжити?",
                    "Updating the archive database will take a long time. Continue?",
                    "Обновление архивной базы данных займет много времени. Продолжить?");
            else
            if (sender == btPrepareArc)
                s = MainVar.ToLang(Config.Instance.activeLanguage, "Режим підготування архівної БД з відновленого бекапу.\r\nДата розділення " + edArcDate.Value.Date.ToString(MainVar.cDT) + "\r\nПродовжити?",
                    "Archival database preparation mode from restored backup.\r\nSplit date " + edArcDate.Value.Date.ToString(MainVar.cDT) + "\r\nContinue?",
                    "Режим подготовки архивной БД по восстановленному бекапу.\r\nДата разделения " + edArcDate.Value.Date.ToString(MainVar.cDT) + "\r\nПродолжить?");
            else
                s = MainVar.ToLang(Config.Instance.activeLanguage, "Створення архівної бази даних забере багато часу. Продовжити?",
                    "Creating an archive database will take a long time. Continue?",
                    "Создание архивной базы данных займет много времени. Продолжить?");

            // The dialog defaults to No, and a failed COPY-mode check stops the run before
            // anything is changed.
            if (MessageBox.Show(this, s, ARM.Properties.CommonResource.mAttention, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)!= DialogResult.Yes)
                return;
            if (!checkCopyMode())
                return;

            // For a full run in COPY mode on a server below 14.0, the read-back would go through
            // ImportBinaryFile, which opens the server-side file from this machine. When the
            // archive host resolves to an address other than MainVar.HostIPAddr, the user is
            // warned about the 2 GB file limit. pgVersion14OrAbove is then forced to true so the
            // server reads the file itself. Only the first resolved address is compared.
            if (sender==btCreateUpdate && !pgVersion14OrAbove && cbCopy.Checked)
            {
                string hostIpv4 = edDbServer.Text;
                IPHostEntry hostInfo1 = Dns.GetHostEntry(edDbServer.Text.Split(':')[0]);
                if (hostInfo1.AddressList.Length > 0)
                    hostIpv4 = hostInfo1.AddressList[0].ToString();

                if (hostIpv4 != MainVar.HostIPAddr)
                { //warning
                    s = MainVar.ToLang(Config.Instance.activeLanguage, "Версія PostgreSQL<14, для режима COPY розмір файлів буде не більше 2Гб.\r\nПродовжити?",
                        "PostgreSQL version <14, for COPY mode the file size will not exceed 2GB.\r\nContinue?",
                        "Версия PostgreSQL<14, для режима COPY размер файлов будет не более 2Гб.\r\nПродолжить?");
                    if (MessageBox.Show(this, s, ARM.Properties.CommonResource.mAttention, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                        return;
                    pgVersion14OrAbove = true; //не будем делать PREPARE
                }
            }

            // Cleared before the run so an earlier close request does not stop it at the first
            // check.
            cancelUpdate = false;
            panCreateUpdate.Enabled = false;
            try
            {
                // COPY settings are saved before work starts, so they persist even if the run
                // fails.
                Config.Instance.arcCopy = cbCopy.Checked;
                Config.Instance.arcServerDir = edServerDir.Text;
                Config.Instance.Save();
                realStartDt = DateTime.Now;
                this.Cursor = Cursors.WaitCursor;
                List<string> sqelist = null;
                string strDArc;
                // Creation route. It builds connection strings for the operational database and
                // for the maintenance databases on the main and archive servers. The main ones use
                // the credentials from Config, the archive ones those typed in the form.
                if (!MainVar.ExistsArcBase) //Если не существует арх БД - создаем БД и таблицы
                {
                    string[] arcSrvHost = Config.Instance.arcServer.Split(':');
                    string[] srvHost = Config.Instance.Server.Split(':');
                    currDBName = Config.Instance.DataBase;
                    arcBaseName = Config.Instance.arcDataBase;
                    arcPort = arcSrvHost.Length > 1 ? int.Parse(arcSrvHost[1]) : MainVar.DbPort;
                    arcHost = arcSrvHost[0];
                    arcUser = Config.Instance.arcUserName; ;
                    arcPwd = edPwd.Text;
                    dmConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), Config.Instance.UserName, Config.Instance.Password, srvHost[0], Config.Instance.DataBase, srvHost.Length > 1 ? int.Parse(srvHost[1]) : MainVar.DbPort);
                    sysDmConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), Config.Instance.UserName, Config.Instance.Password, srvHost[0], arcSystemDBName, srvHost.Length > 1 ? int.Parse(srvHost[1]) : MainVar.DbPort);
                    sysArcDmConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), arcUser, arcPwd, arcHost, arcSystemDBName, arcSrvHost.Length > 1 ? int.Parse(arcSrvHost[1]) : MainVar.DbPort);

                    // Fast creation: the archive database already exists as a full restored copy,
                    // so it is only opened here. The data split happens in the fast branch further
                    // down.
                    if (cbFastCreateMode.Checked)
                    {
                        AddInfo("\r\n================================");
                        AddInfo("Start creating ARC database from backup");
                        AddInfo("\r\nCreate ARC database using full backup: " + arcHost + "-" + arcBaseName);

                        if (arcDm == null)
                        {
                            Config.Instance.CommandTimeout = 0; // безконечно
                            arcDm = new DM();
                            MainVar.CommandTimeout = 0;
                        }
                        else
                            arcDm.Disconnect();
                        arcDmConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), arcUser, arcPwd, arcHost, arcBaseName, arcSrvHost.Length > 1 ? int.Parse(arcSrvHost[1]) : MainVar.DbPort);
                        if (!arcDm.Connect(arcDmConStr))
                        {
                            AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(arcDmConStr));
                            return;
                        }
                    }
                    else
                    {
                        AddInfo("\r\n================================");
                        AddInfo("Start creating ARC database/tables");
                        // Same-database layout. Each original table becomes <table>_arc and keeps
                        // all its rows, an empty <table>_oper with the same definition is created,
                        // and a partitioned parent takes the original name. UpdateArcDB later
                        // copies rows on or after dtArc into _oper. A table whose _oper part
                        // already exists skips the conversion, so a second run only repeats the
                        // CREATE TABLE IF NOT EXISTS.
                        if (arcTabsInTheSameDB)
                        {
                            AddInfo("Start creating ARC tables in the current database");
                            dm.Disconnect();
                            if (!dm.Connect(dmConStr))
                            {
                                AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(dmConStr));
                                return;
                            }
                            foreach (string tabName in arcTabNames)
                            {
                                string sqe;
                                List<string> recreate_view_list = new List<String>();

                                if (!dm.IsTableExists(tabName + "_oper", "public"))
                                {
                                    // INCLUDING ALL copies defaults, constraints and indexes, so
                                    // the operational part gets the same keys as the original.
                                    sqe = "CREATE TABLE " + tabName + "_oper (LIKE " + tabName + " INCLUDING ALL)";
                                    AddInfo("SQL: " + sqe);
                                    if (!dm.ExecCommand(sqe))
                                        return;

                                    //get list for recreate views
                                    sqe = $"SELECT c.relname AS view_name, pg_get_viewdef(c.oid, true) AS view_sql\r\nFROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE c.relkind = 'v' and n.nspname = 'public'\r\n  AND pg_get_viewdef(c.oid, true) ILIKE '%{tabName}%';";
                                    AddInfo("SQL: " + sqe);
                                    // View definitions are read before the rename, because
                                    // PostgreSQL views follow a renamed table and would then point
                                    // only at <table>_arc. The saved text still names the original
                                    // table and is replayed once the partitioned parent exists.
                                    // ILIKE matches any view whose text contains the name, so a
                                    // view on d_gr30 is also collected for d_gr.
                                    IDataReader rd = dm.Select(sqe);
                                    if (rd != null)
                                    {
                                        while (rd.Read())
                                        {
                                            recreate_view_list.Add($@"CREATE OR REPLACE VIEW {rd[0]} AS {rd[1]}");
                                        }
                                        rd.Close();
                                    }

                                    //replace table
                                    sqe = $@"ALTER TABLE {tabName} RENAME TO {tabName}_arc";
                                    AddInfo("SQL: " + sqe);
                                    if (!dm.ExecCommand(sqe))
                                        return;
                                    // Triggers on the archive part are disabled. Both parts then
                                    // get a BEFORE UPDATE trigger that calls tr_fix_update, which
                                    // must already exist in the database.
                                    sqe = $@"ALTER TABLE {tabName}_arc DISABLE TRIGGER ALL";
                                    AddInfo("SQL: " + sqe);
                                    if (!dm.ExecCommand(sqe))
                                        return;

                                    //create update trigger
                                    sqe = $"DROP TRIGGER IF EXISTS tr_{tabName}_oper_bu on {tabName}_oper;\r\nCREATE TRIGGER tr_{tabName}_oper_bu BEFORE UPDATE ON {tabName}_oper FOR EACH ROW EXECUTE PROCEDURE tr_fix_update();";
                                    AddInfo("SQL: " + sqe);
                                    if (!dm.ExecCommand(sqe))
                                        return;
                                    sqe = $"DROP TRIGGER IF EXISTS tr_{tabName}_arc_bu on {tabName}_arc;\r\nCREATE TRIGGER tr_{tabName}_arc_bu BEFORE UPDATE ON {tabName}_arc FOR EACH ROW EXECUTE PROCEDURE tr_fix_update();";
                                    AddInfo("SQL: " + sqe);
                                    if (!dm.ExecCommand(sqe))
                                        return;
                                }

                                // Partitioned parent under the original name; the partitions are
                                // attached at the end of the handler.
                                sqe = $@"CREATE TABLE IF NOT EXISTS {tabName} (LIKE {tabName}_oper) PARTITION BY RANGE (dt)";

                                AddInfo("SQL: " + sqe);
                                if (!dm.ExecCommand(sqe))
                                    return;

                                // Views are recreated only after the parent exists, so they read
                                // through the partitioned table.
                                foreach (string view_sql in recreate_view_list)
                                {
                                    AddInfo("SQL: " + view_sql);
                                    if (!dm.ExecCommand(view_sql))
                                        return;
                                }
                            }
                        }
                        else
                        {
                            // Separate-database layout: the archive database is dropped if present
                            // and created empty on the archive server. Its tables are then created
                            // without keys.
                            AddInfo("\r\nCreate ARC database: " + arcHost + "-" + arcBaseName);

                            if (sysDm == null)
                            {
                                Config.Instance.CommandTimeout = 0; // безконечно
                                sysDm = new DM();
                                MainVar.CommandTimeout = 0;
                            }
                            else
                                sysDm.Disconnect();
                            if (!sysDm.Connect(sysArcDmConStr))
                            {
                                AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(sysArcDmConStr));
                                return;
                            }
                            showCurrentDB(sysDm);

                            string sqe;
                            // Retries the drop until it succeeds. An exception, such as one caused
                            // by sessions still using the database, lets the user terminate those
                            // sessions and try again, or give up. A false result without an
                            // exception ends the run.
                            while(true)
                            { 
                                sqe = "DROP DATABASE IF EXISTS \"" + sqlId(arcBaseName) + "\"";
                                AddInfo("SQL: " + sqe);
                                try
                                {
                                    if (!sysDm.ExecCommandNE(sqe))
                                        return;
                                    break; //успешно удалены
                                }
                                catch (Exception ex)
                                {
                                    AddInfo("\r\nDrop database exception: " + ex.Message);
                                    if (MessageBox.Show(this, MainVar.ToLang(Config.Instance.activeLanguage, "Помилка видалення бази\r\n" + ex.Message + "\r\nСпробувати відключити користувачів?",
                                                                           "Database deletion error\r\n" + ex.Message + "\r\nTry to disconnect users?",
                                                                           "Ошибка удаления базы\r\n" + ex.Message + "\r\nПопробовать отключить пользователей?"),
                                          ARM.Properties.CommonResource.cQuestion, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                                    {
                                        //попробуем отключить пользователей...
                                        sqe = "SELECT count(pg_terminate_backend(pid)) as cnt FROM pg_stat_activity WHERE datname = '" + sqlStr(arcBaseName) + "'";
                                        // pg_terminate_backend ends every session on the archive
                                        // database, and count folds the results into a single row.
                                        AddInfo("SQL: " + sqe);
                                        sysDm.ExecCommandNE(sqe);
                                    }
                                    else
                                        return;
                                }
                            }

                            //create new empty
                            sqe = "CREATE DATABASE \"" + sqlId(arcBaseName) + "\"" + tableSpace;
                            AddInfo("SQL: " + sqe);
                            if (!sysDm.ExecCommandNE(sqe))
                                return;
                            sysDm.Disconnect();
                            // Checked after the database exists and sysDm is closed, so a cancel
                            // here leaves an empty archive database behind.
                            if (cancelUpdate)
                                return;

                            if (arcDm == null)
                            {
                                Config.Instance.CommandTimeout = 0; // безконечно
                                arcDm = new DM();
                                MainVar.CommandTimeout = 0;
                            }
                            else
                                arcDm.Disconnect();
                            arcDmConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), arcUser, arcPwd, arcHost, arcBaseName, arcSrvHost.Length > 1 ? int.Parse(arcSrvHost[1]) : MainVar.DbPort);
                            if (!arcDm.Connect(arcDmConStr))
                            {
                                AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(arcDmConStr));
                                return;
                            }
                            
                            //create tables... for tableSpace
                            AddInfo("\r\nStart create tables in ARC database");
                            // Tables are created without primary keys, and all indexes except the
                            // d_gr30 dt index wait as well. The keys and remaining indexes are
                            // added only after UpdateArcDB has filled the tables, in the non-fast
                            // branch below.
                            sqelist = new List<string> {"CREATE TABLE IF NOT EXISTS t_sysparam (idparam integer NOT NULL, paramtype smallint DEFAULT 0, paramname character varying(20), val character varying(2048), paramdescr character varying(2048), CONSTRAINT pk_t_sysparam PRIMARY KEY (idparam))",

"CREATE TABLE IF NOT EXISTS d_gr (idfiders integer NOT NULL, dt timestamp without time zone NOT NULL, ind smallint NOT NULL, val double precision, rcode smallint, val_pokaz double precision, dr smallint NOT NULL, h25 smallint NOT NULL DEFAULT 0, rounded double precision)",

"CREATE TABLE IF NOT EXISTS d_gr30 ( val double precision, real_val double precision, real_val2 double precision, val_pokaz double precision, rcode smallint, idfiders integer NOT NULL, dt timestamp without time zone NOT NULL, ind smallint NOT NULL, dr smallint NOT NULL, h25 smallint NOT NULL, integrity smallint DEFAULT 0, pr_val real)",
"CREATE INDEX IF NOT EXISTS idx_d_gr30_dt ON d_gr30 (dt)",

"CREATE TABLE IF NOT EXISTS d_autoread (idfiders integer NOT NULL, dt timestamp without time zone NOT NULL, zn1 double precision, zn2 double precision, zn3 double precision, zn4 double precision, dr smallint NOT NULL, rcode smallint, zn1_tech double precision, zn2_tech double precision, zn3_tech double precision, zn4_tech double precision, rcode_tech smallint)",

"CREATE TABLE IF NOT EXISTS d_quality( idfiders integer NOT NULL, dt timestamp without time zone NOT NULL, idparam smallint NOT NULL, val double precision)",

"CREATE TABLE IF NOT EXISTS d_jurnal( idfiders integer NOT NULL, dt timestamp without time zone NOT NULL, idsob integer NOT NULL, info character varying(300), duration integer)",

"CREATE TABLE IF NOT EXISTS d_log( dt timestamp without time zone NOT NULL, idsession integer NOT NULL, idports integer NOT NULL, idtypemes integer NOT NULL, mes text, val integer, iduser integer DEFAULT 0, idapp smallint, host_ip character varying(20), host_name character varying(150))"};

                            showCurrentDB(arcDm);
                            foreach (String line in sqelist)
                            {
                                AddInfo("SQL: " + line);
                                if (!arcDm.ExecCommandNE(line))
                                    return;
                                if (cancelUpdate)
                                    return;
                            }
                            // arcDm is closed here and reopened before the keys are added.
                            arcDm.Disconnect();
                            AddInfo("Create tables in ARC database is OK");
                        }
                        // MainVar.ConStr is pointed back at the operational database before
                        // CreateLinkArcDB runs its statements through dm.
                        srvHost = Config.Instance.Server.Split(':');
                        MainVar.ConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), Config.Instance.UserName, Config.Instance.Password, srvHost[0], Config.Instance.DataBase, srvHost.Length > 1 ? int.Parse(srvHost[1]) : MainVar.DbPort);
                        // Only the separate-database layout needs the foreign server and schema
                        // arc. The argument false keeps the current dm connection and lets
                        // CreateLinkArcDB drop older arc foreign tables.
                        if (!arcTabsInTheSameDB)
                        {
                            CreateLinkArcDB(false);
                        }
                        if (cancelUpdate)
                            return;
                    }
                    // Fast route: the archive is a full copy, so its recent rows are deleted. A
                    // backup of the current database, logged as without data, is restored as
                    // <db>_tmp, and rows on or after dtArc are copied into it. The current
                    // database is then renamed away, <db>_tmp takes its name, and the link to the
                    // archive is created there. The preparation button stops after the delete.
                    if (cbFastCreateMode.Checked)
                    {
                        if (sysDm == null)
                        {
                            Config.Instance.CommandTimeout = 0; // безконечно
                            sysDm = new DM();
                            MainVar.CommandTimeout = 0;
                        }
                        else
                            sysDm.Disconnect();
                        if (!sysDm.Connect(sysDmConStr))
                        {
                            AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(sysDmConStr));
                            return;
                        }
                        dm.Disconnect();
                        if (!dm.Connect(dmConStr))
                        {
                            AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(dmConStr));
                            return;
                        }
                        arcDm.Disconnect();
                        if (!arcDm.Connect(arcDmConStr))
                        {
                            AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(arcDmConStr));
                            return;
                        }

                        // A previous preparation run sets cbAlreadyPrepare, so the full run can
                        // skip the long delete. The preparation button itself always deletes.
                        if (cbAlreadyPrepare.Checked && sender == btCreateUpdate)
                        {
                            AddInfo("\r\nARC database is already prepared (no need to delete process)");
                        }
                        else
                        {
                            AddInfo("\r\nStart Delete data from the arc database (backup to arc mode) above specified date: " + dtArc.ToString(MainVar.cDT));
                            strDArc = MainVar.DateToDateFormat(dtArc);
                            sqelist = new List<string>();
                            foreach (string tabName in arcTabNames)
                            {
                                // Each statement removes the archive copy's rows on or after the
                                // split date, since those rows stay in the operational database.
                                sqelist.Add("delete from " + tabName + " where dt>=" + strDArc);
                            }
                            showCurrentDB(arcDm);
                            foreach (string delSqe in sqelist)
                            {
                                AddInfo("SQL: " + delSqe);
                                int cnt = arcDm.ExecCommandCnt(delSqe);
                                // The table name is the third word: delete from d_gr where ...
                                // splits into delete, from, d_gr, so index 2 gives d_gr. A
                                // negative count from ExecCommandCnt counts as failure and stops
                                // the run.
                                string tname = delSqe.Split(' ')[2];
                                if (cnt < 0)
                                {
                                    AddInfo("Error while delete records from '" + tname + "': " + arcDm.LastError);
                                    return;
                                }
                                AddInfo(String.Format("Deleted {0} records from '{1}'", cnt, tname));
                                if (cancelUpdate)
                                    return;
                            }
                        }
                        // Preparation ends here with an optional VACUUM FULL ANALYZE of the
                        // archive tables (plain names, no REINDEX). The panel is then enabled
                        // again and cbAlreadyPrepare set, so the next full run skips the delete.
                        if (sender == btPrepareArc)
                        {
                            AddInfo("The mode for preparing archived database from updated backup is completed (data deleted to split date)");
                            if (cbVacuum.Checked)
                            {
                                AddInfo("Start vacuum/reindex for preparing the archived database...");
                                doVacuumReindex(arcDm, false, false, true, false);
                            }
                            panCreateUpdate.Enabled = true;
                            cbAlreadyPrepare.Checked = true;
                            AddInfo("Time has passed {0}", DateTime.Now - realStartDt);
                            return;
                        }
                        // The new operational database starts from a backup of the current one
                        // made by MainForm.Backup. UpdateNewOperDB later copies the rows after the
                        // split date into it.
                        AddInfo("Try to create backup from current DB without data...");
                        MainForm mForm = (MainForm)MainVar.mainForm;
                        string namebak = "";
                        if (!mForm.Backup(mForm.tbDir.Text, mForm.txtAlternatePath.Text, ref namebak, true, true))
                        {
                            AddInfo("Error while create backup: " + namebak + ". Cancel process...");
                            return;
                        }
                        AddInfo("Backup " + namebak + " was created");
                        if (cancelUpdate)
                            return;

                        string namebakcopy = namebak;
                        // The new operational database is built as <current name>_tmp on the main
                        // server and is dropped first if it is already present.
                        string tmpDBName = Config.Instance.DataBase + "_tmp";
                        string sqe = "DROP DATABASE IF EXISTS \"" + sqlId(tmpDBName) + "\"";
                        AddInfo("SQL: " + sqe);
                        sysDm.ExecCommandNE(sqe);

                        AddInfo("Try to restore backup " + namebakcopy + " into new oper DB " + tmpDBName + "...");
                        // Create new DB
                        sqe = string.Format("CREATE DATABASE \"{0}\"\r\n                            WITH OWNER = postgres{1} CONNECTION LIMIT = -1;", sqlId(tmpDBName), tableSpace);
                        AddInfo("SQL: " + sqe);
                        if (!sysDm.ExecCommandNE(sqe))
                        {
                            AddInfo("Error create new DB: " + tmpDBName + ". Cancel process...");
                            return;
                        }
                        // A restore report containing exitcode = 1 is accepted as success. On any
                        // other failure the backup file and the temporary database are removed. On
                        // success the file is handed to MainForm.DelBkpFile.
                        if (!mForm.Restore(namebakcopy, tmpDBName, out namebak) && !namebak.Contains("exitcode = 1"))
                        {
                            AddInfo("Error while restore db: " + namebak + ". Cancel process...");
                            File.Delete(namebakcopy);
                            sqe = "DROP DATABASE IF EXISTS \"" + sqlId(tmpDBName) + "\";";
                            AddInfo("SQL: " + sqe);
                            dm.ExecCommandNE(sqe);
                            return;
                        }
                        mForm.DelBkpFile(true, namebakcopy);
                        if (cancelUpdate)
                            return;

                        // UpdateNewOperDB copies rows on or after dtArc from the current database
                        // into <db>_tmp.
                        if (!UpdateNewOperDB(dtArc, tmpDBName))
                        {
                            AddInfo("Error while update new oper db. Cancel process...");
                            return;
                        }
                        if (cancelUpdate)
                            return;

                        showCurrentDB(sysDm);
                        // The current database is kept under <name>_OLD_ followed by the current
                        // time as yyyyMMdd_HHmmss. The temporary one then takes the original name,
                        // so Config keeps pointing at the right name.
                        string strRenOldDBName = Config.Instance.DataBase + "_OLD_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");

                        AddInfo("Rename " + Config.Instance.DataBase + " to " + strRenOldDBName + "...");
                        mForm.RenameDB(Config.Instance.DataBase, strRenOldDBName, sysDm);

                        AddInfo("Rename " + tmpDBName + " to " + Config.Instance.DataBase + "...");
                        mForm.RenameDB(tmpDBName, Config.Instance.DataBase, sysDm);

                        // true makes CreateLinkArcDB reconnect dm to the renamed database first;
                        // afterwards the main form reconnects to it as well.
                        CreateLinkArcDB(true);
                        if (cancelUpdate)
                            return;
                        mForm.ReconnectToDB(Config.Instance.DataBase);
                    }
                    else
                    {
                        // Non-fast creation: move the rows, then, for a separate archive database,
                        // add keys and indexes to the filled archive tables.
                        if (!UpdateArcDB(dtStart, dtArc))
                            return;
                        if (cancelUpdate)
                            return;
                        if (!arcTabsInTheSameDB)
                        {
                            string arcDBStrConn = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), arcUser, arcPwd, arcHost, arcBaseName, arcSrvHost.Length > 1 ? int.Parse(arcSrvHost[1]) : MainVar.DbPort);
                            arcDm.Disconnect();
                            if (!arcDm.Connect(arcDBStrConn))
                            {
                                AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(arcDBStrConn));
                                return;
                            }
                            AddInfo("\r\nStart create indexes in ARC database");
                            // Each primary key uses the same columns as getOrderBy for that table,
                            // so the moved rows were inserted in key order. d_log gets indexes
                            // only.
                            sqelist = new List<string>{"ALTER TABLE d_gr ADD CONSTRAINT pk_d_gr PRIMARY KEY (idfiders, dt, ind, dr, h25)",
"ALTER TABLE d_gr30 ADD CONSTRAINT pk_d_gr30 PRIMARY KEY (idfiders, dt, ind, dr, h25)",
"ALTER TABLE d_autoread ADD CONSTRAINT pk_d_autoread PRIMARY KEY (idfiders, dt, dr)",
"ALTER TABLE d_quality ADD CONSTRAINT pk_d_quality PRIMARY KEY (idfiders, dt, idparam)",
"ALTER TABLE d_jurnal ADD CONSTRAINT pk_d_jurnal PRIMARY KEY (idfiders, dt, idsob)",

"CREATE INDEX IF NOT EXISTS idx_d_gr_dt ON d_gr (dt)",
"CREATE INDEX IF NOT EXISTS idx_d_autoread ON d_autoread (dt)",
"CREATE INDEX IF NOT EXISTS idx_d_quality ON d_quality (dt)",
"CREATE INDEX IF NOT EXISTS idx_d_jurnal ON d_jurnal (dt)",
"CREATE INDEX IF NOT EXISTS idx_d_log_dt ON d_log (dt)",
"CREATE INDEX IF NOT EXISTS idx_d_log_idsession ON d_log (idsession)"};

                            showCurrentDB(arcDm);
                            foreach (String line in sqelist)
                            {
                                AddInfo("SQL: " + line);
                                if (!arcDm.ExecCommandNE(line))
                                    return;
                                if (cancelUpdate)
                                    return;
                            }
                            AddInfo("Create indexes in ARC database is OK");
                        }
                    }
                }
                else
                {
                    // Update route: only rows between dtStart and dtArc are moved into the
                    // archive.
                    string[] srvHost = Config.Instance.Server.Split(':');
                    MainVar.ConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), Config.Instance.UserName, Config.Instance.Password, srvHost[0], Config.Instance.DataBase, srvHost.Length > 1 ? int.Parse(srvHost[1]) : MainVar.DbPort);
                    if (!UpdateArcDB(dtStart, dtArc))
                        return;
                    if (cancelUpdate)
                        return;
                }
                // After a non-fast move the source copies are deleted. A same-database update
                // removes _oper rows before dtArc, now in _arc. A same-database creation removes
                // _arc rows on or after dtArc, now in _oper. A separate archive deletes rows
                // before dtArc from the operational tables.
                if (!cbFastCreateMode.Checked)
                {
                    string sArc = MainVar.DateToDateFormat(dtArc);
                    string[] srvHost = Config.Instance.Server.Split(':');
                    MainVar.ConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), Config.Instance.UserName, Config.Instance.Password, srvHost[0], Config.Instance.DataBase, srvHost.Length > 1 ? int.Parse(srvHost[1]) : MainVar.DbPort);

                    if (arcTabsInTheSameDB)
                    {
                        if (MainVar.ExistsArcBase)
                            AddInfo("\r\nStart Delete data from the oper tables (those that were transferred to the arc tables)");
                        else
                            AddInfo("\r\nStart Delete data from the arc tables (those that were transferred to the oper tables)");
                    }
                    else
                        AddInfo("\r\nStart Delete data from the working database (those that were transferred to the archive)");

                    sqelist = new List<string>();
                    if (arcTabsInTheSameDB)
                    {
                        foreach (string tabName in arcTabNames)
                            sqelist.Add((MainVar.ExistsArcBase) ? ("delete from " + tabName + "_oper where dt<" + sArc) : ("delete from " + tabName + "_arc where dt>=" + sArc));
                    }
                    else
                    {
                        foreach (string tabName in arcTabNames)
                            sqelist.Add("delete from " + tabName + " where dt<" + sArc);
                    }
                    // Deletes run on dm in list order. The first negative count stops the run and
                    // leaves the remaining tables untouched.
                    showCurrentDB(dm);
                    foreach (string sqe in sqelist)
                    {
                        AddInfo("SQL: " + sqe);
                        int cnt = dm.ExecCommandCnt(sqe);
                        string tname = sqe.Split(' ')[2];
                        if (cnt < 0)
                        {
                            AddInfo("Error while delete records from '" + tname + "': " + dm.LastError);
                            return;
                        }
                        AddInfo(String.Format("Deleted {0} records from '{1}'", cnt, tname));
                        if (cancelUpdate)
                            return;
                    }
                    // useOper is true when the operational tables already carry the _oper suffix
                    // at this point. In separate-database creation they are renamed only in the
                    // partition step below.
                    if (cbVacuum.Checked)
                    {
                        doVacuumReindex(dm, true, true, false,
                            MainVar.ExistsArcBase || arcTabsInTheSameDB);
                    }
                }

                // Partition step shared by every route. Tables whose _oper part does not exist yet
                // are renamed to <table>_oper. For a separate archive the partitioned parent is
                // also created here, while in the same database it already exists. Empty strings
                // mark skipped statements and are ignored by the loop.
                AddInfo("\r\nStart create partitions tables (oper+arc db)...");

                bool d_gr_part = dm.IsTableExists("d_gr_oper", "public");
                bool d_gr30_part = dm.IsTableExists("d_gr30_oper", "public");
                bool d_autoread_part = dm.IsTableExists("d_autoread_oper", "public");
                bool d_quality_part = dm.IsTableExists("d_quality_oper", "public");
                bool d_jurnal_part = dm.IsTableExists("d_jurnal_oper", "public");
                bool d_log_part = dm.IsTableExists("d_log_oper", "public");

                // Here the split date becomes a quoted yyyy-MM-dd literal for the partition
                // bounds, not the DateToDateFormat text used in the delete and move statements.
                strDArc = "'" + dtArc.ToString("yyyy-MM-dd") + "'";
                sqelist = new List<string> {
                    (d_gr_part)?"":"ALTER TABLE public.d_gr RENAME TO d_gr_oper;",
                    (arcTabsInTheSameDB)?"":"CREATE TABLE IF NOT EXISTS d_gr (LIKE d_gr_oper) PARTITION BY RANGE (dt);",
                    (d_gr30_part)?"":"ALTER TABLE public.d_gr30 RENAME TO d_gr30_oper;",
                    (arcTabsInTheSameDB)?"":"CREATE TABLE IF NOT EXISTS d_gr30 (LIKE d_gr30_oper) PARTITION BY RANGE (dt);",
                    (d_autoread_part)?"":"ALTER TABLE public.d_autoread RENAME TO d_autoread_oper;",
                    (arcTabsInTheSameDB)?"":"CREATE TABLE IF NOT EXISTS d_autoread (LIKE d_autoread_oper) PARTITION BY RANGE (dt);",
                    (d_quality_part)?"":"ALTER TABLE public.d_quality RENAME TO d_quality_oper;",
                    (arcTabsInTheSameDB)?"":"CREATE TABLE IF NOT EXISTS d_quality (LIKE d_quality_oper) PARTITION BY RANGE (dt);",
                    (d_jurnal_part)?"":"ALTER TABLE public.d_jurnal RENAME TO d_jurnal_oper;",
                    (arcTabsInTheSameDB)?"":"CREATE TABLE IF NOT EXISTS d_jurnal (LIKE d_jurnal_oper) PARTITION BY RANGE (dt);",
                    (d_log_part)?"":"ALTER TABLE public.d_log RENAME TO d_log_oper;",
                    (arcTabsInTheSameDB)?"":"CREATE TABLE IF NOT EXISTS d_log (LIKE d_log_oper) PARTITION BY RANGE (dt);"};

                // Existing partitions are detached before reattaching, because PostgreSQL cannot
                // change a partition's bounds in place. GetDetachSQL returns nothing when the
                // parent has no partitions yet.
                foreach (string tabName in arcTabNames)
                {
                    sqelist.AddRange(GetDetachSQL(dm, tabName));
                }

                showCurrentDB(dm);
                foreach (string line in sqelist)
                {
                    if (line == "")
                        continue;
                    AddInfo("SQL: " + line);
                    if (!dm.ExecCommandNE(line))
                        return;
                    if (cancelUpdate)
                        return;
                }

                sqelist.Clear();
                // Reattaching moves the split to dtArc: <table>_oper covers dtArc up to MAXVALUE,
                // and the archive part covers MINVALUE up to dtArc. Range upper bounds are
                // exclusive, so a row at exactly dtArc lands in _oper. For local tables,
                // PostgreSQL checks existing rows against the bound while attaching.
                AddInfo("\r\nStart attach partitions...");
                foreach (string tabName in arcTabNames)
                {
                    foreach (string sqe in GetAttachSQL(tabName, strDArc))
                    {
                        AddInfo("SQL: " + sqe);
                        if (!dm.ExecCommandNE(sqe))
                            return;
                        if (cancelUpdate)
                            return;
                    }
                }
                AddInfo("Partitions attached successfully.");

                //update param in operative DB
                dm.ExecCommand("UPDATE t_sysparam set val='" + dtArc.ToString(MainVar.cDT) + "' where paramname='LAST_ARCBASE_DATE'");
                if (MainVar.ExistsArcBase)
                    AddInfo("\r\nUpdate Arc DB is OK (dtStart=" + dtStart.ToString(MainVar.cDT) + " dtArc=" + dtArc.ToString(MainVar.cDT) + ")");
                else
                {
                    // From here the form behaves as in update mode, for example in the messages of
                    // the catch block below.
                    MainVar.ExistsArcBase = true;
                    AddInfo("\r\nCreate Arc DB is OK (dtArc=" + dtArc.ToString(MainVar.cDT) + ")");
                }
                AddInfo("Time has passed {0}", DateTime.Now - realStartDt);
                AddInfo("================================");
            }
            catch (Exception x)
            {
                // Exceptions are only logged. The finally block restores the cursor on every exit,
                // including the early returns.
                if (MainVar.ExistsArcBase)
                    AddInfo("\r\nUpdate Arc DB exception: " + x.Message);
                else
                    AddInfo("\r\nCreate Arc DB exception: " + x.Message);
                return;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs VACUUM [FULL] ANALYZE and then REINDEX on each table of arcTabNames through the dm
        /// parameter (not the field), appending _oper when useOper is true. Example: vacuumFull
        /// true with useOper false gives VACUUM FULL ANALYZE d_gr. A failing statement or a cancel
        /// returns silently and skips the rest.
        /// </summary>
        private void doVacuumReindex(DM dm, bool vacuum = true, bool reindex = true, bool vacuumFull = false, 
            bool useOper = true)
        {
            string sOper = (useOper) ? "_oper" : "";
            if (vacuum || vacuumFull)
            {
                AddInfo("\r\nStart VACUUM...");
                showCurrentDB(dm);
                string sVf = (vacuumFull) ? " FULL" : "";
                foreach (string tabName in arcTabNames)
                {
                    string sqe = "VACUUM" + sVf + " ANALYZE " + tabName + sOper;
                    AddInfo("SQL: " + sqe);
                    if (!dm.ExecCommandNE(sqe))
                        return;
                    if (cancelUpdate)
                        return;
                }
                AddInfo("VACUUM is OK");
            }
            if (reindex)
            {
                AddInfo("\r\nStart REINDEX...");
                showCurrentDB(dm);
                foreach (string tabName in arcTabNames)
                {
                    string sqe = "REINDEX table " + tabName + sOper;
                    AddInfo("SQL: " + sqe);
                    if (!dm.ExecCommandNE(sqe))
                        return;
                    if (cancelUpdate)
                        return;
                }
                AddInfo("REINDEX is OK");
            }
        }

        /// <summary>
        /// Builds the two ATTACH statements for one table; strDArc must already be a quoted date
        /// literal. In the same-database layout the archive partition is &lt;table&gt;_arc,
        /// otherwise the foreign table arc.&lt;table&gt;. Example for d_log in the same database:
        /// d_log_oper gets FROM(&lt;date&gt;) TO(MAXVALUE) and d_log_arc gets FROM (MINVALUE) TO
        /// (&lt;date&gt;).
        /// </summary>
        private List<string> GetAttachSQL(string tabName, string strDArc)
        {
            List<string> sqelist = new List<string>();
            sqelist.Add("ALTER TABLE " + tabName + " ATTACH PARTITION " + tabName + "_oper FOR VALUES FROM(" + strDArc + ") TO(MAXVALUE);");
            sqelist.Add((arcTabsInTheSameDB) ?
                    ("ALTER TABLE " + tabName + " ATTACH PARTITION " + tabName + "_arc FOR VALUES FROM (MINVALUE) TO (" + strDArc + ");") :
                    ("ALTER TABLE " + tabName + " ATTACH PARTITION arc." + tabName + " FOR VALUES FROM (MINVALUE) TO (" + strDArc + ");")
                    );
            return sqelist;
        }

        /// <summary>
        /// Lists the children of the parent named tabName from pg_inherits but only counts the
        /// rows. With exactly two children it returns DETACH statements built from the naming
        /// scheme: &lt;table&gt;_oper plus &lt;table&gt;_arc or arc.&lt;table&gt;. Any other count
        /// gives an empty list. tabName is formatted into the query text, so it must come from
        /// arcTabNames.
        /// </summary>
        private List<string> GetDetachSQL(DM dm, string tabName)
        {
            string selSql = @"SELECT
    format('ALTER TABLE %I DETACH PARTITION %I;', parent.relname, child.relname)
FROM pg_inherits i
JOIN pg_class parent ON parent.oid = i.inhparent
JOIN pg_class child ON child.oid = i.inhrelid
WHERE parent.relname = '{0}';";

            DataTable dt = dm.ExecQry(String.Format(selSql, tabName));
            List<string> sqelist = new List<string>();
            if (dt.Rows.Count == 2)
            {
                sqelist.Add("ALTER TABLE " + tabName + " DETACH PARTITION " + tabName + "_oper;");
                if (arcTabsInTheSameDB)
                    sqelist.Add("ALTER TABLE " + tabName + " DETACH PARTITION " + tabName + "_arc;");
                else
                    sqelist.Add("ALTER TABLE " + tabName + " DETACH PARTITION arc." + tabName + ";");
            }

            return sqelist;
        }

        /// <summary>
        /// Creates, in the database dm is connected to, the foreign server arcServ and a user
        /// mapping for postgres with the archive credentials. It then imports the six archive
        /// tables as foreign tables into schema arc. With arcBackup true, dm is first reconnected
        /// to the configured operational database (throwing on failure), and no arc foreign tables
        /// are dropped. Returns false on the first failing statement or on a cancel.
        /// </summary>
        private bool CreateLinkArcDB(bool arcBackup=false)
        {
            List<string> sqelist;
            string [] srvHost;
            if (arcBackup)
            {
                dm.Disconnect();
                srvHost = Config.Instance.Server.Split(':');
                dmConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), Config.Instance.UserName, Config.Instance.Password, srvHost[0], Config.Instance.DataBase, srvHost.Length > 1 ? int.Parse(srvHost[1]) : MainVar.DbPort);
                if (!dm.Connect(dmConStr))
                    throw new Exception(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(dmConStr));
            }
            AddInfo("\r\nStart create link to ARC database");

            // DROP SERVER ... CASCADE also removes the user mapping and the foreign tables that
            // depend on arcServ. The password in the logged user-mapping statement is starred out
            // by AddInfo.
            sqelist = new List<string> {"CREATE EXTENSION IF NOT EXISTS dblink;",
"CREATE EXTENSION IF NOT EXISTS postgres_fdw;",

"DROP SERVER IF EXISTS arcServ CASCADE;",
"CREATE SERVER IF NOT EXISTS arcServ FOREIGN DATA WRAPPER postgres_fdw OPTIONS (host '" + sqlStr(arcHost) + "', port '" + arcPort + "', dbname '" + sqlStr(arcBaseName) + "' )",
"DROP USER MAPPING IF EXISTS FOR postgres SERVER arcServ;",
"CREATE USER MAPPING IF NOT EXISTS FOR postgres  SERVER arcServ OPTIONS (user '" + sqlStr(arcUser) + "', password '" + sqlStr(arcPwd) + "'); "};
            foreach (string tabName in arcTabNames)
            {
                sqelist.Add(arcBackup ? "" : "DROP FOREIGN table IF EXISTS arc." + tabName + ";");
            }
            sqelist.Add("CREATE SCHEMA IF NOT EXISTS arc;");
            sqelist.Add("IMPORT FOREIGN SCHEMA public LIMIT TO (d_gr, d_gr30, d_autoread, d_quality, d_jurnal, d_log) FROM SERVER arcServ INTO arc;");
            showCurrentDB(dm);
            foreach (String line in sqelist)
            {
                if (line == "")
                    continue;
                AddInfo("SQL: " + line);
                if (!dm.ExecCommandNE(line))
                    return false;
                if (cancelUpdate)
                    return false;
            }
            AddInfo("Create link to ARC database is OK");
            return true;
        }

        /// <summary>
        /// Moves rows into the archive side. It checks that dtStart is earlier than dtArc, opens
        /// arcDm if no earlier step did and detaches partitions in update mode. It then builds one
        /// statement list, either COPY pairs through a server file or INSERT ... SELECT, and runs
        /// it on dm, with the read half of each COPY pair on arcDm. Returns false on the first
        /// error or a cancel; throws on a bad date range.
        /// </summary>
        private bool UpdateArcDB(DateTime dtStart, DateTime dtArc)
        {
            AddInfo("\r\nStart update ARC database from dtStart=" + dtStart.ToString(MainVar.cDT) + " to dtArc=" + dtArc.ToString(MainVar.cDT));
            // Example: if dtStart comes from the previous split and the picker is left at that
            // same date, dtStart equals dtArc and the update throws here.
            if (dtStart >= dtArc)
                throw new Exception("Incorrect dtStart=" + dtStart.ToString(MainVar.cDT) + " or dtArc=" + dtArc.ToString(MainVar.cDT));

            string strDStart = MainVar.DateToDateFormat(dtStart);
            string strDArc = MainVar.DateToDateFormat(dtArc);

            bool isCopyMode = cbCopy.Checked;

            string[] srvHost = Config.Instance.arcServer.Split(':');
            // In update mode no earlier step opened arcDm, so the archive fields are filled from
            // Config and the password box here.
            if (arcDm == null)
            {
                currDBName = Config.Instance.DataBase;
                arcBaseName = Config.Instance.arcDataBase;
                arcPort = MainVar.DbPort;
                arcHost = srvHost[0];
                arcUser = Config.Instance.arcUserName;
                arcPwd = edPwd.Text;

                Config.Instance.CommandTimeout = 0; // безконечно
                arcDm = new DM();
                MainVar.CommandTimeout = 0;
                arcDmConStr = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), arcUser, arcPwd, arcHost, arcBaseName, srvHost.Length > 1 ? int.Parse(srvHost[1]) : MainVar.DbPort);
                if (!arcDm.Connect(arcDmConStr))
                {
                    AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(arcDmConStr));
                    return false;
                }
            }
            List<string> sqelist = new List<string>();
            // In update mode the partitions are detached first so rows can be moved between the
            // parts directly. btCreateUpdate_Click attaches them again at the end.
            if (MainVar.ExistsArcBase)
            {
                //operative base
                showCurrentDB(dm);
                foreach (string tabName in arcTabNames)
                {
                    sqelist.AddRange(GetDetachSQL(dm, tabName));
                }
                foreach (string sqe in sqelist)
                {
                    AddInfo("SQL: " + sqe);
                    dm.ExecCommand(false, sqe);
                }
                //archive DB
                showCurrentDB(arcDm);
            }

            // Separate archive: all triggers on the archive tables are disabled, then only the
            // check_<table> triggers are enabled again. Errors from that second batch are
            // swallowed.
            if (!arcTabsInTheSameDB)
            {
                sqelist = new List<string>();
                //archive DB
                foreach (string tabName in arcTabNames)
                    sqelist.Add("ALTER TABLE " + tabName + " DISABLE TRIGGER ALL; ");
                string sql = String.Join("", sqelist);
                AddInfo("SQL: " + sql);
                arcDm.ExecCommand(false, sql);

                sqelist.Clear();
                foreach (string tabName in arcTabNames)
                    sqelist.Add("ALTER TABLE " + tabName + " ENABLE TRIGGER check_" + tabName + "; ");
                sql = String.Join("", sqelist);
                AddInfo("SQL: " + sql);
                try
                {
                    arcDm.ExecCommand(false, sql);
                }
                catch { }
            }

            string sFnTemp;
            if (edServerDir.Text.Length > 0 && edServerDir.Text[0] == '/') sFnTemp = edServerDir.Text.TrimEnd('/') + "/arc.tmp";
            else sFnTemp = edServerDir.Text + Path.DirectorySeparatorChar + "arc.tmp";

            // COPY mode builds pairs: even entries write rows to sFnTemp on the server, odd
            // entries read the file into the target. A same-database creation copies _arc rows on
            // or after dtArc into _oper. Otherwise rows in [dtStart, dtArc) go from the
            // operational side to _arc, to the archive table itself in update mode, or to
            // arc.<table> when creating.
            if (isCopyMode)
            {
                sqelist = new List<string>();
                foreach (string tabName in arcTabNames)
                {
                    string op = (arcTabsInTheSameDB) ? (tabName + "_oper") : tabName;
                    String ar = (arcTabsInTheSameDB) ? (tabName + "_arc") : (MainVar.ExistsArcBase ? tabName : ("arc." + tabName));
                    if (arcTabsInTheSameDB && !MainVar.ExistsArcBase)
                    {
                        //create ARC database
                        sqelist.Add("COPY (select * from " + tabName + "_arc where dt>=" + strDArc + " " + getOrderBy(tabName) + ") TO '" + sqlStr(sFnTemp) + "' WITH BINARY");
                        sqelist.Add("COPY " + tabName + "_oper FROM '" + sqlStr(sFnTemp) + "' WITH BINARY");
                    }
                    else
                    {
                        sqelist.Add("COPY (select * from " + op + " where dt>=" + strDStart + " and dt<" + strDArc + " " + getOrderBy(tabName) + ") TO '" + sqlStr(sFnTemp) + "' WITH BINARY");
                        sqelist.Add("COPY " + ar + " FROM '" + sqlStr(sFnTemp) + "' WITH BINARY");
                    }
                }
                //Переходим в Operative DB
                if (!dm.Connect(null))
                {
                    AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(dm.DBCon.ConnectionString));
                    return false;
                }
            }
            else
            {
                // INSERT mode runs the same cases as INSERT ... SELECT entirely on dm. For a
                // separate archive the source is <table>_oper in update mode and the plain table
                // when creating, and the target is the foreign table arc.<table>.
                string sPrefDB = MainVar.ExistsArcBase ? "_oper" : "";
                sqelist = new List<string>();
                foreach (string tabName in arcTabNames)
                {
                    if (arcTabsInTheSameDB)
                    {
                        if (!MainVar.ExistsArcBase)
                        {
                            //create ARC database
                            sqelist.Add("insert into " + tabName + "_oper select * from " +
                                tabName + "_arc where dt>=" + strDArc + " " + getOrderBy(tabName) + onConflict);
                        }
                        else
                        {
                            //move from oper t oarc
                            sqelist.Add("insert into " + tabName + "_arc select * from " + tabName + "_oper where dt>=" + strDStart + " and dt<" + strDArc + " " + getOrderBy(tabName) + onConflict);
                        }
                    }
                    else
                    {
                        sqelist.Add("insert into arc." + tabName + " select * from " + tabName + sPrefDB + 
                            " where dt>=" + strDStart + " and dt<" + strDArc + " " + getOrderBy(tabName)+onConflict);
                    }
                }
            }
            if (isCopyMode)
                AddInfo("=== COPY mode");
            //Переходим в Operative DB
            if (!dm.Connect(null))
            {
                AddInfo(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(dm.DBCon.ConnectionString));
                return false;
            }
            showCurrentDB(dm);
            // Выполняем запрос на вставку
            for (int i = 0; i < sqelist.Count; i++)
            {
                string sqe = sqelist[i];
                if (isCopyMode)
                {
                    // Even indexes write and odd indexes read. The table name is taken by word
                    // position: COPY (select * from d_gr where ... gives d_gr at index 4, and COPY
                    // d_gr_arc FROM ... gives d_gr_arc at index 1.
                    bool isWrite = ((i % 2) == 0);
                    string tname = (isWrite) ? (sqe.Split(' ')[4]) : (sqe.Split(' ')[1]);
                    if (isWrite)
                        AddInfo("Copy records from " + tname + " to file " + sFnTemp + " ...");
                    else
                        AddInfo("Insert records into " + tname + " from file " + sFnTemp + " ...");
                    AddInfo("SQL: " + sqe);
                    if (isWrite)
                        dm.ExecCommandCnt(sqe);
                    else
                    {
                        // The read half runs on arcDm: as a server-side COPY FROM file on 14.0 and
                        // above, otherwise by streaming the file from this machine with
                        // ImportBinaryFile. In the second case the error text is stored in
                        // arcDm.LastError.
                        if (pgVersion14OrAbove)
                            arcDm.ExecCommandCnt(sqe);
                        else
                        {
                            string err;
                            if (!ImportBinaryFile(arcDm, tname, sFnTemp, out err))
                                arcDm.LastError = err;
                            else
                                arcDm.LastError = "";
                        }
                    }
                    // Success is judged by LastError rather than by a count. An error text that
                    // starts with Value cannot be null is treated as no error.
                    string sErr = (isWrite) ? dm.LastError : arcDm.LastError;
                    if (sErr.StartsWith("Value cannot be null"))
                        sErr = "";
                    if (!String.IsNullOrEmpty(sErr))
                    {
                        AddInfo("Error : " + sErr);
                        return false;
                    }
                    AddInfo("Success");
                }
                else
                {
                    AddInfo("SQL: " + sqe);
                    // A negative count means failure. The table name is the third word: insert
                    // into d_gr_arc select ... gives d_gr_arc.
                    int cnt = dm.ExecCommandCnt(sqe);
                    string tname = sqe.Split(' ')[2];
                    if (cnt < 0)
                    {
                        AddInfo("Error while insert records into '" + tname + "': " + dm.LastError);
                        return false;
                    }
                    AddInfo(String.Format("Inserted {0} records into '{1}'", cnt, tname));
                }
                if (cancelUpdate)
                    return false;
            }
            AddInfo("Update ARC database is OK");
            return true;
        }

        /// <summary>
        /// Перенос оперативных данных (начиная с даты разделения) в новую оперативную БД
        /// </summary>
        private bool UpdateNewOperDB(DateTime dtArc, string operDbName)
        {
            // Used by the fast route to fill the restored <db>_tmp with the current database's
            // rows on or after dtArc. arcDm is reconnected to <db>_tmp with the main credentials.
            // dm, on the current database, gets a foreign server operBase and a schema oper that
            // imports <db>_tmp's public tables. Returns false on the first failed copy or a
            // cancel; connection failures throw.
            AddInfo("\r\nCreate dblink for Oper base " + operDbName + " ...");

            arcDm.Disconnect();
            string[] srvHost = Config.Instance.Server.Split(':');
            string arcDBStrConn = String.Format(MainVar.GetConStr(null), MainVar.GetProviderName(null), Config.Instance.UserName, Config.Instance.Password,
                srvHost[0], operDbName, srvHost.Length > 1 ? int.Parse(srvHost[1]) : MainVar.DbPort);

            if (!arcDm.Connect(arcDBStrConn))
                throw new Exception(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(arcDBStrConn));

            List<string> sqelist = new List<string>(){
                "CREATE EXTENSION IF NOT EXISTS dblink;",
                "CREATE EXTENSION IF NOT EXISTS postgres_fdw;",

                "DROP SERVER IF EXISTS operBase CASCADE;",
                "CREATE SERVER IF NOT EXISTS operBase FOREIGN DATA WRAPPER postgres_fdw OPTIONS(host '" + sqlStr(srvHost[0]) + "', port '" + (srvHost.Length > 1 ? srvHost[1] : MainVar.DbPort.ToString()) + "', dbname '" + sqlStr(operDbName) + "');",
                "DROP USER MAPPING IF EXISTS FOR postgres SERVER operBase;",
                "CREATE USER MAPPING IF NOT EXISTS FOR postgres SERVER operBase OPTIONS(user '" + sqlStr(Config.Instance.UserName) + "', password '" + sqlStr(Config.Instance.Password) + "');",
                "CREATE SCHEMA IF NOT EXISTS oper;",
                "IMPORT FOREIGN SCHEMA public FROM SERVER operBase INTO oper;"};

            showCurrentDB(dm);
            //Создаем db_link со стороны бекапа
            foreach (String line in sqelist)
            {
                AddInfo("SQL: " + line);
                if (!dm.ExecCommandNE(line))
                    return false;
                if (cancelUpdate)
                    return false;
            }

            AddInfo("\r\nStart update new Oper DB from current DB: dtArc=" + dtArc.ToString(MainVar.cDT));
            string strDArc = MainVar.DateToDateFormat(dtArc);

            showCurrentDB(arcDm);
            sqelist = new List<string>();
            foreach(string tabName in arcTabNames) 
                sqelist.Add("ALTER TABLE " + tabName + " DISABLE TRIGGER ALL; ");
            string sql = String.Join("", sqelist);
            AddInfo("SQL: " + sql);
            // On <db>_tmp, triggers are switched off and this session gets the replica role, so
            // PostgreSQL skips ordinary triggers, including foreign-key checks. The listed indexes
            // are marked invalid in pg_index, so the planner ignores them until the REINDEX below.
            arcDm.ExecCommandNE(sql);
            sql = "SET session_replication_role = replica";
            AddInfo("SQL: " + sql);
            arcDm.ExecCommandNE(sql);
            string sqlUpdIndex = "UPDATE pg_index set indisvalid = {0} where indexrelid in ('pk_d_autoread'::regclass,'idx_d_autoread'::regclass,'pk_d_gr'::regclass,'idx_d_gr_dt'::regclass,'pk_d_gr30'::regclass,'idx_d_gr30_dt'::regclass,'pk_d_jurnal'::regclass,'idx_d_jurnal'::regclass,'pk_d_quality'::regclass,'idx_d_quality'::regclass,'idx_d_log_dt'::regclass,'idx_d_log_idsession'::regclass)";
            sql = String.Format(sqlUpdIndex, "false");
            AddInfo("SQL: " + sql);
            arcDm.ExecCommandNE(sql);

            // dm is reconnected to the current operational database with dmConStr before the rows
            // are read.
            dm.Disconnect();
            if (!dm.Connect(dmConStr))
                throw new Exception(ARM.Properties.CommonResource.cError1 + " " + ARM.Properties.CommonResource.dmCantConnect + " " + getDbInfo(dmConStr));

            showCurrentDB(dm);
            // COPY mode uses the same server file and even/odd pairing as UpdateArcDB. Rows on or
            // after dtArc are written from the current database and read through arcDm into the
            // same-named table of <db>_tmp.
            if (cbCopy.Checked)
            {
                AddInfo("=== COPY mode");
                string sFnTemp;
                if (edServerDir.Text.Length > 0 && edServerDir.Text[0] == '/') sFnTemp = edServerDir.Text.TrimEnd('/') + "/arc.tmp";
                else sFnTemp = edServerDir.Text + Path.DirectorySeparatorChar + "arc.tmp";
                sqelist = new List<string>();
                foreach (string tabName in arcTabNames)
                {
                    sqelist.Add("COPY (select * from " + tabName + " where dt >=" + strDArc + " " + getOrderBy(tabName) + ") TO '" + sqlStr(sFnTemp) + "' WITH BINARY");
                    sqelist.Add("COPY " + tabName + " FROM '" + sqlStr(sFnTemp) + "' WITH BINARY");
                }
                // Выполняем запрос на вставку
                for (int i = 0; i < sqelist.Count; i++)
                {
                    string sqe = sqelist[i];
                    bool isWrite = ((i % 2) == 0);
                    string tname = (isWrite) ? (sqe.Split(' ')[4]) : (sqe.Split(' ')[1]);
                    if (isWrite)
                        AddInfo("Copy records from " + tname + " to file " + sFnTemp + " ...");
                    else
                        AddInfo("Insert records into " + tname + " from file " + sFnTemp + " ...");
                    AddInfo("SQL: " + sqe);
                    if (isWrite)
                        dm.ExecCommandCnt(sqe);
                    else
                    {
                        if (pgVersion14OrAbove)
                            arcDm.ExecCommandCnt(sqe);
                        else
                        {
                            string err;
                            if (!ImportBinaryFile(arcDm, tname, sFnTemp, out err))
                                arcDm.LastError = err;
                            else
                                arcDm.LastError = "";
                        }
                    }
                    string sErr = (isWrite) ? dm.LastError : arcDm.LastError;
                    if (sErr.StartsWith("Value cannot be null"))
                        sErr = "";
                    if (!String.IsNullOrEmpty(sErr))
                    {
                        AddInfo("Error : " + sErr);
                        return false;
                    }
                    AddInfo("Success");
                    if (cancelUpdate)
                        return false;
                }
            }
            else
            {
                // INSERT mode writes through the foreign tables, both reached from dm:
                // oper.<table> is <db>_tmp's table and public.<table> is the current one.
                sqelist = new List<string>();
                foreach (string tabName in arcTabNames)
                {
                    sqelist.Add("insert into oper." + tabName + " select * from public." + tabName + " where dt >=" + strDArc+ " " + getOrderBy(tabName) + onConflict);
                }
                // Выполняем запрос на вставку
                foreach (string sqe in sqelist)
                {
                    AddInfo("SQL: " + sqe);
                    int cnt = dm.ExecCommandCnt(sqe);
                    string tname = sqe.Split(' ')[2];
                    if (cnt < 0)
                    {
                        AddInfo("Error while insert records into '" + tname + "': " + dm.LastError);
                        return false;
                    }
                    AddInfo(String.Format("Inserted {0} records into '{1}'", cnt, tname));
                    if (cancelUpdate)
                        return false;
                }
            }

            // The relaxations are undone on <db>_tmp. REINDEX then rebuilds every index of each
            // table, so the indexes marked invalid are usable again.
            showCurrentDB(arcDm);
            sql = "SET session_replication_role = default";
            AddInfo("SQL: " + sql);
            arcDm.ExecCommandNE(sql);
            sqelist.Clear();
            foreach (string tabName in arcTabNames)
                sqelist.Add("ALTER TABLE " + tabName + " ENABLE TRIGGER ALL; ");
            sql = String.Join("", sqelist);
            AddInfo("SQL: " + sql);
            arcDm.ExecCommandNE(sql);
            sql = String.Format(sqlUpdIndex, "true");
            AddInfo("SQL: " + sql);
            arcDm.ExecCommandNE(sql);

            AddInfo("Try to rebuild indexes...");
            foreach (string tabName in arcTabNames)
            {
                sql = "REINDEX TABLE " + tabName;
                AddInfo("SQL: " + sql);
                arcDm.ExecCommandNE(sql);
            }

            // The temporary link is removed from the current database, which becomes the _OLD_
            // copy after the renames in btCreateUpdate_Click.
            showCurrentDB(dm);
            sql = "DROP SERVER IF EXISTS operBase CASCADE;";
            AddInfo("SQL: " + sql);
            dm.ExecCommandNE(sql);
            sql = "DROP USER MAPPING IF EXISTS FOR postgres SERVER operBase;";
            AddInfo("SQL: " + sql);
            dm.ExecCommandNE(sql);
            AddInfo("*************************");
            AddInfo("Update ARC database is OK");
            AddInfo("*************************");
            return true;
        }

        // Write the contents of a binary file into table through DM (dm.DBCon - connectyion to DB)
        private static bool ImportBinaryFile(DM dm, string tableName, string binaryFilePath, out string err)
        {
            // Streams a binary COPY file from this machine into tableName through COPY ... FROM
            // STDIN on dm's Npgsql connection, in 80 KiB chunks. Returns false with an empty err
            // when the database type is not PG. Otherwise err describes the missing connection,
            // the missing file or the exception. The path must be readable from this machine.
            err = "";
            if (MainVar.cDB_TYPE != "PG")
                return false;
            if (dm == null)
            {
                err = "DM=null";
                return false;
            }
            if (!File.Exists(binaryFilePath))
            {
                err = "File not found: " + binaryFilePath;
                return false;
            }

            try
            {
                using (var writer = ((Npgsql.NpgsqlConnection)dm.DBCon).BeginRawBinaryCopy("COPY " + tableName + " FROM STDIN (FORMAT binary)"))
                {
                    using (var fileStream = new FileStream(binaryFilePath, FileMode.Open, FileAccess.Read))
                    {
                        // Read the binary data from the file and write it to the database table
                        byte[] buffer = new byte[81920];
                        int bytesRead;
                        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            writer.Write(buffer, 0, bytesRead);
                        }

                        // Closing the writer completes the COPY operation before the file is
                        // released.
                        writer.Close();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                err = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Builds a short description from the first four ;-separated parts of a connection string,
        /// taking the text after each = in the order host, port, database, user. Example:
        /// A=h;B=5432;C=d;D=u gives DB: d Server: h:5432 User:u. A string with fewer parts, or a
        /// part without =, throws.
        /// </summary>
        private string getDbInfo(string connStr)
        {
            string[] paramValue = connStr.Split(';');
            //Host, Port
            string server = paramValue[0].Split('=')[1] + ":" + paramValue[1].Split('=')[1];
            //Database
            string db = paramValue[2].Split('=')[1];
            //Username
            string user = paramValue[3].Split('=')[1];
            return "DB: " + db + " Server: " + server + " User:" + user;
        }

        /// <summary>
        /// Logs which database the following statements run on. If the connection string does not
        /// fit getDbInfo, only the database name is logged.
        /// </summary>
        private void showCurrentDB(DM _dm)
        {
            if (_dm != null && _dm.DBCon != null)
            {
                try
                {
                    AddInfo("=== Current "+getDbInfo(_dm.DBCon.ConnectionString));
                }
                catch
                {
                    AddInfo("=== Current DB: " + _dm.DBCon.Database);
                }
            }
        }

        /// <summary>
        /// Keeps dtArc in step with the picker; btCreateUpdate_Click also reads the picker again
        /// when it starts.
        /// </summary>
        private void edArcDate_ValueChanged(object sender, EventArgs e)
        {
            dtArc = edArcDate.Value.Date;
        }

        /// <summary>
        /// Shared TextChanged handler of the server, database, user and password boxes. The check
        /// button is enabled only when all four are non-empty, and any edit clears the previous
        /// error mark.
        /// </summary>
        private void edPwd_TextChanged(object sender, EventArgs e)
        {
            errorProv.Clear();
            btCheckConnect.Enabled = (edPwd.Text.Length > 0 && edDbName.Text.Length > 0 && edDbServer.Text.Length > 0 && edUser.Text.Length > 0);
        }

        private void MakeArcBaseF_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only sets the flag; the close goes ahead, and a running loop stops at its next read
            // of cancelUpdate.
            cancelUpdate = true;
        }

        private void cbCopy_CheckedChanged(object sender, EventArgs e)
        {
            // The server directory matters only in COPY mode.
            edServerDir.Enabled = cbCopy.Checked;
        }

        private void cbFastCreateMode_CheckedChanged(object sender, EventArgs e)
        {
            // Preparation belongs to fast creation only. Unchecking fast mode also clears
            // cbAlreadyPrepare, so a later run cannot skip the archive delete.
            btPrepareArc.Enabled = cbFastCreateMode.Checked;
            cbAlreadyPrepare.Enabled = cbFastCreateMode.Checked;
            if (!cbFastCreateMode.Checked)
                cbAlreadyPrepare.Checked = false;
        }

        private string getOrderBy(string tabName)
        {
            // ORDER BY used when moving rows, by the primary-key columns declared for each table
            // in the archive key list. A table not listed gets no ordering.
            switch (tabName)
            {
                case "d_autoread":
                    return "order by idfiders, dt, dr";
                case "d_gr":
                    return "order by idfiders, dt, ind, dr, h25";
                case "d_gr30":
                    return "order by idfiders, dt, ind, dr, h25";
                case "d_quality":
                    return "order by idfiders, dt, idparam";
                case "d_jurnal":
                    return "order by idfiders, dt, idsob";
                case "d_log":
                    return "order by dt";
                default:
                    return "";
            }
        }
        
        private void cbTheSameDB_CheckedChanged(object sender, EventArgs e)
        {
            // The fields are editable only when creating an archive in a separate database.
            // Checking the box in creation mode resets the fields to the main connection and
            // empties the password. Through edPwd_TextChanged, that disables the check button
            // until a password is typed. Unchecking does not set arcTabsInTheSameDB to false; the
            // connection check recomputes it.
            bool bEnable = !MainVar.ExistsArcBase && !cbTheSameDB.Checked;

            lServer.Enabled = bEnable;
            edDbServer.Enabled = bEnable;
            lName.Enabled = bEnable;
            edDbName.Enabled = bEnable;
            lUser.Enabled = bEnable;
            edUser.Enabled = bEnable;
            if (cbTheSameDB.Checked && !MainVar.ExistsArcBase)
            {
                edDbServer.Text = Config.Instance.Server;
                edDbName.Text = Config.Instance.DataBase;
                edUser.Text = Config.Instance.UserName;
                edPwd.Text = "";
                arcTabsInTheSameDB = true;
            }

        }
    }
}
