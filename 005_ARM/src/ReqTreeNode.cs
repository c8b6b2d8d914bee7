using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Узел для дерева Регистрации опроса
    /// </summary>
    public class ReqTreeNode : TreeNode
    {
        /// <summary>
        /// These fields are filled from one row of v_ReqTree by LoadReqTree.addNode.
        /// </summary>
        public int IdReal { get; set; }
        public string TypeNode { get; set; }
        public bool IsActive { get; set; }
        public int Mode { get; set; }
        public int IdSchet { get; set; }

    }
}
