/*
 * A ViewTreeNode that also carries an integer IdEnt property.
 */
namespace ARM
{
    public class FillTreeNode : ViewTreeNode
    {
        public int IdEnt { get; set; }
    }
}
