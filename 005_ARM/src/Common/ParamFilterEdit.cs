/*
 * A dialog where the user picks, separately for NODE, FIDER and METER, which node parameters go
 * into their tree filter. The constructor loads the user's saved choices into per-type sets and
 * lists every parameter from sp_typenodeparam; the combo box decides which type's set the
 * checkboxes show and edit. OK writes all sets back in one transaction, replacing the user's
 * previous rows, and closes the dialog only if that succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Выбор параметров узлов (sp_typenodeparam), которые пользователь добавляет в фильтр дерева
    /// для каждого типа элемента; хранится в t_userfilterparam
    /// </summary>
    public class ParamFilterEdit : Form
    {
        private static readonly string[] elemTypes = { "NODE", "FIDER", "METER" };
        private readonly DM dm;
        private readonly int userId;
        private readonly ComboBox cbType;
        private readonly CheckedListBox lbParams;
        // выбранные параметры по типам элементов
        private readonly Dictionary<string, HashSet<string>> chosen = new Dictionary<string, HashSet<string>>();

        public ParamFilterEdit(DM dm, int userId)
        {
            this.dm = dm;
            this.userId = userId;
            Text = MainVar.ToLang(Config.Instance.activeLanguage, "Параметри фільтра", "Filter parameters", "Параметры фильтра");
            Size = new Size(360, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;

            cbType = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            cbType.Items.AddRange(elemTypes);
            lbParams = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, DisplayMember = "txt" };
            FlowLayoutPanel pb = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            Button btCancel = new Button { Text = MainVar.ToLang(Config.Instance.activeLanguage, "Скасувати", "Cancel", "Отмена"), DialogResult = DialogResult.Cancel };
            Button btOk = new Button { Text = "OK" };
            // On a failed Save the dialog stays open, so the user can retry or cancel; Cancel
            // closes without writing.
            btOk.Click += (s, e) => { if (Save()) DialogResult = DialogResult.OK; };
            pb.Controls.Add(btCancel);
            pb.Controls.Add(btOk);
            // Docked controls are laid out in reverse order of adding, so the bottom panel and the
            // top combo take their space first and the list fills the rest.
            Controls.Add(lbParams);
            Controls.Add(cbType);
            Controls.Add(pb);
            AcceptButton = btOk;
            CancelButton = btCancel;

            // Every type gets an empty set first, so the ItemCheck handler and Save always find
            // the key; saved rows with any other type are ignored.
            foreach (string t in elemTypes) chosen[t] = new HashSet<string>();
            DataTable dt = dm.ExecQryNE("select paramdenom, paramname from t_userfilterparam where userid = {0}", userId);
            if (dt != null)
                foreach (DataRow r in dt.Rows)
                    if (chosen.ContainsKey(r["paramdenom"].ToString())) chosen[r["paramdenom"].ToString()].Add(r["paramname"].ToString());
            // One list serves all types; only the checks change with the chosen type.
            DataTable ps = dm.ExecQryNE("select paramdenom, nameparam from sp_typenodeparam order by nameparam");
            if (ps != null)
                foreach (DataRow r in ps.Rows) lbParams.Items.Add(new vocabRow(r["paramdenom"].ToString(), r["nameparam"].ToString()));

            // Subscribed before SelectedIndex is set below, so the first type's checks show at
            // once.
            cbType.SelectedIndexChanged += (s, e) => ShowChosen();
            lbParams.ItemCheck += (s, e) =>
            {
                // SetItemChecked in ShowChosen also raises ItemCheck, re-adding or removing the
                // same values, so redrawing the checks leaves the set unchanged.
                HashSet<string> set = chosen[cbType.Text];
                string val = ((vocabRow)lbParams.Items[e.Index]).val;
                if (e.NewValue == CheckState.Checked) set.Add(val); else set.Remove(val);
            };
            cbType.SelectedIndex = 0;
        }

        private void ShowChosen()
        {
            HashSet<string> set = chosen[cbType.Text];
            for (int i = 0; i < lbParams.Items.Count; i++)
                lbParams.SetItemChecked(i, set.Contains(((vocabRow)lbParams.Items[i]).val));
        }

        private bool Save()
        {
            try
            {
                using (IDbConnection con = DM.getNewDbConnection(dm.GetConnStr()))
                {
                    con.Open();
                    using (IDbTransaction tr = con.BeginTransaction())
                    using (IDbCommand cmd = con.CreateCommand())
                    {
                        cmd.Transaction = tr;
                        cmd.CommandText = "delete from t_userfilterparam where userid = @uid";
                        MainVar.AddParameter(cmd, "@uid", userId);
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "insert into t_userfilterparam (userid, paramname, paramdenom) values (@uid, @pn, @pd)";
                        // Parameters are made once and only their values change per row; with
                        // nothing chosen the old rows are still deleted and none inserted.
                        IDbDataParameter pn = MainVar.AddParameter(cmd, "@pn", ""), pd = MainVar.AddParameter(cmd, "@pd", "");
                        foreach (KeyValuePair<string, HashSet<string>> t in chosen)
                            foreach (string p in t.Value)
                            {
                                pn.Value = p;
                                pd.Value = t.Key;
                                cmd.ExecuteNonQuery();
                            }
                        // Reached only after every insert succeeded; an exception skips the commit
                        // and the transaction is disposed uncommitted.
                        tr.Commit();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Err.ShowError(Text, ex.Message, ex.ToString());
                return false;
            }
        }
    }
}
