using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Узел для дерева для Редактирования конфигурации
    /// </summary>
    public class ConfTreeNode : ecTreeNode
    {
        /// <summary>
        /// Признак THashDel
        /// </summary>
        public bool IsDel { get; set; }
        /// <summary>
        /// ID типа объекта (THash)
        /// </summary>
        public int IDType { get; set; }
        /// <summary>
        /// Тип объекта (напр: EDM, PS, PORT)
        /// </summary>
        public string TypeName { get; set; }

        //признак запрета на изменение
        private bool _readonly = false;
        /// <summary>
        /// Setting true spreads to every current child. Setting false only clears this node when no
        /// ancestor is read-only.
        /// </summary>
        public bool ReadOnly 
        {
            get
            {
                return _readonly;
            }
            set
            {
                // Children are not cleared on false, so unlocking a parent leaves its subtree
                // locked.
                if (value)
                {
                    _readonly = value;
                    foreach (ConfTreeNode node in this.Nodes)
                    {
                        node.ReadOnly = _readonly;
                    }
                }
                else
                {
                    // Every parent is assumed to be a ConfTreeNode; any other node type as parent
                    // throws a NullReferenceException.
                    if (_readonly && !GetParentsRdOnly(this))
                        _readonly = false;
                }

            }
        }

        /// <summary>
        /// Walks up to the root and returns true as soon as any ancestor has ReadOnly set; the node
        /// itself is not checked.
        /// </summary>
        public bool GetParentsRdOnly(TreeNode node)
        {
            if (node.Parent == null)
                return false;
            else
                return (node.Parent as ConfTreeNode).ReadOnly ? true : GetParentsRdOnly(node.Parent);
        }


        //дополнительный признак запрета (сделан, чтобы не повлиять на общественнoе сознание)
        public bool ReadOnlyForUser = false;
    }
}
