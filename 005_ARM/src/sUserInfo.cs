/*
 * Holds the signed-in user's identity and access rights, and derives from them the Uzel, scheme
 * and Fider id lists and the controls the user may use. LoadUserAccess fills comma-separated id
 * lists by link type from web_GroupLink or web_UserLink, chosen by UseGroupAccess. It also loads
 * function rights into NotAllowedControls and reads per-application entries. LoadUserAccessFull
 * then expands the Uzel rights through database tree functions. The remaining methods read these
 * fields: SetAllowedFunctions disables or removes controls of a form, while getAllowedSchemas,
 * getAllowedFiders and IsAll turn the lists into id strings or checks, treating "0" as the all
 * marker. When useEcRole is false, IsFuncAllowed, getAppAccess and IsAll grant everything.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Linq;
using System.Windows.Forms;


namespace ARM
{
    public class sUserInfo
    {
        /// <summary>
        /// When false, IsFuncAllowed, IsAll, IsFullAccessFiders and getAppAccess all grant full
        /// access.
        /// </summary>
        public bool useEcRole;
        public int userId;
        public int userGroup;
        public string userName;
        public string userFIO;
        public string userDbUn;
        public string userDbPwd;
        /// <summary>
        /// Comma-separated idlink lists filled by LoadUserAccess, one per link type 0 to 7 in the
        /// order Uzel, Sch, Grp, Fid, Rep, Maket, Transport, DBFunc; FuncList comes from type
        /// MainVar.FUNC_CODE instead. An empty string means no links, but IsAll counts both a blank
        /// list and one holding "0" as all.
        /// </summary>
        public string UzelList;
        public string FuncList;
        public string SchList;
        public string GrpList;
        public string FidList;
        public string RepList;
        public string MaketList;
        public string TransportList;
        public string DBFuncList;
        /// <summary>
        /// Ids below the permitted Uzels, appended by LoadUzelFullList from nodetree queries after
        /// the initial "0"; UzelDownListStr is its comma-joined view.
        /// </summary>
        public List<string> UzelDownListArr;
        /// <summary>
        /// Holds the text of a SELECT statement (set by LoadUzelFullList) rather than an id list,
        /// so it can be embedded as a subquery; a null value reads as an empty string.
        /// </summary>
        public string UzelFullListStr {
            get{ return _uzelFullListStr == null ? "" : _uzelFullListStr; }
            set {_uzelFullListStr = value; } 
        }
        /// <summary>
        /// The setter replaces the whole list, splitting on commas and dropping empty entries, so
        /// "5,,7" becomes [5, 7]; the getter joins it back as "5,7". The list starts null, so the
        /// constructor's assignment must come before any read or AddRange.
        /// </summary>
        public string UzelDownListStr {
            get { return string.Join(",", UzelDownListArr.ToArray()); }
            set { UzelDownListArr = new List<string>(value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)); }
        }
        /// <summary>
        /// Per-application rights read from link types 100 up to, but excluding, FUNC_CODE;
        /// consulted by getAppAccess.
        /// </summary>
        public List<sUserAccess> UserAccess;
        /// <summary>
        /// True when useEcRole is off, or when both the Uzel and Fid lists count as all under
        /// IsAll.
        /// </summary>
        public bool IsFullAccessFiders
        {
            get
            {
                return !useEcRole || (IsAll(UserAccessListType.Uzel) && IsAll(UserAccessListType.Fider));
            }
        }
        
        /// <summary>
        /// Each entry is a comma-separated set of control names taken from a t_functree class
        /// value. Null means no function restrictions, and both isAllowedFunctionsByControl and
        /// SetAllowedFunctions then allow everything.
        /// </summary>
        public List<string> NotAllowedControls = null;
        private string _uzelFullListStr = null;
        /// <summary>
        /// Decides for every link query whether Id is a group id (web_GroupLink) or a user id
        /// (web_UserLink).
        /// </summary>
        public bool UseGroupAccess = true;
        /// <summary>
        /// Set to true when getAllowedFunctions runs.
        /// </summary>
        public bool UseFunc = false;

        //---------------------------------------------------------------
        public sUserInfo()
        {
            // These defaults put "0" in the Uzel, Sch and Fid lists and leave the others empty;
            // with useEcRole false, the access checks grant everything until a caller changes it.
            useEcRole = false;
            userId = -1;
            userGroup = 0;
            userName = "";
            userFIO = "";
            userDbUn = "";
            userDbPwd = "";
            UzelList = "0";
            SchList = "0";
            GrpList = "";
            FidList = "0";
            RepList = "";
            MaketList = "";
            TransportList = "";
            UzelFullListStr = "0";
            // This must be set here, because its setter creates UzelDownListArr, which
            // LoadUzelFullList later appends to.
            UzelDownListStr = "0";
            DBFuncList = "";
            UserAccess = new List<sUserAccess>();
            FuncList = "";
            UseGroupAccess = true;
        }
        //---------------------------------------------------------------
        private static string loadList(IDbConnection con, int Id, int tp, sUserInfo userInfo)
        {
            // Collects every idlink of link type tp for Id. For example, rows 3, 8 and 12 give
            // "3,8,12", and no rows give an empty string.
            StringBuilder sL = new StringBuilder();
            IDbCommand com = con.CreateCommand();

            if (userInfo.UseGroupAccess)
                com.CommandText = string.Format("select idlink from web_GroupLink where idGr={0} and tp={1}", Id, tp);
            else
                com.CommandText = string.Format("select idlink from web_UserLink where iduser={0} and tp={1}", Id, tp);

            IDataReader rd = com.ExecuteReader();
            while (rd.Read())
            {
                sL.Append(rd[0].ToString() + ",");
            }
            rd.Close();

            // TrimEnd removes the comma appended after the last id.
            return sL.ToString().TrimEnd(',');
        }

        /// <summary>
        /// Loads the granted function ids, then stores the class values of every active FUNCTION
        /// row in t_functree that is not among them as NotAllowedControls. If no functions are
        /// granted, NotAllowedControls stays null, so nothing is restricted. The method returns
        /// false only when the second query throws.
        /// </summary>
        private bool getAllowedFunctions(IDbConnection con, int Id)
        {
            UseFunc = true;
            FuncList = loadList(con, Id, MainVar.FUNC_CODE, this);
            NotAllowedControls = null;
            if (!string.IsNullOrEmpty(FuncList))
            {
                try
                {
                    // The list is created before the query, so a failed query leaves it non-null,
                    // holding only the rows read so far.
                    NotAllowedControls = new List<string>();
                    IDbCommand com = con.CreateCommand();

                    com.CommandText = string.Format("select class from t_functree where active=1 and typedenom='FUNCTION' and idnode not in ({0})", FuncList);
                    IDataReader rd = com.ExecuteReader();
                    while (rd.Read())
                    {
                        string contrList = rd[0].ToString().Trim();
                        if (!string.IsNullOrEmpty(contrList)) NotAllowedControls.Add(contrList);
                    }
                    rd.Close();
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        //--------------------------
        private IEnumerable<System.ComponentModel.Component> EnumerateComponents(System.ComponentModel.Component main)
        {
            // Reads every instance field, public or not, of the given object whose type is a
            // Component, and returns the non-null values. This reaches components held in fields,
            // such as menu items and tool strip buttons, that are not children in the Controls
            // collection. Only the object's own declared fields are read, not those of its child
            // controls.
            return
                from field in
                (from field in main.GetType().GetFields(System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                 where typeof(System.ComponentModel.Component).IsAssignableFrom(field.FieldType)
                 select new { field = field, component = (System.ComponentModel.Component)field.GetValue(main) })
                where field.component != null
                select field.component;
        }

        /// <summary>
        /// Returns the first component whose Name property, read by reflection, equals cName
        /// exactly, or null when none matches or the type has no Name property.
        /// </summary>
        private System.ComponentModel.Component cFindByName(List<System.ComponentModel.Component> compList, string cName)
        {
            foreach (System.ComponentModel.Component c in compList)
            {
                System.Reflection.PropertyInfo prop = c.GetType().GetProperty("Name");
                if (prop != null)
                    if (prop.GetValue(c, null).ToString() == cName)
                        return c;
            }
            return null;
        }

        /// <summary>
        /// Returns false when the given control's own Name appears in any NotAllowedControls entry;
        /// for example, the entry "btSave,miSave" blocks a control named btSave. Only the control
        /// passed in is checked, not its children.
        /// </summary>
        public bool isAllowedFunctionsByControl(Control mainComponent)
        {
            if (NotAllowedControls == null || mainComponent == null) return true;

            foreach (string cNames in NotAllowedControls)
            {
                string[] curControlItems = cNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string curControlItem in curControlItems)
                {
                    if (mainComponent.Name == curControlItem)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public void SetAllowedFunctions(Control mainComponent)
        {
            if (NotAllowedControls == null || mainComponent == null) return;

            // The component list is built once and then searched for each restricted name; names
            // with no matching field are skipped.
            List<System.ComponentModel.Component> cList = EnumerateComponents(mainComponent).ToList();
            foreach (string cNames in NotAllowedControls)
            {
                string[] curControlItems = cNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string curControlItem in curControlItems)
                {
                    System.ComponentModel.Component cObj = cFindByName(cList, curControlItem);
                    if (cObj != null)
                    {
                        try
                        {
                            // Menu items and tool strip buttons are disabled, while a TabPage is
                            // removed from its parent TabControl so that the whole tab disappears.
                            if (cObj is System.Windows.Forms.ToolStripMenuItem)
                                (cObj as System.Windows.Forms.ToolStripMenuItem).Enabled = false;
                            else
                                if (cObj is System.Windows.Forms.ToolStripButton)
                                    (cObj as System.Windows.Forms.ToolStripButton).Enabled = false;
                                else
                                    if (cObj is System.Windows.Forms.TabPage)
                                        ((cObj as System.Windows.Forms.TabPage).Parent as System.Windows.Forms.TabControl).TabPages.Remove(cObj as System.Windows.Forms.TabPage);

                            // This check is separate from the chain above. A KryptonPage is
                            // removed from the KryptonNavigator two parents up, and any other
                            // Control is disabled, which includes a TabPage already removed above.
                            // Any exception is swallowed, so one failing item does not stop the
                            // rest.
                            if (cObj is ComponentFactory.Krypton.Navigator.KryptonPage)
                                ((cObj as ComponentFactory.Krypton.Navigator.KryptonPage).Parent.Parent as 
                                    ComponentFactory.Krypton.Navigator.KryptonNavigator).Pages.Remove((ComponentFactory.Krypton.Navigator.KryptonPage)cObj);
                            else
                                if (cObj is System.Windows.Forms.Control)
                                (cObj as System.Windows.Forms.Control).Enabled = false;
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Проверяет разрешен ли пользователю вызов функции
        /// </summary>
        /// <param name="dm">DM</param>
        /// <param name="idFunc">Id функции</param>
        /// <param name="noFuncAccess">Возвращает признак наличия ролей для функций для назначенных пользователю или его группе</param>
        /// <returns>Разрешение действия</returns>
        public bool IsFuncAllowed(DM dm, UserFunctions idFunc, out bool noFuncAccess)
        {
            noFuncAccess = false;
            if (!useEcRole) return true;
            try
            {
                // The query returns one row with two counts. c1 is 1 when any FUNC_CODE link
                // exists for the group or user, and c2 counts links to this function. For example,
                // c1=0 means no function roles at all, which allows the call and sets
                // noFuncAccess, while c1=1 with c2=0 denies it.
                string qry = UseGroupAccess
                    ? $"select c1,c2 from (select count(*) c1 where exists(select 1 from web_GroupLink where idGr={userGroup} and tp={MainVar.FUNC_CODE})) t1,(select count(*) c2 from web_GroupLink where idGr={userGroup} and tp={MainVar.FUNC_CODE} and idlink={(int)idFunc}) t2"
                    : $"select c1,c2 from (select count(*) c1 where exists(select 1 from web_UserLink where iduser={userId} and tp={MainVar.FUNC_CODE})) t1,(select count(*) c2 from web_UserLink where iduser={userId} and tp={MainVar.FUNC_CODE} and idlink={(int)idFunc}) t2";

                bool result = false;
                System.Data.IDataReader rd = dm.Select(qry);

                if (rd.Read())
                {
                    if (rd[0].ToString() == "0")
                    {
                        noFuncAccess = true;
                        result = true;
                    }
                    else result = rd[1].ToString() != "0";
                }
                rd.Close();
                
                return result;
            }
            catch {}
            // Reached only when the query throws, so an error denies the call.
            return false;
        }

        /// <summary>
        /// Обработка данных о правах доступа для пользователя
        /// </summary>
        private void LoadUzelFullList()
        {
            // Both values are reset first. Because the UzelDownListStr setter replaces the list,
            // later appends start again from ["0"] on every reload.
            UzelFullListStr = "0";
            UzelDownListStr = "0";
            // Для MSSQL нет функции, экономим на запросах
            if (MainVar.cDB_TYPE == "MS" && !string.IsNullOrEmpty(UzelList) && string.IsNullOrEmpty(FidList))
            {
                // For MS databases with Uzel rights but no Fid rights, only the nodetree2 subquery
                // text is stored and the per-id nodetree queries are skipped, so UzelDownListArr
                // stays ["0"].
                UzelFullListStr = "SELECT id FROM " + MainVar.FuncPrefix + "nodetree2('" + UzelList + "', 0)";
                return;
            }

            if (UzelList != "")
            {
                // Each permitted Uzel id is expanded by its own nodetree(id, 1) query, and every
                // returned id is appended to UzelDownListArr.
                UzelFullListStr = "SELECT id FROM " + MainVar.FuncPrefix + "nodetree2('" + UzelList + "', 0)";
                UzelDownListArr.AddRange(
                    UzelList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .SelectMany(
                            x =>
                                MainVar.localDM.ExecQryNE("SELECT * FROM {0}nodetree({1}, 1)", MainVar.FuncPrefix, x).Rows.Cast<System.Data.DataRow>().Select(r => r["id"].ToString())).ToArray());
            }
            if (FidList != "")
            {
                // Fid rights are mapped from objref to the idnode of matching FIDER, CALCDATA or
                // LINK rows in t_conftree, and those node ids then serve as the roots in place of
                // UzelList.
                string uL = String.Join(",", MainVar.localDM.ExecQryNE(@"
select idnode from t_conftree
 where (typedenom = 'FIDER' OR typedenom = 'CALCDATA' OR typedenom = 'LINK')
  and objref in({0})
                    ", FidList).Rows.Cast<System.Data.DataRow>().Select(r => r["idnode"].ToString()).ToArray());

                // This overwrites any UzelFullListStr set from UzelList above, while
                // UzelDownListArr keeps the earlier appends and adds these.
                UzelFullListStr = "SELECT id FROM " + MainVar.FuncPrefix + "nodetree2('" + uL + "', 0)";
                UzelDownListArr.AddRange(
                        uL.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                            .SelectMany(
                                x =>
                                    MainVar.localDM.ExecQryNE("SELECT * FROM {0}nodetree({1}, 1)", MainVar.FuncPrefix, x).Rows.Cast<System.Data.DataRow>().Select(r => r["id"].ToString())).ToArray());
            }
        }

        /// <summary>
        /// Обработка данных о cписке ВСЕХ доступных для узла фидеров на основе разрешений на СХЕМЫ или ФИДЕРЫ и Полного списка УЗЛОВ
        /// </summary>
        public void LoadUserAccessFull()
        {
            // The expansion runs only when neither the Uzel nor the Fid list holds the all marker
            // "0"; otherwise UzelFullListStr and UzelDownListStr keep their current values.
            if (!MainVar.FindInList(UzelList, "0") && !MainVar.FindInList(FidList, "0"))
            {
                LoadUzelFullList();
            }
        }

        /// <summary>
        /// Загружает данные о правах доступа пользователя
        /// </summary>
        /// <param name="con">Соединение к БД</param>
        /// <param name="Id">Ид пользователя в БД</param>
        /// <returns>Признак успешной загрузки</returns>
        public bool LoadUserAccess(IDbConnection con, int Id)
        {
            // Link types 0 to 7 fill one list each. For the Uzel and Fid lists, a list in which
            // MainVar.FindInList finds "0" is reduced to just "0".
            UzelList = loadList(con, Id, 0, this);
            if (MainVar.FindInList(UzelList, "0")) UzelList = "0";
            SchList = loadList(con, Id, 1, this);
            GrpList = loadList(con, Id, 2, this);
            FidList = loadList(con, Id, 3, this);
            if (MainVar.FindInList(FidList, "0")) FidList = "0";
            RepList = loadList(con, Id, 4, this);
            MaketList = loadList(con, Id, 5, this);
            TransportList = loadList(con, Id, 6, this);
            DBFuncList = loadList(con, Id, 7, this);

            // Если только узлы, то добавим выбор всех фидеров
            if ((UzelList == "0") && (FidList == "")) FidList = "0";
            // Если только фидеры, то добавляем право на Все узлы
            if ((FidList == "0") && (UzelList == "")) UzelList = "0";

            // Its result is kept, so this method returns false if loading functions failed.
            bool funcsLoaded = getAllowedFunctions(con, Id);
            
            // Application rights use link types from 100 up to, but excluding, FUNC_CODE. tp gives
            // the AppList value and idlink gives the AppAccess level.
            IDbCommand com = con.CreateCommand();
            // Cleared so that a reload does not keep entries from an earlier load.
            UserAccess.Clear();

            if(UseGroupAccess)
                com.CommandText = string.Format("select * from web_GroupLink where idGr={0} and tp>=100 and tp<{1}", Id, MainVar.FUNC_CODE);
            else
                com.CommandText = string.Format("select * from web_UserLink where iduser={0} and tp>=100 and tp<{1}", Id, MainVar.FUNC_CODE);

            IDataReader rd = com.ExecuteReader();
            while (rd.Read())
            {
                // A row whose tp or idlink does not parse as an integer is skipped by the empty
                // catch instead of failing the load.
                try
                {
                    sUserAccess ua = new sUserAccess
                    {
                        appId = (AppList)int.Parse(rd["tp"].ToString()),
                        appAccess = (AppAccess)int.Parse(rd["idlink"].ToString())
                    };
                    UserAccess.Add(ua);
                }
                catch{}
            }
            rd.Close();
            // The result reflects only the function-rights step; the list and application steps
            // report no failure here.
            return funcsLoaded;
        }
        /// <summary>
        /// An exact AppList entry wins, and with duplicates the first one loaded is used. Without
        /// an exact entry, useEcRole makes the AppList.ALL entry apply, falling back to NO_ACCESS
        /// when there is none. Without useEcRole, any unlisted application gets FULL_ACCESS.
        /// </summary>
        public AppAccess getAppAccess(AppList app)
        {
            foreach (sUserAccess s in UserAccess)
            {
                if (s.appId == app)
                    return s.appAccess;
            }
            if (useEcRole)
            {
                foreach (sUserAccess s in UserAccess)
                {
                    if (s.appId == AppList.ALL)
                        return s.appAccess;
                }
                return AppAccess.NO_ACCESS;
            }
            else
            {
                return AppAccess.FULL_ACCESS;
            }
        }

        /// <summary>
        /// Список разрешенных для просмотра пользователем схем
        /// </summary>
        /// <param name="dm">DM</param>
        /// <returns>Список идентификаторов схем в формате идентификаторов через запятую</returns>
        public string getAllowedSchemas(DM dm)
        {
            // Explicit scheme rights are returned as they are. With none but some Fid rights, the
            // result is the schemes in t_treemembers containing those Fids, or "0" when the Fid
            // list holds "0". With neither, the empty string is returned.
            string schList = SchList;
            if ((SchList == "") && (FidList != ""))
            {
                if (MainVar.FindInList(FidList, "0")) schList = "0";
                else schList = dm.GetStrObjectList("select distinct idtree from t_treemembers where idmember in({0})", FidList);
            }
            return schList;
        }

        /// <summary>
        /// Cache for the getAllowedFiders overload without a scheme list, computed from SchList.
        /// </summary>
        private string userAllowedFiders = "";

        /// <summary>
        /// Because an empty value counts as not cached, an empty result is recomputed on every
        /// call; reRead forces a refresh even when a value is held.
        /// </summary>
        public string getAllowedFiders(DM dm, bool reRead = false)
        {
            if (reRead || string.IsNullOrEmpty(userAllowedFiders))
            {
                userAllowedFiders = getAllowedFiders(dm, SchList);
            }
            return userAllowedFiders;
        }
        /// <summary>
        /// Список разрешенных для просмотра пользователем фидеров
        /// </summary>
        /// <param name="dm">DM</param>
        /// <returns>Список идентификаторов фидеров в формате идентификаторов через запятую</returns>
        public string getAllowedFiders(DM dm, string schemes)
        {
            // fidList starts as the explicit Fid rights and is replaced or narrowed by the scheme
            // and Uzel steps below; "-1" is the value used when nothing matches.
            string fidList = FidList;
            string usedFidList = "";

            // usedFidList gathers the Fids under every permitted Uzel through fgetnodefidersid,
            // unless the Uzel rights are empty or contain "0".
            if ((UzelList != "") && !MainVar.FindInList(UzelList, "0"))
            {
                usedFidList = String.Join(",", UzelList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .SelectMany(x => dm.ExecQryNE("SELECT * FROM {0}fgetnodefidersid({1})", MainVar.FuncPrefix, x).Rows.Cast<System.Data.DataRow>().Select(r => r["id"].ToString())).ToArray());
            }
            // A scheme list of exactly "-1" together with Uzel-derived Fids uses only those Fids.
            if ((schemes == "-1") && (usedFidList != ""))
            {
                fidList = usedFidList;
            }
            else
                if (schemes != "")
            {
                // For a specific scheme list, fidList becomes the members of those schemes. If
                // "-1" is among them and there are no Uzel Fids, Fids that belong to no scheme are
                // appended; for example, "4,-1" with members 10 and 11 and unassigned Fid 20 gives
                // "10,11,20".
                if (!MainVar.FindInList(schemes, "0"))
                {
                    fidList = dm.GetStrObjectList("select distinct idmember from t_treemembers where idtree in({0})", schemes);
                    if (fidList == "") fidList = "-1";//Если в выбранных схемах нет фидеров
                    if (MainVar.FindInList(schemes, "-1") && usedFidList == "")
                    {
                        String rFider = dm.GetStrObjectList("SELECT idfiders FROM t_fiders WHERE idfiders NOT IN (SELECT distinct idmember FROM t_treemembers)", new object[] { });
                        if (rFider != "") fidList = fidList + "," + rFider;
                    }
                }
                // When both Uzel-derived and explicit Fid rights exist, the Uzel Fids replace a
                // scheme result that is empty or "-1", and are otherwise put in front of it.
                if ((usedFidList != "") && (FidList != ""))
                    if ((fidList == "-1") || (fidList == ""))
                        fidList = usedFidList;
                    else
                        fidList = usedFidList + "," + fidList;
            }

            // With no Uzel Fids, explicit Fid rights other than "0" are intersected with the
            // scheme result; for example, "3,5,7" with "5,7,9" gives "5,7", and an empty
            // intersection gives "-1". With no Fid rights at all, the result is "-1".
            if (usedFidList == "")
            {
                if (FidList != "")
                {
                    if (!MainVar.FindInList(FidList, "0"))
                    {
                        string[] userFid = FidList.Split(',').Intersect(fidList.Split(',')).ToArray();
                        fidList = string.Join(",", userFid);
                        if (fidList == string.Empty) fidList = "-1";
                    }
                }
                else
                    return "-1";
            }
            else
            {
                // With Uzel Fids, the result is intersected with them. An empty intersection
                // becomes "-1", and a result of exactly "0" becomes the empty string.
                if (!string.IsNullOrEmpty(usedFidList) && !string.IsNullOrEmpty(fidList))
                {
                    string[] userFid = usedFidList.Split(',').Intersect(fidList.Split(',')).ToArray();
                    fidList = string.Join(",", userFid);
                    if (fidList == string.Empty) fidList = "-1";
                    if (fidList == "0") fidList = string.Empty;
                }
                else if (!string.IsNullOrEmpty(usedFidList))
                {
                    fidList = usedFidList;
                }
            }
            return fidList;
        }

        /// <summary>
        /// Returns "0" when the Uzel rights are empty or contain "0". Otherwise it returns the
        /// FIDER, LINK and CALCDATA node ids under each permitted Uzel joined by commas. UNION
        /// removes duplicates within one Uzel's query, but ids repeated across different Uzels are
        /// kept.
        /// </summary>
        public string getAllowedFiderNodes(DM dm)
        {
            if (string.IsNullOrEmpty(UzelList) || MainVar.FindInList(UzelList, "0")) return "0";

            string retVal = String.Join(",", UzelList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .SelectMany(
                            x =>
                                dm.ExecQryNE(@"
SELECT * FROM {0}fgetnodenodesid({1}, 'FIDER')
UNION
SELECT * FROM {0}fgetnodenodesid({1}, 'LINK')
UNION
SELECT * FROM {0}fgetnodenodesid({1}, 'CALCDATA')
                ", MainVar.FuncPrefix, x).Rows.Cast<System.Data.DataRow>().Select(r => r["id"].ToString())).ToArray());
            
            return retVal;
        }

        /// <summary>
        /// Проверяет, что разрешен/запрещен весь перечень объектов
        /// </summary>
        /// <param name="listType">Тип перечня (узлы, фидеры, функции, роли и т.д.)</param>
        /// <returns></returns>
        public bool IsAll(UserAccessListType listType)
        {
            // Without useEcRole, every list counts as all.
            if (!useEcRole) return true;
            string lst;
            switch (listType)
            {
                case UserAccessListType.Uzel:
                    lst = UzelList;
                    break;
                case UserAccessListType.Func:
                    lst = FuncList;
                    break;
                case UserAccessListType.Scheme:
                    lst = SchList;
                    break;
                case UserAccessListType.Group:
                    lst = GrpList;
                    break;
                case UserAccessListType.Fider:
                    lst = FidList;
                    break;
                case UserAccessListType.Report:
                    lst = RepList;
                    break;
                case UserAccessListType.Maket:
                    lst = MaketList;
                    break;
                case UserAccessListType.Transport:
                    lst = TransportList;
                    break;
                // Any list type not handled here returns false when useEcRole is on.
                default:
                    return false;
            }
            // A list counts as all when it holds "0" or is blank, so an empty FuncList, RepList or
            // other list means unrestricted; for example, "" or "0" gives true.
            return MainVar.FindInList(lst, "0") || string.IsNullOrEmpty(lst.Trim());
        }
    }
}
