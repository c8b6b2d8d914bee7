/*
 * Hosts one scheme drawing, kept in the Shapes field s, and lets it be edited, run, loaded and
 * saved. Painting goes through DrawScheme: it draws the background, picture, grid and A4 frame in
 * screen pixels, then asks s to draw its elements with the offset (dx,dy) and the zoom. Loading
 * from a file, a MemoryStream or an sc_scheme row always ends in Install, and saving always goes
 * through Write. Setting Active runs DoStart, which starts the elements, collects their signals
 * and loads the placards; a timer then repeats OnTimer to save moved placards, refresh changed
 * signal descriptions and read values. In EditorMode the mouse handlers carry a drag state from
 * press to release, and most editing commands finish with After, which reattaches owners, repaints
 * and raises objectSelected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// The control that holds one scheme (s): draws it with zoom, offset and grid, lets the editor
    /// select, move, resize and place elements, loads and saves .shape files and sc_scheme rows,
    /// and while Active reads the values of the elements' signals every RefreshInterval ms.
    /// Scheme coordinates are screen / Zoom - (dx,dy).
    /// </summary>
    public class SchemeControl : UserControl
    {
        /// <summary>
        /// The current scheme. Install clears it and replaces the whole object, so a reference kept
        /// from before a load points at the old scheme.
        /// </summary>
        public Shapes s;
        /// <summary>
        /// Database access for values, signal descriptions and placards. DoStart replaces it only
        /// when given a non-null module; the database loaders and savers fall back to
        /// MainVar.localDM while it is null.
        /// </summary>
        public DM dm;
        /// <summary>
        /// Picture list used by CreateElement; when null, CreateElement takes ScadaVar.MetafileList
        /// instead.
        /// </summary>
        public List<ScadaVar.MetafileStruct> metafileList;
        /// <summary>
        /// Offset in scheme units, applied before zoom: ToScheme divides the screen point by the
        /// zoom and then subtracts it, so at zoom 2 with dx 10 a screen x of 100 is scheme x 40.
        /// </summary>
        public int dx, dy;
        /// <summary>
        /// Set only by ReadDBSchemeInfo.
        /// </summary>
        public int testId;
        /// <summary>
        /// Placards shown as child controls. LoadTransparants rebuilds the list, Zoom and
        /// ShowTransparant walk it, and SaveTraspLocate writes each one's startLocation.
        /// </summary>
        public List<TransparantControl2> TranspList = new List<TransparantControl2>();

        public event ObjectSelected objectSelected;
        public event OptionChanged optionChanged;

        /// <summary>
        /// Screen pixels per scheme unit. The Zoom setter refuses values of zero or below; Install
        /// alone writes the field directly, to load at 1.
        /// </summary>
        private float zoom = 1f;
        /// <summary>
        /// Grid step in scheme units: dots are drawn above 2, moves snap above 1, and it is the
        /// arrow-key step above 1.
        /// </summary>
        private int grid;
        /// <summary>
        /// "select", or the denom of the element the next drag creates; see Option.
        /// </summary>
        private string option = "select";
        /// <summary>
        /// started marks that DoStart ran for the current elements; isnew stays true until a load
        /// or save; traspLocateChanged is set by SetAutoSaveTraspLocate and cleared by
        /// SaveTraspLocate.
        /// </summary>
        private bool active, started, isnew = true, traspLocateChanged, showTransp = true;
        /// <summary>
        /// A Windows Forms timer, so OnTimer runs on the UI thread together with painting and mouse
        /// handling.
        /// </summary>
        private readonly Timer timer = new Timer();
        /// <summary>
        /// Decoded form of backImage, rebuilt by the BackImage setter and disposed with the
        /// control.
        /// </summary>
        private Image backImg;
        private List<byte> backImage;
        /// <summary>
        /// Every element, including those nested in groups, collected by DoStart; ReadValues and
        /// the signal description refresh work on this list.
        /// </summary>
        private List<Ele> signalEles = new List<Ele>();
        /// <summary>
        /// Comma-separated, quoted, distinct signal ids built by DoStart and passed to
        /// ReadAllSignalsInfo.
        /// </summary>
        private string signalList = "";

        // mouse
        private enum Drag { None, Move, Resize, Points, Band, Create }
        /// <summary>
        /// Current mouse gesture, set on press, used while moving and cleared on release.
        /// </summary>
        private Drag drag = Drag.None;
        /// <summary>
        /// Screen points of the press and of the latest mouse event; Band and the drag offsets are
        /// derived from them.
        /// </summary>
        private Point down, last;
        /// <summary>
        /// Resize handle number returned by HandleAt; a value above 0 means the press hit a handle.
        /// </summary>
        private int handle;

        /// <summary>
        /// Sets the display defaults before creating s, which receives this control as its owner.
        /// </summary>
        public SchemeControl()
        {
            DoubleBuffered = true;
            // ResizeRedraw repaints on every size change, and Selectable lets Focus work, so arrow
            // keys arrive in OnKeyDown.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = Color.White;
            BackGroundColor = Color.White;
            SmoothingMode = SmoothingMode.AntiAlias;
            TextRenderingHint = TextRenderingHint.AntiAlias;
            CompositingQuality = CompositingQuality.Default;
            InterpolationMode = InterpolationMode.Default;
            // Timer period in ms; Active clamps it to at least 100.
            RefreshInterval = 2000;
            ShowTransparant = true;
            CanResize = true;
            s = new Shapes(this);
            // Each tick goes to OnTimer while the timer runs, which is only while Active is true.
            timer.Tick += (o, e) => OnTimer();
        }

        #region Властивості
        /// <summary>
        /// Setting the zoom scales the control by the ratio of new to old zoom. For example, going
        /// from 1 to 1.25 turns an 800x600 control into 1000x750. An embedded or non-resizable
        /// scheme keeps its size. Placards recompute their place and size, and an equal value
        /// returns before any repaint.
        /// </summary>
        public float Zoom
        {
            get { return zoom; }
            set
            {
                if (value <= 0 || value == zoom) return;
                float k = value / zoom;
                zoom = value;
                if (!IsEmbedded && CanResize)
                    Size = new Size((int)Math.Round(Width * k), (int)Math.Round(Height * k));
                foreach (TransparantControl2 t in TranspList) { t.SetCurrentLocation(); t.SetCurrentSize(); }
                redraw(true);
            }
        }

        public string SchemeName { get; set; }
        /// <summary>
        /// Changing the grid repaints, so the dots appear or disappear at once.
        /// </summary>
        public int gridSize { get { return grid; } set { grid = value; redraw(true); } }
        public bool A4 { get; set; }
        public bool CanResize { get; set; }
        public bool IsEmbedded { get; set; }
        public int RefreshInterval { get; set; }
        public bool ShowTransparant
        {
            get { return showTransp; }
            set { showTransp = value; foreach (TransparantControl2 t in TranspList) t.Visible = value; }
        }
        /// <summary>
        /// Reads and writes the current s, so after a load it reports the loaded scheme's type.
        /// </summary>
        public eSchemeType SchemeType { get { return s.schemeType; } set { s.schemeType = value; } }
        public Color BackGroundColor { get; set; }
        public CompositingQuality CompositingQuality { get; set; }
        public InterpolationMode InterpolationMode { get; set; }
        public SmoothingMode SmoothingMode { get; set; }
        public TextRenderingHint TextRenderingHint { get; set; }
        public bool Frozen { get; set; }
        public DateTime HistoryDate { get; set; }
        public Size SchemeSize { get; set; }
        public bool ShowDebug { get; set; }
        public bool EditorMode { get; set; }
        public SchemeContainer SchemeContainer { get; set; }

        [Browsable(false)]
        public bool IsHistory { get { return HistoryDate > new DateTime(1, 1, 2); } }
        [Browsable(false)]
        public bool isDB { get { return s.isDB; } }
        [Browsable(false)]
        public bool isNew { get { return isnew; } }

        /// <summary>
        /// The drawing tool: "select", or the denom of the element to place next.
        /// </summary>
        [Browsable(false)]
        public string Option
        {
            get { return option; }
            set
            {
                // null or empty falls back to "select", which keeps the default cursor; any other
                // tool shows a cross.
                option = string.IsNullOrEmpty(value) ? "select" : value;
                Cursor = option == "select" ? Cursors.Default : Cursors.Cross;
            }
        }

        /// <summary>
        /// The background picture as stored in the scheme (image file bytes).
        /// </summary>
        [Browsable(false)]
        public List<byte> BackImage
        {
            get { return backImage; }
            // The previous picture is disposed before decoding. Bytes that cannot be decoded leave
            // no picture and raise no error. The MemoryStream stays undisposed, which
            // Image.FromStream needs for as long as the image is used.
            set
            {
                backImage = value;
                if (backImg != null) backImg.Dispose();
                backImg = null;
                if (value != null && value.Count > 0)
                    try { backImg = Image.FromStream(new MemoryStream(value.ToArray())); } catch { backImg = null; }
                redraw(true);
            }
        }

        public bool Active
        {
            get { return active; }
            // Turning on runs DoStart unless it already ran, then starts the timer at no less than
            // 100 ms. Turning off stops the timer, calls OnStop on each top-level element and
            // clears started, so the next activation starts the elements again.
            set
            {
                if (value == active) return;
                active = value;
                if (value)
                {
                    if (!started) DoStart(dm);
                    timer.Interval = Math.Max(100, RefreshInterval);
                    timer.Start();
                }
                else
                {
                    timer.Stop();
                    foreach (Ele el in s.List) el.OnStop();
                    started = false;
                }
                redraw(true);
            }
        }
        #endregion

        #region Малювання
        /// <summary>
        /// An embedded scheme is painted by its parent through redraw(Graphics), so the parent area
        /// under it is invalidated as well.
        /// </summary>
        public void redraw(bool all)
        {
            Invalidate();
            if (IsEmbedded && Parent != null) Parent.Invalidate(Bounds);
        }

        /// <summary>
        /// Draws the scheme on g: an embedded scheme at its place in the parent, clipped to it.
        /// </summary>
        public void redraw(Graphics g, bool all)
        {
            // The graphics state is saved and restored so the translation and clip do not carry
            // over into the caller's other drawing. An embedded scheme is shifted to its Left/Top
            // in the parent and clipped to its own size.
            GraphicsState st = g.Save();
            if (IsEmbedded)
            {
                g.TranslateTransform(Left, Top);
                g.SetClip(new Rectangle(0, 0, Width, Height), CombineMode.Intersect);
            }
            DrawScheme(g, false);
            g.Restore(st);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The dashed band is drawn over the scheme in raw screen coordinates, since Band uses
            // the mouse points without converting them.
            DrawScheme(e.Graphics, true);
            if (drag == Drag.Band || drag == Drag.Create)
                using (Pen p = new Pen(Color.Gray, 1) { DashStyle = DashStyle.Dash })
                {
                    Rectangle r = Band();
                    e.Graphics.DrawRectangle(p, r);
                }
        }

        /// <summary>
        /// background is true only when painting the control itself. An embedded scheme never
        /// clears or draws a grid, because it is drawn inside its parent's painting. The background
        /// picture is placed at the offset in pixels and sized mainControlSize times zoom.
        /// </summary>
        private void DrawScheme(Graphics g, bool background)
        {
            g.SmoothingMode = SmoothingMode;
            g.TextRenderingHint = TextRenderingHint;
            g.CompositingQuality = CompositingQuality;
            g.InterpolationMode = InterpolationMode;
            if (background && !IsEmbedded)
            {
                // When BackColor is Transparent, the canvas is cleared with BackGroundColor
                // instead.
                g.Clear(BackColor == Color.Transparent ? BackGroundColor : BackColor);
                if (backImg != null)
                    g.DrawImage(backImg, dx * zoom, dy * zoom, s.mainControlSize.Width * zoom, s.mainControlSize.Height * zoom);
                // Grid dots start at the control's corner, not at the offset, and are skipped when
                // closer than 4 pixels. For example, grid 5 at zoom 0.64 gives 3.2 pixels, so no
                // dots are drawn.
                if (EditorMode && grid > 2 && grid * zoom >= 4)
                    using (SolidBrush b = new SolidBrush(Color.LightGray))
                        for (float x = 0; x < Width; x += grid * zoom)
                            for (float y = 0; y < Height; y += grid * zoom)
                                g.FillRectangle(b, x, y, 1, 1);
                // An A4 sheet converted from millimetres at the element DPI: at 96 dpi its width
                // is 210 / 25.4 * 96, about 794 pixels, before zoom.
                if (A4)
                    using (Pen p = new Pen(Color.Silver) { DashStyle = DashStyle.Dot })
                        g.DrawRectangle(p, 0, 0, Ele.dpix * 210 / 25.4f * zoom, Ele.dpiy * 297 / 25.4f * zoom);
            }
            s.Draw(g, dx, dy, zoom);
            if (ShowDebug)
                g.DrawString(string.Format("{0} {1:0.##} {2}", SchemeName, zoom, s.List.Count), Font, Brushes.Gray, 2, 2);
        }

        /// <summary>
        /// Draws the scheme into image at (x,y) scaled by scale.
        /// </summary>
        public bool CopyToImage(Image image, int x, int y, float scale)
        {
            // Draws only the elements (no background, grid or frame), with the current zoom
            // multiplied by scale, shifted to (x,y). Any exception gives false, for example an
            // image with an indexed pixel format, for which Graphics.FromImage throws.
            try
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.SmoothingMode = SmoothingMode;
                    g.TranslateTransform(x, y);
                    s.Draw(g, dx, dy, zoom * scale);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void zoomIn()
        {
            // Steps are a factor of 1.25: 1, 1.25, 1.5625, ...; zoomOut divides by the same
            // factor.
            Zoom = zoom * 1.25f;
        }

        public void zoomOut()
        {
            Zoom = zoom / 1.25f;
        }
        #endregion

        #region Завантаження та збереження
        /// <summary>
        /// The scheme read from a .shape stream.
        /// </summary>
        private static Shapes Read(Stream st)
        {
            // psSerializationBinder is given each type name read from the stream to resolve. A
            // root object that is not a Shapes makes the cast throw, and the loaders catch that.
            BinaryFormatter f = new BinaryFormatter();
            f.Binder = new psSerializationBinder();
            return (Shapes)f.Deserialize(st);
        }

        /// <summary>
        /// beforeSave runs first. When zoomed and resizable, the stored size is the control size
        /// divided by the zoom, so a scheme shown at zoom 2 as 1600x1200 is saved as 800x600.
        /// </summary>
        private void Write(Stream st)
        {
            s.beforeSave(this);
            if (zoom != 1f && CanResize)
                s.mainControlSize = new Size((int)(Width / zoom), (int)(Height / zoom));
            new BinaryFormatter().Serialize(st, s);
        }

        /// <summary>
        /// Installs a freshly read scheme. Deactivating first stops the timer and the old elements
        /// before they are cleared. started is cleared and the previous Active state restored, so a
        /// running control restarts with the new elements through DoStart.
        /// </summary>
        private void Install(Shapes sh, string path, bool db)
        {
            bool wasActive = active;
            if (wasActive) Active = false;
            s.Clear();
            s = sh;
            s.Owner = this;
            s.schemePath = path;
            s.isDB = db;
            // afterLoad runs at zoom 1, and the old zoom is then reapplied through the setter,
            // which resizes the control and placards. For example, with zoom 1.5 the control is
            // scaled by 1.5 after loading.
            float z = zoom;
            zoom = 1f;
            s.afterLoad(this);
            if (z != 1f) Zoom = z;
            isnew = false;
            started = false;
            if (wasActive) Active = true;
            redraw(true);
            // Listeners learn that the selection and undo state now belong to the new scheme.
            FireSelected();
        }

        /// <summary>
        /// On success the scheme's path is the file name and isDB is false; a read error shows a
        /// message and gives false.
        /// </summary>
        public bool LoaderFromFile(string fileName)
        {
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    Install(Read(fs), fileName, false);
                return true;
            }
            catch (Exception ex)
            {
                Msg.ShowError(this, ex.Message, "Помилка завантаження схеми");
            }
            return false;
        }

        /// <summary>
        /// The stream is rewound first, so a stream that was just written can be read. The id text
        /// becomes the scheme path, with isDB true.
        /// </summary>
        public bool LoaderFromBd(MemoryStream stream, int id)
        {
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                Install(Read(stream), id.ToString(), true);
                return true;
            }
            catch (Exception ex)
            {
                Msg.ShowError(this, ex.Message, "Помилка завантаження схеми");
            }
            return false;
        }

        /// <summary>
        /// Same as the two-argument overload with errors shown.
        /// </summary>
        public bool LoaderFromBd(SchemeDescr sd)
        {
            return LoaderFromBd(sd, true);
        }

        /// <summary>
        /// A scheme given by its description: shType 1 is the sc_scheme id in shPath, 0 a file.
        /// </summary>
        public bool LoaderFromBd(SchemeDescr sd, bool showErrors)
        {
            // A project's file scheme keeps its (relative) path in shName and leaves shPath empty.
            string fn = (string.IsNullOrEmpty(sd.shPath) ? sd.shName : sd.shPath).Replace('\\', Path.DirectorySeparatorChar);
            // A missing or empty file name gives false without a message; read errors from an
            // existing file are still shown by LoaderFromFile whatever showErrors says.
            if (sd.shType != 1) return !string.IsNullOrEmpty(fn) && File.Exists(fn) && LoaderFromFile(fn);
            int id;
            // A non-numeric id gives false silently.
            if (!int.TryParse(sd.shPath, out id)) return false;
            DbScheme sc = new DbScheme(dm ?? MainVar.localDM) { Id = id };
            // A failed download or an empty file gives false silently; only a failure to read the
            // scheme depends on showErrors.
            if (!sc.DownloadFile() || sc.File.Length == 0) return false;
            try
            {
                Install(Read(sc.File), id.ToString(), true);
                return true;
            }
            catch (Exception ex)
            {
                if (showErrors) Msg.ShowError(this, ex.Message, "Помилка завантаження схеми");
            }
            return false;
        }

        /// <summary>
        /// Adds the elements of a scheme written as XML: a root element (its name, width and
        /// height attributes give the scheme's) holding one element per scheme element, whose
        /// type attribute is the element class (Rect, Stext, ...) and whose other attributes are
        /// its fields and properties (X, Y, X1, Y1, penColor, text, Id, ...). Colours are names or
        /// #rrggbb. Elements of an unknown type are listed in import.log in logPath, when given.
        /// </summary>
        public bool ImportFromXml(string fileName, string logPath)
        {
            // Texts of the elements whose type could not be resolved, written to the log at the
            // end.
            List<string> skipped = new List<string>();
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(fileName);
                System.Xml.XmlElement root = doc.DocumentElement;
                if (root.HasAttribute("name")) SchemeName = root.GetAttribute("name");
                int w, h;
                // Both attributes must parse and be positive, and the size is scaled by the
                // current zoom: width 800 and height 600 at zoom 1.5 give a 1200x900 control.
                if (int.TryParse(root.GetAttribute("width"), out w) && int.TryParse(root.GetAttribute("height"), out h) && w > 0 && h > 0)
                    Size = new Size((int)(w * zoom), (int)(h * zoom));
                foreach (System.Xml.XmlNode n in root.ChildNodes)
                {
                    System.Xml.XmlElement x = n as System.Xml.XmlElement;
                    if (x == null) continue;
                    // The class is looked up case-insensitively in the assembly of Ele under the
                    // ARM namespace, so "rect" finds ARM.Rect. It must derive from Ele and have a
                    // public parameterless constructor.
                    Type t = typeof(Ele).Assembly.GetType("ARM." + x.GetAttribute("type"), false, true);
                    if (t == null || !typeof(Ele).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null)
                    {
                        skipped.Add(x.OuterXml);
                        continue;
                    }
                    Ele el = (Ele)Activator.CreateInstance(t);
                    foreach (System.Xml.XmlAttribute a in x.Attributes)
                        if (a.Name != "type") SetMember(el, a.Name, a.Value);
                    // Each element is finished like a loaded one and recorded with storeDo "I" as
                    // an undoable insert. An exception aborts the import, and elements added
                    // before it stay in the scheme.
                    el.owner = s;
                    el.AfterLoad();
                    el.endMoveRedim();
                    s.List.Add(el);
                    s.storeDo("I", el);
                }
                // The log is written only when the folder exists, and it replaces any earlier
                // import.log.
                if (skipped.Count > 0 && !string.IsNullOrEmpty(logPath) && Directory.Exists(logPath))
                    File.WriteAllLines(Path.Combine(logPath, "import.log"), skipped.ToArray());
                After();
                return true;
            }
            catch (Exception ex)
            {
                Msg.ShowError(this, ex.Message, "Помилка імпорту схеми");
            }
            return false;
        }

        /// <summary>
        /// A public field is tried first, then a public writable property; a name that matches
        /// neither is ignored. Colours starting with "#" go through ColorTranslator.FromHtml, other
        /// colours through Color.FromName. Any other type uses its TypeConverter with the invariant
        /// culture, so "1.5" parses with a dot everywhere. A value the converter rejects throws
        /// into ImportFromXml.
        /// </summary>
        private static void SetMember(object o, string name, string value)
        {
            Type t = o.GetType();
            System.Reflection.FieldInfo fi = t.GetField(name);
            System.Reflection.PropertyInfo pi = fi == null ? t.GetProperty(name) : null;
            Type mt = fi != null ? fi.FieldType : pi != null && pi.CanWrite ? pi.PropertyType : null;
            if (mt == null) return;
            TypeConverter tc = mt == typeof(Color) ? null : TypeDescriptor.GetConverter(mt);
            object v = mt == typeof(Color) ? (value.StartsWith("#") ? ColorTranslator.FromHtml(value) : Color.FromName(value))
                : tc.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, value);
            if (fi != null) fi.SetValue(o, v); else pi.SetValue(o, v, null);
        }

        /// <summary>
        /// The path is a file path, or the sc_scheme id as text when isDB is true.
        /// </summary>
        public void setSchemePath(string path)
        {
            s.schemePath = path;
        }

        public string getSchemePath()
        {
            return s.schemePath;
        }

        /// <summary>
        /// Stores the scheme in stream, for DbScheme.CommitFile to write into sc_scheme.
        /// </summary>
        public bool SaverToBd(MemoryStream stream, string name)
        {
            try
            {
                if (!string.IsNullOrEmpty(name)) SchemeName = name;
                s.isDB = true;
                stream.SetLength(0);
                Write(stream);
                stream.Seek(0, SeekOrigin.Begin);
                isnew = false;
                return true;
            }
            catch (Exception ex)
            {
                Msg.ShowError(this, ex.Message, "Помилка збереження схеми");
            }
            return false;
        }

        /// <summary>
        /// Cancelling the dialog gives false. Otherwise the chosen file becomes the scheme's place
        /// and its name without extension becomes SchemeName.
        /// </summary>
        public bool Saver()
        {
            using (SaveFileDialog d = new SaveFileDialog())
            {
                d.InitialDirectory = Config.Instance.LastDir;
                d.DefaultExt = ScadaVar.ExtForScheme;
                d.Filter = "Схеми (*.shape)|*.shape|Всі файли (*.*)|*.*";
                d.FileName = SchemeName;
                if (d.ShowDialog() != DialogResult.OK) return false;
                SchemeName = Path.GetFileNameWithoutExtension(d.FileName);
                s.isDB = false;
                s.schemePath = d.FileName;
                return SaverFast(d.FileName, true);
            }
        }

        /// <summary>
        /// toFile: writes a copy to fileName and leaves the scheme's place as it is. Otherwise saves
        /// where the scheme came from: its sc_scheme row, its file, or a file asked for.
        /// </summary>
        public bool SaverFast(string fileName, bool toFile)
        {
            try
            {
                if (toFile)
                {
                    using (FileStream fs = new FileStream(fileName, FileMode.Create))
                        Write(fs);
                    isnew = false;
                    return true;
                }
                int id;
                if (s.isDB && int.TryParse(s.schemePath, out id))
                {
                    DbScheme sc = new DbScheme(dm ?? MainVar.localDM) { Id = id };
                    Write(sc.File);
                    sc.File.Seek(0, SeekOrigin.Begin);
                    isnew = false;
                    return sc.CommitFile();
                }
                if (!string.IsNullOrEmpty(s.schemePath))
                    return SaverFast(s.schemePath, true);
            }
            catch (Exception ex)
            {
                Msg.ShowError(this, ex.Message, "Помилка збереження схеми");
                return false;
            }
            return Saver();
        }

        /// <summary>
        /// Reads a user object (.scObj). fullPath false takes path as an object name in
        /// Config.ObjDir ("OBJ_" prefix allowed); quiet shows no error; forEdit keeps the object
        /// where it was saved, otherwise it comes unselected at the origin.
        /// </summary>
        public bool UserObjectLoader(string path, out UserObject uo, bool fullPath, bool quiet, bool forEdit)
        {
            uo = null;
            try
            {
                string fn = path;
                if (!fullPath)
                {
                    string n = path.StartsWith(ScadaVar.ObjPrefix) ? path.Substring(ScadaVar.ObjPrefix.Length) : path;
                    fn = Path.Combine(Config.Instance.ObjDir, n.ToLower() + "." + ScadaVar.ExtForUserObject);
                }
                using (FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read))
                {
                    BinaryFormatter f = new BinaryFormatter();
                    f.Binder = new psSerializationBinder();
                    uo = (UserObject)f.Deserialize(fs);
                }
                uo.owner = s;
                uo.AfterLoad();
                uo.recalcSize();
                uo.endMoveRedim();
                if (!forEdit) uo.Selected = false;
                return true;
            }
            catch (Exception ex)
            {
                if (!quiet) Msg.ShowError(this, ex.Message, "Помилка завантаження об'єкту користувача");
            }
            return false;
        }

        /// <summary>
        /// The owner is detached while serializing, since the formatter writes the whole reachable
        /// object graph and would otherwise include the scheme. It is put back afterwards.
        /// </summary>
        public bool UserObjectSaver(string fileName, UserObject uo)
        {
            try
            {
                Shapes own = uo.owner;
                uo.owner = null;
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                    new BinaryFormatter().Serialize(fs, uo);
                uo.owner = own;
                return true;
            }
            catch (Exception ex)
            {
                Msg.ShowError(this, ex.Message, "Помилка збереження об'єкту користувача");
            }
            return false;
        }

        /// <summary>
        /// The object built from the selection becomes what listeners see as selected.
        /// </summary>
        public UserObject CreateUserObject()
        {
            UserObject uo = s.CreateUserObject();
            redraw(true);
            FireSelected();
            return uo;
        }
        #endregion

        #region Робота схеми
        /// <summary>
        /// Starts every element with the data module and reads the description of their signals.
        /// </summary>
        public bool DoStart(DM datamodule)
        {
            if (datamodule != null) dm = datamodule;
            s.ReadAllStateVocab(dm);
            foreach (Ele el in s.List)
            {
                el.owner = s;
                el.OnStart(dm);
            }
            // A scheme is saved with the editor's selection; a running scheme shows none.
            s.deSelect();
            signalEles = new List<Ele>();
            foreach (Ele el in s.List) Collect(el, signalEles);
            // Only elements with a positive RealId, IdTI or IdTS contribute. Each gives its Id,
            // IdTI and IdTS; "0" is dropped, quotes inside are removed, then each is wrapped in
            // quotes and duplicates are removed. Id "T12" with IdTI 5 and IdTS 0 gives 'T12','5'.
            signalList = string.Join(",", signalEles.Where(x => x.RealId > 0 || x.IdTI > 0 || x.IdTS > 0)
                .SelectMany(x => new[] { x.Id, x.IdTI.ToString(), x.IdTS.ToString() }).Where(x => x != "0")
                .Select(x => "'" + x.Replace("'", "") + "'").Distinct().ToArray());
            if (dm != null) s.ReadAllSignalsInfo(dm, signalList, signalEles, true);
            // started must be true before ReadValues, which returns while it is false.
            started = true;
            LoadTransparants();
            ReadValues();
            return true;
        }

        /// <summary>
        /// Depth first: a group is listed before its members, and nested groups are walked as well.
        /// </summary>
        private static void Collect(Ele el, List<Ele> l)
        {
            l.Add(el);
            if (el is Group)
                foreach (Ele c in ((Group)el).objs) Collect(c, l);
        }

        /// <summary>
        /// Placard places are saved even while Frozen; freezing only stops reading and repainting.
        /// </summary>
        private void OnTimer()
        {
            SaveTraspLocate();
            if (Frozen) return;
            // Only signals whose description changed since the last read (v_signal.udt) come back.
            if (dm != null && started) s.ReadAllSignalsInfo(dm, signalList, signalEles, false);
            ReadValues();
            redraw(true);
        }

        /// <summary>
        /// The last value of every element's own signal (GetLast_Tx; TU within the manual alarm
        /// timeout), then the user objects' scripts.
        /// </summary>
        public void ReadValues()
        {
            if (dm == null || !started) return;
            foreach (Ele el in signalEles)
            {
                if (el.RealId <= 0) continue;
                DateTime? since = null;
                if (el.SignType == SignalType.TU) since = DateTime.Now.AddSeconds(-ScadaVar.DefaultManualAlarmTimeout);
                double val = double.NaN;
                DateTime dt = el.lastDt;
                try
                {
                    using (IDbCommand c = Command("select * from GetLast_Tx(@p0, @p1, 0, @p2)", el.RealId, since, el.IdCh))
                    using (IDataReader r = c.ExecuteReader())
                    {
                        if (r.Read())
                        {
                            for (int i = 0; i < r.FieldCount; i++)
                            {
                                string n = r.GetName(i).ToLower();
                                if (r.IsDBNull(i)) continue;
                                if (n == "val") val = Convert.ToDouble(r[i]);
                                else if (n == "dt" && r[i] is DateTime) dt = (DateTime)r[i];
                            }
                        }
                    }
                }
                catch
                {
                    val = double.NaN;
                }
                el.SetData(val, dt, el.rcode);
            }
            foreach (Ele el in s.List)
                if (el is UserObject)
                {
                    ((UserObject)el).CollectState();
                    ((UserObject)el).execObjScriptIfNeed();
                }
        }

        /// <summary>
        /// A command on the data module's connection with the values as parameters @p0, @p1, ...
        /// </summary>
        private IDbCommand Command(string sql, params object[] vals)
        {
            if (dm.DBCon.State != ConnectionState.Open) dm.Connect();
            IDbCommand c = dm.DBCon.CreateCommand();
            c.CommandText = sql;
            for (int i = 0; i < vals.Length; i++)
            {
                IDbDataParameter p = MainVar.AddParameter(c, "@p" + i, vals[i]);
                if (vals[i] == null) p.DbType = DbType.DateTime;
            }
            return c;
        }

        /// <summary>
        /// Opens a restriction placard (t_transparant) on the element objName of this scheme.
        /// </summary>
        public bool SaveTransparant(int signRef, string objName, int trCode, string reason, int trType, bool show, out int trId)
        {
            trId = 0;
            try
            {
                int schemeRef;
                int.TryParse(getSchemePath(), out schemeRef);
                using (IDbCommand c = Command("select coalesce(max(idtr),0)+1 from t_transparant"))
                    trId = Convert.ToInt32(c.ExecuteScalar());
                using (IDbCommand c = Command("insert into t_transparant(idtr,signref,objname,tp,schemeref,lastupdate,trtype) values (@p0,@p1,@p2,@p3,@p4,now(),@p5)",
                    trId, signRef, objName ?? "", trCode, schemeRef, (short)trType))
                    c.ExecuteNonQuery();
                using (IDbCommand c = Command("insert into t_transp_history(trref,infotype,tm,userref,txt,trtype) values (@p0,1,now(),@p1,@p2,@p3)",
                    trId, MainVar.UserInfo != null ? MainVar.UserInfo.userId : 0, reason ?? "", (short)trType))
                    c.ExecuteNonQuery();
                if (show) AddTransparant(trId, signRef, objName, trType, null);
                return true;
            }
            catch (Exception ex)
            {
                Msg.ShowError(this, ex.Message, "Помилка збереження обмеження");
            }
            return false;
        }

        /// <summary>
        /// A placard on the scheme, at its saved place or else at the element it belongs to.
        /// </summary>
        private void AddTransparant(int trId, int signRef, string objName, int trType, Point? at)
        {
            TransparantControl2 t = new TransparantControl2 { Id = trId, LinkedSignal = signRef, LinkedObject = objName, Impotance = trType, Cont = this };
            t.TransparantType = trType;
            t.Text = objName;
            t.Frozen = !EditorMode && IsHistory;
            Ele el = s.ListEle.Find(x => x.Caption == objName);
            Controls.Add(t);
            t.startLocation = at ?? (el != null ? new Point(el.getX() + dx, el.getY() + dy) : Point.Empty);
            t.Visible = ShowTransparant;
            TranspList.Add(t);
        }

        /// <summary>
        /// The open placards (t_transparant without closetime) of this database scheme.
        /// </summary>
        private void LoadTransparants()
        {
            foreach (TransparantControl2 t in TranspList) { Controls.Remove(t); t.Dispose(); }
            TranspList.Clear();
            int schemeRef;
            if (dm == null || dm.DBCon == null || !s.isDB || !int.TryParse(s.schemePath, out schemeRef)) return;
            List<object[]> rows = new List<object[]>();
            try
            {
                // The left join gives null x,y for placards never moved, and those are placed at
                // their element. Null signref and trtype become 0, and a null objname becomes "".
                using (IDbCommand c = Command("select t.idtr, t.signref, t.objname, t.trtype, l.x, l.y from t_transparant t left join t_transp_locate l on l.trref = t.idtr and l.schemeref = t.schemeref where t.schemeref = @p0 and t.closetime is null order by t.idtr", schemeRef))
                using (IDataReader r = c.ExecuteReader())
                    while (r.Read())
                    {
                        object[] v = new object[6];
                        r.GetValues(v);
                        rows.Add(v);
                    }
            }
            catch
            {
                return;
            }
            foreach (object[] v in rows)
                AddTransparant(Convert.ToInt32(v[0]), v[1] is DBNull ? 0 : Convert.ToInt32(v[1]), v[2] as string ?? "", v[3] is DBNull ? 0 : Convert.ToInt32(v[3]),
                    v[4] is DBNull || v[5] is DBNull ? (Point?)null : new Point(Convert.ToInt32(v[4]), Convert.ToInt32(v[5])));
        }

        /// <summary>
        /// A placard was moved: the places are written to t_transp_locate on the next refresh.
        /// </summary>
        public void SetAutoSaveTraspLocate()
        {
            // Only raises the flag; the write happens in SaveTraspLocate on the next tick, even
            // when Frozen.
            traspLocateChanged = true;
        }

        /// <summary>
        /// The flag is cleared before writing, so a failed write is tried again only after the next
        /// move. Each placard's row is replaced by a delete and an insert for this scheme. Errors
        /// are ignored.
        /// </summary>
        private void SaveTraspLocate()
        {
            int schemeRef;
            if (!traspLocateChanged || dm == null || dm.DBCon == null || !int.TryParse(s.schemePath, out schemeRef)) return;
            traspLocateChanged = false;
            try
            {
                foreach (TransparantControl2 t in TranspList)
                {
                    using (IDbCommand c = Command("delete from t_transp_locate where trref = @p0 and schemeref = @p1", t.Id, schemeRef))
                        c.ExecuteNonQuery();
                    using (IDbCommand c = Command("insert into t_transp_locate (trref, schemeref, x, y) values (@p0, @p1, @p2, @p3)", t.Id, schemeRef, t.startLocation.X, t.startLocation.Y))
                        c.ExecuteNonQuery();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The test run of a scheme from the database: the scheme answers scripts with that id.
        /// </summary>
        public void ReadDBSchemeInfo(int id)
        {
            // Only sets the id, path and name; loading is done elsewhere. A missing name keeps the
            // current SchemeName.
            testId = id;
            s.schemePath = id.ToString();
            s.isDB = true;
            string name = (dm ?? MainVar.localDM).GetStringNE("select schemename from sc_scheme where idscheme={0}", id);
            if (!string.IsNullOrEmpty(name)) SchemeName = name;
        }
        #endregion

        #region Редагування
        /// <summary>
        /// Sends the selected elements and whether undo and redo are available.
        /// </summary>
        private void FireSelected()
        {
            if (objectSelected != null)
                objectSelected(this, new PropertyEventArgs(s.getSelectedArray(), s.UndoEnabled(), s.RedoEnabled()));
        }

        /// <summary>
        /// Every top-level element gets s as owner again, so elements added by paste, undo or
        /// grouping point to the current scheme before repainting and notifying.
        /// </summary>
        private void After()
        {
            foreach (Ele e in s.List) e.owner = s;
            redraw(true);
            FireSelected();
        }

        public void propertyChanged()
        {
            s.Propertychanged();
            redraw(true);
        }

        public void Copy()
        {
            // Shapes.CopyList is static, so copies taken in one SchemeControl can be pasted into
            // another. They are copies taken now, so later edits do not change them.
            Shapes.CopyList = s.getSelectedArray().Select(x => x.Copy()).ToList();
            After();
        }

        public void Paste()
        {
            // The same copies can be pasted again and again, each time shifted by 10,10 scheme
            // units.
            if (Shapes.CopyList == null || Shapes.CopyList.Count == 0) return;
            s.deSelect();
            s.CopyMultiSelected(Shapes.CopyList, 10, 10);
            foreach (Ele e in s.List) e.owner = s;
            After();
        }

        /// <summary>
        /// Duplicates the selection in place, shifted by 10,10.
        /// </summary>
        public void cpSelected() { s.CopyMultiSelected(10, 10); After(); }
        public void rmSelected() { s.rmSelected(); After(); }
        /// <summary>
        /// Grouping needs at least two selected elements; After still runs when there are fewer.
        /// </summary>
        public void groupSelected() { if (s.getSelectedArray().Length > 1) s.groupSelected(); After(); }
        public void deGroupSelected() { s.deGroupSelected(); After(); }
        public void primoPiano() { s.primoPiano(); After(); }
        public void secondoPiano() { s.secondoPiano(); After(); }
        /// <summary>
        /// Undo and redo clear the selection, so no selection frame refers to a restored element.
        /// </summary>
        public void Undo() { s.Undo(); s.deSelect(); After(); }
        public void Redo() { s.Redo(); s.deSelect(); After(); }
        public bool UndoEnabled() { return s.UndoEnabled(); }
        public bool RedoEnabled() { return s.RedoEnabled(); }

        public void RotateSelected90(bool clockwise)
        {
            // Each selected element turns about itself; Propertychanged then reports the change.
            foreach (Ele e in s.getSelectedArray()) e.Rotate90(clockwise);
            s.Propertychanged();
            After();
        }

        /// <summary>
        /// Aligns the selection on the element selected last: 0 left, 1 centre, 2 right, 3 top,
        /// 4 middle, 5 bottom.
        /// </summary>
        public void AlignSelected(int mode)
        {
            Ele[] sel = s.getSelectedArray();
            Ele b = s.selEle ?? (sel.Length > 0 ? sel[0] : null);
            if (b == null) return;
            foreach (Ele e in sel)
            {
                if (e == b) continue;
                int ddx = 0, ddy = 0;
                switch (mode)
                {
                    case 0: ddx = b.getX() - e.getX(); break;
                    case 1: ddx = (b.getX() + b.getX1()) / 2 - (e.getX() + e.getX1()) / 2; break;
                    case 2: ddx = b.getX1() - e.getX1(); break;
                    case 3: ddy = b.getY() - e.getY(); break;
                    case 4: ddy = (b.getY() + b.getY1()) / 2 - (e.getY() + e.getY1()) / 2; break;
                    case 5: ddy = b.getY1() - e.getY1(); break;
                }
                // move offsets from the position recorded by endMoveRedim, as the mouse drag also
                // relies on, so the start is recorded just before each shift.
                e.endMoveRedim();
                e.move(ddx, ddy);
            }
            s.endMove();
            After();
        }

        /// <summary>
        /// Spreads the selection evenly: 0 horizontally, 1 vertically, between its outer ones.
        /// </summary>
        public void MoveSelected(int mode)
        {
            List<Ele> sel = s.getSelectedArray().OrderBy(e => mode == 0 ? e.getX() : e.getY()).ToList();
            if (sel.Count < 3) return;
            int first = mode == 0 ? sel[0].getX() : sel[0].getY();
            int lastPos = mode == 0 ? sel[sel.Count - 1].getX() : sel[sel.Count - 1].getY();
            float step = (float)(lastPos - first) / (sel.Count - 1);
            for (int i = 1; i < sel.Count - 1; i++)
            {
                Ele e = sel[i];
                int target = first + (int)Math.Round(step * i);
                e.endMoveRedim();
                if (mode == 0) e.move(target - e.getX(), 0); else e.move(0, target - e.getY());
            }
            s.endMove();
            After();
        }

        /// <summary>
        /// Places the element named by Option in the scheme box (x,y)-(x1,y1).
        /// </summary>
        private void CreateElement(int x, int y, int x1, int y1)
        {
            // A click or tiny drag (both sides under 5) becomes a 60x40 box at the press point:
            // 100,100 gives 100,100 to 160,140. A box thin on one side only keeps its size.
            if (x1 - x < 5 && y1 - y < 5) { x1 = x + 60; y1 = y + 40; }
            Color pen = Color.Black, fill = Color.White;
            float pw = 1f;
            List<ScadaVar.MetafileStruct> mfl = metafileList ?? ScadaVar.MetafileList;
            // Gives the text-bearing elements an initial "Текст" in Arial 10; the box is disposed
            // after the element is created.
            using (RichTextBox t = new RichTextBox())
            {
                t.Text = "Текст";
                t.SelectAll();
                t.SelectionFont = new Font("Arial", 10f);
                switch (option)
                {
                    case "RECT": s.addRect(x, y, x1, y1, pen, fill, pw, false); break;
                    case "RRECT": s.addRRect(x, y, x1, y1, pen, fill, pw, false); break;
                    case "CIRC": s.addCircle(x, y, x1, y1, pen, fill, pw, false); break;
                    case "ELLIPS": s.addEllipse(x, y, x1, y1, pen, fill, pw, false); break;
                    case "ARC": s.addArc(x, y, x1, y1, pen, fill, pw, false); break;
                    case "LINE": s.addLine(x, y, x1, y1, pen, pw); break;
                    case "HLINE": s.addHorLine(x, y, x1, y1, pen, pw); break;
                    case "VLINE": s.addVertLine(x, y, x1, y1, pen, pw); break;
                    case "TEXT": s.addSimpleTextBox(x, y, x1, y1, t, pen, fill, pw, false); break;
                    case "RTEXT": s.addTextBox(x, y, x1, y1, t, pen, fill, pw, false); break;
                    case "IMG": s.addImgBox(x, y, x1, y1, null, pen, pw); break;
                    case "TRNGL": s.addTriangle(x, y, x1, y1, pen, fill, pw, false, null); break;
                    case "POLY":
                        // Points are relative to the box: bottom-left, top-middle and
                        // bottom-right, so a 60x40 box gives (0,40), (30,0) and (60,40).
                        s.addPoly(x, y, x1, y1, pen, fill, pw, false, new ArrayList { new PointWr(0, y1 - y), new PointWr((x1 - x) / 2, 0), new PointWr(x1 - x, y1 - y) }, false, false);
                        break;
                    case "GRAPH":
                        s.addGraph(x, y, x1, y1, pen, fill, pw, false, new ArrayList { new PointWr(0, 0), new PointWr(x1 - x, 0) });
                        break;
                    case "CONTAINER": s.addContainer(x, y, x1, y1); break;
                    case "CON_POINT": s.addConPoint(x, y, pen, fill, pw, true); break;
                    case "IZM": s.addTIObject(x, y, x1, y1, t, pen, fill, pw, false, mfl, "TI"); break;
                    case "UPR": s.addTUObject(x, y, x1, y1, t, pen, fill, pw, false, mfl, "TU"); break;
                    case "SIG": s.addTSObject(x, y, x1, y1, mfl, "SIG", pen, pw); break;
                    case "LINK": s.addLink(x, y, x1, y1, pen, fill, pw, false, new List<Point>(), false); break;
                    default:
                        // Any other tool is a user object when it starts with ObjPrefix, and
                        // otherwise an element looked up by denom in the picture list.
                        if (option.StartsWith(ScadaVar.ObjPrefix))
                            s.addUserObject(x, y, x1, y1, option, pen, pw);
                        else
                            s.addElectroObject(x, y, x1, y1, mfl, option, pen, pw);
                        break;
                }
            }
            foreach (Ele e in s.List) if (e.owner == null) e.owner = s;
            // With nothing selected, the last element in the list is selected, which after an add
            // is the new one.
            if (s.selEle == null && s.List.Count > 0)
                s.SetSelect((Ele)s.List[s.List.Count - 1]);
        }
        #endregion

        #region Миша
        /// <summary>
        /// Floor keeps negative positions consistent: a screen x of -1 at zoom 2 gives -1 minus dx,
        /// not 0 minus dx.
        /// </summary>
        private Point ToScheme(Point p)
        {
            return new Point((int)Math.Floor(p.X / zoom) - dx, (int)Math.Floor(p.Y / zoom) - dy);
        }

        /// <summary>
        /// Normalized so it works in any drag direction; in screen pixels.
        /// </summary>
        private Rectangle Band()
        {
            return new Rectangle(Math.Min(down.X, last.X), Math.Min(down.Y, last.Y), Math.Abs(down.X - last.X), Math.Abs(down.Y - last.Y));
        }

        /// <summary>
        /// Searches from the end of the list, so the last matching element wins. An inactive
        /// element is hit even when not Visible.
        /// </summary>
        private Ele TopAt(Point p)
        {
            for (int i = s.List.Count - 1; i >= 0; i--)
            {
                Ele e = (Ele)s.List[i];
                if ((e.Visible || !e.active) && e.contains(p.X, p.Y)) return e;
            }
            return null;
        }

        /// <summary>
        /// Focus is taken first, so arrow keys follow. Only the left button in an unfrozen editor
        /// starts a gesture. The checks run in order: create tool, polygon points, graph points,
        /// resize handle, moving an already selected element, then a plain click.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (!EditorMode || Frozen || e.Button != MouseButtons.Left) return;
            down = last = e.Location;
            Point p = ToScheme(e.Location);
            if (option != "select")
            {
                drag = Drag.Create;
                return;
            }
            bool ctrl = (ModifierKeys & Keys.Control) == Keys.Control;
            if (s.sRec is SelPoly && ((SelPoly)s.sRec).TouchAt(p.X, p.Y, zoom, ctrl))
            {
                // A touch that reports an index above 0 inserts a point before the drag starts.
                if (((SelPoly)s.sRec).getIndex() > 0) { s.addPoint(); }
                drag = Drag.Points;
                redraw(true);
                return;
            }
            if (s.sRec is SelGraph && ((SelGraph)s.sRec).TouchAt(p.X, p.Y, zoom, ctrl))
            {
                if (((SelGraph)s.sRec).getNewPointHandle() != null) { s.addPoint(); }
                drag = Drag.Points;
                redraw(true);
                return;
            }
            // handle is assigned inside the condition and read later by OnMouseMove during the
            // resize.
            if (s.sRec != null && s.selEle != null && (handle = s.sRec.HandleAt(p.X, p.Y, zoom)) > 0)
            {
                s.selEle.endMoveRedim();
                drag = Drag.Resize;
                return;
            }
            Ele hit = TopAt(p);
            // Pressing on a selected element without Ctrl moves the whole selection without
            // changing it.
            if (hit != null && hit.Selected && !ctrl)
            {
                foreach (Ele el in s.getSelectedArray()) el.endMoveRedim();
                drag = Drag.Move;
                return;
            }
            s.click(p.X, p.Y, null, active, ctrl ? Keys.Control : Keys.None);
            // A click that selects something but leaves no frame gets one: SelGraph for a Graph,
            // SelRect for anything else.
            if (s.selEle != null && s.sRec == null) s.sRec = s.selEle is Graph ? (AbstractSel)new SelGraph(s.selEle) : new SelRect(s.selEle);
            // If the click selected an element under the pointer, the drag moves it; otherwise the
            // drag draws a selection band.
            if (s.selEle != null && s.selEle.contains(p.X, p.Y))
            {
                foreach (Ele el in s.getSelectedArray()) el.endMoveRedim();
                drag = Drag.Move;
            }
            else
                drag = Drag.Band;
            After();
        }

        /// <summary>
        /// Without a drag, a running scheme shows a hand over elements that do something on
        /// double-click: a linked scheme, a script or a signal.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (drag == Drag.None)
            {
                if (!EditorMode)
                {
                    Ele h = TopAt(ToScheme(e.Location));
                    Cursor = h != null && (!string.IsNullOrEmpty(h.LinkScheme.shName) || !string.IsNullOrEmpty(h.OnDblClick) || h.RealId > 0) ? Cursors.Hand : Cursors.Default;
                }
                return;
            }
            Point p0 = ToScheme(down), p1 = ToScheme(e.Location), pl = ToScheme(last);
            // Move and Resize use the total offset from the press, because the start was recorded
            // at press time. Point drags use the step since the last event. Moving from 100 to 110
            // to 120 at zoom 1 gives Move 10 then 20, and Points 10 then 10. Band and Create only
            // repaint.
            int ddx = p1.X - p0.X, ddy = p1.Y - p0.Y;
            switch (drag)
            {
                case Drag.Move: s.move(ddx, ddy); break;
                case Drag.Resize: s.selEle.redim(ddx, ddy, handle); break;
                case Drag.Points:
                    if (s.sRec is SelPoly) s.movePoint(p1.X - pl.X, p1.Y - pl.Y);
                    else if (s.sRec is SelGraph) s.movePointG(p1.X - pl.X, p1.Y - pl.Y);
                    break;
            }
            last = e.Location;
            redraw(true);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Drag d = drag;
            // drag is cleared first, so the repaint from After no longer draws the band.
            drag = Drag.None;
            if (d == Drag.None) return;
            last = e.Location;
            Point p0 = ToScheme(down), p1 = ToScheme(e.Location);
            switch (d)
            {
                case Drag.Move:
                    // Snapping happens only when the pointer actually moved and the grid step is
                    // above 1.
                    if (grid > 1 && (p0 != p1)) s.Fit2grid(grid);
                    s.endMove();
                    break;
                case Drag.Resize:
                    s.endMove();
                    break;
                case Drag.Points:
                    // After a point drag the shape is normalized or fitted, its position recorded,
                    // and a new selection frame built for the new outline.
                    if (s.selEle is PointSet) { ((PointSet)s.selEle).Normalize(); s.selEle.endMoveRedim(); s.sRec = new SelPoly(s.selEle); }
                    else if (s.selEle is Graph) { ((Graph)s.selEle).Fit(); s.selEle.endMoveRedim(); s.sRec = new SelGraph(s.selEle); }
                    s.Propertychanged();
                    break;
                case Drag.Band:
                    // A band of 2 units or less does nothing more; the press already handled it as
                    // a click.
                    if (Math.Abs(p1.X - p0.X) > 2 || Math.Abs(p1.Y - p0.Y) > 2)
                        s.multiSelect(Math.Min(p0.X, p1.X), Math.Min(p0.Y, p1.Y), Math.Max(p0.X, p1.X), Math.Max(p0.Y, p1.Y), null);
                    break;
                case Drag.Create:
                    // Lines and links keep the real start and end, so their direction follows the
                    // drag; other elements get a normalized box.
                    if (option == "LINE" || option == "LINK")
                        CreateElementLine(p0, p1);
                    else
                        CreateElement(Math.Min(p0.X, p1.X), Math.Min(p0.Y, p1.Y), Math.Max(p0.X, p1.X), Math.Max(p0.Y, p1.Y));
                    // The tool is reset to select after each creation, and listeners are told.
                    Option = "select";
                    if (optionChanged != null) optionChanged(this, new OptionEventArgs(option));
                    break;
            }
            After();
        }

        private void CreateElementLine(Point p0, Point p1)
        {
            // A zero-length line becomes 60 units to the right.
            if (p0 == p1) p1 = new Point(p0.X + 60, p0.Y);
            if (option == "LINK") s.addLink(p0.X, p0.Y, p1.X, p1.Y, Color.Black, Color.White, 1f, false, new List<Point>(), false);
            else s.addLine(p0.X, p0.Y, p1.X, p1.Y, Color.Black, 1f);
            foreach (Ele e in s.List) if (e.owner == null) e.owner = s;
        }

        /// <summary>
        /// On a running scheme: a linked scheme opens in the main window; otherwise a command for
        /// a TU element, manual entry for a TI or TS one.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (EditorMode || !active || Frozen) return;
            Ele h = TopAt(ToScheme(e.Location));
            if (h == null) return;
            s.SetSelect(h);
            int id;
            if (h.LinkScheme.shType == 1 && int.TryParse(h.LinkScheme.shPath, out id) && MainVar.mainForm != null)
                ToMainForm(ScadaVar.WM_OPEN_SCHEME, (IntPtr)id);
            else if (!string.IsNullOrEmpty(h.OnDblClick))
                scCalc.ExecuteObjectScript(h, h.OnDblClick, null, out string err);
            else if (h.RealId > 0 && h.SignType == SignalType.TU)
                using (SetTUForm f = new SetTUForm(h, h.IdTS > 0))
                {
                    double tp = h.CurVal;
                    if (f.SelectTypeTU(ref tp) && Func.SetTU(h.RealId, tp))
                    { TUMonitorControl m = new TUMonitorControl(h) { Location = e.Location }; Controls.Add(m); m.BringToFront(); m.Start(); }
                }
            else if (h.RealId > 0 && (h.SignType == SignalType.TI || h.SignType == SignalType.TS))
                using (SetManualForm f = new SetManualForm(h, zoom))
                    f.SetManual();
            // The element was selected only for what its double-click runs; a running scheme shows no selection.
            s.deSelect();
            redraw(true);
        }

        /// <summary>
        /// Hands a message to the main window's WndProc in this process (the platform's own
        /// SendMessage is not there under every runtime).
        /// </summary>
        internal static void ToMainForm(int msg, IntPtr wParam)
        {
            Form f = MainVar.mainForm as Form;
            if (f == null || f.IsDisposed) return;
            Message m = Message.Create(f.IsHandleCreated ? f.Handle : IntPtr.Zero, msg, wParam, IntPtr.Zero);
            f.WindowTarget.OnMessage(ref m);
        }

        /// <summary>
        /// Arrow keys are marked as input, so they reach OnKeyDown instead of moving focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            Keys k = keyData & Keys.KeyCode;
            return k == Keys.Left || k == Keys.Right || k == Keys.Up || k == Keys.Down || base.IsInputKey(keyData);
        }

        /// <summary>
        /// Moves the selection by one grid step, or by 1 unit when the grid is off, with no further
        /// snapping: grid 10 moves 10 units per key press. Other keys are left alone.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!EditorMode || e.Handled) return;
            int st = grid > 1 ? grid : 1;
            int ddx = e.KeyCode == Keys.Left ? -st : e.KeyCode == Keys.Right ? st : 0;
            int ddy = e.KeyCode == Keys.Up ? -st : e.KeyCode == Keys.Down ? st : 0;
            if (ddx == 0 && ddy == 0) return;
            foreach (Ele el in s.getSelectedArray()) el.endMoveRedim();
            s.move(ddx, ddy);
            s.endMove();
            After();
            e.Handled = true;
        }

        /// <summary>
        /// The timer and decoded picture are released here; placards are child controls and are
        /// disposed with the control by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Stop();
                timer.Dispose();
                if (backImg != null) backImg.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
