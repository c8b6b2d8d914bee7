/*
 * Static state shared by every instance of the mass-operations form: a localized "not running"
 * label, two task lists that start empty as null, a lock object and a nullable refresh task id.
 */
using ComponentFactory.Krypton.Toolkit;
using System.Collections.Generic;
using System.Windows.Forms;
using System.DirectoryServices;
using Newtonsoft.Json;
using ARM;
namespace ARM {
    public partial class MassOperationsF : KryptonForm {

        #region ==========  Объявление переменных  ==========
        /// <summary>
        /// Evaluated once when the class is first initialized, so a later change of the configured
        /// language does not update this text.
        /// </summary>
        private static string needRestartStr = MainVar.ToLang(Config.Instance.activeLanguage, "Не запущено", "Not running", "Не запущено");
        private static List<cMassTask> tasksList = null;        // Список задач
        private static List<cMassTask> autoTasksList = null;
        private static object lockObj = new object();
        private static int? refreshTaskId = null;
        #endregion
    }
}
