// Stand-in for the Krypton toolkit (ComponentFactory.Krypton.Toolkit): each control is the plain
// Windows Forms control underneath, with only the members the suite calls.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    public class KryptonManager : Component
    {
        public KryptonManager(IContainer container) { if (container != null) container.Add(this); }
        /// <summary>
        /// Here this only stores the value, and no control in this stub reads it. In Krypton,
        /// setting the global palette mode restyles every Krypton control.
        /// </summary>
        public PaletteModeManager GlobalPaletteMode { get; set; } = PaletteModeManager.Office2007Blue;
    }

    public static class KryptonMessageBox
    {
        /// <summary>
        /// This shows the plain Windows Forms message box with the same arguments, where Krypton
        /// shows its own palette-drawn dialog.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(text, caption, buttons, icon); }
    }

    public class KryptonForm : Form { }

    // Designers cast panels (and the panels of split containers) to ISupportInitialize.
    public class KryptonPanel : Panel, ISupportInitialize
    {
        /// <summary>
        /// Here this and the other palette and style fields in this file (PaletteMode, the *Style
        /// fields) are plain fields that nothing reads, so they change nothing on screen. In
        /// Krypton they select how the control is drawn.
        /// </summary>
        public PaletteMode PaletteMode;
        public PaletteBackStyle PanelBackStyle;
        // Layout waits from BeginInit to EndInit, so changes made in between dock in one pass.
        public void BeginInit() { SuspendLayout(); }
        public void EndInit() { ResumeLayout(); }
    }

    public class KryptonSplitterPanel : KryptonPanel { }

    // Panel1/Panel2 are KryptonSplitterPanels filling the split container's own panels.
    public class KryptonSplitContainer : SplitContainer
    {
        public SeparatorStyle SeparatorStyle;
        public new KryptonSplitterPanel Panel1 { get; } = new KryptonSplitterPanel { Dock = DockStyle.Fill };
        public new KryptonSplitterPanel Panel2 { get; } = new KryptonSplitterPanel { Dock = DockStyle.Fill };
        public KryptonSplitContainer() { base.Panel1.Controls.Add(Panel1); base.Panel2.Controls.Add(Panel2); }
        // Krypton takes a width of 0 (no splitter; MainF sets it when the tree is hidden); the plain container's least is 1.
        public new int SplitterWidth { get { return base.SplitterWidth; } set { base.SplitterWidth = Math.Max(1, value); } }
    }

    public class KryptonButton : Button
    {
        public PaletteMode PaletteMode;
        public ButtonStyle ButtonStyle;
        public readonly PaletteState StateCommon = new PaletteState(), StateNormal = new PaletteState(), StateDisabled = new PaletteState(),
            StatePressed = new PaletteState(), StateTracking = new PaletteState();
        public readonly ContentValues Values;
        public KryptonButton()
        {
            TextImageRelation = TextImageRelation.ImageBeforeText;
            Values = new ContentValues(() => Text, s => Text = s, ShowImage);
        }
        protected virtual void ShowImage(Image image) { Image = image; }
    }

    // A button that toggles Checked on each click and then shows ImageStates.ImageCheckedNormal.
    public class KryptonCheckButton : KryptonButton
    {
        bool isChecked;
        public bool Checked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                ShowImage(Values.Image);
                BackColor = value ? SystemColors.ControlDark : Color.Empty;
            }
        }
        protected override void ShowImage(Image image) { Image = isChecked && Values.ImageStates.ImageCheckedNormal != null ? Values.ImageStates.ImageCheckedNormal : image; }
        protected override void OnClick(EventArgs e) { Checked = !Checked; base.OnClick(e); }
    }

    public class KryptonLabel : Label
    {
        public PaletteMode PaletteMode;
        public LabelStyle LabelStyle;
        public readonly PaletteState StateCommon = new PaletteState(), StateNormal = new PaletteState(), StateDisabled = new PaletteState();
        public readonly ContentValues Values;
        public KryptonLabel()
        {
            AutoSize = true;
            ImageAlign = ContentAlignment.MiddleLeft;
            Values = new ContentValues(() => Text, s => Text = s, i => { Image = i; Padding = new Padding(i == null ? 0 : i.Width + 2, 0, 0, 0); });
        }
    }

    public class KryptonWrapLabel : Label
    {
        public LabelStyle LabelStyle;
        public readonly PaletteState StateCommon = new PaletteState(), StateNormal = new PaletteState(), StateDisabled = new PaletteState();
        public KryptonWrapLabel() { AutoSize = true; }
    }

    public class KryptonCheckBox : CheckBox
    {
        public LabelStyle LabelStyle;
        public readonly ContentValues Values;
        public KryptonCheckBox()
        {
            AutoSize = true;
            TextImageRelation = TextImageRelation.ImageBeforeText;
            Values = new ContentValues(() => Text, s => Text = s, i => Image = i);
        }
    }

    public class KryptonTextBox : TextBox
    {
        public PaletteMode PaletteMode;
        public InputControlStyle InputControlStyle;
        public readonly PaletteState StateCommon = new PaletteState(), StateNormal = new PaletteState(), StateDisabled = new PaletteState(), StateActive = new PaletteState();
    }

    public class KryptonComboBox : ComboBox, ISupportInitialize
    {
        public PaletteMode PaletteMode;
        public InputControlStyle InputControlStyle;
        public PaletteBackStyle DropBackStyle;
        public ButtonStyle DropButtonStyle, ItemStyle;
        public readonly PaletteState StateCommon = new PaletteState(), StateNormal = new PaletteState(), StateActive = new PaletteState();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class KryptonNumericUpDown : NumericUpDown
    {
        public bool AlwaysActive;
    }

    public class KryptonDateTimePicker : DateTimePicker
    {
        public DateTime CalendarTodayDate = DateTime.Today;
        public string CalendarTodayText;
        /// <summary>
        /// The getter always returns Value, and any value that is not a DateTime (null or
        /// DBNull.Value) is ignored. Krypton's picker instead accepts null or DBNull to show no
        /// date and then returns DBNull.
        /// </summary>
        public object ValueNullable { get { return Value; } set { if (value is DateTime) Value = (DateTime)value; } }
    }

    public class KryptonRichTextBox : RichTextBox { }
    public class KryptonListBox : ListBox { }
    public class KryptonCheckedListBox : CheckedListBox { }
    public class KryptonTreeView : TreeView { }

    public class KryptonDataGridView : DataGridView
    {
        public PaletteMode PaletteMode;
        public readonly GridStyles GridStyles = new GridStyles();
        public readonly PaletteState StateCommon = new PaletteState();
    }

    // A thin separating line.
    public class KryptonBorderEdge : Control
    {
        public KryptonBorderEdge() { BackColor = SystemColors.ControlDark; Size = new Size(50, 1); }
    }

    // A group box whose content goes into .Panel; Values.Heading is its caption.
    public class KryptonGroupBox : GroupBox, ISupportInitialize
    {
        public readonly KryptonPanel Panel = new KryptonPanel { Dock = DockStyle.Fill };
        public readonly ContentValues Values;
        public KryptonGroupBox()
        {
            Controls.Add(Panel);
            Values = new ContentValues(() => Text, s => Text = s, null);
        }
        // Controls added to the box itself rather than to .Panel stay in front of the panel.
        protected override void OnControlAdded(ControlEventArgs e) { base.OnControlAdded(e); if (e.Control != Panel) e.Control.BringToFront(); }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public enum ButtonEnabled { True, False, Container }

    public class ButtonSpecHeaderGroup : Component
    {
        internal readonly Button View = new Button { FlatStyle = FlatStyle.Flat, Dock = DockStyle.Right, Width = 22, TabStop = false };
        readonly ToolTip tip = new ToolTip();
        PaletteButtonSpecStyle type;
        ButtonCheckState isChecked;
        string toolTipBody;
        public event EventHandler Click;
        internal KryptonHeaderGroup Owner;
        public string UniqueName;
        public LabelStyle ToolTipStyle;
        public ButtonSpecHeaderGroup()
        {
            View.FlatAppearance.BorderSize = 0;
            // An arrow spec toggles its header group's Collapsed before the spec's own Click runs.
            View.Click += (s, e) =>
            {
                if (Owner != null && (type == PaletteButtonSpecStyle.ArrowUp || type == PaletteButtonSpecStyle.ArrowDown)) Owner.Collapsed = !Owner.Collapsed;
                if (Click != null) Click(this, e);
            };
        }
        public PaletteButtonSpecStyle Type { get { return type; } set { type = value; Show(); } }
        public ButtonCheckState Checked { get { return isChecked; } set { isChecked = value; Show(); } }
        public Image Image { get { return View.Image; } set { View.Image = value; Show(); } }
        public string ToolTipBody { get { return toolTipBody; } set { toolTipBody = value; tip.SetToolTip(View, value); } }
        public ButtonEnabled Enabled { get { return enabled; } set { enabled = value; View.Enabled = value != ButtonEnabled.False; } }
        ButtonEnabled enabled = ButtonEnabled.Container;
        public bool Visible { get { return visible; } set { visible = value; View.Visible = value; } }
        bool visible = true;
        /// <summary>
        /// Arrow and close specs show a Unicode glyph as button text in place of the palette images
        /// Krypton draws. An Image that has been set clears the glyph, and a Checked state only
        /// gives the flat button a one-pixel border.
        /// </summary>
        void Show()
        {
            View.Text = View.Image != null ? "" : type == PaletteButtonSpecStyle.ArrowUp ? "\u25B2" : type == PaletteButtonSpecStyle.ArrowDown ? "\u25BC" :
                type == PaletteButtonSpecStyle.Close ? "\u00D7" : "";
            View.FlatAppearance.BorderSize = isChecked == ButtonCheckState.Checked ? 1 : 0;
        }
    }

    public class ButtonSpecHeaderGroupCollection : Collection<ButtonSpecHeaderGroup>
    {
        readonly KryptonHeaderGroup owner;
        internal ButtonSpecHeaderGroupCollection(KryptonHeaderGroup owner) { this.owner = owner; }
        public void AddRange(ButtonSpecHeaderGroup[] specs) { foreach (ButtonSpecHeaderGroup s in specs) Add(s); }
        protected override void InsertItem(int index, ButtonSpecHeaderGroup item) { base.InsertItem(index, item); item.Owner = owner; owner.Header.Controls.Add(item.View); }
        protected override void RemoveItem(int index) { owner.Header.Controls.Remove(this[index].View); base.RemoveItem(index); }
    }

    // A panel with a primary header (heading, image, button specs) on top, a secondary header
    // below, and the content in .Panel; collapsing leaves only the primary header.
    public class KryptonHeaderGroup : Panel, ISupportInitialize
    {
        internal readonly Panel Header = new Panel { Dock = DockStyle.Top, Height = 24, BackColor = SystemColors.ActiveCaption, BorderStyle = BorderStyle.FixedSingle };
        readonly Label primary = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, ImageAlign = ContentAlignment.MiddleLeft, ForeColor = SystemColors.ActiveCaptionText };
        readonly Label secondary = new Label { Dock = DockStyle.Bottom, Height = 20, TextAlign = ContentAlignment.MiddleLeft, BackColor = SystemColors.InactiveCaption };
        bool collapsed;
        int expandedHeight;
        public PaletteMode PaletteMode;
        public PaletteBackStyle GroupBackStyle;
        public PaletteBorderStyle GroupBorderStyle;
        public HeaderStyle HeaderStylePrimary, HeaderStyleSecondary = HeaderStyle.Secondary;
        public HeaderGroupCollapsedTarget CollapseTarget;
        public bool AllowButtonSpecToolTips;
        public readonly PaletteState StateNormal = new PaletteState(), StateDisabled = new PaletteState();
        public readonly KryptonPanel Panel = new KryptonPanel { Dock = DockStyle.Fill };
        public readonly ContentValues ValuesPrimary, ValuesSecondary;
        public readonly ButtonSpecHeaderGroupCollection ButtonSpecs;

        public KryptonHeaderGroup()
        {
            Header.Controls.Add(primary);
            primary.Click += (s, e) => OnClick(e);
            Header.Click += (s, e) => OnClick(e);
            Controls.Add(Panel);
            Controls.Add(Header);
            Controls.Add(secondary);
            ButtonSpecs = new ButtonSpecHeaderGroupCollection(this);
            ValuesPrimary = new ContentValues(() => primary.Text, s => primary.Text = s, SetImage);
            ValuesSecondary = new ContentValues(() => secondary.Text, s => secondary.Text = s, null);
            ValuesPrimary.Heading = "Heading";
            ValuesSecondary.Heading = "Description";
        }
        // Controls added to the group itself rather than to .Panel stay in front of the panel.
        protected override void OnControlAdded(ControlEventArgs e) { base.OnControlAdded(e); if (e.Control != Panel && e.Control != Header && e.Control != secondary) e.Control.BringToFront(); }
        void SetImage(Image image)
        {
            primary.Image = image;
            primary.Padding = new Padding(image == null ? 0 : image.Width + 4, 0, 0, 0);
        }
        bool showPrimary = true, showSecondary = true;
        public bool HeaderVisiblePrimary { get { return showPrimary; } set { showPrimary = value; Header.Visible = value; } }
        public bool HeaderVisibleSecondary { get { return showSecondary; } set { showSecondary = value; secondary.Visible = value && !collapsed; } }
        public bool Collapsed
        {
            get { return collapsed; }
            set
            {
                if (collapsed == value) return;
                if (value && Dock != DockStyle.Fill) expandedHeight = Height;
                collapsed = value;
                Panel.Visible = !value;
                secondary.Visible = showSecondary && !value;
                if (value) FitCollapsed();
                else if (expandedHeight > Header.Height && (Dock == DockStyle.Top || Dock == DockStyle.Bottom || Dock == DockStyle.None)) Height = expandedHeight;
            }
        }
        // Collapsed, a group stacked at the top or bottom is only as high as its primary header.
        void FitCollapsed() { if (collapsed && (Dock == DockStyle.Top || Dock == DockStyle.Bottom || Dock == DockStyle.None)) Height = Header.Height; }
        protected override void OnDockChanged(EventArgs e) { base.OnDockChanged(e); FitCollapsed(); }
        // The panel takes the group's new size at once, even while a designer holds the group's layout: Mono recomputes
        // anchored controls' distances at ResumeLayout(false), and a panel still at its default size would push those
        // anchored right (ParamFilter's Filter button) out of sight.
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); LayoutEngine.Layout(this, new LayoutEventArgs(this, "Bounds")); }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
