/*
 * Shows a login dialog that checks a user against a PostgreSQL, Oracle or OLE DB database, or
 * against fixed passwords when no database is used, and on success prepares the shared connection
 * state for the rest of the program. The full constructor calls Init. Init fills the fields from
 * Config, loads saved connection profiles from Schemas.xml into dsSchemas, and makes a first
 * connection as the ecrole account to read the USE_LDAP and DNT_SAVE_PASSW flags. btOk_Click sends
 * the input to CheckUser, which tries CheckEcRole and then TestConnectToDB, or to CheckLDAPUser.
 * On result 0 it saves Config, builds MainVar.ConStr, creates MainVar.localDM and runs the backup
 * and clock alerts. The static methods share ErrStr, logger and the global MainVar and Config
 * state, including MainVar.DbPort, which every server-string parse overwrites.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Oracle.DataAccess.Client;
using System.IO;
using System.Data.OleDb;
using Npgsql;
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Principal;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace ARM
{
    public partial class PasswF : Form
    {
        /// <summary>
        /// Password for the ecrole helper account, built by joining three fragments with
        /// string.Format. Every connection made as cEcrole uses it, and the MS and PG role-creation
        /// statements in CheckCreateEcRole put it in as the role's password, so both must stay in
        /// step.
        /// </summary>
        private static string cEcPwd
        {
            get
            {
                return string.Format("{0}{1}{2}", "ec", "ROLE_PASSWORD_PLACEHOLDER", 22);
            }
        }

        /// <summary>
        /// Holds one table, "Schemas", with one row per saved connection profile, keyed by the BS
        /// text from getBSText. Init creates it only when isAutoLogin is false, so it stays null
        /// for auto-login and for the parameterless constructor.
        /// </summary>
        public DataSet dsSchemas;
        /// <summary>
        /// Text of the last error from the static check methods. Callers read it after a negative
        /// result code; it is not cleared between calls, so it can still hold an older message.
        /// </summary>
        public static string ErrStr;
        /// <summary>
        /// Result of the last OK press: -100 until btOk_Click runs, then 0 for success, a negative
        /// value for errors, or a positive reason code from CheckEcRole or CheckLDAPUser. The code
        /// that opened the form reads it.
        /// </summary>
        public int CheckResult = -100;
        /// <summary>
        /// When false, no database is contacted: btOk_Click only compares the password with getPwd.
        /// </summary>
        readonly bool _isDB = true;
        /// <summary>
        /// Prefix joined straight onto "Schemas.xml" with no separator added, so a folder path must
        /// end with a separator.
        /// </summary>
        readonly string SchemaPath = "";
        /// <summary>
        /// Static, so every instance and the static check methods share the logger last passed to a
        /// constructor; it may be null.
        /// </summary>
        public static ecLogger logger;
        /// <summary>
        /// When true, Init skips the profile file, and btOk_Click skips SaveSchema and the backup
        /// and clock alerts.
        /// </summary>
        readonly bool isAutoLogin;
        /// <summary>
        /// Set by Init from the USE_LDAP system parameter, unless Config.Instance.dntUseLDAP turns
        /// it off.
        /// </summary>
        public bool useLDAP;
        /// <summary>
        /// True only for USE_LDAP value "2". CheckLDAPUser then trusts the Windows login name
        /// instead of querying the directory.
        /// </summary>
        public bool useWindowsAuthentification;
        /// <summary>
        /// Set from DNT_SAVE_PASSW. When true, no password is kept in Config or in the profile
        /// file.
        /// </summary>
        public bool dntSavePassw = false;

        /// <summary>
        /// Login name of the shared helper account. It reads the user tables before the user's own
        /// database account is known.
        /// </summary>
        const string cEcrole = "ecrole";
        /// <summary>
        /// This constructor does not call Init, so dsSchemas stays null, no profile file is read
        /// and no first connection is made. The last call only sets the OK button state.
        /// </summary>
        public PasswF()
        {
            InitializeComponent();
            SetLang();
            edUser_TextChanged(null, null);
        }

        /// <summary>
        /// Return goes through PerformClick, so validation runs the same path as a mouse click on
        /// OK.
        /// </summary>
        private void enterPressed(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                btOk.PerformClick();
        }

        /// <summary>
        /// When useUn is false the user name is fixed by the caller and only a password is asked
        /// for. isDB picks database or fixed-password checking, and AutoLogin suppresses profile
        /// handling and alerts.
        /// </summary>
        public PasswF(string title, string Un, bool useUn, bool isDB, string schemaPath, bool AutoLogin, ecLogger ecLog)
        {
            InitializeComponent();
            SetLang();

            SchemaPath = schemaPath;
            isAutoLogin = AutoLogin;
            _isDB = isDB;
            // Without a database the connection tab has no use, so it is hidden.
            if (!_isDB)
                TC.TabPages[1].Hide();
            if (title != "")
                this.Text = title;
            // Fixed-user mode: an empty Un becomes "user", the user row is hidden and the password
            // row moves up to fill the gap. The database tab is disposed, so only the password can
            // be typed.
            if (!useUn)
            {
                if (Un == "") edUser.Text = "user"; else edUser.Text = Un;
                Userlab.Visible = false;
                edUser.Visible = false;
                // The password box moves first, and the label is then placed 20 pixels above its
                // new top; swapping these lines would misplace the label.
                edPwd.Top = edPwd.Top - 40;
                Pwdlab.Top = edPwd.Top - 20;
                cbStorePwd.Visible = false;
                btOk.Text = ARM.Properties.CommonResource.btApply;
                tabDB.Dispose();
                edPwd.Focus();
            }
            else
            {
                edUser.Text = Un;
                edUser.Focus();
            }
            // Assigned before Init, so errors during the first login checks reach this logger.
            logger = ecLog;
            // Sets the OK button state from whatever the constructor has filled so far. Init may
            // fill more fields later from Config.
            edUser_TextChanged(null, null);
            Init();
        }

        /// <summary>
        /// Loads all caption texts from the shared resource class. Both constructors call it right
        /// after InitializeComponent, so later code can override single captions such as the OK
        /// button text.
        /// </summary>
        private void SetLang()
        {
            Text = ARM.Properties.CommonResource.cUserIdent;
            btOk.Text = ARM.Properties.CommonResource.btConnect;
            btCancel.Text = ARM.Properties.CommonResource.btCancel;
            Userlab.Text = ARM.Properties.CommonResource.cUser;
            Pwdlab.Text = ARM.Properties.CommonResource.cPassw;
            cbStorePwd.Text = ARM.Properties.CommonResource.cStorePwd;
            lTypeDB.Text = ARM.Properties.CommonResource.cTypeDB;
            tabUser.Text = ARM.Properties.CommonResource.cUser;
            tabDB.Text = ARM.Properties.CommonResource.cDB;
            lServ.Text = ARM.Properties.CommonResource.cServer;
            lDBName.Text = ARM.Properties.CommonResource.cDBName;
            LDBName1.Text = ARM.Properties.CommonResource.cDB;
        }

        /// <summary>
        /// Used only when _isDB is false. "userSetup" is checked against the configured setup
        /// password, with null turned into an empty string; every other name is checked against a
        /// fixed literal.
        /// </summary>
        private static string getPwd(string Un)
        {
            if (Config.Instance.pwdSetup == null)
                Config.Instance.pwdSetup = "";
            if (Un == "userSetup")
                return Config.Instance.pwdSetup;
            else
                return "test";
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal, e.g. O'Neil becomes
        /// O''Neil; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds an unopened connection. A server of the form "host:port" with exactly one colon
        /// is split, e.g. "srv1:5433" gives host "srv1" and MainVar.DbPort 5433. Any other form
        /// keeps the whole string as host with port 5432, and a port that fails to parse becomes 0.
        /// The connection class follows MainVar.cDB_TYPE: PG uses Npgsql, ORA uses Oracle, and
        /// anything else, MS included, uses OleDb. On an exception it sets ErrStr and returns null.
        /// </summary>
        private static DbConnection GetDBConnect(string un, string pwd, string srv, string dbn)
        {
            try
            {
                string[] d = srv.Split(':');
                if (d.Length == 2)
                {
                    srv = d[0];
                    int.TryParse(d[1], out MainVar.DbPort);
                }
                else
                    MainVar.DbPort = 5432;
                DbConnection result;
                // The template from MainVar.GetConStr receives, in order: provider name, user,
                // password, host, database and port.
                string connStr = string.Format(MainVar.GetConStr(), MainVar.GetProviderName(), un, pwd, srv, dbn, MainVar.DbPort);
                if (MainVar.cDB_TYPE == "PG")
                {
                    result = new NpgsqlConnection(connStr);
                }
                else if (MainVar.cDB_TYPE == "ORA")
                {
                    result = new OracleConnection(connStr);
                }
                else
                {
                    result = new OleDbConnection(connStr);
                }
                return result;
            }
            catch (Exception e)
            {
                ErrStr = e.ToString();
                return null;
            }
        }

        /// <summary>
        /// Opens a direct connection with the given credentials and returns 0 if Open succeeds, or
        /// -1 with ErrStr set otherwise. For the privileged accounts (postgres on PG, sa on MS, or
        /// the configured ecUser) it also writes the encrypted password into t_sysparam RANDOM_STR
        /// and makes sure ecrole exists. CheckEcRole and CheckLDAPUser later read RANDOM_STR as the
        /// database password for users who have none of their own.
        /// </summary>
        public static int TestConnectToDB(string un, string pwd, string srv, string dbn)
        {
            try
            {
                using (DbConnection conn = GetDBConnect(un, pwd, srv, dbn))
                {
                    conn.Open();
                    try
                    {
                        if ((MainVar.cDB_TYPE == "PG" && un == "postgres") || (MainVar.cDB_TYPE == "MS" && un == "sa") || un == Config.Instance.ecUser)
                        {
                            // Sets the global connection string only if none has been set yet or
                            // no data module exists, so an existing session's string is not
                            // replaced.
                            if (MainVar.localDM == null || string.IsNullOrEmpty(MainVar.ConStr))
                            {
                                // The port is parsed into MainVar.DbPort the same way GetDBConnect
                                // does it; srv itself is passed on as given.
                                string[] d = srv.Split(':');
                                if (d.Length == 2)
                                {
                                    int.TryParse(d[1], out MainVar.DbPort);
                                }
                                else
                                    MainVar.DbPort = 5432;
                                MainVar.ConStr = string.Format(MainVar.GetConStr(), MainVar.GetProviderName(), un, pwd, srv, dbn, MainVar.DbPort);
                            }
                            // Readonly databases and databases not marked as EC are left
                            // untouched. Only the plain connection test counts for them.
                            if (!MainVar.DBReadonly && !MainVar.NotECDataBase)
                            {
                                try
                                {
                                    DbCommand cmd = conn.CreateCommand();
                                    cmd.CommandTimeout = 300;
                                    try
                                    {
                                        // Stores the typed password AES-encrypted. A failure here
                                        // is swallowed, so the login result still depends only on
                                        // Open.
                                        cmd.CommandText = string.Format("update t_sysparam set val='{0}' where paramname='RANDOM_STR'",
                                            Cryptor_AES.Enc(pwd).Trim());
                                        cmd.ExecuteNonQuery();
                                    }
                                    catch
                                    {
                                    }
                                    // Reuses this privileged command, because creating the role
                                    // and granting rights needs the privileged connection.
                                    CheckCreateEcRole(cmd, srv, dbn);
                                    cmd.Dispose();
                                }
                                catch (Exception e)
                                {
                                    // Errors from role setup are caught here and kept only in a
                                    // local variable, so they never change the 0 returned below.
                                    string err = e.Message;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // On PG, clearing the pool drops the pooled physical connection for these
                        // credentials instead of keeping it open after the check.
                        conn.Close();
                        if (MainVar.cDB_TYPE == "PG")
                            NpgsqlConnection.ClearPool((NpgsqlConnection)conn);
                    }
                }
                // Reached whenever Open succeeded, whether or not the privileged extras worked.
                return 0;
            }
            catch (Exception e)
            {
                // Any failure, including a failed Open or a null connection from GetDBConnect,
                // ends here as -1 with the full exception text.
                ErrStr = e.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Makes sure the ecrole account can log in. If a test login as ecrole succeeds, it returns
        /// true and changes nothing. Otherwise, on PG it creates the role if missing and runs the
        /// grants; on MS it drops and re-creates the login and user, then grants inside a
        /// transaction. Any other database type, or an error in the grant stage, gives false.
        /// </summary>
        private static bool CheckCreateEcRole(DbCommand cmd, string srv, string dbn)
        {
            try
            {
                bool roleExist = false;
                try
                {
                    using (DbConnection conn = GetDBConnect(cEcrole, cEcPwd, srv, dbn))
                    {
                        try
                        {
                            conn.Open();
                            conn.Close();
                            roleExist = true;
                        }
                        finally
                        {
                            conn.Close();
                            if (MainVar.cDB_TYPE == "PG")
                                NpgsqlConnection.ClearPool((NpgsqlConnection)conn);
                        }
                    }
                }
                catch
                {
                }
                // roleExist becomes true only when Open succeeded, so any failure to log in,
                // including a wrong password for an existing role, leads on to the creation steps.
                if (roleExist)
                    return true;
                if (MainVar.cDB_TYPE == "PG")
                {
                    try
                    {
                        // The IF NOT EXISTS guard turns CREATE USER into a no-op when a role with
                        // that name already exists. Errors are ignored so the grants below still
                        // run.
                        cmd.CommandText = "DO $$\r\nBEGIN\r\n    IF NOT EXISTS (SELECT FROM pg_catalog.pg_roles WHERE rolname = 'ecrole') THEN\r\n        CREATE USER ecrole WITH PASSWORD '" + cEcPwd + "' NOSUPERUSER NOCREATEDB NOCREATEROLE NOINHERIT LOGIN;\r\n    END IF;\r\nEND\r\n$$;";
                        cmd.ExecuteNonQuery();
                    }
                    catch
                    {
                    }
                    // Sent as one batch of semicolon-separated statements. It limits CREATE on
                    // schema public to postgres, then gives ecrole SELECT on the user, link and
                    // function tables and full rights on t_sysparam, t_update_b and d_log. An
                    // error here is caught only by the outer catch, which returns false.
                    cmd.CommandText = "REVOKE CREATE ON schema public from public;" +
                        "GRANT CREATE on schema public to postgres;" +
                    "GRANT SELECT ON web_Users TO ecrole;" +
                    "GRANT SELECT ON web_UserLink TO ecrole;" +
                    "GRANT SELECT ON web_grouplink TO ecrole;" +
                    "GRANT ALL ON t_sysparam TO ecrole;" +
                    "GRANT SELECT ON t_functree TO ecrole;" +
                    "GRANT ALL ON t_update_b TO ecrole;" +
                    "GRANT SELECT ON t_update TO ecrole;" +
                    "GRANT ALL ON TABLE d_log TO ecrole;";
                    cmd.ExecuteNonQuery();
                    return true;
                }
                else if (MainVar.cDB_TYPE == "MS")
                {
                    try
                    {
                        // Dropping first makes the login below start fresh with the current
                        // password. Errors, such as the login not existing, are ignored.
                        cmd.CommandText = "EXEC sp_droplogin 'ecrole'";
                        cmd.ExecuteNonQuery();
                    }
                    catch
                    {
                    }
                    try
                    {
                        // Same for the database user mapped to the login.
                        cmd.CommandText = "EXEC sp_dropuser 'ecrole'";
                        cmd.ExecuteNonQuery();
                    }
                    catch
                    {
                    }
                    // Unlike the drops, an error from here on is not caught locally, so it ends
                    // the method with false.
                    cmd.CommandText = "EXEC sp_addlogin 'ecrole', '" + cEcPwd + "'";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "EXEC sp_grantdbaccess 'ecrole'\r\n";
                    cmd.ExecuteNonQuery();
                    // The grants are sent as separate commands on the same connection between
                    // BEGIN TRANSACTION and COMMIT. If a grant throws, COMMIT is never sent.
                    cmd.CommandText = "BEGIN TRANSACTION";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "GRANT SELECT ON dbo.web_Users TO ecrole";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "GRANT SELECT ON dbo.web_UserLink TO ecrole";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "GRANT SELECT ON dbo.web_grouplink TO ecrole";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "GRANT ALL ON dbo.t_sysparam TO ecrole";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "GRANT SELECT ON dbo.t_functree TO ecrole";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "GRANT ALL ON dbo.t_update_b TO  ecrole";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "GRANT SELECT ON dbo.t_update TO ecrole";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "GRANT ALL ON dbo.d_log TO ecrole";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "COMMIT";
                    cmd.ExecuteNonQuery();
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Logs in as ecrole and checks un and pwd against web_users. Codes: 0 means accepted and
        /// userInfo is filled; 1 wrong password, 2 stopDt set, 3 blocked, 4 unknown user, 5 no
        /// access to the application. -10 is an unknown user that is a privileged account, meaning
        /// the first login after schema creation, and -1 is any error. When accessApp is given,
        /// that application is checked only if MainVar.UseApiClientAccess is set; otherwise
        /// MainVar.CurrentAppName is checked.
        /// </summary>
        public static int CheckEcRole(string un, string pwd, string srv, string dbn, sUserInfo userInfo, int? accessApp = null)
        {
            // Databases flagged as not EC have no web_users table to check, so the caller must
            // fall back to a direct login.
            if (MainVar.NotECDataBase)
            {
                ErrStr = "Not EC Database!";
                return -1;
            }
            try
            {
                using (DbConnection conn = GetDBConnect(cEcrole, cEcPwd, srv, dbn))
                {
                    try
                    {
                        conn.Open();
                    }
                    catch (Exception e)
                    {
                        if (logger != null)
                            logger.ToLog("Error connect with ecrole!", e);
                        // Rethrown so the outer catch logs it again and returns -1.
                        throw;
                    }
                    try
                    {
                        // Group access is the default; it is switched off below when the user has
                        // links of their own in web_UserLink.
                        userInfo.UseGroupAccess = true;
                        userInfo.userName = un;
                        DbCommand cmd = conn.CreateCommand();
                        cmd.CommandTimeout = 300;
                        // MS goes through OleDb, which takes positional "?" markers; the other
                        // providers use a named @un parameter. In both cases the user name is
                        // passed as a value rather than placed into the SQL text.
                        if (MainVar.cDB_TYPE == "MS")
                        {
                            DbParameter par = cmd.CreateParameter();
                            par.Value = un;
                            cmd.Parameters.Add(par);
                            cmd.CommandText = "select * from web_Users where un=?";
                        }
                        else
                        {
                            DbParameter par = cmd.CreateParameter();
                            par.ParameterName = "un";
                            par.Value = un;
                            cmd.Parameters.Add(par);
                            cmd.CommandText = "SELECT * FROM web_users WHERE un = @un";
                        }
                        // If the query fails, dr stays null and the else branch below treats the
                        // user as unknown, returning 4 or -10.
                        DbDataReader dr = null;
                        try
                        {
                            dr = cmd.ExecuteReader();
                        }
                        catch (Exception e)
                        {
                            if (logger != null)
                                logger.ToLog("Error connect with ecrole!", e);
                        }
                        if (dr != null && dr.Read())
                        {
                            // The stored password is decrypted, trimmed and compared with the
                            // typed one as an exact, case-sensitive match. The early returns leave
                            // the reader open; the finally below closes the connection.
                            if (pwd != Cryptor_AES.Dec(dr["pwd"].ToString(),false).Trim())
                                return 1;//Неверный пароль
                            object obj = dr["stopDt"];
                            // Any non-empty stopDt counts as expired; the date value itself is not
                            // compared.
                            if (obj != null && obj.ToString() != "")
                                return 2;//Истекло время доступа
                            // Any value other than "0", including an empty value from a NULL
                            // column, counts as blocked.
                            if (dr["isblocked"].ToString() != "0")
                                return 3; //Пользователь заблокирован
                            // int.Parse throws on empty or non-numeric id or grId, which turns
                            // into -1 through the outer catch.
                            userInfo.userId = int.Parse(dr["id"].ToString());
                            userInfo.userFIO = dr["fio"].ToString();
                            userInfo.userGroup = int.Parse(dr["grId"].ToString());
                            userInfo.userDbUn = dr["dbUn"].ToString();
                            // Without a database account of their own, the user gets the
                            // configured ecUser when it is set and not "ec". Otherwise PG uses
                            // "postgres" and MS uses "sa". Any other type keeps the empty name.
                            if (userInfo.userDbUn == "")
                            {
                                if (Config.Instance.ecUser != "ec" && !string.IsNullOrEmpty(Config.Instance.ecUser))
                                    userInfo.userDbUn = Config.Instance.ecUser;
                                else
                                if (MainVar.cDB_TYPE == "PG")
                                    userInfo.userDbUn = "postgres";
                                else if (MainVar.cDB_TYPE == "MS")
                                    userInfo.userDbUn = "sa";
                            }
                            // Read before Close because the row's values are no longer reachable
                            // once the reader is closed.
                            string _userDbPwd = dr["dbPwd"].ToString();
                            dr.Close();

                            // userDbPwd always holds the encrypted form. btOk_Click decrypts it
                            // when it builds the connection string.
                            if (!string.IsNullOrEmpty(Cryptor_AES.Dec(_userDbPwd,false).Trim()))
                                userInfo.userDbPwd = _userDbPwd;
                            else
                            {
                                // Falls back to the privileged password that TestConnectToDB
                                // stored in RANDOM_STR on an earlier privileged login.
                                cmd.CommandText = "select val from t_sysparam where paramname='RANDOM_STR'";
                                try
                                {
                                    // A missing RANDOM_STR row makes ExecuteScalar return null,
                                    // and ToString then throws, giving -1.
                                    userInfo.userDbPwd = cmd.ExecuteScalar().ToString();
                                }
                                catch (Exception e)
                                {
                                    ErrStr = e.ToString();
                                    return -1;//Ошибка при открытии
                                }
                            }
                            // The reader is already closed here; closing it again has no effect,
                            // and the command is free for the next query.
                            dr.Close();
                            userInfo.useEcRole = true;
                            // userId is an int, so formatting it into the SQL gives a bare number.
                            cmd.CommandText = string.Format("select count(*) from web_UserLink where idUser={0}", userInfo.userId);
                            object obj1 = cmd.ExecuteScalar();
                            // Any link row means rights are loaded by the user's own id instead of
                            // by the group id.
                            if (obj1 != null && obj1.ToString() != "0")
                                userInfo.UseGroupAccess = false;
                            // Rights are loaded through the ecrole connection, using the group id
                            // or the user id chosen above.
                            if (!userInfo.LoadUserAccess(conn, userInfo.UseGroupAccess ? userInfo.userGroup : userInfo.userId))
                            {
                                ErrStr = "User functions are not loaded";
                                return -1;//Ошибка при открытии
                            }
                            // An explicit accessApp takes over from the current application name,
                            // even when UseApiClientAccess is off, in which case no application
                            // check is made.
                            if(accessApp!=null)
                            {
                                if (MainVar.UseApiClientAccess)
                                {
                                    AppAccess access = userInfo.getAppAccess((AppList)accessApp);
                                    if (access == AppAccess.NO_ACCESS)
                                        return 5;//Нет доступа к приложению
                                }
                            }
                            else
                            if (MainVar.CurrentAppName != AppList.NONE)
                            {
                                AppAccess access = userInfo.getAppAccess(MainVar.CurrentAppName);
                                if (access == AppAccess.NO_ACCESS)
                                    return 5;//Нет доступа к приложению
                            }
                        }
                        else
                        {
                            //Такого пользователя нет - признак входа в первый раз (после создания схемы), проверяем входился root
                            if ((MainVar.cDB_TYPE == "PG" && un == "postgres") || (MainVar.cDB_TYPE == "MS" && un == "sa") || un == Config.Instance.ecUser || un== cEcrole)
                            {
                                userInfo.userName = un;//Для добавления root
                                // CheckUser treats this negative code as "try a direct login", so
                                // a first login as postgres, sa, ecUser or ecrole runs
                                // TestConnectToDB, which also sets up ecrole.
                                return -10;
                            }
                            return 4;
                        }
                        // Reached only on the accepted path; the reader was already closed above.
                        dr.Close();
                    }
                    finally
                    {
                        conn.Close();
                        if (MainVar.cDB_TYPE == "PG")
                            NpgsqlConnection.ClearPool((NpgsqlConnection)conn);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                if (logger != null)
                    logger.ToLog("Error connect to database!", e);
                ErrStr = e.ToString();
                return -1;
            }
        }

        /// <summary>
        /// Fills MainVar.UserInfo from the current Windows user's directory entry. The group number
        /// comes from the attribute named by grpParam, and the full name and login name come from
        /// displayName and name. Creating a domain PrincipalContext serves as a reachability test:
        /// if it fails, the result is 6 with the connect error text. A missing attribute, a
        /// non-numeric group value or any other error also gives 6.
        /// </summary>
        private static int ConnectAD(string grpParam)
        {
            try
            {
                UserPrincipal up;
                DirectoryEntry de;
                try
                {
                    PrincipalContext pc = new PrincipalContext(ContextType.Domain);
                }
                catch(Exception e)
                {
                    ErrStr = ARM.Properties.CommonResource.errLDAPConnect + "\r\n" + e;
                    return 6;//ошибка ldap
                }

                up = UserPrincipal.Current;
                de = (DirectoryEntry)up.GetUnderlyingObject();
                if (!de.Properties.Contains(grpParam))
                {
                    ErrStr = ARM.Properties.CommonResource.errLDAPAuthor + "Не знайдено атрибут '" + grpParam + "' у властивостях користувача!";
                    return 6;//ошибка ldap
                }
                // The first value of the attribute must be an integer group id, e.g. "12" gives
                // group 12; anything else throws and ends as 6.
                MainVar.UserInfo.userGroup = int.Parse(de.Properties[grpParam][0].ToString());
                MainVar.UserInfo.userFIO = de.Properties["displayName"][0].ToString();
                MainVar.UserInfo.userName = de.Properties["name"][0].ToString();
                return 0;
            }
            catch (Exception e)
            {
                ErrStr = ARM.Properties.CommonResource.errLDAPAuthor + "\r\n" + e;
                return 6;//ошибка ldap
            }
        }

        /// <summary>
        /// Directory or Windows login without a password. Returns 0 for success, -1 for database
        /// errors, 5 for no application access and 6 for LDAP problems. roleConn, as ecrole, is
        /// used for reads. Because ecrole has only SELECT on web_users, adding or updating the user
        /// needs localConn, opened with the mapped database account. Both connections are closed in
        /// the finally on every exit.
        /// </summary>
        public static int CheckLDAPUser(string srv, string dbn, bool useWindowsAuth)
        {
            int res = -1;
            DbConnection localConn = null;
            DbConnection roleConn = null;
            try
            {
                if (MainVar.Logger!=null && (bool)MainVar.GetConfigValue("UseDebug", false))
                    MainVar.Logger.ToLog("Спроба авторизації через LDAP", MsgType.TRACE);
                // A null result from GetDBConnect makes Open below throw, which also returns -1.
                roleConn = GetDBConnect(cEcrole, cEcPwd, srv, dbn);
                try
                {
                    roleConn.Open();
                }
                catch (Exception e)
                {
                    ErrStr = e.ToString();
                    return -1;//Неверные параметры подключения
                }

                DbCommand roleCmd = roleConn.CreateCommand();
                // The name of the directory attribute holding the group id. It defaults to
                // "GroupIdEC" when LDAP_FIELD is missing or unreadable; in Windows mode the same
                // value is read as a group number.
                string ldapGroupByEC = "GroupIdEC";
                try
                {
                    roleCmd.CommandText = "select val from t_sysparam where paramname='LDAP_FIELD'";
                    ldapGroupByEC = roleCmd.ExecuteScalar().ToString();
                }
                catch
                {
                }
                // A new user object replaces the global one, so nothing from an earlier login
                // carries over.
                MainVar.UserInfo = new sUserInfo();
                if (!useWindowsAuth)
                {
                    //авторизация в AD
                    if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                        MainVar.Logger.ToLog("Авторизація через сервер LDAP", MsgType.TRACE);

                    res = ConnectAD(ldapGroupByEC);
                    if (res != 0)
                        return res;
                }
                else
                {
                    //авторизация без AD, с использованием доменного имени пользователя
                    string winUser = WindowsIdentity.GetCurrent().Name;
                    int a = winUser.LastIndexOf('\\');
                    if (a > 0) MainVar.UserInfo.userName = winUser.Substring(a + 1); else MainVar.UserInfo.userName = winUser;
                    if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                        MainVar.Logger.ToLog("Використовується вхід від імені користувача Windows(" + MainVar.UserInfo.userName + ")", MsgType.TRACE);

                    // In this mode LDAP_FIELD must hold a number, e.g. "5" puts new users in group
                    // 5. The default "GroupIdEC" fails here with 6.
                    if (!int.TryParse(ldapGroupByEC, out int grDef))
                    {
                        ErrStr = ARM.Properties.CommonResource.errLDAPAuthor + "Не визначено код групи '" + ldapGroupByEC + "' для автододавання користувачів!";
                        return 6;//ошибка ldap
                    }
                    MainVar.UserInfo.userGroup = grDef;
                    res = 0;
                }
                
                // The database account is chosen by the same rule as in CheckEcRole, then replaced
                // below if the stored user row names one.
                MainVar.UserInfo.useEcRole = true;
                if (Config.Instance.ecUser != "ec" && !string.IsNullOrEmpty(Config.Instance.ecUser))
                    MainVar.UserInfo.userDbUn = Config.Instance.ecUser;
                else
                if (MainVar.cDB_TYPE == "PG")
                    MainVar.UserInfo.userDbUn = "postgres";
                else if (MainVar.cDB_TYPE == "MS")
                    MainVar.UserInfo.userDbUn = "sa";

                roleCmd.CommandText = "select val from t_sysparam where paramname='RANDOM_STR'";
                try
                {
                    MainVar.UserInfo.userDbPwd = roleCmd.ExecuteScalar().ToString();
                }
                catch
                {
                    //userDbPwd оставляем прежним
                }

                // The user name is escaped with EscapeSql because it is placed into a quoted
                // literal.
                roleCmd.CommandText = string.Format("select * from web_Users where un='{0}'", EscapeSql(MainVar.UserInfo.userName));
                DbDataReader dr = roleCmd.ExecuteReader();
                // fio and grp start as the directory values. A found row replaces them, and they
                // are compared below to decide whether the stored row needs updating.
                string fio = MainVar.UserInfo.userFIO;
                int grp = MainVar.UserInfo.userGroup;
                if (dr.Read())
                {
                    if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                        MainVar.Logger.ToLog("Користувача знайдено в системі", MsgType.TRACE);
                    MainVar.UserInfo.userId = int.Parse(dr["id"].ToString());
                    fio = dr["fio"].ToString();
                    grp = int.Parse(dr["grId"].ToString());

                    //Расширение прав через параметры пользователя в базе
                    if (!string.IsNullOrEmpty(dr["dbUn"].ToString()))
                    {
                        // A mapped account replaces the default name. Its password is taken only
                        // if it decrypts to something non-empty; otherwise the RANDOM_STR password
                        // stays.
                        MainVar.UserInfo.userDbUn = dr["dbUn"].ToString();
                        string _userDbPwd = dr["dbPwd"].ToString();
                        if (!string.IsNullOrEmpty(Cryptor_AES.Dec(_userDbPwd,false).Trim()))
                            MainVar.UserInfo.userDbPwd = _userDbPwd;
                    }
                    dr.Close();
                    // In Windows mode there is no directory data, so the stored full name and
                    // group become the user's. In directory mode the directory values stay and are
                    // written back below if they differ.
                    if (useWindowsAuth)
                    {
                        MainVar.UserInfo.userFIO = fio;//по локальным данным
                        MainVar.UserInfo.userGroup = grp;//по локальным данным
                    }
                }
                else
                {
                    dr.Close();
                    //Создание пользователя
                    try
                    {
                        if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                            MainVar.Logger.ToLog("Створення нового користувача '" + MainVar.UserInfo.userName + "'", MsgType.TRACE);

                        // Insert rights come from the mapped database account, with its password
                        // decrypted. ecrole cannot write web_users.
                        localConn = GetDBConnect(MainVar.UserInfo.userDbUn, Cryptor_AES.Dec(MainVar.UserInfo.userDbPwd, false).Trim(), srv, dbn);
                        localConn.Open();
                        DbCommand localCmd = localConn.CreateCommand();
                        //Проверка на наличие группы в локальном справочнике
                        localCmd.CommandText = string.Format("select count(*) from web_groups where idgr={0}", MainVar.UserInfo.userGroup);
                        if (int.Parse(localCmd.ExecuteScalar().ToString()) == 0)
                            throw new Exception(ErrStr = ARM.Properties.CommonResource.errUserGroupNotFound);
                        //вычисление следующего идентификатора
                        localCmd.CommandText = "select coalesce(max(id), 0)+1 as t from web_users";
                        // The next id is the largest id plus 1, or 1 for an empty table; e.g. max
                        // 41 gives 42.
                        int usr_id = int.Parse(localCmd.ExecuteScalar().ToString());
                        // The new row has an empty password and empty database account, info "LDAP
                        // user", starts now, has no stop date and is not blocked.
                        localCmd.CommandText = string.Format("insert into web_users (id,un,pwd,fio,info,grid,startdt,stopdt,isblocked,dbun,dbpwd) values({0},'{1}','{2}','{3}','{4}',{5},{6},null,{7},'{8}','{9}')",
                            usr_id, EscapeSql(MainVar.UserInfo.userName), "", EscapeSql(MainVar.UserInfo.userFIO), "LDAP user", MainVar.UserInfo.userGroup, MainVar.DateToDateTimeFormat(DateTime.Now), 0, "", "");
                        localCmd.ExecuteNonQuery();

                        // Writes an audit entry through the same command, naming the added user.
                        MainVar.ToDbLog(localCmd, MainVar.DbLogMessageType.UserInfo, usr_id, string.Format(ARM.Properties.CommonResource.logAddUser, MainVar.UserInfo.userName));
                        MainVar.UserInfo.userId = usr_id;
                    }
                    catch (Exception e)
                    {
                        ErrStr = e.ToString();
                        return -1;//Ошибка при открытии
                    }
                }
                // Only directory logins of existing users can reach the update. For a new user,
                // fio and grp still equal the directory values, and Windows mode is excluded.
                if (!useWindowsAuth && (MainVar.UserInfo.userGroup != grp || MainVar.UserInfo.userFIO != fio))
                {
                    try
                    {
                        // Opens the write connection if the insert branch has not already done so.
                        if (localConn == null)
                        {
                            localConn = GetDBConnect(MainVar.UserInfo.userDbUn, Cryptor_AES.Dec(MainVar.UserInfo.userDbPwd, false).Trim(), srv, dbn);
                            localConn.Open();
                        }
                        DbCommand localCmd = localConn.CreateCommand();
                        localCmd.CommandText = string.Format("select count(*) from web_groups where idgr={0}", MainVar.UserInfo.userGroup);
                        if (int.Parse(localCmd.ExecuteScalar().ToString()) == 0)
                            throw new Exception(ErrStr = ARM.Properties.CommonResource.errUserGroupNotFound);
                        //Изменяем информацию о пользователе (может перемещался между группами или меняли ФИО)
                        localCmd.CommandText = string.Format("update web_users set fio='{0}', grid={1} where id={2}", EscapeSql(MainVar.UserInfo.userFIO), MainVar.UserInfo.userGroup, MainVar.UserInfo.userId);
                        localCmd.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        ErrStr = e.ToString();
                        return -1;//Ошибка при открытии
                    }
                }

                // userId is an int here, so it goes into the SQL as a bare number.
                roleCmd.CommandText = string.Format("select count(*) from web_UserLink where idUser={0}", MainVar.UserInfo.userId);
                object obj1 = roleCmd.ExecuteScalar();
                // No link rows, or no result, means rights are taken from the group.
                MainVar.UserInfo.UseGroupAccess = obj1 == null || obj1.ToString() == "0";

                // Rights are read through ecrole, using the group id or the user id as chosen
                // above.
                if (!MainVar.UserInfo.LoadUserAccess(roleConn, MainVar.UserInfo.UseGroupAccess ? MainVar.UserInfo.userGroup : MainVar.UserInfo.userId))
                {
                    ErrStr = "User functions are not loaded";
                    return -1;
                }

                // Only the current application is checked here; there is no accessApp override as
                // in CheckEcRole.
                if (MainVar.CurrentAppName != AppList.NONE)
                {
                    AppAccess access = MainVar.UserInfo.getAppAccess(MainVar.CurrentAppName);
                    if (access == AppAccess.NO_ACCESS)
                    {
                        return 5;//Нет доступа к приложению
                    }
                }
            }
            catch (Exception e)
            {
                ErrStr = e.ToString();
                return -1;
            }
            finally
            {
                // Runs on every return, early ones included, so both connections are released. On
                // PG their pools are cleared as well.
                if (localConn != null)
                {
                    localConn.Close();
                    if (MainVar.cDB_TYPE == "PG")
                        NpgsqlConnection.ClearPool((NpgsqlConnection)localConn);
                    localConn.Dispose();
                }

                if (roleConn != null)
                {
                    roleConn.Close();
                    if (MainVar.cDB_TYPE == "PG")
                        NpgsqlConnection.ClearPool((NpgsqlConnection)roleConn);
                    roleConn.Dispose();
                }
            }
            // Reaching this line means both auth branches left res at 0.
            return res;
        }

        /// <summary>
        /// Tries the ecrole table check first. Any code of 0 or more, including the refusals 1 to
        /// 5, is returned as is. A negative code (-1 or -10) falls back to a direct login with the
        /// typed credentials, returning 0 or -1. Example: the first login as postgres gets -10, and
        /// TestConnectToDB then connects, stores RANDOM_STR, creates ecrole and returns 0.
        /// </summary>
        public static int CheckUser(string un, string pwd, string srv, string dbn, sUserInfo userInfo)
        {
            int res = -1;
            try
            {
                // This resets the global MainVar.UserInfo, not the userInfo argument; from
                // btOk_Click both are the same object.
                MainVar.UserInfo.useEcRole = false;
                // With IPv6 support, "localhost" is replaced so the connection uses the IPv4
                // loopback address.
                if (srv.ToLower()=="localhost")
                {
                    if (Socket.OSSupportsIPv6)
                        srv = "127.0.0.1";
                }

                res = CheckEcRole(un, pwd, srv, dbn, userInfo);
                if (res >= 0)
                {
                    userInfo.useEcRole = true;
                }
                else
                {
                    res = TestConnectToDB(un, pwd, srv, dbn);
                    userInfo.userName = un;
                }
                return res;
            }
            catch
            {
                return res;
            }
        }

        /// <summary>
        /// Runs the chosen check. On success it saves the settings, builds the working connection
        /// string, creates MainVar.localDM, loads the user's full rights and stores the profile.
        /// When not auto-logging in, it then runs the backup-age and clock checks. CheckResult
        /// holds the outcome for the caller.
        /// </summary>
        public void btOk_Click(object sender, EventArgs e)
        {
            if (_isDB)
            {
                // The replacement is written back into the box, so Config and the profile also
                // store 127.0.0.1.
                if (edServ.Text.ToLower()=="localhost")
                {
                    if (Socket.OSSupportsIPv6)
                        edServ.Text = "127.0.0.1";
                }

                if (!cbUseLDAP.Checked)
                {
                    CheckResult = CheckUser(edUser.Text, edPwd.Text, edServ.Text, edDBName.Text, MainVar.UserInfo);
                }
                else
                {
                    CheckResult = CheckLDAPUser(edServ.Text, edDBName.Text, useWindowsAuthentification);
                }

                // Config is reloaded first so the values set below are applied to the current
                // settings before Save writes them.
                if (CheckResult == 0)
                {
                    Config.Reload();
                    Config.Instance.UserName = MainVar.UserInfo.userName;
                    // The password is kept only when the box is ticked and DNT_SAVE_PASSW does not
                    // forbid it; otherwise any stored one is cleared.
                    Config.Instance.isStorePwd = !dntSavePassw && cbStorePwd.Checked;
                    if (cbStorePwd.Checked && !dntSavePassw)
                        Config.Instance.Password = edPwd.Text;
                    else
                        Config.Instance.Password = "";
                    Config.Instance.Server = edServ.Text;
                    Config.Instance.DataBase = edDBName.Text;
                    Config.Instance.DB_TYPE = MainVar.GetDB_TYPE(edTypeDB.Text);
                    Config.Instance.Save();
                    MainVar.cDB_TYPE = Config.Instance.DB_TYPE;

                    //Настройка параметров подключения
                    string srv = edServ.Text;
                    // Splits "host:port" the same way GetDBConnect does, because the connection
                    // string takes host and port separately.
                    string[] d = srv.Split(':');
                    if (d.Length == 2)
                    {
                        srv = d[0];
                        int.TryParse(d[1], out MainVar.DbPort);
                    }
                    else
                        MainVar.DbPort = 5432;
                    // For ecrole logins the work connection uses the mapped database account. It
                    // is tested first, which also runs the privileged extras if that account is
                    // privileged. A failure returns at once with CheckResult negative and localDM
                    // not created.
                    if (MainVar.UserInfo.useEcRole)
                    {
                        CheckResult = TestConnectToDB(MainVar.UserInfo.userDbUn, Cryptor_AES.Dec(MainVar.UserInfo.userDbPwd, false).Trim(), edServ.Text, edDBName.Text);
                        if (CheckResult < 0)
                            return;
                        // The stored password is decrypted only at this point, when it goes into
                        // the connection string.
                        MainVar.ConStr = string.Format(MainVar.GetConStr(), MainVar.GetProviderName(), MainVar.UserInfo.userDbUn, Cryptor_AES.Dec(MainVar.UserInfo.userDbPwd, false).Trim(), srv, edDBName.Text, MainVar.DbPort);
                    }
                    else
                        MainVar.ConStr = string.Format(MainVar.GetConStr(), MainVar.GetProviderName(), edUser.Text, edPwd.Text, srv, edDBName.Text, MainVar.DbPort);
                    // Created after ConStr is set; the calls below and the rest of the program go
                    // through this data module.
                    MainVar.localDM = new DM();

                    MainVar.cBaseDTime = MainVar.GetBaseDTime();
                    MainVar.cFirma = "";
                    // The company name is fetched only when more than three profiles are saved. In
                    // auto-login dsSchemas is null, the ?. chain gives null and the comparison is
                    // false.
                    if (dsSchemas?.Tables["Schemas"]?.Rows?.Count > 3)
                    {
                        MainVar.cFirma = MainVar.GetNameFirma("", false);
                    }
                    MainVar.DB_VERS = MainVar.GetParamStr("DB_VERSION", false);
                    // Needs localDM, so it must come after the data module is created.
                    MainVar.UserInfo.LoadUserAccessFull();//Параметры доступа на уровне данных и системы

                    // Only non-auto-login runs have a loaded dsSchemas to save into.
                    if (!isAutoLogin)
                        SaveSchema();
                    try
                    {
                        // Passes UPDATE_PARAMS to Pwd.UpdateKeyParams; any error is ignored, so
                        // the login is not affected.
                        Pwd.UpdateKeyParams(MainVar.localDM.GetStringNE("select val from t_sysparam where paramname='UPDATE_PARAMS'"));
                    }
                    catch { }
                }
            }
            else
            {
                // Non-database mode: the password must equal getPwd for the typed user.
                if (edPwd.Text == getPwd(edUser.Text))
                {
                    CheckResult = 0;
                }
                else CheckResult = -1;
            }
            // These checks use localDM, so they can only run after a database login.
            if (CheckResult == 0 && !isAutoLogin)
            {
                try
                {
                    // A file named nobackupask in the working folder turns the backup reminder
                    // off.
                    if (!File.Exists("./nobackupask"))
                    {
                        string sBe = MainVar.localDM.GetParamStr("BACKUP_ALERT_DAYS");
                        // A missing BACKUP_SHOW_ALERT counts as "1", so the alert is on by
                        // default.
                        string showAlert = MainVar.localDM.GetParamStr("BACKUP_SHOW_ALERT") ?? "1";
                        if (showAlert == "1" && sBe != null && !isAutoLogin)
                        {
                            int vBe;
                            // A non-numeric BACKUP_ALERT_DAYS leaves vBe at 0, and the vBe > 0
                            // test below then skips the alert.
                            int.TryParse(sBe, out vBe);
                            DateTime bsDt;
                            // BACKUPSTATE is split on '|'; its fifth field is the last backup time
                            // in MainVar.cDTime format. Fewer than five fields, or a bad time,
                            // gives DateTime.MinValue, so the backup counts as very old. Example:
                            // vBe 7 and a backup 10 days ago go on to the second test.
                            string[] bsData = MainVar.GetParamStrV2("BACKUPSTATE", string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                            if (bsData.Length < 5 || !DateTime.TryParseExact(bsData[4], MainVar.cDTime, null, System.Globalization.DateTimeStyles.None, out bsDt))
                            { bsDt = DateTime.MinValue; }
                            if (vBe > 0 && (DateTime.Now - bsDt).TotalDays > Convert.ToInt32(vBe))
                            {
                                // Reads the first data_set value in ascending order, using each
                                // dialect's row limit: TOP 1 for MS, rownum for ORA, LIMIT 1 for
                                // PG. The alert shows only if that date is also older than vBe
                                // days, so a database holding only newer data gets no alert.
                                DateTime sqlDt = MainVar.localDM.GetDateTimeNE("SELECT{0} data_set FROM t_fiders{1} ORDER BY 1{2}",
                                    (MainVar.cDB_TYPE == "MS" ? " TOP 1" : string.Empty), (MainVar.cDB_TYPE == "ORA" ? " WHERE rownum = 1" : string.Empty), (MainVar.cDB_TYPE == "PG" ? " LIMIT 1" : string.Empty));
                                if (sqlDt != DateTime.MinValue && (DateTime.Now - sqlDt).TotalDays > Convert.ToInt32(vBe))
                                {
                                    Err.ShowError(ARM.Properties.CommonResource.mAttention, string.Format(ARM.Properties.CommonResource.mBackupAlert, vBe), string.Empty, false, ARM.Properties.CommonResource.btApply4);
                                }
                            }
                        }
                    }
                    // A difference of more than 600 seconds (10 minutes) between the local clock
                    // and the database clock shows a warning.
                    DateTime dt = MainVar.localDM.GetDBDateTime();
                    if (Math.Abs((DateTime.Now - dt).TotalSeconds) > 600)
                        Err.ShowError(ARM.Properties.CommonResource.mAttention, string.Format(ARM.Properties.CommonResource.mBaseTimeAlert, dt.ToString()), false);
                    // The catch covers everything here, so if an earlier step throws, these two
                    // flags are not set.
                    MainVar.UseSourceTypes = MainVar.CompareVersion(MainVar.DB_VERS, "3.4") > 0 && MainVar.localDM.Exists("SELECT 1 FROM sp_list WHERE denom = 'VOCLIST' AND val = 'TYPESOURCE'");
                    // UseFunc is on only for database versions above 4.0.3.
                    MainVar.UserInfo.UseFunc = MainVar.CompareVersion(MainVar.DB_VERS, "4.0.3")>0;
                }
                catch { }
            }
        }

        /// <summary>
        /// Profile key and display text, e.g. database "main" on server "srv1:5433" gives "main -
        /// srv1:5433 (" + the type text + ")".
        /// </summary>
        private string getBSText()
        {
            return edDBName.Text + " - " + edServ.Text + " (" + edTypeDB.Text + ")";
        }

        /// <summary>
        /// Replaces the row for the current connection in dsSchemas and writes the table to
        /// Schemas.xml. The combo's TextChanged handler is detached until the end, so changing rows
        /// and setting cbSchema.Text do not load a profile back into the fields.
        /// </summary>
        private void SaveSchema()
        {
            cbSchema.TextChanged -= new System.EventHandler(cbSchema_TextChanged);
            string bsText = getBSText();
            //Вначале удаляем, если уже было
            DataRow[] dw = dsSchemas.Tables["Schemas"].Select("BS='" + bsText + "'");
            if (dw.Length != 0)
            {
                for (int i = 0; i <= dw.GetUpperBound(0); i++)
                {
                    dsSchemas.Tables["Schemas"].Rows.Remove(dw[i]);
                }
            }

            string srtPwd;
            // Only the encrypted form ever reaches the file.
            if (cbStorePwd.Checked && !dntSavePassw)
                srtPwd = Cryptor_AES.Enc(edPwd.Text);
            else
                srtPwd = "";

            int colCount = dsSchemas.Tables["Schemas"].Columns.Count;
            // The first else belongs to the inner column-count test and the second to the
            // !dntSavePassw test. When saving is forbidden, the row gets an empty password and
            // "false". The 7- and 8-column layouts differ only by the Firma value.
            if (!dntSavePassw)
            if (colCount == 7)
                    dsSchemas.Tables["Schemas"].Rows.Add(new object[] { getBSText(), edServ.Text, edDBName.Text, edTypeDB.Text, edUser.Text, srtPwd, cbStorePwd.Checked.ToString() });
                else
                    dsSchemas.Tables["Schemas"].Rows.Add(new object[] { getBSText(), edServ.Text, edDBName.Text, edTypeDB.Text, edUser.Text, srtPwd, cbStorePwd.Checked.ToString(), MainVar.cFirma });
            else
            {
                if (colCount == 7)
                    dsSchemas.Tables["Schemas"].Rows.Add(new object[] { getBSText(), edServ.Text, edDBName.Text, edTypeDB.Text, edUser.Text, "", "false" });
                else
                    dsSchemas.Tables["Schemas"].Rows.Add(new object[] { getBSText(), edServ.Text, edDBName.Text, edTypeDB.Text, edUser.Text, "", "false", MainVar.cFirma });

            }

            try
            {
                string SchemaFile = SchemaPath + "Schemas.xml";
                // Only the Schemas table is written, which is also the layout Init reads back.
                dsSchemas.Tables["Schemas"].WriteXml(SchemaFile);
            }
            catch (Exception ex)
            {
                if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                    MainVar.Logger.ToLog("Помилка збереження файлу Schemas", MsgType.TRACE);
                string errSt;
                // A message containing "Access" is shown as an access error; anything else as a
                // write error.
                if (ex.Message.Contains("Access"))
                    errSt = ARM.Properties.CommonResource.cErrConfFileAccess;
                else
                    errSt = ARM.Properties.CommonResource.cErrConfFileWrite;

                Err.ShowError(ARM.Properties.CommonResource.cError, errSt, ex.Message);
            }


            // The combo shows the profile just saved while its handler is still detached, so the
            // fields are not reloaded.
            cbSchema.Text = bsText;
            cbSchema.TextChanged += new System.EventHandler(cbSchema_TextChanged);
        }

        private void setDbName1()
        {
            edDbName1.Text = getBSText();
        }

        /// <summary>
        /// Shared refresh of the profile text and the OK button. With the user row visible, all
        /// four fields must be non-empty; in fixed-user mode only the password must be.
        /// </summary>
        private void edUser_TextChanged(object sender, EventArgs e)
        {
            setDbName1();

            if (edUser.Visible)
                btOk.Enabled = (edUser.Text != "" && edPwd.Text != "" && edServ.Text != "" && edDBName.Text != "");
            else
                btOk.Enabled = edPwd.Text != "";
        }

        /// <summary>
        /// Fills an empty form from Config, loads or creates the profile file (except for
        /// auto-login), and, unless running as a service, connects as ecrole to read the LDAP and
        /// password-saving flags. Failures in the file or connection steps are logged or shown, and
        /// the form stays usable.
        /// </summary>
        private void Init()
        {
            if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                MainVar.Logger.ToLog("Ініціалізація форми пароля", MsgType.TRACE);

            // An empty user name means the constructor got none, so the last saved settings are
            // loaded instead.
            if (edUser.Text == "")
            {
                edUser.Text = Config.Instance.UserName;
                cbStorePwd.Checked = Config.Instance.isStorePwd;
                if (cbStorePwd.Checked)
                    edPwd.Text = Config.Instance.Password;
                else
                    Config.Instance.Password = "";
                edServ.Text = Config.Instance.Server;
                edDBName.Text = Config.Instance.DataBase;
                // A fixed default database name is used when none is configured.
                if (string.IsNullOrEmpty(edDBName.Text))
                    edDBName.Text = "RalroLor";

                // Adds at most the first three entries of MainVar.UsedDB, e.g. five entries give
                // indices 0 to 2 and two entries give 0 and 1.
                for (int x = 0; x <= (MainVar.UsedDB.Length > 3 ? 3 : MainVar.UsedDB.Length)-1; x++)
                {
                    edTypeDB.Items.Add(MainVar.UsedDB[x].dbName);
                }
                // SelectedIndex is set only when entries exist, since setting it on an empty list
                // would throw.
                if (edTypeDB.Items.Count>0)
                    edTypeDB.SelectedIndex = MainVar.GetDBIndex();
                edUser.Focus();
            }

            if (!isAutoLogin)
            {
                if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                    MainVar.Logger.ToLog("Робота з файлами Schemas", MsgType.TRACE);
                // The eight columns are defined before ReadXml so that loaded rows land in these
                // string columns; SaveSchema later tests for 7 or 8 columns.
                dsSchemas = new DataSet();
                dsSchemas.Tables.Add("Schemas");
                dsSchemas.Tables["Schemas"].Columns.Add("BS", Type.GetType("System.String"));
                dsSchemas.Tables["Schemas"].Columns.Add("Server", Type.GetType("System.String"));
                dsSchemas.Tables["Schemas"].Columns.Add("BaseName", Type.GetType("System.String"));
                dsSchemas.Tables["Schemas"].Columns.Add("BaseType", Type.GetType("System.String"));
                dsSchemas.Tables["Schemas"].Columns.Add("UserName", Type.GetType("System.String"));
                dsSchemas.Tables["Schemas"].Columns.Add("Passw", Type.GetType("System.String"));
                dsSchemas.Tables["Schemas"].Columns.Add("StorePassw", Type.GetType("System.String"));
                dsSchemas.Tables["Schemas"].Columns.Add("Firma", Type.GetType("System.String"));
                try
                {
                    string SchemaFile = SchemaPath + "Schemas.xml";
                    if (!File.Exists(SchemaFile))
                    {
                        if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                            MainVar.Logger.ToLog("Файл Schemas не знайдено, створення нового", MsgType.TRACE);
                        // A missing file is created with an empty table, so later saves have a
                        // file to replace.
                        dsSchemas.Tables["Schemas"].WriteXml(SchemaFile);
                    }
                    else
                    {
                        try
                        {
                            if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                                MainVar.Logger.ToLog("Вичитка файлу Schemas", MsgType.TRACE);
                            dsSchemas.ReadXml(SchemaFile);
                        }
                        catch
                        {
                            if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                                MainVar.Logger.ToLog("Створення файлу Schemas після помилки вичитки", MsgType.TRACE);
                            // An unreadable file is overwritten with an empty table, and the saved
                            // profiles in it are lost.
                            dsSchemas.Tables["Schemas"].WriteXml(SchemaFile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                        MainVar.Logger.ToLog("Помилка читання/створення файлу Schemas", MsgType.TRACE);
                    string errSt;
                    if (ex.Message.Contains("Access"))
                        errSt = ARM.Properties.CommonResource.cErrConfFileAccess;
                    else errSt = ARM.Properties.CommonResource.cErrConfFileWrite;

                    Err.ShowError(ARM.Properties.CommonResource.cError, errSt, ex.Message);
                }
                if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                    MainVar.Logger.ToLog("Додаємо в Schemas схему з конфігу", MsgType.TRACE);

                // Detached while binding, so setting DataSource and SelectedIndex -1 does not load
                // a profile over the fields from Config.
                cbSchema.TextChanged -= new System.EventHandler(cbSchema_TextChanged);
                cbSchema.DataSource = dsSchemas.Tables["Schemas"];
                cbSchema.DisplayMember = "BS";
                cbSchema.ValueMember = "BS";
                cbSchema.SelectedIndex = -1;
                string bsText = getBSText();
                // The title shows the company name only when it has more than two characters and
                // more than three profiles exist.
                DataRow[] dw = dsSchemas.Tables["Schemas"].Select("BS='" + bsText + "'");
                this.Text = ARM.Properties.CommonResource.cUserIdent;
                if (dw.Length != 0 && dw[0].Table.Columns.Contains("Firma"))
                {
                    string firm = dw[0]["Firma"].ToString();
                    if (firm.Length > 2 && dsSchemas.Tables["Schemas"].Rows.Count > 3)
                        this.Text = ARM.Properties.CommonResource.cUserIdent + " - " + firm;
                }
                cbSchema.TextChanged += new System.EventHandler(cbSchema_TextChanged);
                if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                    MainVar.Logger.ToLog("Кінець обробки файлів Schemas", MsgType.TRACE);
            }

            // Services skip the first connection and keep the default LDAP and password flags.
            if (!MainVar.isService)
            {
                //Предварительное подключение для определения способа авторизации
                if (edServ.Text != "" && edDBName.Text != "")
                {
                    // Reads the login-mode flags as ecrole before the user types anything. A
                    // failure is only traced, and the flags keep their defaults.
                    using (DbConnection conn = GetDBConnect(cEcrole, cEcPwd, edServ.Text, edDBName.Text))
                    {
                        try
                        {
                            if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                                MainVar.Logger.ToLog("Початкове підключення до бази для вичитки параметрів: " + edServ.Text + " - " + edDBName.Text, MsgType.TRACE);
                            conn.Open();
                            DbCommand cmd = conn.CreateCommand();
                            cmd.CommandText = "select val from t_sysparam where paramname='USE_LDAP'";
                            // A missing parameter row gives null, and ToString then throws into
                            // the catch below, so the flags stay unchanged.
                            string sLdap = cmd.ExecuteScalar().ToString();
                            //"0" - не используется, "1" - используется LDAP c проверкой пользователя по ldap, "2" - используется LDAP без проверки пользователя по ldap (автоматический вход в систему по имени входа в домен)
                            useLDAP = ((sLdap == "1" || sLdap == "2") && !Config.Instance.dntUseLDAP);
                            useWindowsAuthentification = useLDAP && (sLdap == "2");
                            // The checkbox is shown and ticked together; with the box ticked,
                            // cbUseLDAP_CheckedChanged disables the user and password fields.
                            cbUseLDAP.Checked = cbUseLDAP.Visible = useLDAP && !Config.Instance.dntUseLDAP;
                            if (useLDAP && MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                                MainVar.Logger.ToLog("Виявлено ознаку підключення по LDAP: " + sLdap, MsgType.TRACE);

                            cmd.CommandText = "select val from t_sysparam where paramname='DNT_SAVE_PASSW'";
                            // The password-saving ban applies only when the value is "1", and not
                            // to the listed service applications.
                            dntSavePassw = cmd.ExecuteScalar().ToString() == "1" &&
                                MainVar.CurrentAppName != AppList.REQUESTER &&
                                MainVar.CurrentAppName != AppList.REPLICATOR &&
                                MainVar.CurrentAppName != AppList.ecFileService &&
                                MainVar.CurrentAppName != AppList.DB_INSPECTOR &&
                                MainVar.CurrentAppName != AppList.BACKUP_DB &&
                                MainVar.CurrentAppName != AppList.MAILSERV
                                ;
                            if (dntSavePassw)
                            {
                                cbStorePwd.Checked = false;
                                cbStorePwd.Visible = false;
                                edPwd.Text= "";
                                Config.Instance.Password = "";
                                // With the password cleared, this re-check disables OK until one
                                // is typed.
                                edUser_TextChanged(edUser, null);
                            }
                        }
                        catch (Exception e)
                        {
                            if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                                MainVar.Logger.ToLog("Невдале підключення до БД: " + e, MsgType.TRACE);
                        }
                        finally
                        {
                            // Closed and disposed explicitly in addition to the using block; on PG
                            // its pool is cleared as elsewhere.
                            if (conn != null)
                            {
                                conn.Close();
                                if (MainVar.cDB_TYPE == "PG")
                                    NpgsqlConnection.ClearPool((NpgsqlConnection)conn);
                                conn.Dispose();
                            }
                        }
                    }
                }
            }

            // Focus moves to OK only when all needed fields are already filled, so Enter logs in
            // at once.
            if (btOk.Enabled)
                btOk.Focus();
        }

        private void PasswF_Shown(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Changes the global database type right away, so connections made before OK, including
        /// profile checks, use the new type.
        /// </summary>
        private void edTypeDB_SelectedIndexChanged(object sender, EventArgs e)
        {
            Config.Instance.DB_TYPE = MainVar.GetDB_TYPE(edTypeDB.Text);
            MainVar.cDB_TYPE = Config.Instance.DB_TYPE;
            setDbName1();
        }

        /// <summary>
        /// Loads the profile whose key matches the combo text into the fields. A text with no
        /// matching row leaves the fields unchanged.
        /// </summary>
        private void cbSchema_TextChanged(object sender, EventArgs e)
        {
            DataRow[] dw = dsSchemas.Tables["Schemas"].Select("BS='" + cbSchema.Text + "'");
            if (dw.Length != 0)
            {
                edServ.Text = dw[0]["Server"].ToString();
                edDBName.Text = dw[0]["BaseName"].ToString();
                edTypeDB.Text = dw[0]["BaseType"].ToString();
                edUser.Text = dw[0]["UserName"].ToString();
                this.Text = ARM.Properties.CommonResource.cUserIdent;
                if (dw.Length != 0 && dw[0].Table.Columns.Contains("Firma"))
                {
                    string firm = dw[0]["Firma"].ToString();
                    if (firm.Length > 2 && dsSchemas.Tables["Schemas"].Rows.Count > 3)
                        this.Text = ARM.Properties.CommonResource.cUserIdent + " - " + firm;
                }
                try
                {
                    // A stored password that cannot be decrypted gives an empty box instead of an
                    // error.
                    edPwd.Text = Cryptor_AES.Dec(dw[0]["Passw"].ToString(),false).Trim();

                }
                catch
                {
                    edPwd.Text = string.Empty;
                }
                // The value was written with bool.ToString(), so "True" is the only text that
                // ticks the box.
                cbStorePwd.Checked = dw[0]["StorePassw"].ToString() == "True";
            }
        }

        /// <summary>
        /// With directory login the identity comes from the directory or Windows, so user name and
        /// password are locked.
        /// </summary>
        private void cbUseLDAP_CheckedChanged(object sender, EventArgs e)
        {
            edUser.Enabled = edPwd.Enabled = !cbUseLDAP.Checked;
        }

        /// <summary>
        /// With UseDBSelect on, moves the profile combo to the active tab. On the user tab it
        /// replaces the edDbName1 text as a drop-down list at the same position. On the database
        /// tab it sits at edDBName's row, and edDBName is narrowed by 16 pixels. Errors are
        /// ignored, so the layout just stays as it was.
        /// </summary>
        private void checkUseDBSelect()
        {
            try
            {
                if (GlobalConfig.Instance.UseDBSelect)
                {
                    setDbName1();
                    cbSchema.SelectedValue = edDbName1.Text;
                    if (TC.SelectedTab == tabUser)
                    {
                        edDBName.Width = cbSchema.Width;
                        cbSchema.Parent = tabUser;
                        cbSchema.Top = edDbName1.Top;
                        cbSchema.DropDownStyle = ComboBoxStyle.DropDownList;
                        edDbName1.Visible = false;
                    }
                    else
                    {
                        cbSchema.Parent = tabDB;
                        edDBName.Width = cbSchema.Width - 16;
                        cbSchema.Top = edDBName.Top;
                        edDbName1.Visible = true;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the global config, ignoring errors, then arranges the profile combo for the
        /// starting tab.
        /// </summary>
        private void PasswF_Load(object sender, EventArgs e)
        {
            try
            {
                GlobalConfig.Instance.Save();
            }
            catch
            {
            }
            checkUseDBSelect();
        }

        /// <summary>
        /// Each tab switch moves the profile combo to the newly shown tab.
        /// </summary>
        private void TC_SelectedIndexChanged(object sender, EventArgs e)
        {
            checkUseDBSelect();
        }
    }
}
