/*
 * Draws an image stretched over the element's box, with a frame when a border is wanted, while
 * selected, or when no image is set. The image setter stores a new Bitmap built from the given
 * image rather than the given object itself. CopyFrom takes the standard properties and the
 * source's image.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace ARM
{
    /// <summary>
    /// A picture stretched over the box, framed when showBorder is set.
    /// </summary>
    [Serializable]
    public class ImgBox : Ele
    {
        private Image image;

        public ImgBox()
        {
            rot = false;
            showBorder = false;
        }

        public ImgBox(int x, int y, int x1, int y1)
            : this()
        {
            X = x;
            Y = y;
            X1 = x1;
            Y1 = y1;
            Selected = true;
            endMoveRedim();
        }

        [Category(" "), Description("Зображення")]
        public string ObjectType { get { return "Image"; } }

        [Category("Загальний вигляд"), Description("Зображення")]
        public Image img
        {
            get { return image; }
            // A new Bitmap is built from the given image, so the stored image does not depend on
            // the caller keeping its own; null clears it.
            set { image = value == null ? null : new Bitmap(value); }
        }

        public override void CopyFrom(Ele ele)
        {
            copyStdProp(ele, this);
            // The same Bitmap object is shared with the source, not a new one.
            if (ele is ImgBox) image = ((ImgBox)ele).image;
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            // Uses the smaller corner on each axis, so a box whose X1 or Y1 lies before X or Y
            // still draws from its top-left.
            RectangleF r = new RectangleF((Math.Min(X, X1) + dx) * zoom, (Math.Min(Y, Y1) + dy) * zoom, Width * zoom, Height * zoom);
            if (image != null) g.DrawImage(image, r);
            if (showBorder || Selected || image == null)
                using (Pen p = new Pen(Selected ? Trasparency(Color.Red, 120) : penColor, scaledPenWidth(zoom)))
                {
                    // A dotted frame marks a box with no image yet.
                    p.DashStyle = image == null ? System.Drawing.Drawing2D.DashStyle.Dot : dashStyle;
                    g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
                }
        }
    }
}
