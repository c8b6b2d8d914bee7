/*
 * Shows a control as an auto-closing drop-down under another control, widened to match it, and
 * defines vocabRow, a value/text pair whose ToString gives the text for lists.
 */
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Показывает элемент управления всплывающим окном под другим элементом
    /// </summary>
    public class PopupHelper
    {
        private readonly ToolStripDropDown drop;
        private readonly Control content;

        public PopupHelper(Control content)
        {
            this.content = content;
            drop = new ToolStripDropDown { Padding = Padding.Empty, AutoClose = true };
            // AutoSize is off so the host keeps the size set here and in Show.
            drop.Items.Add(new ToolStripControlHost(content) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = content.Size });
        }

        public void Show(Control under)
        {
            // The content is widened to the anchor before the host is resized, so both match; the
            // height stays as it was.
            content.Width = under.Width;
            drop.Items[0].Size = content.Size;
            // An offset of the anchor's height places the popup right below it.
            drop.Show(under, 0, under.Height);
        }
    }

    /// <summary>
    /// Элемент словаря: значение и текст
    /// </summary>
    public class vocabRow
    {
        public string val;
        public string txt;

        public vocabRow(string val, string txt)
        {
            this.val = val;
            this.txt = txt;
        }

        public override string ToString()
        {
            return txt;
        }
    }
}
