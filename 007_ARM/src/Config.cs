using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
namespace ARM
{
    /// <summary>
    /// Settings singleton loaded from an XML file in the startup folder, read and written in code
    /// page 1251.
    /// </summary>
    public class Config
    {
        static Config instance = null;
        static object lockFlag = new object();
        // PG - PostgreSQL, MS - MS SQL, OR - Oracle
        [XmlIgnore]
        public static Config Instance
        {
            get
            {
                // The lock ensures only one thread deserializes the file on first access.
                lock (lockFlag)
                {
                    if (instance == null)
                    {
                        try
                        {
                            using (FileStream fs = new FileStream(Path.Combine(Application.StartupPath, GetConfigName()), FileMode.Open, FileAccess.Read))
                            {
                                using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding(1251)))
                                {
                                    XmlSerializer reads = new XmlSerializer(typeof(Config));
                                    instance = (Config)reads.Deserialize(sr);
                                }
                            }
                        }
                        catch
                        {
                            // Any failure to open or parse the file, including a missing file,
                            // silently falls back to built-in defaults.
                            instance = new Config();
                        }
                    }
                }
                return instance;
            }
        }

        public static string EnCrypt(string pasw)
        {
            return Cryptor_AES.Enc(pasw);
        }

        public static string DeCrypt(string encryptedPasw)
        {
            return Cryptor_AES.Dec(encryptedPasw, false);
        }

        /// <summary>
        /// Drops the cached instance so the next access rereads the file; the password is stored
        /// encrypted and decrypted here into memory.
        /// </summary>
        public static void Reload()
        {
            instance = null;
            Instance.Password = DeCrypt(Instance.Password);
            // A file without DB_TYPE reads as null and is treated as "MS", unlike the "PG" field
            // default used when no file loads.
            if (Instance.DB_TYPE == null)
                Instance.DB_TYPE = "MS";
            // Pushes database type and query timeout into MainVar, so a reload takes effect for
            // later database calls.
            MainVar.cDB_TYPE = Instance.DB_TYPE;
            MainVar.CommandTimeout = Instance.SQLQueryTimeoutSec;
        }


        public string UserName = "";
        public string Password = "";
        public string DB_TYPE = "PG";
        public string Server = "127.0.0.1";
        public string DataBase = "EnergoCenter";
        public string activeLanguage = "uk";
        public string ecUser = "ec";
        public bool CheckConnect = true;
        public bool isStorePwd;
        public string pwdSetup;
        public bool dntUseLDAP;
        public string LogDir = @".\log";
        public int PortAPI = 8765;
        public int MaxThreads = 16;
        public MsgType LogLevel = MsgType.MSG;
        public Size MainFormSize;
        public Point MainFormPoint;
        public FormWindowState MainFormFormState;
        public int AutoLoginTimeout = 1000;
        public bool AutoLogin = false;
        public bool AutoStart = false;
        public int RequestTimeoutMin;
        public bool UseHttps = false;
        public bool autoStart;
        public bool SaveLogToDB = false;
        public int DeepDaysForGetEIC;
        public bool UseNewUnbal;
        public bool UseBaseKeyData = true;
        public int SQLQueryTimeoutSec = 600;
        public bool ToTray = false;
        public int UaIaColorR = 220;
        public int UaIaColorG = 205;
        public int UaIaColorB;
        public int UbIbColorG = 200;
        public int UbIbColorR;
        public int UbIbColorB;
        public int UcIcColorR = 255;
        public int UcIcColorG;
        public int UcIcColorB;
        public bool NetworkHasp = false;
        public string ZeroMask = "0";
        public string ZeroMaskAutoread = "0";
        public string NullMask = "0";
        public string NullMaskAutoread = "0";
        public string NumberMask = "0.000000";
        public string NumberMaskAutoread = "0.000000";
        public char DecSeparator = ',';
        public char DecSeparatorAutoread = ',';
        public int LoggerLevel = 1;
        public int MaxDecimalPrecision= 6;
        public int CheckDBConnectionMin;
        public int WaitDBConnect;
        public bool CommonMaket_CR = true;
        public bool CommonMaket_ld = true;
        public string CommonMaket_dm = "yyMMdd";
        public string CommonMaket_nm = "0.000000";
        public char CommonMaket_ds = ',';
        public string CommonMaket_0 = "0";
        public string logDir = @".\LogMail";
        public bool MultiLog = true;
        public int TaskDurationInMin = 30;
        public int TaskQueryTimeoutInMin = 20;
        public int TaskWaitDataTimeoutSec = 5;
        public bool CheckRunning = true;
        public bool Show25h = false;
        public bool ShowSerial = false;
        public bool ShowBillingNum = false;
        public bool IsUseDaylightSavingTime;
        public bool UseElectroMeterData = true;

        private const string DefaultLogDir = @".\LogMail";


        private static string GetConfigName()
        {
            try
            {
                // The file name follows the executable, for example "Server.exe" gives
                // "Server.cfg"; only the text before the first dot is kept.
                return AppDomain.CurrentDomain.FriendlyName.Split('.')[0] + ".cfg";
            }
            catch (Exception) { }
            return "config.cfg";
        }

        public void Save()
        {
            // Encrypts in place only for the write, then decrypts back, so the in-memory password
            // stays plain text after saving.
            Instance.Password = EnCrypt(Instance.Password);
            using (FileStream fs = new FileStream(Path.Combine(Application.StartupPath, GetConfigName()), FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding(1251)))
                {
                    XmlSerializer writer = new XmlSerializer(typeof (Config));
                    // Serializes the shared instance rather than this object, so Save on any
                    // Config writes the singleton.
                    writer.Serialize(sw, instance);
                }
            }
            Instance.Password = DeCrypt(instance.Password);
        }
    }
}
