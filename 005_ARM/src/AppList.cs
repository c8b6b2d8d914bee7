namespace ARM {
    /// <summary>
    /// Numbering starts at 100 and is not contiguous; the last two sit at 199 and 198, out of
    /// order, so new entries must not reuse those values.
    /// </summary>
    public enum AppList {
        /// <summary>
        /// NONE is -1, outside the numbered range.
        /// </summary>
        NONE = -1,
        ALL = 100, // 0x00000064
        ARM = 101, // 0x00000065
        CONF = 102, // 0x00000066
        REQUESTER = 103, // 0x00000067
        GEN_REPORT = 104, // 0x00000068
        REPLICATOR = 105, // 0x00000069
        MAILSERV = 106, // 0x0000006A
        MNEMOSCHEMES = 107, // 0x0000006B
        HASPMANAGER = 108, // 0x0000006C
        MANUAL = 109, // 0x0000006D
        BACKUP_DB = 110, // 0x0000006E
        DATAGEN = 111, // 0x0000006F
        MONITOR = 112, // 0x00000070
        ecWEB = 113, // 0x00000071
        DB_INSPECTOR = 114, // 0x00000072
        IBS = 115, // 0x00000073
        ecFileService = 116, // 0x00000074
        ecBaseFunc = 117, // 0x00000075
        DATASERVER = 118, // 0x00000076
        ecServicesManager = 119, // 0x00000077
        ecBalance_04 = 120, // 0x00000078
        ecScada = 121, // 0x00000079
        ecPayment = 122, // 0x0000007A
        APIServer = 123, // 0x0000007B
        APIClient = 124, // 0x0000007C
        selteLix = ecScada, // SCADA workstation (ARM.exe)
        Veldavo_Reimport = 199, // 0x000000C7
        Veldavo_Dashboard_OL = 198, // 0x000000C6
    }
}
