/*
 * Loads the application-wide switches once from an XML file next to the executable and hands out
 * that single shared object. Save writes the current field values back to the same file. The first
 * read of Instance deserializes under a lock. Any failure to open or parse the file yields an
 * object with default values instead. Every later read returns that same object.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ARM
{
    /// <summary>
    /// Общие для всех модулей настройки (Conf.cfg в каталоге программы): многопользовательский
    /// режим (Schemas.xml в профиле пользователя) и выбор БД из списка.
    /// </summary>
    public class GlobalConfig
    {
        /// <summary>
        /// The shared object, created on first access to Instance; null until then.
        /// </summary>
        private static GlobalConfig instance;
        /// <summary>
        /// Guards the first creation so that two threads reading Instance at the same moment do not
        /// both deserialize.
        /// </summary>
        private static readonly object lockFlag = new object();

        public bool MultiUser = false;
        public bool UseDBSelect = false;

        private static string FileName
        {
            get { return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Conf.cfg"); }
        }

        [XmlIgnore]
        public static GlobalConfig Instance
        {
            get
            {
                lock (lockFlag)
                {
                    if (instance == null)
                    {
                        try
                        {
                            // A missing, unreadable or mismatched file ends in the catch below,
                            // which gives an object with both switches false.
                            using (FileStream r = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                                instance = (GlobalConfig)new XmlSerializer(typeof(GlobalConfig)).Deserialize(r);
                        }
                        catch
                        {
                            instance = new GlobalConfig();
                        }
                    }
                }
                return instance;
            }
        }

        public void Save()
        {
            // FileMode.Create replaces any existing file, so the file holds exactly this object's
            // current fields after the call.
            using (FileStream w = new FileStream(FileName, FileMode.Create))
                new XmlSerializer(typeof(GlobalConfig)).Serialize(w, this);
        }
    }
}
