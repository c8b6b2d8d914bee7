/*
 * Draws a scheme text element in four steps: places the box from its two corners, shifted by dx/dy
 * and scaled by zoom; rotates it about its centre if needed; fills and frames it; then writes the
 * text inside. Text, font and alignments carry over through Copy and CopyFrom. A numeric value
 * becomes text through the format string, the unit factor and the unit name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// A text in a box: the box is filled and framed as the element says, the text is drawn in
    /// penColor with CharFont scaled by zoom and aligned by StrAllignH/StrAllignV. TIObject and
    /// TUObject put their value into text through UpdateValue.
    /// </summary>
    [Serializable]
    public class Stext : Ele
    {
        private string txt = "";
        private Font charFont = new Font("Arial", 10f);
        private StringAlignment alH = StringAlignment.Near;
        private StringAlignment alV = StringAlignment.Near;

        public Stext()
        {
            // A new text element is drawn without a frame unless it is selected.
            showBorder = false;
            rot = true;
        }

        public Stext(int x, int y, int x1, int y1)
            : this()
        {
            X = x;
            Y = y;
            X1 = x1;
            Y1 = y1;
            Selected = true;
            endMoveRedim();
        }

        [Category(" "), Description("Текст")]
        public string text { get { return txt; } set { txt = value ?? ""; } }

        [Category("Загальний вигляд"), Description("Шрифт")]
        public Font CharFont { get { return charFont; } set { if (value != null) charFont = value; } }

        [Category("Загальний вигляд"), Description("Вирівнювання по горизонталі")]
        public StringAlignment StrAllignH { get { return alH; } set { alH = value; } }

        [Category("Загальний вигляд"), Description("Вирівнювання по вертикалі")]
        public StringAlignment StrAllignV { get { return alV; } set { alV = value; } }

        [Category("Загальний вигляд"), Description("Формат значення ({0} - значення, {1} - одиниці)")]
        public string ValueFormat { get { return valFormat; } set { valFormat = string.IsNullOrEmpty(value) ? "{0}" : value; } }

        [Category("Загальний вигляд"), Description("Кут повороту")]
        public int Rotation { get { return _rotation; } set { _rotation = value; } }

        public override void Select(RichTextBox r)
        {
            if (r == null) return;
            r.Text = txt;
            r.SelectAll();
            r.SelectionFont = charFont;
            r.SelectionColor = penColor;
        }

        public override Ele Copy()
        {
            Stext s = (Stext)base.Copy();
            s.Selected = true;
            return s;
        }

        public override void CopyFrom(Ele ele)
        {
            copyStdProp(ele, this);
            Stext s = ele as Stext;
            if (s != null)
            {
                txt = s.txt;
                // The same Font object is assigned, so both elements share it.
                charFont = s.charFont;
                alH = s.alH;
                alV = s.alV;
            }
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            // Min picks the left and top edges whatever the corner order; e.g. X=10, X1=4, dx=2,
            // zoom=2 gives a left edge of (4+2)*2=12.
            RectangleF r = new RectangleF((Math.Min(X, X1) + dx) * zoom, (Math.Min(Y, Y1) + dy) * zoom, Width * zoom, Height * zoom);
            GraphicsState st = null;
            // Rotation about the box centre moves the origin there, rotates, and moves it back;
            // the saved state is restored at the end so later elements are drawn unrotated.
            if (_rotation != 0)
            {
                st = g.Save();
                g.TranslateTransform(r.X + r.Width / 2, r.Y + r.Height / 2);
                g.RotateTransform(_rotation);
                g.TranslateTransform(-(r.X + r.Width / 2), -(r.Y + r.Height / 2));
            }
            Brush b = getBrush(dx, dy, zoom);
            // With no brush the box stays unfilled; the brush made here is disposed after filling.
            if (b != null)
            {
                g.FillRectangle(b, r);
                b.Dispose();
            }
            using (Pen p = new Pen(Selected ? Trasparency(Color.Red, 120) : penColor, scaledPenWidth(zoom)))
            {
                p.DashStyle = dashStyle;
                // A selected element always shows its frame, in translucent red, whatever
                // showBorder says.
                if (showBorder || Selected) g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
                if (active && unState)
                {
                    p.DashStyle = DashStyle.Dot;
                    p.Color = Trasparency(Color.Red, 120);
                    g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
                }
            }
            // The scaled size is kept at 1 or more because Font rejects sizes of zero or less;
            // e.g. size 10 at zoom 0.05 gives 0.5, drawn as 1.
            float size = Math.Max(1f, charFont.Size * zoom);
            using (Font f = new Font(charFont.FontFamily, size, charFont.Style, charFont.Unit))
            using (SolidBrush tb = new SolidBrush(penColor))
            using (StringFormat sf = new StringFormat())
            {
                sf.Alignment = alH;
                sf.LineAlignment = alV;
                g.DrawString(txt, f, tb, r, sf);
            }
            // The orange triangle in the top-left corner appears when any bound signal reports
            // Error; the first signal counts only while the element is active.
            if ((active && id > 0 && sigStatus == eSignalStatus.Error) || (idTS > 0 && sigTS_Status == eSignalStatus.Error) || (idTI > 0 && sigTI_Status == eSignalStatus.Error))
                DrawTriangle(g, new Rectangle((int)r.X, (int)r.Y, (int)(10 * zoom), (int)(10 * zoom)), 0, Brushes.DarkOrange);
            if (st != null) g.Restore(st);
        }

        /// <summary>
        /// A plain text shows the value with ValueFormat when it is bound to a signal.
        /// </summary>
        public override void UpdateValue(double val)
        {
            // NaN leaves the previous text in place.
            if (double.IsNaN(val)) return;
            // {0} is the value times unitKoef and {1} the unit name; e.g. format "{0:F1} {1}", val
            // 2.5, unitKoef 1000, unitName "V" gives "2500.0 V", with the decimal sign set by the
            // current culture.
            text = string.Format(valFormat, val * unitKoef, unitName);
            oldval = curval;
        }
    }
}
