/*
 * Holds application settings in one lazily created shared instance that XmlSerializer reads from
 * and writes to the file at MainVar.GetConfPath(null), so every public field is a stored setting.
 * The first Instance read loads the file, or falls back to the field defaults on any error. Only
 * Reload decrypts Password; code that reads Instance before Reload sees the stored ciphertext.
 * Reload also copies the database type and query timeout into MainVar, and Save encrypts the
 * password, writes the file, then decrypts it again.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    public class Config
    {
        /// <summary>
        /// Serializes the lazy creation in the Instance getter.
        /// </summary>
        private static object lockFlag = new object();
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. The fallback instance is also
        /// built through it, and so gets the field initializers as defaults.
        /// </summary>
        public Config()
        {

        }
        private static Config instance;

        [XmlIgnore]
        public static Config Instance
        {
            get
            {
                lock (lockFlag)
                {
                    if (instance == null)
                    {
                        //если не считали
                        try
                        {
                            using (FileStream r = new FileStream(MainVar.GetConfPath(null), System.IO.FileMode.Open, FileAccess.Read))
                            {
                                XmlSerializer xml = new XmlSerializer(typeof(Config));
                                instance = (Config)xml.Deserialize(r);
                            }
                        }
                        catch
                        {
                            // A missing file, malformed XML or any other read error quietly gives
                            // defaults, and the next Save overwrites the file with them.
                            instance = new Config();
                        }
                    }
                }

                return instance;
            }
        }

        private static String EnCrypt(String pasw)
        {
            return Cryptor_AES.Enc(pasw);
        }

        private static String DeCrypt(String encryptpasw)
        {
            return Cryptor_AES.Dec(encryptpasw, false);
        }

        /// <summary>
        /// Clearing instance makes the next Instance read load the file again. Password is
        /// decrypted exactly once per reload, so the file must hold the encrypted form that Save
        /// writes.
        /// </summary>
        public static void Reload()
        {
            instance = null;
            Instance.Password = DeCrypt(Instance.Password);
            if (Instance.DB_TYPE == null) Instance.DB_TYPE = "PG";
            // A null DB_TYPE has already become PG here, so MainVar.cDB_TYPE always gets a value.
            MainVar.cDB_TYPE = Instance.DB_TYPE;
            // Pushes the query timeout into MainVar, so a reload takes effect for later database calls.
            MainVar.CommandTimeout = Instance.SQLQueryTimeoutSec;
        }

        /// <summary>
        /// Works on the shared instance whatever object it is called on. The file ends up with
        /// ciphertext and memory with the plain password; if Serialize throws, the encrypted text
        /// stays in memory.
        /// </summary>
        public void Save()
        {
            //шифруем и сохраняем
            Instance.Password = EnCrypt(Instance.Password);
            // FileMode.Create truncates an existing file before the new content is written.
            using (FileStream w = new FileStream(MainVar.GetConfPath(null), FileMode.Create))
            {
                XmlSerializer xml = new XmlSerializer(typeof(Config));
                xml.Serialize(w, instance);
            }
            Instance.Password = DeCrypt(instance.Password);
        }

        public String ConStr;
        public String Provider;
        /// <summary>
        /// Initializers are the values used when the file lacks an element or cannot be read at
        /// all.
        /// </summary>
        public String UserName = "postgres";
        public Boolean isStorePwd = false;
        public String Password = "";
        public String Server = "127.0.0.1";
        public String DataBase = "EnergoCenter";
        public String ecUser = "ec";
        public String DB_TYPE = "PG";
        public int WaitDBConnect = 0;
        public String activeLanguage = "uk";
        public string DecimalSeparator = ".";
        public string SchemaPath = @"..\..\";
        public bool dntUseLDAP = false;
        public String LastDir = ".";
        public String LastImgDir = ".";
        public String ImgDir = @".\img\";
        public String ObjDir = @".\uobj\";
        public String TmpDir = @".\tmp\";
        public String LastObjDir = ".";
        public bool useHorizontalPanel = false;
        public bool FullScreenPanel = false;
        public bool wShowTree = true;
        public int wSplitterDistance = 200;
        public bool AlarmOpen = false;
        public int AlarmHeight = 110;
        public bool SchemeAutoScaleOnOpen = false;
        public String OldValueColor = "White";
        public Size AlarmsSize = new Size(-1, -1);

        public bool NavigatorOpened = false;
        public Point NavigatorLocation = new Point(-1, -1);
        public Size NavigatorSize = new Size(-1, -1);
        public Size ObjectInfoSize = new Size(-1, -1);
        public Point ObjectInfoLocation;

        /// <summary>
        /// Size, Point and FormWindowState fields without initializers start as empty, origin and
        /// Normal.
        /// </summary>
        public Size wSize;
        public Point wPoint;
        public FormWindowState wFormState;
        public String pwdSetup;

        public Size edwSize;
        public Point edwPoint;
        public FormWindowState edwFormState;

        public Size shwSize;
        public Point shwPoint;
        public FormWindowState shwFormState;

        public Size oSize;
        public Point oPoint;
        public FormWindowState oFormState;
        public Size TreeFidersSelectSize;
        public Point TreeFidersSelectPoint;
        public String lastName = "";
        public Byte lastType = 0;
        public Byte lastIsDB = 0;
        public PaletteModeManager PaletteMode = PaletteModeManager.Office2007Blue;
        public int edMenuWidth = 170;
        public int edDocWidth = 400;
        public int nmTag = -1;
        public string XlsExportPath = String.Empty;
        public bool ShowSerial = true;
        public bool ShowBillingNum = false;
        public int zoneGroup = 2001;

        // APIServer (007)
        public bool CheckConnect = true;
        public string LogDir = @".\log";
        public int PortAPI = 8765;
        public int MaxThreads = 16;
        public MsgType LogLevel = MsgType.MSG;
        public Size MainFormSize = new Size(700, 450);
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
        /// <summary>
        /// Reload copies this field, not CommandTimeout, into MainVar.CommandTimeout.
        /// </summary>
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
        /// <summary>
        /// XmlSerializer writes char fields as their numeric character code, so a comma is stored
        /// as 44.
        /// </summary>
        public char DecSeparator = ',';
        public char DecSeparatorAutoread = ',';
        public int LoggerLevel = 1;
        public int MaxDecimalPrecision= 6;
        public int CheckDBConnectionMin;
        public bool CommonMaket_CR = true;
        public bool CommonMaket_ld = true;
        public string CommonMaket_dm = "yyMMdd";
        public string CommonMaket_nm = "0.000000";
        public char CommonMaket_ds = ',';
        public string CommonMaket_0 = "0";
        /// <summary>
        /// XML element names are case-sensitive, so logDir and LogDir are stored as separate
        /// settings.
        /// </summary>
        public string logDir = @".\LogMail";
        public bool MultiLog = true;
        public int TaskDurationInMin = 30;
        public int TaskQueryTimeoutInMin = 20;
        public int TaskWaitDataTimeoutSec = 5;
        public bool CheckRunning = true;
        public bool Show25h = false;
        public bool IsUseDaylightSavingTime;
        public bool UseElectroMeterData = true;

        // TelegramTest (008)
        public int TYPE_TG_SEND = 1;
        public string TG_BOT_ID = "";
        public System.Int64 Last_User_ID = 0;
        public int API_ID = 0;
        public string API_HASH = "";
        public string TG_API_URL = ""; // address of the Bot API server; empty: the package's own

        // calriVex (002): archive database
        public int CommandTimeout = 600;
        public string arcServer = "";
        public string arcDataBase = "";
        public string arcUserName = "";
        public bool arcCopy = false;
        public string arcServerDir = "";

        // ecManual (004)
        public bool AllowMeterDataEdit = false;
        public bool dontShowGeneral = false;
        public bool AutoCheckFailTasks = false;
        public int AutoCheckIntervalForFailTasksMin = 10;
        public Size wSizeMass;
        public Point wPointMass;
        public int massSplitter1 = 200;
        public int massSplitter2 = 200;
        public bool UseLogDetail = false;
        public bool UseDebug = false;

        // MailServer (006)
        public bool V29122018OfMaket30900 = false;
        public bool DataSummCheck = false;
        public bool UseObjectIdFor30900 = false;
        public bool useReportCache = false;

        // tree and module switches read through MainVar
        public bool UseSpeedTree = false;
        public bool UseFilterTree = false;
        public bool UseOldTreeFinder = false;
        public bool UseBacklightInTree = false;
        public bool UseNewChannels = false;
        public bool UseZipUpdate = false;
        public bool UseApiClientAccess = false;
    }
}
