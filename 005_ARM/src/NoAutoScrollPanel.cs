/*
 * A Krypton panel that keeps its scroll position when a child control takes focus and filters
 * mouse-wheel scrolling by modifier keys. Holding Shift turns the wheel into horizontal scrolling,
 * and holding Ctrl ignores the wheel. Setting AutoScrollPosition through this class raises
 * AutoScrollPositionChenged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    /// <summary>
    /// Панель без автоскролинга
    /// </summary>
    public class NoAutoScrollPanel : KryptonPanel
    {
        /// <summary>
        /// Событие при изменении вертикального положения
        /// </summary>
        public event EventHandler AutoScrollPositionChenged;
        /// <summary>
        /// Вызов события при изменении вертикального положения
        /// </summary>
        protected virtual void OnAutoScrollPositionChenged()
        {
            EventHandler handler = AutoScrollPositionChenged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Because of the new keyword, the event fires only when the position is set through a
        /// NoAutoScrollPanel reference, not through a base-type reference or when the user scrolls.
        /// </summary>
        public new Point AutoScrollPosition
        {
            get
            {
                return base.AutoScrollPosition;
            }
            set
            {
                base.AutoScrollPosition = value;
                this.OnAutoScrollPositionChenged();
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public NoAutoScrollPanel()
            : base()
        {
            // Double buffering with all painting in WM_PAINT reduces flicker while the panel
            // redraws.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }


        /// <summary>
        /// Returning the current display location leaves the scroll position unchanged when focus
        /// moves to a child that is out of view.
        /// </summary>
        protected override Point ScrollToControl(Control activeControl)
        {
            return DisplayRectangle.Location;
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (VScroll && (Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                // With the vertical scrollbar hidden, the base handler scrolls horizontally; the
                // scrollbar is restored right after.
                VScroll = false;
                base.OnMouseWheel(e);
                VScroll = true;
            }
            else
            {
                // When Ctrl is held, the wheel event is dropped and the panel does not scroll.
                if ((Control.ModifierKeys & Keys.Control) != Keys.Control)
                    base.OnMouseWheel(e);
            }

        }


    }
}
