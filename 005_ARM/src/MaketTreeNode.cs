using System;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Узел-дерево (для всего ПО), для Макетов и балансов
    /// </summary>
    public class MaketTreeNode : TreeNode
    {
        /// <summary>
        /// Название энергопредприятия
        /// </summary>
        public string NameEnt { get; set; }
        /// <summary>
        /// Id трансфорсатора из ВД
        /// </summary>
        public int IdTransport { get; set; }
        /// <summary>
        /// Все собранные направления для макетов
        /// </summary>
        public TrDirs Direction { get; set; }
        /// <summary>
        /// Тип - группа или ТТ / ТН
        /// </summary>
        public bool IsDir { get; set; }

        public int Id
        {
            // Name must hold a decimal integer. Convert.ToInt32 gives 0 for null and throws for
            // any other non-numeric text.
            get => Convert.ToInt32(this.Name);
        }

        public MaketTreeNode()
        {

        }
        /// <summary>
        /// The same image is used whether the node is selected or not.
        /// </summary>
        public MaketTreeNode(string name, string text, int imgIndex, bool isDir)
        {
            this.Name = name;
            this.Text = text;
            this.ImageIndex = this.SelectedImageIndex = imgIndex;
            IsDir = isDir;
        }
    }
}
