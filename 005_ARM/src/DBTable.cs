/*
 * Defines an abstract base for database-backed records: the record key, display name, the DM used
 * for queries and the last error. InitFields() loads one row through SqlGetRow and hands it to the
 * subclass's InitFields(DataRow), and the abstract Commit, New and Edit members do the writing and
 * editing. Serialization stores only Id and Name.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace ARM
{
    [Serializable()]
    public abstract class DbTable:ISerializable
    {
        #region Свойства
        /// <summary>
        /// SQL для загрузки строки
        /// </summary>
        public string SqlGetRow { get; protected set; }
        public abstract bool InitFields(DataRow row);
        public int Id {get; set;}
        public string Name { get; set; }
        public DM Dm { get; set; }
        public Exception LastException { get; set; }
        public string LastSql { get; set; }
        public bool ExistsInBase { get; set; }
        /// <summary> ФЛАГ: По умолчанию сохранять изменения в БД </summary>
        public bool AutoCommit { get; set; }
        public bool LoadParents { get; set; }
        public DbTable Parent { get; set; }
        #endregion
        
        #region Конструкторы
        protected DbTable(DM dm)
        {
            // Id stays -1 until a subclass or caller assigns a real key.
            Id = -1;
            Dm = dm;
            ExistsInBase = false;
            LastException = null;
            AutoCommit = true;
            LoadParents = true;
            Parent = null;
        }
        #endregion

        /// <summary>
        /// Инициализация по запросу
        /// </summary>
        /// <returns></returns>
        public virtual bool InitFields()
        {
            try
            {
                // SqlGetRow is run with Id as its parameter, and only the first returned row is
                // used. An empty result makes Rows[0] throw, so it lands in the catch and the
                // method returns false.
                var dt = Dm.ExecQry(SqlGetRow, Id);
                return InitFields(dt.Rows[0]);
            }
            catch (Exception ex)
            {
                LastException = ex;
            }
            return false;
        }

        #region Интерфейсы
        public abstract bool CommitInsert();
        public abstract bool CommitUpdate();
        public abstract bool CommitDelete();
        public abstract bool New(IWin32Window owner);
        public abstract bool Edit(IWin32Window owner);

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These two key strings must match the ones read back in the deserializing
            // constructor.
            info.AddValue("DbTable.Id", Id, typeof(int));
            info.AddValue("DbTable.Name", Name, typeof(string));
        }

        public DbTable(SerializationInfo info, StreamingContext context)
        {
            // Only Id and Name are restored here, so all other properties keep their type
            // defaults. For example, AutoCommit is false and Id is not reset to -1.
            Id = info.GetInt32("DbTable.Id");
            Name = info.GetString("DbTable.Name");
        }

        #endregion Интерфейсы
    }
}
