/*
 * Holds process-wide state shared by the workstation modules and builds SQL text that varies with
 * the database type in cDB_TYPE (PG, MS, ORA, MYSQL). Most helpers read cDB_TYPE on every call, so
 * it must be set before queries are built. Helpers that query the database fall back to fixed
 * values while localDM is null. Other parts format dates and numbers as SQL literals, compare
 * version strings, set the UI language, and write journal rows to d_log, either through their own
 * connection or a command the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Общие переменные и процедуры всех АРМов: тип БД и диалект SQL, форматы дат, строка
    /// подключения, текущий пользователь, журнал в БД, версии.
    /// </summary>
    public static class MainVar
    {
        #region [ Перечисления ]

        /// <summary>
        /// These values are stored in d_log.idtypemes by WriteLog.
        /// </summary>
        public enum DbLogMessageType
        {
            UserInfo = 1,
            UserLogMessage = 2,
            MoveNode = 3,
            FiderEdit = 4,
            APIStart = 1100000,
            APIStop = 1100001,
            APIRestart = 1100002,
            APIRequest = 1100003,
            APIError = 1100006,
            APIDebug = 1100007,
        }

        // направления (dr) показаний: ниже PokDayHour - профиль, ниже PokProfil - недооблик
        public enum DirectionTypesEnum { NedoOblikBurden = 0, PokDayHour = 5, PokProfil = 9 }

        public enum FiderAccTypes { Physical = 0, Calculated = 1 }

        public enum Integration { Readings, Sum, Avg, Min, Max, Last }

        public enum Operations { Plus, Avg, Min, Max }

        // коды источника данных для addtodata
        public enum Rcode { Manual = 107, ManualFixed = 108, HandEditedValue = 109, HandEditedIntelligenceValue = 110 }

        // тип энергоресурса (ETYPE)
        public enum eTYPE { Unknown = -1, Tele = 0, SpecAcc = 1 }

        /// <summary>
        /// Pairs a display name with the short type code kept in cDB_TYPE.
        /// </summary>
        public class DbInfo
        {
            public string dbName;
            public string dbType;
            public DbInfo(string name, string type) { dbName = name; dbType = type; }
        }

        #endregion

        #region [ Состояние ]

        public const int FUNC_CODE = 200;

        /// <summary>
        /// PostgreSQL is the default, and GetDB_TYPE also falls back to it.
        /// </summary>
        public static string cDB_TYPE = "PG";
        public static sUserInfo UserInfo = new sUserInfo();
        public static DM localDM;
        public static ecLogger Logger;
        public static Form mainForm;
        public static AppList CurrentAppName = AppList.NONE;
        public static bool isService = false;
        public static bool isDemo = false;
        public static int DemoDaysLeft = -1;
        public static string[] KeyParams;
        public static string HaspInfo = string.Empty;
        public static ImageList ilConfTree;
        public static string DB_VERS = "0";
        public static string ConStr = string.Empty;
        public static int DbPort = 5432;
        public static int CommandTimeout = 30;
        public static string cConfFileName;
        public static string cFirma = string.Empty;
        public static DateTime cBaseDTime;
        public static bool ExistsArcBase = false;
        public static bool ConnectArcBase = false;
        public static bool UseSourceTypes = false;
        public static bool NotECDataBase = false;
        public static bool DBReadonly = false;
        public static int IdFiderLastMeterAdded = 0;
        public static int IdNodeLastMeterAdded = 0;

        /// <summary>
        /// The order sets the index returned by GetDBIndex; an unknown type maps to index 0,
        /// PostgreSQL.
        /// </summary>
        public static readonly DbInfo[] UsedDB =
        {
            new DbInfo("PostgreSQL", "PG"),
            new DbInfo("MS SQL", "MS"),
            new DbInfo("Oracle", "ORA"),
            new DbInfo("MySQL", "MYSQL"),
        };

        public static bool ConfReadOnly { get { return ScadaVar.ConfReadOnly; } }
        public static bool UseSpeedTree { get { return Config.Instance.UseSpeedTree; } }
        public static bool UseFilterTree { get { return Config.Instance.UseFilterTree; } }
        public static bool UseOldTreeFinder { get { return Config.Instance.UseOldTreeFinder; } }
        public static bool UseBacklightInTree { get { return Config.Instance.UseBacklightInTree; } }
        public static bool UseNewChannels { get { return Config.Instance.UseNewChannels; } }
        public static bool UseZipUpdate { get { return Config.Instance.UseZipUpdate; } }
        public static bool UseApiClientAccess { get { return Config.Instance.UseApiClientAccess; } }

        /// <summary>
        /// IPv4-адрес этой машины
        /// </summary>
        public static string HostIPAddr
        {
            get
            {
                try
                {
                    // Takes the first IPv4 address of the host. If the lookup fails or finds none
                    // (First throws), the loopback address is returned.
                    return Dns.GetHostAddresses(Dns.GetHostName()).First(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString();
                }
                catch { return "127.0.0.1"; }
            }
        }

        /// <summary>
        /// Версия сервера БД (например "15.4")
        /// </summary>
        public static string DBServerVers
        {
            get
            {
                // Without localDM the version is "0", which CompareVersion ranks lowest.
                if (localDM == null) return "0";
                string q = cDB_TYPE == "PG" ? "show server_version"
                    : cDB_TYPE == "MS" ? "select cast(serverproperty('ProductVersion') as varchar(50))"
                    : cDB_TYPE == "ORA" ? "select version from product_component_version where rownum = 1" : "select version()";
                // Only the first word is kept, so a reply such as "15.4 extra text" becomes
                // "15.4"; a null reply gives "0".
                return (localDM.GetStringNE(q) ?? "0").Split(' ')[0];
            }
        }

        #endregion

        #region [ Диалект SQL ]

        /// <summary>
        /// On MS, functions are called with the dbo. schema prefix.
        /// </summary>
        public static string FuncPrefix { get { return cDB_TYPE == "MS" ? "dbo." : string.Empty; } }
        /// <summary>
        /// The string concatenation operator for the current database type.
        /// </summary>
        public static string DbPlus { get { return cDB_TYPE == "MS" ? "+" : "||"; } }
        /// <summary>
        /// Oracle needs FROM DUAL for a SELECT without a table. StartsWith matches any type code
        /// beginning with ORA.
        /// </summary>
        public static string OraDual { get { return cDB_TYPE.StartsWith("ORA") ? " FROM DUAL" : string.Empty; } }
        public static string OraBegin { get { return cDB_TYPE.StartsWith("ORA") ? "BEGIN\r\n" : string.Empty; } }
        public static string OraEnd { get { return cDB_TYPE.StartsWith("ORA") ? "\r\nEND;" : string.Empty; } }
        public static string CrossApply { get { return cDB_TYPE == "PG" ? "CROSS JOIN LATERAL" : "CROSS APPLY"; } }

        public static string SqlNow()
        {
            switch (cDB_TYPE)
            {
                case "MS": return "getdate()";
                case "ORA": return "sysdate";
                default: return "now()";
            }
        }

        /// <summary>
        /// Used together with SuffixLimit: for n=1, MS gets " TOP 1 " after SELECT and nothing at
        /// the end, while PostgreSQL gets nothing here and " LIMIT 1" at the end.
        /// </summary>
        public static string PrefixTop(int n)
        {
            return cDB_TYPE == "MS" ? " TOP " + n + " " : string.Empty;
        }

        public static string SuffixLimit(int n)
        {
            switch (cDB_TYPE)
            {
                case "MS": return string.Empty;
                case "ORA": return " FETCH FIRST " + n + " ROWS ONLY";
                default: return " LIMIT " + n;
            }
        }

        /// <summary>
        /// Параметр name команды cmd со значением val (null записывается как DBNull)
        /// </summary>
        public static IDbDataParameter AddParameter(IDbCommand cmd, string name, object val)
        {
            IDbDataParameter p = cmd.CreateParameter();
            p.ParameterName = name;
            // null is stored as DBNull.Value, the ADO.NET marker for SQL NULL.
            p.Value = val ?? DBNull.Value;
            cmd.Parameters.Add(p);
            return p;
        }

        /// <summary>
        /// Значения как параметры @p0, @p1, ... команды cmd
        /// </summary>
        public static IDbCommand AddParameters(IDbCommand cmd, params object[] vals)
        {
            // Names follow position: AddParameters(cmd, 5, "a") adds @p0=5 and @p1="a", and the
            // SQL text must use the same names.
            for (int i = 0; i < vals.Length; i++)
                AddParameter(cmd, "@p" + i, vals[i]);
            return cmd;
        }

        /// <summary>
        /// Вызов процедуры с готовым списком аргументов
        /// </summary>
        public static string MakeExecSQL(string proc, string args)
        {
            // args are inserted as given. For proc "f" and args "1, 2": MS gives "exec dbo.f 1,
            // 2", ORA gives "f(1, 2)", and others give "select f(1, 2)".
            switch (cDB_TYPE)
            {
                case "MS": return "exec dbo." + proc + " " + args;
                case "ORA": return proc + "(" + args + ")";
                default: return "select " + FuncPrefix + proc + "(" + args + ")";
            }
        }

        /// <summary>
        /// Запрос к архивным таблицам: архив в той же БД хранится в секциях под прежними
        /// именами таблиц, поэтому текст запроса не меняется
        /// </summary>
        public static string MakeArcQ(string sql)
        {
            return sql;
        }

        /// <summary>
        /// Параметры связи с архивной БД для dblink: "host=H,port=P,dbname=D"
        /// </summary>
        public static string GetArcDBLinkParams
        {
            get
            {
                // arcServer is read as host:port. "srv:5433" gives host=srv,port=5433; without a
                // colon the port is 5432, and a null setting gives an empty host.
                string[] srv = (Config.Instance.arcServer ?? string.Empty).Split(':');
                return "host=" + srv[0] + ",port=" + (srv.Length > 1 ? srv[1] : "5432") + ",dbname=" + Config.Instance.arcDataBase;
            }
        }

        public static string GetLastArcDate(DM dm)
        {
            // A null result from the lookup becomes an empty string.
            return dm.GetParamStr("LAST_ARCBASE_DATE") ?? string.Empty;
        }

        /// <summary>
        /// Фидеры схемы для LoadTreeParams.sqlFiders (подставляется в "objRef in (...)")
        /// </summary>
        public static string GetFilterSQL(object schemeId, DM dm)
        {
            int id;
            // A null, non-integer or zero id gives an empty string instead of the subquery.
            if (schemeId == null || !int.TryParse(schemeId.ToString(), out id) || id == 0) return string.Empty;
            return "select idmember from t_treemembers where idtree = " + id;
        }

        #endregion

        #region [ Даты и числа ]

        /// <summary>
        /// These four formats are also the exact formats ParseDate tries.
        /// </summary>
        public const string cDT = "dd.MM.yyyy";
        public const string cDTime = "dd.MM.yyyy HH:mm:ss";
        public const string cDTimeMiSec = "dd.MM.yyyy HH:mm:ss.fff";
        public const string cTime = "HH:mm:ss";

        public static string DateToDateFormat(DateTime dt)
        {
            switch (cDB_TYPE)
            {
                // MS gets an unseparated yyyyMMdd literal in quotes; PostgreSQL and Oracle get
                // to_date with an explicit pattern.
                case "MS": return "'" + dt.ToString("yyyyMMdd") + "'";
                case "ORA": return "to_date('" + dt.ToString(cDT) + "','DD.MM.YYYY')";
                default: return "to_date('" + dt.ToString(cDT) + "','DD.MM.YYYY')";
            }
        }

        public static string DateToDateTimeFormat(DateTime dt)
        {
            switch (cDB_TYPE)
            {
                // SQL Server style 104 reads dd.mm.yyyy, which matches the day-first layout of
                // cDTime.
                case "MS": return "convert(datetime, '" + dt.ToString(cDTime) + "', 104)";
                case "ORA": return "to_date('" + dt.ToString(cDTime) + "','DD.MM.YYYY HH24:MI:SS')";
                default: return "to_timestamp('" + dt.ToString(cDTime) + "','DD.MM.YYYY HH24:MI:SS')";
            }
        }

        public static string DateToDateTimeFormatNoZone(DateTime dt)
        {
            // On PostgreSQL the result is cast to timestamp without time zone; other types get the
            // plain literal.
            if (cDB_TYPE == "PG") return DateToDateTimeFormat(dt) + "::timestamp without time zone";
            return DateToDateTimeFormat(dt);
        }

        public static string DateToDateTimeFormatMiSec(DateTime dt)
        {
            switch (cDB_TYPE)
            {
                // Style 126 reads the ISO layout with a T between date and time, including
                // milliseconds.
                case "MS": return "convert(datetime, '" + dt.ToString("yyyy-MM-ddTHH:mm:ss.fff") + "', 126)";
                case "ORA": return "to_timestamp('" + dt.ToString(cDTimeMiSec) + "','DD.MM.YYYY HH24:MI:SS.FF3')";
                default: return "to_timestamp('" + dt.ToString(cDTimeMiSec) + "','DD.MM.YYYY HH24:MI:SS.MS')::timestamp without time zone";
            }
        }

        private static DateTime ParseDate(string s)
        {
            DateTime dt;
            // Tries the millisecond, second and date-only layouts first. Otherwise it falls back
            // to DateTime.Parse with the current culture, which throws on text it cannot read.
            if (DateTime.TryParseExact(s, new[] { cDTimeMiSec, cDTime, cDT }, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return dt;
            return DateTime.Parse(s);
        }

        public static string StrToDateFormat(string s) { return DateToDateFormat(ParseDate(s)); }
        public static string StrToDateTimeFormat(string s) { return DateToDateTimeFormat(ParseDate(s)); }
        public static string StrToDateTimeFormatNoZone(string s) { return DateToDateTimeFormatNoZone(ParseDate(s)); }

        /// <summary>
        /// Дата (без времени) столбца в виде текста dd.MM.yyyy
        /// </summary>
        public static string DbDateToDbDateStr(string col)
        {
            switch (cDB_TYPE)
            {
                case "MS": return "convert(varchar(10), " + col + ", 104)";
                default: return "to_char(" + col + ", 'DD.MM.YYYY')";
            }
        }

        public static string DbDateToDbTimeStr(string col)
        {
            switch (cDB_TYPE)
            {
                case "MS": return "convert(varchar(8), " + col + ", 108)";
                default: return "to_char(" + col + ", 'HH24:MI:SS')";
            }
        }

        /// <summary>
        /// Значение в виде числового литерала SQL (точка - разделитель, нет значения - null)
        /// </summary>
        public static string FormatValue(object val)
        {
            // null and DBNull become the SQL keyword null; booleans become 1 or 0.
            if (val == null || val == DBNull.Value) return "null";
            if (val is bool) return (bool)val ? "1" : "0";
            double d;
            if (val is string)
            {
                // A comma is treated as the decimal point, so "3,5" gives 3.5. Text that still
                // does not parse, such as "1,234.5" (which becomes "1.234.5"), gives null.
                if (!double.TryParse(((string)val).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return "null";
            }
            else d = Convert.ToDouble(val, CultureInfo.InvariantCulture);
            if (double.IsNaN(d) || double.IsInfinity(d)) return "null";
            // "R" keeps enough digits to round-trip the double, and the invariant culture keeps
            // the point as separator.
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Как FormatValue, но не более 6 знаков после точки
        /// </summary>
        public static string FormatValueV3(object val)
        {
            string s = FormatValue(val);
            // Re-parses the formatted text and rounds to 6 places, so 0.1234567 becomes 0.123457.
            return s == "null" ? s : Math.Round(double.Parse(s, CultureInfo.InvariantCulture), 6).ToString(CultureInfo.InvariantCulture);
        }

        public static string ToDot(string s)
        {
            return s == null ? null : s.Replace(',', '.');
        }

        public static string GetMonthName(int month)
        {
            // Uses the current UI culture, so the name follows SetLanguage. A month outside the
            // calendar's range throws.
            return CultureInfo.CurrentUICulture.DateTimeFormat.GetMonthName(month);
        }

        // последнее воскресенье месяца
        private static DateTime LastSunday(int year, int month)
        {
            // Starts from the last day of the month and steps back by its DayOfWeek number (Sunday
            // is 0). A last day that is a Wednesday steps back 3 days; one that is a Sunday stays.
            DateTime d = new DateTime(year, month, DateTime.DaysInMonth(year, month));
            return d.AddDays(-(int)d.DayOfWeek);
        }

        /// <summary>
        /// День перехода с летнего времени на зимнее (последнее воскресенье октября)
        /// </summary>
        public static bool SummerToWinter(DateTime dt)
        {
            // Only the date part is compared, so any time of that day matches.
            return dt.Date == LastSunday(dt.Year, 10);
        }

        /// <summary>
        /// День перехода с зимнего времени на летнее (последнее воскресенье марта)
        /// </summary>
        public static bool WinterToSummer(DateTime dt)
        {
            return dt.Date == LastSunday(dt.Year, 3);
        }

        public static string DirectionToStr(int dr, int eType)
        {
            // eType 1 looks up the fider list; any other value looks up the meter list. Without
            // localDM, or when no description is found, the numeric code is returned as text.
            string s = localDM == null ? null
                : localDM.GetStringNE("select paramdescr from t_sysparam where paramname = '" + (eType == 1 ? "DATATYPE_FIDER" : "DATATYPE_METER") + "' and val = '" + dr + "'");
            return string.IsNullOrEmpty(s) ? dr.ToString() : s;
        }

        public static string DataTableToCSV(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            // A field containing a semicolon, quote or line break is wrapped in quotes with inner
            // quotes doubled, so a"b becomes "a""b". DBNull turns into an empty field through
            // Convert.ToString.
            Func<object, string> q = o =>
            {
                string s = Convert.ToString(o, CultureInfo.InvariantCulture);
                return s.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0 ? "\"" + s.Replace("\"", "\"\"") + "\"" : s;
            };
            // A header row of column names comes first, then one semicolon-separated line per data
            // row.
            sb.AppendLine(string.Join(";", dt.Columns.Cast<DataColumn>().Select(c => q(c.ColumnName))));
            foreach (DataRow r in dt.Rows)
                sb.AppendLine(string.Join(";", r.ItemArray.Select(q)));
            return sb.ToString();
        }

        #endregion

        #region [ Подключение ]

        /// <summary>
        /// Формат строки подключения: {0} провайдер, {1} пользователь, {2} пароль, {3} сервер,
        /// {4} база, {5} порт
        /// </summary>
        public static string GetConStr(string dbType = null)
        {
            // Each template is filled with string.Format in the argument order listed above. Only
            // the MS/default template uses the provider {0}, and it has no port {5}.
            switch (dbType ?? cDB_TYPE)
            {
                case "PG": return "Server={3};Port={5};Database={4};User Id={1};Password={2};";
                case "ORA": return "Data Source={3}/{4};User Id={1};Password={2};";
                case "MYSQL": return "Server={3};Port={5};Database={4};Uid={1};Pwd={2};";
                default: return "Provider={0};Data Source={3};Initial Catalog={4};User ID={1};Password={2};";
            }
        }

        public static string GetProviderName(string dbType = null)
        {
            switch (dbType ?? cDB_TYPE)
            {
                case "PG":
                case "ORA":
                // Only the default (MS) branch returns an OLE DB provider name, matching the only
                // template that contains {0}.
                case "MYSQL": return string.Empty;
                default: return "SQLOLEDB";
            }
        }

        public static string GetDB_TYPE(string dbName)
        {
            DbInfo d = UsedDB.FirstOrDefault(x => x.dbName == dbName);
            // An unknown display name maps to PG.
            return d == null ? "PG" : d.dbType;
        }

        public static int GetDBIndex()
        {
            int i = Array.FindIndex(UsedDB, x => x.dbType == cDB_TYPE);
            return i < 0 ? 0 : i;
        }

        /// <summary>
        /// Путь к файлу настроек: cConfFileName в каталоге программы, иначе "имя exe".cfg
        /// </summary>
        public static string GetConfPath(string fileName = null)
        {
            string dir = Path.GetDirectoryName(Application.ExecutablePath);
            string name = fileName ?? cConfFileName;
            if (string.IsNullOrEmpty(name))
                name = AppDomain.CurrentDomain.FriendlyName.Split('.')[0] + ".cfg";
            // Leading backslashes are removed so Path.Combine does not treat the name as rooted
            // and drop the program directory.
            return Path.Combine(dir, name.TrimStart('\\'));
        }

        /// <summary>
        /// Поле настроек по имени; если такого поля нет - значение по умолчанию
        /// </summary>
        public static object GetConfigValue(string name, object def)
        {
            // Looks for a public field first, then a public property without index parameters,
            // both matched by exact name on Config.Instance.
            FieldInfo f = typeof(Config).GetField(name);
            if (f != null) return f.GetValue(Config.Instance);
            PropertyInfo p = typeof(Config).GetProperty(name);
            if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(Config.Instance, null);
            return def;
        }

        #endregion

        #region [ Параметры БД и версии ]

        public static string GetParamStr(string name, bool showErrors)
        {
            if (localDM == null) return null;
            // Single quotes in name are doubled before the name goes into the query text.
            object o = localDM.GetObject(showErrors, "select val from t_sysparam where paramname='{0}'", name.Replace("'", "''"));
            return o == null || o == DBNull.Value ? null : o.ToString();
        }

        public static string GetParamStrV2(string name, string def)
        {
            string s = GetParamStr(name, false);
            // An empty value counts as missing, just like null.
            return string.IsNullOrEmpty(s) ? def : s;
        }

        public static DateTime GetBaseDTime()
        {
            // Without localDM the local clock is used instead of the database time.
            return localDM == null ? DateTime.Now : localDM.GetDBDateTime();
        }

        /// <summary>
        /// Название предприятия: имя корневого узла дерева конфигурации
        /// </summary>
        public static string GetNameFirma(string def, bool showErrors)
        {
            if (localDM == null) return def;
            // The root is the node with parentref 0. When several exist, the lowest sortnum and
            // then the lowest idnode wins.
            string s = localDM.GetString(showErrors, "select nodename from t_conftree where parentref = 0 order by sortnum, idnode" + SuffixLimit(1));
            return string.IsNullOrEmpty(s) ? def : s;
        }

        /// <summary>
        /// Сравнение версий вида 4.7.0.1: -1 a меньше b, 0 равны, 1 a больше b
        /// </summary>
        public static int CompareVersion(string a, string b)
        {
            // Parts are compared as numbers, and missing parts count as 0. So "4.10" is greater
            // than "4.9", "4.7" equals "4.7.0", and a null or empty string acts as "0".
            string[] pa = (a ?? "0").Trim().Split('.');
            string[] pb = (b ?? "0").Trim().Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                long na = i < pa.Length ? VersPart(pa[i]) : 0;
                long nb = i < pb.Length ? VersPart(pb[i]) : 0;
                if (na != nb) return na < nb ? -1 : 1;
            }
            return 0;
        }

        private static long VersPart(string s)
        {
            // Only leading digits count: "5b" gives 5, and "rc1" gives 0.
            string d = new string(s.TakeWhile(char.IsDigit).ToArray());
            return d.Length == 0 ? 0 : long.Parse(d);
        }

        public static int CompareVersionDB(string vers)
        {
            return CompareVersion(DB_VERS, vers);
        }

        /// <summary>
        /// Версия БД (DB_VERSION) не ниже minDbVers и не ниже минимальной версии из параметра
        /// paramName, если он задан
        /// </summary>
        public static bool CheckVersion(string paramName, string minDbVers)
        {
            string dbVers = GetParamStr("DB_VERSION", false);
            string minParam = GetParamStr(paramName, false);
            // The stricter of the two minimums applies. A parameter of "4.8" with minDbVers "4.7"
            // requires 4.8; a missing parameter leaves minDbVers.
            string min = !string.IsNullOrEmpty(minParam) && CompareVersion(minParam, minDbVers) > 0 ? minParam : minDbVers;
            // A missing or empty DB_VERSION always fails the check.
            if (!string.IsNullOrEmpty(dbVers) && CompareVersion(dbVers, min) >= 0) return true;
            string msg = ToLang(Config.Instance.activeLanguage,
                "Версія БД " + dbVers + " застаріла, потрібна не нижче " + min,
                "Database version " + dbVers + " is too old, " + min + " or later is required",
                "Версия БД " + dbVers + " устарела, требуется не ниже " + min);
            if (Logger != null) Logger.ToLog(msg, MsgType.ERROR);
            // When running as a service, the message only goes to the log; no dialog is shown.
            if (!isService) MessageBox.Show(msg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// Критическое обновление: версия программы (файл version, как у Updater) ниже минимальной,
        /// которую требует БД (MIN_VERS_SCADA) - запуск проверки обновления
        /// </summary>
        public static void CriticalUpdate()
        {
            string versionFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "version");
            string minApp = GetParamStr("MIN_VERS_SCADA", false);
            // The update check runs only when the version file exists, MIN_VERS_SCADA is set, and
            // the trimmed file contents compare lower.
            if (File.Exists(versionFile) && !string.IsNullOrEmpty(minApp) && CompareVersion(File.ReadAllText(versionFile).Trim(), minApp) < 0)
                Updater.Check();
        }

        /// <summary>
        /// Сервер обновлений наполняет t_update_b; без таблицы он не работает
        /// </summary>
        public static bool UpServerWorking()
        {
            return localDM != null && localDM.IsTableExists("t_update_b");
        }

        /// <summary>
        /// Опросчик принимает задания через remotetasks
        /// </summary>
        public static bool RequesterWorking(int noTask)
        {
            return localDM != null && localDM.IsTableExists("remotetasks");
        }

        #endregion

        #region [ Журнал в БД ]

        public static void ToDbLog(DbLogMessageType type, int val, string msg)
        {
            // Uses the current user's id, or 0 when UserInfo is null.
            ToDbLog(type, val, msg, UserInfo == null ? 0 : UserInfo.userId, null, null);
        }

        public static void ToDbLog(DbLogMessageType type, int val, string msg, int userId, string ip, string host)
        {
            if (localDM == null) return;
            try
            {
                // Each entry opens its own connection from localDM's connection string. Any error
                // is only written to Logger and is not rethrown to the caller.
                using (IDbConnection con = DM.getNewDbConnection(localDM.GetConnStr()))
                {
                    con.Open();
                    using (IDbCommand cmd = con.CreateCommand())
                        WriteLog(cmd, type, val, msg, userId, ip, host);
                }
            }
            catch (Exception e)
            {
                if (Logger != null) Logger.ToLog("ToDbLog: " + e.Message, MsgType.ERROR);
            }
        }

        public static void ToDbLog(IDbCommand cmd, DbLogMessageType type, int val, string msg)
        {
            // Uses the caller's command and connection, so exceptions from the insert reach the
            // caller.
            WriteLog(cmd, type, val, msg, UserInfo == null ? 0 : UserInfo.userId, null, null);
        }

        private static void WriteLog(IDbCommand cmd, DbLogMessageType type, int val, string msg, int userId, string ip, string host)
        {
            // Parameter markers depend on the type: PG and MYSQL use "@tp, @mes, ...", ORA uses
            // ":tp, ...". Other types, including MS, get positional "?" markers, while the
            // parameters are still named with "@".
            string p = cDB_TYPE == "PG" || cDB_TYPE == "MYSQL" ? "@" : cDB_TYPE.StartsWith("ORA") ? ":" : null;
            string[] names = { "tp", "mes", "val", "usr", "app", "ip", "host" };
            // The values line up with names by position. A null ip or host becomes DBNull.
            object[] vals = { (int)type, msg ?? string.Empty, val, userId, (int)CurrentAppName, (object)ip ?? DBNull.Value, (object)host ?? DBNull.Value };
            // dt is taken from the database server's clock through SqlNow, and idsession and
            // idports are always 0.
            cmd.CommandText = "insert into d_log (dt, idsession, idports, idtypemes, mes, val, iduser, idapp, host_ip, host_name) values (" +
                SqlNow() + ", 0, 0, " + string.Join(", ", names.Select(n => p == null ? "?" : p + n)) + ")";
            // Clearing before the insert drops parameters left from earlier use of the command,
            // which would shift positional binding; clearing afterwards hands the command back
            // empty.
            cmd.Parameters.Clear();
            for (int i = 0; i < names.Length; i++)
                AddParameter(cmd, (p ?? "@") + names[i], vals[i]);
            cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
        }

        #endregion

        #region [ Язык и разное ]

        public static string ToLang(string lang, string uk, string en, string ru)
        {
            switch (lang)
            {
                case "en": return en;
                case "ru": return ru;
                // Any other code, including null, gives the Ukrainian text.
                default: return uk;
            }
        }

        public static void SetLanguage(string code)
        {
            // An unknown code falls back to English.
            SetLanguage(Languages.FindByCode(code) ?? Languages.FindByCode("en"));
        }

        public static void SetLanguage(ILanguageTemplate lang)
        {
            if (lang == null) return;
            // The culture is set for the current thread and as the default for threads created
            // later; an unknown culture name throws here.
            CultureInfo ci = new CultureInfo(lang.Culture);
            Thread.CurrentThread.CurrentUICulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
        }

        /// <summary>
        /// Есть ли значение в списке через запятую
        /// </summary>
        public static bool FindInList(string list, string val)
        {
            if (string.IsNullOrEmpty(list)) return false;
            // Entries are trimmed before an exact comparison, so FindInList("1, 2 ,3", "2") is
            // true.
            return list.Split(',').Any(s => s.Trim() == val);
        }

        /// <summary>
        /// Список типов энергоресурсов (ETYPE) в выпадающий список
        /// </summary>
        public static void LoadResComboBox(bool withTele, ComboBox cb)
        {
            // Requires localDM to be set. A null result leaves the combo box unchanged.
            DataTable dt = localDM.ExecQryNE("select cast(val as int) as val, paramdescr from t_sysparam where paramname = 'ETYPE' order by 1");
            if (dt == null) return;
            if (!withTele)
                foreach (DataRow r in dt.Select("val = " + (int)eTYPE.Tele)) dt.Rows.Remove(r);
            cb.DisplayMember = "paramdescr";
            cb.ValueMember = "val";
            // The display and value members are set before DataSource, so binding uses them at
            // once.
            cb.DataSource = dt;
        }

        #endregion
    }
}
