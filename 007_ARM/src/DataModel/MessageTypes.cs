namespace ARM.DataModel.enums
{
    /// <summary>
    /// Window messages the main window handles.
    /// </summary>
    public enum MessageTypes
    {
        /// <summary>A log line from ecLogger (BSTR in WParam).</summary>
        LOG_MESSAGE = ecLogger.WM_ecLOGGER,
        /// <summary>The number of the request in work (WParam), 0 for none.</summary>
        REQUEST_NUMBER = ecLogger.WM_ecLOGGER_StepProgress + 1,
    }
}
