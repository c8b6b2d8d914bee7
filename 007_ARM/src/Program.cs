/*
 * Starts the program either as a Windows service or as a desktop WinForms application. It first
 * loads the config, language and logger, and holds a global named mutex so that only one instance
 * runs. Init connects to the database and builds the shared data module. It then runs the key
 * check, starts a background thread that repeats the check every ten minutes, and creates the
 * ApiServer. HaspCheck either asks the database for a master-key check or queries the key through
 * CheckHasp. ProgRunning is the shared flag: Init sets it, Main and desktop-mode check failures
 * clear it, and the background thread polls it.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Runtime.InteropServices;

using ARM.Properties;
using Common;

namespace ARM
{
    static class Program
    {
        /// <summary>
        /// Set true in Init after a successful database connection; HaspCheckThread polls it once a
        /// second and exits within about a second of it becoming false.
        /// </summary>
        public static bool ProgRunning = false;
        /// <summary>
        /// Created in Main before Init, and every method below logs through it, so none of them may
        /// run before Main has set it.
        /// </summary>
        public static ecLogger Logger;
        /// <summary>
        /// Created only after the first key check passes, so it is null until then; the check
        /// thread's finally block tests it for null before stopping it.
        /// </summary>
        public static ApiServer Server;
        public static dbManager dbManager;
        public static Main form;
        public static IntPtr GUIMainWnd;
        public static bool Is64BitProcess;
        private static Thread _haspThread;

        /// <summary>
        /// Takes a pointer to an array of service table entries ended by an all-zero entry; it
        /// returns false when the process was not started by the service control manager.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern bool StartServiceCtrlDispatcher(IntPtr services);

        [DllImport("ntdll.dll", EntryPoint = "RtlZeroMemory")]
        private static extern void ZeroMemory(IntPtr destination, int length);

        /// <summary>
        /// Gets a native service table entry for ecServiceAPI by calling ServiceBase's non-public
        /// Initialize(false) and GetEntry through reflection. Returns true only after the
        /// dispatcher has run the service to its stop, and false for a normal desktop launch.
        /// </summary>
        private static bool StartService()
        {
            ecServiceAPI instance = new ecServiceAPI();

            var methodToInvoke = typeof(ServiceBase).InvokeMember("Initialize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.NonPublic, null, instance, new object[] { false });
            var methodToInvokeInfo = typeof(ServiceBase).InvokeMember("GetEntry", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.NonPublic, null, instance, null);

            // Twice the entry size leaves room for the entry plus a zeroed terminating entry; for
            // example, an entry of two pointers is 16 bytes in a 64-bit process, giving 32 bytes.
            int size = Marshal.SizeOf(methodToInvokeInfo) * 2;
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            // Zeroing the whole block first is what makes the second half a valid terminator,
            // since StructureToPtr fills only the first entry.
            ZeroMemory(structPtr, size);
            Marshal.StructureToPtr(methodToInvokeInfo, structPtr, false);

            return StartServiceCtrlDispatcher(structPtr);
        }

        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Is64BitProcess = Environment.Is64BitProcess;

            // Must run before anything below reads Config.Instance.
            Config.Reload();

            MainVar.CurrentAppName = AppList.APIServer;

            //Загружаем языковый ресурс
            var activeLang = Languages.List.Find(element => element.ISOCode == Config.Instance.activeLanguage);

            // When the configured language is not in Languages.List, "en" is used and also written
            // back to the config, so later readers such as HaspCheckThread get "en" too.
            if (activeLang == null)
            {
                Config.Instance.activeLanguage = "en";
                activeLang = Languages.List.Find(element => element.ISOCode == "en");
            }

            MainVar.SetLanguage(activeLang);

            Logger = new ecLogger(Config.Instance.LogDir, Config.Instance.LogLevel);
            Logger.AddPort = false;
            Logger.ToLog("*********************************************************");
            Logger.ToLog("Start app. version " + Application.ProductVersion);

            // Запускаемся только один раз
            bool flag;
            // Granting the World SID full control lets an instance running under another account
            // open the existing mutex and see it is taken, rather than failing with an access
            // error.
            MutexAccessRule rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
            MutexSecurity mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(rule);
            // The Global\ prefix makes the name shared across sessions, so a service copy and a
            // desktop copy see the same mutex.
            string name = @"Global\ecServerAPI";

            // flag is true only when this call created the mutex; the creator also owns it from
            // here on.
            Mutex running = new Mutex(true, name, out flag, mutexSecurity);
            // With CheckRunning off, a second instance carries on even though the mutex already
            // existed.
            if (Config.Instance.CheckRunning && !flag)
            {
                if (!MainVar.isService)
                {
                    MessageBox.Show(CommonResource.logAppOrServiceWasStarted, CommonResource.mAttention, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return;
            }

            // In service mode this call blocks until the service stops. GC.KeepAlive keeps the
            // mutex alive until then, so the single-instance lock is held for the whole run.
            // The service dispatcher exists only on Windows; elsewhere the desktop start follows.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && StartService())
            {
                GC.KeepAlive(running);
                return;
            }

            // Both calls must come before any form is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //Обновляем базу и инициализируем главную форму
            if (Init())
            {
                BaseUpdate();
                form = new Main();
                // Reading Handle forces the window to be created, so GUIMainWnd is valid before
                // the message loop starts.
                GUIMainWnd = form.Handle;
                Application.Run(form);
                // Keeps the mutex reachable, and so held, until Application.Run returns.
                GC.KeepAlive(running);
            }

            // Also reached when Init fails. Clearing the flag lets the check thread leave its wait
            // loop, and Environment.Exit ends the process even if that thread is mid-sleep.
            ProgRunning = false;
            Logger.ToLog("Closing app...");
            Environment.Exit(0);
        }

        public static bool Init()
        {
            //Подключаемся к базе данных
            bool result = true;
            Logger.ToLog(CommonResource.cConnectDB + "...");
            // Unattended runs (auto-login or service) pass the configured AutoLoginTimeout;
            // interactive runs pass -1.
            int timeout = (Config.Instance.AutoLogin || MainVar.isService) ? Config.Instance.AutoLoginTimeout : -1;
            
            // A nonzero result is a failed connection; Init then returns false without a key check
            // or server, and Main goes straight to exit.
            if (Pwd.CheckPwd("", "", true, 5, true, timeout , null , null) != 0)
            {
                Logger.ToLog(CommonResource.cErrConnect);
                result = false;
            }
            else
            {
                Logger.ToLog(CommonResource.cConnectDbSuccess);
                //Формируем общие переменные
                //локальный datamodule(если строки подключения локальной и основной БД разные то и datamodule будут разными)
                MainVar.localDM = new DM();
                MainVar.localDM.Connect();
            }
            

            //Читаем из базы общие переменные и образцы
            if (result)
            {
                ProgRunning = true;

                Logger.ToLog(CommonResource.logCheckHaspStart);
                // Проверяем наличие ключа и инициализируем общую переменную кол-во дней до конца демо-периода(если это демо)
                if (!HaspCheck())
                {
                    if (Config.Instance.UseBaseKeyData)
                    {
						Logger.ToLog("Key check error");
                        if (!MainVar.isService)
                        {
                            MessageBox.Show(CommonResource.logHaspNotFound, CommonResource.mAttention, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    return false;
                }

                Logger.ToLog(CommonResource.logCheckHaspOk);
                // The thread's first check comes ten minutes later, after Server has been assigned
                // below.
                CreateHaspCheckThread();
                Server = new ApiServer(MainVar.localDM, Logger);
            }
            return result;
        }

        public static void BaseUpdate()
        {
        }

        /// <summary>
        /// Reads the HASPMAN_MAGIC parameter and then deletes its row, so a stored value is handed
        /// out only once. CheckHasp calls this through MagicProc. Any database error returns "",
        /// including a failure of the delete after a successful read.
        /// </summary>
        public static string GetHaspStr()
        {
            string retVal;
            try
            {
                retVal = MainVar.localDM.GetString("select val from t_sysparam where paramname = 'HASPMAN_MAGIC'");
                MainVar.localDM.ExecCommand(false, "delete from t_sysparam where paramname = 'HASPMAN_MAGIC'");
            }
            catch (Exception e)
            {
                retVal = "";
            }
            return retVal;
        }

        /// <summary>
        /// Returns true when the license key allows this program to run. In desktop mode, every
        /// failure after the database path clears ProgRunning and shows a message. Every such
        /// failure also logs out of the key and calls Application.Exit before returning false.
        /// </summary>
        public static bool HaspCheck()
        {
            string keyType;
            DateTime dtReq, dtTe;

            // The database-based check replaces all of the key checks below; it only logs on
            // failure and shows no message.
            if (Config.Instance.UseBaseKeyData)
            {
                string msg;
                bool ret = MainVar.localDM.CheckMasterKeyMask(3, out msg, 60);
                if(!ret) Logger.ToLog("Check master key error: " + msg);
                return ret;
            }


            CheckHasp.useGuard = true;
            keyType = CheckHasp.useGuard == true ? "Guardant" : "HASP";

            //network hasp
            CheckHasp.useNetworkHasp = Config.Instance.NetworkHasp;
            // For a network key, the key manager's address and port come from t_sysparam. A
            // missing row or a non-numeric port makes the read or int.Parse throw, which lands in
            // the catch below.
            if (CheckHasp.useNetworkHasp == true)
            {
                CheckHasp.MagicProc = GetHaspStr;

                try
                {
                    CheckHasp.ip = MainVar.localDM.GetString("select val from t_sysparam where paramname = 'HASPMAN_IP'");
                    CheckHasp.port = int.Parse(MainVar.localDM.GetString("select val from t_sysparam where paramname = 'HASPMAN_PORT'"));
                    Logger.ToLog(CommonResource.logIpHaspManag + CheckHasp.ip + ":" + CheckHasp.port);
                }
                catch
                {
                    string msg = CommonResource.logNoHaspInDB;
                    Logger.ToLog(CommonResource.cError + ": " + msg, MsgType.ERROR);
                    if (!MainVar.isService)
                    {
                        ProgRunning = false;
                        MessageBox.Show(msg, CommonResource.mAPIserver, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    CheckHasp.HaspLogout();
                    Application.Exit();
                    return false;
                }
            }

            //Проверка наличия hasp ключа
            if (CheckHasp.HaspExists() == false)
            {
                keyType = CheckHasp.useGuard == true ? "Guardant" : "HASP";
                if (!MainVar.isService)
                    Logger.ToLog(string.Format(CommonResource.logKeyAppNotFound, keyType), MsgType.ERROR);
                else
                {
                    Logger.ToLog(CommonResource.cError + ": " + keyType + CommonResource.logServiceKeyNotFound, MsgType.ERROR);
                }

                if (!MainVar.isService)
                {
                    ProgRunning = false;
                    MessageBox.Show(string.Format(CommonResource.logKeyAppNotFound, keyType), CommonResource.mAPIserver, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                CheckHasp.HaspLogout();
                Application.Exit();
                return false;
            }
            // Bit value 4 of the key's program mask must be set; for example, mask 5 (binary 101)
            // passes and mask 3 (binary 011) fails.
            if ((CheckHasp.getAppMask() & 4) != 4)  //Проверка маски работы программы в HASP ключе
            {
                Logger.ToLog(CommonResource.cError + ": " + keyType + CommonResource.logAPIserverNotAllowed, MsgType.ERROR);
                if (!MainVar.isService)
                {
                    ProgRunning = false;
                    MessageBox.Show(string.Format(CommonResource.logAPIserverNotAllowed, keyType), CommonResource.mAPIserver, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                CheckHasp.HaspLogout();
                Application.Exit();
                return false;
            }

            //Проверка успешного переноса лицензии из другого места
            dtReq = DateTime.MinValue; dtTe = DateTime.MinValue;
            try
            {
                dtReq = DateTime.ParseExact(Cryptor_AES.Dec(Resources.reqdata, false).Trim(), "fff.ss.mm.HH dd.MM.yyyy", null);
                try
                {
                    dtTe = (CheckHasp.getTechEndDate()).Date; 
                }
                catch
                {
                    dtTe = dtReq;
                }
                if (dtReq.Date > dtTe.Date) throw new Exception("");
            }
            catch
            {
                Logger.ToLog("dt req= " + Cryptor_AES.Dec(Resources.reqdata, false).Trim() + ", dtTe key= " + dtTe, MsgType.ERROR);
                if (!MainVar.isService)
                {
                    Logger.ToLog(CommonResource.logSWManipulation, MsgType.ERROR);
                }
                else
                {
                    Logger.ToLog(CommonResource.logServiceSWManipulation, MsgType.ERROR);
                }
                if (!MainVar.isService)
                {
                    ProgRunning = false;
                    MessageBox.Show(CommonResource.logSWManipulation, CommonResource.mAPIserver, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                CheckHasp.HaspLogout();
                Application.Exit();
                return false;
            }

            // Установка переменной Demo - если есть соответствующий бит в ключе
            if (CheckHasp.isHaspTime())
            {
                MainVar.DemoDaysLeft = CheckHasp.CheckHaspTimeExpiration(); // Оставшееся количество дней бесплатной работы

                // количество дней меньше нуля -> прекращаем работу программы
                if (MainVar.DemoDaysLeft < 0)
                {
                    CheckHasp.HaspLogout();
                    if (!MainVar.isService)
                    {
                        Logger.ToLog(string.Format(CommonResource.logKeyTimeNo, keyType), MsgType.ERROR);
                    }
                    else
                    {
                        Logger.ToLog(string.Format(CommonResource.logServiceKeyTimeNo, keyType), MsgType.ERROR);
                    }
                    if (!MainVar.isService)
                    {
                        ProgRunning = false;
                        MessageBox.Show(string.Format(CommonResource.logKeyTimeNo, keyType), CommonResource.mAPIserver, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Application.Exit();
                    return false;
                }
                MainVar.isDemo = true;
                // The remaining demo days are logged only when neither AutoStart nor AutoLogin is
                // set.
                if (!(Config.Instance.AutoStart || Config.Instance.AutoLogin))
                {
                    Logger.ToLog(string.Format(CommonResource.logDemoVers, "", MainVar.DemoDaysLeft));
                }
            }
            return true;
        }

        /// <summary>
        /// A failure to start the thread is swallowed; the result is whether the thread is alive
        /// just after Start.
        /// </summary>
        private static bool CreateHaspCheckThread()
        {
            try
            {
                _haspThread = new Thread(HaspCheckThread);
                _haspThread.Start();
            }
            catch
            {
            }
            return _haspThread != null ? _haspThread.IsAlive : false;
        }

        private static void HaspCheckThread()
        {
            // Uses Config.Instance.activeLanguage, which Main may already have reset to "en".
            MainVar.SetLanguage(Config.Instance.activeLanguage);

            int haspErrorCount = 0;
            try
            {
                while (ProgRunning)
                {
                    //sleep 10 min 
                    for (int i = 0; i < 600; i++)
                    {
                        Thread.Sleep(1000);
                        if (!ProgRunning) return;
                    }

                    if (!HaspCheck())
                    {
                        haspErrorCount++;
                        // A success resets the count. Failures 1 to 6 keep looping, and the 7th in
                        // a row ends the thread. With checks ten minutes apart, that is about 70
                        // minutes after the last success.
                        if (haspErrorCount <= 6) continue; // wait for 1 hour

                        return;
                    }
                    else
                    {
                        haspErrorCount = 0;
                    }
                }
            }
            finally
            {
                // Runs however the loop ends: ProgRunning cleared, too many failures, or an
                // exception. It stops the server if one exists and always logs out of the key.
                if (Server != null)
                {
                    Server.Stop(false);
                }
                CheckHasp.HaspLogout();
            }
        }

    }
}
