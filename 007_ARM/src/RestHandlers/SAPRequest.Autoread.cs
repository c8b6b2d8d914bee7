/*
 * Builds an SQL query for automatic meter readings in a requested date window and passes it with
 * the "autoread" tag to waitTaskDataOrState. GetAutoread parses dates and flags from a dynamic
 * request, turns numeric lists into IN clauses after CheckNumberList validates them, and adds an
 * eiccode filter from singlefilter. It picks either the latest reading per feeder and dr, or every
 * reading in the window.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Timers;
using System.Web;
using Newtonsoft.Json;
using Npgsql;
using Obrabotka;
using Oracle.DataAccess.Client;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Diagnostics.Eventing.Reader;

namespace ARM.RestHandlers
{
    partial class SAPRequest
    {
        private string GetAutoread(dynamic req, UserInfo userInfo = null, bool sapMode = true)
        {
            if (req["dtstart"] == null)
            {
                throw new Exception("Start date is not defined");
            }
            DateTime val;
            // dtstart is required and must match cDTime exactly; any other format raises an
            // exception rather than falling back.
            if (!DateTime.TryParseExact(req["dtstart"].ToString(), cDTime, null, System.Globalization.DateTimeStyles.None, out val))
            {
                throw new Exception("Start date have incorrect format 'yyyyMMdd HH:mm:ss'");
            }
            bool include = true;
            dynamic _dt = req["dtend"];
            DateTime valEnd;
            // With no dtend, the window ends at tomorrow's midnight and include stays true, so
            // readings up to and including that moment qualify.
            if (_dt == null)
                valEnd = DateTime.Today.AddDays(1);
            else if (!DateTime.TryParseExact(_dt.ToString(), cDTime, null, System.Globalization.DateTimeStyles.None, out valEnd))
                throw new Exception("End date have incorrect format 'yyyyMMdd HH:mm:ss'");
            else
            {
                _dt = req["dtInclude"];
                if (_dt == null)
                    _dt = req["dtinclude"];
                // Only the text "false" in any case turns off inclusion: the upper bound becomes
                // "a.dt<end" instead of "a.dt<=end".
                if (_dt != null && _dt.ToString().ToLower() == "false") include = false;
            }

            if (val > valEnd)
                throw new Exception("Start date and End date is not correct");
            bool lastOnly = true;
            dynamic _last = req["lastData"];
            if (_last == null) _last = req["lastdata"];
            // Readings default to only the latest; lastData "false" returns every reading in the
            // window.
            if (_last != null && _last.ToString().ToLower() == "false") lastOnly = false;

            string osn = null;
            dynamic _param = req["param"];
            if (_param != null)
            {
                dynamic _dr = _param["dr"];
                // osn goes into the join condition, not the WHERE clause, so feeders without a
                // matching reading still appear with null reading columns.
                if (_dr != null && _dr.ToString() != "")
                    osn = string.Format("AND a.dr IN({0})", CheckNumberList(_dr.ToString()));
                dynamic _rcode = _param["rcode"];
                if (_rcode != null && _rcode.ToString() != "")
                    osn = string.IsNullOrEmpty(osn) ? string.Format("AND a.rcode IN({0})", CheckNumberList(_rcode.ToString())) : string.Format("{0} AND a.rcode IN({1})", osn, CheckNumberList(_rcode.ToString()));
            }

            string filter = "";
            dynamic _singlefilter = req["singlefilter"];
            if (_singlefilter != null)
            {
                dynamic _eiccode = _singlefilter["eiccode"];
                if (_eiccode != null)
                {
                    // A JSON array gives one quoted item per element, while a plain string is
                    // split on commas, so "A,B" becomes 'A','B'.
                    if (_eiccode is Newtonsoft.Json.Linq.JArray)
                        filter = string.Format(" AND f.eiccode IN ('{0}') ", string.Join("','", ((Newtonsoft.Json.Linq.JArray)_eiccode).Select(x => x.ToString().Replace("'", "''"))));
                    else
                        filter = string.Format(" AND f.eiccode IN ('{0}') ", _eiccode.ToString().Replace("'", "''").Replace(",", "','"));
                }
                else
                {
                    dynamic _denom = _singlefilter["paramDenom"];
                    if (_denom == null)
                        _denom = req["paramdenom"];
                    if (_denom != null)
                        filter = "";
                }
            }

            if (!Config.Instance.UseElectroMeterData)
            {
                // This is appended after the eiccode handling, so an empty or reset filter still
                // keeps this meter-type condition.
                filter += " AND m.idtypeschet!=11 ";
            }

            dynamic _multifilter = req["multifilter"];

            // Only the presence of singlefilter or multifilter is checked here; when both are
            // missing the request is rejected.
            if (_singlefilter == null && _multifilter == null)
                throw new Exception("SingleFilter and MultiFilter is not defined");
            string sql;
            // The CTE finds the maximum dt per feeder and dr, then joins d_autoread again on that
            // dt and dr to get its values.
            if (lastOnly)
                sql = string.Format(@"WITH t_max as (
  SELECT f.idfiders, max(a.dt) dt, a.dr FROM t_fiders f
  join t_schet m on m.idfiders=f.idfiders and m.dt_end is null
  left join d_autoread a on a.idfiders=f.idfiders and a.dt>={1} and a.dt<{2}{3} {4} 
  where f.idtypefider>0 {0} 
  group by f.idfiders, a.dr
)
SELECT f.idfiders,a.dt,a.dr,a.zn1,a.zn2,a.zn3,a.zn4,a.rcode,f.eiccode,coalesce(m.serial,0) as serial FROM t_max t
  join t_fiders f on f.idfiders=t.idfiders  
  join t_schet m on m.idfiders=t.idfiders and m.dt_end is null
  left join d_autoread a on a.idfiders=t.idfiders and a.dt=t.dt and a.dr=t.dr
order by a.idfiders,a.dt,a.dr", filter, MainVar.DateToDateTimeFormat(val), include ? "=" : "", MainVar.DateToDateTimeFormat(valEnd), osn);
            else
                sql = string.Format(@"SELECT f.idfiders,a.dt,a.dr,a.zn1,a.zn2,a.zn3,a.zn4,a.rcode,f.eiccode,coalesce(m.serial,0) as serial FROM t_fiders f
left join d_autoread a on a.idfiders=f.idfiders AND a.dt>={1} and a.dt<{2}{3} {4}
join t_schet m on f.idfiders=m.idfiders and m.dt_end is null
where f.idtypefider>0 {0} 
order by a.idfiders,a.dt,a.dr", filter, MainVar.DateToDateTimeFormat(val), include ? "=" : "", MainVar.DateToDateTimeFormat(valEnd), osn);

            return waitTaskDataOrState("autoread", sql, userInfo, sapMode, null);
        }

        private static string CheckNumberList(string list)
        {
            // Accepts optionally signed integers separated by commas with spaces allowed, such as
            // " 1, 2,-3 ". Input like "1,,2" or "1;2" throws an exception.
            if (!Regex.IsMatch(list, @"^\s*-?\d+(\s*,\s*-?\d+)*\s*$"))
                throw new Exception("Parameter list have incorrect format");
            return list;
        }
    }
}
