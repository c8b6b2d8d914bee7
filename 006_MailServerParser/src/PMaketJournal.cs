/*
 * Writes one day's event journal for a mail task as a text file. DoDeParsing reads the task's
 * feeder ids from ms_mailfiders into an IN filter and writes a header line. It then queries
 * d_jurnal for events with codes 1, 2 and 11 to 16 in the window from date up to one day later. It
 * writes one line per run of events that share a feeder and a phase group, and finishes with a
 * footer. Each line holds the meter serial with a phase digit, followed by one HHmmss-plus-type
 * entry per event.
 */
using ARM;
using ARM.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace MailServer.Parser {
    class PMaketJournal : IPMaket {
        public PMaketJournal() {
            maket = Common.MaketTypes.MaketJournal;
        }
        public PMaketJournal(Common.MailTaskRecord task) : this() {
            HeaderDateMask = task.DateMask;
            NumberMask = task.NumberMask;
            DecSeparator = task.DecimalSeparator;
        }
        /// <summary>
        /// Returns a default result on success. If reading the feeder list fails, it returns
        /// DataError before anything is written, unless the exception's Source is DB_CONN_LOST, in
        /// which case the exception is rethrown.
        /// </summary>
        public override Common.SMaketProcessingResult DoDeParsing(Common.MailTaskRecord Task, DateTime date, StreamWriter newFile, ref string SpecialFileName, ref string SpecialEmailSubject)
        {
            var MyListFindersId = new List<int>();
            string  fidersfilter = "";


            try
            {
                DataTable listfinders = MainVar.localDM.ExecQryNE("SELECT* FROM ms_mailfiders where idtask={0}", Task.TaskId);
                if (listfinders.Rows.Count > 0)
                {
                    foreach (DataRow dt in listfinders.Rows)
                    {
                        int tmp = Convert.ToInt32(dt["subelement_id"]);
                        MyListFindersId.Add(tmp);
                    }
                    // All ids except the last are joined with trailing commas, and the last is
                    // appended on its own; for ids 5, 7 and 9 the filter is " and j.idfiders in
                    // (5,7,9) ". With no rows the filter stays empty and every feeder's events are
                    // exported.
                    for (int i = 0; i < MyListFindersId.Count - 1; i++)
                    {
                        fidersfilter = fidersfilter + MyListFindersId[i] + ",";
                    }
                    fidersfilter = " and j.idfiders in (" + fidersfilter + MyListFindersId[MyListFindersId.Count - 1] + ") ";

                }
            }
            catch (Exception e)
            {
                Common.SMaketProcessingResult result = new Common.SMaketProcessingResult(0);
                result.ReturnCode = Common.eMaketReturnCode.DataError;

                Common.WWErrors.ToConsole(1, Task.TransportId, CommonResource.errProcessCreateMaket + " " + e.ToString());
                if (e.Source == "DB_CONN_LOST")
                    throw e;
                else
                    return result;
            }

            //Заголовок файла
            newFile.WriteLine("((//30700:{0}:{1:D4}:++", date.ToString(HeaderDateMask), GetKOI8RString(Task.ObjectId));

            // endDt is the lower bound and startDt the upper bound of the query window, so it
            // covers date inclusive to date plus one day exclusive.
            string endDt = MainVar.DateToDateFormat(date);
            string startDt = MainVar.DateToDateFormat(date.AddDays(1));


            // Rows are ordered by feeder, then by code in the order 11, 16, 12, 15, 14, 13, then
            // by time, so the codes of one phase group are adjacent. Codes 1 and 2 have no CASE
            // branch, so their sort key is NULL and their position follows the database's NULL
            // ordering.
            DataTable dt1 = MainVar.localDM.ExecQryNE(

              @"select * from d_jurnal j
 join t_schet s on s.idschet=fgetidschet(j.idfiders, dt)
 join sp_sob p on j.idsob=p.idsob and s.idtypeschet=p.idtypeschet
where gostcode in (16, 15, 13, 11, 12, 14,2,1)
      and dt>={0} and dt<{1} {2} 
	  order by j.idfiders,case gostcode when 11 then 11 when 16 then 12 when 12 then 13 when 15 then 14 when 14 then 15 when 13 then 16 end, dt",
               endDt,
               startDt,
               fidersfilter);

            if (dt1.Rows.Count > 0)
            {

                // lastGostCode starts at 99, outside every group, and start suppresses the flush
                // on the first row, when line is still empty.
                int lastFider = 0;
                int lastGostCode = 99;
                string line = "";
                bool start = true;
                string phase = "";

                int gostCode = 0;
                int serial = 0;

                foreach (DataRow dr in dt1.Rows)
                {
                    int idFider = Convert.ToInt32(dr["idfiders"]);
                    gostCode = Convert.ToInt32(dr["gostcode"]);
                    DateTime dt = Convert.ToDateTime(dr["dt"]);
                    int serialn = Convert.ToInt32(dr["serial"]);
                    // On a feeder change, phase is taken from the previous row's group, and
                    // lastGostCode is set to 100 so the block below flushes the previous feeder's
                    // line.
                    if (idFider != lastFider)
                    {
                        if ((lastGostCode == 1) || (lastGostCode == 2))
                        {
                            phase = "0";
                        }

                        if ((lastGostCode == 11) || (lastGostCode == 16))
                        {
                            phase = "1";
                        }

                        if ((lastGostCode == 12) || (lastGostCode == 15))
                        {
                            phase = "2";
                        }

                        if ((lastGostCode == 14) || (lastGostCode == 13))
                        {
                            phase = "3";
                        }

                        lastGostCode = 100;
                    }
                    // Within one feeder, a line is flushed only when the code moves to another
                    // group; moving between the two codes of one group, such as 11 to 16, keeps
                    // appending. Groups map to phase digits as follows: 1 and 2 give 0, 11 and 16
                    // give 1, 12 and 15 give 2, 13 and 14 give 3.
                    if (lastGostCode != gostCode)
                    {
                        bool flag = false;
                        if (lastGostCode == 100)
                        {
                            flag = true;
                        }
                        else
                        {
                            if ((lastGostCode == 1) || (lastGostCode == 2))
                            {
                                if (gostCode > 2)
                                {
                                    flag = true;
                                    phase = "0";
                                }
                            }

                            if ((lastGostCode == 11) || (lastGostCode == 16))
                            {
                                if ((gostCode != 11) && (gostCode != 16))
                                {
                                    flag = true;
                                    phase = "1";
                                }
                            }

                            if ((lastGostCode == 12) || (lastGostCode == 15))
                            {
                                if ((gostCode != 12) && (gostCode != 15))
                                {
                                    flag = true;
                                    phase = "2";
                                }
                            }

                            if ((lastGostCode == 14) || (lastGostCode == 13))
                            {
                                if ((gostCode != 14) && (gostCode != 13))
                                {
                                    flag = true;
                                    phase = "3";
                                }
                            }
                        }
                        if (!start)
                        {
                            if (flag)
                            {
                                // serial still holds the previous row's serial here, because it is
                                // updated only after the flush.
                                newFile.WriteLine("({0}{2}):{1}", serial, line, phase);
                                line = "";
                            }
                        }
                        else
                            start = false;

                    }

                    lastGostCode = gostCode;
                    lastFider = idFider;
                    serial = serialn;
                    string type = "0";
                    // Codes 2, 11, 12 and 14 give type 1; all other codes give type 0.
                    if ((gostCode == 2) || (gostCode == 11) || (gostCode == 12) || (gostCode == 14))
                    {
                        type = "1";
                    }

                    // Each event appends HHmmss, the type digit and a colon. For example, serial
                    // 1234 with events at 08:15:30 (code 11) and 09:00:00 (code 16) is written as
                    // (12341):0815301:0900000:.
                    line = line + "" + dt.Hour.ToString("00") + "" + dt.Minute.ToString("00") + "" + dt.Second.ToString("00") + "" + type + ":";

                }


                // The last open line is flushed after the loop, with the phase of the final row's
                // code.
                if (gostCode == 1 || gostCode == 2)
                {
                    phase = "0";
                }

                if (gostCode == 11 || gostCode == 16)
                {
                    phase = "1";
                }

                if (gostCode == 12 || gostCode == 15)
                {
                    phase = "2";
                }

                if (gostCode == 14 || gostCode == 13)
                {
                    phase = "3";
                }

                newFile.WriteLine("({0}{2}):{1}", serial, line, phase);
            }
                //Окончание файла
            newFile.WriteLine(":==");

            return new Common.SMaketProcessingResult();
        }

    }
}
