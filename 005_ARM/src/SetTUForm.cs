/*
 * Dialog that asks for a new control value for one element. The constructor chooses the mode: when
 * IdTI is positive it shows the scaled current value in a free-text box; otherwise, when RealId is
 * positive, it fills the combo box with command values and texts from sp_TU_command. Callers then
 * use SelectTypeTU, which preselects an entry, shows the form modally and hands back the chosen
 * value. The dialog returns OK only through btnOk_Click, after the range and password checks pass.
 */
using System;
using System.Data;
using System.Globalization;

using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    public partial class SetTUForm : KryptonForm
    {
        Ele el;
        private KryptonPanel kryptonPanel;
        private KryptonButton btnCancel;
        private KryptonButton btnOk;
        private KryptonWrapLabel lPromt;
        private KryptonComboBox cbVal;
        private KryptonWrapLabel labCur;
        private KryptonWrapLabel labName;
        private KryptonWrapLabel lName;
        private KryptonWrapLabel lCurVal;
        private KryptonWrapLabel lPwd;
        private KryptonTextBox edTUPassw;
        private KryptonTextBox tbValue;

        /// <summary>
        /// Starts empty; while it is empty the constructor disables edTUPassw, and btnOk_Click
        /// skips both password checks for a disabled box.
        /// </summary>
        private string Passw = "";

        public SetTUForm(Ele _el, bool canSetTS)
        {
            InitializeComponent();
            SetLang();

            el = _el;

            labName.Text = el.SignalName;

            cbVal.Items.Clear();

            // если ТИТУ то ставим значение TIv
            if (el.IdTI > 0)
            {
                // E.g. CurVal 5 with UnitKoef 0.25 shows 1.25. ToString uses the current culture,
                // so a comma separator may appear, which the parsing later converts to a point.
                double v = (el.CurVal * el.UnitKoef);
                labCur.Text = v.ToString();
                if (el.UnitName != "")
                    labCur.Text += " (" + el.UnitName + ")";

                // отображаем существующее значение
                tbValue.Text = v.ToString();

                // Focus on our textbox
                tbValue.Focus();

                tbValue.Visible = true;
            }

            // если индикатор то для индикатора который сдвигает ТУ
            else if (el.RealId > 0)
            {
                DataSet ds = new DataSet();
                // The signal id is IdTS when positive, else RealId. Its channel-0 stateref picks
                // the command object, and each command's val becomes the combo value while txt
                // becomes its display text.
                string sqlTuType = string.Format(@"select val,txt from sp_TU_command where objref in (select objid from sp_tu_object where objid = (select stateref from v_signal where idsignal = {0} and channel=0)) ", (el.IdTS > 0 ? el.IdTS : el.RealId));
                ds = MainVar.localDM.Exec("tu_type", sqlTuType);
                this.cbVal.DataSource = ds.Tables["tu_type"];
                this.cbVal.ValueMember = "val";
                this.cbVal.DisplayMember = "txt";

                tbValue.Visible = false;
            }

            cbVal.Focus();

            // без текста пароля не дается ничего сделать
            if (Passw == "")
                edTUPassw.Enabled = false;

            //Сделать масштабирование элементов формы
            ScadaVar.Scale(this);
        }

        private void SetLang()
        {
            this.Text = Properties.Resources.wSignalTU;
            lName.Text = Properties.Resources.lName;
            lCurVal.Text = Properties.Resources.lCurVal;
            lPromt.Text = Properties.Resources.lSelNewVal;
            lPwd.Text = Properties.Resources.cPassw;
            btnOk.Text = Properties.Resources.btSend;
            btnCancel.Text = Properties.Resources.btCancel;
        }
        /// <summary>
        /// For discrete elements (IdTI 0), tp is the current state: it is shown in labCur and the
        /// selection moves to the other state. E.g. items 0 "Off" and 1 "On" with tp 1 show "On"
        /// and preselect "Off". On OK, tp receives the chosen value and true is returned; cancel or
        /// no selection returns false.
        /// </summary>
        public bool SelectTypeTU(ref double tp)
        {
            // если ТС то ставим значение TSv
            if (el.IdTI == 0)
            {
                object prev = cbVal.SelectedValue;
                cbVal.SelectedValue = (int)tp;
                // When no item matched, the previous selection is restored.
                if (cbVal.SelectedValue == null)
                    cbVal.SelectedValue = prev;

                labCur.Text = cbVal.Text;

                if (cbVal.Items.Count == 2)
                {
                    if (cbVal.SelectedIndex == 0) cbVal.SelectedIndex = 1; else
                    if (cbVal.SelectedIndex == 1) cbVal.SelectedIndex = 0;
                }

                else if (cbVal.SelectedValue != null && cbVal.Items.Count > 1)
                {
                    // With three or more items only the values 0 and 1 swap; the unboxing requires
                    // val to come back as an int.
                    if ((int)cbVal.SelectedValue == 1) cbVal.SelectedValue = 0; else
                    if ((int)cbVal.SelectedValue == 0) cbVal.SelectedValue = 1;
                }

            }

            if (ShowDialog() == DialogResult.OK)
            {
                if (el.IdTI == 0)
                {
                    if (cbVal.SelectedIndex >= 0)
                    {
                        tp = (int)cbVal.SelectedValue;
                        return true;
                    }
                }
                else
                {
                    tp = Double.Parse(tbValue.Text.Trim().Replace(",", "."), CultureInfo.InvariantCulture);
                    return true;
                }
            }

            return false;
        }
        private void btnOk_Click(object sender, EventArgs e)
        {

            if (el.IdTI > 0)
            {
                try
                {
                    // Commas become points, so both "1,25" and "1.25" parse. The limits are
                    // inclusive, e.g. with highval 100 an input of 100 passes, while 100.5 is
                    // rejected and the dialog stays open.
                    Double td = Double.Parse(tbValue.Text.Trim().Replace(",", "."), CultureInfo.InvariantCulture);
                    Double tm = el.getDM().GetDoubleV2("select highval from v_signal where idsignal={0} and channel=0", el.IdTI);
                    if (td > tm)
                    {
                        Msg.ShowError(this, string.Format(Properties.Resources.msgGreatMax, td, tm), Properties.CommonResource.cError);
                        return;
                    }

                    tm = el.getDM().GetDoubleV2("select lowval from v_signal where idsignal={0} and channel=0", el.IdTI);
                    if (td < tm)
                    {
                        Msg.ShowError(this, string.Format(Properties.Resources.msgLessMin, td, tm), Properties.CommonResource.cError);
                        return;
                    }
                }
                catch
                {
                    // Any exception in the block, from parsing or from the limit queries, shows
                    // this message.
                    Msg.ShowError(this, Properties.Resources.msgInputNoNumber, Properties.CommonResource.cError);
                    return;
                }
            }

            if (edTUPassw.Enabled && edTUPassw.Text == "")
            {
                Msg.ShowError(this, Properties.Resources.msgNeedPassword);
                edTUPassw.Focus();
            }
            else if (edTUPassw.Enabled && edTUPassw.Text != Passw)
            {
                Msg.ShowError(this, Properties.Resources.msgPasswordIncorrect);
                edTUPassw.Focus();
            }
            else
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
