using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Узел-дерево (для нормативных потерь), для Предприятий и их услуг
    /// </summary>
    public class LossTreeNode : TreeNode
    {
        /// <summary>
        /// Признак группы
        /// </summary>
        public bool IsDir { get; set; }

        public LossTreeNode()
        {

        }
        /// <summary>
        /// The same image is used whether the node is selected or not.
        /// </summary>
        public LossTreeNode(string name, string text, int imgIndex, bool isDir)
        {
            this.Name = name;
            this.Text = text;
            this.ImageIndex = this.SelectedImageIndex = imgIndex;
            IsDir = isDir;
        }
    }
}
