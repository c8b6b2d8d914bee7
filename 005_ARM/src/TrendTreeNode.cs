/*
 * Tree node holding a type string and an id. The four Is properties compare TypeDenom
 * case-sensitively, so a type outside those four strings, or null, makes all of them false.
 */
using System.Windows.Forms;

namespace ARM
{
    // Node for VEDOM, TREND, GROUP, ROOT

    public class TrendTreeNode : TreeNode
    {
        private string typeDenom;
        private int id;

        public string TypeDenom { get { return typeDenom; } set { typeDenom = value; } }
        public int Id { get { return id; } set { id = value; } }
        public bool IsTrend { get { return TypeDenom == "TREND"; } }
        public bool IsVedom { get { return TypeDenom == "VEDOM"; } }
        public bool IsGroup { get { return TypeDenom == "GROUP"; } }
        public bool IsRoot { get { return TypeDenom == "ROOT"; } }
    }
}
