// Stand-in for the Krypton toolkit (ComponentFactory.Krypton.Toolkit): the palette enums and the
// palette/value holders the designers set. Palette and style values are held; they change nothing on screen.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    public enum PaletteMode { Global }
    public enum PaletteModeManager { ProfessionalSystem, ProfessionalOffice2003, Office2007Blue, Office2007Silver, Office2007Black, SparkleBlue, SparkleOrange, SparklePurple }
    public enum PaletteBackStyle { ButtonAlternate, ControlClient, ControlCustom2, ControlGroupBox, FormMain, PanelClient }
    public enum PaletteBorderStyle { ButtonAlternate }
    public enum PaletteButtonSpecStyle { Generic, Close, ArrowUp, ArrowDown }
    public enum PaletteRelativeAlign { Inherit, Center }
    public enum PaletteTextTrim { Inherit }
    public enum PaletteImageStyle { Inherit, Stretch }
    public enum LabelStyle { NormalControl, NormalPanel, TitlePanel, GroupBoxCaption }
    public enum ButtonStyle { Standalone, InputControl, ListItem }
    public enum HeaderStyle { Primary, Secondary, Calendar }
    public enum InputControlStyle { Standalone }
    public enum GridStyle { List }
    public enum DataGridViewStyle { List }
    public enum SeparatorStyle { HighProfile }
    public enum ButtonCheckState { NotCheckButton, Checked }
    public enum HeaderGroupCollapsedTarget { CollapsedToPrimary }

    public class PaletteText
    {
        public Font Font;
        public PaletteRelativeAlign TextH;
        public PaletteTextTrim Trim;
        public PaletteImageStyle ImageStyle;
    }

    public class PaletteContent
    {
        public Font Font;
        public Padding Padding = new Padding(-1);
        public readonly PaletteText ShortText = new PaletteText();
    }

    public class PaletteBack
    {
        public Color Color1;
    }

    // One holder for every state object (StateCommon, StateNormal, ..., and the nested ComboBox,
    // Item and HeaderPrimary parts); the nested parts are made on first use.
    public class PaletteState : PaletteText
    {
        public PaletteBackStyle BackStyle;
        public readonly PaletteContent Content = new PaletteContent();
        public readonly PaletteBack Back = new PaletteBack();
        public readonly PaletteText ShortText = new PaletteText();
        PaletteState comboBox, item, headerPrimary;
        public PaletteState ComboBox { get { return comboBox ?? (comboBox = new PaletteState()); } }
        public PaletteState Item { get { return item ?? (item = new PaletteState()); } }
        public PaletteState HeaderPrimary { get { return headerPrimary ?? (headerPrimary = new PaletteState()); } }
    }

    public class ImageStates
    {
        public Image ImageCheckedNormal, ImageCheckedPressed, ImageCheckedTracking;
    }

    // Text/Heading and Image of a control's Values (or of a header) go to the control that shows
    // them; ExtraText and Description are held.
    public class ContentValues
    {
        readonly Func<string> getText; readonly Action<string> setText; readonly Action<Image> setImage;
        Image image;
        public string ExtraText, Description;
        public readonly ImageStates ImageStates = new ImageStates();
        public ContentValues(Func<string> getText, Action<string> setText, Action<Image> setImage)
        { this.getText = getText; this.setText = setText; this.setImage = setImage; }
        public string Text { get { return getText(); } set { setText(value); } }
        public string Heading { get { return getText(); } set { setText(value); } }
        public Image Image { get { return image; } set { image = value; if (setImage != null) setImage(value); } }
    }

    public class GridStyles
    {
        public DataGridViewStyle Style;
        public PaletteBackStyle StyleBackground;
        public GridStyle StyleColumn, StyleRow, StyleDataCells;
    }
}
