using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// The window that shows one running scheme: from a file, from a sc_scheme row, or from a
    /// project's scheme description. SchemeName is what the scheme was opened by (the file path or
    /// the database id; for a file scheme of a project its name), so MainF finds an open window
    /// again. Closing it stops the scheme and tells the main form (WM_CHILD_CLOSE).
    /// </summary>
    public class fShowScheme : fForm
    {
        private readonly Panel panel;
        private readonly SchemeControl scheme;
        private bool autoScale;

        private fShowScheme(DM dm)
        {
            panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.White };
            scheme = new SchemeControl { dm = dm, Location = new Point(0, 0), EditorMode = false, metafileList = ScadaVar.MetafileList };
            panel.Controls.Add(scheme);
            Controls.Add(panel);
            ClientSize = new Size(800, 600);
            StartPosition = FormStartPosition.CenterParent;
        }

        public fShowScheme(string fileName, DM dm)
            : this(dm)
        {
            Id = fileName;
            SchemeName = fileName;
            Text = Path.GetFileNameWithoutExtension(fileName);
            if (!scheme.LoaderFromFile(fileName)) throw new IOException("Scheme is not loaded: " + fileName);
            Start();
        }

        public fShowScheme(DbScheme sc, DM dm)
            : this(dm)
        {
            Id = sc.Id.ToString();
            SchemeName = Id;
            Text = sc.Name;
            if (sc.File == null || sc.File.Length == 0) sc.DownloadFile();
            if (!scheme.LoaderFromBd(sc.File, sc.Id)) throw new IOException("Scheme is not loaded: " + sc.Id);
            Start();
        }

        public fShowScheme(SchemeDescr sd, DM dm)
            : this(dm)
        {
            // MainF finds a project member's node by a number in Tag; a file member has no id (0).
            Id = sd.shType == 1 ? sd.shPath : "0";
            SchemeName = sd.shType == 1 ? sd.shPath : sd.shName;
            Text = sd.shName;
            if (!scheme.LoaderFromBd(sd)) throw new IOException("Scheme is not loaded: " + sd.shName);
            Start();
        }

        private void Start()
        {
            if (scheme.s.backColor != Color.Transparent) panel.BackColor = scheme.s.backColor;
            scheme.Active = true;
        }

        public string SchemeName { get; private set; }

        public SchemeControl sControl { get { return scheme; } }

        public SchemeControl Control { get { return scheme; } }

        /// <summary>
        /// Fits the scheme into the window whenever the window changes size.
        /// </summary>
        public bool AutoScaleOnOpen
        {
            get { return autoScale; }
            set { autoScale = value; Fit(); }
        }

        private void Fit()
        {
            if (!autoScale || scheme == null) return;
            Size b = scheme.s.mainControlSize;
            if (b.Width <= 0 || b.Height <= 0 || panel.ClientSize.Width <= 0 || panel.ClientSize.Height <= 0) return;
            float z = Math.Min((float)panel.ClientSize.Width / b.Width, (float)panel.ClientSize.Height / b.Height);
            if (z > 0) scheme.Zoom = z;
        }

        public override void AdjustControlsEx()
        {
            Fit();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            ScadaVar.curSchemeForm = this;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible) ScadaVar.curSchemeForm = this;
            else
            {
                // A hidden scheme stops reading its signals until it is shown (and made Active) again.
                scheme.Active = false;
                if (ScadaVar.curSchemeForm == this) ScadaVar.curSchemeForm = null;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            scheme.Active = false;
            if (ScadaVar.curSchemeForm == this) ScadaVar.curSchemeForm = null;
            base.OnFormClosed(e);
            if (!TopLevel)
                SchemeControl.ToMainForm(ScadaVar.WM_CHILD_CLOSE, Handle);
        }
    }
}
