/*
 * Paints the panel as a normal Krypton panel, then draws the assigned testShape onto it whenever
 * one is set.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ARM
{
    public class MyKryptonPanel : ComponentFactory.Krypton.Toolkit.KryptonPanel
    {
        public Ele testShape = null;

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // The base paint runs first so that the shape is drawn on top of the panel background.
            base.OnPaint(e);

            if (this.testShape != null)
            {
                Graphics g = e.Graphics;
                testShape.Draw(g, 0, 0, 1f);
            }
        }
    }
}
