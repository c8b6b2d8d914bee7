/*
 * Answers SAP export requests. GetData parses the body, takes the transaction id and the type, and
 * hands the request to the builder for that type; waitTaskDataOrState then runs the SQL either at
 * once or as a background task. RunQuery fills a DataSet through _dm, and DataToJObject turns the
 * table named after the kind into a response object with type, transactionID and data, to which
 * systemID is added. TaskReply turns what AsyncDataList holds for a transaction into the reply
 * text. Failures reach the caller through err with a null result.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ARM.RestHandlers
{
    /// <summary>
    /// The request side of the SAP export. A body names the data kind in "type" (autoread, profile,
    /// nodeparam), either flat or inside a "request" object. With a "transactionID" the query runs
    /// as a background task kept in AsyncDataList: the reply is the data when it is ready within
    /// TaskWaitDataTimeoutSec, otherwise the task state; the same transactionID asks again later.
    /// Without a transactionID the data is returned when the query ends.
    /// </summary>
    partial class SAPRequest
    {
        public object GetData(string body, UserInfo userInfo, out string err)
        {
            err = null;
            JObject req;
            try
            {
                // A body that is not a JSON object ends here with err set, before anything else is
                // read.
                req = JObject.Parse(body);
            }
            catch (Exception ex)
            {
                err = "Incorrect request: " + ex.Message;
                return null;
            }
            // A "request" value that is not an object is ignored, and the outer object is read as
            // it is.
            if (req["request"] is JObject inner) req = inner;

            // The camel-case key is tried first; an absent id becomes "", which turns SAP mode
            // off.
            _transactionId = (req["transactionID"] ?? req["transactionid"])?.ToString() ?? "";
            bool sapMode = !string.IsNullOrEmpty(_transactionId);
            string type = req["type"]?.ToString().ToLower();

            try
            {
                // A body with a transactionID but no type is a poll: it returns what is stored for
                // that transaction and starts no query.
                if (sapMode && string.IsNullOrEmpty(type)) return TaskReply(_transactionId);
                switch (type)
                {
                    case "autoread":
                        return GetAutoread(req, userInfo, sapMode);
                    case "profile":
                        return GetProfile(req, userInfo, sapMode);
                    case "nodeparam":
                        return GetParamData(req, userInfo, sapMode);
                    // Without SAP mode a missing type also lands here, which gives "Unknown
                    // request type ''".
                    default:
                        err = string.Format("Unknown request type '{0}'", type);
                        return null;
                }
            }
            catch (Exception ex)
            {
                err = ex.Message;
                ApiLog.ToLogError(userInfo, "SAPRequest {0}: {1}", type, ex.Message);
                return null;
            }
        }

        private string waitTaskDataOrState(string kind, string sql, UserInfo userInfo, bool sapMode, params object[] args)
        {
            ApiLog.ToLogDebug(userInfo, "SAPRequest {0} ({1}):{2}{3}", kind, transactionId, Environment.NewLine, sql);
            // With no transaction id the query runs on the caller's thread, the reply carries an
            // empty transactionID, and exceptions go up to GetData's catch.
            if (!sapMode) return RunQuery(kind, sql, "", args);

            // The id is copied to a local so that the background task and the reply both use the
            // id this call began with.
            string trId = transactionId;
            // When AddTask returns false, no task is started and the reply is whatever is already
            // stored for trId.
            if (!AsyncDataList.AddTask(trId)) return TaskReply(trId);

            dataTask = Task.Run(() =>
            {
                AsyncDataList.SetTaskState(trId, AsyncDataList.cProcess);
                try
                {
                    // The finished JSON text is stored with the done state, so a later poll
                    // returns it as it is. A failure stores its message, which TaskReply sends
                    // back with code 500.
                    AsyncDataList.SetTaskState(trId, AsyncDataList.cDone, null, RunQuery(kind, sql, trId, args));
                }
                catch (Exception ex)
                {
                    AsyncDataList.SetTaskState(trId, AsyncDataList.cError, ex.Message);
                }
            });
            // The wait result is ignored: if the query ends in time the reply is the data,
            // otherwise it is the current state, and the task keeps running.
            dataTask.Wait(TimeSpan.FromSeconds(Config.Instance.TaskWaitDataTimeoutSec));
            return TaskReply(trId);
        }

        private string RunQuery(string kind, string sql, string trId, object[] args)
        {
            var ds = new DataSet();
            _dm.ExecQryCommon(ds, kind, sql, false, DM.ExceptionAction.ThrowException, args);
            var reply = DataToJObject(ds.Tables[kind].CreateDataReader(), kind, trId);
            ((JObject)reply["response"]).Add("systemID", systemId);
            return reply.ToString();
        }

        private static string TaskReply(string trId)
        {
            var task = AsyncDataList.GetTask(trId);
            if (task == null) return JsonReply.GetSAPError(trId, 404, "Transaction is not found");
            switch (task.State)
            {
                case AsyncDataList.cDone:
                    return task.Data;
                case AsyncDataList.cError:
                    return JsonReply.GetSAPError(trId, 500, task.Info);
                default:
                    // Any state other than done or error, such as cProcess, is reported as
                    // {"response":{"type":"state","transactionID":...,"state":...}}.
                    return new JObject(new JProperty("response", new JObject(
                        new JProperty("type", "state"),
                        new JProperty("transactionID", trId),
                        new JProperty("state", task.State)))).ToString();
            }
        }

        public static string dataToJson(IDataReader rdr, string kind, string trId)
        {
            return DataToJObject(rdr, kind, trId).ToString();
        }

        private static JObject DataToJObject(IDataReader rdr, string kind, string trId)
        {
            var rows = new JArray();
            using (rdr)
            {
                while (rdr.Read())
                {
                    var row = new JObject();
                    for (int i = 0; i < rdr.FieldCount; i++)
                    {
                        object v = rdr.IsDBNull(i) ? null : rdr.GetValue(i);
                        // Each row becomes an object keyed by column name. DBNull gives JSON null
                        // and DateTime is written as text in the cDTime format, so ID=5 gives
                        // "ID":5. Two columns with the same name make Add throw.
                        row.Add(rdr.GetName(i), v is DateTime dt ? new JValue(dt.ToString(cDTime)) : new JValue(v));
                    }
                    rows.Add(row);
                }
            }
            return new JObject(new JProperty("response", new JObject(
                new JProperty("type", kind),
                new JProperty("transactionID", trId),
                new JProperty("data", rows))));
        }
    }
}
