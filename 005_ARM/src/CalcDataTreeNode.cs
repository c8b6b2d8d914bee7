using System.Windows.Forms;
namespace ARM
{
    /// <summary>
    /// Узел для дерева для Просмотра показаний - новое/расчётные данные
    /// </summary>
    public class CalcDataTreeNode : ViewTreeNode
    {
        /// <summary>
        /// флаг для группы
        /// </summary>
        private bool isDir;
        /// <summary>
        /// This field is separate from and independent of ConfTreeNode.ReadOnlyForUser.
        /// </summary>
        public bool ReadOnlyForUser = false;

        public bool IsDir
        {
            get { return this.isDir; }
            set { this.isDir = value; }
        }

        public CalcDataTreeNode()
        {

        }

        /// <summary>
        /// The same image is used whether the node is selected or not.
        /// </summary>
        public CalcDataTreeNode(string name, string text, int imgIndex, bool isDir) : base()
        {
            this.Name = name;
            this.Text = text;
            this.ImageIndex = this.SelectedImageIndex = imgIndex;
            IsDir = isDir;
        }
    }
}
