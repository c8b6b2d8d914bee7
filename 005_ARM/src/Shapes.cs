/*
 * Keeps the element list of one scheme and every editing operation on it: creating shapes,
 * selecting, copying, grouping, point editing, undo/redo, z-order and drawing. Each add method
 * follows the same path. It clears the selection, builds the element, styles it, sets its owner
 * and caption, appends it to List, records an "I" entry with storeDo and usually makes it the
 * selection through selEle and sRec. The public settings fields are exchanged with a SchemeControl
 * by beforeSave and afterLoad. afterLoad also reattaches elements, reloads the state vocabulary
 * from the database and clears the undo history. Nested SchemeContainer elements expose their own
 * Shapes through SchemeControl.s, and draw modes, selection queries and redraws reach into them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ARM
{
    [Serializable]
    public class Shapes
    {
        private const int minDim = 1;
        /// <summary>
        /// The fields from schemeName to schemeType carry no XmlIgnore, so XmlSerializer writes
        /// them. beforeSave copies the control's size, refresh interval, name, back colour and back
        /// image into them, and afterLoad copies them back.
        /// </summary>
        public string schemeName = "noName";
        public string schemePath = "";
        public bool isDB = false; // true если в БД
        public int refreshInterval = 2000; // интервал перерисовки в мс
        public Size mainControlSize = new Size(600, 350); // размер для основного вида синоптичеккской схемы
        public Color backColor = Color.Transparent;
        /// <summary>
        /// Raw image bytes, passed unchanged to SchemeControl.BackImage by afterLoad and read back
        /// by beforeSave.
        /// </summary>
        public List<byte> backgroundImage = null;
        /// <summary>
        /// Keys are boxed floats. When afterLoad finds a non-empty table without key 1.0f, it adds
        /// 1.0f mapped to schemePath.
        /// </summary>
        public Hashtable Layers;
        public eSchemeType schemeType = eSchemeType.None;

        /// <summary>
        /// Replaced with an empty buffer in the constructor, in afterLoad and by grouping,
        /// ungrouping and user-object creation, so history never survives those operations.
        /// </summary>
        [NonSerialized, XmlIgnore]
        private UndoBuffer undoB;
        /// <summary>
        /// Stored as object. SelectedList, Clear and addUserObject cast it to SchemeControl; the
        /// constructor stores the Control it is given.
        /// </summary>
        [NonSerialized, XmlIgnore]
        private object owner; // SchemeControl может быть указателем, но XmlSerializer (XmlReflectionMember) не поддерживает указатели на объекты в сериализации. Так как это класс, то поддерживается
        /// <summary>
        /// Filled only by ReadAllStateVocab and searched linearly by FindStateByDenom and
        /// FindDenomByState. While it is null, those lookups return -111 and "".
        /// </summary>
        [NonSerialized, XmlIgnore]
        private List<StateRec> StateVoc;
        /// <summary>
        /// Order is drawing order: Draw walks it from the start, so later elements are painted over
        /// earlier ones. XmlIgnore keeps it out of XML only; the [Serializable] binary path still
        /// includes it because it is not NonSerialized.
        /// </summary>
        [XmlIgnore]
        public ArrayList List;
        /// <summary>
        /// Selection handle object for selEle. It is a SelPoly for PointSet-based shapes, a
        /// SelGraph for Graph and a SelRect otherwise, and the point-editing methods cast it to the
        /// kind they need.
        /// </summary>
        [XmlIgnore]
        public AbstractSel sRec;
        /// <summary>
        /// Primary selected element. Copy, z-order, mirror and point-editing methods act on it
        /// alone, even when several elements have Selected set.
        /// </summary>
        [XmlIgnore]
        public Ele selEle;
        /// <summary>
        /// Rebuilt on every DrawSelected call with the handles drawn in that pass.
        /// </summary>
        [XmlIgnore]
        public List<AbstractSel> sRec_List = new List<AbstractSel>();
        /// <summary>
        /// Static, so one list is shared by every Shapes instance in the process.
        /// </summary>
        [XmlIgnore]
        public static List<Ele> CopyList { get; set; }
        [NonSerialized, XmlIgnore]
        public int UpdateCount = 0;

        /// <summary>
        /// Each read builds a new typed list from the ArrayList, so sorting or editing the result
        /// leaves List untouched. The elements themselves are the same references.
        /// ToArray(typeof(Ele)) throws if any item is not an Ele.
        /// </summary>
        [XmlIgnore]
        public List<Ele> ListEle
        {
            get
            {
                return new List<Ele>((Ele[])List.ToArray(typeof(Ele)));
            }
        }

        /// <summary>
        /// The getter gathers selected top-level elements and, unless this scheme is embedded, also
        /// the SelectedList of each container's inner scheme. Example: one selected Rect plus a
        /// container whose scheme has two selected items gives three. The setter only touches this
        /// scheme's own List, marking an element selected exactly when the given list contains it.
        /// </summary>
        [XmlIgnore]
        public List<Ele> SelectedList
        {
            get
            {
                List<Ele> retList = new List<Ele>();
                bool isEmbedded = (owner != null && (owner as SchemeControl).IsEmbedded);
                foreach (Ele el in List)
                {
                    if (el.Selected) retList.Add(el);
                    if (!isEmbedded && el is SchemeContainer)
                        if ((el as SchemeContainer).SchemeControl != null)
                            retList.AddRange((el as SchemeContainer).SchemeControl.s.SelectedList);
                }
                return retList;
            }
            set
            {
                foreach (Ele el in List)
                    el.Selected = value.Contains(el);
            }
        }

        /// <summary>
        /// Returns this scheme's selEle if set. Otherwise it returns the selEle of the first
        /// container whose inner scheme has one, looking only one level down.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public Ele SelectedElement
        {
            get
            {
                if (selEle != null)
                    return selEle;
                foreach (Ele el in List)
                {
                    if (el is SchemeContainer && (el as SchemeContainer).SchemeControl != null && (el as SchemeContainer).SchemeControl.s.selEle != null)
                        return (el as SchemeContainer).SchemeControl.s.selEle;
                }
                return null;
            }
        }
        [XmlIgnore]
        public object Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        /// <summary>
        /// The only mode defined; DrawModes is a set of these values.
        /// </summary>
        public enum RedrawMode
        {
            NormalMode = 0
        };

        /// <summary>
        /// Holds each mode at most once (AddDrawMode checks Contains). Changes are passed on to
        /// every nested container's scheme.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public List<RedrawMode> DrawModes { get; private set; }

        /// <summary>
        /// DrawSelected redraws a nested container whose list is non-empty and clears this list at
        /// the end of each pass.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public List<Ele> ElementsToRedraw { get; private set; }

        /// <summary>
        /// pOwner must be a live Control, because its Font and CreateGraphics are used here. The
        /// dpi values written below are static on Ele, so the most recently constructed Shapes sets
        /// them for all elements.
        /// </summary>
        public Shapes(Control pOwner)
        {
            owner = pOwner;
            List = new ArrayList();
            initUndoBuff();
            //Создание новой графической величины для замены Единиц чтоб не зависеть от разрешения монитора.
            PrintDocument pd = new PrintDocument();
            Graphics PrinterG;
            // Falls back to the owner's screen Graphics when printer measurement graphics cannot
            // be created.
            try { PrinterG = pd.PrinterSettings.CreateMeasurementGraphics(); }
            catch (Exception) { PrinterG = pOwner.CreateGraphics(); } // no printer measurement (no printer, or Mono)
            SizeF printerMeasureG = PrinterG.MeasureString("Ваша строка", pOwner.Font);
            // The print and screen values come from the same measurement, so each ratio below is w
            // / w. Example: DpiX 96 and width 80 give 96 × (80 / 80) = 96, the screen DPI.
            float widthForPrint = printerMeasureG.Width;
            float heightForPrint = printerMeasureG.Height;
            float winWidthScr = printerMeasureG.Width;
            float winHeightScr = printerMeasureG.Height;
            Graphics myGraphics = pOwner.CreateGraphics();
            Ele.dpix = myGraphics.DpiX * (widthForPrint / winWidthScr);
            Ele.dpiy = myGraphics.DpiY * (heightForPrint / winHeightScr);
            myGraphics.Dispose();

            DrawModes = new List<RedrawMode>();
            ElementsToRedraw = new List<Ele>();

        }


        /// <summary>
        /// Returns early when the mode is already present, so nested schemes are not visited again.
        /// Otherwise it recurses into every container whose SchemeControl exists.
        /// </summary>
        public void AddDrawMode(RedrawMode mode)
        {
            if (DrawModes == null || DrawModes.Contains(mode)) return;
            DrawModes.Add(mode);
            foreach (Ele el in List)
            {
                if (el is SchemeContainer)
                {
                    SchemeContainer sc2 = el as SchemeContainer;
                    if (sc2.SchemeControl != null)
                        sc2.SchemeControl.s.AddDrawMode(mode);
                }
            }
            
        }

        /// <summary>
        /// Propagates to nested schemes only when the mode was actually present here and got
        /// removed.
        /// </summary>
        public void RemoveDrawMode(RedrawMode mode)
        {
            if (DrawModes == null) return;
            if (DrawModes.Remove(mode))
            {
                foreach (Ele el in List)
                {
                    if (el is SchemeContainer)
                    {
                        SchemeContainer sc2 = el as SchemeContainer;
                        if (sc2.SchemeControl != null)
                            sc2.SchemeControl.s.RemoveDrawMode(mode);
                    }
                }
            }
        }

        /// <summary>
        /// Starts an empty history, discarding all undo and redo entries.
        /// </summary>
        private void initUndoBuff()
        {
            undoB = new UndoBuffer(20);
        }

        /// <summary>
        /// Проверка, что схема пуста
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            // Counts only top-level elements; the contents of nested containers are ignored.
            return List.Count == 0;
        }

        /// <summary>
        /// Текст пользовательского скрипта из таблицы T_SCRIPT
        /// </summary>
        /// <param name="idS">id скрипта</param>
        /// <returns></returns>
        private string loadUserObjectScript(string idS)
        {
            // The id is passed as an argument object next to a {0} placeholder; how it is inserted
            // is left to GetStringNE.
            return MainVar.localDM.GetStringNE("select s_text from t_script where s_id={0}",new object[]{idS});
        }


        /// <summary>
        /// High-water mark of the udt column seen by ReadAllSignalsInfo. Each call asks only for
        /// rows newer than it, and afterLoad resets it to MinValue so the next read is complete.
        /// </summary>
        DateTime lastSignInfoDt = DateTime.MinValue;

        /// <summary>
        /// Выполнение действий после загрузки
        /// </summary>
        public void afterLoad(SchemeControl sc)
        {
            lastSignInfoDt = DateTime.MinValue;
            DrawModes = new List<RedrawMode>();
            ElementsToRedraw = new List<Ele>();

            sRec = null;
            selEle = null;
            // The saved size is applied only at zoom 1 and only when both dimensions are positive,
            // so a zoomed control keeps its current size.
            if (sc.Zoom == 1 && mainControlSize.Width > 0 && mainControlSize.Height > 0)
                if (!sc.Size.Equals(mainControlSize))
                    sc.Size = new Size(mainControlSize.Width, mainControlSize.Height);
            // A zero or negative saved interval leaves the control's own interval in place.
            if (refreshInterval > 0)
                sc.RefreshInterval = refreshInterval;
            sc.SchemeName = schemeName;
            sc.BackColor = backColor;
            sc.BackImage = backgroundImage;
            initUndoBuff();
            ReadAllStateVocab(sc.dm);
            // Each element gets its owner set to this instance before its AfterLoad and
            // endMoveRedim run.
            foreach (Ele el in List)
            {
                el.owner = this;
                el.AfterLoad();
                el.endMoveRedim();
                if (el is UserObject)
                {
                    string os = (el as UserObject).OnObjChange;
                    // A value longer than one character starting with '#' is treated as a
                    // reference. The text after '#' is looked up in ScadaVar.Scripts_ById and
                    // replaced by the result; for example "#12" uses key "12".
                    if (!string.IsNullOrEmpty(os) && os.Length > 1 && os[0] == '#')
                    {
                        (el as UserObject).OnObjChange = ScadaVar.Scripts_ById[os.Substring(1)];
                    }
                }
            }
            // Drops the area-sorted cache that click fills.
            sortedBySize = null;
            try
            {
                // Any exception here is swallowed by the empty catch, so a problem with Layers
                // never stops loading.
                if (Layers != null && Layers.Count > 0 && !Layers.Contains((float)1.0)) Layers.Add((float)1.0, schemePath);
            }
            catch { }
        }

        /// <summary>
        /// Выполнение действий перед сохранением
        /// </summary>
        public void beforeSave(SchemeControl sc)
        {
            mainControlSize = sc.Size;
            refreshInterval = sc.RefreshInterval;
            schemeName = sc.SchemeName;
            backColor = sc.BackColor;
            backgroundImage = sc.BackImage;
        }

        /// <summary>
        /// Containers are cleaned before the list is emptied, because after List.Clear they can no
        /// longer be reached. The owner is repainted only when it is a SchemeControl.
        /// </summary>
        public void Clear()
        {
            foreach (Ele el in List)
            {
                if (el is SchemeContainer)
                {
                    (el as SchemeContainer).Clean();
                }
            }
            List.Clear();
            selEle = null;
            sortedBySize = null;
            if (owner != null && owner is SchemeControl)
            {
                (owner as SchemeControl).redraw(true);
            }
        }

        /// <summary>
        /// Прочитать все словарные значения для состояний
        /// </summary>
        /// <param name="datm"></param>
        internal void ReadAllStateVocab(DM datm)
        {
            if (datm == null) return;
            if (StateVoc == null)
                StateVoc = new List<StateRec>();
            else
                StateVoc.Clear();
            IDataReader r = datm.SelectNE("select objref,val,denom from sp_tu_command order by objref,val");
            if (r != null)
            {
                // StateRec is assigned field by field without new, so it is a value type. Each Add
                // therefore stores a separate copy and reusing sr across rows is sound.
                StateRec sr;
                while (r.Read())
                {
                    // Unboxing with (int) requires the column values to be boxed ints; any other
                    // type, or DBNull, throws.
                    sr.objref = (int)r[0];
                    sr.val = (int)r[1];
                    sr.denom = r[2].ToString();
                    StateVoc.Add(sr);
                }
                // The reader is closed only after all rows were read without an exception.
                r.Close();
            }
        }

        /// <summary>
        /// Найти числовое значение состояния ТУ по обозначению
        /// </summary>
        /// <param name="vocref">Словарь объекта</param>
        /// <param name="denom">обозначение</param>
        /// <returns>Значение и если не найдено то -111</returns>
        public int FindStateByDenom(int vocref, string denom)
        {
            if (StateVoc != null)
            {
                foreach (StateRec sr in StateVoc)
                {
                    if (sr.objref == vocref && sr.denom == denom) return sr.val;
                }
            }
            return -111;
        }

        /// <summary>
        /// Найти по числовому значению состояния - обозначение для ТУ
        /// </summary>
        /// <param name="vocref"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public string FindDenomByState(int vocref, int state)
        {
            if (StateVoc != null)
            {
                foreach (StateRec sr in StateVoc)
                {
                    if (sr.objref == vocref && sr.val == state) return sr.denom;
                }
            }
            return "";
        }

        /// <summary>
        /// Прочитать информацию для всех сигналов
        /// </summary>
        /// <param name="datm">Доступ к данным</param>
        /// <param name="slist"></param>
        public void ReadAllSignalsInfo(DM datm, string slist, List<Ele> clist, bool clearLastDt)
        {
            if (!string.IsNullOrEmpty(slist))
            {
                try
                {
                    IDataReader r = datm.SelectNE(string.Format("select * from v_signal where sId in ({0}) and udt>{1}", 
                        slist, MainVar.DateToDateTimeFormatMiSec(lastSignInfoDt)));
                    if (r != null)
                    {
                        while (r.Read())
                        {
                            // Raises the high-water mark row by row. Example: rows at 10:00:01 and
                            // 10:00:03 leave 10:00:03, and the next call asks only for udt after
                            // it.
                            DateTime dt = (DateTime)r["udt"];
                            if (dt > lastSignInfoDt) lastSignInfoDt = dt;
                            // The signal id is built from the first two columns. An element is
                            // updated once for each of the three rules it matches, so it can
                            // receive SetSignalInfo more than once for the same row.
                            string tmpId = ScadaVar.SignalId(r[0], r[1]);
                            {
                                int insp;
                                //ищется id с полным совпадением              
                                List<Ele> rll = clist.FindAll(x => x.Id == tmpId);
                                if (rll.Count > 0)
                                {
                                    foreach (Ele el in rll)
                                    {
                                        el.SetSignalInfo(r, false, false);
                                    }
                                }
                                //ищется id_ts с полным совпадением
                                int val = ScadaVar.ParseSignalId(tmpId, out insp);
                                rll = clist.FindAll(x => x.IdTS == val);
                                if (rll.Count > 0)
                                {
                                    foreach (Ele el in rll)
                                    {
                                        el.SetSignalInfo(r, true, false);
                                    }
                                }
                                //ищется id_ti с полным совпадением
                                rll = clist.FindAll(x => x.IdTI == val);
                                if (rll.Count > 0)
                                {
                                    foreach (Ele el in rll)
                                    {
                                        el.SetSignalInfo(r, false, true);
                                    }
                                }
                            }
                        }
                        r.Close();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// возвращает список дочерних элементов
        /// </summary>
        /// <param name="ele"></param>
        /// <returns></returns>
        public List<Ele> GetChields(Ele ele)
        {
            List<Ele> el = new List<Ele>();
            foreach (Ele i in List)
            {
                if (i.Parents != null && i.Parents.Count > 0 && i.Parents[0] == ele) el.Add(i);
            }
            return el;
        }

        /// <summary>
        /// When the scheme holds exactly one element and it is a UserObject, the index is looked up
        /// inside that object's Objs array. Otherwise it is the position in List. It returns -1
        /// when not found, including when asking for the lone UserObject itself unless its Objs
        /// contains it.
        /// </summary>
        public int GetElementIndex(Ele ele)
        {
            if (List.Count == 1 && List[0] is UserObject)
            {
                for (int i = 0; i < (List[0] as UserObject).Objs.Length; i++)
                    if ((List[0] as UserObject).Objs[i] == ele) return i;
            }
            else
            {
                for (int i = 0; i < List.Count; i++)
                    if (List[i] == ele) return i;
            }
            return -1;
        }


        /// <summary>
        /// Copies every selected element, offsets each copy by dx, dy and deselects the original.
        /// The last copy becomes selEle. Copies go into a side list and are appended after the
        /// loop, because changing an ArrayList while it is enumerated makes the enumerator throw.
        /// </summary>
        public void CopyMultiSelected(int dx, int dy)
        {
            ArrayList listAux = new ArrayList();
            foreach (Ele i in List)
            {
                if (i.Selected)
                {
                    Ele e1 = i.Copy();
                    if (e1 != null)
                    {
                        // List.Count is read before any copy is appended, so every copy from one
                        // call gets the same suffix. Example: 5 elements give "Rect6" and "Ell6".
                        e1.Caption = i.GetType().Name + (List.Count + 1).ToString();
                        i.Selected = false;
                        e1.move(dx, dy);
                        listAux.Add(e1);
                        sRec = new SelRect(e1);
                        selEle = e1;
                        selEle.endMoveRedim();
                    }
                }
            }
            foreach (Ele e1 in listAux)
            {
                List.Add(e1);
                storeDo("I", e1);
            }
        }

        /// <summary>
        /// Same as the other overload but copies the given elements, which may come from elsewhere,
        /// and leaves their selection state alone.
        /// </summary>
        public void CopyMultiSelected(List<Ele> listToCopy, int dx, int dy)
        {
            ArrayList listAux = new ArrayList();

            foreach (Ele i in listToCopy)
            {
                Ele e1 = i.Copy();
                if (e1 != null)
                {
                    e1.Caption = i.GetType().Name + (List.Count + 1).ToString();
                    e1.move(dx, dy);
                    listAux.Add(e1);
                    sRec = new SelRect(e1);
                    selEle = e1;
                    selEle.endMoveRedim();
                }
            }

            foreach (Ele e1 in listAux)
            {
                List.Add(e1);
                storeDo("I", e1);
            }
        }


        /// <summary>
        /// Returns a captioned copy of selEle without adding it to the scheme, or null when nothing
        /// is selected.
        /// </summary>
        public Ele CpSelected()
        {
            if (selEle != null)
            {
                Ele e1 = selEle.Copy();
                e1.Caption = selEle.GetType().Name + (List.Count + 1).ToString();
                return e1;
            }
            return null;
        }

        /// <summary>
        /// The copy is taken before deSelect because deSelect clears selEle. The copy is then
        /// appended, recorded as "I" and made the selection.
        /// </summary>
        public void CopySelected(int dx, int dy)
        {
            if (selEle != null)
            {
                Ele e1 = CpSelected();
                e1.move(dx, dy);
                deSelect();
                List.Add(e1);
                storeDo("I", e1);
                sRec = new SelRect(e1);
                selEle = e1;
                selEle.endMoveRedim();
            }
        }


        /// <summary>
        /// Selected elements are collected first so List is not changed while enumerated. For each
        /// one, Parents entries pointing at it are dropped from the other elements, a container is
        /// cleaned, and the removal is recorded as "D". The selection references are cleared up
        /// front.
        /// </summary>
        public void rmSelected()
        {
            ArrayList listAux = new ArrayList();
            foreach (Ele e1 in List)
            {
                if (e1.Selected)
                {
                    listAux.Add(e1);
                }
            }

            if (selEle != null)
            {
                selEle = null;
                sRec = null;
            }
            foreach (Ele e1 in listAux)
            {
                foreach (Ele e2 in List)
                {
                    if (e2.Parents != null)
                    {
                        for (int i = 0; i < e2.Parents.Count; i++)
                            if (e2.Parents[i] == e1) e2.Parents.RemoveAt(i);
                    }
                }
                if (e1 is SchemeContainer)
                {
                    SchemeContainer sc = e1 as SchemeContainer;
                    sc.Clean();
                }

                List.Remove(e1);
                storeDo("D", e1);
            }
        }

        /// <summary>
        /// Replaces the selected elements with a single Group appended at the end, so it is drawn
        /// on top, and selects it. No undo entry is written and the history is discarded, so
        /// nothing before the grouping can be undone. With nothing selected, an empty Group is
        /// still created.
        /// </summary>
        public void groupSelected()
        {
            ArrayList listAux = new ArrayList();
            Group g1;
            foreach (Ele e1 in List)
            {
                if (e1.Selected)
                {
                    listAux.Add(e1);
                }
            }
            if (selEle != null)
            {
                selEle = null;
                sRec = null;
            }
            foreach (Ele e1 in listAux)
            {
                List.Remove(e1);
            }
            g1 = new Group(listAux);
            List.Add(g1);
            sRec = new SelRect(g1);
            selEle = g1;
            selEle.Select();
            undoB = new UndoBuffer(20);
        }

        /// <summary>
        /// Each selected element whose deGroup returns a list is replaced by the returned elements,
        /// appended at the end of List. Elements returning null stay as they are. History is
        /// discarded only when at least one element was ungrouped.
        /// </summary>
        public void deGroupSelected()
        {
            ArrayList listAux = new ArrayList();
            bool saveEl = false;

            foreach (Ele e1 in List)
            {
                if (e1.Selected)
                {
                    listAux.Add(e1);
                }
            }

            if (selEle != null)
            {
                selEle = null;
                sRec = null;
            }

            saveEl = false;
            foreach (Ele e1 in listAux)
            {
                ArrayList listDeg = e1.deGroup();
                if (listDeg != null)
                {
                    foreach (Ele e2 in listDeg)
                    {
                        List.Add(e2);
                    }
                    List.Remove(e1);
                    saveEl = true;
                }
            }
            if (saveEl)
            {
                undoB = new UndoBuffer(20);
            }

        }

        /// <summary>
        /// Same flow as groupSelected but wraps the selection in a UserObject and returns it.
        /// History is again discarded.
        /// </summary>
        public UserObject CreateUserObject()
        {
            ArrayList listAux = new ArrayList();
            foreach (Ele e1 in List)
            {
                if (e1.Selected)
                {
                    listAux.Add(e1);
                }
            }

            if (selEle != null)
            {
                selEle = null;
                sRec = null;
            }
            foreach (Ele e1 in listAux)
            {
                List.Remove(e1);
            }
            UserObject g1 = new UserObject(listAux);
            List.Add(g1);
            sRec = new SelRect(g1);
            selEle = g1;
            selEle.Select();
            undoB = new UndoBuffer(20);
            return g1;
        }

        /// <summary>
        /// Requires sRec to be a SelPoly and selEle a PointSet; otherwise the casts throw. Handles
        /// are rebuilt after the move so they follow the points.
        /// </summary>
        public void movePoint(int dx, int dy)
        {
            ((SelPoly)sRec).movePoints(dx, dy);
            ((SelPoly)sRec).reCreateCreationHandles((PointSet)selEle);
        }

        /// <summary>
        /// Graph counterpart of movePoint; needs a SelGraph and a Graph.
        /// </summary>
        public void movePointG(int dx, int dy)
        {
            ((SelGraph)sRec).movePoints(dx, dy);
            ((SelGraph)sRec).reCreateCreationHandles((Graph)selEle);
        }

        /// <summary>
        /// For a polyline, the handle's new point is inserted at index idx - 1 when idx &gt; 0, so
        /// idx 3 gives Insert(2). The handle object is then rebuilt. For a graph, a point on an arc
        /// splits that arc, and a point without an arc is joined to an existing real point.
        /// </summary>
        public void addPoint()
        {
            if (sRec is SelPoly)
            {
                PointWr p1 = ((SelPoly)sRec).getNewPoint();
                int idx = ((SelPoly)sRec).getIndex();
                if (idx > 0)
                {
                    ((PointSet)selEle).points.Insert(idx - 1, p1);
                    sRec = new SelPoly(selEle);
                }
            }
            else if (sRec is SelGraph)
            {
                NewPointHandle ph = ((SelGraph)sRec).getNewPointHandle();
                if (ph != null)
                {
                    PointWr p = ph.getPoint();
                    GrArc ar = ph.getArc();
                    if (p != null)
                    {
                        if (ar != null)
                        {
                            PointWr orgpoint = ar.start;
                            PointWr endpoint = ar.end;
                            // Example: arc A→B split at p = (50, 20) creates dummy (50, 30). The
                            // arc A→B is removed and A→p, p→B and the branch p→dummy are added.
                            // Inserting dummy before p at the same index leaves p ahead of dummy
                            // in points.
                            PointWr dummy = new PointWr(p.X, p.Y + 10);
                            int idx = ((SelGraph)sRec).getIndex();
                            if (idx > 0)
                            {
                                ((Graph)selEle).arcs.Remove(ar);
                                ((Graph)selEle).points.Insert(idx - 1, dummy);
                                ((Graph)selEle).points.Insert(idx - 1, p);
                                ((Graph)selEle).arcs.Add(new GrArc(p, dummy));
                                ((Graph)selEle).arcs.Add(new GrArc(orgpoint, p));
                                ((Graph)selEle).arcs.Add(new GrArc(p, endpoint));
                                sRec = new SelGraph(selEle);
                            }
                        }
                        else
                        {
                            // With no arc, p is linked to the real point the handle refers to and
                            // put at the front of points. sRec is not rebuilt in this branch.
                            PointWr next = ph.getRealPoint();
                            if (next != null)
                            {
                                ((Graph)selEle).arcs.Add(new GrArc(next, p));
                                ((Graph)selEle).points.Insert(0, p);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Links only the first two selected points in getSelPoints order; a third or later one
        /// stops the scan. The SelGraph is rebuilt even when no arc was added.
        /// </summary>
        public void linkNodes()
        {
            if (sRec is SelGraph)
            {
                ArrayList ps = ((SelGraph)sRec).getSelPoints();
                if (ps != null)
                {
                    PointWr np1 = null, np2 = null;
                    foreach (PointWr p in ps)
                    {
                        if (p.selected)
                        {
                            if (np1 == null) np1 = p; else if (np2 == null) np2 = p; else break;
                        }
                    }
                    if (np1 != null & np2 != null)
                    {
                        ((Graph)selEle).addArc(np1, np2);
                    }
                }
                sRec = new SelGraph(selEle);
            }
        }

        /// <summary>
        /// Deletes only when the selected-point list is shorter than points.Count - 1, so at least
        /// two points remain. Example: with 5 points, 3 selected are deleted but 4 are not. Arcs
        /// touching a point are removed before the point itself.
        /// </summary>
        public void delNodes()
        {
            if (sRec is SelGraph)
            {
                ArrayList ps = ((SelGraph)sRec).getSelPoints();
                if (ps.Count < ((Graph)selEle).points.Count - 1)
                {
                    foreach (PointWr p in ps)
                    {
                        if (p.selected)
                        {
                            ((Graph)selEle).delArcs(p);
                            ((Graph)selEle).points.Remove(p);
                        }
                    }
                }
                sRec = new SelGraph(selEle);
            }
        }

        /// <summary>
        /// Same size guard as delNodes; every point returned by getSelPoints is removed.
        /// </summary>
        public void delPoint()
        {
            if (sRec is SelPoly)
            {
                ArrayList ps = ((SelPoly)sRec).getSelPoints();
                if (ps.Count < ((PointSet)selEle).points.Count - 1)
                {
                    foreach (PointWr p in ps)
                    {
                        ((PointSet)selEle).points.Remove(p);
                    }
                }
                sRec = new SelPoly(selEle);
            }
        }

        /// <summary>
        /// Needs at least two selected points. Copies of them become a new open, non-curved
        /// polyline using the selection's bounds and styling. The source shape is unchanged and the
        /// new one becomes the selection.
        /// </summary>
        public void extPoints()
        {
            if (sRec is SelPoly)
            {
                ArrayList ps = ((SelPoly)sRec).getSelPoints();
                if (ps.Count > 1)
                {
                    ArrayList newps = new ArrayList();
                    foreach (PointWr p in ps)
                    {
                        newps.Add(new PointWr(p.point));
                    }
                    addPoly(sRec.getX(), sRec.getY(), sRec.getX1(), sRec.getY1(), sRec.penColor, sRec.fillColor, sRec.penWidth, sRec.filled, newps, false, false);
                }
            }
        }


        public void move(int dx, int dy)
        {
            foreach (Ele e1 in List)
            {
                if (e1.Selected)
                {
                    e1.move(dx, dy);
                }
            }
        }

        /// <summary>
        /// Snapping is left to each selected element's Fit2grid.
        /// </summary>
        public void Fit2grid(int gridsize)
        {
            foreach (Ele e1 in List)
            {
                if (e1.Selected)
                {
                    e1.Fit2grid(gridsize);
                }
            }
        }

        /// <summary>
        /// Finishes a drag for every selected element. An "U" entry is recorded for elements that
        /// are not groups, so moving a group leaves no undo step.
        /// </summary>
        public void endMove()
        {
            foreach (Ele e1 in List)
            {
                if (e1.Selected)
                {
                    e1.endMoveRedim();
                    if (!e1.AmIaGroup()) storeDo("U", e1);
                }
            }
        }


        /// <summary>
        /// Records the "U" snapshot before endMoveRedim, the reverse of the order in endMove.
        /// </summary>
        public void Propertychanged()
        {
            foreach (Ele e1 in List)
            {
                if (e1.Selected)
                {
                    storeDo("U", e1);
                    e1.endMoveRedim();
                }
            }
        }

        public bool UndoEnabled()
        {
            return undoB.unDoable();
        }

        public bool RedoEnabled()
        {
            return undoB.unRedoable();
        }


        /// <summary>
        /// The entry keeps the live element, a copy of its state now (newE), a copy of the previous
        /// snapshot in undoEle (oldE, null the first time) and the operation code. undoEle is then
        /// refreshed. Example: a Rect last stored at x = 10 and now at x = 30 yields oldE x = 10
        /// and newE x = 30, and undoEle becomes x = 30.
        /// </summary>
        public void storeDo(string option, Ele e)
        {
            Ele oldE = null;

            if (e.undoEle != null) oldE = e.undoEle.Copy();
            Ele newE = e.Copy();
            buffEle b1 = new buffEle(e, newE, oldE, option);
            undoB.add2Buff(b1);
            e.undoEle = e.Copy();
        }


        /// <summary>
        /// "U" writes the old state back into the same object, so references to it stay valid. "I"
        /// removes the element. "D" appends it again at the end of List, not at its former
        /// position.
        /// </summary>
        public void Undo()
        {
            buffEle b1 = (buffEle)undoB.Undo();
            if (b1 != null)
            {
                switch (b1.op)
                {
                    case "U":
                        b1.objRef.CopyFrom(b1.oldE);
                        break;
                    case "I":
                        List.Remove(b1.objRef);
                        break;
                    case "D":
                        List.Add(b1.objRef);
                        break;
                }
            }
        }


        /// <summary>
        /// Replays the entry forwards: "U" applies the newer copy, "I" appends again and "D"
        /// removes.
        /// </summary>
        public void Redo()
        {
            buffEle b1 = (buffEle)undoB.Redo();
            if (b1 != null)
            {
                switch (b1.op)
                {
                    case "U":
                        b1.objRef.CopyFrom(b1.newE);
                        break;
                    case "I":
                        List.Add(b1.objRef);
                        break;
                    case "D":
                        List.Remove(b1.objRef);
                        break;
                }
            }
        }

        private int countSelected()
        {
            int cont = 0;
            foreach (Ele e1 in List)
            {
                if (e1.Selected)
                {
                    cont++;
                }
            }
            return cont;
        }

        /// <summary>
        /// Counts first so the array is sized exactly, then fills it in List order. Only top-level
        /// elements are considered.
        /// </summary>
        public Ele[] getSelectedArray()
        {
            Ele[] selez = new Ele[countSelected()];
            int idx = 0;
            foreach (Ele e1 in List)
            {
                if (e1.Selected)
                {
                    selez[idx] = e1;
                    idx++;
                }
            }
            return selez;
        }

        public ArrayList getSelectedList()
        {
            ArrayList selez = new ArrayList();
            foreach (Ele e1 in List)
            {
                if (e1.Selected)
                {
                    selez.Add(e1);
                }
            }
            return selez;
        }

        /// <summary>
        /// Appends the elements as given; no owner, caption or undo entry is set.
        /// </summary>
        public void setList(ArrayList a)
        {
            foreach (Ele e1 in a)
            {
                List.Add(e1);
            }
        }

        /// <summary>
        /// Moves selEle to the end of List so it is drawn last, over everything else.
        /// </summary>
        public void primoPiano()
        {
            if (selEle != null)
            {
                List.Remove(selEle);
                List.Add(selEle);
            }
        }

        /// <summary>
        /// Moves selEle to the start of List so it is drawn first, behind everything else, and then
        /// clears the selection.
        /// </summary>
        public void secondoPiano()
        {
            if (selEle != null)
            {
                List.Remove(selEle);
                List.Insert(0, selEle);
                deSelect();
            }
        }

        /// <summary>
        /// Only PointSet-based shapes can be mirrored; the two flags choose the axes. The SelPoly
        /// is rebuilt to match the new point positions.
        /// </summary>
        public void XMirror()
        {
            if (selEle is PointSet)
            {
                ((PointSet)selEle).CommitMirror(true, false);
                sRec = new SelPoly(selEle);
            }
        }

        public void YMirror()
        {
            if (selEle is PointSet)
            {
                ((PointSet)selEle).CommitMirror(false, true);
                sRec = new SelPoly(selEle);
            }
        }

        public void Mirror()
        {
            if (selEle is PointSet)
            {
                ((PointSet)selEle).CommitMirror(true, true);
                sRec = new SelPoly(selEle);
            }
        }

        /// <summary>
        /// Clears the flag on top-level elements only; nested container schemes keep their
        /// selection.
        /// </summary>
        public void deSelect()
        {
            foreach (Ele e1 in List)
            {
                e1.Selected = false;
            }
            selEle = null;
            sRec = null;
        }

        /// <summary>
        /// An element is drawn when it is visible or inactive, so inactive elements show even when
        /// hidden. The handle object is drawn once at the end, over the elements, if any drawn
        /// element was selected.
        /// </summary>
        public void Draw(Graphics g, int dx, int dy, float zoom)
        {
            bool selectFind = false;
            foreach (Ele i in List)
            {
                if (i.Visible || !i.active)
                {
                    i.Draw(g, dx, dy, zoom);
                    if (i.Selected) selectFind = true;
                }
            }
            if (selectFind && sRec != null) sRec.Draw(g, dx, dy, zoom);
        }

        /// <summary>
        /// First of a two-pass paint: selected elements are skipped here and drawn by DrawSelected
        /// afterwards, so they end up on top. PageScale is set on the caller's Graphics and stays
        /// in effect after return. Rectangle.Empty as visibleRect disables culling.
        /// </summary>
        public void DrawUnselected(Graphics g, int dx, int dy, float zoom, Rectangle visibleRect)
        {
            g.PageScale = 10f;
            foreach (Ele i in List)
            {
                if ((i.Visible || !i.active) && !i.Selected)
                {
                    if (visibleRect != Rectangle.Empty)
                    {
                        if (!i.GetClientRectangle(zoom, dx, dy).IntersectsWith(visibleRect))
                        {
                            continue;
                        }
                    }

                    i.Draw(g, dx, dy, zoom);
                }
            }
        }

        /// <summary>
        /// For a PointSet the current sRec, usually the SelPoly made by click or addPoly, is kept
        /// and drawn. For any other selected element sRec is replaced by a new SelRect, so after
        /// the loop sRec belongs to the last such element.
        /// </summary>
        public void DrawSelected(Graphics g, int dx, int dy, float zoom)
        {
            sRec_List = new List<AbstractSel>();
            foreach (Ele i in List)
            {
                if ((i.Visible || !i.active) && i.Selected)
                {
                    i.Draw(g, dx, dy, zoom);
                    if (i is PointSet)
                    {
                    }
                    else
                        sRec = new SelRect(i);
                    if (sRec != null)
                    {
                        sRec_List.Add(sRec);
                        sRec.Draw(g, dx, dy, zoom);
                    }
                }

                // Nested containers are redrawn on the same Graphics when their scheme has a
                // selected element or pending redraws, whether or not the container itself is
                // selected.
                if (i is SchemeContainer && (i as SchemeContainer).SchemeControl != null && ((i as SchemeContainer).SchemeControl.s.selEle != null|| (i as SchemeContainer).SchemeControl.s.ElementsToRedraw.Count>0))
                        (i as SchemeContainer).SchemeControl.redraw(g, false);
            }
            ElementsToRedraw.Clear();
        }


        /// <summary>
        /// Caption is built before Add, so the suffix equals the new element count: with 3 elements
        /// it is "PointSet4". The new shape becomes the only selection with a SelPoly handle.
        /// </summary>
        public void addPoly(int x, int y, int x1, int y1, Color penC, Color fillC, float penW, bool filled, ArrayList aa, bool curv, bool isclosed)
        {
            deSelect();
            PointSet p1 = new PointSet(x, y, x1, y1, aa);
            p1.penColor = penC;
            p1.penWidth = penW;
            p1.fillColor = fillC;
            p1.filled = filled;
            p1.Curved = curv;
            p1.owner = this;
            p1.Closed = isclosed;
            p1.Caption = p1.GetType().Name + (List.Count + 1).ToString();
            List.Add(p1);
            storeDo("I", p1);
            sRec = new SelPoly(p1);
            selEle = p1;
            selEle.Select();
        }

        public void addTriangle(int x, int y, int x1, int y1, Color penC, Color fillC, float penW, bool filled, ArrayList aa)
        {
            deSelect();
            // Without usable points, a right triangle is built relative to the origin. Example: x
            // = 10, y = 20, x1 = 40, y1 = 60 gives (0,0), (0,40) and (30,40), with the right angle
            // at bottom left.
            if (aa == null || !(aa.Count > 0))
            {
                aa = new ArrayList();
                aa.Add(new PointWr(0, 0));
                aa.Add(new PointWr(0, y1 - y));
                aa.Add(new PointWr(x1 - x, y1 - y));
            }
            Triangle p1 = new Triangle(x, y, x1, y1, aa);
            p1.penColor = penC;
            p1.penWidth = penW;
            p1.fillColor = fillC;
            p1.filled = filled;
            p1.Curved = false;
            p1.Closed = true;
            p1.owner = this;
            p1.Caption = p1.GetType().Name + (List.Count + 1).ToString();
            List.Add(p1);
            storeDo("I", p1);
            sRec = new SelPoly(p1);
            selEle = p1;
            selEle.Select();
        }

        /// <summary>
        /// Graphs get a SelGraph handle so that addPoint, linkNodes and delNodes can work on them.
        /// </summary>
        public void addGraph(int x, int y, int x1, int y1, Color penC, Color fillC, float penW, bool filled, ArrayList aa)
        {
            deSelect();
            Graph p1 = new Graph(x, y, x1, y1, aa);
            p1.penColor = penC;
            p1.penWidth = penW;
            p1.fillColor = fillC;
            p1.filled = filled;
            p1.owner = this;
            p1.Caption = p1.GetType().Name + (List.Count + 1).ToString();
            List.Add(p1);
            storeDo("I", p1);
            sRec = new SelGraph(p1);
            selEle = p1;
            selEle.Select();
        }

        public void addColorPoinySet(int x, int y, int x1, int y1, Color penC, Color fillC, float penW, bool filled, ArrayList aa, bool curv)
        {
            deSelect();
            PointColorSet p1 = new PointColorSet(x, y, x1, y1, aa);
            p1.penColor = penC;
            p1.penWidth = penW;
            p1.fillColor = fillC;
            p1.filled = filled;
            p1.Curved = curv;
            p1.owner = this;
            p1.Caption = p1.GetType().Name + (List.Count + 1).ToString();
            List.Add(p1);
            storeDo("I", p1);
            sRec = new SelPoly(p1);
            selEle = p1;
            selEle.Select();
        }

        /// <summary>
        /// Each clamp sets x1 to x + 1 when x1 ≤ x + 1. A width of 2 or more is kept, while smaller
        /// or reversed extents collapse to 1, for example x = 50, x1 = 20 gives x1 = 51. The same
        /// rule appears in the other box-shaped add methods.
        /// </summary>
        public Ele addRect(int x, int y, int x1, int y1, Color penC, Color fillC, float penW, bool filled)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            Rect p1 = new Rect(x, y, x1, y1);
            p1.penColor = penC;
            p1.penWidth = penW;
            p1.fillColor = fillC;
            p1.filled = filled;
            p1.owner = this;
            p1.Caption = p1.GetType().Name + (List.Count + 1).ToString();
            List.Add(p1);
            storeDo("I", p1);
            sRec = new SelRect(p1);
            selEle = p1;
            selEle.Select();
            return p1;
        }

        /// <summary>
        /// src is the element containing the start point and trg the one containing the end point.
        /// Scanning stops once both are found, so each is the last match seen up to that point;
        /// both may be the same element. If either is missing, nothing is added. trg's Parents is
        /// replaced by a list holding only src.
        /// </summary>
        public void addLink(int x, int y, int x1, int y1, Color penC, Color fillC, float penW, bool filled, List<Point> aa, bool curv)
        {
            Ele src = null, trg = null;

            foreach (Ele ele in List)
            {
                if (ele.contains(x, y)) src = ele;
                if (ele.contains(x1, y1)) trg = ele;
                if (src != null && trg != null) break;
            }
            if (src == null || trg == null) return;

            List<PointWr> toList = new List<PointWr>();
            foreach (Point p in aa) toList.Add(new PointWr(p));

            trg.Parents = new ArrayList() { src };
            deSelect();
            ElementLink p1 = new ElementLink(trg, src);
            p1.UserPoints.AddRange(toList);
            p1.penColor = penC;
            p1.penWidth = penW;
            p1.fillColor = fillC;
            p1.filled = filled;
            p1.Curved = curv;
            p1.owner = this;
            p1.Caption = p1.GetType().Name + (List.Count + 1).ToString();
            List.Add(p1);
            storeDo("I", p1);
            sRec = new SelPoly(p1);
            selEle = p1;
            selEle.Select();
        }

        public Ele addArc(int x, int y, int x1, int y1, Color penC, Color fillC, float penW, bool filled)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            Arc a1 = new Arc(x, y, x1, y1);
            a1.penColor = penC;
            a1.penWidth = penW;
            a1.fillColor = fillC;
            a1.filled = filled;
            a1.owner = this;
            a1.Caption = a1.GetType().Name + (List.Count + 1).ToString();
            List.Add(a1);
            storeDo("I", a1);
            sRec = new SelRect(a1);
            selEle = a1;
            selEle.Select();
            return a1;
        }

        /// <summary>
        /// Lines have no clamp, so reversed or zero-length coordinates are kept.
        /// </summary>
        public Linea addLine(int x, int y, int x1, int y1, Color penC, float penW)
        {
            deSelect();
            Linea l1 = new Linea(x, y, x1, y1);
            l1.penColor = penC;
            l1.penWidth = penW;
            l1.owner = this;
            l1.Caption = l1.GetType().Name + (List.Count + 1).ToString();
            List.Add(l1);
            storeDo("I", l1);
            sRec = new SelRect(l1);
            selEle = l1;
            selEle.Select();
            return l1;
        }

        public void addHorLine(int x, int y, int x1, int y1, Color penC, float penW)
        {
            deSelect();
            LineHor l1 = new LineHor(x, y, x1, y1);
            l1.penColor = penC;
            l1.penWidth = penW;
            l1.owner = this;
            l1.Caption = l1.GetType().Name + (List.Count + 1).ToString();
            List.Add(l1);
            storeDo("I", l1);
            sRec = new SelRect(l1);
            selEle = l1;
            selEle.Select();
        }

        public void addVertLine(int x, int y, int x1, int y1, Color penC, float penW)
        {
            deSelect();
            LineVert l1 = new LineVert(x, y, x1, y1);
            l1.penColor = penC;
            l1.penWidth = penW;
            l1.owner = this;
            l1.Caption = l1.GetType().Name + (List.Count + 1).ToString();
            List.Add(l1);
            storeDo("I", l1);
            sRec = new SelRect(l1);
            selEle = l1;
            selEle.Select();
        }


        /// <summary>
        /// Stores the RichTextBox content as RTF; t must not be null.
        /// </summary>
        public void addTextBox(int x, int y, int x1, int y1, RichTextBox t, Color penC, Color fillC, float penW, bool filled)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            BoxTesto b1 = new BoxTesto(x, y, x1, y1);
            b1.penColor = penC;
            b1.penWidth = penW;
            b1.fillColor = fillC;
            b1.filled = filled;
            b1.owner = this;
            b1.Caption = b1.GetType().Name + (List.Count + 1).ToString();
            b1.rtf = t.Rtf;
            List.Add(b1);
            storeDo("I", b1);
            sRec = new SelRect(b1);
            selEle = b1;
            selEle.Select();
        }

        /// <summary>
        /// Takes plain text and SelectionFont. RichTextBox reports SelectionFont as null when the
        /// selection spans several fonts.
        /// </summary>
        public Stext addSimpleTextBox(int x, int y, int x1, int y1, RichTextBox t, Color penC, Color fillC, float penW, bool filled)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            Stext b1 = new Stext(x, y, x1, y1);
            b1.text = t.Text;
            b1.CharFont = t.SelectionFont;
            b1.penColor = penC;
            b1.penWidth = penW;
            b1.fillColor = fillC;
            b1.filled = filled;
            b1.owner = this;
            b1.Caption = b1.GetType().Name + (List.Count + 1).ToString();
            List.Add(b1);
            storeDo("I", b1);
            sRec = new SelRect(b1);
            selEle = b1;
            selEle.Select();
            return b1;
        }


        public void addRRect(int x, int y, int x1, int y1, Color penC, Color fillC, float penW, bool filled)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            RRect r1 = new RRect(x, y, x1, y1);
            r1.penColor = penC;
            r1.penWidth = penW;
            r1.fillColor = fillC;
            r1.filled = filled;
            r1.owner = this;
            r1.Caption = r1.GetType().Name + (List.Count + 1).ToString();
            List.Add(r1);
            storeDo("I", r1);
            sRec = new SelRect(r1);
            selEle = r1;
            selEle.Select();
        }

        /// <summary>
        /// The "I" snapshot is copied before the image is loaded, so it has no image. A file that
        /// cannot be opened as a Bitmap is ignored and the box stays empty.
        /// </summary>
        public void addImgBox(int x, int y, int x1, int y1, string st, Color penC, float penW)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            ImgBox im = new ImgBox(x, y, x1, y1);
            im.penColor = penC;
            im.penWidth = penW;
            im.owner = this;
            im.Caption = im.GetType().Name + (List.Count + 1).ToString();
            List.Add(im);
            storeDo("I", im);
            if (st != null)
            {
                try
                {
                    Bitmap bmp = new Bitmap(st);
                    im.img = bmp;
                }
                catch
                { }
            }
            sRec = new SelRect(im);
            selEle = im;
            selEle.Select();
        }

        public ElectroList addElectroObject(int x, int y, int x1, int y1, List<ScadaVar.MetafileStruct> mfl, string denom, Color penC, float penW)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            ElectroList td = new ElectroList(x, y, x1, y1, mfl, denom);
            td.penColor = penC;
            td.penWidth = penW;
            td.owner = this;
            td.Caption = td.GetType().Name + (List.Count + 1).ToString();
            List.Add(td);
            storeDo("I", td);
            sRec = new SelRect(td);
            selEle = td;
            selEle.Select();
            return td;
        }

        /// <summary>
        /// Loading goes through the owner SchemeControl. The method returns null when there is no
        /// owner or the loader fails, after the selection has already been cleared.
        /// </summary>
        public UserObject addUserObject(int x, int y, int x1, int y1, string fName, Color penC, float penW)
        {
            deSelect();
            if (owner != null)
            {
                UserObject td;
                if ((owner as SchemeControl).UserObjectLoader(fName, out td, false, false, false))
                {
                    td.penColor = penC;
                    td.penWidth = penW;
                    bool tCanResize = td.canResize;
                    eResizeType tResizeType = td.resizeType;
                    // Resizing is temporarily allowed and made non-proportional while PosX and
                    // PosY are set, then the object's own settings are restored. The start bounds
                    // are then recorded from the new position.
                    td.canResize = true;
                    td.resizeType = eResizeType.NoProportionally;
                    td.PosX = x;
                    td.PosY = y;
                    td.resizeType = tResizeType;
                    td.canResize = tCanResize;
                    td.startX = td.getX();
                    td.startY = td.getY();
                    td.startX1 = td.getX1();
                    td.startY1 = td.getY1();
                    td.IamGroup = true;
                    td.owner = this;
                    td.Caption = td.GetType().Name + (List.Count + 1).ToString();
                    List.Add(td);
                    storeDo("I", td);
                    sRec = new SelRect(td);
                    selEle = td;
                    selEle.Select();
                    return td;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike most add methods, this one sets no caption and leaves nothing selected;
        /// addTUObject and addContainer do the same.
        /// </summary>
        public void addTIObject(int x, int y, int x1, int y1, RichTextBox t, Color penC, Color fillC, float penW, bool filled, List<ScadaVar.MetafileStruct> mfl, string denom)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            TIObject me = new TIObject(x, y, x1, y1, mfl, denom);
            me.CharFont = t.SelectionFont;
            me.penColor = penC;
            me.penWidth = penW;
            me.fillColor = fillC;
            me.filled = filled;
            me.owner = this;
            List.Add(me);
            storeDo("I", me);
        }

        /// <summary>
        /// Selected after adding but given no caption; addCircle and addEllipse also skip the
        /// caption.
        /// </summary>
        public void addTSObject(int x, int y, int x1, int y1, List<ScadaVar.MetafileStruct> mfl, string denom, Color penC, float penW)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            TSObject tg = new TSObject(x, y, x1, y1, mfl, denom);
            tg.penColor = penC;
            tg.penWidth = penW;
            tg.owner = this;
            List.Add(tg);
            storeDo("I", tg);
            sRec = new SelRect(tg);
            selEle = tg;
            selEle.Select();
        }

        public void addTUObject(int x, int y, int x1, int y1, RichTextBox t, Color penC, Color fillC, float penW, bool filled, List<ScadaVar.MetafileStruct> mfl, string denom)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            TUObject te = new TUObject(x, y, x1, y1, mfl, denom);
            te.CharFont = t.SelectionFont;
            te.penColor = penC;
            te.penWidth = penW;
            te.fillColor = fillC;
            te.filled = filled;
            te.owner = this;
            List.Add(te);
            storeDo("I", te);
        }

        public Ele addContainer(int x, int y, int x1, int y1)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            SchemeContainer cont = new SchemeContainer(x, y, x1, y1);
            cont.owner = this;
            List.Add(cont);
            storeDo("I", cont);
            return cont;
        }

        public Ele addCircle(int x, int y, int x1, int y1, Color penC, Color fillC, float penW, bool filled)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            Circ c1 = new Circ(x, y, x1, y1);
            c1.penColor = penC;
            c1.penWidth = penW;
            c1.fillColor = fillC;
            c1.filled = filled;
            c1.owner = this;
            List.Add(c1);
            storeDo("I", c1);
            sRec = new SelRect(c1);
            selEle = c1;
            selEle.Select();
            return c1;
        }

        /// <summary>
        /// A point element: only x, y are used for its geometry, and it becomes the selection with
        /// a SelRect.
        /// </summary>
        public Ele addConPoint(int x, int y, Color penC, Color fillC, float penW, bool filled)
        {
            deSelect();
            ConnectPoint c1 = new ConnectPoint(x, y);
            c1.owner = this;
            List.Add(c1);
            storeDo("I", c1);
            sRec = new SelRect(c1);
            selEle = c1;
            selEle.Select();
            return c1;
        }


        public Ele addEllipse(int x, int y, int x1, int y1, Color penC, Color fillC, float penW, bool filled)
        {
            if (!(x1 - 1 > x)) x1 = x + 1;
            if (!(y1 - 1 > y)) y1 = y + 1;
            deSelect();
            Ell e1 = new Ell(x, y, x1, y1);
            e1.penColor = penC;
            e1.penWidth = penW;
            e1.fillColor = fillC;
            e1.filled = filled;
            e1.owner = this;
            List.Add(e1);
            storeDo("I", e1);
            sRec = new SelRect(e1);
            selEle = e1;
            selEle.Select();
            return e1;
        }

        /// <summary>
        /// Area-sorted copy of the elements made by click, cleared by afterLoad and Clear.
        /// </summary>
        List<Ele> sortedBySize = null;

        /// <summary>
        /// Выделяется элекмент с минимальной площадью 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="r"></param>
        /// <param name="active"></param>
        /// <param name="cKeys"></param>
        public void click(int x, int y, RichTextBox r, bool active, Keys cKeys)
        {
            sRec = null;
            selEle = null;
            sortedBySize = ListEle;
            // Comparing e2 against e1 gives descending order; elements of equal area may come in
            // any order.
            sortedBySize.Sort((e1, e2) => (e2.Width * e2.Height).CompareTo(e1.Width * e1.Height));
            foreach (Ele i in sortedBySize)
            {
                if (i.Selected && (cKeys != Keys.Control || i.contains(x, y)))
                {
                    i.Selected = false;
                    i.DeSelect();
                    if (cKeys == Keys.Control)
                    {
                        continue;
                    }
                }
                if (i.contains(x, y))
                {
                    selEle = i;
                }
                // Only with Control can an element still be selected here. It becomes selEle if
                // nothing under the point was found earlier, but a later hit replaces it.
                if (selEle == null && i.Selected) selEle = i;
            }

            if (selEle != null)
            {
                selEle.Selected = true;
                selEle.Select();
                selEle.Select(r);
                // Only PointSet shapes get their handle here; for other shapes sRec stays null
                // until DrawSelected makes a SelRect.
                if (selEle is PointSet) sRec = new SelPoly(selEle);
            }
        }

        /// <summary>
        /// Установка выделения на элементе
        /// </summary>
        /// <param name="el">Элемент</param>
        public void SetSelect(Ele el)
        {
            if (selEle == el) return;
            sRec = null;
            selEle = null;
            foreach (Ele i in List)
            {
                if (i.Selected)
                {
                    i.Selected = false;
                    i.DeSelect();
                }
                if (i == el)
                {
                    selEle = i;
                    continue;
                }
            }
            if (selEle != null)
            {
                selEle.Selected = true;
                selEle.Select();
                if (selEle is PointSet) sRec = new SelPoly(selEle);
                else sRec = new SelRect(selEle);
            }
        }

        /// <summary>
        /// Needs at least two selected PointSet shapes. Their getRealPosPoints lists are joined in
        /// List order, the originals are removed without a "D" entry, and one open polyline is
        /// added with the first shape's style, origin 0,0 and the first shape's x1, y1.
        /// </summary>
        public void mergePolygons()
        {
            bool first = true;
            int minx = 0;
            int miny = 0;
            ArrayList newPv = new ArrayList();
            ArrayList eToRemove = new ArrayList();
            PointSet first_el = null;

            foreach (Ele e1 in List)
            {
                if (e1.Selected & e1 is PointSet)
                {
                    if (first)
                    {
                        first = false;
                        minx = e1.getX();
                        miny = e1.getY();
                        first_el = ((PointSet)e1);
                    }
                    else
                    {
                        if (minx > e1.getX()) minx = e1.getX();
                        if (miny > e1.getY()) miny = e1.getY();
                    }
                    eToRemove.Add(e1);
                    newPv.AddRange(((PointSet)e1).getRealPosPoints());
                }
            }
            if (eToRemove.Count > 1)
            {
                foreach (Ele e1 in eToRemove)
                {
                    List.Remove(e1);
                }
                addPoly(0, 0, first_el.getX1(), first_el.getY1(), first_el.penColor, first_el.fillColor, first_el.penWidth, first_el.filled, newPv, false, false);
            }
        }

        /// <summary>
        /// Element bounds are normalised so reversed coordinates still compare correctly, but the
        /// band is used as given, so startX ≤ endX and startY ≤ endY are expected. Overlap is
        /// inclusive: an element from 10 to 30 against a band from 25 to 60 is selected. selEle
        /// ends as the last overlapping element in List order.
        /// </summary>
        public void multiSelect(int startX, int startY, int endX, int endY, RichTextBox r)
        {
            sRec = null;
            selEle = null;
            foreach (Ele i in List)
            {
                i.Selected = false;
                i.DeSelect();

                int tx0 = i.getX();
                int tx1 = i.getX1();
                int ty0 = i.getY();
                int ty1 = i.getY1();
                int intsc;
                if (tx0 > tx1)
                {
                    intsc = tx0;
                    tx0 = tx1;
                    tx1 = intsc;
                }
                if (ty0 > ty1)
                {
                    intsc = ty0;
                    ty0 = ty1;
                    ty1 = intsc;
                }
                if (tx0 <= endX & tx1 >= startX & ty0 <= endY & ty1 >= startY)
                {
                    selEle = i;
                    i.Selected = true;
                    i.Select();
                    i.Select(r);
                    i.Select(startX, startY, endX, endY);
                    if (selEle is PointSet) sRec = new SelPoly(selEle);
                    else sRec = new SelRect(selEle);
                }
            }
            if (selEle != null)
            {
                if (selEle is PointSet) sRec = new SelPoly(selEle);
                else sRec = new SelRect(selEle);
            }
        }

    }
}
