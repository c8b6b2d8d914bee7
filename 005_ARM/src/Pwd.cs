/*
 * Handles user login and licence key text for the application. CheckPwd resolves the schema
 * folder, then loops: it shows a PasswF login dialog or submits it without showing it, turns
 * failure codes into messages through GetResultStr, and on success runs the updater and records
 * the login. Static fields carry state between calls: SchemaPath is resolved in place and reused,
 * showInTaskBar is applied to each dialog, and LastError keeps the error text of the last finished
 * check. UpdateKeyParams separately decrypts a key string into MainVar.KeyParams and builds the
 * MainVar.HaspInfo text from its fields.
 */
using System;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using System.IO;
using System.Threading;
using System.Globalization;
using ARM.Properties;


namespace ARM
{
    static public class Pwd
    {
        /// <summary>
        /// Copied onto each login dialog's ShowInTaskbar, so it must be set before CheckPwd is
        /// called.
        /// </summary>
        public static bool showInTaskBar = true;
        /// <summary>
        /// Empty means the default folder is used; CheckPwd overwrites this field with the resolved
        /// path, so later calls reuse that result.
        /// </summary>
        public static string SchemaPath = "";
        /// <summary>
        /// получить описание результата вызова процедуры проверки пароля
        /// </summary>
        /// <param name="checkResult"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static string GetResultStr(int checkResult, string userName)
        {
            // Codes 1 to 6 come from the dialog's CheckResult; 0, negative or any other code falls
            // to the database connection message. Codes 2 to 5 insert userName into the text, and
            // code 5 also ends with a line break.
            switch (checkResult)
            {
                case 1: return CommonResource.mPasswordIncorrect;
                case 2: return string.Format(CommonResource.mUserWasClosed, userName);
                case 3: return string.Format(CommonResource.mUserWasBlocked, userName);
                case 4: return string.Format(CommonResource.mUserNotFound, userName);
                case 5: return string.Format(CommonResource.mUserAppDisabled + "\r\n", userName);
                case 6: return CommonResource.errLDAPAuthent;
                default: return CommonResource.mErrorConnectToDB;
            }
        }

        /// <summary>
        /// проверить соответствие введённого пользователем логина пароля
        ///      с данными в рабочей БД
        /// </summary>
        /// <param name="title"></param>
        /// <param name="_count"></param>
        public static int CheckPwd(string title, string Un, bool useUn, byte _count, bool isDB, int autoConnectTimeout, object selItem = null, ecLogger ecLog = null)
        {
            if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                MainVar.Logger.ToLog("Початок авторизації користувача", MsgType.TRACE);
            int nTry = 0;
            int result = 0;
            // -1 means interactive login; any other value means the dialog is submitted without
            // being shown, after sleeping that many milliseconds.
            bool isAutmaticConnect = autoConnectTimeout != -1;

            if(SchemaPath != "")
            {
                // A relative value such as ".\schemas" is resolved against the executable's folder
                // into an absolute path.
                if (SchemaPath.StartsWith("."))
                    SchemaPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), SchemaPath));
            } else
            {
                // Multi-user installs keep schemas in the user's profile folder, others next to
                // the executable; both results end with a separator.
                if (GlobalConfig.Instance.MultiUser)
                    SchemaPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + System.IO.Path.DirectorySeparatorChar;
                else
                    SchemaPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + System.IO.Path.DirectorySeparatorChar;
            }
            

            var f = new PasswF(title, Un, useUn, isDB, SchemaPath, isAutmaticConnect, ecLog) {ShowInTaskbar = showInTaskBar}; //false для запуска в отдельном окне от проводника

            // Preselects a schema by its text; any failure while setting it is ignored and the
            // dialog keeps its own choice.
            if (selItem != null)
            {
                try
                {
                    f.cbSchema.Text = selItem.ToString();
                }
                catch (Exception)
                {
                }
            }

            while (true)
            {
                // In automatic or LDAP mode the OK handler is called directly, so the credentials
                // are checked with no user input.
                if (isAutmaticConnect || f.useLDAP)
                {
                    if (isAutmaticConnect)
                    {
                        Thread.Sleep(autoConnectTimeout);
                    }
                    if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                        MainVar.Logger.ToLog("Спроба автоматичного входу", MsgType.TRACE);
                    f.btOk_Click(null, null);
                }
                else
                   if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                    MainVar.Logger.ToLog("Запит даних авторизації користувача", MsgType.TRACE);


                // Cancelling the interactive dialog returns -2 without updating LastError. In the
                // other branch automatic mode survives only while LDAP is still selected, so a
                // later pass falls back to showing the dialog.
                if (!isAutmaticConnect && !f.useLDAP)
                {
                    if (f.ShowDialog(MainVar.mainForm) != System.Windows.Forms.DialogResult.OK)
                        return -2;
                }
                else
                    isAutmaticConnect = isAutmaticConnect && f.useLDAP;

                // Clearing the LDAP checkbox and the timeout makes any retry interactive and
                // without delay.
                f.cbUseLDAP.Checked = false;

                autoConnectTimeout = 0;

                result = f.CheckResult;
                if (result != 0)//ошибка проверки пароля
                {
                    nTry++;
                    // With _count = 3, the first two failures show the retry message with 2 and
                    // then 1 attempts left and loop again; the third falls through and returns its
                    // code. A _count of 0 or 1 returns on the first failure.
                    if (nTry < _count)
                    {
                        string msgStr = GetResultStr(result, MainVar.UserInfo.userName);

                        if (MainVar.Logger != null && (bool)MainVar.GetConfigValue("UseDebug", false))
                            MainVar.Logger.ToLog($"Невдала спроба авторизації: {msgStr} { PasswF.ErrStr}", MsgType.TRACE);

                        if (result != 6 || !f.useLDAP) //для ошибок LDAP нет необходимости делать это сообщение
                        {
                            Err.ShowError(CommonResource.cError,
                                string.Format(CommonResource.mTryOnesMore, msgStr, _count - nTry), PasswF.ErrStr);
                        }
                        f.useLDAP = false;
                        // A service returns after the first failure instead of looping for another
                        // attempt.
                        if (!MainVar.isService)
                            continue;
                    }
                }
                if (result == 0) //пароль успешно проверен
                {
                    // The update check runs only after a successful login, before the critical
                    // update and the login record.
                    Updater.Check();
                    // The "ecrole" account skips both the critical update and the database login
                    // record.
                    if (MainVar.UserInfo.userName != "ecrole")
                    {
                        try
                        {
                            MainVar.CriticalUpdate();
                        }
                        catch (Exception ex)
                        {
                            // A critical update failure does not fail the login; its message is
                            // kept only when no earlier error text exists, and it reaches callers
                            // through LastError.
                            if(string.IsNullOrEmpty(PasswF.ErrStr)) PasswF.ErrStr = ex.Message;
                        }
                        MainVar.ToDbLog(MainVar.DbLogMessageType.UserInfo, MainVar.UserInfo.userId,
                              string.Format(CommonResource.logUserLogin, MainVar.CurrentAppName, MainVar.UserInfo.userName));
                    }
                }
                
                // Reached on success and on the final failure; the error text is copied so callers
                // can read it through Pwd.
                LastError = PasswF.ErrStr;
                return result;
            }
        }
        /// <summary>
        /// Interactive variant: -1 turns off automatic submission and no schema is preselected.
        /// </summary>
        public static int CheckPwd(string title, string Un, bool useUn, byte _count, bool isDB, ecLogger ecLog = null)
        {
            return CheckPwd(title, Un, useUn, _count, isDB,-1,null,ecLog);
        }
        /// <summary>
        /// Error text from the last CheckPwd call that got past the dialog; a cancelled dialog
        /// leaves it unchanged.
        /// </summary>
        public static string LastError = string.Empty;
        public static void UpdateKeyParams(string key)
        {
            try
            {
                // A null or empty key changes nothing. Any failure while decrypting or parsing is
                // swallowed, which can leave KeyParams already replaced while HaspInfo keeps its
                // old text.
                if (!String.IsNullOrEmpty(key))
                {
                    // The decrypted key is split on '#'; field 4 and, for several types, field 6
                    // are dates in MainVar.cDT format read with the invariant culture, and field 8
                    // selects the description.
                    MainVar.KeyParams = Cryptor_AES.Dec(key, false).Split('#');
                    CultureInfo culture = CultureInfo.InvariantCulture;
                    DateTime dKeyTo = DateTime.ParseExact(MainVar.KeyParams[4], MainVar.cDT, culture);
                    // A key with exactly nine fields gets its type in field 8 from the end date: a
                    // year after 2099 gives "2", any other year gives "3".
                    if (MainVar.KeyParams.Length == 9)
                        MainVar.KeyParams[8] = dKeyTo.Year > 2099 ? "2" : "3";
                    string ts = "";
                    // Types 2, 5, 7, 9 and 11 show their label with the date from field 6; types
                    // 3, 6, 8, 10 and 12 show the end date from field 4; any other value is shown
                    // as unknown.
                    switch (MainVar.KeyParams[8])
                    {
                        case "2":
                            ts = CommonResource.cWorkKey + ", " + CommonResource.cKeyTechUntil + " " + DateTime.ParseExact(MainVar.KeyParams[6], MainVar.cDT, culture).ToString(MainVar.cDT);
                            break;
                        case "3":
                            ts = CommonResource.cKeyTempUntil + " " + dKeyTo.ToString(MainVar.cDT);
                            break;
                        case "5":
                            ts = CommonResource.cReserveKey + ", " + CommonResource.cKeyTechUntil + " " + DateTime.ParseExact(MainVar.KeyParams[6], MainVar.cDT, culture).ToString(MainVar.cDT);
                            break;
                        case "6":
                            ts = CommonResource.cTmpReserveKey + " " + CommonResource.cSeasonTo.ToLower() + " " + dKeyTo.ToString(MainVar.cDT);
                            break;
                        case "7":
                            ts = CommonResource.cVedomKey + ", " + CommonResource.cKeyTechUntil + " " + DateTime.ParseExact(MainVar.KeyParams[6], MainVar.cDT, culture).ToString(MainVar.cDT);
                            break;
                        case "8":
                            ts = CommonResource.cTmpVedomKey + " " + CommonResource.cSeasonTo.ToLower() + " " + dKeyTo.ToString(MainVar.cDT);
                            break;
                        case "9":
                            ts = CommonResource.cBytKey + ", " + CommonResource.cKeyTechUntil + " " + DateTime.ParseExact(MainVar.KeyParams[6], MainVar.cDT, culture).ToString(MainVar.cDT);
                            break;
                        case "10":
                            ts = CommonResource.cTmpBytKey + " " + CommonResource.cSeasonTo.ToLower() + " " + dKeyTo.ToString(MainVar.cDT);
                            break;
                        case "11":
                            ts = CommonResource.cTestKey + ", " + CommonResource.cKeyTechUntil + " " + DateTime.ParseExact(MainVar.KeyParams[6], MainVar.cDT, culture).ToString(MainVar.cDT);
                            break;
                        case "12":
                            ts = CommonResource.cTmpTestKey + " " + CommonResource.cSeasonTo.ToLower() + " " + dKeyTo.ToString(MainVar.cDT);
                            break;

                        default:
                            ts = "Unknown type=" + MainVar.KeyParams[8];
                            break;
                    }

                    // A tenth field equal to "FileLic" appends the file marker to the description.
                    if (MainVar.KeyParams.Length > 9 && MainVar.KeyParams[9] == "FileLic")
                        ts += " [" + CommonResource.colFile + "]";

                    // Combines field 1, field 5 in parentheses and the description built above.
                    MainVar.HaspInfo = MainVar.KeyParams[1] + "(" + MainVar.KeyParams[5] + ") " + ts;
                }
            }
            catch { }
        }

        static public void ShowMessageTemporaryKeyWillEnd(IWin32Window owner)
        {
        }
    }
}
