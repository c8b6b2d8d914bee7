/*
 * Supports visual controls that are each tied to one signal by Id, plus the property-grid helpers
 * that edit them. Call OnStart before OnUpdate. OnStart stores the data module and reads baseVal
 * for the signal, and each later OnUpdate queries the current value and passes it to UpdateValue
 * only when it has changed. The two ExpandableObjectConverter classes cut down the properties
 * shown when an object is expanded. The UITypeEditor classes fill in signal ids, parameter ids and
 * scheme links from modal dialogs or from drop-down lists filled from MainVar.localDM.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ComponentFactory.Krypton.Toolkit;


namespace ARM
{
    /// <summary>
    /// The property grid expands these controls through MyCustomTypeConverter, so only properties
    /// coming from BaseVisualControl or its subclasses are listed.
    /// </summary>
    [TypeConverter(typeof(MyCustomTypeConverter))]
    public class BaseVisualControl : UserControl
    {
        /// <summary>
        /// Null until OnStart assigns it, and OnUpdate dereferences it once Id is positive and the
        /// type is not TU, so OnStart must come first.
        /// </summary>
        protected DM dm;
        /// <summary>
        /// Its ToString fills the function suffix in sqlGetValue, so the TI default queries
        /// GetVal_TI; controls of type TU are never polled.
        /// </summary>
        protected SignalType signType = SignalType.TI;
        /// <summary>
        /// A value of zero or less marks the control as unbound, and OnUpdate then skips the query.
        /// </summary>
        [Description("ID of the signal in the database"), Editor(typeof(IdEditor), typeof(UITypeEditor)), Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public int Id { get; set; }

        /// <summary>
        /// Starts as NaN, and NaN never compares equal, so the first real reading always reaches
        /// UpdateValue.
        /// </summary>
        protected double oldVal = double.NaN;

        /// <summary>
        /// The placeholders line up with the arguments OnUpdate passes: signal type name, then Id,
        /// so TI and Id 42 read select GetVal_TI(42).
        /// </summary>
        private const string sqlGetValue = "select GetVal_{0}({1})";
        /// <summary>
        /// Defaults to 1. OnStart keeps it when the query returns null or throws, and sets it to 0
        /// when a returned value does not parse, because TryParse writes 0 to its out argument on
        /// failure.
        /// </summary>
        protected int baseVal = 1;

        /// <summary>
        /// Designer container, disposed together with the control in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected BaseVisualControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Meant to be called repeatedly. It returns without work for unbound or TU controls and
        /// gives up on NaN results, so the display and oldVal stay as they were.
        /// </summary>
        public virtual void OnUpdate()
        {
            if (Id > 0 && (signType != SignalType.TU))
            {
                double val = dm.GetDoubleV2(sqlGetValue, signType.ToString(), Id);
                // NaN is skipped instead of stored, so the next valid value is compared with the
                // last one actually shown; equal values are skipped too, which limits UpdateValue
                // to real changes.
                if (!double.IsNaN(val) && val != oldVal)
                {
                    UpdateValue(val);
                    // Assigned only after UpdateValue returns, so if an override throws, the same
                    // value counts as new on the next poll.
                    oldVal = val;
                }
            }
        }
        /// <summary>
        /// Empty hook that a subclass overrides to show the value; val is never NaN here.
        /// </summary>
        public virtual void UpdateValue(double val) { }
        /// <summary>
        /// Must run before OnUpdate. Any exception from the baseVal query is swallowed, so a
        /// failing lookup still lets the control start with its previous baseVal.
        /// </summary>
        public virtual void OnStart(DM datamodule)
        {
            dm = datamodule;
            //get baseval 
            try
            {
                object obj = dm.GetObjectEx("select baseVal from t_signal where idsignal={0}", Id);
                if (obj != null)
                    Int32.TryParse(obj.ToString(), out baseVal);
            }
            catch
            {
            }
        }
        public void OnStop()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BaseVisualControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "BaseVisualControl";
            this.ResumeLayout(false);

        }
        #endregion
    }

    /// <summary>
    /// Keeps only browsable properties whose component type is exactly SchemeContainer, so members
    /// from base classes or from subclasses of SchemeContainer are hidden when it is expanded.
    /// </summary>
    public class SchemeContainerTypeConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value);
            List<PropertyDescriptor> lstProperties = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor pd in pdc)
            {
                if (pd.IsBrowsable)
                    if (pd.ComponentType == typeof(SchemeContainer))
                    {
                        lstProperties.Add(pd);
                    }
            }
            return new PropertyDescriptorCollection(lstProperties.ToArray());
        }
    }

    /// <summary>
    /// Unlike the converter above, this one also accepts the component type of any
    /// BaseVisualControl subclass. Members of the whole control family therefore show, while those
    /// from UserControl and its bases are dropped.
    /// </summary>
    public class MyCustomTypeConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value);
            List<PropertyDescriptor> lstProperties = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor pd in pdc)
            {
                if (pd.IsBrowsable)
                    if (pd.ComponentType == typeof(BaseVisualControl) || pd.ComponentType.IsSubclassOf(typeof(BaseVisualControl)))
                    {
                        lstProperties.Add(pd);
                    }
            }
            return new PropertyDescriptorCollection(lstProperties.ToArray());
        }
    }

    /// <summary>
    /// Opens a modal signal tree that starts at the current value, or at ScadaVar.LastTreeSignalId
    /// when the value is null or "0". On OK with a numeric selection it writes eType, Id and
    /// ChannelName straight to the edited Ele and returns the plain signal number as a string. A
    /// cancel or a non-numeric selection returns the old value.
    /// </summary>
    public class IdEditor : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context,
            IServiceProvider provider, object value)
        {
            string id = ScadaVar.LastTreeSignalId.ToString();
            if (value != null)
                if (value.ToString() != "0")
                    id = value.ToString();

            Ele ele = context.Instance as Ele;
            TreeSignalSelect tss = new TreeSignalSelect(MainVar.localDM, false, id, ele.IdCh, ele.eType, ele.SignType, false);
            if (tss.ShowDialog() == DialogResult.OK)
            {
                int cl;
                if (int.TryParse(tss.SelectedSignal, out cl))
                {
                    // Remembered so that the next edit of an unbound control opens the tree at
                    // this signal.
                    ScadaVar.LastTreeSignalId = cl;
                    ele.eType = tss.SelectedEType;
                    // The element's Id comes from ScadaVar.SignalId combining signal and channel,
                    // not from the raw number this method returns.
                    ele.Id = ScadaVar.SignalId(cl, tss.SelectedChannelId);
                    ele.ChannelName = tss.SelectedChannelName;
                    return cl.ToString();
                }
            }
            return value;
        }

    }

    /// <summary>
    /// Shows a drop-down of t_sysparam rows for the two DATATYPE parameters, sorted by their text,
    /// and returns the chosen idparam. The value must be a boxed Int32 because the loop unboxes it
    /// directly.
    /// </summary>
    public class ChannelEditor : System.Drawing.Design.UITypeEditor
    {
        /// <summary>
        /// ToString returns txt so the list box shows the text, while id stays attached to the item
        /// for the return value.
        /// </summary>
        private struct comboData
        {
            public int id;
            public string txt;
            public override string ToString()
            {
                return txt;
            }
        }
        /// <summary>
        /// Kept in a field because the SelectedIndexChanged handler needs it to close the
        /// drop-down; each EditValue call replaces it.
        /// </summary>
        private IWindowsFormsEditorService edSvc;
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Получаем значение IWindowsFormsEditorService 
            // для текущего экземпляра UITypeEditor 
            edSvc = (IWindowsFormsEditorService)provider.GetService(
              typeof(IWindowsFormsEditorService));

            // Если это значение получить не удалось, то никакие действия, кроме 
            // прямого присваивания объекту нового значения, выполнить невозможно 
            if (edSvc != null)
            {
                // Создаем экземпляр, содержащий наш редактор 
                // Это просто редактирование списка через listbox 
                KryptonListBox bx = new KryptonListBox();
                // Добавляем обработчик метода SelectedIndexChanged для того 
                // чтобы обеспечить закрытие списка при выборе значения 
                bx.SelectedIndexChanged  += new System.EventHandler(this.bx_SelectedIndexChanged);
                // selPos stays -1 when no row equals value, so the list opens with nothing
                // selected.
                int selPos = -1, curIdx = 0;
                IDataReader idDataElType = MainVar.localDM.Select("SELECT idparam,val FROM t_sysparam WHERE paramname in ('DATATYPE_FIDER','DATATYPE_METER') ORDER BY 2");
                if (idDataElType != null)
                {
                    while (idDataElType.Read())
                    {
                        Int32 id = Int32.Parse(idDataElType[0].ToString());
                        if (id == (Int32)value)
                            selPos = curIdx;
                        comboData cd = new comboData();
                        cd.id = id;
                        cd.txt = idDataElType[1].ToString();
                        bx.Items.Add(cd);
                        curIdx++;
                    }
                    idDataElType.Close();
                }
                bx.SelectedIndex = selPos;
                edSvc.DropDownControl(bx);
                // DropDownControl returns once the list closes, which the handler triggers on a
                // selection change; with no item selected the original value comes back unchanged.
                return (bx.SelectedItem != null ? ((comboData)bx.SelectedItem).id : value);
            } // Вызываем метод DropDownControl для отображения списка и 
              // выбора значения. Если пользователь не выбрал другого 
              // значения, то возвращаем текущее значение. 
            else
                return value;
        }

        private void bx_SelectedIndexChanged(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }
    }

    /// <summary>
    /// Follows the same drop-down flow as ChannelEditor, but over sp_quality rows ordered by
    /// idparam. Both idparam and value are unboxed straight to int, so the column must come back as
    /// Int32 and value must be a boxed int.
    /// </summary>
    public class ObjTypeEditor : System.Drawing.Design.UITypeEditor
    {
        private struct comboData
        {
            public int id;
            public string txt;
            public override string ToString()
            {
                return txt;
            }
        }
        private IWindowsFormsEditorService edSvc;
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Получаем значение IWindowsFormsEditorService 
            // для текущего экземпляра UITypeEditor 
            edSvc = (IWindowsFormsEditorService)provider.GetService(
              typeof(IWindowsFormsEditorService));

            // Если это значение получить не удалось, то никакие действия, кроме 
            // прямого присваивания объекту нового значения, выполнить невозможно 
            if (edSvc != null)
            {
                // Создаем экземпляр, содержащий наш редактор 
                // Это просто редактирование списка через listbox 
                KryptonListBox bx = new KryptonListBox();
                // Добавляем обработчик метода SelectedIndexChanged для того 
                // чтобы обеспечить закрытие списка при выборе значения 
                bx.SelectedIndexChanged += new System.EventHandler(this.bx_SelectedIndexChanged);
                int selPos = -1, curIdx = 0;
                // Stays empty unless the element sits in a SchemeControl whose SchemeType is not
                // None. A SchemeType with integer value 2 makes the query select idparam,txt from
                // sp_quality where etype=2 order by 1.
                String sql = "";
                Ele ele = context.Instance as Ele;
                // Every step of the ele.owner.Owner chain is checked, so an element outside a
                // SchemeControl gets the unfiltered list.
                if (ele != null)
                    if (ele.owner != null)
                        if (ele.owner.Owner != null)
                            if (ele.owner.Owner is SchemeControl)
                            {
                                SchemeControl sc = (SchemeControl)ele.owner.Owner;
                                if (sc.SchemeType != eSchemeType.None)
                                    sql = " where etype=" + ((int)sc.SchemeType).ToString();
                            }

                IDataReader idDataElType = MainVar.localDM.Select("select idparam,txt from sp_quality"+sql+" order by 1");
                if (idDataElType != null)
                {
                    while (idDataElType.Read())
                    {
                        if ((int)idDataElType[0] == (int)value)
                            selPos = curIdx;
                        comboData cd = new comboData();
                        cd.id = (int)idDataElType[0];
                        cd.txt = idDataElType[1].ToString();
                        bx.Items.Add(cd);
                        curIdx++;
                    }
                    idDataElType.Close();
                }
                bx.SelectedIndex = selPos;
                edSvc.DropDownControl(bx);
                return (bx.SelectedItem != null ? ((comboData)bx.SelectedItem).id : value);
            } // Вызываем метод DropDownControl для отображения списка и 
              // выбора значения. Если пользователь не выбрал другого 
              // значения, то возвращаем текущее значение. 
            else
                return value;
        }

        private void bx_SelectedIndexChanged(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }
    }

    /// <summary>
    /// Edits a SchemeDescr link through a modal scheme tree, but only when the element's owner has
    /// isDB set.
    /// </summary>
    public class linkEditor : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context,
                                         IServiceProvider provider, object value)
        {
            Ele ele = context.Instance as Ele;
            if (ele != null && ele.owner != null && ele.owner.isDB)
            {
                TreeSchemesSelect tss = new TreeSchemesSelect(MainVar.localDM, SelectionMode.One, String.Empty, TreeSchemesSelect.EditMode.Disable, ARM.DbScheme.ElemType.NotGroup, String.Empty, true);
                if (tss.ShowDialog() == DialogResult.OK)
                {
                    // Starts as a copy of the current value, so picking a node whose Scheme.Type
                    // is not Scheme returns the link unchanged even after OK.
                    SchemeDescr sd;
                    sd.shName = ((SchemeDescr)value).shName;
                    sd.shType = ((SchemeDescr)value).shType;
                    sd.shPath = ((SchemeDescr)value).shPath;
                    if (tss.SelectedNode.Scheme.Type == ARM.DbScheme.ElemType.Scheme)
                    {
                        sd.shName = tss.SelectedNode.Scheme.Name;
                        // A chosen scheme always gets shType 1 and its Id as text in shPath, so
                        // scheme Id 57 gives shPath "57".
                        sd.shType = 1;
                        sd.shPath = tss.SelectedNode.Scheme.Id.ToString();
                    }
                    return sd;
                }
                return value;
            }
            else
            {
                // Asks the user to save the current scheme first; the link stays as it was.
                Msg.ShowError(null, "Спочатку збережіть поточну схему", "Попередження");
                return value;
            }

        }

    }

}
