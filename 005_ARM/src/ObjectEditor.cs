/*
 * Edits a user object built from scheme elements. The left list offers element types read from the
 * local database, the central SchemeControl holds the drawing, and the property grid shows the
 * selection. Picking a list entry sets SchemeControl.Option to that entry's tag, so the next
 * action on the canvas creates that element. OnObjectSelected keeps the menu and toolbar Enabled
 * states in step with the current selection. The object is loaded from, and saved to, either an
 * image row in the database (when idIm is not negative) or a .scObj file. Scripts recorded at load
 * time let UpdateScriptsInDB push changed scripts into saved schemes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.IO;
using ComponentFactory.Krypton.Toolkit;

namespace ARM
{
    public partial class ObjectEditor: KryptonForm
    {
        #region « Объявление переменных »

        /// <summary>
        /// Source of list and menu icons; when it is null, getImgIdx returns -1 and items are shown
        /// without images.
        /// </summary>
        private readonly ImageList imListObj;

        /// <summary>
        /// Database key of the object being edited; -1 means the object is not tied to a database
        /// row, so saving goes through a file dialog.
        /// </summary>
        int idIm = -1;
        /// <summary>
        /// The object whose properties the grid shows when nothing is selected; saveObj refills its
        /// objs from the canvas before writing.
        /// </summary>
        UserObject usrObject = null;

        /// <summary>
        /// Scripts as they were at load time; UpdateScriptsInDB treats an element carrying exactly
        /// one of these values as still holding the old script.
        /// </summary>
        string oldCondition = "";
        string oldObjScript = "";
        string oldOnDblClick = "";

        #endregion
   
        #region « Конструкторы »
        /// <summary>
        /// Новый объект
        /// </summary>
        public ObjectEditor()
        {   
            InitializeComponent();
            // The image list is attached only when the main form exists; CreateMenuItems assigns
            // it again anyway.
            if (MainVar.mainForm != null)
            {
                testListV.LargeImageList = imListObj; 
            }  
            CreateMenuItems();          
            // Starts with an object built from the empty canvas, so the grid and saving have a
            // target before anything is loaded.
            usrObject = schemeControl.CreateUserObject();
            // Sets the alignment split button's face and tag to "left" (tag 0) so its ButtonClick
            // has a remembered choice; it also calls AlignSelected(0) on the current, normally
            // empty, selection.
            btnAlign_Click(btnAlignLeft, new EventArgs());
            // Same for spacing: the button face becomes "horizontal" (tag 0) and MoveSelected(0)
            // is applied to the current selection.
            btnSpacing_Click(btnSpacingHorizontal, new EventArgs());
            schemeControl.CanResize = false;
        }       
        /// <summary>
        /// Загрузка существующего объекта
        /// </summary>
        public ObjectEditor(int _idIm)
        {
            InitializeComponent();          
            if (MainVar.mainForm != null)
            {
                testListV.LargeImageList = imListObj;             
            }
            CreateMenuItems();
            usrObject = schemeControl.CreateUserObject();
            btnAlign_Click(btnAlignLeft, new EventArgs());
            btnSpacing_Click(btnSpacingHorizontal, new EventArgs());
            schemeControl.CanResize = false;
            // Stored before the load so that mnSave_Click later writes back to the same row.
            idIm = _idIm;
            if (idIm >= 0)
            {
                // The object's stored image is written to a fixed temporary file and then loaded
                // from there, because the loader works on file paths.
                string selectSql = "select img from sc_ElementImage where idImage=" + idIm.ToString();
                string dloc = string.Format("{0}\\{1}.{2}", Config.Instance.TmpDir, "tmpobj", "scObj");
                // A return value of 0 is taken as success; any other value leaves the freshly
                // created empty object in place.
                int ret = MainVar.localDM.Blob2Image(dloc, selectSql, false);

                if (ret == 0)
                {
                    // usrObject is passed as out, so it is replaced by whatever the loader
                    // assigns.
                    if (schemeControl.UserObjectLoader(dloc, out usrObject, true, true, true))
                    {
                        /// select
                        schemeControl.Option = "select";
                        // Selecting the whole canvas and then ungrouping splits the loaded object
                        // into its parts so each can be edited; the selection is cleared
                        // afterwards.
                        schemeControl.s.multiSelect(0, 0, schemeControl.Width, schemeControl.Height, null);
                        schemeControl.s.deGroupSelected();
                        schemeControl.s.selEle = null;

                        // Recording the scripts here is what lets UpdateScriptsInDB recognise
                        // elements that still use them.
                        oldCondition = usrObject.OnValueChange;
                        oldObjScript = usrObject.OnObjChange;
                        oldOnDblClick = usrObject.OnDblClick;
                    }
                }
            }
        }
        #endregion

        #region « Вспомогательные функции »

        /// <summary>
        /// Номер рисунка в ImageList
        /// </summary>
        int getImgIdx(string denom) //Обертка ImageList.IndexOfKey(denom)(вдруг переименуем ключи)
        {
            // A missing key also yields -1, so callers handle "no list" and "no such image" the
            // same way.
            if(imListObj != null)
                return imListObj.Images.IndexOfKey(denom);
            return -1;
        }
        #endregion

        /// <summary>
        /// Событие click на панели Elements
        /// </summary>
        private void mnElem_Click(object sender, EventArgs e)
        {
            // The tag of the clicked menu item becomes the canvas drawing mode; a missing tag or
            // sender of another type leaves hint empty, which clears the mode.
            if (schemeControl == null) return;
            string hint = "";
            try
            {                
                ToolStripMenuItem ts = sender as ToolStripMenuItem;
                hint = ts.Tag.ToString();
            }
            catch
            {                
            }
            schemeControl.Option = hint;
        }
        /// <summary>
        /// Событие click на панели ListView
        /// </summary>
        private void mnListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (schemeControl == null) return;
            string hint = "";
            try
            {                
                // SelectedItems[0] throws when nothing is selected; the catch turns that into an
                // empty mode, so clicking empty space or losing the selection resets the tool.
                ListView ls = sender as ListView;
                hint = ls.SelectedItems[0].Tag.ToString();
            }
            catch
            {
            }
            schemeControl.Option = hint;            
        }
        /// <summary>
        /// Создание пункта меню
        /// </summary>
        void CreateOneMenu(string denom, string txt, ListView lvMenu, ToolStripDropDownItem tsmi)
        {            
            // The entry's tag carries the element key from the database row; that key is what
            // becomes schemeControl.Option.
            ListViewItem lvItem = new ListViewItem();
            lvItem.Text = txt;
            lvItem.Tag = denom;
            lvItem.ImageIndex = getImgIdx(denom);
            // The item is added before the image is read, because lvItem.ImageList is reachable
            // only once the item belongs to a ListView.
            lvMenu.Items.Add(lvItem);
            // With tsmi null, as CreateMenuItems passes, only the list entry is made.
            if (tsmi != null)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(txt);
                item.Tag = denom;
                item.Click += mnElem_Click;
                if (lvItem.ImageIndex >= 0)
                    item.Image = lvItem.ImageList.Images[lvItem.ImageIndex];
                tsmi.DropDownItems.Add(item);
            }
        }        
        /// <summary>
        /// Создание меню выбора объектов для мнемосхемы
        /// </summary>
        void CreateMenuItems()
        {
            // Clear removes every item and column, including the two design-time test items.
            testListV.Clear();
            testListV.HideSelection = false;
            testListV.MultiSelect = false;
            testListV.LargeImageList = imListObj;
            // Both events go to one handler so that clicking an already selected item chooses its
            // tool again.
            testListV.SelectedIndexChanged += mnListView_SelectedIndexChanged;
            testListV.Click += mnListView_SelectedIndexChanged;

            // Only rows with ParentRef=1 and idelement below 130 are offered; column 1 is used as
            // the key and column 2 as the caption.
            IDataReader r = MainVar.localDM.Select("select * from sc_ElementMenu where ParentRef=1 and idelement<130");
            while (r.Read())
            {
                CreateOneMenu(r[1].ToString(), r[2].ToString(), testListV, null);  
            }
            r.Close();
        }        
        /// <summary>
        /// Элемент меню не обрабатывается
        /// </summary>
        void MenuNotAccepted(string txt)
        {
            Msg.ShowMessage(this, String.Format("Пункт меню '{0}' не підключено!", txt), "Помилка меню", MessageBoxIcon.Warning);
        }

        #region « Обработчики меню »
        /// <summary>
        /// Основной обработчик меню
        /// </summary>
        public void menu_Click(object sender, EventArgs e)
        {
            // The sender's Tag decides the mode: a menu item or Krypton button with no tag shows a
            // warning and leaves the mode unchanged, while a toolbar button with no tag throws
            // inside the try and clears the mode.
            string hint = string.Empty;
            try
            {                
                if (sender is ToolStripMenuItem)
                {
                    if (((ToolStripMenuItem)sender).Tag == null)
                    {
                        MenuNotAccepted(((ToolStripMenuItem)sender).Text);
                        return;
                    }
                    hint = ((ToolStripMenuItem)sender).Tag.ToString();
                }
                else if (sender is ComponentFactory.Krypton.Toolkit.KryptonButton)
                {
                    if (((KryptonButton)sender).Tag == null)
                    {
                        MenuNotAccepted(((KryptonButton)sender).Text);
                        return;
                    }
                    hint = ((KryptonButton)sender).Tag.ToString();
                }
                else if (sender is ToolStripButton)
                    hint = ((ToolStripButton)sender).Tag.ToString();
            }
            catch
            {
                hint = "";
            }
            schemeControl.Option = hint;
        }
        /// <summary>
        /// Удаление выделенных элементов
        /// </summary>
        private void schemeControl_KeyDown(object sender, KeyEventArgs e)
        {
            // mnDel is enabled only while something is selected (see OnObjectSelected), so Delete
            // on an empty canvas is left to other handlers.
            if (mnDel.Enabled && e.KeyCode == Keys.Delete)
            {
                mnDel_Click(sender, null);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Меню - Удаление выделенных элементов
        /// </summary>
        private void mnDel_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
                schemeControl.rmSelected();
        }
        /// <summary>
        /// Копировать
        /// </summary>
        private void mnCopy_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
            {
                schemeControl.Copy();
                // Paste becomes available right away rather than waiting for the next selection
                // event.
                mnPaste.Enabled = true;
                btPaste.Enabled = true;
            }
        }
        /// <summary>
        /// Reads the undo and redo state from the canvas and copies it to the matching toolbar
        /// buttons, so menu and toolbar stay equal.
        /// </summary>
        void refreshUndoRedo()
        {
            if (schemeControl == null)
            {
                mnRedo.Enabled = false;
                mnUndo.Enabled = false;
            }
            else
            {
                mnRedo.Enabled = schemeControl.RedoEnabled();
                mnUndo.Enabled = schemeControl.UndoEnabled();
            }
            btRedo.Enabled = mnRedo.Enabled;
            btUndo.Enabled = mnUndo.Enabled;
        }
        /// <summary>
        /// Отмена
        /// </summary>
        private void mnUndo_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
            {
                schemeControl.Undo();
                refreshUndoRedo();
            }
        }
        /// <summary>
        /// Повтор
        /// </summary>
        private void mnRedo_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
            {
                schemeControl.Redo();
                refreshUndoRedo();
            }
        }
        /// <summary>
        /// Вставка
        /// </summary>
        private void mnPaste_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
            {
                schemeControl.Paste();
            }
        }
        /// <summary>
        /// Клонирование выделенного
        /// </summary>
        private void mnDublicate_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
                schemeControl.cpSelected();
        }
        /// <summary>
        /// Групировка выделенного
        /// </summary>
        private void mnGroup_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
                schemeControl.groupSelected();
        }
        /// <summary>
        /// Разгрупирование выделенного
        /// </summary>
        private void mnDelGroup_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
                schemeControl.deGroupSelected();
        }
        /// <summary>
        /// Поднять
        /// </summary>
        private void mnBringToFront_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
                schemeControl.primoPiano();
        }
        /// <summary>
        /// Опустить
        /// </summary>
        private void mnSendToBack_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
                schemeControl.secondoPiano();
        }
        /// <summary>
        /// Rotate right
        /// </summary>
        private void mnRotateRight_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
                schemeControl.RotateSelected90(true);
        }
        /// <summary>
        /// Rotate left
        /// </summary>
        private void mnRotateLeft_Click(object sender, EventArgs e)
        {
            if (schemeControl != null)
                schemeControl.RotateSelected90(false);
        }
        /// <summary>
        /// Объект выделен - заполнение данными
        /// </summary>
        private void OnObjectSelected(object sender, PropertyEventArgs e)
        {
            // An empty selection shows the user object itself in the grid, giving access to its
            // own properties and scripts.
            if (e.ele.Length == 0)
                propertyGrid.SelectedObject = usrObject;
            else
                propertyGrid.SelectedObjects = e.ele;
            mnRedo.Enabled = e.Redoable;
            btRedo.Enabled = mnRedo.Enabled;

            mnUndo.Enabled = e.Undoable;
            btUndo.Enabled = mnUndo.Enabled;

            // Every action that needs a selection is switched on or off together; grouping alone
            // requires at least two elements, so a single element enables ungroup but not group.
            if (e.ele.Length != 0)
            {
                mnBringToFront.Enabled = true;
                mnSendToBack.Enabled = true;
                mnDel.Enabled = true;
                mnCopy.Enabled = true;
                mnDublicate.Enabled = true;
                mnDelGroup.Enabled = true;
            }
            else
            {
                mnBringToFront.Enabled = false;
                mnSendToBack.Enabled = false;
                mnDel.Enabled = false;
                mnCopy.Enabled = false;
                mnDublicate.Enabled = false;
                mnDelGroup.Enabled = false;

            }
            mnGroup.Enabled = e.ele.Length > 1;
            btBringToFront.Enabled = mnBringToFront.Enabled;
            btSendToBack.Enabled = mnSendToBack.Enabled;
            btDel.Enabled = mnDel.Enabled;
            btCopy.Enabled = mnCopy.Enabled;
            btDublicate.Enabled = mnDublicate.Enabled;
            btGroup.Enabled = mnGroup.Enabled;
            btDelGroup.Enabled = mnDelGroup.Enabled;
            // Align, spacing and rotate follow the same "anything selected" state through
            // btBringToFront and mnBringToFront.
            btnAlign.Enabled = btBringToFront.Enabled;
            btnSpacing.Enabled = btBringToFront.Enabled;
            btnRotateLeft.Enabled = mnBringToFront.Enabled;
            btnRotateRight.Enabled = mnBringToFront.Enabled;
            mnRotateLeft.Enabled = btnRotateLeft.Enabled;
            mnRotateRight.Enabled = btnRotateRight.Enabled;
            // Paste depends on the shared Shapes.CopyList, not on this window, so content copied
            // elsewhere can also be pasted here.
            mnPaste.Enabled = Shapes.CopyList != null && Shapes.CopyList.Count > 0;
            btPaste.Enabled = mnPaste.Enabled;
            // Cut is always off; its menu item and button are also hidden in the designer.
            mnCut.Enabled = false;
            btCut.Enabled = mnCut.Enabled;
        }

        #endregion

        /// <summary>
        /// Обновление скриптов у элементов в схемах
        /// </summary>
        bool UpdateScriptsInDB()
        {
            // Each saved scheme is loaded into its own SchemeControl, so the canvas being edited
            // is not touched; a null reader skips the whole update.
            IDataReader r = MainVar.localDM.SelectNE("select idscheme,schemename from t_scheme where schemedenom='SCHEME'");
            if (r != null)
            {
                while (r.Read())
                {
                    SchemeControl schcCtrl = new SchemeControl(); 
                    SchemeDescr sDescr;
                    sDescr.shPath = r[0].ToString();
                    sDescr.shName = r[1].ToString();
                    sDescr.shType = 1;
                    // Marks whether this scheme changed, so only schemes with a replaced script
                    // are saved again.
                    bool ch = false;
                    if (schcCtrl.LoaderFromBd(sDescr))
                    {
                        foreach (Ele el in schcCtrl.s.List)
                        {
                            if (el is UserObject)
                            {
                                // A script is replaced only when the element still holds the old
                                // text, that text was not empty and the new one differs. Example:
                                // old "A" and new "B" turn an element holding "A" into "B", leave
                                // one holding "C" as is, and do nothing when the old text was "".
                                if (oldCondition == el.OnValueChange && oldCondition != "" && oldCondition != usrObject.OnValueChange)
                                {
                                    ch = true;
                                    el.OnValueChange = usrObject.OnValueChange;
                                }
                                // OnObjChange is read through a UserObject cast, while
                                // OnValueChange and OnDblClick are read directly through Ele.
                                if (oldObjScript == ((UserObject)el).OnObjChange && oldObjScript != "" && oldObjScript != usrObject.OnObjChange)
                                {
                                    ch = true;
                                    ((UserObject)el).OnObjChange = usrObject.OnObjChange;
                                }
                                if (oldOnDblClick == el.OnDblClick && oldOnDblClick != "" && oldOnDblClick != usrObject.OnDblClick)
                                {
                                    ch = true;
                                    el.OnDblClick = usrObject.OnDblClick;
                                }
                            }
                        }
                        if (ch)
                            schcCtrl.SaverFast(r[1].ToString(), false);
                    }
                }
                r.Close();
            }
            // Returns false on every path, so the result says nothing about whether any scheme was
            // updated.
            return false;
        }
        bool saveObj(string fn)
        {
            try
            {
                // Selects the object and ungroups it, then selects the whole canvas, so that
                // CreateUserObject collects every element currently drawn.
                schemeControl.Option = "select";     
                schemeControl.s.selEle = usrObject;
                schemeControl.s.deGroupSelected();
                schemeControl.s.multiSelect(0, 0, schemeControl.Width, schemeControl.Height, null);

                schemeControl.s.deGroupSelected();
                schemeControl.s.multiSelect(0, 0, schemeControl.Width, schemeControl.Height, null);
                UserObject uo = schemeControl.CreateUserObject();
                if (uo != null)
                {
                    // Only the element list is moved into the existing object, so its scripts and
                    // other properties are kept in the file.
                    usrObject.objs = uo.objs;
                    if (schemeControl.UserObjectSaver(fn, usrObject))
                    {
                        // After saving, the elements are selected and ungrouped again so editing
                        // can go on as before.
                        schemeControl.s.multiSelect(0, 0, schemeControl.Width, schemeControl.Height, null);
                        schemeControl.s.deGroupSelected();
                        schemeControl.redraw(true);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while gathering or writing is shown to the user, and the method
                // then returns false.
                Msg.ShowMessage(this, ex.Message, "Помилка збереження", MessageBoxIcon.Error);
            }

            return false;
        }
        private void mnSave_Click(object sender, EventArgs e)
        {
            // A database-backed object goes through a second temporary file; the row is updated
            // only when that file was written successfully.
            if(idIm >= 0)
            {
                string dloc = string.Format("{0}\\{1}.{2}", Config.Instance.TmpDir, "tmpobj2", "scObj");
                /// save object to scObj file
                /// Запись в БД
                if (saveObj(dloc))
                {
                    string updateSql = "update sc_ElementImage set img={0} where idImage=" + idIm.ToString();
                    MainVar.localDM.Img2Blob(dloc, updateSql);
                }
            }
            else
            {
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    dlg.InitialDirectory = Config.Instance.LastObjDir;
                    dlg.DefaultExt = ".scObj";
                    dlg.Title = "Зберегти scObj";
                    dlg.Filter = "файл об'єктів (*.scObj)|*.scObj|Усі файли (*.*)|*.*";
                    // LastObjDir is updated after any confirmed dialog, even if saveObj reports a
                    // failure.
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        /// save object to scObj file
                        saveObj(dlg.FileName);                    
                        Config.Instance.LastObjDir = System.IO.Path.GetDirectoryName(dlg.FileName);
                    }
                }
            }
        }

        private void mnOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.InitialDirectory = Config.Instance.LastObjDir;
                dlg.DefaultExt = ".scObj";
                dlg.Title = "Відкрити scObj";
                dlg.Filter = "файли об'єктів (*.scObj)|*.scObj|Усі файли (*.*)|*.*";

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    UserObject loadedObject;
                    // A local out variable is used, so a failed load keeps the current usrObject.
                    if (schemeControl.UserObjectLoader(dlg.FileName, out loadedObject, true, true, true))
                    {                        
                        usrObject = loadedObject;
                        /// select
                        schemeControl.Option = "select";
                        schemeControl.s.multiSelect(0, 0, schemeControl.Width, schemeControl.Height, null);
                        schemeControl.s.deGroupSelected();
                        schemeControl.s.selEle = null;
                        schemeControl.redraw(true);
                    }
                    // The last directory is remembered even when loading fails.
                    Config.Instance.LastObjDir = System.IO.Path.GetDirectoryName(dlg.FileName);
                }
            }
        }       

        #region « Обработчики сервисных событий »
        private void timSlider_Tick(object sender, EventArgs e)
        {
            // Stops the timer, so each Tick applies the zoom once.
            timSlider.Enabled = false;
            if(schemeControl != null)
            {
                // Maps the slider value to a scale factor: 5 gives 1 + 5/10 = 1.5, 0 gives 1, and
                // -5 gives 1/(1 + 0.5) ≈ 0.667, so a positive step enlarges and the negative step
                // of the same size shrinks by the reciprocal.
                if (slZoom.Value >= 0)
                    schemeControl.Zoom = 1f + ((float)slZoom.Value / 10.0f);
                else
                    schemeControl.Zoom = 1.0f / (1.0f - ((float)slZoom.Value / 10.0f)); 
            }
        }
        /// <summary>
        /// Отключить сетку
        /// </summary>
        private void mnGridOff_Click(object sender, EventArgs e)
        {
            // A grid size of 0 means no grid.
            if (schemeControl != null)
                schemeControl.gridSize = 0;
        }
        /// <summary>
        /// Применить сетку
        /// </summary>
        private void mnGrid_Click(object sender, EventArgs e)
        {
            // The grid step is taken from the menu caption, so each size item (3, 5, 8, 10, 12,
            // 15, 20) needs digits only as its text.
            if (schemeControl != null)
                schemeControl.gridSize = Int32.Parse(((ToolStripMenuItem)sender).Text);
        }
        private void edGrid_TextChanged(object sender, EventArgs e)
        {
            if (schemeControl != null)
            {
                // Any character that is not a digit cancels the change, leaving the last valid
                // size; with MaxLength 4 the largest value is 9999, which fits Int16.
                if (edGrid.Text != "")
                {
                    string t = edGrid.Text;
                    for (Int32 i = 0; i < t.Length; i++)
                    {
                        char n = t[i];
                        if (!Char.IsNumber(n)) return;
                    }
                    schemeControl.gridSize = Convert.ToInt16(edGrid.Text);
                    // Repaints right away so the new grid shows while typing.
                    schemeControl.Refresh();
                }
            }
        }

        private void btnAlign_Click(object sender, EventArgs e)
        {
            // Both the drop-down items and the split button's own ButtonClick arrive here. When
            // the split button is the sender, it copies its own text, image and tag, so a click on
            // the button face repeats the last chosen alignment.
            ToolStripDropDownItem it = sender as ToolStripDropDownItem;
            if (it == null)
                return;
            btnAlign.Text = it.Text;
            btnAlign.Image = it.Image;
            btnAlign.Tag = it.Tag;
            // Tags 0 to 5 stand for left, center, right, top, middle and bottom, in the
            // drop-down's order.
            if (schemeControl != null && it.Tag != null)
                schemeControl.AlignSelected(Int32.Parse(it.Tag.ToString()));
        }

        private void btnSpacing_Click(object sender, EventArgs e)
        {
            ToolStripDropDownItem it = sender as ToolStripDropDownItem;
            if (it == null)
                return;
            btnSpacing.Text = it.Text;
            btnSpacing.Image = it.Image;
            btnSpacing.Tag = it.Tag;
            // Tag 0 spaces the selection horizontally and tag 1 vertically.
            if (schemeControl != null && it.Tag != null)
                schemeControl.MoveSelected(Int32.Parse(it.Tag.ToString()));
        }

        private void btTestScheme_Click(object sender, EventArgs e)
        {
            // Toggles test mode; the object's script runs only when the mode is switched on, and
            // the canvas is redrawn in both cases.
            btTestScheme.Checked = !btTestScheme.Checked;

            if (btTestScheme.Checked)
            {
                usrObject.execObjScriptIfNeed();
            }
            schemeControl.redraw(true);
        }
        #endregion

        #region « Initializes Form's elements »

        /// <summary>
        /// Загрузка формы
        /// </summary>
        private void ObjectEditor_Load(object sender, EventArgs e)
        {
            // The stored position is used only if its corner lies inside the primary screen, so a
            // window saved on a monitor that is no longer present does not open out of view.
            if (Config.Instance.oPoint.X >= 0 && Config.Instance.oPoint.Y >= 0 &&
                 Config.Instance.oPoint.X < Screen.PrimaryScreen.Bounds.Width &&
                 Config.Instance.oPoint.Y < Screen.PrimaryScreen.Bounds.Height)
                Location = Config.Instance.oPoint;
            // The stored size is used only above 150×100, so a size that is too small or never set
            // keeps the designer size.
            if (Config.Instance.oSize.Height > 100 && Config.Instance.oSize.Width > 150)
                Size = Config.Instance.oSize;
        }
        /// <summary>
        /// Position and size are stored on close for ObjectEditor_Load to restore.
        /// </summary>
        private void ObjectEditor_FormClosed(object sender, FormClosedEventArgs e)
        {
            Config.Instance.oPoint = Location;
            Config.Instance.oSize = Size;
        }
        private void ObjectEditor_Shown(object sender, EventArgs e)
        {
            // Redrawn once the window is visible, so the canvas reflects its final size and the
            // loaded content.
            schemeControl.redraw(true);
        }
        #endregion
    }
}
