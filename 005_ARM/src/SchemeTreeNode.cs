/*
 * Tree node wrapping a DbScheme, which must be set before Init copies its Id, Name and Description
 * into the node's name, text and tooltip and picks an image by Denom. SetSchemeName changes the
 * scheme name and the node text together, then calls CommitUpdate.
 */
using System.Windows.Forms;

namespace ARM
{
    public class SchemeTreeNode : TreeNode
    {
        public DbScheme Scheme { get; set; }

        public void Init(ContextMenuStrip pMenu, ImageList ilConfTree)
        {
            this.Name = Scheme.Id.ToString();
            this.Text = Scheme.Name;
            this.ToolTipText = Scheme.Description;
            this.ContextMenuStrip = pMenu;
            if (ilConfTree != null)
            {
                int img = ilConfTree.Images.IndexOfKey(Scheme.Denom);
                if (img == -1) img = ilConfTree.Images.IndexOfKey("EMPTY");
                this.ImageIndex = img;
                this.SelectedImageIndex = this.ImageIndex;
            }
        }
        public void SetSchemeName(string name)
        {
            Scheme.Name = name;
            this.Text = name;
            Scheme.CommitUpdate();
        }
    }
}
