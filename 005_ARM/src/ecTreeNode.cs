using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Узел-дерево (для всего ПО)
    /// Содержит информацию об объекте
    /// </summary>
    public class ecTreeNode : TreeNode
    {
        /// <summary>
        /// ID объекта из БД
        /// </summary>
        public int IdReal { get; set; }
        /// <summary>
        /// Тип объекта (EC - область, SS - ПС или др.)
        /// </summary>
        public string TypeDenom { get; set; }
        /// <summary>
        /// EType - ЭТИП, обозначающий прибор ДВОРЯНИН, или какой-то другой, ТЗХ-шный
        /// </summary>
        public int EType { get; set; }

        /// <summary>
        /// True only for the exact upper-case denomination "FIDER"; a null TypeDenom gives false.
        /// </summary>
        public bool IsFider { get => TypeDenom == "FIDER"; }

    }
}
