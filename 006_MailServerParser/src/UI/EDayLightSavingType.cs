namespace ARM.UI
{
    /// <summary>
    /// What a day is for the clocks; SummerToWinter, the 25-hour day, is 0 (the 30817 writer writes
    /// 25 values when the check gives 0).
    /// </summary>
    public enum EDayLightSavingType
    {
        SummerToWinter = 0,
        WinterToSummer = 1,
        RegularDate = 2
    }
}
