/*
 * Sends each log entry to two places. When the config flag is on, a row goes to the database
 * through MainVar.ToDbLog, tagged with the caller's user id, IP and host name. The text also goes
 * to the program's ecLogger when one exists. A null UserInfo is logged with user id 0 and a null
 * IP and host.
 */
namespace ARM
{
    public static class ApiLog
    {
        public static void ToLog(UserInfo uInfo, MainVar.DbLogMessageType tp, string msg, params object[] args)
        {
            if (Config.Instance.SaveLogToDB) //пишем в базу?
                MainVar.ToDbLog(tp, 0, string.Format(msg, args), uInfo == null ? 0 : uInfo.UserId, uInfo?.UserIp, uInfo?.UserHostName);
            Program.Logger?.ToLog(true, msg, args);
        }

        public static void ToLogError(UserInfo uInfo, string msg, params object[] args)
        {
            if (Config.Instance.SaveLogToDB) //пишем в базу?
                MainVar.ToDbLog(MainVar.DbLogMessageType.APIError, 0, string.Format(msg, args), uInfo == null ? 0 : uInfo.UserId, uInfo?.UserIp, uInfo?.UserHostName);
            Program.Logger?.ToLogError(msg, args);
        }

        public static void ToLog(UserInfo uInfo, string msg, MsgType type)
        {
            if (Config.Instance.SaveLogToDB) //пишем в базу?
                MainVar.ToDbLog(MainVar.DbLogMessageType.APIRequest, 0, msg, uInfo == null ? 0 : uInfo.UserId, uInfo?.UserIp, uInfo?.UserHostName);
            Program.Logger?.ToLog(msg, type);
        }

        public static void ToLogDebug(UserInfo uInfo, string msg, params object[] args)
        {
            if (Program.Logger == null) return;
            if ((int)MsgType.DEBUG > (int)Program.Logger.MaxType) return;
            if (Config.Instance.SaveLogToDB) //пишем в базу?
                MainVar.ToDbLog(MainVar.DbLogMessageType.APIDebug, 0, string.Format(msg, args), uInfo == null ? 0 : uInfo.UserId, uInfo?.UserIp, uInfo?.UserHostName);
            Program.Logger.ToLogDebug(msg, args);
        }

    }
}
