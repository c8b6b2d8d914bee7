/*
 * Describes a language by its name, native name, ISO code and culture, and redeclares Equals and
 * GetHashCode so implementers define how two languages compare.
 */
namespace ARM {
    public interface ILanguageTemplate {
        
        string Name { get; set; }
        
        string NativeName { get; set; }
        
        string ISOCode { get; set; }
        
        string Culture { get; set; }
        
        bool Equals(object obj);
        
        int GetHashCode();
    }
}
