/*
 * A modal dialog for entering a value by hand for one signal element. For a TI, or a TU with IdTI
 * set, it shows the current value times UnitKoef and takes a number in a text box; otherwise it
 * fills a combo box with command values read from the database and, for a 0/1 state, preselects
 * the opposite one. SetManual shows the dialog and on OK hands the choice to SetManualInternal,
 * which checks state blocks for TS, converts TI input back by UnitKoef and calls SetValueManual.
 * SetManualInternal can also be called without showing the dialog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Класс формы для ввода нового значения ТИ или ТУ
    /// </summary>
    public class SetManualForm : ComponentFactory.Krypton.Toolkit.KryptonForm
    {
        #region Описание данных

        // Элемент дерева
        private Ele el = null;

        // Старый индекс
        private int oldIdx = -2;

        // Флаг обработки изменения индекса
        private bool ch = true;

        // Контейнер
        private IContainer components = null;

        // Панель
        private ComponentFactory.Krypton.Toolkit.KryptonPanel kryptonPanel;
        private ComponentFactory.Krypton.Toolkit.KryptonButton btnCancel;
        private ComponentFactory.Krypton.Toolkit.KryptonButton btnOk;
        private ComponentFactory.Krypton.Toolkit.KryptonTextBox tbValue;
        /// <summary>
        /// Shares tbValue's place on the form; the constructor leaves exactly one of the two
        /// visible.
        /// </summary>
        private ComponentFactory.Krypton.Toolkit.KryptonComboBox cbVal;

        /// <summary>
        /// Выбранное значение
        /// </summary>
        public string Value
        {
            // Only meaningful in the text-box case; the combo-box choice is read from
            // cbVal.SelectedValue instead.
            get { return tbValue.Text.Trim(); }
        }

        private ComponentFactory.Krypton.Toolkit.KryptonWrapLabel labName;
        private ComponentFactory.Krypton.Toolkit.KryptonWrapLabel lName;
        private ComponentFactory.Krypton.Toolkit.KryptonWrapLabel lCurVal;
        private ComponentFactory.Krypton.Toolkit.KryptonWrapLabel labCur;
        private ComponentFactory.Krypton.Toolkit.KryptonWrapLabel lNewVal;

        #endregion Описание данных

        #region Конструктор

        /// <summary>
        /// Конструктор - инициализация формы
        /// </summary>
        /// <param name="_el">элемент - ТИ или ТУ схемы</param>
        /// <param name="zoom">масштаб формы</param>
        public SetManualForm(Ele _el, float zoom)
        {
            // InitializeComponent creates the buttons that SetLang writes to, so it must run
            // first.
            InitializeComponent();
            SetLang();
            el = _el;

            labName.Text = el.SignalName;
            // Если это ТИ
            if (el.SignType == SignalType.TI || (el.SignType == SignalType.TU && el.IdTI > 0))
            {
                // The form works in display units, CurVal times UnitKoef, e.g. 2.5 with UnitKoef
                // 1000 shows as 2500; SetManualInternal divides by the same factor on the way
                // back.
                double d = el.CurVal * el.UnitKoef;
                labCur.Text = d.ToString();

                if (el.UnitName != "")
                    labCur.Text += " (" + el.UnitName + ")";
                tbValue.Text = d.ToString();
                tbValue.Focus();
            }
            // Если это ТС
            else
            {
                Text = ARM.Properties.Resources.wSetValTS;
                tbValue.Visible = false;
                cbVal.Visible = true;
                cbVal.Focus();

                // Lists the command values and texts for the signal's state object, using IdTS
                // when positive and RealId otherwise; the column aliases match the bindings below.
                string command = string.Format("select val as val1,txt as paramdescr from sp_TU_command where objref in (select objid from sp_tu_object where objid = (select stateref from v_signal where idsignal = {0})) ", (el.IdTS > 0 ? el.IdTS : el.RealId));

                // The result table is named img_val, the name read back on the next line.
                DataSet ds = MainVar.localDM.Exec("img_val", command);

                cbVal.DataSource = ds.Tables["img_val"];
                cbVal.DisplayMember = "paramdescr";
                cbVal.ValueMember = "val1";

                // While ch is false, cbVal_SelectedIndexChanged leaves btnOk alone, so the
                // programmatic selection changes below are not treated as user choices.
                ch = false;
                // CurVal is truncated to int to match the value column, e.g. 1.7 selects the row
                // with 1.
                cbVal.SelectedValue = (int)el.CurVal;
                try
                {
                    // With no matching row the first row is selected and oldIdx keeps -2, so every
                    // row differs from it; with an empty list setting index 0 throws, and the
                    // empty catch swallows it.
                    if (cbVal.SelectedIndex < 0)
                    {
                        cbVal.SelectedIndex = 0;
                    }
                    else
                    {
                        // oldIdx remembers the row of the current value; btnOk is later enabled
                        // only for a different row.
                        oldIdx = cbVal.SelectedIndex;
                    }
                }
                catch
                { }
                // labCur shows the text of the matched row, or of the first row when none matched.
                labCur.Text = cbVal.Text;
                // Инвертирование полярности
                if (cbVal.SelectedValue != null)
                {
                    try
                    {
                        // For a 0/1 state the dialog proposes the opposite, e.g. current 1
                        // preselects 0; other values stay selected as they are.
                        if ((int)cbVal.SelectedValue == 0)
                            cbVal.SelectedValue = 1;
                        else
                            if ((int)cbVal.SelectedValue == 1)
                            cbVal.SelectedValue = 0;

                        // If the opposite value has no row the index drops below zero, and the row
                        // of the current value is restored.
                        if (cbVal.SelectedIndex < 0 && oldIdx >= 0)
                            cbVal.SelectedIndex = oldIdx;
                    }
                    catch
                    { }
                }
                // Re-enables the handler and runs it once by hand: after a 0/1 swap btnOk is
                // enabled, for other current values it stays disabled until the user picks another
                // row.
                ch = true;
                btnOk.Enabled = false;
                cbVal_SelectedIndexChanged(null, null);
            }

            // zoom only decides whether to scale; the factor applied is ScadaVar.FormScale.
            if (zoom != 1.0)
            {
                ScadaVar.Scale(this);
            }
        }

        /// <summary>
        /// Внутренний статический метод для выполнения установки нового значения для сигнала
        /// для случая, когда форма вызывается не через метод SetManual, а напрямую из другого
        /// алгоритма, минуя данную форму
        /// </summary>
        /// <param name="own">"объект" - владелец</param>
        /// <param name="ele">элемент дерева сигналов схемы</param>
        /// <param name="tsVal">устанавливаемое значение ТС</param>
        /// <param name="tiVal">устанавливаемое значение ТИ</param>
        public static void SetManualInternal(IWin32Window own, Ele ele, int tsVal, string tiVal)
        {
            // A TS value is written only if CheckBlocks allows the target state; otherwise
            // DbStatesForm is shown for that state and the method returns without writing.
            if (ele.SignType == SignalType.TS)
            {
                DbStates.State state = DbStates.GetStateDenom(ele.getDM(), ele.RealId, tsVal);

                if (!DbStates.CheckBlocks(ele.getDM(), ele.RealId, state))
                {
                    DbStatesForm dbStatesForm = new DbStatesForm(ele.getDM(), ele.RealId);
                    dbStatesForm.CheckState = state;
                    dbStatesForm.ShowDialog(own);
                    return;
                }
            }

            // The same signal-type test as the constructor decides which of the two passed values
            // is used.
            if (ele.SignType == SignalType.TI || (ele.SignType == SignalType.TU && ele.IdTI > 0))
            {
                double temp;
                // Commas become dots and the invariant culture is used, so "12,5" and "12.5" both
                // give 12.5; text that does not parse is dropped without a message.
                if (double.TryParse(tiVal.Replace(',', '.'), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out temp))
                {
                    // Converts back from display units, e.g. 2500 with UnitKoef 1000 stores 2.5.
                    temp /= ele.UnitKoef;
                    ele.SetValueManual(temp);
                }
            }
            else if (ele.SignType == SignalType.TS)
            {
                double temp;
                // The int state code reaches SetValueManual as a double through its text form.
                if (double.TryParse(tsVal.ToString(), out temp))
                    ele.SetValueManual(temp);
            }
        }

        /// <summary>
        /// Выполнение установки нового значения для сигнала
        /// </summary>
        public void SetManual()
        {
            SetLang();
            // Nothing is written unless the dialog closes with OK, which only btnOk_Click sets.
            if (ShowDialog() != DialogResult.OK)
                return;

            // Both values are passed and SetManualInternal picks one by signal type; with no
            // selected row the TS value falls back to 0.
            SetManualInternal(this, el, cbVal.SelectedValue == null ? 0 : (int)cbVal.SelectedValue, tbValue.Text);
        }

        #endregion Конструктор

        #region Вспомогательные процедуры

        /// <summary>
        /// Установка языка интерфейса формы в соответствии с MainVar
        /// </summary>
        private void SetLang()
        {
             btnOk.Text = ARM.Properties.CommonResource.btSet;
             btnCancel.Text = ARM.Properties.CommonResource.btCancel;
        }

        /// <summary>
        /// Инициализация компонентов формы.
        /// </summary>
        private void InitializeComponent()
        {
            this.kryptonPanel = new ComponentFactory.Krypton.Toolkit.KryptonPanel();
            this.lNewVal = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.lCurVal = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.labCur = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.labName = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.lName = new ComponentFactory.Krypton.Toolkit.KryptonWrapLabel();
            this.cbVal = new ComponentFactory.Krypton.Toolkit.KryptonComboBox();
            this.tbValue = new ComponentFactory.Krypton.Toolkit.KryptonTextBox();
            this.btnCancel = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            this.btnOk = new ComponentFactory.Krypton.Toolkit.KryptonButton();
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).BeginInit();
            this.kryptonPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbVal)).BeginInit();
            this.SuspendLayout();
            // 
            // kryptonPanel
            // 
            this.kryptonPanel.Controls.Add(this.lNewVal);
            this.kryptonPanel.Controls.Add(this.lCurVal);
            this.kryptonPanel.Controls.Add(this.labCur);
            this.kryptonPanel.Controls.Add(this.labName);
            this.kryptonPanel.Controls.Add(this.lName);
            this.kryptonPanel.Controls.Add(this.cbVal);
            this.kryptonPanel.Controls.Add(this.tbValue);
            this.kryptonPanel.Controls.Add(this.btnCancel);
            this.kryptonPanel.Controls.Add(this.btnOk);
            this.kryptonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kryptonPanel.Location = new System.Drawing.Point(0, 0);
            this.kryptonPanel.Name = "kryptonPanel";
            this.kryptonPanel.Size = new System.Drawing.Size(299, 168);
            this.kryptonPanel.TabIndex = 0;
            // 
            // lNewVal
            // 
            this.lNewVal.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lNewVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.lNewVal.Location = new System.Drawing.Point(28, 90);
            this.lNewVal.Name = "lNewVal";
            this.lNewVal.Size = new System.Drawing.Size(58, 30);
            this.lNewVal.Text = "Нове\r\nзначення";
            this.lNewVal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lCurVal
            // 
            this.lCurVal.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lCurVal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.lCurVal.Location = new System.Drawing.Point(28, 52);
            this.lCurVal.Name = "lCurVal";
            this.lCurVal.Size = new System.Drawing.Size(58, 30);
            this.lCurVal.Text = "Поточне \r\nзначення";
            this.lCurVal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labCur
            // 
            this.labCur.AutoSize = false;
            this.labCur.Font = new System.Drawing.Font("Segoe UI", 13.5F, System.Drawing.FontStyle.Bold);
            this.labCur.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.labCur.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.TitlePanel;
            this.labCur.Location = new System.Drawing.Point(100, 51);
            this.labCur.Name = "labCur";
            this.labCur.Size = new System.Drawing.Size(166, 27);
            this.labCur.Text = "-";
            this.labCur.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labName
            // 
            this.labName.AutoSize = false;
            this.labName.Font = new System.Drawing.Font("Segoe UI", 13.5F, System.Drawing.FontStyle.Bold);
            this.labName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.labName.LabelStyle = ComponentFactory.Krypton.Toolkit.LabelStyle.TitlePanel;
            this.labName.Location = new System.Drawing.Point(100, 14);
            this.labName.Name = "labName";
            this.labName.Size = new System.Drawing.Size(166, 27);
            this.labName.Text = "-";
            this.labName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lName
            // 
            this.lName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.lName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(57)))), ((int)(((byte)(91)))));
            this.lName.Location = new System.Drawing.Point(28, 20);
            this.lName.Name = "lName";
            this.lName.Size = new System.Drawing.Size(50, 15);
            this.lName.Text = "Сигнал:";
            this.lName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbVal
            // 
            this.cbVal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbVal.DropDownWidth = 241;
            this.cbVal.Location = new System.Drawing.Point(100, 90);
            this.cbVal.Name = "cbVal";
            this.cbVal.Size = new System.Drawing.Size(169, 21);
            this.cbVal.TabIndex = 4;
            this.cbVal.Visible = false;
            this.cbVal.SelectedIndexChanged += new System.EventHandler(this.cbVal_SelectedIndexChanged);
            // 
            // tbValue
            // 
            this.tbValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tbValue.Location = new System.Drawing.Point(100, 89);
            this.tbValue.MaxLength = 20;
            this.tbValue.Name = "tbValue";
            this.tbValue.Size = new System.Drawing.Size(169, 26);
            this.tbValue.StateActive.Content.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tbValue.StateNormal.Content.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tbValue.TabIndex = 1;
            this.tbValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbValue_KeyPress);
            this.tbValue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbValue_KeyUp);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(161, 132);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(108, 24);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Values.ExtraText = " ";
            this.btnCancel.Values.Text = "Відміна";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom));
            this.btnOk.Location = new System.Drawing.Point(28, 132);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(108, 24);
            this.btnOk.TabIndex = 2;
            this.btnOk.Values.ExtraText = " ";
            this.btnOk.Values.Text = "Встановити";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // SetManualForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(299, 168);
            this.Controls.Add(this.kryptonPanel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetManualForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Введення значення";
            ((System.ComponentModel.ISupportInitialize)(this.kryptonPanel)).EndInit();
            this.kryptonPanel.ResumeLayout(false);
            this.kryptonPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbVal)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Обработчики событий

        #region Обработчик события tbValue KeyUp

        /// <summary>
        /// Обработчик события tbValue_KeyUp
        /// </summary>
        /// <param name="sender">источник</param>
        /// <param name="e">аргументы</param>
        private void tbValue_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the number box runs the same checks as clicking btnOk.
            if (e.KeyData == Keys.Enter)
            {
                btnOk_Click(null, null);
            }
        }

        #endregion Обработчик события tbValue KeyUp

        #region Обработчик события tbValue KeyPress

        /// <summary>
        /// Обработчик события tbValue KeyPress
        /// </summary>
        /// <param name="sender">источник</param>
        /// <param name="e">аргументы</param>
        private void tbValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits, dot, comma and backspace reach the box; every other key, a minus sign
            // included, is suppressed.
            e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(e.KeyChar.ToString(), "[.,\\d\\b]");
        }

        #endregion Обработчик события tbValue KeyPress

        #region Обработчик события cbVal SelectedIndexChanged

        /// <summary>
        /// Обработчик события cbVal SelectedIndexChanged
        /// </summary>
        /// <param name="sender">источник</param>
        /// <param name="e">аргументы</param>
        private void cbVal_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ch)
            {
                // Example: the current value sits at row 1, so oldIdx is 1; choosing row 0 enables
                // btnOk, choosing row 1 again disables it.
                btnOk.Enabled = cbVal.SelectedIndex != oldIdx;
            }
        }

        #endregion Обработчик события cbVal SelectedIndexChanged

        #region Обработчик события btnOk Click

        /// <summary>
        /// Обработчик события btnOk Click
        /// </summary>
        /// <param name="sender">источник</param>
        /// <param name="e">аргументы</param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // Если это ТИ, то проверим на допустимость значения
            if (el.SignType == SignalType.TI)
            {
                try
                {
                    // Only a plain TI is range-checked; a TU with IdTI skips this block.
                    // Unparsable text throws here, and so does any failure of the two queries,
                    // both ending in the not-a-number message below.
                    double val = double.Parse(tbValue.Text.Trim().Replace(",", "."), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
                    // The limits are read from the database on each check; e.g. highval 5 with
                    // UnitKoef 1000 gives max 5000, so entering 5200 is refused.
                    double max = el.getDM().GetDoubleV2("select highval from v_signal where idsignal={0}", el.Id) * el.UnitKoef;
                    // The check compares the displayed value, already multiplied by UnitKoef, with
                    // highval and lowval multiplied by UnitKoef as well.
                    if (val > max)
                    {
                        Msg.ShowError(this, "msgGreatMax " + val.ToString() + ' ' + max.ToString(), Properties.CommonResource.cError);
                        return;
                    }

                    double min = el.getDM().GetDoubleV2("select lowval from v_signal where idsignal={0}", el.Id) * el.UnitKoef;
                    if (val < min)
                    {
                        Msg.ShowError(this, "msgLessMin " + val.ToString() + ' ' + min.ToString(), Properties.CommonResource.cError);
                        return;
                    }
                }
                catch
                {
                    Msg.ShowError(this, Properties.CommonResource.msgInputNoNumber, Properties.CommonResource.cError);
                    return;
                }
            }
            // This OK result is what makes ShowDialog in SetManual return OK; TS choices reach it
            // directly without checks.
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion Обработчик события btnOk Click

        #endregion Обработчики событий
    }
}
