/*
 * Builds a SQL query for feeder interval readings over a date window from a dynamic JSON-like
 * request, then runs it. GetProfile parses and checks the dates and turns the optional "param" and
 * "singlefilter" values into extra SQL conditions. It then passes the finished text to
 * waitTaskDataOrState under the "profile" tag. SqlNumberList and SqlQuoted prepare request text
 * before it is spliced into that SQL. The chdt column and its join depend on useVeldavoParam.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using APIServer;
using ARM;
using STD;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Converters;
using STD.BaseTypes;
using System.Net.NetworkInformation;
using APIServer.FSharpTypesExtension;

namespace ARM.RestHandlers
{
    partial class SAPRequest: IRestHandler
    {
        /// <summary>
        /// Throws an Exception with a message for a missing or badly formatted start date, a bad
        /// end date, reversed dates, or a request with neither filter. Otherwise it returns what
        /// waitTaskDataOrState returns.
        /// </summary>
        private string GetProfile(dynamic req, UserInfo userInfo = null, bool sapMode = true)
        {
            DateTime firstDate;
            dynamic val = req["dtstart"];
            if (val == null) throw new Exception("Start date is not defined");
            if (!DateTime.TryParseExact(val.ToString(),
                cDTime, null, DateTimeStyles.None, out firstDate))
                throw new Exception("Start date have incorrect format 'yyyyMMdd HH:mm:ss'");
            
            bool include = true;
            val = req["dtend"];
            DateTime lastDate;
            if (val == null)
            {
                // With no dtend the window ends at tomorrow's midnight, and include stays true, so
                // rows up to and including that instant match.
                lastDate = DateTime.Today.AddDays(1);
            }
            else
            {
                if (!DateTime.TryParseExact(val.ToString(),
                cDTime, null, DateTimeStyles.None, out lastDate))
                    throw new Exception("End date have incorrect format 'yyyyMMdd HH:mm:ss'");
                else
                {
                    // The inclusion flag is read only when dtend is given, under either key
                    // spelling. Only the text "false", in any case, makes the end bound exclusive.
                    val = req["dtInclude"];
                    if (val == null) val = req["dtinclude"];
                    if((val!=null) && (val.ToString().ToLower()=="false")) include = false;
                }
            }
            // Equal dates pass, but with include false they leave an empty window.
            if(firstDate>lastDate) throw new Exception("Start date and End date is not correct");

            string disabledevicescondition = null;
            dynamic param = req["param"];
            if (param != null)
            {
                // Accepts a JSON array or a comma-separated string, so ["1","2"] and "1, 2" both
                // become "AND a.dr IN(1,2)".
                val = param["dr"];
                if (val != null && val.ToString() != "")
                    if (val is Newtonsoft.Json.Linq.JArray)
                        disabledevicescondition = string.Format("AND a.dr IN({0})", SqlNumberList(String.Join(",", val)));
                    else
                        disabledevicescondition = string.Format("AND a.dr IN({0})", SqlNumberList(val.ToString()));
                // rcode is ANDed after any dr condition, so rows must match both lists when both
                // are given.
                val = param["rcode"];
                if (val != null && val.ToString() != "")
                    if (val is Newtonsoft.Json.Linq.JArray)
                        disabledevicescondition = (string.IsNullOrEmpty(disabledevicescondition)) ?
                            string.Format("AND a.rcode IN({0})", SqlNumberList(String.Join(",", val))) :
                            string.Format("{0} AND a.rcode IN({1})", disabledevicescondition, SqlNumberList(String.Join(",", val)));
                    else
                        disabledevicescondition = (string.IsNullOrEmpty(disabledevicescondition)) ?
                            string.Format("AND a.rcode IN({0})", SqlNumberList(val.ToString())) :
                            string.Format("{0} AND a.rcode IN({1})", disabledevicescondition, SqlNumberList(val.ToString()));
            }

            string protypecondition="";
            dynamic singlefilter = req["singlefilter"];
            if(singlefilter!=null)
            {
                val = singlefilter["eiccode"];
                if(val!=null)
                {
                    // Each array item is quote-escaped and wrapped, so ["A","B"] gives IN
                    // ('A','B').
                    if (val is Newtonsoft.Json.Linq.JArray)
                        protypecondition = string.Format(" AND f.eiccode IN ('{0}') ", String.Join("','", ((Newtonsoft.Json.Linq.JArray)val).Select(code => SqlQuoted(code.ToString()))));
                    else
                        protypecondition = string.Format(" AND f.eiccode IN ('{0}') ", SqlQuoted(val.ToString()).Replace(",","','"));
                }
                else
                {
                    val = singlefilter["paramDenom"];
                    if (val == null) val = req["paramdenom"];
                    if (val != null) protypecondition = "";
                }
            }
            dynamic multifilter = req["multifilter"];
            
            // At least one of the two filters must be present, though only singlefilter shapes the
            // SQL here.
            if(singlefilter==null && multifilter==null) throw new Exception("SingleFilter and MultiFilter is not defined");

            // Without the option, a null chdt column keeps the result columns the same.
            string dtekcondition = useVeldavoParam ? ",dp.val::timestamp as chdt" : ",null as chdt";
            string joinVeldavoParam = useVeldavoParam ? "\r\nleft join veldavo_FidersParam dp on dp.idfiders=a.idfiders and dp.dt=a.dt" : "";
            // The date, dr and rcode limits sit in the LEFT JOIN condition, not in WHERE, so
            // feeders with idtypefider>0 and no matching readings still appear with null reading
            // columns. serial comes from the open t_schet row (dt_end null), or 0. Placeholder {2}
            // adds "=" to make the end bound inclusive.
            var SqlText = string.Format(
        @"SELECT f.idfiders,a.dt{5},a.dr,a.val,a.rcode,a.h25,f.eiccode,coalesce(m.serial,0) as serial FROM t_fiders f
left join d_gr30 a on a.idfiders=f.idfiders AND a.dt>={1} and a.dt<{2}{3} {4}
left join t_schet m on f.idfiders=m.idfiders and m.dt_end is null{6}
where f.idtypefider>0 {0} 
order by a.idfiders,a.dt,a.dr", protypecondition,
 MainVar.DateToDateTimeFormat(firstDate),
 include?"=":"", MainVar.DateToDateTimeFormat(lastDate),
 disabledevicescondition,dtekcondition,joinVeldavoParam

                );
            return waitTaskDataOrState("profile", SqlText, userInfo, sapMode);
        }

        /// <summary>
        /// Removes every character except digits, commas, dots and hyphens, so "1, 2" becomes
        /// "1,2", and null gives "".
        /// </summary>
        private static string SqlNumberList(string value)
        {
            return Regex.Replace(value ?? "", @"[^0-9,.\-]", "");
        }

        /// <summary>
        /// Doubles each single quote for use inside a SQL string literal, and null gives "".
        /// </summary>
        private static string SqlQuoted(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
