using System;

namespace Common
{
    /// <summary>
    /// The maket a task exchanges; the number is its ms_maket.idmaket (idmaket 9 is the 30817
    /// "P" variant, read and written by the 30817 parser).
    /// </summary>
    public enum MaketTypes
    {
        Maket_30817 = 1,
        Maket_30900 = 2,
        MaketJournal = 3,
        Maket_GenerateXLS = 4,
        Maket_DATAHUB_XLS = 5,
        Maket_MoldovaRB = 6,
        Maket_MoldovaXLS = 7
    }

    public enum EnergyUnits
    {
        KWt = 0,
        MWt = 1
    }

    /// <summary>
    /// What a value is; the number is the data type addtodata takes (8 readings, 29 load profile,
    /// 30 profile readings, 31 quality values). The order matters: Graph and R60 go through
    /// addtodata, InstantlyValues through AddToQuality.
    /// </summary>
    public enum DBProcessTypeEnum
    {
        Autoread = 8,
        Graph = 29,
        R60 = 30,
        InstantlyValues = 31
    }

    /// <summary>
    /// How a maket turned out, from best to worst: the consolidation keeps the worst.
    /// </summary>
    public enum eMaketReturnCode
    {
        DataOk = 0,
        DataError = 1,
        DontSend = 2
    }

    /// <summary>
    /// The result of parsing, storing or writing a maket.
    /// </summary>
    public struct SMaketProcessingResult
    {
        public eMaketReturnCode ReturnCode;
        /// <summary>Share of the expected values present, in percent.</summary>
        public int DataPercentage;
        /// <summary>Records the written data in the archive of sent makets; the host runs it once the maket is out.</summary>
        public Action DataArchiveRequest;

        public SMaketProcessingResult(int dataPercentage)
        {
            ReturnCode = eMaketReturnCode.DataOk;
            DataPercentage = dataPercentage;
            DataArchiveRequest = null;
        }
    }

    /// <summary>
    /// The manual (UPPD) way of sending a maket: first its data are archived for checking, then the
    /// checked data are sent.
    /// </summary>
    public enum UPPDManualStep
    {
        None = 0,
        UPPD_DATA_ASKING = 1,
        UPPD_DATA_SENDING = 2
    }

    /// <summary>Stage of a row in the archive of sent makets (ms_arcdata.stage).</summary>
    public static class UPPD_ARC_STAGE
    {
        public const int DATA_ASKING = 24;
        public const int DATA_SENDING = 25;
    }

    /// <summary>State of a row in the archive of sent makets (ms_arcdata.state).</summary>
    public static class UPPD_ARC_STATE
    {
        public const int ALLOW_TO_SEND = 1;
    }

    /// <summary>Message levels of WWErrors.ToConsole.</summary>
    public static class Errors
    {
        public enum eMSG
        {
            Error = 1,
            Warning = 2,
            WarningExtended = 3
        }
    }

    public static class WMessageLevel
    {
        public const int ErrorConvertingData = 1;
        public const int Notification = 3;
    }

    /// <summary>Report periods of a task's "-period" argument.</summary>
    public enum EventTask
    {
        EventperiodСутки = 0,
        EventperiodМесяц = 1,
        EventperiodТекущийДень = 2,
        EventperiodТекущийМесяц = 3,
        EventperiodДата_Дата = 4
    }
}
