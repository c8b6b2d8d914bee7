/*
 * A file logger that writes typed, time-stamped lines into one folder per day under a log
 * directory. It can also forward each line, plus progress updates, as window messages to a window
 * handle. Every constructor ends in the four-argument one, which sets the defaults. Each overload
 * formats its arguments and passes them to ToLog_Main. ToLog_Main holds a per-instance lock,
 * filters by MaxType, picks a path whose length is capped, appends the line, notifies the window
 * and can prune old day folders. File names come from FileName, from the port id with an optional
 * path callback and cache, or from the process name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;

namespace ARM
{
    public class ecLogger : ecObject
    {
        public string SelfName { get; private set; }

        public object LoggerObject { get; set; }
        public MsgType MaxType { get; set; }
        public IntPtr WinPtr { get; set; }
        private string _portName;
        public string LogDir { get; private set; }
        public string FileName { get; private set; }
        public string SelfNameSufix { get; private set; }
        public int Port { get; set; }
        public long PortSort { get; set; }
        public bool AddPort { get; set; }
        private bool AddTime { get; set; }

        public bool TimeWithMiSec { get; set; }
        /// <summary>
        /// Characters that are not allowed in file or path names are stripped on every assignment,
        /// so a port name can go straight into a log file name.
        /// </summary>
        public string PortName { get { return _portName; } set { _portName = RemoveIllegalChars(value); } }
        public int? LogsDeep { get; set; }

        /// <summary>
        /// Message ids sent to WinPtr: log text, progress value, spinner character, maximum
        /// progress and progress step.
        /// </summary>
        public const int WM_ecLOGGER = 2020;
        public const int WM_ecLOGGER_Progress = 2021;
        public const int WM_ecLOGGER_Progress_char = 2022;
        public const int WM_ecLOGGER_MaxProgress = 2023;
        public const int WM_ecLOGGER_StepProgress = 2024;

        /// <summary>
        /// A message equal to this text is never written to the file. It only advances the spinner
        /// shown in the window.
        /// </summary>
        public const string ecLOGGER_PROGRESS_MESSAGE = @"###progress_message";

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessageNative(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The platform's SendMessage on Windows; elsewhere (Mono, whose user32 only traces the call)
        /// the message goes to the window's own handler on the window's thread, queued when sent from
        /// another thread so that a logging thread never waits on the window.
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam)
        {
            // On Windows this goes straight to the native call. Otherwise the target control is
            // looked up from the handle, and zero is returned when none exists or it has been
            // disposed.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return SendMessageNative(hWnd, Msg, wParam, lParam);
            System.Windows.Forms.Control c = System.Windows.Forms.Control.FromHandle(hWnd);
            if (c == null || c.IsDisposed)
                return IntPtr.Zero;
            System.Windows.Forms.Message m = System.Windows.Forms.Message.Create(hWnd, Msg, wParam, lParam);
            System.Windows.Forms.MethodInvoker deliver = () => c.WindowTarget.OnMessage(ref m);
            // When the message is queued, the returned Result is the one the message had before
            // the handler ran.
            if (c.InvokeRequired) c.BeginInvoke(deliver); else deliver();
            return m.Result;
        }

        public delegate string GetPortPathDelegate(string portid, string separator);
        GetPortPathDelegate GetPortPath;

        /// <summary>
        /// Maps each known error code to its localized text. Any other value falls back to the enum
        /// member name.
        /// </summary>
        public static string GetErrorMessage(ecErrors pe)
        {
            switch (pe)
            {
                case ecErrors.NO_ERRORS: return Properties.CommonResource.logNoError;
                case ecErrors.BadBufferPointer: return Properties.CommonResource.logIncorrectPointer;
                case ecErrors.BadCheckSum: return Properties.CommonResource.logIncorrectCRC;
                case ecErrors.BadLinkAddres: return Properties.CommonResource.logIncorrectAddr;
                case ecErrors.BadProtocolConfig: return Properties.CommonResource.logConfErrInProtocol;
                case ecErrors.BadStartChar: return Properties.CommonResource.logNoBegChar;
                case ecErrors.BadStopChar: return Properties.CommonResource.logNoEndChar;
                case ecErrors.BufferTooShort: return Properties.CommonResource.logBufIsSmall;
                case ecErrors.NotSuported: return Properties.CommonResource.logOperationNotSupported;
                case ecErrors.PacketTooShort: return Properties.CommonResource.logPacketNotFull;
                case ecErrors.SizeOutOfRange: return Properties.CommonResource.logIncorrLength;
                case ecErrors.UnknownType: return Properties.CommonResource.logUnknownPacketType;
                case ecErrors.WriteError: return Properties.CommonResource.logErrorPacketWrite;
                case ecErrors.ReadError: return Properties.CommonResource.logErrorReadPacket;
                case ecErrors.RequestFinished: return Properties.CommonResource.logOprosFinished;
                case ecErrors.MakePackError: return Properties.CommonResource.logErrCreatePacket;
                case ecErrors.ProcessDataExcption: return Properties.CommonResource.logErrDataParse;
                case ecErrors.NoRequests: return Properties.CommonResource.logUSPDListEmpty;
                case ecErrors.SyncMaxError: return Properties.CommonResource.logTimeDiffMax;
                case ecErrors.Exception: return Properties.CommonResource.logExceptCode;
                case ecErrors.ConnectionTimeLimit: return Properties.CommonResource.logConnectionTimeLimit;
                case ecErrors.WrongCommonAsduAdress: return Properties.CommonResource.logWrongCommonAsduAdress;
                case ecErrors.FileOperationError: return Properties.CommonResource.logFileOperationError;
                case ecErrors.CreateConnectionFail_Busy: return Properties.CommonResource.logCreateConnectionFail_Busy;
                case ecErrors.CreateConnectionFail: return Properties.CommonResource.logCreateConnectionFail;
                default: return pe.ToString();
            }
        }

        private static string MsgTypeToString(MsgType msgType)
        {
            switch (msgType)
            {
                // Every tag is padded to ten characters, so message text lines up in a column in
                // the file.
                case MsgType.MSG: return "[INFO]    ";
                case MsgType.ERROR: return "[ERROR]   ";
                case MsgType.WARNING: return "[WARNING] ";
                case MsgType.DEBUG: return "[DEBUG]   ";
                case MsgType.TRACE: return "[TRACE]   ";
                default: return "          ";
            }
        }

        public override string ToString()
        {
            return Properties.CommonResource.logLogger;
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ecLogger"/> с расширением для фала лога.
        /// </summary>
        /// <param name="selfNameSufix">
        /// The self name sufix.
        /// </param>
        public ecLogger(string selfNameSufix)
            : this(defDir, -1, string.Empty, MsgType.TRACE, IntPtr.Zero, null)
        {
            this.SelfNameSufix = selfNameSufix;
            this.InitSelfName();
            this.AddPort = false;

        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ecLogger"/>.
        /// File logger object 
        /// </summary>
        public ecLogger()
            : this(defDir, -1, string.Empty, MsgType.TRACE, IntPtr.Zero, null)
        {
            this.AddPort = false;    
        }

        public ecLogger(MsgType max, IntPtr win) : this(defDir, -1, string.Empty, max, win, null)
        {
            this.AddPort = false;   
        }

        /// <summary>
        /// The callback supplies a path-like prefix for a port id. GetLogName only uses it when
        /// Port is not -1.
        /// </summary>
        public ecLogger(GetPortPathDelegate getPortPathDelegate, string dir, string fName, MsgType max, IntPtr win, object obj)
            : this(dir, fName, max, win, obj)
        {
            this.GetPortPath = getPortPathDelegate;
        }

        public ecLogger(string dir, string fName, MsgType max, IntPtr win, object obj)
            : this(dir, max, win, obj)
        {
            // The chained constructor already sets -1. The call is repeated here so the fixed
            // FileName wins in GetLogName and GetPortStr.
            this.Port = -1;
            this.FileName = fName;
        }

        public ecLogger(string dir, string fName, MsgType max) : this(dir, fName, max, IntPtr.Zero, null) { }

        public ecLogger(string dir, MsgType max) : this(dir, max, IntPtr.Zero, null) { }

        public ecLogger(string dir, int portId, string portName, MsgType max, IntPtr win, object obj)
            : this(dir, max, win, obj)
        {
            this.FileName = string.Empty;
            this.Port = portId;
            this.PortName = portName;
        }

        /// <summary>
        /// Maps a port id to its finished file name. Entries are filled only while UsePortPathCache
        /// is true and are kept until CleanCache.
        /// </summary>
        private Dictionary<int, string> PortPathCache = new Dictionary<int, string>();
        public bool UsePortPathCache = false;

        private static readonly string defDir;

        static ecLogger()
        {
            // A relative default, "log" under the current directory. The constructor below
            // resolves it against the application base directory.
            defDir = "." + Path.DirectorySeparatorChar + "log";
        }

        public ecLogger(string dir, MsgType max, IntPtr win, object obj)
        {
            this.SelfNameSufix = string.Empty;
            this.PortName = string.Empty;
            this.Port = -1;
            this.AddPort = true;
            this.AddTime = true;
            this.MaxType = max;
            // An empty or dot-prefixed directory is treated as relative to the application base
            // directory, not to the current working directory.
            if (dir == "" || dir[0] == '.') this.LogDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir);
            else this.LogDir = dir;
            

            this.WinPtr = win;
            this.LoggerObject = obj;
            this.InitSelfName();
        }

        /// <summary>
        /// Takes the friendly name up to its first dot and adds the suffix, so "App.exe" with
        /// suffix "_x" gives "App_x.log". On failure it uses "Common" in place of the name.
        /// </summary>
        private void InitSelfName()
        {
            try
            {
                this.SelfName = AppDomain.CurrentDomain.FriendlyName.Split('.')[0] + this.SelfNameSufix + ".log";
            }
            catch (Exception)
            {
                this.SelfName = "Common" + this.SelfNameSufix + ".log";
            }
            
        }

        /// <summary>
        /// The byte overloads append the bytes as dash-separated hex pairs, so {1, 171} becomes
        /// "01-AB".
        /// </summary>
        public void ToLog(string header, byte[] msg, MsgType type, object obj)
        {
            ToLog(header + BitConverter.ToString(msg), type, obj);
        }

        public void ToLog(string header, byte[] msg, MsgType type)
        {
            ToLog(header + BitConverter.ToString(msg), type, LoggerObject);
        }

        public void ToLog(string header, byte[] msg, int len, MsgType type)
        {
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
        
        /// <summary>
        /// Progress calls do nothing when no window handle is set.
        /// </summary>
        public void ReportProgress(int progress)
        {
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
            ToLog(msg, MsgType.MSG, LoggerObject);
            ReportProgress(progress);
        }

        public void ToLog(string msg, MsgType type)
        {
            ToLog(msg, type, LoggerObject);
        }

        public void ToLog(string msg, Exception e)
        {
            this.ToLog(msg + "\r\n" + e, MsgType.ERROR, LoggerObject);
        }
        public void ToLog(string msg, Exception e, MsgType type)
        {
            this.ToLog(msg + "\r\n" + e, type, LoggerObject);
        }

        /// <summary>
        /// A null exception logs only the message, with no trailing newline.
        /// </summary>
        public void ToLog(string msg, Exception e, object o)
        {
            if (e == null)
            {
                this.ToLog(msg, MsgType.ERROR, o);
            }
            else
            {
                this.ToLog(msg + "\r\n" + e, MsgType.ERROR, o);
            }
        }

        /// <summary>
        /// When formatting throws, for example because the placeholders don't match args, the raw
        /// msg is logged.
        /// </summary>
        public void ToLog(bool addTm, string msg, params object[] args)
        {
            string s = msg;
            try
            {
                s = String.Format(msg, args);
            }
            catch
            {
                // ignored
            }
            this.ToLog(s, MsgType.MSG, LoggerObject);
        }

        /// <summary>
        /// These helpers skip the LoggerObject prefix and let formatting exceptions reach the
        /// caller.
        /// </summary>
        public void ToLogDebug  (string msg, params object[] args)
        {
            this.ToLog_Main(string.Format(msg, args), MsgType.DEBUG);
        }
        public void ToLogWarn   (string msg, params object[] args)
        {
            this.ToLog_Main(string.Format(msg, args), MsgType.WARNING);
        }
        public void ToLogError  (string msg, params object[] args)
        {
            this.ToLog_Main(string.Format(msg, args), MsgType.ERROR);
        }
        public void ToLogError(string msg, Exception e)
        {
            this.ToLog_Main(msg + Environment.NewLine + e, MsgType.ERROR);
        }

        public void ToLog(string msg, MsgType type, ecErrors error)
        {
            this.ToLog_Main( msg + " - " + GetErrorMessage(error), type);
        }

        public void ToLog(string msg, ecErrors error, object obj)
        {
            this.ToLog(msg + " - " + GetErrorMessage(error), MsgType.ERROR, obj);
        }

        public void ToLog(string msg, MsgType type, object obj)
        {
            // A non-null obj is written before the message through its ToString, as "obj : msg".
            if (obj == null) { this.ToLog_Main(msg, type); }
            else this.ToLog_Main( obj + " : " + msg, type);
        }

        readonly object _lockObject = new object();
        /// <summary>
        /// Записывает в лог сообщение
        /// </summary>
        /// <param name="msg">сообщение</param>
        /// <param name="type">тип сообщения</param>
        private void ToLog_Main(string msg, MsgType type)
        {
            lock (_lockObject)
            {
                // A type that compares greater than MaxType is dropped. With MaxType at TRACE, the
                // usual default here, more types are written.
                if (type > MaxType) return;
                // The progress marker is handled before any formatting, so it never reaches the
                // file or the log window.
                if (ThisProgressMessage(msg)) return;

                // Final line layout is "[time] [TYPE]   text". The millisecond format also puts
                // the day first, while the plain one puts the year first.
                msg = MsgTypeToString(type) + msg;
                if (AddTime)
                {
                    if (TimeWithMiSec)
                        msg = "[" + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + "] " + msg;
                    else
                        msg = "[" + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + "] " + msg;
                }

                var truncatedDir = GetLogPath();
                // The name length is capped so that folder, separator and name fit in 259
                // characters. A 40-character folder leaves 218 for the name.
                var truncatedName = GetLogName(259 - (truncatedDir.Length + 1));
                var fullLoggerName = $"{truncatedDir}{Path.DirectorySeparatorChar}{truncatedName}";

                try
                {
                    if (!Directory.Exists(truncatedDir)) Directory.CreateDirectory(truncatedDir);
                    // The file is created first and closed before the append writer opens it.
                    if (!File.Exists(fullLoggerName))
                    {
                        var tmp = File.Create(fullLoggerName);
                        tmp.Close();
                    }

                    // Each message opens, appends to and closes the file in Windows-1251 encoding.
                    // The file is not held open between messages.
                    using (var sw = new StreamWriter(fullLoggerName, true, Encoding.GetEncoding(1251)))
                    {
                        sw.Write(msg + "\r\n");
                        sw.Close();
                    }

                    var port = GetPortStr();


                    // The window gets the port prefix plus the line as a BSTR, with the port id in
                    // lParam.
                    if (WinPtr != IntPtr.Zero)
                    SendMessage(WinPtr, WM_ecLOGGER, Marshal.StringToBSTR(port + msg + "\r\n"), (IntPtr)Port);
                    // With LogsDeep set, pruning runs after every written message.
                    if (LogsDeep.HasValue)
                        CleanLogs(LogsDeep.Value);
                }
                catch
                {
                    //в случае ошибки не можем ее отобразить ввиду того, что там будут циклические вызовы
                }
            }


        }

        private DateTime _lastTimeProgressShow = DateTime.MinValue;
        readonly byte[] _progressChars = new byte[] {47, 45, 92, 124,47, 45, 92, 124};
        private int _lastProgressChar;
        private bool ThisProgressMessage(string mes)
        {
            if (mes != ecLOGGER_PROGRESS_MESSAGE) return false;
            // The spinner moves at most once a second. Each step takes the next table entry,
            // cycling through all eight by the modulo.
            if ((DateTime.Now - _lastTimeProgressShow).TotalSeconds >= 1.0)
            {
                string s = ((char) _progressChars[_lastProgressChar++%_progressChars.Length]).ToString();
                SendMessage(WinPtr, WM_ecLOGGER_Progress_char, Marshal.StringToBSTR(s), (IntPtr)Port);
                _lastTimeProgressShow = DateTime.Now;
            }
            return true;
        }

        /// <summary>
        /// FileName wins over port, and port -1 means the common log. Port 7 gives "Port id_007
        /// -&gt; ".
        /// </summary>
        private string GetPortStr()
         {
            if (!AddPort) return string.Empty;
            if (!string.IsNullOrEmpty(FileName)) return FileName + " -> ";
            if (Port == -1) return "Common log -> ";
            return "Port id_" + Port.ToString("000") + "  -> ";
         }

        /// <summary>
        /// Получение полного пути к лог файлам
        /// Дата будет добавлена в конец
        /// </summary>
        /// <returns></returns>
        public string[] GetLogsFullNames()
        {
            var profLogs = new List<string>();
            var truncatedDir = GetLogPath();
            if (Directory.Exists(truncatedDir))
            {
                profLogs.AddRange(Directory.GetFiles(truncatedDir, "*.log"));
            }
            return profLogs.ToArray();
        }

        public string GetLogPath()
        {
            return GetLogPath(DateTime.Now);
        }

        public string GetLogPath( DateTime dt)
        {
            // Day folders are named yyyyMMdd, so their names sort in date order. CleanLogs relies
            // on this.
            return Path.GetFullPath( LogDir + Path.DirectorySeparatorChar + dt.ToString("yyyyMMdd"));
        }

        public string GetCommonLogName()
        {
            return SelfName;
        }

        public string GetLogName(int maxLen = 0) 
        {
            // A fixed FileName bypasses both the length cap and the cache.
            if (!string.IsNullOrEmpty(FileName)) return FileName;

            if (maxLen == 0) maxLen = 259;

            if (Port != -1)
            {
                if (UsePortPathCache && PortPathCache.ContainsKey(Port))
                    return PortPathCache[Port];
                /// Get port path from tree from seltelix.exe
                string n = GetPortPath != null ? GetPortPath(Port.ToString(), "_") + PortName : PortName;
                // remove ilegal chars
                n = RemoveIllegalChars(n);
                // path may not be to long, that's why remove from start
                maxLen -= ("#" + PortSort.ToString("000") + "  " + "id" + Port + ".log").Length;
                // Trimming keeps the end of the name, since the port's own part comes last.
                if (n.Length > maxLen)
                    n = n.Substring(n.Length - maxLen);
                // The result looks like "#005 name id12.log". Once cached, it is reused for later
                // calls even when a different maxLen is passed.
                var res = "#" + PortSort.ToString("000") + " " + n + " " + "id" + Port + ".log";
                if (UsePortPathCache)
                    PortPathCache.Add(Port, res);
                return res;
            }
            return GetCommonLogName();
        }

        public void CleanCache()
        {
            PortPathCache.Clear();
        }

        private static string RemoveIllegalChars(string value)
        {
            /// remove ilegal chars for windows system file/directory name
            var illegalChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            // The combined characters are escaped into one regex character class, and every match
            // is removed.
            var r = new Regex(string.Format("[{0}]", Regex.Escape(illegalChars)));
            return r.Replace(value, "");
        }

        public void CleanLogs(int deepDays)
        {
            // The cutoff is the folder name for the date deepDays ago. Folders that sort before it
            // ordinally are deleted recursively. With deepDays 0, only today's folder and later
            // names are kept.
            var today = Path.GetFileName(GetLogPath(DateTime.Today.AddDays(-deepDays)));
            try
            {
                var dirs = Directory.GetDirectories(LogDir);

                foreach (var d in dirs)
                {
                    if (string.CompareOrdinal(Path.GetFileName(d), today) < 0)
                        Directory.Delete(d, true);
                }
            }
            catch { }
        }

        /// <summary>
        /// Logs only when useDumb is true, adding the "S-&gt; " prefix.
        /// </summary>
        internal void ToLogWrite(string msg, bool useDumb)
        {
            if (useDumb)
                ToLog("S-> " + msg);
           
        }
    }

    /// <summary>
    /// A process-wide queue of port-tagged text that any thread can safely enqueue to or dequeue
    /// from.
    /// </summary>
    public static class LogQueue
    {
        public static readonly ConcurrentQueue<LogItem> Queue = new ConcurrentQueue<LogItem>();
    }

    public class LogItem
    {
        public int Port;
        public string Text;
    }
}
