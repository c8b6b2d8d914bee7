/*
 * Reads and writes the d_eventlog event journal. Event kinds, priorities and acknowledgment states
 * are modelled as enums, and one instance maps a single journal row. Static queries build the
 * alarm grid (joining alarms, users, system parameters and colour lookups), a plain event table,
 * and the list of today's signal changes not yet sent to a device. GetLastChanges loads each id it
 * finds through the base row loader. InitFields fills an instance from either a full journal row
 * or a grid row and tolerates absent optional columns. New inserts straight away, and CommitDelete
 * always returns false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Windows.Forms;
// ReSharper disable LocalizableElement
// ReSharper disable RedundantStringFormatCall
// ReSharper disable InconsistentNaming

namespace ARM
{
    /// <summary>
    /// Maps one journal record; the inherited Id holds its idrecord and is what the single-row
    /// loader uses.
    /// </summary>
    public class DbAlarmLog : DbTable
    {
        /// <summary>
        /// All = 100 is a filter value, not a stored priority: GetListForGrid drops its priority
        /// condition when it is passed 100.
        /// </summary>
        public enum Priority
        {
            None = 0,
            All = 100,
            Critical = 1,
            High = 2,
            Normal = 3,
            Low = 4
        }

        /// <summary>
        /// Normal = 10 is the state the grid query reports for alarms that do not require user
        /// acknowledgment, whatever logstate is stored; Confirmed = 2 is the state the grid sort
        /// groups with those alarms.
        /// </summary>
        public enum State
        {
            All = 0,
            Normal = 10,
            NotConfirmed = 1,
            Confirmed = 2
        }

        /// <summary>
        /// Codes below 100 come from signal and device monitoring, 100 and 101 from user sessions,
        /// and 1000 upward from configuration and operator actions; All = -1 is a filter value.
        /// </summary>
        public enum EventType
        {
            All = -1,

            None = 0,
            /// <summary>
            /// Выход ТИТС за пределы НГ
            /// </summary>
            Limit = 1,
            /// <summary>
            /// Обновление журнала телесигналов
            /// </summary>
            TS = 2,
            /// <summary>
            /// Возвращение ТИТС в норму
            /// </summary>
            ReturnToNormVal = 3,
            /// <summary>
            /// Потеря связи с устройством сбора
            /// </summary>
            ConnectError = 4,
            ChangeStatus = 5,

            /// <summary>
            /// Вход пользователя
            /// </summary>
            Login = 100,
            /// <summary>
            /// Выход пользователя
            /// </summary>
            Logout = 101,

            /// <summary>
            /// Добавление параметра
            /// </summary>
            SignalInsert = 1000,
            /// <summary>
            /// Изменения свойств параметра
            /// </summary>
            SignalEdit = 1001,
            /// <summary>
            /// Удаление параметра
            /// </summary>
            SignalDelete = 1002,

            /// <summary>
            /// Добавление устройства сбора
            /// </summary>
            DeviceInsert = 1003,
            /// <summary>
            /// Изменения устройства сбора
            /// </summary>
            DeviceEdit = 1004,
            /// <summary>
            /// Привязка устр. сбора
            /// </summary>
            DeviceSignalLink = 1005,
            /// <summary>
            /// Отвязка 
            /// </summary>
            DeviceSignalUnLink = 1006,
            /// <summary>
            /// Удаление устр.
            /// </summary>
            DeviceDelete = 1007,

            AlarmInsert = 1008,
            AlarmEdit = 1009,
            AlarmDelete = 1010,

            UserInsert = 1011,
            UserEdit = 1012,
            UserDelete = 1013,

            ConfParamEdit = 1014,

            ConfExport = 1015,
            ConfImport = 1016,

            FillSchemeInsert = 1017,
            FillSchemeEdit = 1018,
            FillSchemeSignalLink = 1019,
            FillSchemeSignalUnLink = 1020,
            FillSchemeDelete = 1021,

            CrashInsert = 1022,
            CrashEdit = 1023,
            CrashSignalLink = 1024,
            CrashSignalUnLink=1025,
            CrashDelete=1026,

            SchemeInsert = 1027,
            SchemeEdit = 1028,
            SchemeDelete = 1029,

            SetManualTIValPeriod = 1030,

            SetTU = 1031,
            SetManualTS = 1032,
            SetManualTI = 1033,

            SetTransparant = 1034,
            CloseTransparant = 1035,

            GroupUserInsert=1036,
            GroupUserEdit=1037,
            GroupUserDelete=1038,

            PortInsert =1039,
            PortEdit=1040,
            PortDelete=1041,
            
            MeterInsert = 1042,
            MeterEdit = 1043,
            MeterDelete = 1044
        }

        private static Dictionary<string, string> PriorityDictionary;
        private static Dictionary<string, string> StateDictionary;
        private const string sqlConfirm = "update d_eventlog set logstate = 2, confirmdt = {3}, lognote = '{4}', userref = {5} where recorddt = {0} and  eventdt = {1} and objref = {2}";

        /// <summary>
        /// recorddt is not in the column list; the placeholder order matches the arguments passed
        /// in CommitInsert.
        /// </summary>
        private const string sqlInsert =
            "insert into d_eventlog (eventtype, objref, eventdt, objVal, objStatus, authorRef) values ({0},{1},{2},{3},{4},{5})";
        

        public int AlarmRef { get; set; }

        public EventType Type { get; set; }

        public int ObjRef { get; set; }

        /// <summary>
        /// For SignalInsert, SignalEdit and SignalDelete events GetLastChanges compares this value
        /// with signal ids, so for those events it carries the signal reference.
        /// </summary>
        public double ObjVal { get; set; }

        public int ObjStatus { get; set; }

        /// <summary>
        /// InitFields sets this to DateTime.MinValue when the column is null.
        /// </summary>
        public DateTime RecordDt { get; set; }
        public DateTime EventDt { get; set; }

        public string LogMsg { get; set; }

        public State LogState { get; set; }

        public DateTime ConfirmDt { get; set; }
        public int UserRef { get; set; }
        public string LogNote { get; set; }
        public string UserName { get; set; }

        /// <summary>
        /// Filled only when the source row has an alarmpriority column, as grid rows do.
        /// </summary>
        public Priority AlarmPriority { get; set; }
        public int AuthorRef { get; set; }

        public DbAlarmLog(DM dm) : base(dm)
        {
            // Template for loading one record by idrecord.
            SqlGetRow = "select * from d_eventlog where idrecord={0}";
        }

        /// <summary>
        /// Returns null when no record is newer than fromDt, and the main query is then skipped. A
        /// negative limit means no row cap, and priority 100 means every priority. filter is raw
        /// SQL that is appended after "and" to the WHERE clause.
        /// </summary>
        public static DataTable GetListForGrid(DM dm, DateTime fromDt, DateTime toDt, int limit, int priority, string filter)
        {
            var l = " limit  " + limit;
            if (limit < 0) l = string.Empty;

            // This condition is placed through {4} in the ON clause of the t_alarm inner join, so
            // rows with other priorities are dropped by the join itself.
            var prio = "and alarmpriority = " + priority;
            if (priority == 100)prio = string.Empty;

            if (!string.IsNullOrEmpty(filter)) filter = " and " + filter;

            // The inner select keeps the newest rows (descending recorddt with the limit), and the
            // outer select re-sorts them oldest first; with limit 50 it shows the 50 latest events
            // in the window in ascending order. Each event expands to one row per alarm returned
            // by alarms_for_event, and user -1 shows the name passed as {6}. sortMode1 puts rows
            // that need no acknowledgment or are confirmed under '1_00_'. Other rows get '2_' plus
            // 100 minus the priority, so priority 1 gives '2_99' and priority 4 gives '2_96', each
            // followed by the event time.
            string qry = "select * from ( " + 
                "select alarmid, objref, eventtype, alarmname, event_object_name(eventtype,objref) as nameobj, event_object_path(eventtype,objref) as pathobj,  " +
                " recorddt, eventdt, replace_alarm_mes(alarmid,objref,objval,eventdt,masterref)  as logmsg, authorRef, "+
                "case when (alarmuser_ack) then logstate else 10 end as logstate, confirmdt, " +
                    " elog.userref, fio as un, " +
                " lognote, alarmpriority::int, "+
                    " prio.paramdescr as priorityname, eve.paramdescr as eventname, " +
                " get_color(alarmid, {3}, 'ALARM_PRIORITY', alarmpriority::varchar)::int as pcolor, " +
                    "get_color(alarmid, {3}, 'ALARM_EVENT', eventtype::varchar)::int as tcolor, " +
                    "get_color(alarmid, {3}, 'LOG_STATE', (select case when (alarmuser_ack) then logstate else 10 end)::varchar)::int as scolor, " +
                " case when (not alarmuser_ack or logstate = 2 ) " +
                    " then '1_00_'||to_char(eventdt,'yyyyMMddhh24missus') " +
                    " else '2_'||(100-alarmpriority)::varchar||to_char(eventdt,'yyyyMMddhh24missus') end as sortMode1, " +
                " (select txt from sp_userobjecttype where id = ( select uo_type_ref from t_signal where idsignal = objRef)) as schemeObject" +
                " from (select *,alarms_for_event(eventtype,objref,objStatus) as alarms from d_eventlog where recorddt > {0} and recorddt < {5}) as elog " + " inner join t_alarm on alarmid in (alarms) and (masterref = -1 or masterref = alarmid) {4}"+
                " left join (select idUser, fio from t_user union all select -1, '{6}') as u " +
                " on iduser = userref " + 
                " left join t_sysparam prio on prio.paramname='ALARM_PRIORITY' and prio.val = alarmpriority " + 
                " left join t_sysparam eve on eve.paramname='ALARM_EVENT' and eve.val = eventtype "+
                " where 1=1 {2} " +
                " order by recorddt desc {1} ) as t order by recorddt";

            // The count checks only the lower bound, so a journal with records after fromDt but
            // none before toDt still runs the full query.
            return
                dm.GetNumberNE("select count(*) from d_eventlog where recorddt > {0} ",
                    new object[] {MainVar.DateToDateTimeFormatMiSec(fromDt)}) > 0
                    ? dm.ExecQryNE(qry,
                        new object[] {MainVar.DateToDateTimeFormatMiSec(fromDt), l, filter, MainVar.UserInfo.userId, prio, MainVar.DateToDateTimeFormatMiSec(toDt), "Admin"})
                    : null;
        }

        /// <summary>
        /// filter becomes the whole WHERE clause. Signal columns such as baseval and typesignal are
        /// joined only for event types 1, 2 and 3; other rows get nulls in those columns.
        /// </summary>
        public static DataTable GetEventTable(DM dm, string filter)
        {
            if (!string.IsNullOrEmpty(filter)) filter = "where " + filter;
            return
                dm.ExecQryNE(
                    "select objref,eventtype, logstate, typeresref, event_object_name(eventtype,objref) as nameobj, baseval, "
                    + "highval, lowval, objval as val, recorddt, eventdt, (select paramdescr from t_sysparam where "
                    + "paramname = 'ALARM_EVENT' and val = eventtype) as eventname, (select paramdescr from t_sysparam where "
                    + "paramname = 'LOG_STATE' and val = logstate) as statename,typesignal from d_eventlog left join t_signal "
                    + "on (eventtype in (1,2,3) and objref = idsignal) {0} order by recorddt", new object[] { filter });
        }

        /// <summary>
        /// For each (event type, signal) pair, finds today's latest record of the requested types
        /// that has no d_event_send row for deviceRef. The search is limited to SignalInsert,
        /// SignalEdit and SignalDelete events on signals linked to that device, and results come
        /// oldest change first. Requested types outside 1000 to 1002 never match.
        /// </summary>
        public static List<DbAlarmLog> GetLastChanges(DM dm, int deviceRef, List<EventType> types)
        {

            var ltp = types.ConvertAll(x => ((int)x).ToString());
            var las = new List<DbAlarmLog>();
            var dt =
                dm.ExecQryNE(
                    "select max(idrecord) idrecord from d_eventlog where eventtype in ({0}) and not exists (select 1 from d_event_send where deviceref = {1} and recordref = idrecord) and recorddt > current_date and (eventtype in (1000,1001,1002) and objval in (select signalref from t_devicesignal where deviceref = {1})) group by eventtype, objval order by max(recorddt)  ",
                    new object[] { string.Join(",", ltp.ToArray()), deviceRef });

            if (dt != null)
                foreach (DataRow row in dt.Rows)
                {
                    // Each record is reloaded by id through the base loader; records that fail to
                    // load are left out rather than raising an error.
                    var dbAr = new DbAlarmLog(dm) { Id = (int)row["idrecord"] };
                    if (dbAr.InitFields()) las.Add(dbAr);
                }
            return las;
        }

        /// <summary>
        /// Accepts both full d_eventlog rows and GetListForGrid rows: objval, alarmpriority, logmsg
        /// and alarmid are read only when present. Any failed cast, such as a null userref or
        /// lognote, stops at that field, stores the exception in LastException and returns false.
        /// Fields assigned before the failure keep their new values.
        /// </summary>
        public override bool InitFields(DataRow row)
        {
            try
            {
                ObjRef = (int)row["objref"];
                if (row.Table.Columns.Contains("objval")) ObjVal = (double)row["objval"];

                RecordDt = (row["recorddt"] is DBNull) ? DateTime.MinValue : (DateTime)row["recorddt"];
                EventDt = (DateTime)row["eventdt"];
                // In grid rows logstate is already 10 for alarms without acknowledgment, which
                // maps to State.Normal.
                LogState = (State)((int)row["logstate"]);
                // This column name differs in case from the others; DataRow lookup falls back to a
                // case-insensitive match, so confirmdt is still found.
                ConfirmDt = (row["ConfirmDt"] is DBNull) ? DateTime.MinValue : (DateTime)row["ConfirmDt"];
                UserRef = (int)row["userref"];
                LogNote = (string)row["lognote"];
                Type = (EventType)((int)row["eventtype"]);
                AuthorRef = (int)row["authorref"];
                if (row.Table.Columns.Contains("alarmpriority")) AlarmPriority = (Priority)((int)row["alarmpriority"]);
                if (row.Table.Columns.Contains("logmsg")) LogMsg = row["logmsg"].ToString();
                if (row.Table.Columns.Contains("alarmid")) AlarmRef = (int)row["alarmid"];
                return true;
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
            return false;
        }

        public override bool CommitInsert()
        {
            // Cleared first so a failure from an earlier call is not reported after a successful
            // insert.
            LastException = null;
            try
            {
                // The dates and the value go through MainVar formatters before being put into the
                // SQL text; ObjStatus and AuthorRef are written as plain numbers.
                return Dm.ExecCommand(sqlInsert, (int)Type, ObjRef, MainVar.DateToDateTimeFormatMiSec(EventDt), MainVar.FormatValue(ObjVal), ObjStatus, AuthorRef);
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
            return false;
        }

        public override bool CommitUpdate()
        {
            LastException = null;
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
            return false;
        }

        /// <summary> Записи журнала не удаляются </summary>
        public override bool CommitDelete()
        {
            return false;
        }

        /// <summary> Новое событие записывается без диалога </summary>
        public override bool New(IWin32Window owner)
        {
            // The owner window is not used; the result is whatever CommitInsert returns.
            return CommitInsert();
        }

        public override bool Edit(IWin32Window owner)
        {
            if (LogState == State.Confirmed)
            {
                return false;
            }
            return false;
        }

        public bool ConfirmAll(IWin32Window owner)
        {

            return false;
        }

        public static string Priority2String(DM localDm, Priority p)
        {
            return string.Empty;
        }

        public static string State2String(DM localDm, State p)
        {
            return string.Empty;
        }
    }
}
