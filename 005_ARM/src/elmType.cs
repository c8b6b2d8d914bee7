/*
 * Element kinds, numbered from etNone (0) through etMeasurer (6).
 */
namespace ARM {
    
    public enum ElmType {
        etNone,
        etMeter,
        etSwitch,
        etFider,
        etGroup,
        etInvertor,
        etMeasurer,
    }
}
