  /*
   * Exports menu elements with elementmode 0 and their images from sc_elementmenu and
   * sc_elementimage to a user-chosen file as a binary-serialized DataSet, and imports such a file
   * back. Import reads the DataSet through a restricting binder and gives every menu row a new id
   * before any insert. It then inserts rows with their parent references remapped, and writes
   * image blobs inside one transaction. Existing groups are reused, and other duplicates make the
   * user choose to skip, skip all or cancel.
   */
  using System;
  using System.Collections;
  using System.Data;
  using System.Data.OleDb;
  using System.IO;
  using Npgsql;
  using NpgsqlTypes;
  using System.Runtime.Serialization;
  using System.Runtime.Serialization.Formatters.Binary;
  using System.Windows.Forms;

  namespace ARM {
    [Serializable]
    public class MenuExportImport
    {
      /// <summary>
      /// Holds tables "tMenu" and "tImg". DoExport fills it from the database, and DoImport
      /// replaces it with the deserialized file contents.
      /// </summary>
      private DataSet dsExpImp;

      /// <summary>
      /// Lets the formatter resolve only DataSet, SerializationFormat and Version, whatever the
      /// assembly name. Any other type name throws, which DoImport's outer catch reports as a load
      /// error.
      /// </summary>
      private sealed class DataSetBinder : SerializationBinder
      {
        public override Type BindToType(string assemblyName, string typeName)
        {
          if (typeName == typeof(DataSet).FullName) return typeof(DataSet);
          if (typeName == typeof(SerializationFormat).FullName) return typeof(SerializationFormat);
          if (typeName == typeof(Version).FullName) return typeof(Version);
          throw new SerializationException("Unexpected type in menu file: "+typeName);
        }
      }

      /// <summary>
      /// Doubles single quotes so the text can sit inside a quoted SQL literal, e.g. O'Neil becomes
      /// O''Neil. Null stays null.
      /// </summary>
      private static string SqlText(object value)
      {
        return value == null ? null : value.ToString().Replace("'", "''");
      }

      /// <summary>
      /// Gives an unquoted SQL null for null or DBNull, otherwise the escaped text in quotes, for
      /// columns that may be empty.
      /// </summary>
      private static string SqlValue(object value)
      {
        if (value == null || value == DBNull.Value) return "null";
        return "'" + SqlText(value) + "'";
      }

      public bool DoExport()
      {
        dsExpImp=new DataSet();
        MainVar.localDM.ExecQry(dsExpImp,"tMenu","select * from sc_elementmenu where elementmode=0 order by 1");
        // Takes only images whose elementref belongs to an exported mode-0 menu element, so the
        // file carries just the images the import can attach.
        MainVar.localDM.ExecQry(dsExpImp,"tImg","select * from sc_elementimage where  elementref in (select idelement from sc_elementmenu where elementmode=0) order by 1,2");
        try
        {
          SaveFileDialog dlg=new SaveFileDialog();
          dlg.InitialDirectory = Config.Instance.LastDir;
          dlg.DefaultExt = "scMenu";
          dlg.Title = "Зберегти як scMenu";
          dlg.Filter = "scMenu файли (*.scMenu)|*.scMenu|Усі файли (*.*)|*.*";
          dlg.FileName = "";
          // Cancelling the dialog returns false without a message.
          if(dlg.ShowDialog()==DialogResult.OK)
          {
            Stream stream;
            if ((stream = dlg.OpenFile()) != null)
            {
              BinaryFormatter bf = new BinaryFormatter();
              bf.Serialize(stream,dsExpImp);
              stream.Close();
              // The directory is remembered only after a successful write.
              Config.Instance.LastDir = Path.GetDirectoryName(dlg.FileName);
              return true;
            }
          }
        }
        catch (Exception ee)
        {
          Msg.ShowMessage(null,"Exception:"+ee,"Save error:", MessageBoxIcon.Error);
        }
        return false;
      }

      public bool DoImport()
      {
        try
        {
          OpenFileDialog dlg=new OpenFileDialog();
          dlg.InitialDirectory = Config.Instance.LastDir;
          dlg.DefaultExt = "scMenu";
          dlg.Title = "Відкрити scMenu";
          dlg.Filter = "файли меню (*.scMenu)|*.scMenu|Усі файли (*.*)|*.*";
          if(dlg.ShowDialog()==DialogResult.OK)
          {
            Stream stream;
            if ((stream = dlg.OpenFile()) != null)
            {
              BinaryFormatter bf = new BinaryFormatter();
              bf.Binder = new DataSetBinder();
              dsExpImp=(DataSet)bf.Deserialize(stream);
              stream.Close();
              // New element ids start from the value GetMaxInt reports, raised to at least 1000.
              // Image ids get no such floor.
              int newElId=MainVar.localDM.GetMaxInt("idelement","sc_elementmenu");
              if(newElId<1000) newElId=1000;
              int newImgId=MainVar.localDM.GetMaxInt("idimage","sc_elementimage");
              Hashtable hstable=new Hashtable();
              bool ignoreAll=false;
              try
              {
                // First pass maps every exported id to a new id before anything is inserted, so a
                // child can refer to a parent that appears later in the file. A repeated exported
                // id makes Add throw into the catch below.
                foreach (DataRow dr in dsExpImp.Tables["tMenu"].Rows)
                {
                  hstable.Add(dr[0],newElId);
                  newElId++;
                }
                MainVar.localDM.StartTransaction();
                foreach (DataRow dr in dsExpImp.Tables["tMenu"].Rows)
                {
                  newElId=(int)hstable[dr[0]];
                  // A parentref of 0 stays 0 and 2 is kept as is. Any other value is looked up in
                  // the map, e.g. exported parent 17 mapped to 1003. If the cast or lookup fails,
                  // the row is skipped.
                  int parentRef=0;
                  try
                  {
                    if((int)dr["parentref"]!=0)
                      if((int)dr["parentref"]==2)
                        parentRef=2;
                      else
                        parentRef=(int)hstable[dr["parentref"]];
                  }
                  catch
                  {continue;}
                  // Groups are matched by denom and name. When one exists, its id replaces the new
                  // id in the map so children attach to it, and the group itself is not inserted.
                  if (dr["elementdenom"].ToString()=="GROUP")// пошук в БД вже створених груп
                  {
                    object objId=MainVar.localDM.GetObject(false,"select idelement from sc_elementmenu where elementdenom='{0}' and elementname='{1}'",SqlText(dr["elementdenom"]),SqlText(dr["elementname"]));
                    if(objId!=null)
                    {
                      newElId=int.Parse(objId.ToString());
                      hstable.Remove(dr[0]);
                      hstable.Add(dr[0],newElId);
                      continue;
                    }
                  }
                  else//перевірка чи є такий елемент в БД
                  {
                    // Non-group elements count as duplicates by denom alone.
                    int cnt=MainVar.localDM.GetNumber("select count(*) from sc_elementmenu where elementdenom='{0}'",SqlText(dr["elementdenom"]));
                    if(ignoreAll&&cnt>0){continue;}
                    if(cnt>0)
                    {
                      MsgBox msg=new MsgBox("Елемент з деномом '"+dr["elementdenom"].ToString()+"'\r\nназва '"+dr["elementname"].ToString()+"'\r\nвже є в БД!","Дублювання елемента",MessageBoxIcon.Exclamation);
                      msg.TopMost=true;
                      // Yes skips this row, OK skips this and all later duplicates, and Cancel
                      // rolls back everything and returns false.
                      msg.SetButtons(new string[] {"Пропустити","Пропустити всі дублі","Відмінити імпорт"},new DialogResult[] {DialogResult.Yes,DialogResult.OK,DialogResult.Cancel},1);
                      DialogResult res=msg.ShowDialog();
                      if(res==DialogResult.Yes){continue;}
                      else if(res==DialogResult.OK){ignoreAll=true; continue;}
                      else { MainVar.localDM.RollbackTransaction(); return false; }
                    }
                  }

                  // elementmode and tuobjref go through SqlValue so nulls become SQL null, while
                  // the text columns are quoted via SqlText.
                  if(MainVar.localDM.ExecCommand("insert into sc_elementmenu (idelement,elementdenom,elementname,elementdescr,parentref,elementmode,imgtype,tuobjref) values({0},'{1}','{2}','{3}',{4},{5},'{6}',{7})",
                      newElId,SqlText(dr["elementdenom"]),SqlText(dr["elementname"]),SqlText(dr["elementdescr"]),parentRef,SqlValue(dr["elementmode"]),SqlText(dr["imgtype"]),SqlValue(dr["tuobjref"])))
                  {
                    // Images are found by the element's id in the file and inserted under its new
                    // id. Skipped rows therefore bring no images.
                    foreach (DataRow drImg in dsExpImp.Tables["tImg"].Select("elementref="+dr["idelement"].ToString()))
                    {
                      // The row is created first, and the blob is then written by a separate
                      // parameterized update keyed on the same new image id.
                      if(!MainVar.localDM.ExecCommand("insert into sc_elementimage(idimage,elementref,val) values({0},{1},{2})",newImgId,newElId,drImg["val"]))
                        throw new Exception("");
                      if (MainVar.cDB_TYPE == "PG")
                      {
                        NpgsqlCommand command;
                        NpgsqlParameter parm;
                        command = new NpgsqlCommand("update sc_elementimage set img=:blob where idimage="+newImgId.ToString(),(NpgsqlConnection)MainVar.localDM.DBCon);
                        parm = new NpgsqlParameter(":blob", NpgsqlDbType.Bytea);
                        parm.Value = drImg["img"];
                        command.Parameters.Add(parm);
                        command.ExecuteNonQuery();
                      }
                      else if (MainVar.cDB_TYPE == "MS")
                      {
                        // The OleDb command is bound to the open transaction so the blob write
                        // belongs to the same unit of work.
                        OleDbCommand command = new OleDbCommand("update sc_elementimage set img=? where idimage="+newImgId.ToString(),MainVar.localDM.DBCon as OleDbConnection,MainVar.localDM.Tran as OleDbTransaction);
                        byte[] data=(byte[])drImg["img"];
                        OleDbParameter parm = new OleDbParameter("@BLOBData",OleDbType.LongVarBinary, data.Length,ParameterDirection.Input, false, 0, 0, null, DataRowVersion.Current, data);
                        command.Parameters.Add(parm);
                        command.ExecuteNonQuery();
                      }
                      else throw new Exception("DataBase type "+MainVar.cDB_TYPE+" is not supported");

                      // Each image takes the next id in sequence.
                      newImgId++;
                    }
                  }
                  else throw new Exception("");
                }
                // Committed only after every row and image has been processed.
                MainVar.localDM.CommitTransaction();
              }
              catch(Exception ee)
              {
                // Any insert or blob error rolls back all inserts of this import.
                Msg.ShowMessage(null,"Помилка при додаванні до БД, відкат змін. "+ee,"Insert error:", MessageBoxIcon.Error);
                MainVar.localDM.RollbackTransaction();
                Config.Instance.LastDir = Path.GetDirectoryName(dlg.FileName);
                return false;
              }
              Config.Instance.LastDir = Path.GetDirectoryName(dlg.FileName);
              return true;
            }
          }
        }
        catch(Exception ee)
        {
          // Catches dialog, file and deserialization errors, including types the binder rejects.
          Msg.ShowMessage(null,"Exception:"+ee,"Load error:", MessageBoxIcon.Error);
        }

        return false;
      }
    }
  }
