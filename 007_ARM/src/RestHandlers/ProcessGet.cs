/*
 * Serves the REST API's GET endpoints, each marked with a Route attribute that pairs a path with a
 * response content type. Most endpoints follow one path: read and validate query parameters
 * through base-class helpers (GetParamWithError, GetParamExpectedWithError, UrlParams), have a
 * Request* helper build a SQL query or DataSet, run queries through the shared DM instance, and
 * return the DataSet as indented JSON wrapped by JsonReply. An outer try answers parameter-stage
 * exceptions with a logged bad-request reply, and an inner try turns query or helper exceptions
 * into an internal-server-error reply. The UseVeldavoParam flag is cached in a static field, so
 * every instance shares it, and the SAP request handler reads it.
 */
using System;
using System.Linq;
using ARM.Properties;
using System.Data;
using System.Net;
using System.Xml;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using System.Globalization;
using System.Data.Common;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace ARM.RestHandlers
{
    /// <summary>
    /// Endpoint container for GET requests; the base class supplies Dm, Token, UrlParams, Body,
    /// uInfo, Route and the parameter and error helpers used by every route here.
    /// </summary>
    class ProcessGet : ProcessHttpMethod
    {
        #region UseVeldavoParam

        /// <summary>
        /// Static cache for whether the feeder-parameter table exists: null means not yet
        /// determined, and it is shared by every ProcessGet instance for the life of the process.
        /// </summary>
        private static bool? _useVeldavoParam;

        /// <summary>
        /// Tells SAPRequest whether to use the extra feeder parameters; it reads false whenever the
        /// check has not yet run or found no table.
        /// </summary>
        public bool UseVeldavoParam
        {
            // The existence check runs on the first read made while Dm is non-null, and the result
            // is stored permanently. If Dm is null the cache stays null, so a later read with a
            // database can still perform the check.
            get
            {
                // Проверяем, есть ли в БД таблица параметров фидеров; если нет - эти параметры не запрашиваем
                if (_useVeldavoParam == null)
                    if (Dm != null) _useVeldavoParam = Dm.IsTableExists("veldavo_FidersParam", "public");

                // Collapses the three-state cache to a bool: null or false both give false, so an
                // unchecked state never enables the parameters.
                return _useVeldavoParam.HasValue && _useVeldavoParam.Value;
            }
        }

        #endregion

        /// <summary>
        /// Only forwards the listener context and data module to the base, which owns request
        /// parsing and the DM reference used by every handler.
        /// </summary>
        public ProcessGet(HttpListenerContext listener, DM dm) : base(listener, dm)
        { }

        /// <summary>
        /// Дерево объектов с панелью фильтрации для виртуального просмотра
        /// </summary>
        [Route("/api/v1/vviewtree", "application/json")]
        public string GetVViewTree()
        {
            // One error-text variable is reused by every parameter check in this method; its value
            // at return time is whatever the last failing helper left in it.
            string reqErrorMsg;
            #region Параметры запроса
            // sid is a required comma-separated list of integer identifiers. Each element is
            // trimmed and must parse as int; for example "3, 7" passes, while "3,a" or "3,,7" fail
            // and return the error text.
            string clidList;
            if (!GetParamWithError("sid", out clidList, out reqErrorMsg, true) ||
                clidList.Split(',').Any(s => { int num; return !int.TryParse(s.Trim(), out num); }))
                return reqErrorMsg;

            // etype is required and must be an integer; zero means "no element-type filter"
            // further down.
            int etype;
            if (!GetParamExpectedWithError("etype", out etype, out reqErrorMsg))
                return reqErrorMsg;
            #endregion

            // Looks up the logged-in user's info by the request token and asks it for the feeder
            // list allowed within the requested sid set. An empty or null result means no access
            // restriction is applied below.
            string allowedFiders = RequestLogin.SUserInfoDict[RequestLogin.GetUser(Token)].getAllowedFiders(Dm, clidList);

            // Two placeholders are filled with the type condition and the access condition; both
            // are always full boolean expressions, so the WHERE clause is valid even when neither
            // filter applies.
            var queryText = @"SELECT * FROM v_view_tree WHERE {0} AND {1}";
            // For etype = 5 this yields "etype in (0, 5)", so rows with etype 0 are always kept
            // alongside the requested type; etype = 0 yields the always-true "1 = 1".
            var whereEtype = etype != 0 ? "etype in (0, " + etype + ")" : "1 = 1";
            // On PostgreSQL a recursive CTE starts at the FIDER, CALCDATA and MANUNBAL nodes whose
            // objref is in the allowed list and climbs parentref links to the root. The result
            // keeps those nodes plus every ancestor, so the tree stays connected. On other
            // databases, every node that is not FIDER or CALCDATA is kept, and FIDER or CALCDATA
            // nodes are kept only when allowed. The allowed list is substituted here, before
            // ExecQry sees the text.
            var whereAllowed = string.IsNullOrEmpty(allowedFiders) ? "1 = 1" : string.Format(
                (Config.Instance.DB_TYPE == "PG" ? 
@"idnode in
(
	WITH RECURSIVE tree(parentref, idnode) as 
	(
		SELECT parentref, idnode FROM t_conftree WHERE  (typedenom = 'FIDER' OR typedenom = 'CALCDATA' OR typedenom = 'MANUNBAL') AND objref in ({0})
		UNION ALL
		SELECT t_conftree.parentref, t_conftree.idnode FROM t_conftree
		INNER JOIN tree ON tree.parentref = t_conftree.idnode
	)
SELECT idnode FROM tree
)" : "((typedenom != 'FIDER' AND typedenom != 'CALCDATA') OR ((typedenom = 'FIDER' OR TypeDenom = 'CALCDATA') AND objref in ({0})))"), allowedFiders);

            // Everything from query execution to serialization is guarded, so any exception
            // becomes a logged internal-server-error reply named after this method.
            try
            {
                DataSet ds = new DataSet();
                // queryText still contains {0} and {1}; the two where-clauses are passed as the
                // arguments that fill them, and the result goes into a table named v_View_Tree. A
                // false return from ExecQry is reported as a server error.
                if (!Dm.ExecQry(ds, "v_View_Tree", queryText, whereEtype, whereAllowed))
                    return GetInternalServerError("GetVViewTree");

                // The whole DataSet, including the table name, is serialized with Newtonsoft's
                // indented formatting and wrapped in the standard success envelope.
                return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
            }
            catch (Exception e)
            {
                return GetInternalServerError("GetVViewTree", e);
            }
        }


        /// <summary>
        /// Таблица с параметрами для каждого объекта панели фильтрации для виртуального просмотра
        /// </summary>
        [Route("/api/v1/tnodeparam", "application/json")]
        public string GetTNodeParam()
        {
            // Returns every row of t_nodeparam, narrowed to the user's permitted subtree only
            // under the conditions below.
            DataSet ds = new DataSet();
            string whereUseState = "";
            // The user record is keyed by the token's user; it supplies UzelList, the user's node
            // restriction.
            sUserInfo uI = RequestLogin.SUserInfoDict[RequestLogin.GetUser(Token)];

            // The restriction applies only on PostgreSQL because it relies on the nodetree2
            // database function; on other databases whereUseState stays empty and all rows are
            // returned.
            if (Config.Instance.DB_TYPE == "PG")
            {
                // An empty UzelList means no restriction. A list containing "0" is also treated as
                // unrestricted; any other list limits idNode to the nodes returned by nodetree2
                // for that list.
                if (!string.IsNullOrEmpty(uI.UzelList))
                {
                    if ((!MainVar.FindInList(uI.UzelList, "0")))
                        whereUseState = string.Format(" WHERE idNode in (select nodetree2('{0}',0)) ", uI.UzelList);
                    else
                        whereUseState = "";
                }
            }

            // whereUseState is either empty or a complete " WHERE ... " clause with surrounding
            // spaces, so the {0} slot always yields valid SQL. The ExecQry result is not checked,
            // so a failed query still serializes whatever the DataSet holds.
            Dm.ExecQry(ds, "param", @"SELECT * FROM t_nodeparam {0} ORDER BY idnode", whereUseState);
            // The DataSet is serialized as indented JSON inside the success envelope.
            return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
        }

        #region Методы для Графиков

        /// <summary>
        /// Электропотребление
        /// </summary>
        [Route("/api/v1/consumption", "application/json")]
        public string GetConsumption()
        {
            // query and ds are declared outside the try so the query built during parameter
            // parsing survives into the execution step after the catch.
            string query;
            DataSet ds;

            // Both parameter parsing and query construction sit inside this try, so an exception
            // thrown by RequestConsumption.GetQueryConsumption is reported as a bad request, not a
            // server error.
            try
            {
                #region Параметры запроса

                // Parameters are read in a fixed order and the first invalid or missing one ends
                // the request with its error text; later parameters are never examined.
                bool isdt;
                if (!GetParamExpectedWithError("isdt", out isdt, out var reqErrorMsg)) return reqErrorMsg;

                int pcons;
                if (!GetParamExpectedWithError("pcons", out pcons, out reqErrorMsg)) return reqErrorMsg;

                bool istech;
                if (!GetParamExpectedWithError("istech", out istech, out reqErrorMsg)) return reqErrorMsg;

                bool iscalcdate;
                if (!GetParamExpectedWithError("iscalcdate", out iscalcdate, out reqErrorMsg)) return reqErrorMsg;

                bool isautoread;
                if (!GetParamExpectedWithError("isautoread", out isautoread, out reqErrorMsg)) return reqErrorMsg;

                bool isregular;
                if (!GetParamExpectedWithError("isregular", out isregular, out reqErrorMsg)) return reqErrorMsg;

                bool iswithloss;
                if (!GetParamExpectedWithError("iswithloss", out iswithloss, out reqErrorMsg)) return reqErrorMsg;

                bool iswithoutloss;
                if (!GetParamExpectedWithError("iswithoutloss", out iswithoutloss, out reqErrorMsg)) return reqErrorMsg;

                TimeSpan time;
                // time is required and must parse as a TimeSpan; StrTimeExpected supplies the
                // expected-format hint placed in the error text.
                if (!GetParamWithError("time", out time, out reqErrorMsg, true, StrTimeExpected)) return reqErrorMsg;

                // fiders must be a comma list of integers. A literal "%20" left in the value is
                // turned into a space before splitting, so "12,%2015" becomes "12, 15" and passes
                // after trimming.
                string fiders;
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                // The stored value also gets the "%20" replacement, so the query builder receives
                // the same normalised text that was validated.
                fiders = fiders.Replace("%20", " ");

                // The start date is read with UrlParams.GetDt while the end date uses
                // UrlParams.Get; either failing produces the date-format error for that parameter
                // name.
                DateTime dtbeg;
                if (!UrlParams.GetDt("dtbeg", out dtbeg)) return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtend;
                if (!UrlParams.Get("dtend", out dtend)) return GetParamsErrorResult("dtend", true, StrDateExpected);

                // dr is read with the "expected" helper here (the other handlers use the required
                // variant), then validated as an integer list the same way as fiders.
                string dr;
                if (!GetParamExpectedWithError("dr", out dr, out reqErrorMsg) ||
                    dr.Replace("%20", " ").Split(',').Any(d => { int num; return !int.TryParse(d.Trim(), out num); }))
                    return reqErrorMsg;
                dr = dr.Replace("%20", " ");

                bool ismw;
                if (!GetParamExpectedWithError("ismw", out ismw, out reqErrorMsg)) return reqErrorMsg;

                #endregion

                // All fourteen parsed values go to the static query builder in its positional
                // order; the argument order must match that method's parameter list.
                query = RequestConsumption.GetQueryConsumption(isdt, pcons, istech, iscalcdate, isautoread, isregular,
                    iswithloss, iswithoutloss, time, fiders, dtbeg, dtend, dr, ismw);
            }
            catch (Exception e)
            {
                // Exceptions from parsing or query building are logged under "Bad Request" and
                // answered with a bad-request reply naming this route.
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }

            // An empty or null query skips execution entirely, so the reply is a serialized empty
            // DataSet rather than an error.
            ds = new DataSet();
            if (!string.IsNullOrEmpty(query) && !Dm.ExecQry(ds, "tblResult", query))
                return GetInternalServerError("GetConsumption");

            // A successful query leaves its rows in a table named tblResult inside the serialized
            // DataSet.
            return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
        }


        /// <summary>
        /// График электропотребления с дополнительным параметром - зона, отображение данных проходит аналогично методу Consumption().
        /// </summary>
        [Route("/api/v1/zonesconsumption", "application/json")]
        public string GetZonesConsumption()
        {
            // The outer try covers parameter parsing and answers with a bad request; the inner try
            // covers query building and execution and answers with an internal server error.
            try
            {
                #region Параметры запроса

                bool isdt;
                if (!GetParamExpectedWithError("isdt", out isdt, out var reqErrorMsg)) return reqErrorMsg;

                int pcons;
                if (!GetParamExpectedWithError("pcons", out pcons, out reqErrorMsg)) return reqErrorMsg;

                bool istech;
                if (!GetParamExpectedWithError("istech", out istech, out reqErrorMsg)) return reqErrorMsg;

                bool iscalcdate;
                if (!GetParamExpectedWithError("iscalcdate", out iscalcdate, out reqErrorMsg)) return reqErrorMsg;

                bool iswithloss;
                if (!GetParamExpectedWithError("iswithloss", out iswithloss, out reqErrorMsg)) return reqErrorMsg;

                bool iswithoutloss;
                if (!GetParamExpectedWithError("iswithoutloss", out iswithoutloss, out reqErrorMsg)) return reqErrorMsg;

                TimeSpan time;
                if (!GetParamWithError("time", out time, out reqErrorMsg, true, StrTimeExpected)) return reqErrorMsg;

                // Same feeder-list rule as elsewhere: after "%20" becomes a space, each
                // comma-separated element must trim to an integer.
                string fiders;
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                DateTime dtbeg;
                if (!UrlParams.GetDt("dtbeg", out dtbeg)) return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtend;
                if (!UrlParams.Get("dtend", out dtend)) return GetParamsErrorResult("dtend", true, StrDateExpected);

                // Unlike the plain consumption route, dr is read here as a required parameter.
                string dr;
                if (!GetParamWithError("dr", out dr, out reqErrorMsg, true) ||
                    dr.Replace("%20", " ").Split(',').Any(d => { int num; return !int.TryParse(d.Trim(), out num); }))
                    return reqErrorMsg;
                dr = dr.Replace("%20", " ");

                // The zone group arrives as the URL parameter zcons and is held in gcons.
                int gcons;
                if (!GetParamExpectedWithError("zcons", out gcons, out reqErrorMsg)) return reqErrorMsg;

                bool ismw;
                if (!GetParamExpectedWithError("ismw", out ismw, out reqErrorMsg)) return reqErrorMsg;

                #endregion

                try
                {
                    // The zones query builder takes iscalcdate before istech, the reverse of the
                    // consumption builder; positional arguments must follow this method's own
                    // signature.
                    DataSet ds = new DataSet();
                    // Получаем запрос
                    var query = RequestConsumption.GetZonesConsumption(isdt, pcons, iscalcdate, istech,
                        fiders, time, iswithloss, iswithoutloss, dtbeg, dtend, dr, gcons, ismw);

                    // As with plain consumption, an empty query returns an empty DataSet; results
                    // land in a table named tblZones.
                    if (!string.IsNullOrEmpty(query) && !Dm.ExecQry(ds, "tblZones", query))
                        return GetInternalServerError("RequestConsumption.GetZonesConsumption");
                    // Преобразуем запрос в JSON
                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
                }
                catch (Exception e)
                {
                    // Errors here are labelled with the query-builder name so the log points to
                    // the query stage, not the parameter stage.
                    return GetInternalServerError("RequestConsumption.GetZonesConsumption", e);
                }
            }
            catch (Exception e)
            {
                // Reached only from the parameter block, since the inner block catches its own
                // exceptions.
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        /// <summary>
        /// Список зон недели
        /// </summary>
        [Route("/api/v1/zones", "application/json")]
        public string GetZone()
        {
            // Returns the list of week zones for selection, with a synthetic first entry.
            DataSet ds = new DataSet();

            // The first SELECT adds a row with idstree -1, named from the resource string that
            // fills the '{0}' placeholder, ahead of all rows from sp_seasonw. A client therefore
            // always sees at least that one entry.
            if (!Dm.ExecQry(ds, "tblSeasonW", "SELECT -1 as idstree, '{0}' as name UNION ALL SELECT idstree, name FROM sp_seasonw", CommonResource.cDayWithoutBreak))
                return GetInternalServerError("GetZone");

            return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
        }

        /// <summary>
        /// Counts how many of the requested feeders have a CALC_DAY parameter whose value is not
        /// '1'.
        /// </summary>
        [Route("/api/v1/countfidersparam", "application/json")]
        public string GetFidersParamCalc()
        {
            // Unlike the other handlers, nothing here is wrapped in try/catch, so exceptions
            // propagate to the caller of the route.
            string reqErrorMsg;

            string fiders;
            // fiders is required and validated as a comma list of integers after the "%20"
            // replacement.
            if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                return reqErrorMsg;

            fiders = fiders.Replace("%20", " ");

            // The feeder list fills the IN (...) placeholder, and the scalar result is returned in
            // the success envelope under the key "count". For fiders "4,9" where only feeder 9 has
            // CALC_DAY = '0', the count is 1.
            return JsonReply.GetSuccessReply(Dm.GetNumber("SELECT count(*) FROM t_fidersparam WHERE paramname = 'CALC_DAY' AND val <> '1' AND idfiders in ({0})", fiders), "count");
        }

        #endregion

        #region Методы для Показаний

        /// <summary>
        /// Текущие показания
        /// </summary>
        [Route("/api/v1/meteragescurrent", "application/json")]
        public string GetCurrentMeterages()
        {
            // The meterage helper is created before the try and shared by the query call below; it
            // receives the same data module.
            RequestMeterage rm = new RequestMeterage(Dm);
            try
            {
                #region Параметры запроса

                string fiders;
                string reqErrorMsg;
                // fiders is required; each "%20" becomes a space, and every comma-separated part
                // must trim to an integer.
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                string dr;
                if (!GetParamWithError("dr", out dr, out reqErrorMsg, true) ||
                    dr.Replace("%20", " ").Split(',').Any(d => { int num; return !int.TryParse(d.Trim(), out num); }))
                    return reqErrorMsg;
                dr = dr.Replace("%20", " ");

                bool isregular;
                if (!GetParamExpectedWithError("isregular", out isregular, out reqErrorMsg)) return reqErrorMsg;

                bool ismw;
                if (!GetParamExpectedWithError("ismw", out ismw, out reqErrorMsg)) return reqErrorMsg;

                #endregion

                try
                {
                    // The helper returns a ready DataSet, and a null result is its failure signal,
                    // converted below into an internal-server-error reply.
                    DataSet ds = rm.GetCurrentMeterages(fiders, dr, isregular, ismw);

                    // A null DataSet produces a server error labelled with the helper method, so
                    // that case never reaches serialization.
                    if (ds == null)
                        return GetInternalServerError("RequestMeterage.GetCurrentMeterages");

                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestMeterage.GetCurrentMeterages", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }


        /// <summary>
        /// Показания за период
        /// </summary>
        [Route("/api/v1/meteragesperiod", "application/json")]
        public string GetPeriodMeterages()
        {
            // Period meterages use the same parse-then-query pattern, adding a date range and a
            // tariff list.
            RequestMeterage rm = new RequestMeterage(Dm);
            try
            {
                #region Параметры запроса

                string fiders;
                string reqErrorMsg;
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                DateTime dtbeg;
                if (!UrlParams.GetDt("dtbeg", out dtbeg)) return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtend;
                if (!UrlParams.Get("dtend", out dtend)) return GetParamsErrorResult("dtend", true, StrDateExpected);

                string dr;
                if (!GetParamWithError("dr", out dr, out reqErrorMsg, true) ||
                    dr.Replace("%20", " ").Split(',').Any(d => { int num; return !int.TryParse(d.Trim(), out num); }))
                    return reqErrorMsg;
                dr = dr.Replace("%20", " ");

                string tariff;
                // tariff is required and validated like fiders: after "%20" becomes a space, every
                // comma-separated part must be an integer.
                if (!GetParamWithError("tariff", out tariff, out reqErrorMsg, true) ||
                    tariff.Replace("%20", " ").Split(',').Any(t => { int num; return !int.TryParse(t.Trim(), out num); }))
                    return reqErrorMsg;
                tariff = tariff.Replace("%20", " ");

                bool isregular;
                if (!GetParamExpectedWithError("isregular", out isregular, out reqErrorMsg)) return reqErrorMsg;

                bool ismw;
                if (!GetParamExpectedWithError("ismw", out ismw, out reqErrorMsg)) return reqErrorMsg;

                #endregion

                try
                {
                    // A null DataSet from the helper is the failure signal, answered below with a
                    // server error.
                    DataSet ds = rm.GetPeriodMeterages(fiders, dr, tariff, dtbeg, dtend, isregular, ismw);

                    if (ds == null)
                        return GetInternalServerError("RequestMeterage.GetPeriodMeterages");

                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestMeterage.GetPeriodMeterages", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }


        /// <summary>
        /// Показания на начало суток
        /// </summary>
        [Route("/api/v1/meteragesdaybeg", "application/json")]
        public string GetOnDayBeginMeterages()
        {
            // Same parameter set as the period meterages except for tariff; the helper returns
            // readings at the start of each day in the range.
            RequestMeterage rm = new RequestMeterage(Dm);
            try
            {
                #region Параметры запроса

                string fiders;
                string reqErrorMsg;
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                DateTime dtbeg;
                if (!UrlParams.GetDt("dtbeg", out dtbeg)) return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtend;
                if (!UrlParams.Get("dtend", out dtend)) return GetParamsErrorResult("dtend", true, StrDateExpected);

                string dr;
                if (!GetParamWithError("dr", out dr, out reqErrorMsg, true) ||
                    dr.Replace("%20", " ").Split(',').Any(d => { int num; return !int.TryParse(d.Trim(), out num); }))
                    return reqErrorMsg;
                dr = dr.Replace("%20", " ");

                bool isregular;
                if (!GetParamExpectedWithError("isregular", out isregular, out reqErrorMsg)) return reqErrorMsg;

                bool ismw;
                if (!GetParamExpectedWithError("ismw", out ismw, out reqErrorMsg)) return reqErrorMsg;

                #endregion

                try
                {
                    // The start and end dates go to the helper together with the feeder and dr
                    // lists; a null result is treated as failure.
                    DataSet ds = rm.GetOnDayBeginMeterages(fiders, dr, dtbeg, dtend, isregular, ismw);

                    if (ds == null)
                        return GetInternalServerError("RequestMeterage.GetOnDayBeginMeterages");

                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestMeterage.GetOnDayBeginMeterages", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }


        /// <summary>
        /// Показания за период времени
        /// </summary>
        [Route("/api/v1/meteragestimeperiod", "application/json")]
        public string GetTimePeriodMeterages()
        {
            // Extends the period request with separate time-of-day values for the start and the
            // end.
            RequestMeterage rm = new RequestMeterage(Dm);
            try
            {
                #region Параметры запроса

                string fiders;
                string reqErrorMsg;
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',').Any(f => { int num1; return !int.TryParse(f.Trim(), out num1); }))
                    return reqErrorMsg;
                    fiders = fiders.Replace("%20", " ");

                DateTime dtbeg;
                if (!UrlParams.GetDt("dtbeg", out dtbeg)) return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                // tbeg and tend are required TimeSpan values, read in the order tbeg, then dtend,
                // then tend, so a missing dtend is reported before a missing tend.
                TimeSpan tbeg;
                if (!GetParamWithError("tbeg", out tbeg, out reqErrorMsg, true, StrTimeExpected))
                    return reqErrorMsg;

                DateTime dtend;
                if (!UrlParams.Get("dtend", out dtend)) return GetParamsErrorResult("dtend", true, StrDateExpected);

                TimeSpan tend;
                if (!GetParamWithError("tend", out tend, out reqErrorMsg, true, StrTimeExpected))
                    return reqErrorMsg;

                string dr;
                if (!GetParamWithError("dr", out dr, out reqErrorMsg, true) ||
                    dr.Replace("%20", " ").Split(',').Any(d => { int num2; return !int.TryParse(d.Trim(), out num2); }))
                    return reqErrorMsg;
                dr = dr.Replace("%20", " ");

                bool isregular;
                if (!GetParamExpectedWithError("isregular", out isregular, out reqErrorMsg)) return reqErrorMsg;

                bool ismw;
                if (!GetParamExpectedWithError("ismw", out ismw, out reqErrorMsg)) return reqErrorMsg;

                #endregion

                try
                {
                    // The helper receives each date with its own time-of-day; a null DataSet means
                    // failure.
                    DataSet ds = rm.GetTimePeriodMeterages(fiders, dr, dtbeg, tbeg, dtend, tend, isregular, ismw);

                    if (ds == null)
                        return GetInternalServerError("RequestMeterage.RequestMeterage");

                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestMeterage.RequestMeterage", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        #endregion

        #region Методы для почасовой ведомости

        /// <summary>
        /// Почасовая ведомость
        /// </summary>
        [Route("/api/v1/dailychart", "application/json")]
        public string GetDailyChart()
        {
			// The daily-chart helper builds query text only; execution happens here through Dm.
			RequestDailyChart rdc = new RequestDailyChart(Dm);
            try
            {
                #region Параметры запроса

                string fiders;
                string reqErrorMsg;
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',').Any(f => { int num3; return !int.TryParse(f.Trim(), out num3); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                string dr;
                if (!GetParamWithError("dr", out dr, out reqErrorMsg, true) ||
                    dr.Replace("%20", " ").Split(',').Any(d => { int num4; return !int.TryParse(d.Trim(), out num4); }))
                    return reqErrorMsg;
                dr = dr.Replace("%20", " ");

                int zone;
                if (!GetParamExpectedWithError("zone", out zone, out reqErrorMsg)) return reqErrorMsg;

                bool ismw;
                if (!GetParamExpectedWithError("ismw", out ismw, out reqErrorMsg)) return reqErrorMsg;

                TimeSpan time;
                if (!GetParamWithError("time", out time, out reqErrorMsg, true, StrTimeExpected)) return reqErrorMsg;

                DateTime dtbeg;
                if (!UrlParams.GetDt("dtbeg", out dtbeg)) return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtend;
                if (!UrlParams.Get("dtend", out dtend)) return GetParamsErrorResult("dtend", true, StrDateExpected);

                // stype is a required integer passed through to the query builder unchanged.
                int stype;
                if (!GetParamExpectedWithError("stype", out stype, out reqErrorMsg)) return reqErrorMsg;

                bool ism;
                if (!GetParamExpectedWithError("ism", out ism, out reqErrorMsg)) return reqErrorMsg;

                // is30min and is60min are separate required booleans; both go to the builder,
                // which decides how they combine.
                bool is30min;
                if (!GetParamExpectedWithError("is30min", out is30min, out reqErrorMsg)) return reqErrorMsg;

                bool is60min;
                if (!GetParamExpectedWithError("is60min", out is60min, out reqErrorMsg)) return reqErrorMsg;

                bool istech;
                if (!GetParamExpectedWithError("istech", out istech, out reqErrorMsg)) return reqErrorMsg;

                #endregion

                try
                {
                    // The result table name is kept in a variable because the integration check
                    // below reads the same table by name.
                    DataSet ds = new DataSet();
                    string resultTable = "tblResult";
                    // zone is passed as text, and all twelve arguments are positional.
                    string query = rdc.GetDailyChartQuery(fiders, dr, zone.ToString(), ismw, time, dtbeg, dtend, stype,
                        ism, is30min, is60min, istech);
                    // Исполняем параметризированный запрос
                    if (!Dm.ExecQry(ds, resultTable, query))
                        return GetInternalServerError("RequestDailyChart.GetDailyChartQuery");
                    // Проверка на то, что интегрирования совпадают
                    if (istech)
                    {
                        // With istech set, every returned row should share one grinterval value.
                        // DataTable.Compute gets the column maximum and minimum; on an empty table
                        // both come back as DBNull, their text is empty, and the check is skipped.
                        var maxIntegration = ds.Tables[resultTable].Compute("Max(grinterval)", string.Empty);
                        var minIntegration = ds.Tables[resultTable].Compute("Min(grinterval)", string.Empty);
                        int max;
                        // Both bounds must parse as integers for the check to apply; a non-numeric
                        // result for either one leaves the request successful.
                        if (int.TryParse(maxIntegration?.ToString(), out max))
                        {
                            int min;
                            // Unequal bounds, for example max 60 and min 30, mean mixed
                            // integration intervals, and the request is rejected with a
                            // bad-request reply carrying an explanatory message.
                            if (int.TryParse(minIntegration?.ToString(), out min) && max != min)
                            {
                                // The message is chosen by the character length of the raw fiders
                                // text: a one-character value such as "7" gets the "different
                                // ranges within this period" message, and a longer value such as
                                // "7,8" gets the "meters with different intervals" message.
                                string message = fiders.Length == 1
                                ? "During this period, there are different ranges of integration!"
                                : "Select meters at different intervals of integration!";
                                Program.Logger.ToLogError("Bad Request: {0}", message);
                                // The message is logged and also sent to the client inside the
                                // bad-request reply.
                                return JsonReply.GetBadRequestError(Route, message);
                            }
                        }
                    }
                    // Reached when istech is off or all intervals match; the table tblResult is
                    // serialized as usual.
                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestDailyChart.GetDailyChartQuery", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }


        /// <summary>
        /// Суточная ведомость (на следующие сутки)
        /// </summary>
        [Route("/api/v1/dailychartnext", "application/json")]
        public string GetNextDayDailyChart()
        {
			// The next-day chart takes neither zone nor the interval flags; the builder receives
			// the feeder and dr lists, stype, time, the date range and istech.
			RequestDailyChart rdc = new RequestDailyChart(Dm);
            try
            {
                #region Параметры запроса

                string fiders;
                string reqErrorMsg;
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                string dr;
                if (!GetParamWithError("dr", out dr, out reqErrorMsg, true) ||
                    dr.Replace("%20", " ").Split(',').Any(d => { int num; return !int.TryParse(d.Trim(), out num); }))
                    return reqErrorMsg;
                dr = dr.Replace("%20", " ");

                TimeSpan time;
                if (!GetParamWithError("time", out time, out reqErrorMsg, true, StrTimeExpected)) return reqErrorMsg;

                DateTime dtbeg;
                if (!UrlParams.GetDt("dtbeg", out dtbeg)) return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtend;
                if (!UrlParams.Get("dtend", out dtend)) return GetParamsErrorResult("dtend", true, StrDateExpected);

                int stype;
                if (!GetParamExpectedWithError("stype", out stype, out reqErrorMsg)) return reqErrorMsg;

                bool istech;
                if (!GetParamExpectedWithError("istech", out istech, out reqErrorMsg)) return reqErrorMsg;

                #endregion

                try
                {
                    DataSet ds = new DataSet();
                    // The builder returns the query text; its result is stored under the table
                    // name tblAutoread.
                    var query = rdc.GetDailyChartForNextDay(fiders, dr, stype, time, dtbeg, dtend, istech);

                    // A false return from ExecQry produces a server error labelled with the
                    // builder method.
                    if (!Dm.ExecQry(ds, "tblAutoread", query))
                        return GetInternalServerError("RequestDailyChart.GetDailyChartForNextDay");

                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestDailyChart.GetDailyChartForNextDay", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }


        /// <summary>
        /// Суточная ведомость 25-й час
        /// </summary>
        [Route("/api/v1/dailychart25h", "application/json")]
        public string Get25HDailyCahrt()
        {
			// The 25th-hour chart adds zone, ismw and is60min to the next-day parameters.
			RequestDailyChart rdc = new RequestDailyChart(Dm);
            try
            {
                #region Параметры запроса

                string fiders;
                string reqErrorMsg;
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                string dr;
                if (!GetParamWithError("dr", out dr, out reqErrorMsg, true) ||
                    dr.Replace("%20", " ").Split(',').Any(d => { int num; return !int.TryParse(d.Trim(), out num); }))
                    return reqErrorMsg;
                dr = dr.Replace("%20", " ");

                int zone;
                if (!GetParamExpectedWithError("zone", out zone, out reqErrorMsg)) return reqErrorMsg;

                bool ismw;
                if (!GetParamExpectedWithError("ismw", out ismw, out reqErrorMsg)) return reqErrorMsg;

                TimeSpan time;
                if (!GetParamWithError("time", out time, out reqErrorMsg, true, StrTimeExpected)) return reqErrorMsg;

                DateTime dtbeg;
                if (!UrlParams.GetDt("dtbeg", out dtbeg)) return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtend;
                if (!UrlParams.Get("dtend", out dtend)) return GetParamsErrorResult("dtend", true, StrDateExpected);

                int stype;
                if (!GetParamExpectedWithError("stype", out stype, out reqErrorMsg)) return reqErrorMsg;

                bool is60min;
                if (!GetParamExpectedWithError("is60min", out is60min, out reqErrorMsg)) return reqErrorMsg;

                bool istech;
                if (!GetParamExpectedWithError("istech", out istech, out reqErrorMsg)) return reqErrorMsg;

                #endregion

                // The DataSet is created before the inner try, but only the inner block fills it.
                DataSet ds = new DataSet();

                try
                {
                    // zone is converted to text for the builder; the argument order follows
                    // Get25HDailyChart's own signature, which differs from the daily-chart
                    // builder's.
                    var query = rdc.Get25HDailyChart(fiders, dr, istech, stype, time, dtbeg, dtend, is60min, ismw, zone.ToString());

                    if (!Dm.ExecQry(ds, "tblAutoread", query))
                        return GetInternalServerError("RequestDailyChart.Get25HDailyChart");

                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestDailyChart.Get25HDailyChart", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }


        #endregion

        #region Энергетически параметры

        /// <summary>
        /// Возврат параметров
        /// </summary>
        [Route("/api/v1/energyparams", "application/json")]
        public string GetEnergyParams()
        {
            // Energy parameters take a feeder list, a time, a date range and three integer
            // selectors, all required.
            try
            {
                string fiders;
                string reqErrorMsg;
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',')
                        .Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                TimeSpan time;
                if (!GetParamWithError("time", out time, out reqErrorMsg, true, StrTimeExpected))
                    return reqErrorMsg;

                DateTime dtbeg;
                if (!UrlParams.GetDt("dtbeg", out dtbeg)) return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtend;
                if (!UrlParams.Get("dtend", out dtend)) return GetParamsErrorResult("dtend", true, StrDateExpected);

                // etype, dtype and ptype are required integers forwarded to the static query
                // builder in the order ptype, dtype, etype.
                int etype;
                if (!GetParamExpectedWithError("etype", out etype, out reqErrorMsg)) return reqErrorMsg;

                int dtype;
                if (!GetParamExpectedWithError("dtype", out dtype, out reqErrorMsg)) return reqErrorMsg;

                int ptype;
                if (!GetParamExpectedWithError("ptype", out ptype, out reqErrorMsg)) return reqErrorMsg;

                DataSet ds = new DataSet();

                try
                {
                    // The static builder produces the query text; execution fills a table named
                    // d_quality.
                    var query = RequestEnergyParams.GetEnergyParamsQuery(fiders, ptype, dtype, etype, time, dtbeg, dtend);

                    // A false return from ExecQry becomes an internal-server-error reply with the
                    // fixed label given here.
                    if (!Dm.ExecQry(ds, "d_quality", query))
                        return GetInternalServerError("RequestDailyChart.Get25HDailyChart");

                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestDailyChart.Get25HDailyChart", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        #endregion

        #region Методы для журнала событий

        /// <summary>
        /// Журнал событий
        /// </summary>
        [Route("/api/v1/eventjournal", "application/json")]
        public string GetEventJournal()
        {
            // The event-journal helper owns both query building and execution and returns a
            // DataSet, or null on failure.
            RequestEventJournal rej = new RequestEventJournal(Dm);
            try
            {
                #region Параметры запроса

                string fiders;
                string reqErrorMsg;
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                // type is a required integer that selects the journal category in the helper.
                int type;
                if (!GetParamExpectedWithError("type", out type, out reqErrorMsg)) return reqErrorMsg;

                DateTime dtbeg;
                if (!UrlParams.GetDt("dtbeg", out dtbeg)) return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtend;
                if (!UrlParams.Get("dtend", out dtend)) return GetParamsErrorResult("dtend", true, StrDateExpected);

                #endregion

                try
                {
                    // The feeder list, type and date range are passed on; a null DataSet is
                    // converted into a server error below.
                    DataSet ds = rej.GetEventJournalData(fiders, type, dtbeg, dtend);

                    if (ds == null)
                        return GetInternalServerError("RequestEventJournal.GetEventJournalData");

                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestEventJournal.GetEventJournalData", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        #endregion

        #region Метод для отрисовки векторной диаграммы
        /// <remarks> Отрисовка векторной диаграммы </remarks>
        /// <response code="200">Картинка с отрисованной векторной диаграммой</response>
        [Route("/api/v1/vectordiagram", "image/png")]
        public object GetVectorDiagram()
        {
            // Returns the drawing result directly instead of a JSON envelope, which is why the
            // method returns object. Error paths still return the string replies.
            RequestVectorDiagram vectorDiagram = new RequestVectorDiagram(Dm);
            try
            {
                #region Параметры запроса
                string fiders;
                string reqErrorMsg;
                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) ||
                    fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                bool iskoefgraf;
                if (!GetParamExpectedWithError("iskoefgraf", out iskoefgraf, out reqErrorMsg)) return reqErrorMsg;

                // dt is optional: a missing or unparsable value becomes DateTime.MinValue, which
                // is passed to the drawing call as is.
                DateTime dt = UrlParams.Get("dt", DateTime.MinValue);

                #endregion

                try
                {
                    // The drawing object from the helper is handed back as the route result; an
                    // exception here becomes a server-error string.
                    return vectorDiagram.DrawVectorDiagram(fiders, iskoefgraf, dt);
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestVectorDiagram.DrawVectorDiagram", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }
        #endregion

        #region Методы для просмотра векторной диаграммы
        /// <remarks> Список дат векторных диаграмм </remarks>
        /// <response code="200">Информация по запросу view_common_correction_vectordiagram для передачи в программу по защите/просмотру векторных диаграмм</response>
        [Route("/api/v1/datesvd", "application/json")]
        public string GetPossibleDatesForVectorDiagram()
        {
            // Lists the dates for which a vector diagram is available for one feeder within a date
            // range.
            RequestVectorDiagram vectorDiagram = new RequestVectorDiagram(Dm);
            try
            {
                #region Параметры запроса
                int idfiders;
                string reqErrorMsg;
                // Here fiders must be a single integer, not a list, and the value -1 is refused in
                // addition to parse failures.
                if (!GetParamExpectedWithError("fiders", out idfiders, out reqErrorMsg) || idfiders == -1)
                    return reqErrorMsg;

                DateTime dtbeg;
                if (!UrlParams.GetDt("dtbeg", out dtbeg)) return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtend;
                if (!UrlParams.Get("dtend", out dtend)) return GetParamsErrorResult("dtend", true, StrDateExpected);

                #endregion

                try
                {
                    // The single feeder id is turned back into text for the helper; a null DataSet
                    // means failure.
                    DataSet ds = vectorDiagram.GetPossibleDates(idfiders.ToString(), dtbeg, dtend);

                    if (ds == null)
                        return GetInternalServerError("RequestVectorDiagram.GetPossibleDates");

                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(ds, Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestVectorDiagram.GetPossibleDates", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }
        #endregion

        #region Методы для удаленного сбора данных
        /// <remarks> Список счетчиков для удаленного заказа по группам/портам </remarks>
        /// <response code="200">Успешное получение</response>
        [Route("/api/v1/matters", "application/json")]
        public string GetMattersForRemoteRequest()
        {
            // Returns meters for remote data collection, grouped by the requested ports.
            RequestRemoteRequester remote = new RequestRemoteRequester(Dm);
            try
            {
                #region Параметры запроса
                string ports;
                string reqErrorMsg;

                // ports is required, with a custom hint in the error text; each comma-separated
                // element, after "%20" becomes a space and after trimming, must be an integer.
                if (!GetParamWithError("ports", out ports, out reqErrorMsg, true, "List of Integers, separated with comma")
                    || ports.Replace("%20", " ").Split(',').Any(p => { int num; return !int.TryParse(p.Trim(), out num); }))
                    return reqErrorMsg;

                // The already-validated text is parsed again into integers; Convert.ToInt32 cannot
                // fail here because TryParse succeeded on the same trimmed parts.
                List<int> alPorts = ports.Replace("%20", " ").Split(',').Select(p => Convert.ToInt32(p.Trim())).ToList();

                // A list made only of -1 values means "no port filter" and is replaced by an empty
                // list. "-1" or "-1,-1" become empty, while "-1,3" is kept as [-1, 3].
                if (alPorts.All(p => p == -1))
                    alPorts = new List<int>(); // чтобы запрос не молил

                #endregion

                try
                {
                    // The helper's result object is serialized directly as indented JSON inside
                    // the success envelope.
                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(remote.GetMettersByGroup(alPorts), Formatting.Indented)); ;
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestRemoteRequester.RequestRemoteRequester", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        /// <remarks> Получение логов удаленного заказа </remarks>
        /// <response code="200">Успешное получение списка по определенному session_id </response>
        [Route("/api/v1/requestlogs", "application/json")]
        public string GetRemoteRequestLogs()
        {
            // Fetches remote-collection log entries newer than a given moment for one process id.
            RequestRemoteRequester remote = new RequestRemoteRequester(Dm);
            try
            {
                string reqErrorMsg;

                int pId;
                // pid is a required integer identifying whose logs to read.
                if (!GetParamExpectedWithError("pid", out pId, out reqErrorMsg))
                    return reqErrorMsg;

                DateTime dtLast;
                // dtlast is required; the helper receives it first and the pid second.
                if (!UrlParams.GetDt("dtlast", out dtLast)) return GetParamsErrorResult("dtlast", true, StrDateExpected);

                try
                {
                    // Whatever ReadNewLogs returns is serialized as indented JSON; an exception in
                    // it becomes a server error.
                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(remote.ReadNewLogs(dtLast , pId), Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestRemoteRequester.ReadNewLogs", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        /// <remarks> Получение статуса задачи </remarks>
        /// <response code="200">Успешное получение состояния </response>
        [Route("/api/v1/taskinfo", "application/json")]
        public string TaskInfo()
        {
            // Reports the state of one remote-collection task identified by tid.
            RequestRemoteRequester remote = new RequestRemoteRequester(Dm);
            try
            {
                string reqErrorMsg;

                int tId;
                if (!GetParamExpectedWithError("tid", out tId, out reqErrorMsg))
                    return reqErrorMsg;

                try
                {
                    // The task id goes to the helper, and its result object is serialized as
                    // indented JSON.
                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(remote.TaskInfo(tId), Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestRemoteRequester.TaskInfo", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        /// <remarks> Получение статуса процедур СОТИО </remarks>
        /// <response code="200">Успешное получение состояния </response>
        [Route("/api/v1/monitoring", "application/json")]
        public string MonitoringInfo()
        {
            // Takes no parameters, so there is no bad-request branch; any exception is a server
            // error.
            RequestAnalysis remote = new RequestAnalysis(Dm);
            try
            {
                // The monitoring result object from the analysis helper is serialized as indented
                // JSON.
                return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(remote.MonitoringInfo(), Formatting.Indented));
            }
            catch (Exception e)
            {
                return GetInternalServerError("RequestAnalysis.MonitoringInfo", e);
            }
        }
        #endregion
        
        #region Анализ данных

        /// <remarks> Данные 30 минутных графиков </remarks>
        /// <response code="200">Успешное получение данных </response>
        [Route("/api/v1/data30gr", "application/json")]
        public string DataAnalysisGr30Info()
        {
            // Returns 30-minute chart data for analysis over a feeder list, one dr value and a
            // date range.
            RequestAnalysis remote = new RequestAnalysis(Dm);
            try
            {
                #region Параметры запроса
                string fiders;
                string reqErrorMsg;

                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true) 
                    ||fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                // Here dr is a single integer, not a comma list as in the chart and meterage
                // routes.
                int dr;
                if (!GetParamExpectedWithError("dr", out dr, out reqErrorMsg)) 
                    return reqErrorMsg;

                // The start date is read from dtstart, and a missing or invalid value produces the
                // date-format error reply.
                DateTime dtStart;
                if (!UrlParams.GetDt("dtstart", out dtStart)) 
                    return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtEnd;
                if (!UrlParams.Get("dtend", out dtEnd)) 
                    return GetParamsErrorResult("dtend", true, StrDateExpected);
                #endregion

                try
                {
                    // The helper's result object is serialized as indented JSON; exceptions become
                    // server errors labelled with its name.
                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(remote.DataAnalysisGr30Info(fiders, dr, dtStart, dtEnd), Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestAnalysis.DataAnalysisGr30Info", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        /// <remarks> Результаты анализа данных для страницы СОТИО на WEB-ресурсе </remarks>
        /// <response code="200">Успешное получение данных </response>
        [Route("/api/v1/analysisAutoread", "application/json")]
        public string DataAnalysisAutoread()
        {
            // Takes the same parameters as the 30-minute analysis route but returns
            // automatic-reading analysis results.
            RequestAnalysis remote = new RequestAnalysis(Dm);
            try
            {
                #region Параметры запроса
                string fiders;
                string reqErrorMsg;

                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true)
                    || fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                int dr;
                if (!GetParamExpectedWithError("dr", out dr, out reqErrorMsg))
                    return reqErrorMsg;

                DateTime dtStart;
                if (!UrlParams.GetDt("dtstart", out dtStart))
                    return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtEnd;
                if (!UrlParams.Get("dtend", out dtEnd))
                    return GetParamsErrorResult("dtend", true, StrDateExpected);
                #endregion

                try
                {
                    // Serializes the helper result as indented JSON inside the success envelope.
                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(remote.DataAnalysisAutoread(fiders, dr, dtStart, dtEnd), Formatting.Indented));
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestAnalysis.DataAnalysisAutoread", e);
                }
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        /// <remarks> Последнее показание фидера </remarks>
        /// <response code="200">Успешное получение данных </response>
        [Route("/api/v1/analysisLastAutoread", "application/json")]
        public string DataAnalysisLastAutoread()
        {
            // Returns the last reading per feeder within the date range; there is no dr parameter.
            RequestAnalysis remote = new RequestAnalysis(Dm);
            try
            {
                #region Параметры запроса
                string fiders;
                string reqErrorMsg;

                if (!GetParamWithError("fiders", out fiders, out reqErrorMsg, true)
                    || fiders.Replace("%20", " ").Split(',').Any(f => { int num; return !int.TryParse(f.Trim(), out num); }))
                    return reqErrorMsg;
                fiders = fiders.Replace("%20", " ");

                DateTime dtStart;
                if (!UrlParams.GetDt("dtstart", out dtStart))
                    return GetParamsErrorResult("dtbeg", true, StrDateExpected);

                DateTime dtEnd;
                if (!UrlParams.Get("dtend", out dtEnd))
                    return GetParamsErrorResult("dtend", true, StrDateExpected);
                #endregion

                try
                {
                    // The feeder list and both dates go to the helper, and its result is
                    // serialized as indented JSON.
                    return JsonReply.GetSuccessReply(JsonConvert.SerializeObject(remote.DataAnalysisLastAutoread(fiders, dtStart, dtEnd), Formatting.Indented));

                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestAnalysis.DataAnalysisLastAutoread", e);
                }
            }
            catch (Exception e)
            {
                // This bad-request path logs through ApiLog with the request's user info instead
                // of the program logger.
                ApiLog.ToLogError(uInfo, "Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }
        #endregion

        #region Методы для SAP выборки

        #region SAPMaket

        /// <summary>
        /// All the work is delegated to the base-class GetSAPMaketResult; this method only binds
        /// the route to it.
        /// </summary>
        [Route("/api/v1/getsapmaket", "text/plain", false, true)]
        public string GetSAPMaket()
        {
            // The base helper's text is returned unchanged.
            return GetSAPMaketResult();
        }
        #endregion

        #region Методы для 31933

        /// <summary>
        /// Returns EIC codes from the configuration helper, optionally for a given date.
        /// </summary>
        [Route("/api/v1/geteiccodes", "text/plain", false, true)]
        public string GetEICCodes()
        {
            RequestConfiguration remote = new RequestConfiguration(Dm);
            try
            {
                #region Параметры запроса

                // dt is optional: when it is missing or unparsable the helper gets
                // DateTime.MinValue, so the request never fails on this parameter.
                DateTime dt;
                if (!UrlParams.GetDt("dt", out dt))
                    dt = DateTime.MinValue;
                #endregion

                try
                {
                    // The helper result is serialized and wrapped before logging, so the log
                    // records exactly the text sent back.
                    string answer = JsonReply.GetSuccessReply(JsonConvert.SerializeObject(remote.ConfigurationGetEICCodes(dt), Formatting.Indented));

                    // The reply text is written to the result log before it is returned.
                    ResultToLog(answer);

                    return answer;
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestConfiguration.ConfigurationGetEICCodes", e);
                }
            }
            catch (Exception e)
            {
                // Parameter-stage exceptions are logged with the request's user info through
                // ApiLog.
                ApiLog.ToLogError(uInfo, "Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        #endregion

        #region Методы для 31551

        /// <summary>
        /// Mirrors the EIC-code route but returns feeders that have no EIC code.
        /// </summary>
        [Route("/api/v1/getfiderswithouteiccodes", "text/plain", false, true)]
        public string GetFidersWithoutEICCodes()
        {
            RequestConfiguration remote = new RequestConfiguration(Dm);
            try
            {
                #region Параметры запроса

                // A missing or invalid dt falls back to DateTime.MinValue, as in the EIC-code
                // route.
                DateTime dt;
                if (!UrlParams.GetDt("dt", out dt))
                    dt = DateTime.MinValue;
                #endregion

                try
                {
                    // The reply is built first so the same text can be logged and returned.
                    var answer = JsonReply.GetSuccessReply(JsonConvert.SerializeObject(remote.ConfigurationGetFidersWithoutEICCodes(dt), Formatting.Indented));

                    ResultToLog(answer);

                    return answer;
                }
                catch (Exception e)
                {
                    return GetInternalServerError("RequestConfiguration.GetFidersWithoutEICCodes", e);
                }
            }
            catch (Exception e)
            {
                ApiLog.ToLogError(uInfo, "Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        #endregion

        #region Методы для 17138

        /// <summary>
        /// Runs a SAP data request whose parameters come from the request body, not from URL
        /// parameters.
        /// </summary>
        [Route("/api/v1/saprequest", "application/json", false, true)]
        public string SAPRequest()
        {
            try
            {
                try
                {
                    // Async tasks older than the configured number of minutes are cleared before
                    // each new request, so stale entries are pruned on every call to this route.
                    AsyncDataList.ClearOldTasks(Config.Instance.TaskDurationInMin);
                    string errMsg;
                    var sr = new SAPRequest(Dm);
                    // The cached table-existence flag must be set before GetData runs so the
                    // request can decide whether to include feeder parameters.
                    sr.useVeldavoParam = UseVeldavoParam;
                    // GetData receives the raw body and the caller's user info. A null result
                    // signals failure, and errMsg then holds the reason.
                    object result = sr.GetData(Body, uInfo, out errMsg);

                    // On failure the reply is built by the SAP error formatter with code 500 and
                    // the helper's message.
                    if (result == null)
                    {
                        // The SAP error reply is logged and returned just like a success, so both
                        // outcomes appear in the result log.
                        string answer = JsonReply.GetSAPError(500, errMsg);

                        ResultToLog(answer);

                        return answer;
                    }

                    // A non-null result is returned as its ToString text without the JsonReply
                    // envelope, so GetData's output format is what the client sees.
                    var res = result.ToString();

                    ResultToLog(res);

                    return res;
                }
                catch (Exception e)
                {
                    // Exceptions from clearing tasks or from GetData become a server error
                    // labelled SAPRequest.GetData.
                    return GetInternalServerError("SAPRequest.GetData", e);
                }
            }

            catch (Exception e)
            {
                // The outer catch logs through ApiLog with user info under its own label.
                ApiLog.ToLogError(uInfo, "SAPRequest.GetData bad request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }

        #endregion
        #endregion

        #region Методы для WebAPI

        /// <summary>
        /// Runs a SQL layout, chosen by id or by file name, for feeders or EIC codes, dr values and
        /// a date range, and returns the result as JSON, XML or CSV.
        /// </summary>
        [Route("/api/v1/getsqlmaket", "text/plain", true)]
        public string GetSQLMaket()
        { 
            // The layout helper performs both the template and the file variants chosen below.
            RequestMaket maket = new RequestMaket(Dm);
            try
            {
                // Without parsed URL parameters nothing can be read, so the request is rejected
                // immediately.
                if (UrlParams == null)
                    return JsonReply.GetBadRequestError(Route);

                #region Параметры запроса

                // maket and filename are each optional, but at least one must be present; when
                // both are given, maket takes priority through isMaketId.
                string maketGarantId = UrlParams.Get("maket", (string) null);
                string fileName = UrlParams.Get("filename", (string) null);

                // fiders defaults to an empty string, so the split below always has a string to
                // work on and yields an empty list when nothing is given.
                string fiders = UrlParams.Get("fiders", string.Empty);
                string eic = UrlParams.Get("eic", (string) null);
                string dr = UrlParams.Get("dr", (string) null);
                string dtStart = UrlParams.Get("dtstart", (string) null);
                string dtEnd = UrlParams.Get("dtend", (string) null);
                // type is compared in lower case, so "JSON", "Xml" and "csv" are all recognised.
                string type = UrlParams.Get("type", string.Empty).ToLower();

                // Having neither a layout id nor a file name is rejected, and the error names the
                // maket parameter.
                if (string.IsNullOrEmpty(maketGarantId) && string.IsNullOrEmpty(fileName))
                    return GetParamsErrorResult("maket", UrlParams.GetStr("maket"));

                // Each non-empty comma-separated fider entry must parse as an integer. Empty
                // entries are dropped first, so "3,,5" is accepted as [3, 5].
                if (!string.IsNullOrEmpty(fiders))
                {
                    if (fiders.SplitRemoveEmpty(",").Any(f => { int num; return !int.TryParse(f, out num); }))
                        return GetParamsErrorResult("fiders", fiders);
                }

                // This runs after validation; an empty fiders string gives an empty list.
                List<int> alFiders = fiders.SplitRemoveEmpty(",").Select(f => Convert.ToInt32(f)).ToList();
                // When eic is absent, alEICs stays null rather than an empty list, and the layout
                // helpers receive that null.
                List<string> alEICs = eic?.SplitRemoveEmpty(",").ToList();

                // If either list parameter was supplied, at least one usable entry is required.
                // For example eic="," with no fiders gives two empty lists and is rejected.
                if (!string.IsNullOrEmpty(fiders) || !string.IsNullOrEmpty(eic))
                {
                    if (alFiders.Count == 0 && alEICs.Count == 0)
                        return GetParamsErrorResult("fiders", fiders);
                }

                // Each non-empty dr entry must be an integer; empty entries are dropped as for
                // fiders.
                if (!string.IsNullOrEmpty(dr))
                {
                    if (dr.SplitRemoveEmpty(",").Any(d => { int num; return !int.TryParse(d, out num); }))
                        return GetParamsErrorResult("dr", dr);
                }

                // The validated dr entries are converted to integers for the helper.
                List<int> alDrs = dr.SplitRemoveEmpty(",").Select(d => Convert.ToInt32(d)).ToList();

                // Both dates must match the MainVar.cDT pattern exactly, parsed with the current
                // culture because the provider is null; any mismatch returns an error naming the
                // parameter and the raw value.
                DateTime startTime;
                if (!DateTime.TryParseExact(dtStart, MainVar.cDT, null, DateTimeStyles.None, out startTime))
                    return GetParamsErrorResult("dtstart", dtStart);

                DateTime endTime;
                if (!DateTime.TryParseExact(dtEnd, MainVar.cDT, null, DateTimeStyles.None, out endTime))
                    return GetParamsErrorResult("dtend", dtEnd);

                ResultType resultType;
                // Maps the lower-cased type to a ResultType.
                switch (type)
                {
                    case "json":
                        resultType = ResultType.Json;
                        break;
                    case "xml":
                        resultType = ResultType.Xml;
                        break;
                    case "csv":
                        resultType = ResultType.CSV;
                        break;
                    // An unknown or empty type is not an error: it is logged at debug level and
                    // the result falls back to JSON.
                    default:
                        Program.Logger.ToLogDebug("Error in parameter '{0}', value = '{1}'. Result type set to 'json'", "type", type);
                        resultType = ResultType.Json;
                        break;
                }

                // True means the layout is looked up by id through the template method; otherwise
                // the file method is used with fileName.
                bool isMaketId = !string.IsNullOrEmpty(maketGarantId);
                // Logs every resolved input; null lists print as empty, and each EIC code is
                // passed through Qt before joining.
                Program.Logger.ToLogDebug("{0}: {1}; Fider ids: {2}; EICCodes: {3}; Drs: {4}; DtStart: {5}; DtEnd: {6}; ResultType: {7}",
                    isMaketId ? "MaketId" : "FileName", isMaketId ? maketGarantId : fileName,
                    string.Join(", ", alFiders ?? new List<int>()),
                    string.Join(", ", alEICs?.Select(e => e.Qt()) ?? new List<string>()),
                    string.Join(", ", alDrs ?? new List<int>()),
                    startTime.ToString(MainVar.cDT),
                    endTime.ToString(MainVar.cDT),
                    resultType);

                #endregion

                try
                {
                    // Both helpers take the same list, date and format arguments and differ only
                    // in how the layout is located. Their text is returned without a JsonReply
                    // envelope.
                    var answer = isMaketId
                    ? maket.MaketGetSQLFromTemplate(maketGarantId, alFiders, alEICs, alDrs, startTime, endTime, resultType)
                    : maket.MaketGetSQLFromFile(fileName, alFiders, alEICs, alDrs, startTime, endTime, resultType);

                    ResultToLog(answer);

                    return answer;
                }
                catch (Exception e)
                {
                    // The error label names whichever helper was chosen, so the log shows which
                    // path failed.
                    return GetInternalServerError(isMaketId ? "MaketGetSQLFromTemplate" : "MaketGetSQLFromFile", e);
                }
            }
            catch (Exception e)
            {
                // Parameter-stage exceptions are logged with user info through ApiLog.
                ApiLog.ToLogError(uInfo, "Bad Request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }
        #endregion

        #region Db service - ALTER
        /// <summary>
        /// Fixed reply that lets a caller confirm this endpoint can be reached; it touches neither
        /// the database nor any parameters.
        /// </summary>
        [Route("/api/v1/callbacktest", "application/json", false)]
        public string CallbackTest()
        {
            try
            {
                // The reply carries "success" under the key "status".
                return JsonReply.GetSuccessReply("success", "status");
            }
            catch (Exception e)
            {
                Program.Logger.ToLogError("GET CallbackTest bad request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }
        /// <summary>
        /// Health check: reads the database's current time and echoes the configured host and
        /// database name in one row.
        /// </summary>
        [Route("/api/v1/ping", "application/json", false, true)]
        public string Ping()
        {
            try
            {
                // The reader is declared outside the inner try so the conversion step can use it
                // after the query succeeds.
                IDataReader rdr = null;
                try
                {
                    // SOTIO-15177
                    string dttoday = "select now()::timestamp without time zone as dt";
                    // The timestamp expression depends on DB_TYPE: "MS" uses GETDATE(), and any
                    // other value keeps the PostgreSQL now() cast to timestamp without time zone.
                    if (Config.Instance.DB_TYPE == "MS")
                        dttoday = "select GETDATE() as dt";
                    string dbname = Config.Instance.DataBase; 
                    string host = Config.Instance.Server; 
                    // Host and database name are added as quoted literal columns, so the single
                    // returned row has dt, host and dbname.
                    rdr = Dm.Select(dttoday + ", '" + host + "' as host, '" + dbname + "' as dbname");
                }
                catch (Exception e)
                {
                    // A database failure is rethrown with a "SQL error: " prefix on its message,
                    // and the outer catch turns it into a logged bad-request reply.
                    throw new Exception("SQL error: "+e.Message);
                }
                // The open reader is converted to JSON by the shared SAPRequest helper, with
                // "ping" and "-" passed as its extra arguments.
                return ARM.RestHandlers.SAPRequest.dataToJson(rdr, "ping", "-");
            }
            catch (Exception e)
            {
                // Every failure in this method, including the rethrown SQL error, ends up here and
                // is logged under its own label.
                Program.Logger.ToLogError("GET Ping bad request", e);
                return JsonReply.GetBadRequestError(Route);
            }
        }
        #endregion

    }
}
