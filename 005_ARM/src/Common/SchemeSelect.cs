/*
 * A collapsible scheme picker: a clickable header over a drop-down of schemes that have rows in
 * t_treemembers and that the user may see, with an "All" entry of value 0 first. Choosing an item
 * re-raises the list's index change as CbbChangeIndexEvent, and clicking the header toggles
 * Collapsed, which hides the list. LoadSchemes must run before SelectedValue can be set, since the
 * setter does nothing while the list has no data source.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ARM.Common
{
    /// <summary>
    /// Выбор схемы (sc_scheme), фидеры которой (t_treemembers) показывает дерево; значение 0 -
    /// все фидеры. Заголовок сворачивает и разворачивает список.
    /// </summary>
    public class SchemeSelect : UserControl
    {
        private readonly Label lbHeader;
        private readonly ComboBox cbb;
        private bool collapsed;

        public event EventHandler CbbChangeIndexEvent;

        public SchemeSelect()
        {
            AutoSize = true;
            lbHeader = new Label { Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleLeft, Cursor = Cursors.Hand,
                Text = MainVar.ToLang(Config.Instance.activeLanguage, "Схема", "Scheme", "Схема") };
            cbb = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            cbb.SelectedIndexChanged += (s, e) => CbbChangeIndexEvent?.Invoke(this, e);
            lbHeader.Click += (s, e) => Collapsed = !Collapsed;
            // Both are docked Top; the header, added last, ends up above the list.
            Controls.Add(cbb);
            Controls.Add(lbHeader);
        }

        public bool Collapsed
        {
            get { return collapsed; }
            set
            {
                collapsed = value;
                cbb.Visible = !value;
                // Any earlier arrow is stripped before the new one is added, so toggling never
                // stacks them.
                lbHeader.Text = (value ? "▸ " : "▾ ") + lbHeader.Text.TrimStart('▸', '▾', ' ');
            }
        }

        public int SelectedIndex
        {
            get { return cbb.SelectedIndex; }
            // Values at or past the item count are ignored; other values go straight to the combo
            // box.
            set { if (value < cbb.Items.Count) cbb.SelectedIndex = value; }
        }

        public object SelectedValue
        {
            get { return cbb.SelectedValue; }
            set { if (cbb.DataSource != null) cbb.SelectedValue = value; }
        }

        public int ItemsCount { get { return cbb.Items.Count; } }

        /// <summary>
        /// Разрешённые пользователю схемы, в которые включены фидеры
        /// </summary>
        public void LoadSchemes(int eType)
        {
            DM dm = MainVar.localDM;
            DataTable dt = new DataTable();
            dt.Columns.Add("idscheme", typeof(int));
            dt.Columns.Add("schemename", typeof(string));
            // The id 0 row is added first, so it stays at the top whatever the sort.
            dt.Rows.Add(0, MainVar.ToLang(Config.Instance.activeLanguage, "Усі", "All", "Все"));
            string allowed = MainVar.UserInfo.getAllowedSchemas(dm);
            DataTable sc = dm.ExecQryNE("select idscheme, schemename from sc_scheme where schemedenom = 'SCHEME' and idscheme in (select idtree from t_treemembers)" +
                (string.IsNullOrEmpty(allowed) || MainVar.FindInList(allowed, "0") ? "" : " and idscheme in (" + allowed + ")") + " order by schemename");
            if (sc != null)
                foreach (DataRow r in sc.Rows) dt.Rows.Add(Convert.ToInt32(r[0]), r[1].ToString());
            cbb.DisplayMember = "schemename";
            cbb.ValueMember = "idscheme";
            // DataSource is set after DisplayMember and ValueMember so the binding uses both from
            // the start.
            cbb.DataSource = dt;
        }
    }
}
