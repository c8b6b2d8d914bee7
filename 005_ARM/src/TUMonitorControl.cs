/*
 * Shows the progress of one telecontrol command for an element as a small floating panel. Start
 * resets the second counter and turns on two one-second timers: timSec counts elapsed seconds into
 * the heading, while tim polls the newest sendOK status for the signal and updates the label.
 * Polling ends when the status reaches 3, which turns the header green, or when the count reaches
 * TuWaitTimeout, which turns it coral. The header drags the panel, the corner box resizes it, and
 * the close button stops both timers and disposes the control.
 */
using ComponentFactory.Krypton.Toolkit;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ARM
{
    public class TUMonitorControl : UserControl
    {
        private readonly Ele el;
        private int cnt;
        private bool allowResize;
        private Point offsetMonitorMove = Point.Empty;

        private KryptonHeaderGroup pan;
        private KryptonPanel trPan;
        private PictureBox resizeBox;
        private KryptonPanel cpan;
        private ButtonSpecHeaderGroup btClose;
        private Timer tim;
        private Timer timSec;
        private KryptonLabel lState;
        private IContainer components;

        /// <summary>
        /// Compared with cnt, which grows by one per timSec tick, so the default of 120 allows
        /// about 120 seconds of waiting.
        /// </summary>
        public int TuWaitTimeout = 120;

        public TUMonitorControl(Ele el_)
        {
            InitializeComponent();
            lState.Text = ARM.Properties.Resources.msgSendtoOIK;
            el = el_;
            pan.ValuesPrimary.Heading = el.SignalName + " : 0 " + ARM.Properties.CommonResource.cSecond;
        }

        public void Start()
        {
            cnt = 0;
            timSec.Enabled = true;
            tim.Enabled = true;
        }

        private void tim_Tick(object sender, EventArgs e)
        {
            RefreshState();
        }

        private void RefreshState()
        {
            // tim is switched off during the query and switched back on only at the end, so each
            // poll starts an interval after the previous one finished and polling stops once done
            // or timed out.
            tim.Enabled = false;
            // Only the newest row by dt counts; a value outside 0 to 3 leaves the label unchanged
            // and polling goes on.
            int sendOK = el.getDM().GetNumberNE("select{1} sendOK from sc_valtu where signalRef={0} order by dt desc {2}", new object[] { el.Id, MainVar.PrefixTop(1), MainVar.SuffixLimit(1) });
            switch (sendOK)
            {
                case 0: lState.Text = ARM.Properties.Resources.msgSendtoOIK; break;
                case 1: lState.Text = ARM.Properties.Resources.msgSendtoUSPD; break;
                case 2: lState.Text = ARM.Properties.Resources.msgSendtoDevice; break;
                case 3:
                    lState.Text = ARM.Properties.Resources.msgSignalDone;
                    pan.StateNormal.HeaderPrimary.Back.Color1 = Color.LimeGreen;
                    timSec.Enabled = false;
                    // Returning here skips the re-enable below, so tim stays off for good.
                    return;
            }

            // With the default timeout, the first poll after cnt reaches 120 ends waiting.
            if (cnt < TuWaitTimeout) tim.Enabled = true;
            else
            {// если таймаут ожидания исполнения сигнала 
                timSec.Enabled = false;
                pan.ValuesPrimary.Heading = pan.ValuesPrimary.Heading + " (timeout)"; // сигнал не пришел с ТМ
                pan.StateNormal.HeaderPrimary.Back.Color1 = Color.Coral;
            }
        }

        private void timSec_Tick(object sender, EventArgs e)
        {
            cnt++;
            pan.ValuesPrimary.Heading = string.Format("{0} : {1} {2}", el.SignalName, "" + cnt, ARM.Properties.CommonResource.cSecond);
        }

        private void pan_MouseDown(object sender, MouseEventArgs e)
        {
            this.BringToFront();
            // Point.Empty serves as the marker for not dragging.
            offsetMonitorMove = e.Location;
        }

        private void pan_MouseUp(object sender, MouseEventArgs e)
        {
            offsetMonitorMove = Point.Empty;
        }

        private void pan_MouseMove(object sender, MouseEventArgs e)
        {
            if (offsetMonitorMove != Point.Empty)
            {
                Point pn = this.Location;
                // Shifts the control by the cursor's move from the grab point: grabbed at (10,5)
                // and moved to (14,5), the control moves 4 pixels right.
                pn.X += e.X - offsetMonitorMove.X;
                pn.Y += e.Y - offsetMonitorMove.Y;
                this.Location = pn;
            }
        }

        private void resizeBox_MouseDown(object sender, MouseEventArgs e)
        {
            this.BringToFront();
            if (e.Button == MouseButtons.Left) allowResize = true;
        }

        private void resizeBox_MouseUp(object sender, MouseEventArgs e)
        {
            allowResize = false;
        }

        private void resizeBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (allowResize)
            {
                // The new size is the box position plus the cursor offset inside it, applied only
                // when above 50 pixels.
                if (resizeBox.Top + e.Y > 50) this.Height = resizeBox.Top + e.Y;
                if (resizeBox.Left + e.X > 50) this.Width = resizeBox.Left + e.X;
            }
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            timSec.Enabled = false;
            tim.Enabled = false;
            this.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TUMonitorControl));
            this.pan = new ComponentFactory.Krypton.Toolkit.KryptonHeaderGroup();
            this.btClose = new ComponentFactory.Krypton.Toolkit.ButtonSpecHeaderGroup();
            this.trPan = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.lState = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.resizeBox = new System.Windows.Forms.PictureBox();
            this.cpan = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.tim = new System.Windows.Forms.Timer(this.components);
            this.timSec = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pan)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pan.Panel)).BeginInit();
            this.pan.Panel.SuspendLayout();
            this.pan.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trPan)).BeginInit();
            this.trPan.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resizeBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpan)).BeginInit();
            this.cpan.SuspendLayout();
            this.SuspendLayout();
            // 
            // pan
            // 
            this.pan.ButtonSpecs.AddRange(new ComponentFactory.Krypton.Toolkit.ButtonSpecHeaderGroup[] {
            this.btClose});
            this.pan.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pan.HeaderStylePrimary = ComponentFactory.Krypton.Toolkit.HeaderStyle.Secondary;
            this.pan.HeaderVisibleSecondary = false;
            this.pan.Location = new System.Drawing.Point(0, 0);
            this.pan.Name = "pan";
            // 
            // pan.Panel
            // 
            this.pan.Panel.Controls.Add(this.trPan);
            this.pan.Size = new System.Drawing.Size(300, 50);
            this.pan.TabIndex = 0;
            this.pan.ValuesPrimary.Heading = "Test";
            this.pan.ValuesPrimary.Image = null;
            this.pan.ValuesSecondary.Heading = "";
            this.pan.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pan_MouseDown);
            this.pan.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pan_MouseMove);
            this.pan.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pan_MouseUp);
            // 
            // btClose
            // 
            this.btClose.ToolTipBody = "Закрыть";
            this.btClose.Type = ComponentFactory.Krypton.Toolkit.PaletteButtonSpecStyle.Close;
            this.btClose.UniqueName = "2FFA391E78914D892FFA391E78914D89";
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // trPan
            // 
            this.trPan.Controls.Add(this.lState);
            this.trPan.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trPan.Location = new System.Drawing.Point(0, 0);
            this.trPan.Name = "trPan";
            this.trPan.Size = new System.Drawing.Size(298, 27);
            this.trPan.TabIndex = 0;
            // 
            // lState
            // 
            this.lState.Location = new System.Drawing.Point(3, 3);
            this.lState.Name = "lState";
            this.lState.Size = new System.Drawing.Size(227, 20);
            this.lState.TabIndex = 2;
            this.lState.Values.Text = "Сигнал було відправлено серверу ОІК";
            // 
            // resizeBox
            // 
            this.resizeBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.resizeBox.BackColor = System.Drawing.Color.Transparent;
            this.resizeBox.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
            this.resizeBox.Image = ((System.Drawing.Image)(resources.GetObject("resizeBox.Image")));
            this.resizeBox.Location = new System.Drawing.Point(288, 38);
            this.resizeBox.Name = "resizeBox";
            this.resizeBox.Size = new System.Drawing.Size(10, 10);
            this.resizeBox.TabIndex = 3;
            this.resizeBox.TabStop = false;
            this.resizeBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.resizeBox_MouseDown);
            this.resizeBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.resizeBox_MouseMove);
            this.resizeBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.resizeBox_MouseUp);
            // 
            // cpan
            // 
            this.cpan.Controls.Add(this.resizeBox);
            this.cpan.Controls.Add(this.pan);
            this.cpan.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cpan.Location = new System.Drawing.Point(0, 0);
            this.cpan.Name = "cpan";
            this.cpan.Size = new System.Drawing.Size(300, 50);
            this.cpan.TabIndex = 4;
            // 
            // tim
            // 
            this.tim.Interval = 1000;
            this.tim.Tick += new System.EventHandler(this.tim_Tick);
            // 
            // timSec
            // 
            this.timSec.Interval = 1000;
            this.timSec.Tick += new System.EventHandler(this.timSec_Tick);
            // 
            // TUMonitorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.cpan);
            this.Name = "TUMonitorControl";
            this.Size = new System.Drawing.Size(300, 50);
            ((System.ComponentModel.ISupportInitialize)(this.pan.Panel)).EndInit();
            this.pan.Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pan)).EndInit();
            this.pan.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trPan)).EndInit();
            this.trPan.ResumeLayout(false);
            this.trPan.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.resizeBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpan)).EndInit();
            this.cpan.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
