/*
 * Serves the POST endpoints of the REST API. Each public method marked with Route turns the
 * current request's URL or body parameters into a call on a request helper or on the inherited
 * database manager Dm, and returns the reply text built by JsonReply. Missing or malformed
 * parameters are answered as bad requests before any work is done. Failures inside the called
 * helper become internal server errors. SetAutoread parses a JSON batch of readings, checks each
 * item against the database, writes values through generated AddToData SQL and can rebuild the
 * profile through RecalcProfile; UseVeldavoParam keeps one table-existence check in a static field
 * shared by all instances and used by SAPRequest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ARM.Properties;

namespace ARM.RestHandlers
{
    /// <summary>
    /// Класс обработки POST НТТР запроса
    /// </summary>
    internal class ProcessPost : ProcessHttpMethod
    {
        /// <summary>
        /// Существует ли таблица PUBLIC.veldavo_FidersParam.
        /// </summary>
        private static bool? _useVeldavoParam = null;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="listener">Принятый HTTP-запрос</param>
        /// <param name="dm">Менеджер доступа к БД</param>
        public ProcessPost(System.Net.HttpListenerContext listener, DM dm) :
            base(listener, dm)
        {
        }

        /// <summary>
        /// Requires both the user and pass URL parameters. If either is absent, a bad request
        /// naming them is returned and Login is not called; otherwise Login's reply is returned
        /// unchanged.
        /// </summary>
        [Route("/api/v1/login", "application/json")]
        public string ProcessLogin()
        {
            if (!UrlParams.Get<string>("user", out string user) || !UrlParams.Get<string>("pass", out string pass))
            {
                return JsonReply.GetBadRequestError(Route, $"'{"user"}' or '{"pass"}' parameters not found!");
            }
            return RequestLogin.Login(user, pass, Config.Instance.Server, Dm);
        }

        /// <summary>
        /// Wraps whatever CheckToken returns for the token URL parameter in a success reply under
        /// the key Token. ProcessCheckToken1 does the same for the all-lowercase path, so both
        /// spellings of the route behave alike.
        /// </summary>
        [Route("/api/v1/checkToken", "application/json")]
        public string ProcessCheckToken()
        {
            object result = RequestLogin.CheckToken(UrlParams["token"].ToString(), Config.Instance.Server);
            return JsonReply.GetSuccessReply(result, "Token");
        }

        [Route("/api/v1/checktoken", "application/json")]
        public string ProcessCheckToken1()
        {
            object result = RequestLogin.CheckToken(UrlParams["token"].ToString(), Config.Instance.Server);
            return JsonReply.GetSuccessReply(result, "Token");
        }

        /// <summary>
        /// Adds a remote task for the port id pid and the device list devs. Both are required, and
        /// a missing or unconvertible one returns the error reply prepared by the GetParam helpers.
        /// </summary>
        [Route("/api/v1/remotetask", "application/json", true, false)]
        public string AddRemoteRequest()
        {
            var req = new RequestRemoteRequester(Dm);
            try
            {
                if (!GetParamWithError("devs", out string devs, out string error)) { return error; }
                // devs may still hold encoded spaces, so each %20 is turned back into a space
                // before the list reaches AddRemoteTask.
                devs = devs.Replace("%20", " ");
                if (!GetParamExpectedWithError("pid", out int pId, out error)) { return error; }
                try
                {
                    string retResult = req.AddRemoteTask(pId, devs);
                    // AddRemoteTask reports failure with the strings -3, -2 and -1, each mapped to
                    // its own error reply. Any other string is returned to the client inside a
                    // success reply.
                    switch (retResult)
                    {
                        case "-3":
                            return JsonReply.GetBadRequestError(Route, "Task on this port already exist!");
                        case "-2":
                            return JsonReply.GetBadRequestError(Route, CommonResource.mPollerLaunchErr);
                        case "-1":
                            return JsonReply.GetInternalServerError(Route, "Error, when try add task!");
                    }
                    return JsonReply.GetSuccessReply(retResult);
                }
                catch (Exception ex)
                {
                    // Exceptions from the task call itself give an internal server error, while
                    // the outer catch turns failures in reading parameters into a bad request.
                    return GetInternalServerError("RequestRemoteRequest.AddRemoteTask", ex);
                }
            }
            catch (Exception ex)
            {
                Program.Logger.ToLogError("Bad Request", ex);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        /// <summary>
        /// Deletes the task tid and returns DeleteTask's result under the key Delete. Parameter
        /// errors and task errors are split into bad request and internal server error as in
        /// AddRemoteRequest.
        /// </summary>
        [Route("/api/v1/taskdelete", "application/json", true, false)]
        public string DeleteTask()
        {
            RequestRemoteRequester req = new RequestRemoteRequester(Dm);
            try
            {
                if (!GetParamExpectedWithError("tid", out int tId, out string error)) { return error; }
                try
                {
                    return JsonReply.GetSuccessReply(req.DeleteTask(tId), "Delete");
                }
                catch (Exception ex)
                {
                    return GetInternalServerError("RequestRemoteRequest.DeleteTask", ex);
                }
            }
            catch (Exception ex)
            {
                Program.Logger.ToLogError("Bad Request", ex);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        /// <summary>
        /// Calls StopTask for tid rather than any update, and returns its result under the key
        /// Stop.
        /// </summary>
        [Route("/api/v1/taskstop", "application/json", true, false)]
        public string UpdateTask()
        {
            RequestRemoteRequester req = new RequestRemoteRequester(Dm);
            try
            {
                if (!GetParamExpectedWithError("tid", out int tId, out string error)) { return error; }
                try
                {
                    return JsonReply.GetSuccessReply(req.StopTask(tId), "Stop");
                }
                catch (Exception ex)
                {
                    return GetInternalServerError("RequestRemoteRequest.StopTask", ex);
                }
            }
            catch (Exception ex)
            {
                Program.Logger.ToLogError("Bad Request", ex);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        [Route("/api/v1/getsapmaket", "text/plain", false, true)]
        public string GetSAPMaket()
        {
            return GetSAPMaketResult();
        }

        /// <summary>
        /// Returns a fixed success reply whose status is success and touches no other state.
        /// </summary>
        [Route("/api/v1/callbacktest", "application/json")]
        public string CallbackTest()
        {
            try
            {
                return JsonReply.GetSuccessReply("success", "status");
            }
            catch (Exception ex)
            {
                Program.Logger.ToLogError("POST CallbackTest bad request", ex);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        /// <summary>
        /// Expects a non-empty filter object and a param_value object holding a non-empty string
        /// param and a non-null value. The first failing check decides which error reply is
        /// returned, and only a body passing all of them reaches ConfigurationSetFidersParam.
        /// </summary>
        [Route("/api/v1/setfidersparam", "text/plain", false, true)]
        public string SetFidersParam()
        {
            var req = new RequestConfiguration(Dm);
            try
            {
                if (!BodyParams.TryGetValue("filter", out object filterObj) 
                    || !(filterObj is Dictionary<string, object> filter)
                    || filter?.Count == 0)
                {
                    return JsonReply.GetBadRequestError(Route, "Error in 'filter' object!");
                }
                if (!BodyParams.TryGetValue("param_value", out filterObj) || filterObj == null 
                    || !(filterObj is Dictionary<string, object> paramValue) || !paramValue.TryGetValue("param", out object paramObj) 
                    || !(paramObj is string param) || string.IsNullOrEmpty(param) || !paramValue.TryGetValue("value", out object value) 
                    || value == null)
                {
                    return JsonReply.GetBadRequestError(Route, "Error in 'param_value' object!");
                }
                return req.ConfigurationSetFidersParam(filter, param, value);
            }
            catch (Exception ex)
            {
                Program.Logger.ToLogError("Bad Request", ex);
                return JsonReply.GetBadRequestError(Route);
            }
        }        

        /// <summary>
        /// Returns one result per item of the body's data array, in input order, each echoing
        /// idfiders, dt and dr with a status. Status 0 means written; 1 means idfiders, dt or dr is
        /// missing, echoed as 0, empty and 0; 2 means the fider is not in t_fiders; 3 means dt does
        /// not match dd.MM.yyyy HH:mm:ss; 4 means a blocking rcode already exists; 5 means a failed
        /// SQL result or an exception while writing.
        /// </summary>
        [Route("/api/v1/setautoread", "text/plain", true, false)]
        public string SetAutoread()
        {            
            System.Globalization.CultureInfo cultureBackup = null;
            try
            {
                cultureBackup = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
                System.Globalization.CultureInfo culture = (System.Globalization.CultureInfo)cultureBackup.Clone();
                culture.NumberFormat.NumberDecimalSeparator = ".";
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;

                if (string.IsNullOrEmpty(Body))
                {
                    return JsonReply.GetBadRequestError(Route, "Incorrect request (body is null)!");
                }
                Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
                {
                    ContractResolver =
                        new LowercaseContractResolver(),
                    Formatting = Newtonsoft.Json.Formatting.Indented,
                    Converters = new List<Newtonsoft.Json.JsonConverter>() { new CaseOnlyConverter() }
                };
                dynamic obj = Newtonsoft.Json.JsonConvert.DeserializeObject(Body, settings);
                dynamic dataObj = obj["data"];
                if (dataObj == null)
                {
                    return JsonReply.GetBadRequestError(Route, "Incorrect request (data is null)!");
                }
                // Doubled braces are literal braces for string.Format, so {0} receives the
                // comma-joined item results; with no items, data is an empty array.
                const string retBegin = "\r\n{{\r\n    \"data\":     [\r\n{0}\r\n                ]\r\n}}";
                var idfidersArray = new List<string>();
                // The idfiders and dr values are integers, and status is one of the fixed digits,
                // so those are inserted without quotes; dt and error are inserted between quotes,
                // and only error is escaped.
                string retResultItemTpl = "\r\n{{\r\n    \"idfiders\": {0},\r\n    \"dt\": \"{1}\",\r\n    \"dr\": {2},\r\n    \"status\" : {3},\r\n    \"error\" : \"{4}\"\r\n}}";
                foreach (dynamic item in dataObj)
                {
                    // A missing idfiders, dt or dr marks only this item with status 1, and
                    // processing goes on with the next item.
                    if (item["idfiders"] == null || item["dt"] == null || item["dr"] == null)
                    {
                        idfidersArray.Add(string.Format(retResultItemTpl, 0, "", 0, "1", ""));
                        continue;
                    }
                    // A non-integer idfiders, dr or isFixed throws here, outside the per-item try.
                    // This ends the whole request with an internal server error instead of giving
                    // the item a status.
                    int idFid = int.Parse(item["idfiders"].ToString());
                    string dtS = item["dt"].ToString();
                    int drN = int.Parse(item["dr"].ToString());
                    // Values are written with Rcode.Manual unless isFixed is 1, which selects
                    // ManualFixed; the same code is passed on to RecalcProfile.
                    MainVar.Rcode rCodeVal = MainVar.Rcode.Manual;
                    if (item["isFixed"] != null && int.Parse(item["isFixed"].ToString()) == 1)
                    {
                        rCodeVal = MainVar.Rcode.ManualFixed;
                    }
                    if (!Dm.Exists($"select 1 from t_fiders where idfiders={idFid}"))
                    {
                        idfidersArray.Add(string.Format(retResultItemTpl, idFid, dtS, drN, "2", ""));
                        continue;
                    }
                    DateTime dtTmp;
                    // The exact pattern with InvariantCulture rejects, for example, a single-digit
                    // day or a missing seconds part, which gives status 3.
                    if (!DateTime.TryParseExact(dtS, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtTmp))
                    {
                        idfidersArray.Add(string.Format(retResultItemTpl, idFid, dtS, drN, "3", ""));
                        continue;
                    }
                    string rCode = Dm.GetStringNE(
                        $"select rcode from d_autoread where idfiders={idFid} and dr={drN} and dt={MainVar.DateToDateTimeFormat(dtTmp)}"
                    );
                    // If an existing d_autoread row for this fider, dr and moment has rcode 100 or
                    // 108, the item gets status 4 and nothing is written.
                    if (rCode == "100" || rCode == "108")
                    {
                        idfidersArray.Add(string.Format(retResultItemTpl, idFid, dtS, drN, "4", ""));
                        continue;
                    }                    
                    string status = "0";
                    string error = "";
                    try
                    {
                        var executedCommands = new List<string>();
                        // zn1 is required: a missing or unparsable value throws and is caught
                        // below as status 5. zn2 to zn4 are optional and are skipped silently when
                        // absent or not a number.
                        double a = Convert.ToDouble(item["zn1"].ToString());
                        // Each value becomes one AddToData call. The argument after 8 is 0 for zn1
                        // and 1, 2 or 3 for zn2, zn3 or zn4; all other arguments are the same for
                        // the four calls.
                        executedCommands.Add(
                            MainVar.MakeExecSQL("AddToData",
                            idFid + "," +
                            "'" + dtS + "'," +
                            a.ToString().Replace(",", ".") +
                            ",1, 1, " +
                            drN.ToString() + ", 8, 0, 255," + ((int)rCodeVal) + ",0")
                        );
                        // Заполняем тариф 2
                        if (item["zn2"] != null)
                        {
                            double b;
                            if (double.TryParse(item["zn2"].ToString(), out b))
                            {
                                executedCommands.Add(
                                    MainVar.MakeExecSQL("AddToData",
                                    idFid + "," +
                                    "'" + dtS + "'," +
                                    b.ToString().Replace(",", ".") +
                                    ",1, 1, " +
                                    drN.ToString() + ", 8, 1, 255," + ((int)rCodeVal) + ",0")
                                );
                            }
                        }
                        // Заполняем тариф 3
                        if (item["zn3"] != null)
                        {
                            double b;
                            if (double.TryParse(item["zn3"].ToString(), out b))
                            {
                                executedCommands.Add(
                                    MainVar.MakeExecSQL("AddToData",
                                    idFid + "," +
                                    "'" + dtS + "'," +
                                    b.ToString().Replace(",", ".") +
                                    ",1, 1, " +
                                    drN.ToString() + ", 8, 2, 255," + ((int)rCodeVal) + ",0")
                                );
                            }
                        }
                        // Заполняем тариф 4
                        if (item["zn4"] != null)
                        {
                            double b;
                            if (double.TryParse(item["zn4"].ToString(), out b))
                            {
                                executedCommands.Add(
                                    MainVar.MakeExecSQL("AddToData",
                                    idFid + "," +
                                    "'" + dtS + "'," +
                                    b.ToString().Replace(",", ".") +
                                    ",1, 1, " +
                                    drN.ToString() + ", 8, 3, 255," + ((int)rCodeVal) + ",0")
                                );
                            }
                        }
                        // Выполняем sql-запрос
                        foreach (var sql in executedCommands)
                        {
                            // Commands run in the order they were built. A result that is neither
                            // empty nor OK sets status 5 and skips the remaining commands, and
                            // commands already run are not undone here.
                            string result = Dm.GetStringNE(sql);
                            if (!string.IsNullOrEmpty(result) && result != "OK")
                            {
                                status = "5";
                                error = "Error execute SQL!";
                                Program.Logger.ToLogDebug($"Error execute SQL! {sql}");
                                break;
                            }
                        }
                        // При useCalc = 1 пересчитываем профиль
                        if (status == "0" && item["useCalc"] != null && int.Parse(item["useCalc"].ToString()) == 1)
                        {
                            // Runs only when every command succeeded and useCalc is 1. Only the
                            // zn1 value a is passed, and an exception here also ends as status 5.
                            RecalcProfile(Dm, idFid, drN, dtTmp, a, rCodeVal);
                        }
                    }
                    catch (Exception exi)
                    {
                        // JsonConvert.ToString quotes and escapes the message, and cutting the
                        // first and last characters leaves escaped text for the template's quotes.
                        // For example, bad "x" becomes bad \"x\".
                        status = "5";
                        string escapedMessage = Newtonsoft.Json.JsonConvert.ToString(exi.Message ?? "");
                        error = escapedMessage.Substring(1, escapedMessage.Length - 2);
                    }
                    idfidersArray.Add(string.Format(retResultItemTpl, idFid, dtS, drN, status, error));
                }                
                return string.Format(retBegin, string.Join(",", idfidersArray));
            }
            catch (Exception ex)
            {
                // Errors outside the per-item handling log the message and the raw body, then
                // return an internal server error. Item results already built are discarded.
                ApiLog.ToLogError(uInfo, "SetAutoread. Bad Request - {0}", ex.Message);
                ApiLog.ToLogError(uInfo, "Body - {0}", Body);
                return JsonReply.GetInternalServerError(Route);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = cultureBackup;
            }
        }

        /// <summary>
        /// Rebuilds data between the latest earlier midnight reading and dtEnd from the rise in the
        /// meter value. Each guard below that fails returns without writing anything.
        /// </summary>
        private void RecalcProfile(DM dm, int fid, int meterdr, DateTime dtEnd, double val, MainVar.Rcode rCode)
        {
            DateTime dtBeg;
            // Finds the latest reading of this fider and dr whose time is 00:00:00 and whose dt is
            // before dtEnd's date. With none there is no starting point, so nothing is
            // recalculated.
            object maxDt = dm.GetObject("SELECT max(dt) FROM d_autoread WHERE idfiders = {0} AND dr = {1} AND {3} = '00:00:00' AND dt < {2}", fid, meterdr, MainVar.DateToDateFormat(dtEnd), MainVar.DbDateToDbTimeStr("dt"));
            if (maxDt != null && !string.IsNullOrEmpty(maxDt.ToString()))
            {
                dtBeg = DateTime.Parse(maxDt.ToString());
            }
            else
            {
                return;
            }
            double prevMeterVal = dm.GetDoubleNE("SELECT zn1 FROM d_autoread WHERE idfiders = {0} AND dt = {1} AND dr = {2}", fid, MainVar.DateToDateFormat(dtBeg), meterdr);
            // A negative start value, or a new value below it, stops here. FillMeterData therefore
            // gets only a non-negative rise, e.g. 1250 - 1200 = 50.
            if (prevMeterVal < 0 || val < prevMeterVal) return;
            int idDev = dm.GetNumberNE("SELECT {0}fgetidschet({1}, {2}){3}",
                MainVar.FuncPrefix, 
                fid, 
                MainVar.StrToDateTimeFormatNoZone(dtBeg.ToString()), 
                MainVar.OraDual);
            // isChannel becomes -1 when the typefill of the first active fill linked to the fider
            // is above zero, and 0 otherwise.
            int isChannel = dm.GetNumberNE("select {1} typefill from t_fill f join t_fillfider ff on f.idfill=ff.idfill and idfiders={0} and isActive=1 {2}",
                fid, MainVar.PrefixTop(1), MainVar.SuffixLimit(1));
            if (isChannel > 0)
                isChannel = -1;
            else
                isChannel = 0;
            string isDifToSum = "-1";
            const int flagBounds = 3;
            var buildResult = Recalc.FillMeterData(dm, Convert.ToInt32(fid), idDev, meterdr, isChannel, isDifToSum, dtBeg, dtEnd, val - prevMeterVal, rCode, true, false, flagBounds);
            // FillMeterData returns a string on failure, which is only logged. Otherwise it
            // returns an ArrayList of SQL statements, which are joined with semicolons between
            // OraBegin and OraEnd and run as one command.
            if (buildResult is string)
            {
                Program.Logger.ToLogDebug($"Recalc result {buildResult}");
                return;
            }
            dm.ExecCommand(MainVar.OraBegin + string.Join(";", ((System.Collections.ArrayList)buildResult).Cast<string>().ToArray()) + MainVar.OraEnd);
            // Archive and PakazGr recalculation need a device, so they run only when idDev is
            // positive; CopyGrToGr30 runs in either case.
            if (idDev > 0)
            {
                // пересчитываем архив
                Recalc.RecalcArchiveData(dm, idDev, fid, meterdr, dtBeg, (int)rCode, null, false);
                Recalc.RecalcPakazGr(true, dm, idDev, fid, dtBeg);
            }
            dm.CopyGrToGr30(fid, dtBeg);
        }

        /// <summary>
        /// Keeps whether table veldavo_FidersParam exists in schema public in a static field, so
        /// the check reaches the database once for all instances. While Dm is null it answers false
        /// and stores nothing.
        /// </summary>
        public bool UseVeldavoParam
        {
            get
            {
                if ((!_useVeldavoParam.HasValue) && (Dm != null))
                {
                    _useVeldavoParam = Dm.IsTableExists("veldavo_FidersParam", "public");
                }
                return (_useVeldavoParam.HasValue) && (_useVeldavoParam.Value);
            }
        }

        /// <summary>
        /// Обработка запроса получения данных из БД
        /// </summary>  
        [Route("/api/v1/saprequest", "application/json", false, true)]
        public string SAPRequest()
        {            
            try
            {
                try
                {                
                    // Before each request, async tasks older than
                    // Config.Instance.TaskDurationInMin are cleared.
                    AsyncDataList.ClearOldTasks(Config.Instance.TaskDurationInMin);
                    var rs = new SAPRequest(Dm)
                    {
                        useVeldavoParam = UseVeldavoParam
                    };
                    object retObj = rs.GetData(Body, uInfo, out string error);
                    // GetData signals failure with null and an error text, which becomes a SAP
                    // error reply with code 500. Both error and success replies are logged through
                    // ResultToLog before they are returned.
                    if (retObj == null)
                    {
                        var retError = JsonReply.GetSAPError(500, error);
                        ResultToLog(retError);
                        return retError;
                    }
                    string ret = retObj.ToString();
                    ResultToLog(ret);
                    return ret;
                }
                catch (Exception ex)
                {
                    return GetInternalServerError("SAPRequest.GetData", ex);
                }
            }
            catch (Exception ex)
            {
                ApiLog.ToLogError(uInfo, "SAPRequest.GetData bad request", ex);
                return JsonReply.GetBadRequestError(Route);
            }
        }
    }
}
