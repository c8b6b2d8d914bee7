using System;

namespace Common
{
    /// <summary>
    /// A mail task (ms_tasks) with the format settings of its maket.
    /// </summary>
    public class MailTaskRecord
    {
        public int TaskId;
        public int TransportId;
        public int MaketId;
        public string ObjectId;
        public string DateMask;
        public string NumberMask;
        public char DecimalSeparator;
        public string ZeroValue;
        public string NullValue;
        public string DrMask;
        public string FileMask;
        public bool FinalCR;
        public bool FinalColon;
        public bool RawIdAsGroupId;
        public bool IsForecast;
        public bool Without4950HH;
        public bool H25AtNaturalPosition;
        public bool SendFullDataOnly;
        public bool IsFiderListFromRP;
        public UPPDManualStep UPPDManualStep;
        public EnergyUnits EnergyUnit;
    }

    /// <summary>
    /// One value of a feeder's day.
    /// </summary>
    public struct SVal
    {
        public double Val;
        public bool DataPresent;
    }

    /// <summary>
    /// A feeder channel's hourly values of one day, as a maket writes them.
    /// </summary>
    public class FiderGrInfo
    {
        public int IdFider;
        public DateTime Dt;
        public ARM.MainVar.FiderAccTypes FiderType;
        public int Dr;
        public string CodeInMaket;
        public double SumVal;
        public SVal[] Val;
        public SMaketProcessingResult DataIntegrity;

        public FiderGrInfo(int id, int count)
        {
            IdFider = id;
            Val = new SVal[count];
        }
    }

    /// <summary>
    /// A report as rt_report describes it.
    /// </summary>
    public class ReportParams
    {
        public int reportId;
        public int reportXls = -1;
        public int chooseFiders;
        public int pageNum = 1;
        public string templateFile;
        public string ext;
        public string sha1;
        public string selFiders;
        public string reportName;
    }
}
