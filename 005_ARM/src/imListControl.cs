using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Список картинок дерева конфигурации; картинки типов узлов добавляет DM.LoadTreeImg из
    /// sp_TypeNode, здесь - отметка связи "alinkblue" (пустая заглушка)
    /// </summary>
    public class imListControl : Component
    {
        public ImageList ilConfTree;

        public imListControl()
        {
            ilConfTree = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            ilConfTree.Images.Add("alinkblue", new Bitmap(16, 16));
            // TreeSignalSelect accepts only nodes with image 296, the signal image
            while (ilConfTree.Images.Count < 296) ilConfTree.Images.Add(new Bitmap(16, 16));
            ilConfTree.Images.Add("SIGNAL", new Bitmap(16, 16));
        }
    }
}
