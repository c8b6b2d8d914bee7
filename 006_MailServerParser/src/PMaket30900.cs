/*
 * Reads and writes a text message marked "//30900" that carries one day of hourly values per line.
 * DoParsing finds the header line and checks its code, date and object id. It then turns each
 * following "(code):..." line into a MaketData whose hourly values must add up to the line's first
 * field, and passes every kept line to the database manager's integrity check. DoDeParsing loads
 * feeder data for a date and consolidates their integrity results. Unless the data is flagged
 * DataError and the task sends only full data, DoDeParsingCommon then writes the header, a "(3.1)"
 * total line, one "(3.1.N)" line per feeder and the trailer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ARM;
using ARM.Properties;
using Common;
using ARM.UI;


namespace MailServer.Parser
{
    class PMaket30900 : IPMaket
    {
        public PMaket30900()
        {

        }
        /// <summary>
        /// Copies masks, separator and flags from the task into inherited fields; IntPeriod of 24
        /// is the count of regular hourly slots, and index IntPeriod serves as a 25th slot on a day
        /// that gains an hour.
        /// </summary>
        public PMaket30900(MailTaskRecord inTaskRecord)
        {
            HeaderDateMask = inTaskRecord.DateMask;
            NumberMask = inTaskRecord.NumberMask;
            DecSeparator = inTaskRecord.DecimalSeparator;
            ZeroMask = inTaskRecord.ZeroValue;
            NullMask = inTaskRecord.NullValue;
            NeedCRAfterData = inTaskRecord.FinalCR;
            NeedLastDot = inTaskRecord.FinalColon;
            mCodeCompany = inTaskRecord.ObjectId;
            DrMask = inTaskRecord.DrMask;
            IntPeriod = 24;
            without4950HH = inTaskRecord.Without4950HH;
            H25AtNaturalPosition = inTaskRecord.H25AtNaturalPosition;
        }
        /// <summary>
        /// Scans line by line for the header, passing over any header whose object id fails
        /// ObjectIDCheck. On success it fills mDate, maket and ParamList, sets outDataResult and
        /// returns a clone. It returns null when no usable header is found or the code is not
        /// 30900, and throws when the header date does not parse.
        /// </summary>
        public override IPMaket DoParsing(FileStream fin, ref SMaketProcessingResult outDataResult, int inTransport)
        {
            StreamReader fileStream = new StreamReader(fin);

            string slocal;
            while ((slocal = fileStream.ReadLine()) != null)
            {
                int i = slocal.IndexOf("//30900");
                if (i >= 0)
                {
                    string[] LineBuf;
                    try
                    {
                        // Drops the first two marker characters and splits the rest on ':' into
                        // header fields: [0] the numeric code, [1] the date in HeaderDateMask, [2]
                        // the object id.
                        slocal = slocal.Substring(i + 2, (slocal.Length - 7));
                        LineBuf = slocal.Split(':');
                    }
                    catch (ArgumentException)
                    {
                        throw new ArgumentException();
                    }
                    catch (Exception)
                    {
                        throw new Exception();
                    }
                    int day;
                    try
                    {
                        // A code that parses but differs from 30900 is logged with the value
                        // found, one that does not parse is logged with the exception, and both
                        // end parsing with null.
                        day = Int32.Parse(LineBuf[0]);
                        if (day != 30900)
                        {
                            WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, inTransport, CommonResource.errProcessMaket, "30900", LineBuf[0]);
                            return null;
                        }
                    }
                    catch (Exception e)
                    {
                        WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, inTransport, CommonResource.errProcessBody + " " + e);
                        return null;
                    }
                    try
                    {
                        // The date must match HeaderDateMask exactly; a mismatch is logged and
                        // surfaces as an OverflowException rather than a null result.
                        mDate = DateTime.ParseExact(LineBuf[1], HeaderDateMask, null);
                        maket = MaketTypes.Maket_30900;
                    }
                    catch (Exception e)
                    {
                        WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, inTransport, CommonResource.errProcessDate1 + e.Message);
                        throw new OverflowException();
                    }

                    if (ObjectIDCheck(mCodeCompany, LineBuf[2]))
                    {
                        ParamList = new ArrayList();

                        // Any failure in the body loop is rethrown below as a new exception of the
                        // same type without message or inner exception, so the caller learns only
                        // the kind of failure.
                        try
                        {
                            // Empty lines are skipped, and a line holding the marker again or
                            // containing "))" ends the body.
                            while ((slocal = fileStream.ReadLine()) != null)
                            {
                                if (slocal.Length == 0)
                                    continue;
                                // check for trailer
                                if (slocal.IndexOf("//30900") >= 0 ||
                                   slocal.IndexOf("))") >= 0)
                                {
                                    break;
                                }

                                MaketData md = new MaketData();

                                // A body line looks like "(code):summary:v1:...:==". The code sits
                                // between the first character and the first ')', and the value
                                // fields start two characters later, past "):". Example:
                                // "(3.1):48:2:..." gives code "3.1" and valueframe[0] = "48".
                                int sindex = slocal.IndexOf(')');
                                md.mCodeFider = slocal.Substring(1, sindex - 1);
                                md.mCodeParam = 1;
                                // Now read the data
                                string[] valueframe = slocal.Substring(sindex + 2, slocal.Length - (sindex + 2)).Split(':');

                                bool subvalueVerified = false;

                                double summary;

                                // stmp sums only the hourly values ValParsing marks as present,
                                // for comparison with summary.
                                double stmp = 0;

                                // Slot count is IntPeriod, or IntPeriod + 1 when the line holds
                                // more values. Example for "3.1": the summary, 24 hours and "=="
                                // make 26 fields, and 26 - 2 = 24 is not above 24, so there are 24
                                // slots; a 25-hour line has 27 fields and gets 25.
                                int maxint = 0;

                                switch (md.mCodeFider)
                                {
                                    case "3.1":
                                        summary = ValParsing(valueframe[0], DecSeparator, ref subvalueVerified);
                                        if ((valueframe.Length - 2) > IntPeriod)
                                            maxint = (IntPeriod + 1);
                                        else
                                            maxint = IntPeriod;
                                        md.mParam = new AcceptibleValues[maxint];
                                        for (int i1 = 0; ((i1 < valueframe.Length) && (i1 < maxint)); i1++)
                                        {
                                            // An empty field leaves its slot absent; a field
                                            // starting with '=' is the line end and stops the
                                            // loop.
                                            if (valueframe[i1 + 1] == "")
                                            {
                                                md.mParam[i1].IsDataPresent = false;
                                                continue;
                                            }
                                            if (valueframe[i1 + 1][0] == '=')
                                                break;

                                            md.mParam[i1].Val = ValParsing(valueframe[i1 + 1], DecSeparator, ref md.mParam[i1].IsDataPresent);
                                            if (md.mParam[i1].IsDataPresent)
                                                stmp += md.mParam[i1].Val;
                                        }
                                        for (int j = valueframe.Length; j < IntPeriod; j++)
                                        {
                                            md.mParam[j].IsDataPresent = false;
                                        }
                                        break;
                                    // With V29122018OfMaket30900 set, field [0] is a prefix code
                                    // and the summary moves to field [1], so sshift and pos each
                                    // grow by one. Example with 24 hours and the flag on: prefix,
                                    // summary, 24 values, trailing code and "==" make 28 fields,
                                    // and 28 - 4 = 24 gives 24 slots.
                                    case "3.1.N":
                                        int sshift;
                                        int vlength = valueframe.Length;
                                        if (ARM.Config.Instance.V29122018OfMaket30900)
                                            sshift = 4;
                                        else
                                            sshift = 3;

                                        if ((vlength - sshift)>IntPeriod)
                                            maxint = IntPeriod+1;
                                        else
                                            maxint = IntPeriod;
                                        md.mParam = new AcceptibleValues[maxint];
                                        string lCodeFider = "";
                                        int pos = 0;
                                        if (ARM.Config.Instance.V29122018OfMaket30900)
                                        {
                                            pos = 1;
                                            // lCodeFider collects "prefix_" and then the trailing
                                            // code field, giving "prefix_code", or just the code
                                            // without the flag; it replaces md.mCodeFider only
                                            // once the control sum passes.
                                            lCodeFider = valueframe[0] + "_";
                                        }

                                        summary = ValParsing(valueframe[pos], DecSeparator, ref subvalueVerified);
                                        // Field i1 + 1 maps to slot i1 - pos. With the flag on and
                                        // 24 slots, i1 runs from 1 to 25, and fields 2 to 25 fill
                                        // slots 0 to 23. At i1 = 25 the slot index equals maxint,
                                        // so field 26, the trailing code, is appended to
                                        // lCodeFider.
                                        for (int i1 = pos; (i1 < valueframe.Length) && (i1 <= (maxint + pos)); i1++)
                                        {
                                            if (valueframe[i1+1] == "")
                                            {
                                                // An empty field in the trailing code position is
                                                // logged and thrown, which stops parsing through the
                                                // outer catch.
                                                if ((i1 - pos) >= maxint)
                                                {
                                                    WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, inTransport, CommonResource.errProcessEDRPOU, slocal);
                                                    throw new Exception(CommonResource.errProcessEDRPOU1);
                                                }
                                                md.mParam[i1 - pos].IsDataPresent = false;
                                                continue;
                                            }
                                            if (valueframe[i1+1][0] == '=')
                                                break;

                                            if ((i1 - pos) == maxint)
                                            {
                                                lCodeFider += valueframe[i1 + 1].Trim();
                                                continue;
                                            }
                                            md.mParam[i1-pos].Val = ValParsing(valueframe[i1 + 1], DecSeparator, ref md.mParam[i1 - pos].IsDataPresent);

                                            if (md.mParam[i1 - pos].IsDataPresent)
                                                stmp += md.mParam[i1 - pos].Val;
                                        }
                                        for (int j = valueframe.Length; j < IntPeriod; j++)
                                        {
                                            md.mParam[j].IsDataPresent = false;
                                        }
                                        // Every line's hourly values must add up to its
                                        // first field; a line failing this is logged and dropped,
                                        // not stored.
                                        if ((decimal)stmp != (decimal)summary)
                                        {
                                            WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, inTransport, CommonResource.errProcessControlSum1, md.mCodeFider, md.mParam[IntPeriod - 1].Val);
                                            continue;
                                        }
                                        md.mCodeFider = lCodeFider;
                                        break;
                                    // Lines with any other code are logged and skipped; parsing
                                    // goes on with the next line.
                                    default:
                                        WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, inTransport, CommonResource.errProcessUnknownStr, slocal);
                                        continue;
                                }

                                // The same control sum applies to "3.1" lines. Both doubles are
                                // converted to decimal, which keeps at most 15 significant digits,
                                // so rounding noise beyond that does not fail the check. A failing
                                // line is logged and not added.
                                if ((decimal)stmp != (decimal)summary)
                                {
                                    WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, inTransport, CommonResource.errProcessControlSum, slocal);
                                    continue;
                                }
                                
                                ParamList.Add(md);
                            }
                        }
                        catch (OverflowException)
                        {
                            throw new OverflowException();
                        }
                        catch (ArgumentException)
                        {
                            throw new ArgumentException();
                        }
                        catch (FormatException)
                        {
                            throw new FormatException();
                        }
                        catch (Exception)
                        {
                            throw new Exception();
                        }
                        // Gives one integrity result per kept line, built from IntPeriod, the slot
                        // count the line got and the header date; MPRConsolidation folds these
                        // into outDataResult.
                        SMaketProcessingResult[] DataIntegrity = new SMaketProcessingResult[ParamList.Count];
                        int j2 = 0;
                        foreach (MaketData md in ParamList)
                        {
                            DataIntegrity[j2++] = Program.dbManager.DataIntegrutyCheck(IntPeriod, md.mParam.Length, mDate);
                        }

                        outDataResult = Program.dbManager.MPRConsolidation(DataIntegrity);

                        return new PMaket30817().Clone(this);
                    }
                }
            }
            return null;
        }

        // *** формирует строку для соализированного файла //-30900 Trailer
        public override SMaketProcessingResult DoDeParsing(MailTaskRecord Task, DateTime date, StreamWriter newFile, ref string SpecialFileName, ref string SpecialEmailSubject)
        {
            List<FiderGrInfo> fidersList;
            try
            {
                // A load failure is logged and returns a DataError result, except when the
                // exception Source is "DB_CONN_LOST", which is rethrown so the lost connection
                // reaches the caller.
                fidersList = Program.dbManager.GetFiderDataGR(Task, date, true, false);
            }
            catch (Exception ex)
            {
                SMaketProcessingResult dataResult = new SMaketProcessingResult(0);
                dataResult.ReturnCode = eMaketReturnCode.DataError;
                WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, Task.TransportId, CommonResource.errProcessCreateMaket + " " + ex);
                if (ex.Source == "DB_CONN_LOST")
                    throw ex;
                return dataResult;
            }
            var DataIntegrityStatus = new SMaketProcessingResult[fidersList.Count];
            int j = 0;
            foreach (FiderGrInfo fi in fidersList)
            {
                DataIntegrityStatus[j++] = fi.DataIntegrity;
            }
            var outDataResult = Program.dbManager.MPRConsolidation(DataIntegrityStatus);

            // Output is skipped only when the result is DataError and the task sends only full
            // data. Example: a DataError day with SendFullDataOnly false is still written.
            if (outDataResult.ReturnCode != eMaketReturnCode.DataError ||
                !Task.SendFullDataOnly)
            {
                DoDeParsingCommon(fidersList, date, newFile, true, true, Task.ObjectId, Task.TransportId);
            }
            // The archive request is set whether or not anything was written.
            outDataResult.DataArchiveRequest = Program.dbManager.setArchivDataGPRequest(fidersList, Task, UPPD_ARC_STAGE.DATA_SENDING);
            return outDataResult;
        }

        /// <summary>
        /// Sums all feeders into fImbalance, and when ObjectID holds an XML element it writes an
        /// extra block. It then writes the header if begin_file, a "(3.1)" total line, one
        /// "(3.1.N)" line per feeder, and "==))" if end_file. Exceptions other than the null-list
        /// case propagate to the caller.
        /// </summary>
        public void DoDeParsingCommon(List<FiderGrInfo> fidersList, DateTime date, StreamWriter newFile, bool begin_file, bool end_file, string ObjectID, int inTransport)
        {
            // withhhHH is true only on a day whose daylight-saving type is SummerToWinter; that
            // day's 25th value, at index IntPeriod, then enters sums and output.
            bool withhhHH = DayLightSavingTime.GetDayLightSavingTime(date, Config.Instance.IsUseDaylightSavingTime) == EDayLightSavingType.SummerToWinter;
            
            if (fidersList == null)
            {
                WWErrors.ToConsole(WMessageLevel.ErrorConvertingData, inTransport, CommonResource.logNoData);
                return;
            }
            try
            {
                // fImbalance adds all feeders slot by slot and into SumVal, skipping slots without
                // data. Example: two feeders with 3 and 5 in the first hour give Val[0] = 8 and
                // add 8 to SumVal.
                var fImbalance = new FiderGrInfo(0, IntPeriod + 1);

                foreach (var fi in fidersList)
                {
                    var n = IntPeriod;
                    if (withhhHH) n++;

                    for (var i = 0; i < n; i++)
                    {
                        if (!fi.Val[i].DataPresent) continue;

                        fImbalance.Val[i].Val += fi.Val[i].Val;
                        fImbalance.SumVal += fi.Val[i].Val;
                    }
                }

                string ContrName = null;
                string edrpou = null;
                string objid = ObjectID;

                if (objid.IndexOf("<T") >= 0)
                {
                    var xtree = new XmlDocument();
                    xtree.LoadXml(objid);
                    var xelem = xtree.DocumentElement;
                    if (!xelem.HasAttribute("I"))
                        throw new Exception(CommonResource.txtWrong30900Tag);

                    var attr = xelem.GetAttribute("I").Split(' ');
                    if (attr.Count() != 3)
                        throw new Exception(CommonResource.txtWrong30900TagAttributVal);

                    edrpou = attr[0];
                    ContrName = attr[1];
                    objid = attr[2];

                    newFile.WriteLine();
                    newFile.WriteLine(".{0} TRAS.", GetKOI8RString(edrpou));
                    newFile.WriteLine("((//30900:{0}:{1:D4}:1:++", date.ToString(HeaderDateMask), GetKOI8RString(ContrName));
                    // In this block the 25th value is written only on the SummerToWinter day, and
                    // always with NumberMask even when zero.
                    newFile.Write("(3.1):{0}",
                        fImbalance.SumVal.ToStringOur(fImbalance.SumVal == 0 ? ZeroMask : NumberMask).Replace('.', DecSeparator));
                    for (var i = 0; i < IntPeriod; i++)
                        newFile.Write(":{0}",
                            fImbalance.Val[i].Val.ToStringOur(fImbalance.Val[i].Val == 0 ? ZeroMask : NumberMask).Replace('.', DecSeparator));
                    if (withhhHH) newFile.Write(":{0}",
                            fImbalance.Val[24].Val.ToStringOur(NumberMask).Replace('.', DecSeparator));
                    newFile.WriteLine(":==");
                }

                if (begin_file)
                {
                    // An objid of "0" puts the database manager's ContractId into the header
                    // instead.
                    if (objid == "0")
                    {
                        newFile.WriteLine("((//30900:{0}:{1:D4}:1:++", date.ToString(HeaderDateMask), Program.dbManager.ContractId);
                    }
                    else
                    {
                        newFile.WriteLine("((//30900:{0}:{1:D4}:1:++", date.ToString(HeaderDateMask), GetKOI8RString(objid));
                    }
                }
                // With V29122018OfMaket30900 set, the total line is the stored feeder whose
                // CodeInMaket is "3.1", closed with ":==" only if one was found. Otherwise the
                // total line is the fImbalance sum.
                if (ARM.Config.Instance.V29122018OfMaket30900)
                {
                    bool imbalanceFounded = false;
                    foreach (FiderGrInfo fInfo in fidersList)
                    {
                        if (fInfo.CodeInMaket == "3.1")
                        {
                            imbalanceFounded = true;
                            newFile.Write("(3.1):{0}", fInfo.SumVal.ToStringOur(fInfo.SumVal == 0 ? ZeroMask : NumberMask).Replace('.', DecSeparator));
                            for (int i = 0; i < IntPeriod; i++)
                                newFile.Write(":{0}", fInfo.Val[i].Val.ToStringOur(fInfo.Val[i].Val == 0 ? ZeroMask : NumberMask).Replace('.', DecSeparator));
                            // Slot IntPeriod is written on the SummerToWinter day, and on any
                            // other day unless without4950HH is set.
                            if (withhhHH || !without4950HH)
                            {
                                newFile.Write(":{0}", fInfo.Val[IntPeriod].Val.ToStringOur(NumberMask).Replace('.', DecSeparator));
                            }
                        }
                    }
                    if (imbalanceFounded)
                        newFile.WriteLine(":==");
                }
                else
                {
                    newFile.Write("(3.1):{0}", fImbalance.SumVal.ToStringOur(fImbalance.SumVal == 0 ? ZeroMask : NumberMask).Replace('.', DecSeparator));
                    for (var i = 0; i < IntPeriod; i++)
                        newFile.Write(":{0}", fImbalance.Val[i].Val.ToStringOur(fImbalance.Val[i].Val == 0 ? ZeroMask : NumberMask).Replace('.', DecSeparator));
                    if (withhhHH || !without4950HH)
                    {
                        newFile.Write(":{0}", fImbalance.Val[IntPeriod].Val.ToStringOur(NumberMask).Replace('.', DecSeparator));
                    }
                    newFile.WriteLine(":==");
                }
                foreach (var fInfo in fidersList)
                {
                    // Under the flag the "3.1" feeder was already written as the total line, so it
                    // is skipped here.
                    if ((ARM.Config.Instance.V29122018OfMaket30900) && (fInfo.CodeInMaket == "3.1")) continue;

                    // A CodeInMaket of "prefix_code" is split: the prefix goes before the summary
                    // as "prefix:", and the code becomes the last field unless UseObjectIdFor30900
                    // puts objid there. Example: "A_17" writes "(3.1.N):A:S:...:17:==", the shape
                    // DoParsing reads back with the flag on.
                    var lSupplierCode = fInfo.CodeInMaket.IndexOf("_") >= 0 ? fInfo.CodeInMaket.Split('_')[1] : fInfo.CodeInMaket;

                    newFile.Write("(3.1.N):{1}{0}", fInfo.SumVal.ToStringOur(fInfo.SumVal == 0 ? ZeroMask : NumberMask).Replace('.', DecSeparator),
                         fInfo.CodeInMaket.IndexOf("_") >= 0 ? fInfo.CodeInMaket.Split('_')[0] + ":" : String.Empty);

                    // At most the first 24 entries of Val are written, with absent ones shown as
                    // zero in ZeroMask; j stops the loop after the 24th.
                    var j = 0;
                    foreach (var val in fInfo.Val)
                    {
                        if (val.DataPresent)
                        {
                            newFile.Write(":{0}", val.Val.ToStringOur(val.Val == 0 ? ZeroMask : NumberMask).Replace('.', DecSeparator));
                        }
                        else
                        {
                            newFile.Write(":{0}", 0.ToString(ZeroMask).Replace('.', DecSeparator));
                        }
                        j++;
                        if (j > 23) break;
                    }                  
                    // The entry at index 24 follows the same rule as the total line and is written
                    // as zero when absent.
                    if (withhhHH || !without4950HH)
                        newFile.Write(":{0}", (fInfo.Val[24].DataPresent ? fInfo.Val[24].Val.ToStringOur(NumberMask) : 0.ToString(ZeroMask)).Replace('.', DecSeparator));
                    newFile.Write(":{0}", ARM.Config.Instance.UseObjectIdFor30900 ? objid : lSupplierCode);
                    newFile.WriteLine(":==");
                }

                // NeedCRAfterData puts an empty line between the data and the trailer.
                if (NeedCRAfterData)
                {
                    newFile.WriteLine("");
                }

                if (end_file)
                {
                    newFile.WriteLine("==))");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Stores the parsed lines through the shared AddToDataBaseCommon as graph data.
        /// </summary>
        public override SMaketProcessingResult AddToDataBase(int inTaskID, SMaketItem myIMaket)
        {
            return AddToDataBaseCommon(inTaskID, myIMaket, DBProcessTypeEnum.Graph);
        }

    }
}
