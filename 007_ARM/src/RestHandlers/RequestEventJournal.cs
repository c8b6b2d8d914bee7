/*
 * Loads journal rows for the feeders and date range into a table named d_Jurnal, with path, name,
 * description and code computed by database functions. The main query runs through ExecQryNE. If
 * it returns false or throws, the query text from _dm.GetSQL(13, ...) is tried instead. Null is
 * returned when that text is empty or its ExecQry returns false.
 */
using System;
using System.Linq;
using System.Data;
using System.Globalization;

namespace ARM.RestHandlers
{
    class RequestEventJournal
    {
        private DM _dm;
        public RequestEventJournal(DM dm)
        {
            _dm = dm;
        }

        private static string ToIdList(string list)
        {
            if (string.IsNullOrWhiteSpace(list))
                return list;
            return string.Join(",", list.Split(',').Select(s => long.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }

		public DataSet GetEventJournalData(string selFiders, int type, DateTime dtJourBeg, DateTime dtJourEnd)
		{
			// Runs outside the try, so a bad id list throws to the caller instead of reaching the
			// fallback.
			selFiders = ToIdList(selFiders);
			DataSet dsJur = new DataSet();

            try
            {
                string typeWhereClause = "";
                // type picks a fixed gostcode list that filters the outer select on the computed
                // column. Unknown values get no filter, and some codes appear in more than one
                // list.
                switch (type)
                {
                    default:
                    case 0: /*Все*/
                        typeWhereClause = "";
                        break;
                    case 1: /*События*/
						typeWhereClause = @"where gostcode in (1,2,10,11,13,15,17,12,16,14,103,116,117,118,119,120,121, 109,110,111,112,113,114)";
                        break;
                    case 2: /*Предупреждения*/
                        typeWhereClause = @"where gostcode in (19,20,21,22,23,24,30,31,32,33,34,50,51,60,100,116,122)";
                        break;
                    case 3: /*МАКЕТ ЭНЕРГО*/
                        typeWhereClause = @"where gostcode in (105,106,107,108,109,110,111,112,113,114,115)";
                        break;
                    case 4: /*Приборный контроль*/
                        typeWhereClause = @"where gostcode in (60, 101)";
                        break;
                }

				// The end bound is exclusive at dtJourEnd plus one day, so the whole last day is
				// included. A false result is turned into an exception so that the catch block
				// runs the fallback.
				if (!_dm.ExecQryNE(dsJur, "d_Jurnal", @"select * from (select " + MainVar.FuncPrefix  + @"fgetfiderpath(j.idFiders, 0) as FiderPath, f.NameFider, j.dt, j.IDSOB, " + MainVar.FuncPrefix + @"fGetSobDescr(j.idFiders,j.idsob,j.dt) as descr, " + MainVar.FuncPrefix  + @"fgetsobgostcode(j.idFiders,j.idsob,j.dt) as gostcode FROM d_Jurnal j, t_fiders f WHERE j.idfiders=f.idfiders and j.idFiders in ({0}) and j.dt>={1} and j.dt<{2}) jur " + typeWhereClause + @" order by dt",
					selFiders, MainVar.DateToDateTimeFormat(dtJourBeg), MainVar.DateToDateTimeFormat(dtJourEnd.AddDays(1))))
					throw new Exception();
				return dsJur;
            }
            catch
            {
				// The fallback receives dates formatted with MainVar.cDT, not the SQL literal
				// helpers, and the normalised id list.
				string qry = _dm.GetSQL(13, new string[] { selFiders, 
						dtJourBeg.ToString(MainVar.cDT), 
						dtJourEnd.AddDays(1).ToString(MainVar.cDT)});
				if (qry != "" && _dm.ExecQry(dsJur, "d_Jurnal", qry))
					return dsJur;
            }
            return null;
        }
    }
}
