using System;
using System.IO;
using System.Xml.Serialization;
namespace ARM
{
    /// <summary>
    /// Process-wide settings singleton backed by an XML file named after the executable with a .cfg
    /// extension.
    /// </summary>
    public class Config
    {
        private static Config instance;
        private static readonly object lockFlag = new object();
        public int TYPE_TG_SEND = 1;
        public string TG_BOT_ID = "";
        public System.Int64 Last_User_ID = 0;
        public int API_ID = 0;
        public string API_HASH = "";

        [XmlIgnore]
        public static Config Instance
        {
            get
            {
                // The lock makes sure only one thread loads the file; a missing or unreadable file
                // silently yields defaults.
                lock (lockFlag)
                {
                    if (instance == null)
                    {
                        try
                        {
                            string s = GetConfigName();
                            string configFileName = Path.Combine(System.Windows.Forms.Application.StartupPath,  GetConfigName());
                            // The file is opened through GetConfigName, which already builds a
                            // full path in the executable folder.
                            using (FileStream reader = new FileStream(GetConfigName(), FileMode.Open, FileAccess.Read))
                            {
                                XmlSerializer ser = new XmlSerializer(typeof(Config));
                                instance = ser.Deserialize(reader) as Config;
                            }
                        }
                        catch
                        {
                            instance = new Config();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Only drops the cached instance; the next Instance access rereads the file.
        /// </summary>
        public static void Reload()
        {
            instance = null;
        }

        public void Save()
        {
            try
            {
                // Always writes the static instance, not this object, and overwrites the file;
                // errors are ignored.
                using (FileStream fs = new FileStream(GetConfigName(), FileMode.Create))
                {
                    XmlSerializer xmlSer = new XmlSerializer(typeof(Config));
                    xmlSer.Serialize(fs, instance);
                }
            }
            catch (Exception)
            {
            }

        }

        private static string GetConfigName()
        {
            string configFileName;
            try
            {
                // Same base-name rule as the logger, e.g. "TelegramTest.exe" gives
                // "TelegramTest.cfg"; the fixed name is used only if that throws.
                configFileName = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + Path.DirectorySeparatorChar + AppDomain.CurrentDomain.FriendlyName.Split('.')[0] + ".cfg";
            }
            catch (Exception)
            {
                configFileName = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + Path.DirectorySeparatorChar + "TelegramTest.cfg";
            }

            return configFileName;
        }
    }
}
