using System;
using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    /// <summary>
    /// Base of the windows the main form hosts in its panel. Id names what the window shows (a
    /// scheme file path or a database id); MainF keeps it in Tag to find the window again.
    /// useMDI tells whether such windows open as MDI children (the editor turns it off).
    /// </summary>
    public class fForm : KryptonForm
    {
        public static bool useMDI = false;

        public string Id { get; set; }

        public fForm()
        {
            Id = "";
        }

        /// <summary>
        /// Lays the controls out again after the window was scaled; forms with their own layout
        /// override it.
        /// </summary>
        public virtual void AdjustControlsEx()
        {
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            AdjustControlsEx();
        }
    }
}
