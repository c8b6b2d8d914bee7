/*
 * A modal dialog for picking either a signal or a meter channel from a configuration tree,
 * arranged as two navigator pages. On the signals page LoadTree fills Tree with eType 10,
 * optionally limited by the type checkboxes. On the channels page it fills TreeMeter for the
 * resource type in cbEType, and LoadChannels fills cbChannel. btOK_Click checks the choice, writes
 * the public Selected* fields and, for a channel, stores a t_signal row before closing with OK.
 * The constructor presets page, type and channel while inited is false, so tree loads triggered by
 * those settings return early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ARM
{
    public partial class TreeSignalSelect : Form
    {
        /// <summary>
        /// btOK_Click accepts a node on the signals page only when its ImageIndex equals this
        /// value.
        /// </summary>
        const int signalIdx = 296;

        /// <summary>
        /// Output fields: the caller reads these after the dialog closes with DialogResult.OK.
        /// SelectedSignal also seeds the initial tree selection in LoadTree.
        /// </summary>
        public string SelectedSignal = string.Empty;
        public MainVar.eTYPE SelectedEType = MainVar.eTYPE.Unknown;

        public int SelectedChannelId = 0;
        public string SelectedChannelName = "";
        /// <summary>
        /// Off by default. When off, the filter panel is hidden in TreeSignalSelect_Shown and
        /// checkbox changes do not reload the tree.
        /// </summary>
        public bool UseFilter { get; set; }

        readonly DM dm;
        private readonly bool multiSelect = true;
        private readonly bool emptySelect;//разрешает выбор пустого сигнала
        public ConfTreeNode LastCheckedNode;

        public bool incTI = true;
        public bool incTS = true;
        public bool incTU = true;


        public int integrType;//0-all,1-st,2-tu,3-tr
        ConfTreeNode copyNode;
        /// <summary>
        /// Stays false until the constructor's presets are done. LoadTree returns at once while it
        /// is false.
        /// </summary>
        bool inited = false;

        bool useExtTree;

        public TreeSignalSelect(DM dm_, bool multiSelect_, string SelectedSignal_, int _channel = 0, MainVar.eTYPE _etype =  MainVar.eTYPE.SpecAcc, SignalType _signalType = SignalType.TI, bool showOnlyThisType = false)
        {
            InitializeComponent();
            SetLang();
            dm = dm_;
            multiSelect = multiSelect_;

            SelectedSignal = SelectedSignal_; 
            SelectedChannelId = _channel;
            UseFilter = false;
            // The channels page is preselected when a channel id is passed or when only one signal
            // type is to be shown. The try block swallows any failure while the combos are preset.
            if (_channel != 0 | showOnlyThisType)
            {//Канал есть только у сигналов
                TC.SelectedPage = tsChannel;
                try
                {
                    // For TS or TI with showOnlyThisType, the channels page is removed and the
                    // filter checkboxes are fixed to that single type, with telecontrol cleared.
                    if (showOnlyThisType && (_signalType == SignalType.TS || _signalType == SignalType.TI)
                        )
                    {
                        cbEType.SelectedValue = (int)_etype;
                        TC.SelectedIndex = 0;
                        TC.Pages.Remove(tsChannel);
                        cbUseTI.Checked = (_signalType == SignalType.TI);
                        cbUseTS.Checked = (_signalType == SignalType.TS);
                        cbUseTU.Checked = false;
                    }
                    else
                    {
                        // The channel checkboxes are set first so the channel list contains the
                        // wanted kind. For example, TD keeps only data channels and TI keeps only
                        // quality channels, before _channel is selected in cbChannel.
                        cbEType.SelectedValue = (int)_etype;

                        cbDataCh.Checked = _signalType == SignalType.TD;
                        cbQChannel.Checked = _signalType == SignalType.TI;
                        cbChannel.SelectedValue = _channel;
                    }
                }
                catch { }
            }
            inited = true;
        }

        private void SetLang()
        {
            btOK.Text = Properties.CommonResource.btChoose;
            btCancel.Text = Properties.CommonResource.btCancel;
            pmnNew.Text = Properties.CommonResource.btNew;
            pmnEdit.Text = Properties.CommonResource.btEdit;
            pmnDel.Text = Properties.CommonResource.btDelete;
            pmnCopy.Text = Properties.CommonResource.cCopy;
            pmnPaste.Text = Properties.CommonResource.mnPast;
        }



        /// <summary>
        /// The tree is loaded here rather than in the constructor only when the signals page is
        /// showing. The channels page loads through the resource-type combo instead.
        /// </summary>
        private void TreeSignalSelect_Shown(object sender, EventArgs e)
        {
            useExtTree = true;
            Tree.AllowDrop = useExtTree;
            kryptonFilter.Visible = UseFilter;
            if (TC.SelectedPage == tsSignal)
                LoadTree(null);
            SetAccess();
        }

        private void SetAccess()
        {
            mnNode.Enabled = !MainVar.ConfReadOnly;
        }

        private void LoadTree(string findNode = null)
        {
            if (!inited) return;
            // The current page decides which tree control is refilled and which load parameters
            // apply.
            bool isSignal = TC.SelectedPage == tsSignal;
            var tree = isSignal ? Tree : TreeMeter;
            tree.Nodes.Clear();

            string sqlFilter = "";
            // A filter is built only when exactly one of TI or TS is checked and TU is not. For TI
            // alone it is the list of ids for typesignal 'I' with channel 0. Every other
            // combination passes an empty string.
            if (cbUseTI.Checked && !cbUseTS.Checked && !cbUseTU.Checked)
            {
                sqlFilter =  dm.GetStrObjectList("select idSignal from v_Signal where typesignal='I' and channel=0");
            }
            else
            if (cbUseTS.Checked && !cbUseTI.Checked && !cbUseTU.Checked)
            {
                sqlFilter = dm.GetStrObjectList("select idSignal from v_Signal where typesignal='S' and channel=0");
            }

            var pr = new LoadTreeParams
            {
                treeView = tree.SchemeTree,
                ilTree = MainVar.ilConfTree,
                dm = dm,
                eType = isSignal ? 10 : getEtype(),
                multiSelect = false,
                useSerial = false,
                doSelectNode = true,
                delEmpty = true,
                fullRefresh = true,
                useLink = !isSignal,
                useCalcData = !isSignal,
                findNode = findNode,
                NeedLoadParams = false,
            };

            pr.sqlFiders = sqlFilter;

            LoadArmTree2.LoadTree(pr);
            // When no findNode is given and a signal was passed in, the FIDER node whose objref is
            // the parsed signal id is found. It is located in the tree by its node key, then
            // selected, scrolled into view and expanded.
            if (string.IsNullOrEmpty(findNode) & !string.IsNullOrEmpty(SelectedSignal))
            {
                string fkID; int idSig, sigType;
                idSig = ScadaVar.ParseSignalId(SelectedSignal, out sigType);
                fkID = dm.GetStringNE("select idnode from t_conftree where typedenom='FIDER' and objref={0}", idSig);
                if (!String.IsNullOrEmpty(fkID))
                {
                    TreeNode[] ss = tree.Nodes.Find(fkID, true);
                    if (ss != null && ss.Length > 0)
                    {
                        tree.SelectedNode = ss[0];
                        ss[0].EnsureVisible();
                        ss[0].Expand();
                    }
                }
            }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            if (TC.SelectedPage == tsSignal)
            {
                // A null selection passes this check and is then handled by the emptySelect test
                // below.
                if (Tree.SelectedNode != null)
                    if (Tree.SelectedNode.ImageIndex != signalIdx)
                    {
                        Msg.ShowError(this, MainVar.ToLang(Config.Instance.activeLanguage, "Обрано неправильний тип вузла, можна обирати тільки 'сигнали'",
                            "Invalid node type selected, only 'signals' can be selected",
                            "Выбран неверный тип узла, разрешено выбирать только 'сигналы'"));
                        return;
                    }
                SelectedSignal = Tree.SelectedNode == null ? "" : ((ViewTreeNode)Tree.SelectedNode).IdReal.ToString();

                if (!emptySelect && string.IsNullOrEmpty(SelectedSignal))
                {
                    Msg.ShowError(this, Properties.CommonResource.mTreeNotChosen);
                    return;
                }
                SelectedEType = MainVar.eTYPE.Tele;
            }
            else
            {
                if (TreeMeter.SelectedNode != null)
                    if (((ViewTreeNode)TreeMeter.SelectedNode).TypeDenom != "FIDER")
                    {
                        Msg.ShowError(this, Properties.CommonResource.mWrongType);
                        return;
                    }

                SelectedSignal = TreeMeter.SelectedNode == null ? "" :((ViewTreeNode)TreeMeter.SelectedNode).IdReal.ToString();

                if (!emptySelect && string.IsNullOrEmpty(SelectedSignal))
                {
                    Msg.ShowError(this, Properties.CommonResource.mTreeNotChosen);
                    return;
                }
                if (cbEType.SelectedIndex < 0)
                {
                    Msg.ShowError(this, MainVar.ToLang(Config.Instance.activeLanguage, "Не обрано тип енергоресурсу", "The type of energy is not chosen", "Тип энергоресурса не выбран"));
                    return;
                }
                // SelectedEType is parsed from the combo's value. Validation of the resource type
                // and channel happens only on this page.
                Enum.TryParse<MainVar.eTYPE>(cbEType.SelectedValue.ToString(), out SelectedEType);
                if (cbChannel.SelectedIndex < 0)
                {
                    Msg.ShowError(this, MainVar.ToLang(Config.Instance.activeLanguage, "Не обрано канал", "The channel is not selected", "Канал не выбран"));
                    return;
                }
                SelectedChannelId = int.Parse(cbChannel.SelectedValue.ToString());
                SelectedChannelName = cbChannel.Text;
                // This is the first character of the third column of the channel row, the tp tag
                // from LoadChannels: 'D' for a data channel and 'I' for a quality channel.
                char tt = ((DataRowView)cbChannel.SelectedItem).Row[2].ToString()[0];
                string txt = TreeMeter.SelectedNode.Text + "-" + SelectedChannelName;

                // The delete before the insert leaves one t_signal row per idsignal and channel
                // pair. Single quotes in the name are doubled for the SQL literal. If the command
                // fails, the dialog stays open.
                if (!dm.ExecCommand("delete from t_signal where idsignal=" + SelectedSignal + " and channel=" + SelectedChannelId + "; insert into t_signal (idsignal,channel,typesignal,etype,namesignal) values (" + SelectedSignal + "," + SelectedChannelId + ",'" + tt + "'," + ((int)SelectedEType) + ",'"+txt.Replace("'","''")+"')"))
                {
                    return;
                }
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Shared CheckedChanged handler for the TI, TS and TU checkboxes. It copies all three
        /// states and rebuilds the tree.
        /// </summary>
        private void cbUseTI_CheckedChanged(object sender, EventArgs e)
        {
            if (!UseFilter) return;
            
            incTI = cbUseTI.Checked;
            incTS = cbUseTS.Checked;
            incTU = cbUseTU.Checked;
            LoadTree(null);
        }

        /// <summary>
        /// Every item is hidden first and then re-shown by node type. With no selected node, the
        /// type is treated as "ROOT", so only Paste can appear, and only after a Copy.
        /// </summary>
        private void mnNode_Opening(object sender, CancelEventArgs e)
        {
            bool needDiv = false;
            pmnNew.Visible = false;
            pmnEdit.Visible = false;
            pmnDel.Visible = false;
            pmnCopy.Visible = false;
            pmnPaste.Visible = false;
            ConfTreeNode node = (ConfTreeNode)Tree.SelectedNode;
            string tt = "ROOT"; int tp = 0;
            if (node != null)
            {//Вложенные узлы
                tt = node.TypeDenom;
                tp = node.IDType;
                // Delete and Copy appear for any selected node. The separator is kept unless the
                // default branch below resets it according to copyNode.
                pmnDel.Visible = true;
                pmnCopy.Visible = true;
                needDiv = true;
            }

            switch (tt)
            {
                case "ROOT":
                    pmnPaste.Visible = copyNode != null;
                    needDiv = copyNode != null;
                    break;
                case "SIGNAL":
                    pmnNew.Visible = false;
                    pmnEdit.Visible = true;
                    pmnDel.Visible = true;
                    pmnPaste.Visible = false;
                    break;
                default:
                    pmnEdit.Visible = true;
                    pmnDel.Visible = true;
                    pmnPaste.Visible = copyNode != null;
                    needDiv = copyNode != null;
                    break;
            }
            pmnDiv.Visible = needDiv;
        }

        private void pmnNew_Click(object sender, EventArgs e)
        {

        }

        private void pmnEdit_Click(object sender, EventArgs e)
        {
            return;//Редактирование не доступно в данной форме
        }

        private void pmnDel_Click(object sender, EventArgs e)
        {
            return;//Удаление не доступно в данной форме
        }

        /// <summary>
        /// Holds the node for a later Paste. No database work happens until DoCopy.
        /// </summary>
        private void pmnCopy_Click(object sender, EventArgs e)
        {
            copyNode = (ConfTreeNode)Tree.SelectedNode;
        }

        private void pmnPaste_Click(object sender, EventArgs e)
        {
            DoCopy();
        }

        /// <summary>
        /// The copied node is placed under the selected node's IdReal, or under 0 when nothing is
        /// selected. All of it runs in one transaction. On success the transaction is committed,
        /// the copy buffer is cleared and the tree reloads with the former selection restored by
        /// name. Otherwise it rolls back.
        /// </summary>
        private void DoCopy()
        {
            if (copyNode == null) return;
            int parentRef = 0;
            string selNode = "";
            ConfTreeNode node = (ConfTreeNode)Tree.SelectedNode;
            if (node != null)
            {
                parentRef = node.IdReal;
                selNode = node.Name;
            }
            dm.StartTransaction();
            if (CopyNode(copyNode, parentRef, true))
            {
                dm.CommitTransaction();
                copyNode = null;
                LoadTree(selNode);
            }
            else
                dm.RollbackTransaction();
        }



        bool CopyNode(ConfTreeNode node, int parentRef, bool rename)
        {
            return false;
        }

        private void TC_SelectedPageChanged(object sender, EventArgs e)
        {
            // cbEType is given its items only the first time the channels page opens, when its
            // DataSource is still null. Selecting the first item then reloads the meter tree and
            // the channel list through cbEType_SelectedIndexChanged.
            if (TC.SelectedPage == tsSignal)
                LoadTree(null);
            else
            {
                if (cbEType.DataSource == null)
                {
                    MainVar.LoadResComboBox(false, cbEType);
                    if (cbEType.Items.Count > 0) cbEType.SelectedIndex = 0;
                }
            }
        }
        /// <summary>
        /// Returns 0 when no resource type is selected, and otherwise the combo's value as an int.
        /// </summary>
        private int getEtype()
        {
            if (cbEType.SelectedIndex < 0) return 0;
            return int.Parse(cbEType.SelectedValue.ToString());
        }
        /// <summary>
        /// Changing the resource type changes both the meter tree contents and the set of available
        /// channels.
        /// </summary>
        private void cbEType_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadTree(null);
            LoadChannels(getEtype());
        }

        /// <summary>
        /// Combines data channels (tagged 'D') and quality channels (tagged 'I') with UNION ALL,
        /// depending on the two checkboxes. The result is sorted so that data channels come first.
        /// For etype 0 only data rows with paramdescr '0' qualify; for another etype, '0' or that
        /// etype. Quality rows show the id, a space and the text, joined with MainVar.DbPlus. With
        /// both boxes unchecked the combo keeps its old list.
        /// </summary>
        private void LoadChannels(int etype)
        {
            string sql = "";
            if (cbDataCh.Checked)
            {
                sql = "SELECT idparam,val,'D' as tp FROM t_sysparam WHERE paramname='SC_DATATYPE' " + (etype == 0 ? "and paramdescr='0'" : string.Format("and paramdescr in ('0', '{0}')", etype));
            }
            if (cbQChannel.Checked)
            {
                if (!string.IsNullOrEmpty(sql))
                    sql += " UNION ALL ";
                sql += string.Format("select idparam,cast(idparam as varchar){0}' '{1}txt as val,'I' as tp from sp_quality where etype={2} {3}", MainVar.DbPlus, MainVar.DbPlus, etype, etype == 1 ? "and idparam<116" : "");
            }
            if (!string.IsNullOrEmpty(sql))
            {
                DataTable dt = MainVar.localDM.ExecQryNE("select * from (" + sql + ") s order by tp,idparam");
                cbChannel.DisplayMember = "val";
                cbChannel.ValueMember = "idparam";
                cbChannel.DataSource = dt;
            }
        }

        /// <summary>
        /// Shared handler for both channel-kind checkboxes. It rebuilds the channel list for the
        /// current resource type.
        /// </summary>
        private void rbQChannel_CheckedChanged(object sender, EventArgs e)
        {
            LoadChannels(getEtype());
        }

    }
}
