/*
 * Tree node bound to a scheme element and its SchemeControl. Init names the node by the index that
 * GetElementIndex returns on sc.s. Its text is the caption, or, when that is empty, cObject plus
 * that index and the element's class name. Its image is chosen by element type, falling back to
 * "EMPTY".
 */
using System.Windows.Forms;

namespace ARM
{
    public class ElementTreeNode : TreeNode
    {
        public Ele ele { get; set; }
        public SchemeControl scheme { get; set; }


        public void Init(ContextMenuStrip pMenu, ImageList ilConfTree, SchemeControl sc, Ele el)
        {
            this.scheme = sc;
            this.ele = el;
            this.Name = sc.s.GetElementIndex(el).ToString();
            this.Text = string.IsNullOrEmpty(ele.Caption)  ? Properties.CommonResource.cObject + this.Name + " (" + ele.GetType().Name + ")" : ele.Caption;

            this.ContextMenuStrip = pMenu;
            if (ilConfTree != null)
            {
                int img = ilConfTree.Images.IndexOfKey(ele.Type.ToString());
                if (img == -1) img = ilConfTree.Images.IndexOfKey("EMPTY");
                this.ImageIndex = img;
                this.SelectedImageIndex = this.ImageIndex;
            }
        }
    }
}
