/*
 * A user control that forms one row of a parameter filter and turns it into a SQL condition
 * fragment. The user picks a link to the previous row (cbAndOr), a parameter (cbParam), an
 * operator (cbOperator) and a value in the editor that fits the parameter's type. On Load the
 * parameter list is read through dm and bound to cbParam. Changing the parameter or operator runs
 * ProcessType, which shows the matching editor, loads any vocabulary and, for IN operators, opens
 * a checked-list popup. getText builds a quoted literal from the visible editor, Condition puts
 * the operator in front of it, and each value edit raises ElementChanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.OleDb;
using Npg = Npgsql;

namespace ARM.Common
{
    /// <summary>
    /// Параметры в фильтре
    /// </summary>
    public partial class ParamElementFilter : UserControl
    {
        #region Доступ к данным
        private int _idx;
        #endregion

        #region Свойства

        /// <summary>
        /// Индекс блока
        /// </summary>
        public int Idx
        {
            get { return _idx; }
            set
            {
                // Row 0 is the first condition and has no link to a previous row, so the link box
                // is locked to its empty item.
                if (value == 0)
                {
                    cbAndOr.Enabled = false;
                    cbAndOr.SelectedIndex = 0;
                    // Makes sure an operator is always selected; index 0 is "LIKE" while that item
                    // is present.
                    if (cbOperator.SelectedIndex < 0) cbOperator.SelectedIndex = 0;
                }
                else
                {
                    cbAndOr.Enabled = true;
                    // A later row with no link chosen gets index 1 ("&"), which AndOrStr reads as
                    // AND.
                    if (cbAndOr.SelectedIndex <= 0) cbAndOr.SelectedIndex = 1;
                    if (cbOperator.SelectedIndex < 0) cbOperator.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Получить сформированное условие
        /// </summary>
        public string Condition
        {
            get
            {
                
                // An empty result means "no condition", both when nothing is selected and when
                // getText finds no usable value.
                string res = string.Empty;
                if (cbParam.SelectedValue == null || cbOperator.SelectedIndex < 0) return res;

                string val = getText();
                if (val == null) return res;

                sParam sp = (sParam)cbParam.SelectedItem;
                // Date values are never lowercased, because UseRegistr is true for type 'D'.
                // Example: '>=' with a chosen date yields "::timestamp >= '<yyyy-MM-dd>'".
                if (sp.ParamType == 'D')
                {
                    return "::timestamp " + cbOperator.Text + " " + (UseRegistr ? val : val.ToLower());
                }
                if (sp.ParamType == 'S')
                {
                    // String parameters use regular-expression matching for IN. The first Replace
                    // already turns "NOT IN" into "NOT SIMILAR TO", so the second never matches.
                    // Example: IN with value 'a|b' gives "SIMILAR TO 'a|b'".
                    return cbOperator.Text
                        .Replace("IN", "SIMILAR TO")
                        .Replace("NOT IN", "NOT SIMILAR TO")
                        + " " + (UseRegistr ? val : val.ToLower());
                }

                // Reached only for types other than 'D' and 'S'. Wraps the value in parentheses
                // for a 'B' parameter with IN, or for NOT IN, unless getText already produced a
                // list starting with '('.
                if (((sp.ParamType == 'B' && cbOperator.Text == "IN") || cbOperator.Text == "NOT IN") && !val.StartsWith("(")) return cbOperator.Text + " (" + val + ")";
                return cbOperator.Text + " " + (UseRegistr ? val : val.ToLower());
            }
        }

        /// <summary>
        /// Оператор сравнения
        /// </summary>
        public string Operator
        {
            get
            {
                return cbOperator.Text;
            }
            set
            {
                // FindStringExact returns -1 for text that is not in the list, which clears the
                // operator selection.
                cbOperator.SelectedIndex=cbOperator.FindStringExact(value);
            }
        }

        /// <summary>
        /// Выбранный параметр
        /// </summary>
        public sParam SelectedParam
        {
            get
            {
                if (cbParam.SelectedItem == null) return null;
                return (sParam)cbParam.SelectedItem;
            }
            set
            {
                if (cbParam.DataSource != null)
                {
                    // Items are matched on ParamDenom and ParamName, not by reference, so a
                    // parameter object from another list or a saved filter still finds its entry.
                    // With no match the index is -1 and the selection is cleared.
                    int index = cbParam.Items
                        .Cast<sParam>()
                        .Select((item, idx) => new { item, idx })
                        .Where(x => x.item.ParamDenom == value.ParamDenom && x.item.ParamName == value.ParamName)
                        .FirstOrDefault()
                        ?.idx ?? -1;
                    cbParam.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Выбранная операция
        /// </summary>
        public int AndOr
        {
            get
            {
                // Returns 0 both for the first row (box disabled) and for an empty link, 1 for "&"
                // and 2 for "I".
                if (cbAndOr.Enabled == false || cbAndOr.SelectedIndex <= 0) return 0;
                return cbAndOr.SelectedIndex;
            }
        }

        /// <summary>
        /// Выбранная операция (&,|) в виде строки и назначенная операция
        /// </summary>
        public string AndOrStr
        {
            get
            {
                // Only index 2 maps to OR; an empty or missing link reads as AND.
                switch (cbAndOr.SelectedIndex)
                {
                    case 1: return "AND";                    
                    case 2: return "OR";
                }
                return "AND";
            }
            set
            {
                // Matching ignores case; any text other than AND or OR selects the empty item.
                switch (value.ToUpper())
                {
                    case "AND": cbAndOr.SelectedIndex = 1; break;                    
                    case "OR": cbAndOr.SelectedIndex = 2; break;
                    default: cbAndOr.SelectedIndex = 0; break;
                }
            }
        }

        /// <summary>
        /// Created on the first IN-mode vocabulary display and reused afterwards, always hosting
        /// vocabCheck.
        /// </summary>
        private PopupHelper m_popup =null;
        private int startOperCnt = 0;
        private int ddHeight = 21;

        private bool _selected = false;

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // Selecting a row highlights it and clears the highlight on every sibling row, so
                // at most one row in the parent is selected.
                _selected = value;

                if (_selected)
                    this.BackColor = Color.LightBlue;
                else
                    this.BackColor = Color.Transparent;

                this.Invalidate();

                // The static listUpdated flag stops the recursion. Setting Selected = false on a
                // sibling runs this setter again, and that call returns here instead of walking
                // the list once more.
                if (listUpdated) return;

                listUpdated = true;

                // The loop casts each control in the parent to ParamElementFilter, so the parent
                // must hold only rows of this type.
                foreach (ParamElementFilter item in this.Parent.Controls)
                {
                    if (item == this) continue;
                    item.Selected = false;
                }

                listUpdated = false;
            }
        }
        /// <summary>
        /// Находятся режиме IN
        /// </summary>
        public bool IsInMode
        {
            get
            {
                return cbOperator.Text == "IN" || cbOperator.Text=="NOT IN";
            }
        }

        /// <summary>
        /// Находятся режиме IS NULL
        /// </summary>
        public bool IsNullMode
        {
            get
            {
                return cbOperator.Text == "IS NULL" || cbOperator.Text == "IS NOT NULL";
            }
        }

        /// <summary>
        /// Введеное значение корректно
        /// </summary>
        public bool IsCorrect
        {
            get {
                // A missing parameter is never valid. IS NULL and IS NOT NULL need no value, so
                // they are always valid.
                if (cbParam.SelectedItem == null) return false;
                if (IsNullMode) return true;
                sParam sp = (sParam)cbParam.SelectedItem;
                // A vocabulary parameter counts as valid only when a dropdown item is selected,
                // whatever its type.
                if (!string.IsNullOrEmpty(sp.VocabSql))
                {
                    if (vocabValue.SelectedItem != null) return true;
                    return false;
                }
                switch (sp.ParamType)
                {
                    // Numeric and boolean editors always hold a value. Dates fail only at
                    // DateTime.MinValue, and unknown type codes are rejected.
                    case 'S': return (!string.IsNullOrEmpty(txtValue.Text));
                    case 'I': return true;
                    case 'D':
                        if (dateValue.Value == DateTime.MinValue) return false;
                        return true;
                    case 'B': return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Список параметров
        /// </summary>
        public List<sParam> ParamList = null;
                     
         /// <summary>
         /// Интерфейс доступа к данным
         /// </summary>
         public DM dm = null;
        #endregion
        #region События
        public event EventHandler ElementChanged;
        private void OnElementChanged(object sender, EventArgs e)
        {
            // Raised with the original sender, which is the editor or combo that changed, or null
            // when triggered by the Enter key.
            if (ElementChanged != null)
                ElementChanged(sender, e);
        }
        private void Item_Enter(object sender, EventArgs e)
        {
            // Fires when focus enters any child control, so clicking into a row selects it.
            Selected = true;
        }
        #endregion

        /// <summary>
        /// Учитывать ли регистр нажатия при вводе
        /// </summary>
        private bool _useRegistr = false;
        /// <summary>
        /// Нужно ли учитывать регистр при вводе
        /// </summary>
        public bool UseRegistr
        {
            get
            {
                // When this is false, Condition lowercases the value. Exact '=' comparisons,
                // dates, booleans and vocabulary keys always keep their case.
                return
                    _useRegistr ||  // если установлен явно,
                    Operator == "=" || // если задано точное сравнение...
                    (SelectedParam != null &&
                        (SelectedParam.ParamType == 'D' || SelectedParam.ParamType == 'B' || // если тип дата или логический...
                        !string.IsNullOrEmpty(SelectedParam.VocabSql))); // или задан внешний словарь
            }
            set { _useRegistr = value; }
        }
        
        /// <summary>
        /// Конструктор
        /// </summary>
        public ParamElementFilter(DM _dm)
        {
            // The child controls must exist before Idx is set, because the Idx setter writes to
            // cbAndOr and cbOperator.
            InitializeComponent();
            SetLang();
            this.dm = _dm;
            // Locks the link box as for a first row and selects the first operator before any
            // parameter list is loaded.
            this.Idx = 0;

            startOperCnt = cbOperator.Items.Count;
            ddHeight = vocabValue.DropDownHeight;
        }

        private void SetLang()
        {
        }


        /// <summary>
        /// Тип текущего дерева
        /// </summary>
        private TreeControl.eTreeType treeType
        {
            get
            {
                try
                {
                    // The owning ParamFilter is expected four parent levels up. Any missing or
                    // differently typed ancestor falls into the catch and gives None.
                    return ((ParamFilter)this.Parent.Parent.Parent.Parent).Tree.Type;
                }
                catch
                {
                    return TreeControl.eTreeType.None;
                }
            }
        }

        private void ParamElementFilter_Load(object sender, EventArgs e)
        {
            txtValue.MaxLength = 0;
            // Загрузка списка параметров
            UpdateParamList();
        }

        /// <summary>
        /// Queries the database only while ParamList is null, so a list assigned before Load is
        /// bound as is and never re-read.
        /// </summary>
        private void UpdateParamList() {
            if (ParamList == null)
            {
                try
                {
                    ParamList = new List<sParam>();

                    string sql;
                    // With user filters on, user-defined parameters are added to the base list.
                    // Their types collapse to 'B' for YESNO and 'S' for everything else, and
                    // SortId 3000 puts them after the ordered base entries.
                    if (ParamFilter.useUserFilter.HasValue && ParamFilter.useUserFilter.Value) {
                        sql = @"select * from (
select * from sp_FilterParam
union all
select u.ParamDenom, p.ParamDenom as ParamName, Case When p.ParamType='NUM' THEN 'S'::char When p.ParamType='STR' THEN 'S'::char When p.ParamType='VOC' THEN 'S'::char When p.ParamType='YESNO' THEN 'B'::char ELSE 'S'::char END as ParamType, 
p.NameParam as ParamDescr, p.VocSql as VocabSql, 3000 as SortId from t_UserFilterParam u, sp_typenodeparam p 
where u.UserId={1} and p.ParamDenom=u.ParamName
) a {0}order by sortid,paramdescr";
                    } else {
                        sql = @"select * from sp_FilterParam {0}order by sortid";
                    }
                    // {0} limits the parameters by tree type: only NODE and PORT for ReqPoint
                    // trees, everything except PORT otherwise. {1} is the user id when useEcRole
                    // is set, else 0, and only the user-filter query uses it.
                    IDataReader r = dm.Select(
                        string.Format(sql,
                        treeType==TreeControl.eTreeType.ReqPoint ? "where ParamDenom in ('NODE','PORT') " : "where ParamDenom not in ('PORT') ", 
                        MainVar.UserInfo.useEcRole ? MainVar.UserInfo.userId : 0
                         ));
                    while (r.Read())
                    {
                        sParam sp = new sParam();
                        sp.ParamDenom = r["paramdenom"].ToString();
                        sp.ParamName = r["paramname"].ToString();
                        // Only the first character of the type column is kept, so values must be
                        // single-letter codes such as S, I, D or B.
                        sp.ParamType = r["paramtype"].ToString()[0];
                        sp.ParamDescr = r["paramdescr"].ToString();
                        sp.VocabSql = r["vocabsql"].ToString();
                        ParamList.Add(sp);
                    }
                    r.Close();
                }
                catch
                {
                    // On any failure the list is reset to null. cbParam is then bound to nothing
                    // and the next call tries the query again.
                    ParamList = null;
                }
            }
            
            cbParam.DataSource = ParamList;
        }

        public void ReloadParamList() {
            if (ParamList != null) {
                // Clear empties the list object itself, so any other holder of the same reference
                // also sees it empty. Setting the field to null then forces a fresh query.
                ParamList.Clear();
                ParamList = null;
            }
            UpdateParamList();
        }

        /// <summary>
        /// Обновление типа операторов для выбранного параметра
        /// </summary>
        private void cbParam_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Emptying the checked list makes ProcessType rebuild it from the new parameter's
            // vocabulary.
            vocabCheck.Items.Clear();
            ProcessType(false);
        }

        /// <summary>
        /// Настроить элементы ввода в зависимости от типа выбранного параметра
        /// </summary>
        /// <param name="setSelIdx"></param>
        private void ProcessType(bool setSelIdx = true)
        {
            try
            {
                if (cbParam.SelectedItem == null) return;

                // The value editors are hidden entirely for IS NULL and IS NOT NULL.
                flowPan.Visible = (!IsNullMode);
                sParam _sParam = (sParam)cbParam.SelectedItem;
                if (!string.IsNullOrEmpty(_sParam.VocabSql))
                {//  Установить список значений из внешнего словаря
                    // The vocabulary query runs again on every parameter or operator change.
                    // Column 0 is the stored key and column 1, if present, the displayed text.
                    DataTable dt = dm.ExecQry(_sParam.VocabSql);
                    vocabValue.DataSource = dt;
                    vocabValue.ValueMember = dt.Columns[0].ColumnName;
                    if (dt.Columns.Count > 1)
                        vocabValue.DisplayMember = dt.Columns[1].ColumnName;
                    else
                        vocabValue.DisplayMember = dt.Columns[0].ColumnName;

                    txtValue.Visible = false;
                    numValue.Visible = false;
                    dateValue.Visible = false;
                    vocabValue.Visible = true;

                    boolValue.Visible = false;

                    

                    // LIKE pattern matching is not used for vocabulary keys, so it falls back to
                    // an exact '=' comparison.
                    if (cbOperator.Text == "LIKE") cbOperator.Text = "=";

                    // In IN mode the read-only text box shows the checked names while vocabCheck
                    // pops up under it. The list is filled from the dropdown rows only while
                    // empty, so existing checks survive operator changes.
                    if (IsInMode) {
                        vocabValue.Visible = false;
                        txtValue.ReadOnly = true;
                        txtValue.Visible = true;
                        vocabCheck.Width = txtValue.Width;
                        vocabCheck.Visible = true;
                        if (vocabCheck.Items.Count <= 0)
                        {
                            txtValue.Text = "";
                            vocabCheck.Items.Clear();
                            vocabCheck.Left = 0;
                            vocabCheck.Top = 0;
                            foreach (DataRowView item in vocabValue.Items)
                                vocabCheck.Items.Add(new vocabRow(item.Row[0].ToString(), item.Row[item.Row.Table.Columns.Count > 1 ? 1 : 0].ToString()));                            
                        }
                        if (m_popup == null) m_popup = new PopupHelper(vocabCheck);
                        m_popup.Show(txtValue);
                    } 
                    return;
                }
                // Clears text left over from a vocabulary IN list, which is the only case that
                // makes the box read-only.
                if (txtValue.ReadOnly) txtValue.Text = "";
                vocabCheck.Visible = false;
                vocabCheck.Items.Clear();
                txtValue.ReadOnly = false;
                // Compares references; this works because both the stored item and this literal
                // are the same interned string. Non-boolean types get LIKE back at the top, and it
                // becomes the selected operator.
                if (_sParam.ParamType != 'B' && cbOperator.Items[0] != (object)"LIKE")
                {
                    cbOperator.Items.Insert(0, "LIKE");
                    cbOperator.SelectedIndex = 0;
                }

                switch (_sParam.ParamType)
                {
                    case 'S':
                        txtValue.Visible = true;
                        numValue.Visible = false;
                        dateValue.Visible = false;
                        vocabValue.Visible = false;

                        boolValue.Visible = false;
                        break;
                    case 'I':
                        txtValue.Visible = false;
                        numValue.Visible = true;
                        dateValue.Visible = false;
                        vocabValue.Visible = false;
                        boolValue.Visible = false;
                        break;
                    case 'D':
                        txtValue.Visible = false;
                        numValue.Visible = false;
                        dateValue.Visible = true;
                        vocabValue.Visible = false;
                        boolValue.Visible = false;
                        break;
                    case 'B':
                        txtValue.Visible = false;
                        numValue.Visible = false;
                        dateValue.Visible = false;
                        vocabValue.Visible = false;
                        boolValue.Visible = true;
                        
                        // Boolean parameters drop LIKE, so the first operator becomes "=".
                        if (cbOperator.Items[0] == (object)"LIKE")
                        {
                            cbOperator.Items.RemoveAt(0);
                            cbOperator.SelectedIndex = 0;
                        }
                        break;
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Получить введенную величину
        /// </summary>
        public string GetValue()
        {
            return getText();
        }

        /// <summary>
        /// Returns null when there is no usable value, which makes Condition empty, and an empty
        /// string for IS NULL modes. Otherwise it returns a quoted SQL literal with single quotes
        /// doubled.
        /// </summary>
        private string getText() {
            if (cbParam.SelectedItem == null) return null;
            if (IsNullMode) return string.Empty;

            string res;
            sParam sp = (sParam)cbParam.SelectedItem;
            if (!string.IsNullOrEmpty(sp.VocabSql))
            {
                if (IsInMode) {
                    char pars = ',';
                    // String vocabularies join with '|' for SIMILAR TO alternation; other types
                    // join with commas.
                    if (sp.ParamType == 'S') pars = '|';
                    if (vocabCheck.CheckedItems.Count > 0)
                    {
                        string val = "";
                        foreach (vocabRow item in vocabCheck.CheckedItems) {
                            string itemVal = Convert.ToString(item.val).Replace("'", "''");
                            // Numeric keys are quoted one by one and wrapped in parentheses.
                            // Example: checked 5 and 7 gives "('5','7')", while string keys a and
                            // b give "'a|b'".
                            if (sp.ParamType == 'I') itemVal = string.Format("'{0}'", itemVal);
                            val = string.Format("{0}{1}{2}", val, itemVal, pars);
                        }
                        val = val.TrimEnd(new char[] { pars });
                        val = val.Replace('*', '%').Replace('?', '_');
                        if (sp.ParamType == 'I') res = string.Format("({0})", val);
                        else res = string.Format("'{0}'", val);
                    }
                    else res = null;
                }
                else if (vocabValue.SelectedItem != null)
                {
                    // The stored key from column 0 is used, not the displayed text.
                    res = string.Format("'{0}'", ((DataRowView)vocabValue.SelectedItem).Row[0].ToString().Replace("'", "''"));
                }
                else
                {
                    res = null;
                }
                return res;
            }

            switch (sp.ParamType)
            {
                case 'S':
                    // Quotes are doubled, and the user wildcards '*' and '?' become the SQL
                    // wildcards '%' and '_'.
                    string val = txtValue.Text.Replace("'", "''").Replace('*', '%').Replace('?', '_');
                    if (cbOperator.Text.ToUpper()=="LIKE" && !val.Contains('%'))
                    {
                        // LIKE without a '%' becomes a contains search. Example: abc gives
                        // "'%abc%'".
                        res = string.Format("'{1}{0}{1}'", val, '%');
                    } 
                    else
                    if (IsInMode) {
                        // Commas become alternatives, and literal parentheses are escaped so
                        // SIMILAR TO does not read them as groups. Example: " a , b(1)" becomes
                        // "'a|b\(1\)'".
                        val = val.Trim().Replace(',', '|');
                        if (!val.Contains("\\(") && val.Contains("(")) val=val.Replace("(", "\\(");
                        if (!val.Contains("\\)") && val.Contains(")")) val=val.Replace(")", "\\)");
                        string[] vals = val.Split('|'); 
                        if (vals.Length > 1) val = string.Join("|", vals.Select(s=>s.Trim()));
                        res = string.Format("'{0}'", val);
                    }
                    else
                      res = string.Format("'{0}'", val);
                    break;
                case 'I':
                    res = string.Format("'{0}'", numValue.Value); break;
                case 'D':
                    // DateTime.MinValue counts as "no date" and yields no condition.
                    if (dateValue.Value == DateTime.MinValue)
                    {
                        res = null;
                        break;
                    }
                    res = string.Format("'{0}'",
                      dateValue.Value.ToString("yyyy-MM-dd"));
                    break;
                case 'B':
                    res = string.Format("'{0}'",
                      (boolValue.Checked == true) ? 1 : 0);
                    break;
                default:
                    res = null;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Static, so it is shared by every row in every filter.
        /// </summary>
        private static bool listUpdated = false;

        private void txtValue_TextChanged(object sender, EventArgs e)
        {
            if (sender == txtValue && !string.IsNullOrEmpty(txtValue.Text))
            {
                // Only the text box is reformatted. Pasted lines or tab-separated cells join into
                // a comma list; for example "a\r\nb" becomes "a,b", ready for IN.
                string[] vals = txtValue.Text.Split(new char[] { '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                txtValue.Text = string.Join(",", vals);
            }
            OnElementChanged(sender, e);
        }

        private void ParamElementFilter_Resize(object sender, EventArgs e)
        {
            // Space left after the link and parameter combos plus a 4-pixel margin. Example: width
            // 754 gives 754 - (34 + 143 + 4) = 573. Widths under 100 are ignored.
            int w = this.Width - (cbAndOr.Width + cbParam.Width + 4);
            
            if (w< 100) return;
            
            txtValue.Width = w;
            vocabValue.Width = w;
        }

        private void vocabValue_DropDown(object sender, EventArgs e)
        {
        }

        private void vocabCheck_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the state changes, so CheckedItems still holds the old set.
            // The text is rebuilt from it, skipping an item being unchecked and appending one
            // being checked. Example: A and B checked, then checking C gives "A,B,C"; unchecking A
            // gives "B".
            txtValue.Text = "";
            vocabRow chBox = (vocabRow)vocabCheck.Items[e.Index];
            foreach (vocabRow item in vocabCheck.CheckedItems) {
                if (e.NewValue == CheckState.Unchecked) { // отменяем отметку с текущего элемента, если его снимают
                    if (item.val == chBox.val) continue;
                }
                txtValue.Text = txtValue.Text + item.txt + ",";
            }
            if (e.NewValue == CheckState.Checked)
                txtValue.Text += chBox.txt;
            else
                txtValue.Text = txtValue.Text.TrimEnd(new char[] { ',' });
        }

        private void cbOperator_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Re-applying the type settings handles operator-specific layout, such as the IN popup
            // or hidden editors for IS NULL. ElementChanged is then raised; the sender is not
            // txtValue, so no comma reformatting happens.
            ProcessType(false);
            txtValue_TextChanged(sender, e);
        }

        private void txtValue_Enter(object sender, EventArgs e)
        {

        }

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            // The multiline box would otherwise insert a line break. Enter instead re-applies the
            // operator, which reopens the IN popup, and raises ElementChanged with a null sender.
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
                cbOperator_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Описание параметра фильтра
        /// </summary>
        public class sParam
        {
            public string ParamDenom;
            public string ParamName;
            public char ParamType;
            public string ParamDescr;
            public string VocabSql;

            /// <summary>
            /// Порядок сортировки
            /// </summary>
            public int sort
            {
                get
                {
                    // NODE sorts before METER, FIDER and PORT, and all other parameters sort last
                    // with 10.
                    switch (ParamDenom)
                    {
                        case "METER": return 0;
                        case "FIDER": return 1;
                        case "PORT": return 2;
                        case "NODE": return -1;
                        default: return 10;
                    }
                }
            }

            public override string ToString()
            {
                // This is the text cbParam shows; the description is used when present, otherwise
                // the raw name.
                return string.IsNullOrEmpty(ParamDescr) ? ParamName : ParamDescr;
            }
        }
    }
}
