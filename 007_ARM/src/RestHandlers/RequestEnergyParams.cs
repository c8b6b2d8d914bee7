/*
 * Builds, without running it, a query over d_quality joined to sp_quality for the normalised
 * feeder ids. It adds the coefficients ki and ku from database functions and, depending on
 * paramType, a filter on parameter type.
 */
using System;
using System.Globalization;
using System.Linq;

namespace ARM.RestHandlers
{
    class RequestEnergyParams
    {
        /// <summary>
        /// Parses each comma-separated item as a long, so a non-numeric item throws; blank input is
        /// returned unchanged.
        /// </summary>
        private static string ToIdList(string list)
        {
            if (string.IsNullOrWhiteSpace(list))
                return list;
            return string.Join(",", list.Split(',').Select(s => long.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }

        public static string GetEnergyParamsQuery(string selFiders, int paramType, int dateType, int eType, TimeSpan time, DateTime dtParamBeg, DateTime dtParamEnd)
        {
            selFiders = ToIdList(selFiders);
            String typeParamWhereClause = "";

            int minutes = time.Hours * 60 + time.Minutes;

            // paramType 1 to 6 maps to s.typeparam 0 to 5. For paramType 1 with eType 1, the
            // filter is d.idparam < 100 instead. Any other value, including 0, adds no filter.
            switch (paramType)
            {
                default:
                case 0: // All
                    break;
                /*EnergyA*/
                case 1:
                    if (eType == 1)
                        typeParamWhereClause = "and d.idparam<100";
                    else
                        typeParamWhereClause = "and s.typeparam=" + (paramType - 1).ToString();
                    break;
                /*Voltage*/
                case 2:
                /*Current*/
                case 3:
                /*APower*/
                case 4:
                /*RPower*/
                case 5:
                /*Cos*/
                case 6:
                    typeParamWhereClause = "and s.typeparam=" + (paramType - 1).ToString();
                    break;
            }

	        string qry = @"
SELECT d.*, s.txt, s.typeparam, s.usekoef, {0}fgetfiderkoefi(idfiders, dt) as ki, {0}fgetfiderkoefu(idfiders, dt) as ku
FROM d_quality d, sp_quality s
WHERE idfiders in ({1}) AND dt >= {2} AND dt < {3} {4} AND d.idparam = s.idparam
ORDER BY 1,2,3";

            // With dateType 4 the range is a single 24-hour window starting at midnight of
            // dtParamBeg plus time, and dtParamEnd is ignored. Otherwise the range runs from
            // dtParamBeg up to, but not including, dtParamEnd plus one day. ORDER BY 1,2,3 sorts
            // by the first three columns of d_quality.
            return string.Format(qry, MainVar.FuncPrefix,
                                selFiders,
                                (dateType != 4 ? MainVar.DateToDateFormat(dtParamBeg) : MainVar.DateToDateTimeFormat(dtParamBeg.Date.AddMinutes(minutes))),
                                (dateType != 4 ? MainVar.DateToDateFormat(dtParamEnd.AddDays(1)) : MainVar.DateToDateTimeFormat(dtParamBeg.Date.AddDays(1).AddMinutes(minutes))),
                                typeParamWhereClause);
        }
    }
}
