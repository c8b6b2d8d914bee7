/*
 * A draggable icon on a SchemeControl, showing one of three images picked by TransparantType, with
 * Text as its tooltip. Position and size are kept unscaled in startLocation and startSize. The
 * shown Location and Size are those values times the parent's Zoom. Left-button dragging on the
 * picture rewrites startLocation and asks the scheme to schedule saving positions. The context
 * menu's remove item closes the record in the database and then removes the control from the
 * scheme and its TranspList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace ARM
{
    public class TransparantControl2 : UserControl
    {
        /// <summary>
        /// When set, it gets save requests before the parent does; zoom never reads it and always
        /// looks at the parent.
        /// </summary>
        public SchemeControl Cont=null;

        private Point _startLocation;     // start location
        private Size _startSize;          // start size
        private bool _frozen;             // flag allows resizing and location changing
        private bool _selected;
        private readonly ToolTip _ttip;
        private string _txt = "";
         #region -- Properties --

        /// <summary>
        /// Gives 1 when there is no parent or the parent is not a SchemeControl, so geometry is
        /// then unscaled.
        /// </summary>
        private float zoom
        {
            get { if (this.Parent == null) return 1f; else {SchemeControl Cont = this.Parent as SchemeControl; if (Cont == null) return 1f; else return Cont.Zoom; } }
        }

        public Point startLocation
        {
            get { return _startLocation; }
            set
            {
                _startLocation = value;     // If the root size changes then this property has to be updated
                SetCurrentLocation();
            }
        }

        internal void SetCurrentLocation()
        {
            // Scaled and truncated: startLocation (100,50) at zoom 1.5 puts the control at
            // (150,75).
            this.Location = new System.Drawing.Point((int)(_startLocation.X * zoom), (int)(_startLocation.Y * zoom));
        }

        public Size startSize
        {
            get { return _startSize; }
            set
            {
                _startSize = value;
                SetCurrentSize();
            }
        }

        internal void SetCurrentSize()
        {
            // At zoom 0.5, a start size of 45x40 becomes 22x20, since the cast drops the fraction.
            this.Size = new System.Drawing.Size((int)(_startSize.Width * zoom), (int)(_startSize.Height * zoom));
        }



        public  bool Checked;

        public bool Frozen
        {
            get { return _frozen; }
            set { _frozen = value; }
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                // Selection is shown only as a single-line border.
                BorderStyle = _selected ? BorderStyle.FixedSingle : BorderStyle.None;
           }
        }

        public int Id { get; set; }
        public int LinkedSignal { get; set; }
        public string LinkedObject { get; set; }

        private int _trType = 0;
        /// <summary>
        /// Each set reloads the icon and resizes the control.
        /// </summary>
        public  int TransparantType { get { return _trType; } set { _trType = value; LoadImage(); } }



        public bool moved { get; set; }
        public override string Text
        {
            get { return _txt; }
            // The tooltip is attached to pic, which fills the control and receives the mouse.
            set { _txt = value; _ttip.SetToolTip(pic, _txt); }
        }

        public DateTime DtUpdate;

        public string User;

        public int Impotance { get; set; }

        public DateTime DtSet;

        #endregion

        #region -- Construction --

        public TransparantControl2()
        {
            InitializeComponent();
            // AutoPopDelay is in milliseconds, so the tooltip stays for 10 seconds.
            _ttip = new ToolTip { AutoPopDelay = 10000 };
        }

        #endregion
        private void LoadImage()
        {
            try
            {
                // Type 2 gives the fail icon and 1 the warning icon; any other value gives the
                // info icon. A failure to load leaves the old image in place.
                pic.Image = _trType == 2 ? Properties.Resources.tr_fail : _trType == 1 ? Properties.Resources.tr_warning : Properties.Resources.tr_info;
            }
            catch
            {
            }
            // Only the first load fills startSize from the image; later loads resize from the
            // image but leave startSize as it was.
            if (startSize.IsEmpty && pic.Image != null)
                startSize = new System.Drawing.Size(pic.Image.Width, pic.Image.Height);
            if (pic.Image != null)
                this.Size = new System.Drawing.Size((int)(pic.Image.Width * zoom), (int)(pic.Image.Height * zoom));
        }
     

        #region -- Transparant Methods --

        private void mnEditTransparant_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Reads the record's type, then sends one command with three statements: a history row
        /// with infoType 2 and the reason, closing times on the record, and removal of its location
        /// rows. Only when ExecCommand reports success is a CloseTransparant user action logged
        /// with the id; otherwise it returns false.
        /// </summary>
        public static bool DelTransparant(DM dm, int id, string reason)
        {
            int type =MainVar.localDM.GetNumberNE("select trtype from v_transparant where idTr={0}",id);
            // The reason is inlined inside quotes, so backslashes are doubled and quotes doubled:
            // it's becomes it''s. Null stays null.
            string safeReason = reason == null ? reason : reason.Replace("\\", "\\\\").Replace("'", "''");
           if (MainVar.localDM.ExecCommand("insert into t_transp_history(trRef,infoType,tm,userRef,txt, trtype) values ({0},2,now(),{1},'{2}',{3}); update t_transparant set lastupdate=now(),closeTime=now() where idTr={0}; delete from t_transp_locate where trRef={0};", id, MainVar.UserInfo.userId, safeReason, type))
            {
                ScadaVar.SaveUserAction(MainVar.localDM, DbAlarmLog.EventType.CloseTransparant, 0, (double)id);
                return true;
            }
            else
                return false;
        }
        

        private void mnDelTransparant_Click(object sender, EventArgs e)
        {
            // Closed as a script's CloseTransp closes it, the menu item's text for the reason,
            // then taken off the scheme as LoadTransparants takes placards off.
            SchemeControl sc = (SchemeControl)this.Parent;
            // Nothing is removed from the scheme if the database step failed.
            if (!DelTransparant(sc.dm, Id, mnDelTransparant.Text)) return;
            sc.Controls.Remove(this);
            sc.TranspList.Remove(this);
            // Disposed only after removal from both the parent's controls and TranspList, so
            // neither keeps a disposed control.
            Dispose();
        }

        /// <summary>
        /// Handle mouse events
        /// </summary>
        private bool _canTrMove;
        private Point _p;

        private void tr_MouseDown(object sender, MouseEventArgs e)
        {
            // A frozen control never starts a drag.
            if (_frozen) return;

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                _canTrMove = true;
                // The grab point is in pic coordinates; pic fills the control from (0,0), so these
                // match the control's own.
                _p = e.Location;
            }
        }

        private void tr_MouseUp(object sender, MouseEventArgs e)
        {
            _canTrMove = false;
            // Set on every mouse-up, even a plain click with no drag.
            moved = true;
        }

        private void tr_MouseMove(object sender, MouseEventArgs e)
        {
            if (_canTrMove)
            {
                Point p = this.Location;
                // Grabbed at (10,10) with the mouse now at (15,12), the control shifts by (5,2).
                // The next move is measured from its new place.
                p.X += e.X - _p.X;
                p.Y += e.Y - _p.Y;
                // Divided back by zoom so the stored value stays unscaled: at zoom 2, location
                // (150,80) stores (75,40), which the setter scales again.
                startLocation = new Point((int)(p.X / zoom), (int)(p.Y / zoom));
                SetAutoSaveTraspLocate();
            }
        }

        private void SetAutoSaveTraspLocate()
        {
            // Falls back to the parent when Cont is null; with neither, nothing is scheduled.
            if (Cont != null) Cont.SetAutoSaveTraspLocate();
            else
            { SchemeControl Cont2 = this.Parent as SchemeControl; if (Cont2 != null) Cont2.SetAutoSaveTraspLocate(); }
        }

        private void pic_Click(object sender, EventArgs e)
        {
            // A click raises the icon above overlapping controls on the scheme.
            this.BringToFront();
        }

        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Casts the parent directly, so this throws if the parent is not a SchemeControl. Edit
            // and remove are enabled only for a database scheme that is not showing history.
            mnEditTransparant.Enabled = ((SchemeControl)this.Parent).isDB && !((SchemeControl)this.Parent).IsHistory;
            mnDelTransparant.Enabled = mnEditTransparant.Enabled;
        }
        #endregion

        #region -- Designer Code --
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            // components holds the context menu, so it is disposed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnViewTranspInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.mnEditTransparant = new System.Windows.Forms.ToolStripMenuItem();
            this.mnDelTransparant = new System.Windows.Forms.ToolStripMenuItem();
            this.pic = new System.Windows.Forms.PictureBox();
            this.contextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pic)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.mnViewTranspInfo, this.mnEditTransparant, this.mnDelTransparant});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(211, 70);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            // 
            // mnViewTranspInfo
            // 
            this.mnViewTranspInfo.Name = "mnViewTranspInfo";
            this.mnViewTranspInfo.Size = new System.Drawing.Size(210, 22);
            this.mnViewTranspInfo.Text = "Посмотреть описание";
            this.mnViewTranspInfo.Visible = false;
            // 
            // mnEditTransparant
            // 
            this.mnEditTransparant.Name = "mnEditTransparant";
            this.mnEditTransparant.Size = new System.Drawing.Size(210, 22);
            this.mnEditTransparant.Text = "Редактировать описание";
            this.mnEditTransparant.Click += new System.EventHandler(this.mnEditTransparant_Click);
            // 
            // mnDelTransparant
            // 
            this.mnDelTransparant.Name = "mnDelTransparant";
            this.mnDelTransparant.Size = new System.Drawing.Size(210, 22);
            this.mnDelTransparant.Text = "Снять транспарант";
            this.mnDelTransparant.Click += new System.EventHandler(this.mnDelTransparant_Click);
            // 
            // pic
            // 
            this.pic.BackColor = System.Drawing.Color.Transparent;
            this.pic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pic.Location = new System.Drawing.Point(0, 0);
            this.pic.Name = "pic";
            this.pic.Size = new System.Drawing.Size(45, 40);
            this.pic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pic.TabIndex = 1;
            this.pic.TabStop = false;
            this.pic.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tr_MouseMove);
            this.pic.Click += new System.EventHandler(this.pic_Click);
            this.pic.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tr_MouseDown);
            this.pic.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tr_MouseUp);
            // 
            // TransparantControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.ContextMenuStrip = this.contextMenu;
            this.Controls.Add(this.pic);
            this.Name = "TransparantControl2";
            this.Size = new System.Drawing.Size(45, 40);
            this.contextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pic)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region -- Designer Variables --

    
        private PictureBox pic;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem mnEditTransparant;
        private ToolStripMenuItem mnDelTransparant;
        private ToolStripMenuItem mnViewTranspInfo;

        #endregion

      
    }

}
