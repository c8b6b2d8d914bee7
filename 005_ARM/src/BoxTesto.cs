/*
 * A diagram element that keeps RTF text and draws it as plain text inside its rectangle. The RTF
 * string is the only serialized state; plain text, font and colour are derived from it by Parse on
 * the next Draw and reset whenever rtf is assigned. Select hands the whole RTF to an editor
 * RichTextBox, and CopyFrom copies it between elements.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// A box with formatted (RTF) text. The text is drawn with the font and colour of its first
    /// character; the RTF itself is kept, so the editor gets it back whole.
    /// </summary>
    [Serializable]
    public class BoxTesto : Ele
    {
        private string rtfText = "";
        /// <summary>
        /// Null means not yet parsed; these fields are NonSerialized, so after deserialization the
        /// first Draw parses again.
        /// </summary>
        [NonSerialized] private string plain;
        [NonSerialized] private Font font;
        [NonSerialized] private Color color;

        public BoxTesto()
        {
            rot = false;
        }

        public BoxTesto(int x, int y, int x1, int y1)
            : this()
        {
            X = x;
            Y = y;
            X1 = x1;
            Y1 = y1;
            Selected = true;
            endMoveRedim();
        }

        [Category(" "), Description("Текстовий блок")]
        public string ObjectType { get { return "Text box"; } }

        [Browsable(false)]
        public string rtf
        {
            get { return rtfText; }
            // Null is stored as an empty string, and clearing plain forces a new parse on the next
            // Draw.
            set { rtfText = value ?? ""; plain = null; }
        }

        private void Parse()
        {
            if (plain != null) return;
            plain = "";
            font = new Font("Arial", 10f);
            color = penColor;
            try
            {
                using (RichTextBox r = new RichTextBox())
                {
                    // A value without the RTF header is loaded as plain text, so it is still
                    // shown.
                    if (rtfText.StartsWith("{\\rtf")) r.Rtf = rtfText; else r.Text = rtfText;
                    plain = r.Text;
                    // An empty selection at position 0 makes SelectionFont and SelectionColor give
                    // the first character's formatting.
                    r.Select(0, 0);
                    if (r.SelectionFont != null) font = (Font)r.SelectionFont.Clone();
                    color = r.SelectionColor;
                }
            }
            catch
            {
                // If loading fails the raw string is drawn, with the Arial 10 and pen colour set
                // above.
                plain = rtfText;
            }
        }

        public override void Select(RichTextBox r)
        {
            if (r == null) return;
            try { r.Rtf = rtfText; } catch { r.Text = rtfText; }
        }

        public override void CopyFrom(Ele ele)
        {
            copyStdProp(ele, this);
            if (ele is BoxTesto) rtf = ((BoxTesto)ele).rtf;
        }

        public override void Draw(Graphics g, int dx, int dy, float zoom)
        {
            Parse();
            RectangleF r = new RectangleF((Math.Min(X, X1) + dx) * zoom, (Math.Min(Y, Y1) + dy) * zoom, Width * zoom, Height * zoom);
            Brush b = getBrush(dx, dy, zoom);
            if (b != null)
            {
                g.FillRectangle(b, r);
                b.Dispose();
            }
            using (Pen p = new Pen(Selected ? Trasparency(Color.Red, 120) : penColor, scaledPenWidth(zoom)))
            {
                p.DashStyle = dashStyle;
                if (showBorder || Selected) g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
            }
            // Font size follows zoom but never drops below 1 point; a fully transparent parsed
            // colour falls back to the pen colour.
            using (Font f = new Font(font.FontFamily, Math.Max(1f, font.Size * zoom), font.Style))
            using (SolidBrush tb = new SolidBrush(color.A == 0 ? penColor : color))
                g.DrawString(plain, f, tb, r);
        }
    }
}
