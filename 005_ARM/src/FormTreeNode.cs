/*
 * A tree node and a tool-strip button, each with a field typed as the other; the node also holds
 * treeObj.
 */
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Класс элемента дерева форм
    /// </summary>
    public class FormTreeNode : TreeNode
    {
        public object treeObj;
        public FormToolStripButton formToolStripButton;
    }

    public class FormToolStripButton : ToolStripButton
    {
        public FormTreeNode formTreeNode;
    }
}
