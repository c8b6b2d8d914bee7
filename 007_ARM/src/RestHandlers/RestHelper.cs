/*
 * Holds content-type constants, a shared ecLogger that must be assigned before Log runs, and
 * helpers that format exceptions and dates.
 */
using System;

namespace ARM.RestHandlers
{
  public static class RestHelper
  {
    public const string ApplicationJsonContentType = "application/json";
    public const string ImagePngContentType = "image/png";
    public const string PlainTextContentType = "text/plain";
    public static ecLogger Logger;

    public static void Log(Exception ex)
    {
      IntPtr winPtr = RestHelper.Logger.WinPtr;
      RestHelper.Logger.WinPtr = IntPtr.Zero;
      // WinPtr is cleared for this write and restored afterwards.
      RestHelper.Logger.ToLog(string.Format("Error {0} in{1} {2}{1} Data: {3}{1} Messege: {4}{1}", ex.InnerException, Environment.NewLine, ex.StackTrace, ex.Data, ex.Message));
      RestHelper.Logger.WinPtr = winPtr;
    }

    public static string GetStrDate(DateTime date)
    {
      return MainVar.DateToDateFormat(date.Date);
    }

    public static string GetStrDate(DateTime date, TimeSpan time)
    {
      // Adds the time as minutes to midnight of date, so 14:30 gives that date at 14:30:00; a time
      // over a day rolls into the next date.
      return MainVar.DateToDateTimeFormat(date.Date.AddMinutes(time.TotalMinutes));
    }
  }
}
