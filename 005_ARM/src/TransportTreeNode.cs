using System;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Узел-дерево (для всего ПО), для Предприятий и трансформаторов
    /// </summary>
    public class TransportTreeNode : TreeNode
    {
        /// <summary>
        /// Название энергопредприятия
        /// </summary>
        private string nameEnt;
        public string NameEnt
        {
            get { return this.nameEnt; }
            set { this.nameEnt = value; }
        }

        public int Id
        {
            // Name must hold a decimal integer. Convert.ToInt32 gives 0 for null and throws for
            // any other non-numeric text.
            get { return Convert.ToInt32(this.Name); }
        }
    }
}
