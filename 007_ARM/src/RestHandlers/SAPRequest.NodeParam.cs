/*
 * Builds an SQL query over node parameters from a JSON request and returns the result of handing
 * it to waitTaskDataOrState under the "nodeparam" kind. GetParamData validates the date range,
 * then turns each request filter into an SQL fragment. Each filter may be a JSON array or a
 * comma-separated string, and every value goes through EscapeSqlValue. The fragments are spliced
 * into one fixed query template. Several keys are accepted in both camel and lower case, with the
 * camel form tried first.
 */
using ARM.Agents;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using R4000.ARM.RestHandlers;
using R4STools;
using System;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ARM.RestHandlers
{
    partial class SAPRequest
    {
        /// <summary>
        /// Doubles each single quote so that a value can sit inside a quoted SQL literal, e.g.
        /// O'Neil becomes O''Neil; a null value throws on ToString.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Date values are parsed exactly with the cDTime format. Any missing or malformed required
        /// part throws a plain Exception whose message is the error text.
        /// </summary>
        private string GetParamData(dynamic req, UserInfo userInfo = null, bool sapMode = true)
        {
            DateTime dtstart, dtend;

            object dtInclude = req.dtstart;
            if (dtInclude == null)
            {
                throw (new Exception("Start date is not defined"));
            }

            if (!DateTime.TryParseExact(dtInclude.ToString(), cDTime, null, DateTimeStyles.None, out dtstart))
            {
                throw (new Exception("Start date have incorrect format 'yyyyMMdd HH:mm:ss'"));
            }

            bool dtincl = true;

            dtInclude = req.dtend;

            if (dtInclude == null)
            {
                // With no end date the range runs to midnight tomorrow. The include flag is not
                // read on this path, so dtincl stays true and the end bound is inclusive.
                dtend = DateTime.Today.AddDays(1);
            }
            else
            {
                if (!DateTime.TryParseExact(dtInclude.ToString(), cDTime, null, DateTimeStyles.None, out dtend))
                {
                    throw (new Exception("End date have incorrect format 'yyyyMMdd HH:mm:ss'"));
                }
                dtInclude = req.dtInclude;
                if (dtInclude == null)
                {
                    dtInclude = req.dtinclude;
                }
                // Only the text "false", in any case, turns the end bound exclusive; any other
                // value or a missing key keeps it inclusive.
                if (dtInclude != null && dtInclude.ToString().ToLower() == "false")
                {
                    dtincl = false;
                }
            }



            // Equal start and end dates pass this check.
            if (dtstart > dtend)
            {
                throw (new Exception("Start date and End date is not correct"));
            }

            bool noRespM = false;
            string paramw = null;
            string paramq = "";
            string param = "";

            dynamic par = req.param;

            if (par == null || (par.paramDenom == null && par.paramdenom == null))
            {
                throw (new Exception("param.paramDenom is not defined"));
            }

            if (par != null)
            {
                if (par.paramDenom != null)
                {
                    dynamic t = par.paramDenom;
                    if (t is JArray)
                    {
                        // Array elements are escaped and joined as quoted items, e.g. ["U","I"]
                        // gives IN ('U','I').
                        paramq = string.Format(" AND d.paramDenom IN ('{0}') ", string.Join("','", ((JArray)t).Select(v => EscapeSqlValue(v))));
                    }
                    else
                    {
                        // A plain string is escaped first and then split on commas, so "U,I"
                        // becomes U','I, which gives the same IN ('U','I').
                        paramq = string.Format(" AND d.paramDenom IN ('{0}') ", EscapeSqlValue(t).Replace(",", "','"));
                    }
                }
                else
                if (par.paramdenom != null)
                {
                    dynamic t = par.paramdenom;
                    if (t is JArray)
                    {
                        paramq = string.Format(" AND d.paramDenom IN ('{0}') ", string.Join("','", ((JArray)t).Select(v => EscapeSqlValue(v))));
                    }
                    else
                    {
                        paramq = string.Format(" AND d.paramDenom IN ('{0}') ", EscapeSqlValue(t).Replace(",", "','"));
                    }
                }
            }

            string paramsn = "";

            dynamic obj = req.singlefilter;

            if (obj != null)
            {
                dynamic f = obj.eiccode;
                if (f != null)
                {
                    // An eiccode filter takes precedence: when it is present, nodeparam in the
                    // same singlefilter is ignored.
                    if (f is JArray)
                    {
                        paramsn = string.Format(" AND f.eiccode IN ('{0}') ", string.Join("','", ((JArray)f).Select(v => EscapeSqlValue(v))));
                    }
                    else
                    {
                        paramsn = string.Format(" AND f.eiccode IN ('{0}') ", EscapeSqlValue(f).Replace(",", "','"));
                    }
                }
                else
                {
                    f = obj.nodeparam;

                    if (f != null)
                    {
                        dynamic q = f.typeDenom;
                        // Each nodeparam field falls back to the matching lower-case key at the
                        // top level of the request.
                        if (q == null)
                            q = req.typedenom;

                        if (q != null)
                        {
                            if (q is JArray)
                            {
                                paramsn = string.Format(" AND t.typedenom IN ('{0}') ", string.Join("','", ((JArray)q).Select(v => EscapeSqlValue(v))));
                            }
                            else
                            {
                                paramsn = string.Format(" AND t.typedenom IN ('{0}') ", EscapeSqlValue(q).Replace(",", "','"));
                            }
                        }

                        if ((q = f.paramDenom) == null) q = req.paramdenom;

                        if (q != null)
                        {
                            if (q is JArray)
                            {
                                // paramw starts as null, which string.Format renders as empty, so
                                // the conditions accumulate, e.g. " AND p.paramdenom IN ('X')  AND
                                // p.paramval IN ('1') ".
                                paramw = string.Format("{0} AND p.paramdenom IN ('{1}') ", paramw, string.Join("','", ((JArray)q).Select(v => EscapeSqlValue(v))));
                            }
                            else
                            {
                                paramw = string.Format("{0} AND p.paramdenom IN ('{1}') ", paramw, EscapeSqlValue(q).Replace(",", "','"));
                            }
                        }

                        if ((q = f.paramVal) == null) q = req.paramval;

                        if (q != null)
                        {
                            if (q is JArray)
                            {
                                paramw = string.Format("{0} AND p.paramval IN ('{1}') ", paramw, string.Join("','", ((JArray)q).Select(v => EscapeSqlValue(v))));
                            }
                            else
                            {
                                paramw = string.Format("{0} AND p.paramval IN ('{1}') ", paramw, EscapeSqlValue(q).Replace(",", "','"));
                            }
                        }
                    }
                }
            }

            dynamic multi = req.multifilter;

            // The presence of either filter object satisfies this check. A multifilter alone adds
            // no fragments, leaving the where clause as 1=1.
            if (obj == null && multi == null)
            {
                throw (new Exception("SingleFilter and MultiFilter is not defined"));
            }

            if (noRespM)
            {
                param = "";
            }
            else
            {
                // The {3} argument attaches "=" to the "<" before the end date, so dtincl yields
                // d.dateval<=end. The type or eiccode fragment sits in the join condition. Rows
                // are ordered per node and parameter with the newest date first.
                param = string.Format(@"select p.idnode,p.paramdenom filterDenom, p.paramval filterVal,t.typedenom,d.paramdenom,d.paramval,d.dateval dt from t_nodeparam p 
JOIN (t_conftree t LEFT JOIN t_fiders f ON f.idfiders=t.objref AND t.typedenom in ('FIDER','CALCDATA')) ON 1=1 {0} AND p.idnode=t.idnode
LEFT JOIN t_nodeparam d ON d.idnode=t.idnode {1} and d.dateval>={2} and d.dateval<{3}{4}
where 1=1 {5} 
order by p.idnode,d.paramdenom,d.dateval desc", paramsn, paramq, MainVar.DateToDateTimeFormat(dtstart), (dtincl ? "=" : ""), MainVar.DateToDateTimeFormat(dtend), paramw);

            }

            return (waitTaskDataOrState("nodeparam", param, userInfo, sapMode));
        }

    }
}
