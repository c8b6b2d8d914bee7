namespace ARM
{
    partial class TreeSignalSelect
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TreeSignalSelect));
            this.kryptonPanel1 = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.TC = new ComponentFactory.Krypton.Navigator.KryptonNavigator();
            this.tsSignal = new ComponentFactory.Krypton.Navigator.KryptonPage();
            this.pSign = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.kryptonFilter = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.cbUseTU = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.cbUseTS = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.lShow = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.cbUseTI = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.lCapt = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.tsChannel = new ComponentFactory.Krypton.Navigator.KryptonPage();
            this.pCh = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.pRes = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.cbDataCh = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.cbQChannel = new ComponentFactory.Krypton.Toolkit.KryptonCheckBox();
            this.lChannel = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.cbChannel = new ComponentFactory.Krypton.Toolkit.KryptonComboBox();
            this.leType = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.cbEType = new ComponentFactory.Krypton.Toolkit.KryptonComboBox();
            this.lCapt2 = new ComponentFactory.Krypton.Toolkit.KryptonLabel();
            this.btPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.btOK = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.btCancel = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.mnNode = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pmnNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnAddDir = new System.Windows.Forms.ToolStripMenuItem();
            this.mnAddSignal = new System.Windows.Forms.ToolStripMenuItem();
            this.pmnEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.pmnDel = new System.Windows.Forms.ToolStripMenuItem();
            this.pmnDiv = new System.Windows.Forms.ToolStripSeparator();
            this.pmnCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.pmnPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.Tree = new ARM.TreeControl();
            this.TreeMeter = new ARM.TreeControl();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel1)).BeginInit();
            this.kryptonPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TC)).BeginInit();
            this.TC.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tsSignal)).BeginInit();
            this.tsSignal.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pSign)).BeginInit();
            this.pSign.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonFilter)).BeginInit();
            this.kryptonFilter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tsChannel)).BeginInit();
            this.tsChannel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pCh)).BeginInit();
            this.pCh.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pRes)).BeginInit();
            this.pRes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btPanel)).BeginInit();
            this.btPanel.SuspendLayout();
            this.mnNode.SuspendLayout();
            this.SuspendLayout();
            // 
            // kryptonPanel1
            // 
            this.kryptonPanel1.Controls.Add(this.TC);
            this.kryptonPanel1.Controls.Add(this.btPanel);
            this.kryptonPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel1.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel1.Name = "kryptonPanel1";
            this.kryptonPanel1.Size = new System.Drawing.Size(384, 492);
            this.kryptonPanel1.TabIndex = 0;
            // 
            // TC
            // 
            this.TC.Button.CloseButtonAction = ComponentFactory.Krypton.Navigator.CloseButtonAction.None;
            this.TC.Button.CloseButtonDisplay = ComponentFactory.Krypton.Navigator.ButtonDisplay.Hide;
            this.TC.Button.ContextButtonDisplay = ComponentFactory.Krypton.Navigator.ButtonDisplay.Hide;
            this.TC.Button.NextButtonDisplay = ComponentFactory.Krypton.Navigator.ButtonDisplay.Hide;
            this.TC.Button.PreviousButtonDisplay = ComponentFactory.Krypton.Navigator.ButtonDisplay.Hide;
            this.TC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TC.Location = new System.Drawing.Point(0, 0);
            this.TC.Name = "TC";
            this.TC.Pages.AddRange(new ComponentFactory.Krypton.Navigator.KryptonPage[] {
            this.tsSignal,
            this.tsChannel});
            this.TC.SelectedIndex = 0;
            this.TC.Size = new System.Drawing.Size(384, 452);
            this.TC.TabIndex = 6;
            this.TC.Text = "kryptonNavigator1";
            this.TC.SelectedPageChanged += new System.EventHandler(this.TC_SelectedPageChanged);
            // 
            // tsSignal
            // 
            this.tsSignal.AutoHiddenSlideSize = new System.Drawing.Size(200, 200);
            this.tsSignal.Controls.Add(this.pSign);
            this.tsSignal.Flags = 65534;
            this.tsSignal.LastVisibleSet = true;
            this.tsSignal.MinimumSize = new System.Drawing.Size(50, 50);
            this.tsSignal.Name = "tsSignal";
            this.tsSignal.Size = new System.Drawing.Size(382, 425);
            this.tsSignal.Text = "Сигнали";
            this.tsSignal.ToolTipTitle = "Page ToolTip";
            this.tsSignal.UniqueName = "9468CEB2EDD8447D39B5A82944E2EB1F";
            // 
            // pSign
            // 
            this.pSign.Controls.Add(this.Tree);
            this.pSign.Controls.Add(this.kryptonFilter);
            this.pSign.Controls.Add(this.lCapt);
            this.pSign.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pSign.Location = new System.Drawing.Point(0, 0);
            this.pSign.Name = "pSign";
            this.pSign.PanelBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.ControlGroupBox;
            this.pSign.Size = new System.Drawing.Size(382, 425);
            this.pSign.TabIndex = 3;
            // 
            // kryptonFilter
            // 
            this.kryptonFilter.Controls.Add(this.cbUseTU);
            this.kryptonFilter.Controls.Add(this.cbUseTS);
            this.kryptonFilter.Controls.Add(this.lShow);
            this.kryptonFilter.Controls.Add(this.cbUseTI);
            this.kryptonFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.kryptonFilter.Location = new System.Drawing.Point(0, 20);
            this.kryptonFilter.Name = "kryptonFilter";
            this.kryptonFilter.Size = new System.Drawing.Size(382, 52);
            this.kryptonFilter.TabIndex = 10;
            // 
            // cbUseTU
            // 
            this.cbUseTU.Checked = true;
            this.cbUseTU.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbUseTU.Location = new System.Drawing.Point(256, 23);
            this.cbUseTU.Name = "cbUseTU";
            this.cbUseTU.Size = new System.Drawing.Size(113, 20);
            this.cbUseTU.TabIndex = 3;
            this.cbUseTU.Values.Text = "Телеуправління";
            this.cbUseTU.CheckedChanged += new System.EventHandler(this.cbUseTI_CheckedChanged);
            // 
            // cbUseTS
            // 
            this.cbUseTS.Checked = true;
            this.cbUseTS.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbUseTS.Location = new System.Drawing.Point(131, 23);
            this.cbUseTS.Name = "cbUseTS";
            this.cbUseTS.Size = new System.Drawing.Size(118, 20);
            this.cbUseTS.TabIndex = 1;
            this.cbUseTS.Tag = "1";
            this.cbUseTS.Values.Text = "Телесигналізація";
            this.cbUseTS.CheckedChanged += new System.EventHandler(this.cbUseTI_CheckedChanged);
            // 
            // lShow
            // 
            this.lShow.Dock = System.Windows.Forms.DockStyle.Top;
            this.lShow.Location = new System.Drawing.Point(0, 0);
            this.lShow.Name = "lShow";
            this.lShow.Size = new System.Drawing.Size(382, 20);
            this.lShow.StateNormal.ShortText.TextH = ComponentFactory.Krypton.Toolkit.PaletteRelativeAlign.Center;
            this.lShow.TabIndex = 9;
            this.lShow.Values.Text = "Сигнали, що відображаються";
            // 
            // cbUseTI
            // 
            this.cbUseTI.Checked = true;
            this.cbUseTI.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbUseTI.Location = new System.Drawing.Point(13, 23);
            this.cbUseTI.Name = "cbUseTI";
            this.cbUseTI.Size = new System.Drawing.Size(82, 20);
            this.cbUseTI.TabIndex = 2;
            this.cbUseTI.Values.Text = "Телевимір";
            this.cbUseTI.CheckedChanged += new System.EventHandler(this.cbUseTI_CheckedChanged);
            // 
            // lCapt
            // 
            this.lCapt.Dock = System.Windows.Forms.DockStyle.Top;
            this.lCapt.Location = new System.Drawing.Point(0, 0);
            this.lCapt.Name = "lCapt";
            this.lCapt.Size = new System.Drawing.Size(382, 20);
            this.lCapt.StateNormal.ShortText.TextH = ComponentFactory.Krypton.Toolkit.PaletteRelativeAlign.Center;
            this.lCapt.TabIndex = 8;
            this.lCapt.Values.Text = "Оберіть сигнали";
            // 
            // tsChannel
            // 
            this.tsChannel.AutoHiddenSlideSize = new System.Drawing.Size(200, 200);
            this.tsChannel.Controls.Add(this.pCh);
            this.tsChannel.Flags = 65534;
            this.tsChannel.LastVisibleSet = true;
            this.tsChannel.MinimumSize = new System.Drawing.Size(50, 50);
            this.tsChannel.Name = "tsChannel";
            this.tsChannel.Size = new System.Drawing.Size(382, 425);
            this.tsChannel.Text = "Канали";
            this.tsChannel.ToolTipTitle = "Page ToolTip";
            this.tsChannel.UniqueName = "F1EA97CCF3EA43F3ECA1FD91F6CF63B4";
            // 
            // pCh
            // 
            this.pCh.Controls.Add(this.TreeMeter);
            this.pCh.Controls.Add(this.pRes);
            this.pCh.Controls.Add(this.lCapt2);
            this.pCh.Dock = System.Windows.Forms.DockStyle.Top;
            this.pCh.Location = new System.Drawing.Point(0, 0);
            this.pCh.Name = "pCh";
            this.pCh.PanelBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.ControlGroupBox;
            this.pCh.Size = new System.Drawing.Size(382, 425);
            this.pCh.TabIndex = 4;
            // 
            // pRes
            // 
            this.pRes.Controls.Add(this.cbDataCh);
            this.pRes.Controls.Add(this.cbQChannel);
            this.pRes.Controls.Add(this.lChannel);
            this.pRes.Controls.Add(this.cbChannel);
            this.pRes.Controls.Add(this.leType);
            this.pRes.Controls.Add(this.cbEType);
            this.pRes.Dock = System.Windows.Forms.DockStyle.Top;
            this.pRes.Location = new System.Drawing.Point(0, 20);
            this.pRes.Name = "pRes";
            this.pRes.Size = new System.Drawing.Size(382, 90);
            this.pRes.TabIndex = 10;
            // 
            // cbDataCh
            // 
            this.cbDataCh.Checked = true;
            this.cbDataCh.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDataCh.Location = new System.Drawing.Point(123, 34);
            this.cbDataCh.Name = "cbDataCh";
            this.cbDataCh.Size = new System.Drawing.Size(100, 20);
            this.cbDataCh.TabIndex = 16;
            this.cbDataCh.Values.Text = "Канали даних";
            this.cbDataCh.CheckedChanged += new System.EventHandler(this.rbQChannel_CheckedChanged);
            // 
            // cbQChannel
            // 
            this.cbQChannel.Checked = true;
            this.cbQChannel.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbQChannel.Location = new System.Drawing.Point(11, 34);
            this.cbQChannel.Name = "cbQChannel";
            this.cbQChannel.Size = new System.Drawing.Size(101, 20);
            this.cbQChannel.TabIndex = 15;
            this.cbQChannel.Values.Text = "Канали якості";
            this.cbQChannel.CheckedChanged += new System.EventHandler(this.rbQChannel_CheckedChanged);
            // 
            // lChannel
            // 
            this.lChannel.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lChannel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.lChannel.Location = new System.Drawing.Point(11, 63);
            this.lChannel.Name = "lChannel";
            this.lChannel.Size = new System.Drawing.Size(40, 15);
            this.lChannel.Text = "Канал";
            this.lChannel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbChannel
            // 
            this.cbChannel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbChannel.DropDownWidth = 241;
            this.cbChannel.Location = new System.Drawing.Point(91, 60);
            this.cbChannel.Name = "cbChannel";
            this.cbChannel.Size = new System.Drawing.Size(278, 21);
            this.cbChannel.TabIndex = 8;
            // 
            // leType
            // 
            this.leType.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.leType.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.leType.Location = new System.Drawing.Point(11, 10);
            this.leType.Name = "leType";
            this.leType.Size = new System.Drawing.Size(74, 15);
            this.leType.Text = "Вид ресурсу";
            this.leType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbEType
            // 
            this.cbEType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbEType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEType.DropDownWidth = 241;
            this.cbEType.Location = new System.Drawing.Point(91, 7);
            this.cbEType.Name = "cbEType";
            this.cbEType.Size = new System.Drawing.Size(278, 21);
            this.cbEType.TabIndex = 6;
            this.cbEType.SelectedIndexChanged += new System.EventHandler(this.cbEType_SelectedIndexChanged);
            // 
            // lCapt2
            // 
            this.lCapt2.Dock = System.Windows.Forms.DockStyle.Top;
            this.lCapt2.Location = new System.Drawing.Point(0, 0);
            this.lCapt2.Name = "lCapt2";
            this.lCapt2.Size = new System.Drawing.Size(382, 20);
            this.lCapt2.StateNormal.ShortText.TextH = ComponentFactory.Krypton.Toolkit.PaletteRelativeAlign.Center;
            this.lCapt2.TabIndex = 8;
            this.lCapt2.Values.Text = "Оберіть лічильник та канал";
            // 
            // btPanel
            // 
            this.btPanel.Controls.Add(this.btOK);
            this.btPanel.Controls.Add(this.btCancel);
            this.btPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btPanel.Location = new System.Drawing.Point(0, 452);
            this.btPanel.Name = "btPanel";
            this.btPanel.PanelBackStyle = ComponentFactory.Krypton.Toolkit.PaletteBackStyle.ControlGroupBox;
            this.btPanel.Size = new System.Drawing.Size(384, 40);
            this.btPanel.TabIndex = 5;
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(70, 8);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(101, 24);
            this.btOK.TabIndex = 2;
            this.btOK.Values.Image = ((System.Drawing.Image)(resources.GetObject("btOK.Values.Image")));
            this.btOK.Values.Text = "Обрати";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(215, 8);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(101, 24);
            this.btCancel.TabIndex = 1;
            this.btCancel.Values.Image = ((System.Drawing.Image)(resources.GetObject("btCancel.Values.Image")));
            this.btCancel.Values.Text = "Відміна";
            // 
            // mnNode
            // 
            this.mnNode.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.mnNode.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pmnNew,
            this.pmnEdit,
            this.pmnDel,
            this.pmnDiv,
            this.pmnCopy,
            this.pmnPaste});
            this.mnNode.Name = "shinaMenu";
            this.mnNode.Size = new System.Drawing.Size(135, 120);
            this.mnNode.Opening += new System.ComponentModel.CancelEventHandler(this.mnNode_Opening);
            // 
            // pmnNew
            // 
            this.pmnNew.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnAddDir,
            this.mnAddSignal});
            this.pmnNew.Name = "pmnNew";
            this.pmnNew.Size = new System.Drawing.Size(134, 22);
            this.pmnNew.Text = "Додати";
            // 
            // mnAddDir
            // 
            this.mnAddDir.Name = "mnAddDir";
            this.mnAddDir.Size = new System.Drawing.Size(114, 22);
            this.mnAddDir.Tag = "DIR";
            this.mnAddDir.Text = "Вузол";
            this.mnAddDir.Click += new System.EventHandler(this.pmnNew_Click);
            // 
            // mnAddSignal
            // 
            this.mnAddSignal.Name = "mnAddSignal";
            this.mnAddSignal.Size = new System.Drawing.Size(114, 22);
            this.mnAddSignal.Tag = "SIGNAL";
            this.mnAddSignal.Text = "Сигнал";
            this.mnAddSignal.Click += new System.EventHandler(this.pmnNew_Click);
            // 
            // pmnEdit
            // 
            this.pmnEdit.Name = "pmnEdit";
            this.pmnEdit.Size = new System.Drawing.Size(134, 22);
            this.pmnEdit.Text = "Редагувати";
            this.pmnEdit.Click += new System.EventHandler(this.pmnEdit_Click);
            // 
            // pmnDel
            // 
            this.pmnDel.Name = "pmnDel";
            this.pmnDel.Size = new System.Drawing.Size(134, 22);
            this.pmnDel.Text = "Видалити";
            this.pmnDel.Click += new System.EventHandler(this.pmnDel_Click);
            // 
            // pmnDiv
            // 
            this.pmnDiv.Name = "pmnDiv";
            this.pmnDiv.Size = new System.Drawing.Size(131, 6);
            this.pmnDiv.Visible = false;
            // 
            // pmnCopy
            // 
            this.pmnCopy.Name = "pmnCopy";
            this.pmnCopy.Size = new System.Drawing.Size(134, 22);
            this.pmnCopy.Text = "Копіювати";
            this.pmnCopy.Visible = false;
            this.pmnCopy.Click += new System.EventHandler(this.pmnCopy_Click);
            // 
            // pmnPaste
            // 
            this.pmnPaste.Name = "pmnPaste";
            this.pmnPaste.Size = new System.Drawing.Size(134, 22);
            this.pmnPaste.Text = "Вставити";
            this.pmnPaste.Visible = false;
            this.pmnPaste.Click += new System.EventHandler(this.pmnPaste_Click);
            // 
            // Tree
            // 
            this.Tree.AllowNodeDragDrop = false;
            this.Tree.BackColor = System.Drawing.Color.Transparent;
            this.Tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Tree.FilterNodes = null;
            this.Tree.Location = new System.Drawing.Point(0, 72);
            this.Tree.Name = "Tree";
            this.Tree.NodeHintText = "";
            this.Tree.OnFilterMode = false;
            this.Tree.SelectedNode = null;
            this.Tree.SelectType = ARM.TreeControl.eSelectType.Fiders;
            this.Tree.ShowFilter = false;
            this.Tree.Size = new System.Drawing.Size(382, 353);
            this.Tree.sortBtn = null;
            this.Tree.TabIndex = 11;
            this.Tree.TreeDM = null;
            this.Tree.Type = ARM.TreeControl.eTreeType.ARMTree;
            this.Tree.UseMultiSelect = false;
            // 
            // TreeMeter
            // 
            this.TreeMeter.AllowNodeDragDrop = false;
            this.TreeMeter.BackColor = System.Drawing.Color.Transparent;
            this.TreeMeter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TreeMeter.FilterNodes = null;
            this.TreeMeter.Location = new System.Drawing.Point(0, 110);
            this.TreeMeter.Name = "TreeMeter";
            this.TreeMeter.NodeHintText = "";
            this.TreeMeter.OnFilterMode = false;
            this.TreeMeter.SelectedNode = null;
            this.TreeMeter.SelectType = ARM.TreeControl.eSelectType.Fiders;
            this.TreeMeter.ShowFilter = false;
            this.TreeMeter.Size = new System.Drawing.Size(382, 315);
            this.TreeMeter.sortBtn = null;
            this.TreeMeter.TabIndex = 11;
            this.TreeMeter.TreeDM = null;
            this.TreeMeter.Type = ARM.TreeControl.eTreeType.ARMTree;
            this.TreeMeter.UseMultiSelect = false;
            // 
            // TreeSignalSelect
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(384, 492);
            this.Controls.Add(this.kryptonPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TreeSignalSelect";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Сигнали";
            this.Shown += new System.EventHandler(this.TreeSignalSelect_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel1)).EndInit();
            this.kryptonPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.TC)).EndInit();
            this.TC.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tsSignal)).EndInit();
            this.tsSignal.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pSign)).EndInit();
            this.pSign.ResumeLayout(false);
            this.pSign.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonFilter)).EndInit();
            this.kryptonFilter.ResumeLayout(false);
            this.kryptonFilter.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tsChannel)).EndInit();
            this.tsChannel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pCh)).EndInit();
            this.pCh.ResumeLayout(false);
            this.pCh.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pRes)).EndInit();
            this.pRes.ResumeLayout(false);
            this.pRes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbEType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btPanel)).EndInit();
            this.btPanel.ResumeLayout(false);
            this.mnNode.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel1;
        private System.Windows.Forms.ContextMenuStrip mnNode;
        private System.Windows.Forms.ToolStripMenuItem pmnNew;
        private System.Windows.Forms.ToolStripMenuItem pmnEdit;
        private System.Windows.Forms.ToolStripMenuItem pmnDel;
        private System.Windows.Forms.ToolStripSeparator pmnDiv;
        private System.Windows.Forms.ToolStripMenuItem pmnCopy;
        private System.Windows.Forms.ToolStripMenuItem pmnPaste;
        private System.Windows.Forms.ToolStripMenuItem mnAddDir;
        private System.Windows.Forms.ToolStripMenuItem mnAddSignal;
        private ComponentFactory.Krypton.Toolkit.KryptonButton btOK;
        private ComponentFactory.Krypton.Toolkit.KryptonButton btCancel;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel pSign;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lCapt;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel btPanel;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonFilter;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lShow;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox cbUseTU;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox cbUseTI;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox cbUseTS;
        private TreeControl Tree;
        private ComponentFactory.Krypton.Navigator.KryptonNavigator TC;
        private ComponentFactory.Krypton.Navigator.KryptonPage tsSignal;
        private ComponentFactory.Krypton.Navigator.KryptonPage tsChannel;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel pCh;
        private TreeControl TreeMeter;
        private ComponentFactory.Krypton.Toolkit.KryptonPanel pRes;
        private ComponentFactory.Krypton.Toolkit.KryptonLabel lCapt2;
        private ComponentFactory.Krypton.Toolkit.KryptonWrapLabel lChannel;
        private ComponentFactory.Krypton.Toolkit.KryptonComboBox cbChannel;
        private ComponentFactory.Krypton.Toolkit.KryptonWrapLabel leType;
        private ComponentFactory.Krypton.Toolkit.KryptonComboBox cbEType;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox cbDataCh;
        private ComponentFactory.Krypton.Toolkit.KryptonCheckBox cbQChannel;
    }
}
