using System;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Узел-дерево (для всего ПО), для Регистрации опроса
    /// </summary>
    public class GroupTreeNode : TreeNode
    {
        /// <summary>
        /// Name holds the group id, optionally followed by "-" and a fider id; idGroup parses
        /// the part before "-".
        /// </summary>
        public int idGroup { get => int.Parse(this.Name.Split('-')[0]); }
        public int idFider { get {
                // For example, Name "12-345" gives idFider 345, and a Name without "-" gives -1.
                if (this.Name.Contains("-"))
                {
                    var n = this.Name.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                    return int.Parse(n[1]);
                }
                return -1;
            }
        }

        private string nodeType;
        /// <summary>
        /// Тип узла: ROOT, GROUP, FIDER
        /// </summary>
        public string NodeType
        {
            get { return this.nodeType; }
            set { this.nodeType = value; }
        }
    }
}
