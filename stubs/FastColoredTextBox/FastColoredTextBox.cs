// Stand-in for the FastColoredTextBox library: the code only imports the namespace and uses no type of it.
namespace FastColoredTextBoxNS
{
    internal static class ImportedNamespace { }
}
