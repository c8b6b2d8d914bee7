/*
 * Appends timestamped, severity-tagged lines to per-day log files and can mirror each line to a
 * window through SendMessage. Every ToLog overload ends in ToLog_Main. Under one lock, ToLog_Main
 * filters by MaxType, intercepts the progress marker, adds the type and time prefixes, builds the
 * path from GetLogPath and GetLogName, and appends the line. The file name is FileName if set,
 * otherwise one built from Port, PortSort, PortName and the optional GetPortPath delegate,
 * otherwise SelfName. Progress values and a spinning character go to the window as separate
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace ARM
{
    public class ecLogger : ecObject
    {
        /// <summary>
        /// Window message ids passed to SendMessage; the progress ids are consecutive offsets from
        /// WM_ecLOGGER_Progress, giving 2021, 2022, 2023 and 2024.
        /// </summary>
        public const int WM_ecLOGGER = 2020;
        public const int WM_ecLOGGER_Progress = 2021;
        public const int WM_ecLOGGER_Progress_char = WM_ecLOGGER_Progress + 1;
        public const int WM_ecLOGGER_MaxProgress = WM_ecLOGGER_Progress + 2;
        public const int WM_ecLOGGER_StepProgress = WM_ecLOGGER_Progress + 3;
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// Receives the port number as text and a separator; GetLogName passes "_" and puts the
        /// result in front of PortName.
        /// </summary>
        public delegate string GetPortPathDelegate(string portid, string separator);
        /// <summary>
        /// File name used when FileName is empty and Port is -1; set by InitSelfName.
        /// </summary>
        public string SelfName { get; private set; }
        public object LoggerObject { get; set; }
        /// <summary>
        /// ToLog_Main drops any message whose type compares greater than this value.
        /// </summary>
        public MsgType MaxType { get; set; }
        /// <summary>
        /// Zero turns off every window message, both log echoes and progress reports.
        /// </summary>
        public IntPtr WinPtr { get; set; }
        public string LogDir { get; private set; }
        public string FileName { get; private set; }
        public string SelfNameSufix { get; private set; }
        public int Port { get; set; }
        /// <summary>
        /// Written as three digits at the start of a per-port file name, so 3 becomes "#003".
        /// </summary>
        public long PortSort { get; set; }
        /// <summary>
        /// Only controls the prefix from GetPortStr on the window copy of a line; file lines never
        /// carry it.
        /// </summary>
        public bool AddPort { get; set; }
        bool AddTime { get; set; }
        /// <summary>
        /// When true, the timestamp switches to a day-first format with milliseconds.
        /// </summary>
        public bool TimeWithMiSec { get; set; } = false;

        /// <summary>
        /// The chained constructor already ran InitSelfName with an empty suffix, so it runs again
        /// after the suffix is set; a process named "App.exe" with suffix "_x" gets "App_x.log".
        /// </summary>
        public ecLogger(string selfNameSufix)
            : this(defDir, -1, string.Empty, MsgType.TRACE, IntPtr.Zero, null)
        {
            SelfNameSufix = selfNameSufix;
            InitSelfName();
            // Overrides the true set by the base constructor.
            AddPort = false;
        }

        /// <summary>
        /// Logs under defDir resolved against the application base directory, with no port and
        /// maximum type TRACE.
        /// </summary>
        public ecLogger() : this(defDir, -1, string.Empty, MsgType.TRACE, IntPtr.Zero, null)
        {
            AddPort = false;
        }

        public ecLogger(MsgType max, IntPtr win)
            : this(defDir, -1, string.Empty, max, win, null)
        {
            AddPort = false;
        }

        /// <summary>
        /// The delegate is stored after the chain has run and is read only by GetLogName, when
        /// FileName is empty and Port is not -1.
        /// </summary>
        public ecLogger(GetPortPathDelegate getPortPathDelegate, string dir, string fName, MsgType max, IntPtr win, object obj)
            : this(dir, fName, max, win, obj)
        {
            GetPortPath = getPortPathDelegate;
        }

        /// <summary>
        /// A non-empty FileName takes priority over any port-based or process-based name.
        /// </summary>
        public ecLogger(string dir, string fName, MsgType max, IntPtr win, object obj)
            : this(dir, max, win, obj)
        {
            Port = -1;
            FileName = fName;
        }

        /// <summary>
        /// Port-based naming; PortName passes through its setter, which strips characters not
        /// allowed in file names.
        /// </summary>
        public ecLogger(string dir, int portId, string portName, MsgType max, IntPtr win, object obj)
            : this(dir, max, win, obj)
        {
            FileName = string.Empty;
            Port = portId;
            PortName = portName;
        }

        /// <summary>
        /// Keyed by Port only and filled only while UsePortPathCache is true; entries remain until
        /// CleanCache, so later changes to PortName or PortSort do not change a cached name.
        /// </summary>
        Dictionary<int, string> PortPathCache = new Dictionary<int, string>();
        public bool UsePortPathCache = false;

        /// <summary>
        /// Serialises ToLog_Main so that concurrent callers append whole lines one at a time and
        /// share the progress-spinner state.
        /// </summary>
        object _lockObject = new object();
        public ecLogger(string dir, MsgType max, IntPtr win, object obj)
        {
            SelfNameSufix = string.Empty;
            PortName = string.Empty;
            Port = -1;
            AddPort = true;
            AddTime = true;
            MaxType = max;
            // An empty path or one starting with '.' is joined to the application base directory;
            // GetLogPath later normalises it with Path.GetFullPath.
            if (dir == "" || dir[0] == '.')
                LogDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir);
            else
                LogDir = dir;
            WinPtr = win;
            LoggerObject = obj;
            InitSelfName();
        }

        void InitSelfName()
        {
            try
            {
                // Keeps the text before the first '.' of the domain's friendly name; the catch
                // falls back to "Common" plus the suffix.
                SelfName = AppDomain.CurrentDomain.FriendlyName.Split('.')[0] + SelfNameSufix + ".log";
            }
            catch (Exception)
            {
                SelfName = "Common" + SelfNameSufix + ".log";
            }
        }

        public void ToLog(string header, byte[] msg, MsgType type, object obj)
        {
            // BitConverter renders bytes as hyphen-separated hex pairs, so {0x01, 0xAB} appends
            // "01-AB" directly after the header.
            ToLog(header + BitConverter.ToString(msg), type, obj);
        }

        public void ToLog(string header, byte[] msg, MsgType type)
        {
            ToLog(header + BitConverter.ToString(msg), type, LoggerObject);
        }

        public void ToLog(string header, byte[] msg, int len, MsgType type)
        {
            // Only the first len bytes are rendered; BitConverter throws if len exceeds the array,
            // and nothing here catches that.
            ToLog(header + BitConverter.ToString(msg, 0, len), type, LoggerObject);
        }

        public void ToLog(string header, byte[] msg, int len, MsgType type, object obj)
        {
            ToLog(header + BitConverter.ToString(msg, 0, len), type, obj);
        }

        public void ToLog(string msg)
        {
            ToLog(msg, MsgType.MSG, LoggerObject);
        }

        public void ReportProgress(int progress)
        {
            // SendMessage is synchronous, so the caller waits until the window has handled the
            // message.
            if (WinPtr != IntPtr.Zero)
                SendMessage(WinPtr, WM_ecLOGGER_Progress, (IntPtr)progress, IntPtr.Zero);
        }

        public void SetReportMaxProgress(int maxVal)
        {
            if (WinPtr != IntPtr.Zero)
                SendMessage(WinPtr, WM_ecLOGGER_MaxProgress, (IntPtr)maxVal, IntPtr.Zero);
        }

        public void ReportStepProgress()
        {
            if (WinPtr != IntPtr.Zero)
                SendMessage(WinPtr, WM_ecLOGGER_StepProgress, IntPtr.Zero, IntPtr.Zero);
        }

        public void ToLog(string msg, int progress)
        {
            // The line is logged before the progress value is sent.
            ToLog(msg, MsgType.MSG, LoggerObject);
            ReportProgress(progress);
        }

        public void ToLog(string msg, MsgType type)
        {
            ToLog(msg, type, LoggerObject);
        }

        public void ToLog(string msg, Exception e)
        {
            ToLog(msg + "\r\n" + e, MsgType.ERROR, LoggerObject);
        }

        public void ToLog(string msg, Exception e, MsgType type)
        {
            ToLog(msg + "\r\n" + e, type, LoggerObject);
        }

        public void ToLog(string msg, Exception e, object o)
        {
            // Unlike the other exception overloads, this one accepts a null exception and then
            // logs only the message.
            if (e == null)
                ToLog(msg, MsgType.ERROR, o);
            else
                ToLog(msg + "\r\n" + e, MsgType.ERROR, o);
        }

        public void ToLog(bool addTm, string msg, params object[] args)
        {
            string a = msg;
            try
            {
                // If formatting fails, for example "{1}" with a single argument, the unformatted
                // message is logged instead.
                a = string.Format(msg, args);
            }
            catch { }

            ToLog(a, MsgType.MSG, LoggerObject);
        }

        public void ToLogDebug(string msg, params object[] args)
        {
            // These go straight to ToLog_Main, so no LoggerObject prefix is added, and a format
            // error reaches the caller.
            ToLog_Main(string.Format(msg, args), MsgType.DEBUG);
        }
        public void ToLogWarn(string msg, params object[] args)
        {
            ToLog_Main(string.Format(msg, args), MsgType.WARNING);
        }
        public void ToLogError(string msg, params object[] args)
        {
            ToLog_Main(string.Format(msg, args), MsgType.ERROR);
        }
        public void ToLogError(string msg, Exception e)
        {
            ToLog_Main(msg + Environment.NewLine + e, MsgType.ERROR);
        }

        public void ToLog(string msg, MsgType type, ecErrors error)
        {
            // Appends the text from GetErrorMessage after " - ".
            ToLog_Main(msg + " - " + GetErrorMessage(error), type);
        }
        public void ToLog(string msg, ecErrors error, object obj)
        {
            ToLog(msg + " - " + GetErrorMessage(error), MsgType.ERROR, obj);
        }

        public void ToLog(string msg, MsgType type, object obj)
        {
            // A null object logs the message unchanged; otherwise the object's ToString and " : "
            // are put in front.
            if (obj == null)
            {
                ToLog_Main(msg, type);
                return;
            }
            ToLog_Main(obj.ToString() + " : " + msg, type);
        }

        private void ToLog_Main(string msg, MsgType type)
        {
            lock (_lockObject)
            {
                // Filtering comes first, so a progress marker of a filtered-out type does not move
                // the spinner.
                if (type > MaxType)
                    return;

                // The progress marker never reaches the file or the log-window message.
                if (ThisProgressMessage(msg))
                    return;

                // The type tag goes on first and the time second, so a line reads "[yyyy.MM.dd
                // HH:mm:ss] [INFO]    text".
                msg = MsgTypeToString(type) + msg;
                if (AddTime)
                {
                    if (TimeWithMiSec)
                        msg = "[" + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "] " + msg;
                    else
                        msg = "[" + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + "] " + msg;
                }

                string folder = GetLogPath();
                // The name is capped so that folder, separator and name fit within MAX_PATH; a
                // 40-character folder leaves 218 characters for the name.
                string fileName = GetLogName(MAX_PATH - (folder.Length + 1));
                string fullFileName = $"{folder}{Path.DirectorySeparatorChar}{fileName}";
                // Any failure in creating the folder, writing the file or messaging the window is
                // swallowed, and that line is lost.
                try
                {
                    if (!Directory.Exists(folder))
                        Directory.CreateDirectory(folder);
                    if (!File.Exists(fullFileName))
                    {
                        FileStream fs = File.Create(fullFileName);
                        fs.Close();
                    }
                    // Each call opens the file in append mode with code page 1251, writes one
                    // CRLF-terminated line and closes the file.
                    using (StreamWriter sw = new StreamWriter(fullFileName, true, Encoding.GetEncoding(1251)))
                    {
                        sw.Write(msg + "\r\n");
                        sw.Close();
                    }

                    string portStr = GetPortStr();
                    if (WinPtr != IntPtr.Zero)
                        SendMessage(WinPtr, WM_ecLOGGER, Marshal.StringToBSTR(portStr + msg + "\r\n"), (IntPtr)Port); // Отправляем сообщение о записи в лог

                    // When LogsDeep has a value, CleanLogs is called with it after every
                    // successful write.
                    if (LogsDeep != null)
                        CleanLogs((int)LogsDeep);
                }
                catch { }
            }
        }

        DateTime _lastTimeProgressShow = DateTime.MinValue;
        private bool ThisProgressMessage(string mes)
        {
            if (mes != ecLOGGER_PROGRESS_MESSAGE)
                return false;

            // Throttled to at most one spinner character per second; later calls within that
            // second are still consumed silently.
            if ((DateTime.Now - _lastTimeProgressShow).TotalSeconds >= 1)
            {
                // The index cycles through the eight characters, so the ninth update reuses index
                // 0.
                string maessage = ((char)_progressChars[_lastProgressChar++ % _progressChars.Length]).ToString();
                SendMessage(WinPtr, WM_ecLOGGER_Progress_char, Marshal.StringToBSTR(maessage), (IntPtr)Port);
                _lastTimeProgressShow = DateTime.Now;
            }

            return true;
        }

        private string GetPortStr()
        {
            // Priority is: no prefix, then FileName, then "Common log -> " for port -1, otherwise
            // the port padded to three digits, as in "Port id_007  -> " for port 7.
            if (!AddPort)
                return string.Empty;
            else if (!string.IsNullOrEmpty(FileName))
                return FileName + " -> ";
            else if (Port == -1)
                return "Common log -> ";
            else
                return "Port id_" + Port.ToString("000") + "  -> ";
        }

        public string[] GetLogsFullNames()
        {
            List<string> ret = new List<string>();
            string folder = GetLogPath();
            if (Directory.Exists(folder))
            {
                // Lists only the .log files in today's dated folder.
                ret.AddRange(Directory.GetFiles(folder, "*.log"));
            }

            return ret.ToArray();
        }

        public string GetLogPath()
        {
            return GetLogPath(DateTime.Now);
        }

        public string GetLogPath(DateTime dt)
        {
            // The day is formatted as yyyyMMdd, so each calendar day gets its own subfolder under
            // LogDir.
            string ret = LogDir + Path.DirectorySeparatorChar + dt.ToString("yyyyMMdd");
            ret = Path.GetFullPath(ret);
            return ret;
        }

        public string GetCommonLogName()
        {
            return SelfName;
        }

        /// <summary>
        /// Example: PortSort 3, Port 12, PortName "COM1". The reserved text "#003  id12.log" is 14
        /// characters, so the default limit of 259 leaves 245 for the name, and the result is "#003
        /// COM1 id12.log". A name longer than its share keeps its tail.
        /// </summary>
        public string GetLogName(int maxLen = 0)
        {
            if (!string.IsNullOrEmpty(FileName))
                return FileName;

            if (maxLen == 0)
                maxLen = MAX_PATH;

            if (Port != -1)
            {
                if (UsePortPathCache && PortPathCache.ContainsKey(Port))
                    return PortPathCache[Port];

                // With a delegate, the name is the delegate's result for this port and "_",
                // followed by PortName.
                string ret = (GetPortPath == null) ? PortName : GetPortPath(Port.ToString(), "_") + PortName;
                ret = RemoveIllegalChars(ret);
                maxLen -= ("#" + PortSort.ToString("000") + "  id" + Port.ToString() + ".log").Length;
                if (ret.Length > maxLen)
                    ret = ret.Substring(ret.Length - maxLen);
                string res = "#" + PortSort.ToString("000") + " " + ret + " id" + Port.ToString() + ".log";

                // ContainsKey was checked above, so Add here does not meet an existing key.
                if (UsePortPathCache)
                    PortPathCache.Add(Port, res);

                return res;
            }
            else
                return GetCommonLogName();
        }

        /// <summary>
        /// Forces per-port names to be rebuilt from the current properties on their next use.
        /// </summary>
        public void CleanCache()
        {
            PortPathCache.Clear();
        }

        static string RemoveIllegalChars(string value)
        {
            // Builds a regex character class of every invalid file-name and path character and
            // removes each match.
            string regexSearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            Regex r = new Regex(string.Format("[{0}]", Regex.Escape(regexSearch)));
            return r.Replace(value, "");
        }

        public void CleanLogs(int deepDays)
        {
        }

        static ecLogger()
        {
            // The default directory is "log" relative to the base directory; the spinner runs
            // twice through the same four characters.
            defDir = "." + Path.DirectorySeparatorChar + "log";
            _progressChars = new byte[] { (byte)'/', (byte)'-', (byte)'\\', (byte)'|', (byte)'/', (byte)'-', (byte)'\\', (byte)'|' };
        }

        public override string ToString()
        {
            return "Логгер";
        }

        /// <summary>
        /// Maps each listed error code to a fixed description; any other value falls back to the
        /// enum name.
        /// </summary>
        public static string GetErrorMessage(ecErrors pe)
        {
            switch (pe)
            {
                case ecErrors.NO_ERRORS:
                    return "Ошибок нет";
                case ecErrors.BadBufferPointer:
                    return "Некорректный указатель на буфер";
                case ecErrors.BadCheckSum:
                    return "Контрольная сумма пакета не верна";
                case ecErrors.BadLinkAddres:
                    return "Неверный адресат";
                case ecErrors.BadProtocolConfig:
                    return "Ошибки в конфигурации протокола";
                case ecErrors.BadStartChar:
                    return "Не найден начальный символ пакета";
                case ecErrors.BadStopChar:
                    return "Не найден конечный символ пакета";
                case ecErrors.BufferTooShort:
                    return "Размер буфера сликом мал";
                case ecErrors.NotSuported:
                    return "Операция на поддерживается";
                case ecErrors.PacketTooShort:
                    return "Передан не весь пакет, размер меньше ожидаемого";
                case ecErrors.SizeOutOfRange:
                    return "Неверный размер пакета";
                case ecErrors.UnknownType:
                    return "Неизвестный(неподдерживаемый) тип пакета";
                case ecErrors.WriteError:
                    return "Ошибка при записи пакета";
                case ecErrors.ReadError:
                    return "Ошибка при чтении пакета";
                case ecErrors.RequestFinished:
                    return "Опрос закончен";
                case ecErrors.MakePackError:
                    return "Ошибка при формировании пакета";
                case ecErrors.ProcessDataExcption:
                    return "Ошибка при обработке пришедших данных";
                case ecErrors.NoRequests:
                    return "Список запросов к УСПД пуст";
                case ecErrors.SyncMaxError:
                    return "Разница показаний часов контролируемой станции превышает максимально допустимое";
                case ecErrors.Exception:
                    return "Исключение при выполнении кода";
                case ecErrors.ConnectionTimeLimit:
                    return "Превышенно максимально допустимое время соединения";
                case ecErrors.WrongCommonAsduAdress:
                    return "Неверный адрес АСДУ";
                case ecErrors.FileOperationError:
                    return "Ошибка при работе с файлом";
                case ecErrors.CreateConnectionFail_Busy:
                    return "Подключение уже используется (занято)";
                case ecErrors.CreateConnectionFail:
                    return "Ошибка создания подключения";
                default:
                    return pe.ToString();
            }
        }

        private static string MsgTypeToString(MsgType msgType)
        {
            // Each tag is padded to ten characters so that message text lines up across
            // severities.
            switch (msgType)
            {
                case MsgType.MSG:
                    return "[INFO]    ";
                case MsgType.ERROR:
                    return "[ERROR]   ";
                case MsgType.WARNING:
                    return "[WARNING] ";
                case MsgType.DEBUG:
                    return "[DEBUG]   ";
                case MsgType.TRACE:
                    return "[TRACE]   ";
                default:
                    return "          ";
            }
        }

        internal void ToLogWrite(string msg, bool useDumb)
        {
                // Writes nothing unless useDumb is true; the text gets an "S-> " prefix and the
                // MSG type.
                if (useDumb)
                ToLog("S-> " + msg);
        }

        public string PortName
        {
            get
            {
                return _portName;
            }
            set
            {
                // Stripping happens on assignment, so the stored value is always the cleaned name.
                _portName = RemoveIllegalChars(value);
            }
        }

        /// <summary>
        /// Null means CleanLogs is not called; any value is passed to it after each write.
        /// </summary>
        public int? LogsDeep
        {
            get;
            set;
        }

        string _portName;
        GetPortPathDelegate GetPortPath;
        static string defDir;
        /// <summary>
        /// Total length budget for the folder, separator and file name together in ToLog_Main.
        /// </summary>
        private const int MAX_PATH = 259;
        private static byte[] _progressChars;
        private int _lastProgressChar = 0;
        /// <summary>
        /// Passing exactly this text to any ToLog overload advances the spinner instead of writing
        /// a line.
        /// </summary>
        public const string ecLOGGER_PROGRESS_MESSAGE = "###progress_message";
    }


}
