/*
 * Adds Serial, EicCode and a NodeParam Hashtable to ecTreeNode, and makes Clone copy them together
 * with the inherited fields.
 */
using System.Collections;
using System.Windows.Forms;
namespace ARM
{
    /// <summary>
    /// Узел для дерева для Просмотра показаний
    /// </summary>
    public class ViewTreeNode : ecTreeNode
    {
        public long Serial { get; set; }
        public string EicCode { get; set; }

        public System.Collections.Hashtable NodeParam = null;

        /// <summary>
        /// base.Clone returns a node of the same runtime type with its children cloned, which the
        /// cast relies on. The Hashtable copy is shallow and shares its keys and values.
        /// </summary>
        public override object Clone()
        {
            ViewTreeNode newNode = (ViewTreeNode)base.Clone();
            newNode.IdReal = this.IdReal;
            newNode.TypeDenom = this.TypeDenom;
            newNode.EType = this.EType;
            newNode.Serial = this.Serial;
            newNode.EicCode = this.EicCode;

            newNode.NodeParam = this.NodeParam == null ? null : (Hashtable)this.NodeParam.Clone();

            return newNode;
        }

    }
}
