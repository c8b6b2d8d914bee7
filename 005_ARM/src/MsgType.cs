/*
 * Message severities, from ERROR (1) to TRACE (5); Error, Warn and INFO are aliases that share
 * those values.
 */
namespace ARM {
    public enum MsgType {
        ERROR = 1,
        WARNING = 2,
        MSG = 3,
        DEBUG = 4,
        TRACE = 5,
        Error = ERROR,
        Warn = WARNING,
        INFO = MSG,
    }
}
