using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
namespace ARM
{

    /// <summary> Класс для работы с таблицей схем.</summary>
    public class DbScheme : DbTable
    {
        /// <summary>Запрос объектов вложенных в схему</summary>
        private const string sqlGetSons = "select idscheme, schemedenom from sc_scheme where parentref = {0}";
        /// <summary>Запрос на удаление схемы</summary>
        private const string sqlDelete = "delete from sc_scheme where idscheme = {0}";
        /// <summary> Запрос на обновление схемы</summary>
        private const string sqlUpdate = "update sc_scheme set schemedenom='{1}',schemename='{2}',schemedescr='{3}',parentref={4},LastUpdateDt=now()::timestamp(0) where idscheme={0}";
        /// <summary>Запрос на обновление файла схемы</summary>
        private const string sqlUpdateFile = "update sc_scheme set schemefile = {0} where idscheme = ";
        /// <summary> Запрос на получение файла схемы</summary>
        private const string sqlGetFile = "select schemefile from sc_scheme where idscheme = ";
        /// <summary>Запрос на вставку новой схемы</summary>
        private const string sqlInsertNew = "insert into sc_scheme(idscheme, schemedenom, schemename, schemedescr, parentref) values ({0},'{1}','{2}','{3}',{4});";
        /// <summary>Запрос на получение таблицы схем</summary>
        private const string sqlGetTable = "select idscheme,schemedenom,schemename,schemedescr,parentref from sc_scheme";
        /// <summary> Запрос на получение таблицы схем под определённым пользователем</summary>
        private const string sqlGetTableAllowed = "select idscheme,schemedenom,schemename,schemedescr,parentref from sc_scheme where (schemedenom='{0}' and idscheme in ({1})) or schemedenom <> '{0}'";
        /// <summary>Обозначение схемы</summary>
        public const string ConstSchemeDenom = "SCHEME";
        /// <summary>Обозначение группы/папки схем</summary>
        public const string ConstGroupDenom = "GROUP";
        /// <summary>Обозначение проекта</summary>
        public const string ConstProjectDenom = "PROJECT";

        /// <summary>Тип элемента рабочей области</summary>
        public enum ElemType
        {
            /// <summary>Это группа/папка</summary>
            Group,
            /// <summary> Это проект</summary>
            Project,
            /// <summary> Это схема</summary>
            Scheme,
            /// <summary>Любое кроме группы</summary>
            NotGroup,
            /// <summary> Любое</summary>
            All,
            /// <summary>Корневой тип дерева: группа</summary>
            Root = Group
        }

        #region Поля

        private string _descr;
        /// <summary>Описание</summary>
        public string Description
        {
            // Never returns null, so EscapeSql and the description text box always get a string;
            // an unset description reads as empty.
            get => _descr ?? string.Empty;
            set => _descr = value;
        }

        /// <summary>Обозначение</summary>
        public string Denom { get; set; }

        /// <summary> Ссылка на родительскую директорию /папку /проект</summary>
        public int ParentRef { get; set; }

        /// <summary> Тип элемента</summary>
        public ElemType Type
        {
            get
            {
                // Type is derived only from Denom. Any value other than GROUP or PROJECT,
                // including null or empty, reads as Scheme.
                if (Denom == ConstGroupDenom) return ElemType.Group;
                if (Denom == ConstProjectDenom) return ElemType.Project;
                return ElemType.Scheme;
            }
            // NotGroup and All map to an empty Denom, which the getter then reads back as Scheme.
            set => Denom = ElemType2Denom(value);
        }

        /// <summary>Файл схемы</summary>
        public MemoryStream File { get; set; }

        /// <summary>Заголовок/описание</summary>
        public string Caption
        {
            get
            {
                // Type only yields Group, Project or Scheme, so the default branch is not reached.
                // A group named Boilers gives cGroup + " 'Boilers'".
                switch (Type)
                {
                    case ElemType.Group:
                        return Properties.CommonResource.cGroup + " '" + Name + "'";
                    case ElemType.Project:
                        return @"Проект '" + Name + "'";
                    case ElemType.Scheme:
                        return Properties.CommonResource.cScheme + " '" + Name + "'";
                    default:
                        return string.Empty;
                }
            }
        }

        #endregion Поля

        #region Статические методы и функции

        /// <summary>Прочитать таблицу схем</summary>
        /// <param name="dm">Класс доступа к базе (провайдер)</param>
        /// <param name="allowed">Список идентификаторов разрешённых схем через ','</param>
        /// <returns>Таблицу с результатом запроса</returns>
        public static DataTable GetTable(DM dm, string allowed)
        {
            // An empty rights list, or one containing "0", returns every row. Otherwise only
            // SCHEME rows are limited to the listed ids; groups and projects are returned
            // regardless of the list.
            return string.IsNullOrEmpty(allowed) || MainVar.FindInList(allowed, "0")
                ? dm.ExecQry(sqlGetTable)
                : dm.ExecQry(sqlGetTableAllowed, ElemType2Denom(ElemType.Scheme), allowed);
        }

        /// <summary>Прочитать схему по имени</summary>
        /// <param name="dm">Класс доступа к базе (провайдер)</param>
        /// <param name="name">Имя объекта для чтения, именем считать Schemedenom/schemename</param>
        /// <returns> Прочитанный объект или null при ошибке</returns>
        public static DbScheme GetByName(DM dm, string name)
        {
            // Matches SCHEME entries only. Only the first matching row is used.
            var table = dm.ExecQry("select {2} idscheme, schemename, schemedenom, schemedescr, parentref, userid, lastupdatedt from sc_scheme where schemedenom='{0}' and schemename='{1}' {3}",
                ElemType2Denom(ElemType.Scheme), EscapeSql(name), MainVar.PrefixTop(1), MainVar.SuffixLimit(1));
            // A failed query and a missing name both yield null.
            if (table == null || table.Rows.Count == 0)
                return null;
            var result = new DbScheme();
            return result.InitFields(table.Rows[0]) ? result : null;
        }

        /// <summary>Прочитать схему по Id</summary>
        /// <param name="dm">Класс доступа к базе (провайдер)</param>
        /// <param name="id">Идентификатор объекта для чтения</param>
        /// <returns> Прочитанный объект или null при ошибке</returns>
        public static DbScheme GetById(DM dm, string id)
        {
            var table = dm.ExecQry("select {1} idscheme, schemename, schemedescr, parentref, schemedenom from sc_scheme where idScheme='{0}' {2}",
                EscapeSql(id), MainVar.PrefixTop(1), MainVar.SuffixLimit(1));
            if (table == null || table.Rows.Count == 0)
                return null;
            // The provider is passed so the returned object can commit, load its file and read its
            // parents later.
            var result = new DbScheme(dm);
            result.InitFields(table.Rows[0]);
            return result;
        }

        /// <summary>Экранирование кавычек в строковом значении для запроса</summary>
        private static string EscapeSql(string value)
        {
            // Doubles single quotes so the value can sit inside a '...' literal in the query text.
            // Null stays null.
            return value?.Replace("'", "''");
        }

        #endregion Статические методы и функции

        #region Конструкторы

        /// <summary> Инициализация полей по умолчанию</summary>
        public DbScheme() : this(null)
        { }
        /// <summary> Инициализация полей по умолчанию</summary>
        public DbScheme(DM dm) : base(dm)
        {
            // Starts with an empty stream, so File is never null before DownloadFile replaces it.
            File = new MemoryStream();
            // Row query used by the base class, with {0} taken as the id. Parent lookups in
            // InitFields rely on it.
            SqlGetRow = @"select idscheme, schemename, schemedenom, schemedescr, parentref, userid, lastupdatedt from sc_scheme where idscheme = {0}";
        }

        #endregion Конструкторы

        #region Файлы
        /// <summary>Сохранение файла в базу</summary>
        public bool CommitFile()
        {
            try
            {
                // sqlUpdateFile ends with "idscheme = ", so Id is appended here. The row must
                // already exist for the blob to land anywhere.
                Dm.Img2Blob(File, string.Empty, sqlUpdateFile + Id.ToString());
                // The action is logged only after the blob write returned without an exception.
                ScadaVar.SaveUserAction(Dm, DbAlarmLog.EventType.SchemeEdit, 0, (double)Id);
                return true;
            }
            catch (Exception ex)
            {
                Msg.ShowError(null, ex.Message, @"CommitFile error");
            }

            return false;
        }

        /// <summary>Загрузить файл из базы</summary>
        public bool DownloadFile()
        {
            try
            {
                // A fresh stream replaces the previous file, so nothing from an earlier load is
                // kept.
                File = new MemoryStream();
                Dm.Blob2Image(File, sqlGetFile + Id.ToString());
                // Rewinds so readers start at the first byte rather than at the end left by the
                // write.
                File.Seek(0, SeekOrigin.Begin);
                return true;
            }
            catch (Exception)
            {
                /* игнорировать */
            }

            return false;
        }

        #endregion Файлы

        #region DbRow

        /// <summary>Загрузка значений полей класса из строки таблицы</summary>
        /// <param name="row">строка из таблицы</param>
        /// <returns>true - значения успешно загружены</returns>
        public override bool InitFields(DataRow row)
        {
            try
            {
                // The casts need int columns, and every listed column must be present. A missing
                // column or a DBNull id or parentref throws, and the method returns false.
                Id = (int)row[@"idscheme"];
                Name = row[@"schemename"].ToString();
                ParentRef = (int)row[@"parentref"];
                Denom = row[@"schemedenom"].ToString();
                Description = row[@"schemedescr"] is DBNull ? string.Empty : row[@"schemedescr"].ToString();
                // Each parent is created with LoadParents set, so the chain is read up to the
                // first id whose row is not found. That ancestor is left as null.
                if (LoadParents)
                {
                    Parent = new DbScheme(Dm) { Id = ParentRef, LoadParents = true };
                    if (!Parent.InitFields()) Parent = null;
                }

                // Set only after every field was read, so a partial read never marks the object as
                // stored.
                ExistsInBase = true;
                return true;
            }
            catch (Exception)
            {
                /* игнорировать */
            }

            return false;
        }

        /// <summary>Сделать новую вставку в базу</summary>
        public override bool CommitInsert()
        {
            try
            {
                // Id is assigned before the insert and stays set even if the insert fails.
                Id = Dm.GetMaxInt("idscheme", "sc_scheme");
                if (Dm.ExecCommand(false, sqlInsertNew, Id, Denom, EscapeSql(Name), EscapeSql(Description), ParentRef))
                {
                    // Logged only when the insert command reports success.
                    ScadaVar.SaveUserAction(Dm, DbAlarmLog.EventType.SchemeInsert, 0, (double)Id);
                    return true;
                }
            }
            catch
            {
                /* игнорировать, возврат false */
            }

            return false;
        }

        /// <summary>Сделать обновление/апдейт  в базу</summary>
        public override bool CommitUpdate()
        {
            try
            {
                if (Dm.ExecCommand(false, sqlUpdate, Id, Denom, EscapeSql(Name), EscapeSql(Description), ParentRef))
                {
                    ScadaVar.SaveUserAction(Dm, DbAlarmLog.EventType.SchemeEdit, 0, (double)Id);
                    return true;
                }
            }
            catch
            {
                /* игнорировать, возврат false */
            }
            return false;
        }

        /// <summary>Сделать удаление в базе</summary>
        public override bool CommitDelete()
        {
            try
            {
                // Only groups have their descendants removed before their own row. Projects and
                // schemes delete just their own row.
                if (Type == ElemType.Group && !DeleteSons(Id))
                    return false;
                if (Dm.ExecCommand(false, sqlDelete, Id))
                {
                    ScadaVar.SaveUserAction(Dm, DbAlarmLog.EventType.SchemeDelete, 0, (double)Id);
                    return true;
                }
            }
            catch
            {
                /* игнорировать, возврат false */
            }
            return false;
        }

        /// <summary>Рекурсивное удаление вложенных объектов </summary>
        /// <param name="id">Идентификатор группы для рекурсивного удаления</param>
        private bool DeleteSons(int id)
        {
            var sons = Dm.ExecQry(sqlGetSons, id);
            if (sons != null)
            {
                foreach (DataRow row in sons.Rows)
                {
                    // Depth first: a subgroup's contents are removed before the subgroup row
                    // itself.
                    if (row[@"schemedenom"].ToString() == ConstGroupDenom) DeleteSons((int)row[@"idscheme"]);
                    Dm.ExecCommand(false, sqlDelete, row["idscheme"]);
                }
            }
            return true;
        }

        /// <summary> Сделать редактирование объекта</summary>
        public override bool Edit(IWin32Window owner)
        {
            var form = new SchemeEditor();
            form.SetScheme(this, SchemeEditor.SchemeEditorMode.Edit);
            // On Cancel nothing is written to the database and false is returned.
            return form.ShowDialog(owner) == DialogResult.OK ? CommitUpdate() : false;
        }

        /// <summary> Новый объект </summary>
        public override bool New(IWin32Window owner)
        {
            // Writes the Denom that Type reports. With no Denom set, Type falls back to Scheme, so
            // the new entry is stored as SCHEME.
            Denom = ElemType2Denom(Type);
            var form = new SchemeEditor();
            form.SetScheme(this, SchemeEditor.SchemeEditorMode.New);
            return form.ShowDialog(owner) == DialogResult.OK ? CommitInsert() : false;
        }

        #endregion DbRow

        #region доп методы класса

        /// <summary>Преобразовать тип элемента в обозначение типа</summary>
        public static string ElemType2Denom(ElemType type)
        {
            switch (type)
            {
                case ElemType.Group:
                    return ConstGroupDenom;
                case ElemType.Project:
                    return ConstProjectDenom;
                case ElemType.Scheme:
                    return ConstSchemeDenom;
                default:
                    return string.Empty;
            }
        }

        /// <summary>Создать пути для левой панели классов</summary>
        /// <param name="rootNode">Корневой узел</param>
        /// <param name="treeMenu">Контекстное меню</param>
        /// <param name="end">Конечный элемент, записанный в дерево, обычно источник ссылки</param>
        /// <param name="schemeImageIndex">Индекс иконки схемы</param>
        /// <returns>Указатель на конечный узел</returns>
        public TreeNode CreateParentNodes(TreeNode rootNode, ContextMenuStrip treeMenu, DbScheme end, int schemeImageIndex)
        {
            // Ancestors are placed first, from the root down. Each level returns the node under
            // which the next level is attached.
            if (Parent != null) rootNode = ((DbScheme)Parent).CreateParentNodes(rootNode, treeMenu, end, schemeImageIndex);
            // Nodes are keyed by Id, so a branch already in the tree is reused rather than
            // duplicated.
            if (rootNode.Nodes.ContainsKey(Id.ToString()))
                return rootNode.Nodes[Id.ToString()];
            // The end element itself is not added; the caller receives its parent's node. This
            // check comes after the key lookup, so an end already in the tree returns its own
            // node.
            if (this == end)
                return rootNode;

            var node = new FormTreeNode
            {
                Text = Name
                ,
                Name = Id.ToString()
                ,
                treeObj = this
                ,
                ContextMenuStrip = treeMenu
            };
            // Only schemes get the scheme icon. Groups and projects keep the tree's default image.
            if (Type == ElemType.Scheme)
                node.ImageIndex = node.SelectedImageIndex = schemeImageIndex;
            rootNode.Nodes.Add(node);
            return node;

        }

        #endregion доп методы класса
    }
}
