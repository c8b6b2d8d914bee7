/*
 * Request statuses, numbered in order from Primary (0) to Rejected (3).
 */
namespace ARM {
    
    public enum IBSReqStatus {
        Primary,
        New,
        Accepted,
        Rejected,
    }
}
