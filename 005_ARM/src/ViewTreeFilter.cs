using System.Collections.Generic;
namespace ARM
{
    /// <summary>
    /// класс для хранения "настроек" фильтра дерева вида
    /// </summary>

    public class ViewTreeFilter
    {
        /// <summary>
        /// One condition per entry; each one matches a node type and a parameter against a list of
        /// allowed values.
        /// </summary>
        public List<ViewTreeFilterCond> cond;
    }
    public class ViewTreeFilterCond
    {
        public string denom;   //tnode.typedenom - значение
        public string param;   //tnode.nodeparam.paramdenom
        public List<string> val;     //tnode.nodeparam.paramval

    }
}
