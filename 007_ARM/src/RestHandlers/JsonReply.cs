/*
 * Builds the JSON text of HTTP reply bodies: success data, a login token, error lists, SAP-style
 * errors and a feeder-parameter result. The static Response field is shared by all callers. When
 * it is set, the error builders write the HTTP status code, and the error and feeder builders set
 * the JSON content type. It must therefore point at the current response before such a call; when
 * it is null, only the text is returned.
 */
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ARM.RestHandlers
{
    public class JsonReply
    {
        public static HttpListenerResponse Response;

        /// <summary>
        /// objs must be the text of a JSON object, or JObject.Parse throws; for example, {"a":1}
        /// becomes {"data":{"a":1}}.
        /// </summary>
        public static string GetSuccessReply(string objs)
        {
            var jObj = new JObject();
            jObj.Add(new JProperty("data", JObject.Parse(objs)));

            return jObj.ToString();
        }

        /// <summary>
        /// The value is always stored as a string; for example, obj 5 with name "count" gives
        /// {"data":{"count":"5"}}.
        /// </summary>
        public static string GetSuccessReply(object obj, string name)
        {
            var jObj = new JObject();
            var item = new JObject();
            item.Add(new JProperty(name, obj.ToString()));

            jObj.Add(new JProperty("data", item));

            return jObj.ToString();
        }

        public static string GetSuccessReplyToken(string token)
        {
            var jObj = new JObject();
            jObj.Add(new JProperty("Token", token));

            return jObj.ToString();
        }

        /// <summary>
        /// Wraps the given error objects, in order, in an "errors" array.
        /// </summary>
        private static string GetErrorReply(params JObject[] objects)
        {
            var arr = new JArray();
            foreach (var o in objects)
            {
                arr.Add(o);
            }
            var jObj = new JObject();
            jObj.Add(new JProperty("errors", arr));
            if (Response != null) Response.ContentType = "application/json";

            return jObj.ToString();
        }

        /// <summary>
        /// All four fields are strings, and a null source is written as "&lt;null&gt;".
        /// </summary>
        private static JObject GetErrorObject(string status, string source, string title, string detail)
        {
            var jObj = new JObject();
            jObj.Add(new JProperty("status", status));
            jObj.Add(new JProperty("source", source ?? "<null>"));
            jObj.Add(new JProperty("title", title));
            jObj.Add(new JProperty("detail", detail));

            return jObj;
        }

        private static string GetErrorText(JObject obj, int statusCode)
        {
            if (Response != null) Response.StatusCode = statusCode;
            return GetErrorReply(obj);
        }

        /// <summary>
        /// Each public error wrapper passes the same code twice: as the "status" string in the body
        /// and as the HTTP status set on Response.
        /// </summary>
        public static string GetUnauthorizedError(string source)
        {
            return GetErrorText(GetErrorObject("401", source, "Unauthorized", "Please, login first"), 401);
        }

        public static string GetUnauthorizedError(string source, string msg)
        {
            return GetErrorText(GetErrorObject("401", source, "Unauthorized", msg), 401);
        }

        public static string GetBadRequestError(string source)
        {
            return GetErrorText(GetErrorObject("400", source, "Bad Request", "Check your request, please"), 400);
        }

        public static string GetBadRequestError(string source, string msg)
        {
            return GetErrorText(GetErrorObject("400", source, "Bad Request", msg), 400);
        }

        public static string GetMethodNotAllowedError(string source)
        {
            return GetErrorText(GetErrorObject("405", source, "Method Not Allowed", "Check your request, please"), 405);
        }

        public static string GetInternalServerError(string source)
        {
            return GetErrorText(GetErrorObject("500", source, "Internal Server Error", "Something wrong on server side"), 500);
        }

        public static string GetInternalServerError(string source, string msg)
        {
            return GetErrorText(GetErrorObject("500", source, "Internal Server Error", msg), 500);
        }

        /// <summary>
        /// Single quotes in the template become double quotes before formatting, so quotes inside
        /// the arguments are left alone, and doubled braces become literal braces. For example,
        /// GetSAPError(7, "bad") gives {"response": {"type":"error","code":7,"description":"bad"}}.
        /// </summary>
        public static string GetSAPError(string trId, int errCode, string descr)
        {
            return string.Format(@"{{'response': {{'type':'error','transactionID':'{0}','code':{1},'description':'{2}'}}}}".Replace('\'', '"'), EscapeJson(trId), errCode, EscapeJson(descr));
        }

        public static string GetSAPError(int errCode, string errDescr)
        {
            return string.Format(@"{{'response': {{'type':'error','code':{0},'description':'{1}'}}}}".Replace('\'', '"'), errCode, EscapeJson(errDescr));
        }

        /// <summary>
        /// JsonConvert.ToString returns a quoted JSON string literal; removing its first and last
        /// characters leaves only the escaped content. A null input gives "".
        /// </summary>
        private static string EscapeJson(string s)
        {
            var quoted = JsonConvert.ToString(s ?? string.Empty);
            return quoted.Substring(1, quoted.Length - 2);
        }

        /// <summary>
        /// Default details exist only for codes 0, 1 and 2, and a caller-supplied text always wins.
        /// Code 1 gives {"result":{"code":1,"detail":"Meter not found!"}}, while code 3 with no
        /// details leaves detail null.
        /// </summary>
        public static string GetSetFidersParamReply(int resultCode, string details = null)
        {
            if (Response != null) Response.ContentType = "application/json";
            if (string.IsNullOrEmpty(details))
            {
                switch (resultCode)
                {
                    case 0:
                        details = "Successfully updated";
                        break;
                    case 1:
                        details = "Meter not found!";
                        break;
                    case 2:
                        details = "Found more than one meters!";
                        break;
                }
            }
            var jObj = new JObject();
            var result = new JObject();
            result.Add(new JProperty("code", resultCode));
            result.Add(new JProperty("detail", details));
            jObj.Add(new JProperty("result", result));

            return jObj.ToString();
        }

    }
}
