/*
 * Group display modes, numbered 0 (Default) through 3 (Exclude) in declaration order.
 */
namespace ARM {
    
    public enum GroupDisplay {
        Default,
        Intersect,
        Xor,
        Exclude,
    }
}
