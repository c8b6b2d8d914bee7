// Stand-in for the Krypton toolkit (ComponentFactory.Krypton.Toolkit): the palette enums and the
// palette/value holders the designers set. Palette and style values are held; they change nothing on screen.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    public enum PaletteMode { Global, ProfessionalSystem, ProfessionalOffice2003, Office2007Blue, Office2007Silver, Office2007Black, SparkleBlue, SparkleOrange, SparklePurple, Custom }
    public enum PaletteModeManager { ProfessionalSystem, ProfessionalOffice2003, Office2007Blue, Office2007Silver, Office2007Black, SparkleBlue, SparkleOrange, SparklePurple, Custom }
    public enum PaletteBackStyle { ButtonStandalone, ButtonAlternate, ControlClient, ControlAlternate, ControlGroupBox, ControlCustom1, ControlCustom2, FormMain, PanelClient, PanelAlternate }
    public enum PaletteBorderStyle { ButtonStandalone, ButtonAlternate, ControlClient, ControlGroupBox, FormMain }
    public enum PaletteButtonSpecStyle { Generic, Close, Context, Next, Previous, ArrowLeft, ArrowRight, ArrowUp, ArrowDown, DropDown, PinVertical, PinHorizontal }
    public enum PaletteRelativeAlign { Inherit, Near, Center, Far }
    public enum PaletteTextTrim { Inherit, Hide, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
    public enum PaletteImageStyle { Inherit, Stretch, Tile, CenterMiddle }
    public enum LabelStyle { NormalControl, BoldControl, ItalicControl, TitleControl, NormalPanel, BoldPanel, ItalicPanel, TitlePanel, GroupBoxCaption, ToolTip }
    public enum ButtonStyle { Standalone, Alternate, LowProfile, ButtonSpec, Cluster, Gallery, NavigatorStack, NavigatorOverflow, NavigatorMini, InputControl, ListItem, Form, FormClose }
    public enum HeaderStyle { Primary, Secondary, DockActive, DockInactive, Form, Calendar, Custom1, Custom2 }
    public enum InputControlStyle { Standalone, Ribbon, Custom1 }
    public enum GridStyle { List, Sheet, Custom1 }
    public enum DataGridViewStyle { List, Sheet, Custom1, Mixed }
    public enum SeparatorStyle { LowProfile, HighProfile, HighInternalProfile, Custom1 }
    public enum ButtonCheckState { NotCheckButton, Unchecked, Checked }
    public enum HeaderGroupCollapsedTarget { CollapsedToPrimary, CollapsedToSecondary, CollapsedToBoth }

    public class PaletteText
    {
        public Font Font;
        public PaletteRelativeAlign TextH, TextV;
        public PaletteTextTrim Trim;
        public PaletteImageStyle ImageStyle;
        public Color Color1, Color2;
    }

    public class PaletteContent
    {
        public Font Font;
        public Padding Padding = new Padding(-1);
        public readonly PaletteText ShortText = new PaletteText(), LongText = new PaletteText();
    }

    public class PaletteBack
    {
        public Color Color1, Color2;
    }

    // One holder for every state object (StateCommon, StateNormal, ..., and the nested ComboBox,
    // Item and HeaderPrimary parts); the nested parts are made on first use.
    public class PaletteState : PaletteText
    {
        public PaletteBackStyle BackStyle;
        public readonly PaletteContent Content = new PaletteContent();
        public readonly PaletteBack Back = new PaletteBack(), Border = new PaletteBack();
        public readonly PaletteText ShortText = new PaletteText(), LongText = new PaletteText();
        PaletteState comboBox, item, headerPrimary, headerSecondary;
        public PaletteState ComboBox { get { return comboBox ?? (comboBox = new PaletteState()); } }
        public PaletteState Item { get { return item ?? (item = new PaletteState()); } }
        public PaletteState HeaderPrimary { get { return headerPrimary ?? (headerPrimary = new PaletteState()); } }
        public PaletteState HeaderSecondary { get { return headerSecondary ?? (headerSecondary = new PaletteState()); } }
    }

    public class ImageStates
    {
        public Image ImageNormal, ImageDisabled, ImagePressed, ImageTracking, ImageCheckedNormal, ImageCheckedPressed, ImageCheckedTracking;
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
