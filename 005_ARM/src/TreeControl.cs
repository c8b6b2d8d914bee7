/*
 * Hosts a multi-select tree view with a collapsible filter panel and a splitter, and fills the
 * tree by copying its settings into one shared LoadTreeParams object and passing that object to a
 * loader chosen by Type. Branches are loaded lazily on expand, and the integer ids of nodes whose
 * children are already loaded are kept in ExpandedSet so each one is read only once until a full
 * reload resets the set. Selection changes in the inner tree are raised again as this control's
 * AfterSelect event, and the AfterSelectOff flag holds that event back during loads, collapses and
 * its own dispatch. While filter mode is on, loading is blocked until FilterNodes or the sort
 * button turns it off. Drag and drop moves a node under a new parent and writes the new parent id
 * to a database table. The checkbox types handle feeder or node selection, with one checked node
 * in single-select mode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using ARM.Tree;
using BelleTor;
using ARM.Common;

namespace ARM
{
    public partial class TreeControl : UserControl
    {
        
        /// <summary>
        /// Shared by every load; LoadTree overwrites most fields on each call, so flags such as
        /// sortChanged and readAllSubNodes must be set just before the call and reset right after
        /// it.
        /// </summary>
        public LoadTreeParams Param = new LoadTreeParams();//Общие парарметры загрузки дерева
        /// <summary>
        /// Ids of nodes whose children were already loaded. LoadTree resets it to just the root id
        /// 0 on a full or root reload, and WasExpanded empties it once it holds more than 2000
        /// entries.
        /// </summary>
        private HashSet<int> ExpandedSet = new HashSet<int>();//Развернутые узлы
        private bool _useMultiSelect = false;
        /// <summary>
        /// Обобщенный контроллер схем
        /// </summary>
        public DM TreeDM
        {
            get
            {
                return Param.dm;
            }
            set
            {
                Param.dm = value;
            }
        }
        
        /// <summary>
        /// Очиска запомненных раскрытых папок
        /// </summary>
        public void ClearExpandedList()
        {
            // After this, WasExpanded reports every node as new again, so the next expand of any
            // node loads its children once more.
            ExpandedSet.Clear();
        }

        /// <summary>
        /// Created in the constructor; while it is null, NodeHintText returns "" and ignores any
        /// value it is given.
        /// </summary>
        private ToolTip _hint;
        /// <summary>
        /// Текст всплывающей подсказки
        /// </summary>
        public string NodeHintText
        {
            get 
            {
                if (_hint == null) return "";
                else
                     return _hint.GetToolTip(this);
            }
            set 
            {
                if (_hint == null) return;
                // The popup is shown only when the new text differs from the tooltip text
                // registered for this control, and it stays for 20000 ms, which is 20 seconds.
                if (_hint.GetToolTip(this) != value)
                {
                    // Cursor.Position is in screen coordinates; it is turned into this control's
                    // client coordinates because Show places the hint relative to this control.
                    Point Location = this.PointToClient(Cursor.Position);
                    _hint.Show(value, this, Location, 20000);
                }//if
                   
            }
        }//NodeHintText

        /// <summary>
        /// Конструктор
        /// </summary>
        public TreeControl()
        {
			// Must come first, because the UseMultiSelect and ShowFilter setters below work on
			// tree, pFilter and split.
			InitializeComponent();
            UseMultiSelect = false;
			// At this point the Old* fields and sortBtn are still null, so the setter only changes
			// pFilter and split visibility and the pFilter.Tree link.
			ShowFilter = MainVar.UseFilterTree;//Устанавливаем вид панели
            _hint = new ToolTip();//Создаем подсказку
		}

		/// <summary>
		/// Ссылка на дерево схем
		/// </summary>
		public MWTreeView SchemeTree
		{
			get
			{
				return tree;
			}
		}

		/// <summary>
		/// Ссылка на дерево схем для обеспечения связи с LowLight.dll
		/// </summary>
		public MWTreeView MWSchemeTree
		{
			// Returns the same tree instance as SchemeTree.
			get
			{
				return tree;
			}
		}
        //Использование множественного выбора в дереве
        public bool UseMultiSelect
        {
            get 
            {
                return _useMultiSelect;
            }
            set
            {
                _useMultiSelect = value;
                // The Multi mode is used when the flag is on; otherwise the mode is Classic, which
                // is also the designer's setting.
                if (_useMultiSelect)
                    tree.MultiSelect = TreeViewMultiSelect.Multi;
                else tree.MultiSelect = TreeViewMultiSelect.Classic;
            }
        }

        public bool ShowFilter
        {
            get 
            {
                return pFilter.Visible;
            }
            set
            {
                // Every assignment collapses the filter panel and sets its height back to 24,
                // whatever the value, so an expanded filter is closed each time.
                pFilter.Visible = value;
                split.Visible = value;
                pFilter.Collapsed = true;
                pFilter.Height = 24;
                if (value)
                {
                    // Links the filter panel to this control while it is shown; the link is
                    // cleared in the hide branch.
                    pFilter.Tree = this;
                    if (!MainVar.UseOldTreeFinder)
                    {
                        if (OldFinderPanel != null)
                            OldFinderPanel.Visible = false;
                        if (OldTreeFinder != null)
                            OldTreeFinder.Visible = false;
                    }
                    // When an old sort button exists, it is hidden and the old finder is widened
                    // to the full panel width, taking the space the button used; the new sort
                    // button is shown in its place.
                    if (OldSortBtn != null)
                    {
                        OldSortBtn.Visible = false;
                        if (OldTreeFinder != null && OldFinderPanel != null)
                            OldTreeFinder.Width = OldFinderPanel.Width;
                        if (sortBtn != null)
                            sortBtn.Visible = true;
                    }
                }
                else
                {
                    pFilter.Tree = null;
                    // The old finder comes back only when the old finder is enabled and the speed
                    // tree is off.
                    if (MainVar.UseOldTreeFinder && !MainVar.UseSpeedTree)
                    {
                        if (OldFinderPanel != null)
                            OldFinderPanel.Visible = true;
                        if (OldTreeFinder != null)
                            OldTreeFinder.Visible = true;
                        if (OldSortBtn != null)
                        {
                            if (OldTreeFinder != null && OldFinderPanel != null)
                                OldTreeFinder.Width = OldFinderPanel.Width - OldSortBtn.Width - 2;
                            OldSortBtn.Visible = true;
                            if (sortBtn != null)
                                sortBtn.Visible = false;
                        }
                    }
                }
            }
        }//ShowFilter

        public ParamFilter FilterControl
        {
            get
            {
                return pFilter;
            }
        }//FilterControl

        /// <summary>
        /// Assigning the same button does nothing, and null hides the filter's sort button. The
        /// click is wired only when the button is the filter panel's own sortButton.
        /// </summary>
        public SortButton sortBtn
        {
            get 
            {
                return _sortBtn;
            }
            set
            {
                if (_sortBtn == value) return;
                _sortBtn = value;
                if (value == null)
                {
                    pFilter.ShowSortButton = false;
                }
                else
                {
                    if (_sortBtn == pFilter.sortButton)
                    {
                        // Removing before adding keeps a single subscription even when the
                        // filter's button is assigned again after being replaced.
                        pFilter.SortButtonClick -= new EventHandler(sortBtn_BtnSortClickEvent);
                        pFilter.SortButtonClick += new EventHandler(sortBtn_BtnSortClickEvent);
                        pFilter.ShowSortButton = true;
                    }
                }
            }//set
        }//sortBtn

        /// <summary>
        /// Старая панель поиска с Фильтром
        /// </summary>
        public Control OldFinderPanel = null;

        /// <summary>
        /// Старый поиск по дереву
        /// </summary>
        public TreeFinder OldTreeFinder = null;

        /// <summary>
        /// Ссылка на кнопку переключения типа сортировки
        /// </summary>
        public SortButton OldSortBtn = null;
        /// <summary>
        /// Backing field; if it is still null on Load, TreeControl_Load fills it from the filter
        /// panel.
        /// </summary>
        private SortButton _sortBtn = null;

        /// <summary>
        /// Set by tree_NodeMouseClick to true after a right click and to false after any other
        /// button; it keeps that value until the next node click.
        /// </summary>
        private bool _mouseRightButtonPressed = false;//Нажата правая кнопка мыши

        public bool MouseRightButtonPressed
        {
            get
            {
                return _mouseRightButtonPressed;
            }
        }//MouseRightButtonPressed

        /// <summary>
        /// Set by tree_AfterCheck to the node the user just checked. The cast uses as, so this is
        /// null when that node is not a ConfTreeNode.
        /// </summary>
        public ConfTreeNode LastCheckedNode = null;//Последний отмеченный узел

        private bool allowNodeDragDrop = false;//Разрешено перемещение узлов в дереве
        public bool AllowNodeDragDrop
        {
            get 
            {
                return allowNodeDragDrop;
            }
            set
            {
                // Handlers are attached or detached only when the value really changes, so each
                // drag handler is subscribed at most once. AllowDrop on the tree follows the same
                // flag.
                if (allowNodeDragDrop != value)
                {
                    if (value)
                    {
                        SchemeTree.DragDrop += new DragEventHandler(tree_DragDrop);
                        SchemeTree.DragOver += new DragEventHandler(tree_DragOver);
                        SchemeTree.ItemDrag += new ItemDragEventHandler(tree_ItemDrag);
                    }
                    else
                    {
                        SchemeTree.DragDrop -= new DragEventHandler(tree_DragDrop);
                        SchemeTree.DragOver -= new DragEventHandler(tree_DragOver);
                        SchemeTree.ItemDrag -= new ItemDragEventHandler(tree_ItemDrag);
                    }
                    allowNodeDragDrop = value;
                    SchemeTree.AllowDrop = value;
                }//if (allowNodeDragDrop != value)
            }
        }//AllowNodeDragDrop

        /// <summary>
        /// While true, tree_AfterSelect does not raise AfterSelect. It is set during LoadTree, lazy
        /// expansion, the gap between BeforeCollapse and AfterCollapse, and the AfterSelect
        /// dispatch itself.
        /// </summary>
        public bool AfterSelectOff = false;//Отключить срабатывание SchemeTree_AfterSelect
        
        public enum eSelectType    
        {
                   None      = -1,
                   Uzels     = 0,
                   Fiders    = 1
        }//eSelectType

        private eSelectType selectType = eSelectType.None;

        /// <summary>
        /// Выбор разрешен только для Узлов или Фидеров, None - характерно для дерева ШФ
        /// </summary>
        public eSelectType SelectType
        {
            get 
            {
                return selectType;
            }
            set
            {
                selectType = value;
            }
        }//SelectType

        /// <summary>
        /// Assigning a new value first turns filter mode off, because LoadTree returns at once
        /// while that mode is on. It then reloads: an empty list loads with FindNode "-1" and no
        /// filter, and a non-empty list does a full reload from "0" with the filter, which turns
        /// filter mode on again.
        /// </summary>
        private string _filterNodes = null;
        /// <summary>
        /// Список идентификаторов узлов для фильтрации дерева, при установке дерево перезагружается
        /// </summary>
        public string FilterNodes
        {
            get
            {
                return _filterNodes;
            }
            set
            {
                if (_filterNodes == value) return;
                _filterNodes = value;
                OnFilterMode = false;
                LoadTree(string.IsNullOrEmpty(_filterNodes) ? "-1" : "0", !string.IsNullOrEmpty(_filterNodes), _filterNodes);
            }
        }//FilterNodes

        /// <summary>
        /// While true, both LoadTree overloads and the lazy loading in tree_BeforeExpand do
        /// nothing. It is cleared only by FilterNodes, a sort click or a direct assignment.
        /// </summary>
        private bool _onFilterMode = false;
        /// <summary>
        /// Дерево загружено в режиме фильтрации
        /// </summary>
        public bool OnFilterMode
        {
            get
            {
                return _onFilterMode;
            }
            set
            {
                if (_onFilterMode != value)
                {
                    _onFilterMode = value;
                    // Raised only on a real change, with null sender and args.
                    OnFilterModeChanged(null, null);
                }
            }
        }//OnFilterMode

        public enum eTreeType
        { 
            None = -1,
            ConfTree, 
            ReqPoint, 
            FiderSelect, 
            NodeSelect,
            ARMTree
        }//eTreeType

        private eTreeType type = eTreeType.ConfTree;

                
        /// <summary>
        /// Задаем тип загружаемого дерева
        /// а также задаются свойства для дерева (CheckBoxes)
        /// </summary>
        public TreeControl.eTreeType Type
        {
             get 
             {
                 return type;
             }
             set
             {
                 // Checkboxes appear only for FiderSelect and NodeSelect, which are the only types
                 // tree_AfterCheck acts on.
                 tree.CheckBoxes = ((value == eTreeType.FiderSelect)||(value == eTreeType.NodeSelect));
                 type = value;
             }
        }//Type

        /// <summary>
        /// Текущий отмеченный в дереве SchemeTree элемент схемы, установка свойства
        /// приводит к срабатыванию установленного элемента дерева, что приводит к возникновению
        /// события AfterSelect после переклключения элемента в каждом Проекте перегружается метод предок
        /// - описывается поведение при переключении
        /// </summary>
        public TreeNode SelectedNode
        {
            get
            {
                // Prefers the multi-select tree's SelNode and falls back to the standard
                // SelectedNode. The setter writes only SelectedNode, so a read after a write can
                // return a different node.
                if (tree.SelNode != null)
                    return tree.SelNode;
                else
                    return tree.SelectedNode;
            }
            set
            {
                tree.SelectedNode = value;
            }
        }

        /// <summary>
        /// Текущий выбранный узел, возвращает null если свойство не определено.
        /// </summary>
        public TreeNode SelNode
        {
            get
            {
                if (SchemeTree != null)
                {
                    MWTreeView t = SchemeTree;
                    return t.SelNode;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Выделенные в дереве узлы.
        /// </summary>
        public Hashtable SelNodes
        {
            get
            {
                if (SchemeTree != null)
                {
                    MWTreeView t = SchemeTree;
                    return t.SelNodes;
                }
                else
                    return null;
            }
        }//SelNodes


        /// <summary>
        /// Отменяет действие SelectNode.
        /// </summary>
        /// <param name="node">Узел для отмены.</param>
        public void LowlightNode(TreeNode node)
        {
            if (SchemeTree != null)
            {
                MWTreeView t = SchemeTree;
                t.LowlightNode(node);
            }
        }//LowlightNode


        /// <summary>
        /// Очищает выделенные узлы дерева.
        /// </summary>
        public void ClearSelNodes()
        {
            if (SchemeTree != null)
            {
                MWTreeView t = SchemeTree;
                t.ClearSelNodes();
            }
        }//ClearSelNodes


        /// <summary>
        /// Меняет выделение либо невыделяет данный узел.
        /// </summary>
        /// <param name="node">Добавляемый/убираемый узел.</param>
        /// <param name="sel">true - добавить, false - убрать.</param>
        /// <returns></returns>
        public bool SelectNode(TreeNode node, bool sel)
        {
            if (SchemeTree != null)
            {
                MWTreeView t = SchemeTree;
                return t.SelectNode(node, sel);
            }
            else
                return false;
        }//SelectNode


        /// <summary>
        /// Дерево узлов.
        /// </summary>
        public TreeNodeCollection Nodes
        {
            get
            {
                return SchemeTree.Nodes;
            }
        }//Nodes

       /// <summary>
        /// Событие выбора из дерева
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [Description("When node selected")]
        public event EventHandler AfterSelect;

        /// <summary>
        /// Выбор новой схемы в дереве
        /// </summary>
        protected void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            // Raised with this control as sender; LoadTree raises it with null args, so
            // subscribers must accept a null e.
            if (AfterSelect != null)
                AfterSelect(this, e);
        }

        /// <summary>
        /// Событие смены режима фильтрации
        /// </summary>
        [Browsable(true)]
        [Category("Action")]
        [Description("When filter mode changed")]
        public event EventHandler FilterModeChanged;

        /// <summary>
        /// Вызов события смены режима фильтрации
        /// </summary>
        protected void OnFilterModeChanged(object sender, TreeViewEventArgs e)
        {
            // Raised by the OnFilterMode setter with null args whenever the mode really changes.
            if (FilterModeChanged != null)
                FilterModeChanged(this, e);
        }

        /// <summary>
        /// sortChanged is set so that LoadTree("0") keeps ExpandedSet, since its reset needs
        /// !sortChanged. Filter mode is cleared first so the reload is not skipped.
        /// </summary>
        private void sortBtn_BtnSortClickEvent(object sender, EventArgs e)
        {
            Param.sortChanged = true;
            OnFilterMode = false;
            LoadTree("0");
            Param.sortChanged = false;
        }


        #region TreeEvents
        private void tree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // A right click selects the clicked node only when a popup menu is set in Param.pMenu,
            // so that menu works on that node.
            if (e.Button == MouseButtons.Right)
            {
                _mouseRightButtonPressed = true;
                if (Param.pMenu != null)
                {
                    tree.SelectedNode = e.Node; //По правой кнопке также выделяем узел
                }
            }
            else
                 _mouseRightButtonPressed = false;
        }//tree_NodeMouseClick



        private void tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Set even when the event is held back, so callers can see selection changes made
            // during loads; nothing here sets it back to false.
            SelectedChange = true;

            if (AfterSelectOff) return;
            
            try
            {
                // A subscriber that changes the selection sends tree_AfterSelect back in, where it
                // returns early because of this flag.
                AfterSelectOff = true;
                OnAfterSelect(sender, e);

            }
            finally
            {
                AfterSelectOff = false;
                // Restores the cursor after each dispatch, including any wait cursor left from a
                // load.
                Cursor = Cursors.Default;
                SelectedChange = true;
            }
        }//tree_AfterSelect
        #endregion

        /// <summary>
        /// Запрос следующей сортировки точки учета
        /// </summary>
        private TreeSortOrder nextParamSort
        {
            get 
            {
                // Every read flips the order, so loads without any sort button alternate: with the
                // initial Alphabet, the first read gives ParameterValue, the second Alphabet, and
                // so on.
                _paramSort = (_paramSort == TreeSortOrder.Alphabet) ? TreeSortOrder.ParameterValue : TreeSortOrder.Alphabet;
                return _paramSort;
            }//get
        }//nextParamSort

        private TreeSortOrder _paramSort = TreeSortOrder.Alphabet;

        /// <summary>
        /// Перезагрузка всего дерева по умолчанию (без использования фильтра
        /// расчитаного на данный момент времени) со спецификацией перестроения
        /// загружемого дерева.
        /// FindNode - Если FindNode != пустой строки то после перезагрузки дерева элемент с данным именем 
        /// отмечается как выбранный соответственно сработает событие AfterSelect если узел изменился.
        /// filterNodes - список идентификаторов тоже, что FilterNodes
        /// fullRefresh = true - После загрузки дерева элемент с идентификатором FindNode становится выбранным,
        /// соответственно срабатывает событие AfterSelect если выбранный узел поменяется, в противном случае
        /// когда FindNode == пустой строке выбирается первоначальный узел в дереве.
        /// использовать для полной  загрузки дерева по динамическим параметрам (например фильтрации)
        /// параметр filterNodes может быть не определен null значением, в этом случае фильтр в DM не изменяется
        /// </summary>
        public void LoadTree(string FindNode, bool fullRefresh = false, string filterNodes = null)
        {
            // A tree loaded in filter mode is kept as it is; this return comes before OnFilterMode
            // is touched, so the mode can only be left from outside.
            if (OnFilterMode)
                return;

            // A non-empty filter turns filter mode on and raises FilterModeChanged before loading;
            // after that, further loads are blocked.
            OnFilterMode = !string.IsNullOrEmpty(filterNodes);
            // Holds back AfterSelect for selection changes the loader makes; the finally turns it
            // off again.
            AfterSelectOff = true;

            try
            {
                Param.treeView = tree;
                Param.ilTree = MainVar.ilConfTree;
                Param.dm = TreeDM;
                // The order is taken from the assigned sortBtn first, then from OldSortBtn, and
                // otherwise from the alternating internal order.
                if (sortBtn == null)
                {
                    if (OldSortBtn == null)
                       Param.sort = nextParamSort;
                    else
                        Param.sort = OldSortBtn.SortOrder;
                }
                else
                {
                    Param.sort = sortBtn.SortOrder;
                }
                Param.fullRefresh = fullRefresh;
                Param.findNode = FindNode;
                Param.filterNodes = filterNodes;

                // Each branch resets the loaded-node set to {0} on a full refresh or on a plain
                // root load "0" that is not caused by a sort change. For example, LoadTree("0")
                // resets it, while a sort click keeps it.
                switch (Type)
                {
                    case eTreeType.ARMTree:

                        if (fullRefresh || (!Param.sortChanged && FindNode == "0"))
                        {
                            ExpandedSet.Clear();
                            ExpandedSet.Add(0);
                        }
                        LoadArmTree2.LoadTree(Param);
                        // doSelectNode is read only after the loader has run. ReqPoint always
                        // raises AfterSelect, while FiderSelect and NodeSelect never do; for type
                        // None nothing is loaded, but filter mode is still updated.
                        if (Param.doSelectNode) OnAfterSelect(null, null);
                        break;
                    case eTreeType.ConfTree:

                        if (fullRefresh || (!Param.sortChanged && FindNode == "0"))
                        {
                            ExpandedSet.Clear();
                            ExpandedSet.Add(0);
                        }
                        LoadConfTree2.LoadTree(Param);
                        if (Param.doSelectNode) OnAfterSelect(null, null);
                        break;
                    case eTreeType.ReqPoint:

                        if (fullRefresh || (!Param.sortChanged && FindNode == "0"))
                        {
                            ExpandedSet.Clear();
                            ExpandedSet.Add(0);
                        }
                        LoadReqTree2.LoadTree(Param);
                        //Вызывается всегда потому что безусловно фильтруется отборы
                        OnAfterSelect(null, null);
                        break;
                    case eTreeType.FiderSelect:

                        if (fullRefresh || (!Param.sortChanged && FindNode == "0"))
                        {
                            ExpandedSet.Clear();
                            ExpandedSet.Add(0);
                        }
                        LoadSelectFidersTree2.LoadTree(Param);
                        break;
                    case eTreeType.NodeSelect:

                        if (fullRefresh || (!Param.sortChanged && FindNode == "0"))
                        {
                            ExpandedSet.Clear();
                            ExpandedSet.Add(0);
                        }
                        LoadSelectFidersTree2.LoadTree(Param);
                        break;
                }
            }//try
            finally
            {
                AfterSelectOff = false;
            }
        }//LoadTree(string FindNode)

        /// <summary>
        /// Перезагрузка дерева с обновлением
        /// Если RefreshNode == null читает все дерево, иначе -
        /// при RefreshNode.Level > 1 перезагружает ветвь для узла с родителем UpNode,
        /// в противном случае перегружает все дерево.
        /// После загрузки дерева элементу с идентификатором FindNode дается команда выполнить EnsureVisible.
        /// Если необходимо загружать дерево по динамическим параметрам использовать LoadTree с 
        /// доп параметрами длязадания фильтра фильтра.
        /// </summary>
        public void LoadTree(TreeNode RefreshNode, string FindNode)
        {
            // This overload reuses sort, fullRefresh and filterNodes left in Param by the previous
            // load and does not reset ExpandedSet. It leaves useLink set to true for the ARM and
            // Conf types and does not set AfterSelectOff itself.
            if (OnFilterMode)
                return;
            switch (Type)
            {
                case eTreeType.ARMTree:
                    Param.findNode = (RefreshNode == null) ? FindNode : RefreshNode.Name;
                    Param.useLink = true;
                    LoadArmTree2.LoadTree(Param);
                    break;
                case eTreeType.ConfTree:
                    Param.findNode = (RefreshNode == null) ? FindNode : RefreshNode.Name;
                    Param.useLink = true;
                    LoadConfTree2.LoadTree(Param);
                    break;
                case eTreeType.ReqPoint:
                    Param.findNode = (RefreshNode == null) ? FindNode : RefreshNode.Name;
                    LoadReqTree2.LoadTree(Param);
                    break;
                case eTreeType.FiderSelect:
                case eTreeType.NodeSelect:
                    Param.findNode = (RefreshNode == null) ? FindNode : RefreshNode.Name;
                    LoadSelectFidersTree2.LoadTree(Param);
                    break;
                default:
                    // For type None, nothing is loaded and nothing is selected.
                    return;
            }//switch

            //Выделяем узел
            if (FindNode != "")
            {
                // Searches node keys in the whole tree; the first match is selected, scrolled into
                // view and expanded, which raises AfterSelect unless AfterSelectOff is already on.
                TreeNode[] n = tree.Nodes.Find(FindNode, true);
                if (n.Length > 0)
                {
                    tree.SelectedNode = n[0];
                    n[0].EnsureVisible();
                    tree.SelectedNode.Expand();
                }
            }//if (FindNode != "")
        }//LoadTree
        #region Drag - Drop
        /// <summary>
        /// Set only while DoDragDrop runs in tree_ItemDrag, and set back to null afterwards.
        /// </summary>
        private TreeNode sourceNode;
        /// <summary>
        /// Node last hovered during a drag; reset to null when a drag starts so the first hover
        /// counts as a change.
        /// </summary>
        private TreeNode lastNode;
        private TreeNode cutNode;

        private void timDrop_Tick(object sender, EventArgs e)
        {
            // A one-shot timer with the designer's 1000 ms interval: a node hovered for one second
            // during a drag is expanded once.
            timDrop.Enabled = false;
            if (SchemeTree.SelectedNode != null)
                SchemeTree.SelectedNode.Expand();
        }
  

        private void tree_DragDrop(object sender, DragEventArgs e)
        {
            timDrop.Enabled = false;
            // Only a Move effect, which tree_DragOver sets for valid targets, is acted on.
            if (e.Effect != DragDropEffects.Move)
                return;

            Point p = SchemeTree.PointToClient(new Point(e.X, e.Y));
            TreeNode targetNode = SchemeTree.GetNodeAt(p);
            // Node names are read as integer ids; dragging node "15" onto "3" sets ParentRef 3 for
            // idNode 15.
            int nodeid1 = int.Parse(sourceNode.Name);
            int nodeid2 = int.Parse(targetNode.Name);
            // Dropping a node onto itself changes nothing.
            if (nodeid1 == nodeid2)
                return;

            if (targetNode != null)
            {
                // The node is removed before it is added to the target, because a TreeNode can
                // belong to only one collection at a time.
                sourceNode.Remove();
                switch (Type)
                {
                    case eTreeType.ConfTree:
                        // Writes the target's id as the new parent of the dragged node in the
                        // table for the tree type; other types only move the node on screen.
                        TreeDM.ExecCommand("update t_ConfTree set ParentRef={0} where idNode={1}", nodeid2, nodeid1);
                        break;
                    case eTreeType.ReqPoint:
                        TreeDM.ExecCommand("update t_ReqTree set parentRef={0} where idNode={1}", nodeid2, nodeid1);
                        break;
                }//switch

                targetNode.Nodes.Add(sourceNode);
                targetNode.Expand();
                SchemeTree.Invalidate();
                //Запоминаем в журнал параметров
                string S = string.Format(Properties.CommonResource.mMovePoint, sourceNode.Text);
                // Writes the move to the database log with a resource message that includes the
                // node text.
                MainVar.ToDbLog(MainVar.DbLogMessageType.MoveNode, nodeid1, S);
            }
            // The moved node is selected again after the drop.
            SchemeTree.SelectedNode = sourceNode;
        }

        private void tree_DragOver(object sender, DragEventArgs e)
        {
            // The effect starts as None on every event and becomes Move only when the target
            // passes the checks below.
            e.Effect = DragDropEffects.None;
            if (sourceNode == null)
                return;
            Point pt = SchemeTree.PointToClient(new Point(e.X, e.Y));

            // When the cursor is within 20 pixels of the bottom or top edge, a message is sent to
            // the tree's handle on every DragOver event, with wParam 1 near the bottom and 0 near
            // the top.
            if ((pt.Y + 20) > SchemeTree.Height)
            {
                ecLogger.SendMessage(SchemeTree.Handle, 0x0115, (IntPtr)1, (IntPtr)0);
            }
            else if (pt.Y < 20)
            {
                ecLogger.SendMessage(SchemeTree.Handle, 0x0115, (IntPtr)0, (IntPtr)0);
            }

            switch (Type)
            {
                case eTreeType.ConfTree:
                    ConfTreeNode target = (ConfTreeNode)SchemeTree.GetNodeAt(pt);
                    if (target != null)
                    {
                        bool dropping = false;
                        // Allowed child types are the sp_TypeNode rows whose ParentType contains
                        // the target's type id with a space on each side: for id 5, the text " 2 5
                        // 7 " matches but " 15 " does not. This query runs on every DragOver
                        // event.
                        int prType = target.IDType;
                        DataSet ds = new DataSet();
                        TreeDM.ExecQry(ds, "nodes", @"select * from sp_TypeNode where ParentType like '% {0} %'", false, prType);
                        if (ds.Tables["nodes"].Rows.Count > 0)
                        {
                            foreach (DataRow childType in ds.Tables["nodes"].Rows)
                            {
                                if (childType["TypeDenom"].ToString() == ((ConfTreeNode)sourceNode).TypeDenom)
                                    dropping = true;
                            }//foreach (DataRow childType in ds.Tables[0].Rows)
                        }
                        // A drop is also refused onto the node itself, onto its current parent
                        // (which would change nothing), and onto a read-only target.
                        if ((target != sourceNode) && 
                            dropping &&
                            target != sourceNode.Parent &&
                            !CheckReadonly(target, false))
                            e.Effect = DragDropEffects.Move;
                        // A change of hovered node selects it and starts the expand timer; the
                        // timer is not started while the source node is hovered.
                        if (target != lastNode)
                        {
                            SchemeTree.SelectedNode = target;
                            lastNode = target;
                            timDrop.Enabled = target != sourceNode;
                        }//if (target != lastNode)
                    }//if (target != null)
                    break;
                case eTreeType.ReqPoint:
                    ReqTreeNode treg = (ReqTreeNode)SchemeTree.GetNodeAt(pt);
                    if (treg != null)
                    {
                        // A request tree drop is allowed only onto a GROUP or ROOT node other than
                        // the source and its current parent.
                        if (treg != sourceNode)
                            if ((treg.TypeNode == "GROUP" || treg.TypeNode == "ROOT") &&
                                treg != sourceNode.Parent)
                                e.Effect = DragDropEffects.Move;
                        if (treg != lastNode)
                        {
                            SchemeTree.SelectedNode = treg;
                            lastNode = treg;
                            // Turning the timer off first makes the one-second countdown start
                            // over for the newly hovered node.
                            timDrop.Enabled = false;
                            timDrop.Enabled = treg != sourceNode;
                        }//if (target != lastNode)
                    }//if (target != null)
                    break;

            }//switch
        }//tree_DragOver

        private bool CheckReadonly(ConfTreeNode node, bool showMsg)
        {
            // Returns true only when read-only handling is on, the user works with roles, and the
            // node, any of its parents, or its per-user flag is read-only. The drag code passes
            // false, so no message is shown there.
            if (LoadConfTree.UseReadonly && node != null && MainVar.UserInfo.useEcRole && 
               (node.ReadOnly || node.GetParentsRdOnly(node) || node.ReadOnlyForUser))
            {
                if (showMsg)
                    MessageBox.Show(this, Properties.CommonResource.wReadonlyObject,
                        Properties.CommonResource.cWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return true;
            }
            else
                return false;
        }//CheckReadonly

        private void tree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (SchemeTree.SelectedNode != null)
            {
                // A drag starts only from the node that is currently selected.
                if (SchemeTree.SelectedNode == e.Item)
                {
                    TreeNode snd = null;
                    try
                    {
                        switch (Type)
                        {
                            case eTreeType.ConfTree:
                                // Configuration tree METER nodes and read-only nodes cannot be
                                // dragged; in the request tree, only GROUP and PORT nodes can.
                                if (!(e.Item is ConfTreeNode)) return;
                                snd = (TreeNode)e.Item;
                                //Проверить возможность переноса узла
                                if (((ConfTreeNode)snd).TypeDenom == "METER" ||
                                   CheckReadonly((ConfTreeNode)snd, false)) return;
                                break;
                            case eTreeType.ReqPoint:
                                if (!(e.Item is ReqTreeNode)) return;
                                snd = (TreeNode)e.Item;
                                //Проверить возможность переноса узла
                                if (((ReqTreeNode)snd).TypeNode != "GROUP" &&
                                    ((ReqTreeNode)snd).TypeNode != "PORT") return;
                                break;
                        }//switch
                        lastNode = null;
                        sourceNode = snd;
                        // The source is collapsed before the drag. DoDragDrop blocks until the
                        // drop ends, and DragOver and DragDrop run in the meantime with sourceNode
                        // set.
                        sourceNode.Collapse();
                        DoDragDrop(SchemeTree.SelectedNode.ToString(), DragDropEffects.Move);
                    }
                    catch { }
                    // Cleared after the drag, even when an exception was swallowed, so later
                    // DragOver events refuse drops.
                    sourceNode = null;
                }//if
            }//if
        }//tree_ItemDrag

        private void tree_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                TreeView tv = (TreeView)sender;
                TreeNode node = tv.GetNodeAt(e.Location);
                // A click on empty space clears the selection, so no node stays selected.
                if (node == null)
                    tv.SelectedNode = null;
            }
            catch { }
        }//tree_MouseDown
        #endregion


        #region Selection
        /// <summary>
        /// Set to true by tree_AfterSelect; callers read it and reset it.
        /// </summary>
        public bool SelectedChange = false;


        private void tree_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // Acts only in multi-select FiderSelect mode, outside programmatic checking by
            // StateChecker, and only when a node goes from unchecked to checked. It makes sure the
            // node's subtree is loaded before the check takes effect.
            if (Param.multiSelect && !StateChecker._programChecking && Type == eTreeType.FiderSelect)
            {
                if (e.Node != null && !e.Node.Checked)
                {
                    try
                    {
                        // WasExpanded also records the id when it returns false, so this test
                        // marks the node as loaded at the same time.
                        if (!WasExpanded(e.Node.Name))
                        {
                            // FIDER and METER nodes are never loaded from here; other nodes are
                            // read with all their sub-nodes.
                            if ((e.Node as ConfTreeNode).TypeDenom != "FIDER" &&
                                (e.Node as ConfTreeNode).TypeDenom != "METER")
                            {
                                Param.readAllSubNodes = true;
                                LoadTree(e.Node.Name, false);
                                Param.readAllSubNodes = false;
                                // Calling it again puts the id back if the load emptied the set;
                                // the subtree is then marked so that tree_BeforeExpand does not
                                // load it again.
                                WasExpanded(e.Node.Name);
                                setWasExpandedToSon(e.Node);
                            }
                        }
                        else
                        {
                            // For a node already loaded and expanded, each child that is not FIDER
                            // or METER and is not yet loaded gets the same full read.
                            if (e.Node.IsExpanded)
                            {
                                foreach (ConfTreeNode node in e.Node.Nodes)
                                {
                                    if (node.TypeDenom != "FIDER" &&
                                        node.TypeDenom != "METER" && !WasExpanded(node.Name))
                                    {
                                        Param.readAllSubNodes = true;
                                        LoadTree(node.Name, false);
                                        Param.readAllSubNodes = false;
                                        WasExpanded(node.Name);
                                        setWasExpandedToSon(node);
                                    }
                                }//foreach
                            }//if
                        }
                    }
                    catch
                    {
 
                    }
                    finally
                    {
                        // Always reset here, because the empty catch swallows any failure during
                        // the loads.
                        Param.readAllSubNodes = false;
                    }
                }//if
            }//if

        }//tree_BeforeCheck

        private void setWasExpandedToSon(TreeNode root)
        {
            // Recursion stops at FIDER and METER nodes and at nodes that are not ConfTreeNode, so
            // their subtrees are not marked.
            foreach (TreeNode node in root.Nodes)
            {
                if (node as ConfTreeNode != null &&
                    (node as ConfTreeNode).TypeDenom != "FIDER" &&
                    (node as ConfTreeNode).TypeDenom != "METER")
                {
                    WasExpanded(node.Name);
                    setWasExpandedToSon(node);
                }
            }//foreach
        }//setWasExpanded

        private void tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Ignores checks made by this code, unchecks, and tree types other than the two
            // selection types.
            if (_programCheck || !e.Node.Checked ||
                (Type != eTreeType.FiderSelect && Type != eTreeType.NodeSelect))
                return;

            LastCheckedNode = e.Node as ConfTreeNode;
            if (!Param.multiSelect)
            {
                // In single-select FiderSelect mode, only FIDER, LINK, CALCDATA, TARIFF and PL
                // nodes can be checked; NodeSelect accepts any type.
                if (Type == eTreeType.FiderSelect && !(
                    LastCheckedNode.TypeDenom == "FIDER" || LastCheckedNode.TypeDenom == "LINK" ||
                    LastCheckedNode.TypeDenom == "CALCDATA" || LastCheckedNode.TypeDenom == "TARIFF"
                    || LastCheckedNode.TypeDenom == "PL"))
                {
                    Err.ShowError(Properties.CommonResource.mChoiceErr, Properties.CommonResource.mWrongType);
                    // Unchecking sends this handler back in, where it returns because the node is
                    // no longer checked.
                    LastCheckedNode.Checked = false;
                }
                else
                {
                    // The guard stops the assignments below from sending this handler back in.
                    // Every root is unchecked and passed to StateChecker, then the last node is
                    // checked again.
                    _programCheck = true;
                    foreach (TreeNode tn in tree.Nodes)
                    {
                        tn.Checked = false;
                        StateChecker.CheckAllSons(tn, null);
                    }
                    LastCheckedNode.Checked = true;
                    _programCheck = false;
                }
            }//if
       }//tree_AfterCheck

        private bool _programCheck = false;
        #endregion
        
        /// <summary>
        /// Проверяет был ли еще раскрыт такой узел или нет, 
        /// если НЕ был раскрыт, добавляет его в ExpandedSet и возвращает False
        /// если параметр fullRefresh = true тогда деалет обратное
        /// </summary>
        private bool WasExpanded(string nodeId)
        {
            int Nid;
            // Names that are not numbers are never recorded, so such nodes always count as not
            // loaded.
            if (!int.TryParse(nodeId, out Nid))
                return false;

            // Past 2000 ids the whole set is emptied, so every other node loads its children again
            // on its next expand.
            if (ExpandedSet.Count > 2000)
                ExpandedSet.Clear();

            // During a full refresh, an id already present is removed and reported as new. For
            // example, with 7 in the set, the first call removes it and returns false, and the
            // next call adds it and also returns false.
            if (ExpandedSet.Add(Nid) == false)
            {
                if (Param.fullRefresh)
                {
                    ExpandedSet.Remove(Nid);
                    return false;
                }
                else
                    return true;
            }
            else
                return false;

        }//WasExpanded

        private void tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Lazy loading works only with the speed tree on, and is skipped while AfterSelectOff
            // is set, so expansions made by a load or a collapse do not start nested loads.
            if (AfterSelectOff || !MainVar.UseSpeedTree)
                return;
            try
            {
                AfterSelectOff = true;
                if (!OnFilterMode && e != null && e.Node != null && e.Node.Nodes != null)
                {
                    bool expanded = WasExpanded(e.Node.Name);
                    if (!expanded)
                    {
                        bool load = false;
                        bool loadChecked = false;

                        ConfTreeNode cnode;
                        switch (Type)
                        {
                            case eTreeType.ARMTree:
                                // ARM tree: nothing loads in manual-only mode, and FIDER, METER,
                                // CALCDATA and LINK nodes never load. A node that already has
                                // children loads only if any child is not a FIDER, so a node with
                                // only FIDER children is not read again.
                                if (Param.onlyUseManual)
                                    load = false;
                                else
                                {
                                    ViewTreeNode vnode = (ViewTreeNode)e.Node;
                                    load = vnode.TypeDenom != "FIDER" && vnode.TypeDenom != "METER" &&
                                                vnode.TypeDenom != "CALCDATA" && vnode.TypeDenom != "LINK";
                                    if (load)
                                    { 
                                        if (vnode.Nodes.Count > 0)
                                        {
                                            load = false;
                                            foreach (ViewTreeNode res_node in vnode.Nodes)
                                            {
                                                if (res_node.TypeDenom != "FIDER")
                                                {
                                                    load = true;
                                                    break;
                                                }
                                            }
                                        }//if (vnode.Nodes.Count > 0)
                                    }//if (load)
                                }//else
                                break;
                            case eTreeType.ConfTree:
                                cnode = (ConfTreeNode)e.Node;
                                // Configuration tree: a FIDER with children is not reloaded, but
                                // an empty FIDER is; METER, CALCDATA and LINK nodes never load.
                                if (cnode.TypeDenom == "FIDER" && cnode.Nodes.Count > 0)
                                    load = false;
                                else
                                    load = cnode.TypeDenom != "METER" && cnode.TypeDenom != "CALCDATA" && cnode.TypeDenom != "LINK" ;
                                break;
                            case eTreeType.ReqPoint:
                                // Request tree: every node except PORT loads its children.
                                load = (((ReqTreeNode)e.Node).TypeNode != "PORT");
                                break;
                            case eTreeType.FiderSelect:
                            case eTreeType.NodeSelect:
                                ConfTreeNode ctn = (ConfTreeNode)e.Node;
                                load = ctn.TypeDenom != "FIDER" && ctn.TypeDenom != "METER";
                                // For the selection types, a checked node that loads is checked
                                // again after the load if the load cleared its check.
                                loadChecked = load && e.Node.Checked;
                                break;
                        }//switch

                        if (load)
                        {
                            // The wait cursor is set back to Default in the finally below.
                            this.Cursor = Cursors.WaitCursor;
                            LoadTree(e.Node.Name, false);
                            if (loadChecked && !e.Node.Checked)
                                e.Node.Checked = true;
                        }
                    }
                }
            }//try
            finally
            {
                AfterSelectOff = false;
                this.Cursor = Cursors.Default;
            }
        }//tree_BeforeExpand

        private void pFilter_SizeChanged(object sender, EventArgs e)
        {
            // The splitter is shown only while the filter panel is expanded.
            split.Visible = !pFilter.Collapsed;
        }//pFilter_SizeChanged

        private void split_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // After the user drags the splitter, the filter panel's current height is kept as its
            // expanded height.
            pFilter.OpenHeight = pFilter.Height;
        }//split_SplitterMoved
        
        private void TreeControl_Load(object sender, EventArgs e)
        {
           	// When no sort button was given before Load, the filter panel's own button is used if
           	// the filter tree is enabled; the sortBtn setter then wires its click.
           	if ( sortBtn == null)
				sortBtn = (MainVar.UseFilterTree) ? pFilter.sortButton : null ;
        }//TreeControl_Load

        private void tree_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Holds back AfterSelect for the selection change that collapsing can cause.
            AfterSelectOff = true;
        }//tree_BeforeCollapse

        private void tree_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // Clears the selection while the event is still held back, then turns raising
            // AfterSelect back on.
            SchemeTree.SelectedNode = null;
            AfterSelectOff = false;
        }//tree_AfterCollapse
        
   }//TreeControl
}//namespace Arm
