/*
 * Creates or edits one node row in t_SignalTree and also offers static helpers to insert, update
 * and recursively delete nodes. The constructor picks the mode: adding keeps the parent reference,
 * editing keeps the node id. On Load, setMode fills the sort field with either the next SortNum
 * for the type or the stored row's name and sort number. Save requires a name, then add() calls
 * InsertNode or UpdateNode and closes with OK only on success. String values enter SQL text
 * through quote.
 */
#region

using System;
using System.Data;
using System.Windows.Forms;
using CommonLib;

#endregion

namespace ARM
{
    public partial class addNode : Form
    {
        /// <summary>
        /// Set only by the constructor; setMode and add() both switch on it to choose between
        /// insert and update.
        /// </summary>
        private readonly addMode mode;
        /// <summary>
        /// In edit mode this comes from the constructor; in add mode add() overwrites it with the
        /// id InsertNode returns.
        /// </summary>
        private int id;
        private readonly int parentRef;
        private readonly string denom;
        private readonly DM dm;
        private bool isDescr;
        readonly DataSet ds = new DataSet();
        readonly DataSet dsParam = new DataSet();

        public
        addNode(DM _dm, int _parentRef, string _denom, string _name) //добавление узла
        {
            InitializeComponent();
            SetLang();
            dm = _dm;
            parentRef = _parentRef;
            denom = _denom;
            mode = addMode.addNew;
            Text = _name;
        }

        public
        addNode(int _id, DM _dm, string _denom, string _name) //редактирование узла
        {
            InitializeComponent();

            dm = _dm;
            id = _id;
            denom = _denom;
            
            mode = addMode.changeCur;
            // The title shows the id, e.g. name "Node" with id 7 gives "Node (7)".
            Text = _name + " (" + id + ")";
        }

        private void
        formLoad(object obj, EventArgs e)
        {
            setMode();
        }

        private void
        addNode_Shown(object sender, EventArgs e)
        {
            edName.Focus();
        }

        private void
        SetLang()
        {
        }

        private void
        setMode()
        {
            switch (mode)
            {
                case addMode.addNew:
                    // Proposes the next sort number for this type: if the current max is 4 this
                    // gives 5, and with no rows coalesce makes it 0 + 1 = 1.
                    edSort.Text = dm.GetStringNE("select coalesce(max(SortNum),0) + 1 from " +
                                                   "t_SignalTree where TypeDenom='{0}'", quote(denom));
                    break;
                case addMode.changeCur:
                    dm.ExecQry(ds, "t_SignalTree", "SELECT * FROM t_SignalTree WHERE idNode = {0}", id);

                    // Takes the first row returned for the id, so the node is expected to exist
                    // when the dialog opens in edit mode.
                    var dr = ds.Tables["t_SignalTree"].Rows[0];

                    edName.Text = dr["NodeName"].ToString();
                    edSort.Text = dr["SortNum"].ToString();

                    break;
            }
        }

        private void
        btSave_Click(object sender, EventArgs e)
        {
            // Only the name is checked here; an empty sort field is filled later in add().
            if (String.IsNullOrEmpty(edName.Text))
            {
                MessageBox.Show(Properties.CommonResource.cNameNotDef,
                    Properties.CommonResource.cError,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                if (add())
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }

        private void
        btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private static string quote(string value)
        {
            // Doubling single quotes keeps a value inside its quoted SQL literal, e.g. O'Hara
            // becomes O''Hara; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        public static int InsertNode(DM dm, string denom, string name, int parentRef, string sort)
        {
            // A node with the same type, name and parent is reused, so a repeated call returns the
            // existing id instead of inserting a duplicate.
            int result = dm.GetNumberNE(
                            "select idNode from t_SignalTree where typedenom='{0}' and nodename='{1}' and parentref={2}",
                            quote(denom), quote(name), parentRef);
            if (result > 0) return result;

            // The new id comes from GetMaxInt on idNode, and when no sort is given that same id
            // also becomes the sort number.
            result = dm.GetMaxInt("idNode", "t_SignalTree");
            if (sort == "")
                sort = result.ToString();

            long sortNum;
            // A non-numeric sort returns 0, the same value a failed insert returns, and callers
            // treat 0 as failure.
            if (!long.TryParse(sort, out sortNum)) return 0;

            if (!dm.ExecCommand(
                "INSERT INTO t_SignalTree (idNode, TypeDenom, NodeName, ParentRef, SortNum)  VALUES({0},'{1}','{2}',{3},{4})",
                result, quote(denom), quote(name), parentRef, sortNum)) return 0;

            return result;
        }

        public static bool UpdateNode(DM dm, int id, string name, string sort)
        {
            long sortNum;
            // A non-numeric sort returns false before any SQL runs.
            if (!long.TryParse(sort, out sortNum)) return false;

            if (!dm.ExecCommand("update t_SignalTree set SortNum={0}, NodeName='{1}' where idNode={2}",
                sortNum, quote(name), id)) return false;

            return true;
        }

        public static bool DeleteNode(DM dm, int id, Form owner)
        {
            try
            {
                var ds = new DataSet();
                // Children whose ParentRef is this id are deleted first, recursively, so the node
                // itself is removed only after its whole subtree.
                dm.ExecQry(ds, "uzel", "select * from t_SignalTree where parentRef={0}", id);
                foreach (DataRow dr in ds.Tables["uzel"].Rows)
                {
                    if (!DeleteNode(dm, int.Parse(dr["idnode"].ToString()), owner)) throw new Exception("Can't delete node");
                }

                dm.ExecQry(ds, "signal", "select * from t_SignalTree where nodeRef={0}", id);
                foreach (DataRow dr in ds.Tables["signal"].Rows)
                {
                }
                if (!dm.ExecCommand("delete from t_SignalTree where idNode={0}", id)) throw new Exception("Can't delete node");
                return true;
            }
            catch (Exception e1)
            {
                // Any exception, including one raised after a child's deletion fails, is shown to
                // the user and turned into false.
                Err.ShowError(Properties.CommonResource.cError, Properties.CommonResource.mnElemDelErr, e1.ToString());
                return false;
            }
        }

        private bool
        add()
        {
            // An empty sort field gets the next idNode value for this type; this runs before the
            // switch, so both modes receive it.
            if (String.IsNullOrEmpty(edSort.Text))
                edSort.Text = dm.GetStringNE("select coalesce(max(idNode), 0) + 1 from t_SignalTree where typeDenom='{0}'", quote(denom));

            switch (mode)
            {
                case addMode.addNew:
                    id = InsertNode(dm, denom, edName.Text, parentRef, edSort.Text);
                    if (id == 0)
                    {
                        Msg.ShowError(this, "Помилка при додаванні сигналу");
                        return false;
                    }
                    break;
                case addMode.changeCur:
                    if (!UpdateNode(dm, id, edName.Text, edSort.Text))
                    {
                        Msg.ShowError(this, "Помилка при редагуванні сигналу");
                        return false;
                    }
                    break;
            }

            return true;
        }

        private void
        addNode_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyPreview is on for the form, so Escape pressed in any control acts like the Cancel
            // button.
            if (e.KeyCode == Keys.Escape) btCancel.PerformClick();
        }
    }
}
