/*
 * Holds application-wide static settings and helpers shared by the forms: resource category names,
 * file extensions, inter-process window message codes, startup and report paths, timeouts, and
 * lists such as ActiveTransp and MetafileList. Signal identifiers travel as text; SignalId builds
 * them as "id" or "id.channel" and ParseSignalId splits them back. Screen scaling has two steps:
 * SetFormScale derives FormScale from a client size, then Scale applies it to a control's bounds
 * and, through ScaleFont, to its fonts, so SetFormScale has to run first. RelativePath maps an
 * absolute path to one relative to the startup folder, and SaveUserAction writes a user event to
 * the alarm log through a DM.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace ARM
{
    /// <summary>
    /// Класс описывает общие переменные и процедуры, используемые всеми АРМами системы
    /// </summary>
    public static class ScadaVar
    {
        #region [ CONSTANTS ]

        //имена категорий в общих ресурсах
        public const string
        catSchemeObject = "Об'єкт схеми",
        catDBObject = "Об'єкт в БД",
        catScript = "Скрипти (поведінка)",
        catGeneralView = "Загальний вигляд";

        //расширения файлов
        public const string
        ExtForProject = "scProj",
        ExtForScheme = "shape",
        ExtForUserObject = "scObj",
        ExtForMetaFile = "wmf",
        ExtForExportMenu = "scMenu",
        ExtForTransparant = "scTransp";

        //прификс файлов схемы
        public const string ObjPrefix = "OBJ_";

        public static bool isDemo = false;

        public static Dictionary<string, string> Scripts_ByDenom;
        public static Dictionary<string, string> Scripts_ById;

        public static Dictionary<string, string> SignalExtType;

        public static bool ConfReadOnly = false;

        //описание сообщений межпроцессного взаимодействия ARM2k-ISP
        public const int

        WM_CHILD_CREATE = 0x7F2,	// Дочерний процесс создал форму WM_CHILD_CREATE(wparam=дескриптор окна, lparam=код АРМа)
        WM_CHILD_CLOSE = 0x7F3,		// Дочерний процесс закрыл форму  WM_CHILD_CLOSE (wparam=дескриптор окна, lparam=код АРМа)
        WM_GOTO_SCHEME = 0x7F4, 	// Родительский процесс переводит дочерний процесс на форму WM_GOTO_SCHEME (wparam=код схемы)
        WM_SCHEME_CHAHNGED = 0x835, // Схема изменена WM_SCHEME_CHAHNGED (wparam=дескриптор окна)
        WM_OPEN_SCHEME = 0x836;		// из другого процесса запрошен переход к схеме WM_OPEN_SCHEME (wparam=ID)

        public const int
        ScrollWidth = 18;

        public const short
        rCodeManual = 107;

        #endregion

        #region [ DLLImports ]

        /// <summary>
        /// Win32 SendMessage returns only after the window that owns hWnd has processed the
        /// message, so the caller waits on that window's thread.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);


        #endregion

        public static System.Drawing.Font DefFont = null;

        public static int DefaultAlarmTimeout = 21600;
        /// <summary>
        /// Four times DefaultAlarmTimeout, that is 86400 in the same unit.
        /// </summary>
        public static int DefaultManualAlarmTimeout = 21600 * 4;


        public static string FuncPrefix = string.Empty;
        public static string LastError = string.Empty;

        /// <summary>
        /// APP_Path and REP_Path are read once, when ScadaVar is first touched; REP_Path ends with
        /// a backslash so a report file name can be appended directly.
        /// </summary>
        public static string APP_Path = Application.StartupPath;

        public static string
            REP_Path = Application.StartupPath + "\\Reports\\";

        public static int LengthRequesterBuf = 512000;

        public static int DemoDaysLeft = -1;
        public static string DB_VERS = "0";

        /// <summary>
        /// Item type of MetafileList: a loaded metafile together with its denom and val.
        /// </summary>
        public struct MetafileStruct
        {
            public Metafile metafile;
            public string denom;
            public double val;
        }

        /// <summary>
        /// id_tr сигнала транспаранта - signref
        /// </summary>
        public static List<trStruct> ActiveTransp = new List<trStruct>();
        /// <summary>
        /// Item type of ActiveTransp; because it is a struct, an entry read from the list is a
        /// copy, so changing a field means writing the whole entry back into the list.
        /// </summary>
        public struct trStruct
        {
            public int idtr;
            public int signref;
            public DateTime lastupdate;
            public string objname;
            public string schemename;
            public short trtype;
        }
        public static List<MetafileStruct> MetafileList = new List<MetafileStruct>();

        public static Form curSchemeForm;
        public static Form alarmForm;

        public static bool IsAppRunning = true;

        public static ToolStrip mainInfoTool;
        public static ToolStrip mainFormPanel;

        public static DoWait waitForm = null;

        public static bool UseOldLoad = false;

        public static bool IsNeedSaveSchemeHistory = false;

        /// <summary>
        /// Scale factor written by SetFormScale and read by Scale and ScaleFont; 1.0 means no
        /// scaling and makes Scale return without doing anything.
        /// </summary>
        public static float FormScale = 1.0f;

        public static int LastTreeSignalId = -1;

        public static int TIObjectTimeout = 60; // секунд
        // таймаут второго истечения увеличен в два раза, так что полный таймаут - 11 минут
        public static int TSObjectTimeout = 60 * 11; // секунд

        #region Функции работы со списком сигналов

        /// <summary>
        /// Builds the text key of a signal: "id.channel" when the channel is positive, otherwise
        /// the id alone, e.g. (15, 2) gives "15.2" while (15, 0) and (15, -1) both give "15".
        /// </summary>
        public static string SignalId(int id, int ch)
        {
            if (ch > 0)
                return string.Format("{0}.{1}", id, ch);
            else
                return string.Format("{0}", id);
        }
        /// <summary>
        /// Same key from untyped values such as database fields: a null id gives "0", a null
        /// channel or one whose text is "0" gives the id alone, and any other channel follows a
        /// dot; unlike the int overload a negative channel is kept, so (15, -1) gives "15.-1".
        /// </summary>
        public static string SignalId(object id, object ch)
        {
            if (id == null)
                return "0";
            else if ((ch == null) || ((ch != null) && (ch.ToString() == "0")))
                return id.ToString();
            else
                return string.Format("{0}.{1}", id, ch);
        }
        /// <summary>
        /// Reverses SignalId: returns the id part and puts the channel in ch, e.g. "15.2" gives 15
        /// with ch 2 and "15" gives 15 with ch 0. Null, empty or non-numeric input gives 0 with ch
        /// 0, so a result of 0 cannot be told apart from a real id 0.
        /// </summary>
        public static int ParseSignalId(string sId, out int ch)
        {
            if (string.IsNullOrEmpty(sId))
            {
                ch = 0;
                return 0;
            }
            string[] ss = sId.Split(new char[] { '.' });
            ch = 0;
            int i;
            if (int.TryParse(ss[0], out i))
            {
                // Only the part after the first dot is read and anything after a second dot is
                // ignored; if that part is not a number TryParse leaves ch at 0, so "15.x" gives
                // 15 with ch 0.
                if (ss.Length > 1)
                    int.TryParse(ss[1], out ch);
                return i;
            }
            return 0;
        }

        #endregion

        public static bool InitDictionaries()
        {
            try
            {
                return true;
            }
            catch
            {
                return false;
            }

        }

        #region Функции поддержки компонентов

        /// <summary>
        /// Задание шрифта для всех Label, TextBox, ComboBox на форме
        /// </summary>
        /// <param name="component">форма</param>
        public static void SetFormFont(Control component)
        {
            // Walks the whole control tree depth-first and gives Krypton labels, text boxes, combo
            // boxes and buttons a Segoe UI 8.25 font only where their font is still null; fonts
            // already set stay as they are, and other control types are only descended into.
            foreach (Control ctrl in component.Controls)
            {
                
                if (ctrl is ComponentFactory.Krypton.Toolkit.KryptonLabel)
                {
                    if ((ctrl as ComponentFactory.Krypton.Toolkit.KryptonLabel).StateNormal.ShortText.Font == null)
                    (ctrl as ComponentFactory.Krypton.Toolkit.KryptonLabel).StateNormal.ShortText.Font = new Font("Segoe UI", 8.25f);
                }
                if (ctrl is ComponentFactory.Krypton.Toolkit.KryptonTextBox)
                {
                    if ((ctrl as ComponentFactory.Krypton.Toolkit.KryptonTextBox).StateCommon.Content.Font == null)
                        (ctrl as ComponentFactory.Krypton.Toolkit.KryptonTextBox).StateCommon.Content.Font = new Font("Segoe UI", 8.25f);
                }
                if (ctrl is ComponentFactory.Krypton.Toolkit.KryptonComboBox)
                {
                    // The drop-down item font is set only together with the edit font, when that
                    // one was null; in that case an item font set earlier is overwritten.
                    if ((ctrl as ComponentFactory.Krypton.Toolkit.KryptonComboBox).StateCommon.ComboBox.Content.Font == null)
                    {
                        (ctrl as ComponentFactory.Krypton.Toolkit.KryptonComboBox).StateCommon.ComboBox.Content.Font = new Font("Segoe UI", 8.25f);
                        (ctrl as ComponentFactory.Krypton.Toolkit.KryptonComboBox).StateCommon.Item.Content.ShortText.Font = new Font("Segoe UI", 8.25f);
                    }
                }
                if (ctrl is ComponentFactory.Krypton.Toolkit.KryptonButton)
                {
                    if ((ctrl as ComponentFactory.Krypton.Toolkit.KryptonButton).StateNormal.Content.ShortText.Font == null)
                    (ctrl as ComponentFactory.Krypton.Toolkit.KryptonButton).StateNormal.Content.ShortText.Font = new Font("Segoe UI", 8.25f);
                }
                // The recursion covers every child, matched controls included, so controls inside
                // nested panels are reached too.
                SetFormFont(ctrl);
            }
        }

        /// <summary>
        /// Задание масштаба формы в зависимости от размера ее клиентской области окна
        /// </summary>
        /// <param name="size">клиентская область окна</param>
        public static void SetFormScale(Size size)
        {
            // Reference size: client areas up to 1920x1080 on both sides keep the current
            // FormScale.
            Size eSize = new Size(1920, 1080);

            // Scaling is computed only when either side exceeds the reference; a smaller client
            // area leaves FormScale at whatever value it already had instead of resetting it to
            // 1.0.
            if (size.Height > eSize.Height || size.Width > eSize.Width)
            {
                float fScaleY = (float)size.Height / eSize.Height;
                float fScaleX = (float)size.Width / eSize.Width;
                // The smaller ratio keeps proportions and fits both directions: 2560x1440 gives
                // min(1.333, 1.333) = 1.333, 3840x1080 gives min(1.0, 2.0) = 1.0, and 3000x900
                // gives min(0.833, 1.5625) = 0.833, so the factor can also fall below 1.
                FormScale = Math.Min(fScaleY, fScaleX);
            }
        }

        /// <summary>
        /// Задание Scale для всех Control с учетом шрифтов
        /// </summary>
        /// <param name="control">контрол</param>
        public static void Scale(System.Windows.Forms.Control control)
        {
            // Each call multiplies again, so a control tree must be scaled only once; two calls at
            // 1.5 leave it at 2.25.
            if (FormScale == 1.0) return;
            
            // Control.Scale resizes and moves the control and its children; fonts are handled
            // separately by ScaleFont.
            control.Scale(new SizeF(FormScale, FormScale));
            ScaleFont(control);
        }

        /// <summary>
        /// Задание Scale шрифтов для всех Label, TextBox, ComboBox, CheckBox, ListBox, DataGridView
        /// </summary>
        /// <param name="control">контрол</param>
        public static void ScaleFont(System.Windows.Forms.Control control)
        {
            // Multiplies each descendant's current font size by FormScale, so repeated calls
            // compound; a rebuilt font keeps only the family name and size, so styles such as bold
            // are dropped.
            float fScale = FormScale;

            foreach (Control ctrl in control.Controls)
            {
                // Children first, while a child without its own font still takes this control's
                // unscaled one.
                ScaleFont(ctrl);
                if (ctrl is ComponentFactory.Krypton.Toolkit.KryptonLabel)
                {
                    ComponentFactory.Krypton.Toolkit.KryptonLabel lab = ctrl as ComponentFactory.Krypton.Toolkit.KryptonLabel;
                    // A null font starts from the Segoe UI 8.25 default, e.g. at FormScale 1.333
                    // it becomes 11.0; otherwise the existing size is multiplied.
                    if (lab.StateNormal.ShortText.Font == null)
                        lab.StateNormal.ShortText.Font = new System.Drawing.Font("Segoe UI", 8.25f * fScale);
                    else
                        lab.StateNormal.ShortText.Font = new System.Drawing.Font(lab.StateNormal.ShortText.Font.FontFamily.Name, lab.StateNormal.ShortText.Font.Size * fScale);

                    // The common and disabled states get the same Font object, so the label keeps
                    // its scaled size when its state changes.
                    lab.StateCommon.ShortText.Font = lab.StateNormal.ShortText.Font;
                    lab.StateDisabled.ShortText.Font = lab.StateNormal.ShortText.Font;
                }
                else if (ctrl is ComponentFactory.Krypton.Toolkit.KryptonWrapLabel)
                {
                    ComponentFactory.Krypton.Toolkit.KryptonWrapLabel lab = ctrl as ComponentFactory.Krypton.Toolkit.KryptonWrapLabel;
                    if (lab.StateNormal.Font == null)
                        lab.StateNormal.Font = new System.Drawing.Font("Segoe UI", 8.25f * fScale);
                    else
                        lab.StateNormal.Font = new System.Drawing.Font(lab.StateNormal.Font.FontFamily.Name, lab.StateNormal.Font.Size * fScale);

                    lab.StateCommon.Font = lab.StateNormal.Font;
                    lab.StateDisabled.Font = lab.StateNormal.Font;
                }
                else if (ctrl is ComponentFactory.Krypton.Toolkit.KryptonTextBox)
                {
                    ComponentFactory.Krypton.Toolkit.KryptonTextBox txt = ctrl as ComponentFactory.Krypton.Toolkit.KryptonTextBox;
                    if (txt.StateNormal.Content.Font == null)
                        txt.StateNormal.Content.Font = new System.Drawing.Font("Segoe UI", 8.25f * fScale);
                    else
                        txt.StateNormal.Content.Font = new System.Drawing.Font(txt.StateNormal.Content.Font.FontFamily.Name, txt.StateNormal.Content.Font.Size * fScale);

                    txt.StateActive.Content.Font = txt.StateNormal.Content.Font;
                    txt.StateCommon.Content.Font = txt.StateNormal.Content.Font;
                    txt.StateDisabled.Content.Font = txt.StateNormal.Content.Font;
                }
                else if (ctrl is ComponentFactory.Krypton.Toolkit.KryptonComboBox)
                {
                    ComponentFactory.Krypton.Toolkit.KryptonComboBox cmb = ctrl as ComponentFactory.Krypton.Toolkit.KryptonComboBox;
                    // For combo boxes the item font is the source; the edit area in normal and
                    // active state then takes that same object.
                    if (cmb.StateCommon.Item.Content.ShortText.Font == null)
                        cmb.StateCommon.Item.Content.ShortText.Font = new System.Drawing.Font("Segoe UI", 8.25f * fScale);
                    else
                        cmb.StateCommon.Item.Content.ShortText.Font = new System.Drawing.Font(cmb.StateCommon.Item.Content.ShortText.Font.FontFamily.Name, cmb.StateCommon.Item.Content.ShortText.Font.Size * fScale);

                    cmb.StateNormal.ComboBox.Content.Font = cmb.StateCommon.Item.Content.ShortText.Font;
                    cmb.StateActive.ComboBox.Content.Font = cmb.StateCommon.Item.Content.ShortText.Font;
                }
                else if (ctrl is ComponentFactory.Krypton.Toolkit.KryptonButton)
                {
                    ComponentFactory.Krypton.Toolkit.KryptonButton btn = ctrl as ComponentFactory.Krypton.Toolkit.KryptonButton;
                    if (btn.StateNormal.Content.ShortText.Font == null)
                        btn.StateNormal.Content.ShortText.Font = new System.Drawing.Font("Segoe UI", 8.25f * fScale);
                    else
                        btn.StateNormal.Content.ShortText.Font = new System.Drawing.Font(btn.StateNormal.Content.ShortText.Font.FontFamily.Name, btn.StateNormal.Content.ShortText.Font.Size * fScale);

                    // All button states share the normal font, so the text keeps one size while
                    // the button is pressed, hovered or disabled.
                    btn.StateCommon.Content.ShortText.Font = btn.StateNormal.Content.ShortText.Font;
                    btn.StateDisabled.Content.ShortText.Font = btn.StateNormal.Content.ShortText.Font;
                    btn.StatePressed.Content.ShortText.Font = btn.StateNormal.Content.ShortText.Font;
                    btn.StateTracking.Content.ShortText.Font = btn.StateNormal.Content.ShortText.Font;
                }
                else
                {
                    // Controls not listed above, including containers, get their plain Font
                    // scaled; children are handled by the recursive call above.
                    ctrl.Font = new System.Drawing.Font(ctrl.Font.FontFamily.Name, ctrl.Font.Size * fScale);
                }
            }
        }

        #endregion Функции поддержки компонентов

        /// <summary>
        /// получение пути относительно каталога запуска приложения
        /// </summary>
        /// <param name="relativeTo">путь</param>
        /// <returns>результат</returns>
        public static string RelativePath(string relativeTo)
        {
            // Splits both paths on backslashes (or slashes) and compares the parts from the left, exactly and
            // case-sensitively; with a different drive or first part there is no common root and
            // an ArgumentException is thrown.
            string path = Application.StartupPath;
            // A trailing separator yields an empty last part, which the ".." loop below skips.
            var p1 = path.Split('\\', '/');
            var p2 = relativeTo.Split('\\', '/');
            int count = p1.Length < p2.Length ? p1.Length : p2.Length;
            int lastCommonRoot = -1;
            // Counts the leading parts that match exactly and case-sensitively, stopping at the
            // first difference.
            for (int index = 0; index < count; index++)
                if (p1[index] == p2[index])
                    lastCommonRoot = index;
                else break;

            if (lastCommonRoot == -1)
                throw new ArgumentException("Paths do not have a common base");

            var sb = new System.Text.StringBuilder();
            // One "..\" per startup folder past the common root, then the argument's remaining
            // folders, then its last part. Example: startup C:\App\Bin and C:\App\Data\x.shape
            // share C: and App, giving "..\Data\x.shape"; C:\App\Bin\Reports\a.txt gives
            // "Reports\a.txt".
            for (int index = lastCommonRoot + 1; index < p1.Length; index++)
                if (p1[index].Length > 0) sb.Append("..\\");
            for (int index = lastCommonRoot + 1; index < p2.Length - 1; index++)
                sb.Append(p2[index] + "\\");
            // When the argument equals the startup path, only its last part remains, so the result
            // is the folder name, e.g. "Bin", not an empty string.
            sb.Append(p2[p2.Length - 1]);
            return sb.ToString();
        }

        /// <summary>
        /// Turns an empty string or "NaN" into the text null; any other input, a null reference
        /// included, is returned unchanged.
        /// </summary>
        public static string CheckNull(string dt)
        {
            if (dt == "" || dt == "NaN")
                return "null";
            else
                return dt;
        }

        public static void SaveUserAction(DM dm, DbAlarmLog.EventType actionType)
        {
            // Logs the action with status 0 and value 0.
            SaveUserAction(dm, actionType, 0, 0);
        }

        public static void SaveUserAction(DM dm, DbAlarmLog.EventType actionType, int status, double value)
        {
            // Without a DM there is nowhere to write, so the call does nothing and raises no
            // error.
            if (dm == null)
                return;

            // The event records the application code from MainVar.CurrentAppName, the local time,
            // the given status and value, and the user id from MainVar.UserInfo.
            DbAlarmLog t = new DbAlarmLog(dm)
            {
                Type = actionType,
                ObjRef = (int)MainVar.CurrentAppName,
                EventDt = DateTime.Now,
                ObjVal = value,
                ObjStatus = status,
                AuthorRef = MainVar.UserInfo.userId
            };
            // The row is inserted at once; nothing is queued.
            t.CommitInsert();
        }
    }
}
