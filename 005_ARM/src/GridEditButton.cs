/*
 * Defines a narrow, fixed-width, read-only DataGridView button column whose header and cells all
 * show "..." on light gray, with the caller's btName as the column Name.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ARM
{
    public class GridEditButton : DataGridViewButtonColumn
    {
        public GridEditButton(string btName)
        {
            HeaderText = "...";
            Name = btName;
            ReadOnly = true;
            Text = "...";
            Width = 20;
            AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            Resizable = DataGridViewTriState.False;
            UseColumnTextForButtonValue = true;
            this.DefaultCellStyle.BackColor = Color.LightGray;
            this.DefaultCellStyle.SelectionBackColor = Color.LightGray;
            this.DefaultCellStyle.SelectionForeColor = Color.Black;
        }
    }
}
