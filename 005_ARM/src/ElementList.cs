namespace ARM {
    /// <summary>
    /// Menu items start at 1000 and buttons at 1020, leaving 1011 to 1019 free.
    /// </summary>
    public enum ElementList {
        mnJournalAlarms = 1000, // 0x00000FA0
        mnJurnalEvent = 1001, // 0x00000FA1
        mnJournalTU = 1002, // 0x00000FA2
        mnDevSost = 1003, // 0x00000FA3
        mnJournalTC = 1004, // 0x00000FA4
        mnJournalCrash = 1005, // 0x00000FA5
        mnJournalActivity = 1006, // 0x00000FA6
        mnJournalRetro = 1007, // 0x00000FA7
        mnTransparant = 1008, // 0x00000FA8
        mnBalance = 1009, // 0x00000FA9
        mnViewData = 1010, // 0x00000FAA
        /// <summary>
        /// Button values run contiguously from 1020 to 1029.
        /// </summary>
        btConfirm = 1020, // 0x00000FBC
        btConfirmAllInScheme = 1021, // 0x00000FBD
        btConfirmAll = 1022, // 0x00000FBE
        btnColorSource = 1023, // 0x00000FBF
        btnFilterPriority = 1024, // 0x00000FC0
        btnFilterCount = 1025, // 0x00000FC1
        btnFilterAlarmType = 1026, // 0x00000FC2
        btnFilterDate = 1027, // 0x00000FC3
        btnFilterState = 1028, // 0x00000FC4
        btnShowEvents = 1029, // 0x00000FC5
    }
}
