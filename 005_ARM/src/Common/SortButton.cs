/*
 * A small button that switches the tree's sort order between Alphabet and Number on each click,
 * shows it as "A-Z" or "1-9", and then raises BtnSortClickEvent so the owner can re-sort by
 * SortOrder.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ARM.Common
{
    /// <summary>
    /// Кнопка порядка сортировки дерева: щелчок переключает по номеру / по алфавиту и
    /// сообщает BtnSortClickEvent
    /// </summary>
    public class SortButton : UserControl
    {
        private readonly Button btn;
        private TreeSortOrder sortOrder = TreeSortOrder.Number;

        public event EventHandler BtnSortClickEvent;

        public SortButton()
        {
            btn = new Button { Dock = DockStyle.Fill, FlatStyle = FlatStyle.Flat, Font = new Font(FontFamily.GenericSansSerif, 7f) };
            btn.Click += (s, e) =>
            {
                // Any order other than Alphabet, including ones shown as "-", switches to
                // Alphabet.
                SortOrder = SortOrder == TreeSortOrder.Alphabet ? TreeSortOrder.Number : TreeSortOrder.Alphabet;
                // Raised after the order changes, so handlers read the new value.
                BtnSortClickEvent?.Invoke(this, e);
            };
            Controls.Add(btn);
            // Set through the property so the button text is filled in from the start.
            SortOrder = TreeSortOrder.Number;
        }

        public TreeSortOrder SortOrder
        {
            get { return sortOrder; }
            set
            {
                sortOrder = value;
                btn.Text = value == TreeSortOrder.Alphabet ? "A-Z" : value == TreeSortOrder.Number ? "1-9" : "-";
            }
        }
    }
}
