/*
 * Element states, numbered from Normal (0) to UserColored (4) in order.
 */
namespace ARM {
    
    public enum ElemState {
        Normal,
        Off,
        Limit1,
        Maximum,
        UserColored,
    }
}
