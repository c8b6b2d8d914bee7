// Stand-in for the Select.HtmlToPdf library: the code only imports the namespace and uses no type of it.
namespace Select.HtmlToPdf
{
    internal static class ImportedNamespace { }
}
