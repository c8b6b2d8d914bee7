/*
 * Classifies a date as a regular day or a daylight-saving transition day, with the transition
 * tests delegated to MainVar, and holds cell-count constants for those transitions.
 */
using System;

namespace ARM.UI
{
    public static class DayLightSavingTime
    {
        public const int WTSShiftHourCell = 3;
        public const int WTSShiftHalfHourCell = 6;
        public const int WTSShift15MinCell = 12;
        public const int STWShiftHourCell = 24;
        public const int STWShiftHalfHourCell = 48;
        public const int STWShift15MinCell = 96;

        public static int GetWTSShiftCell(int integration)
        {
            // Integer division: integration 60, 30 or 15 gives 3, 6 or 12, matching the WTS
            // constants, while zero throws DivideByZeroException.
            return 180 / integration;
        }

        public static EDayLightSavingType GetDayLightSavingTime(DateTime dt, bool UseDaylightSaving)
        {
            if (!UseDaylightSaving)
            {
                return EDayLightSavingType.RegularDate;
            }
            // Checked first, so a date passing both MainVar tests counts as SummerToWinter.
            if (MainVar.SummerToWinter(dt))   // летнее
            {
                return EDayLightSavingType.SummerToWinter;
            }
            if (MainVar.WinterToSummer(dt))   // зимнее
            {
                return EDayLightSavingType.WinterToSummer;
            }
            return EDayLightSavingType.RegularDate;
        }
    }
}
