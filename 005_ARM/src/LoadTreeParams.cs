using System.Windows.Forms;

namespace ARM
{
    /// <summary>
    /// Класс для меню боковой стороны (формирование и прочитывание дерева)
    /// </summary>
    public class LoadTreeParams
    {
        /// <summary>
        /// Элемент дерева куда грузим
        /// </summary>
        public BelleTor.MWTreeView treeView;
        /// <summary>
        /// Объект для работы с БД
        /// </summary>
        public DM dm;
        /// <summary>
        /// Контекстное меню для узлов дерева
        /// </summary>
        public ContextMenuStrip pMenu;
        /// <summary>
        /// Набор иконок для дерева
        /// </summary>
        public ImageList ilTree;
        /// <summary>
        /// Узел необходимый к открытию после загрузки дерева
        /// (можно не задавать, если необходимо открыть очередной
        /// полный перечень дерева)
        /// </summary>
        public string findNode;
        /// <summary>
        /// строка для фильтрации узлов IDNODE IS EXISTS ( select 1 from v_link l WHERE l.nodepoint = T.IDNODE and l.easpectdenom='SELRE')
        /// </summary>
        public string filterNodes;
        /// <summary>
        /// Тип дерева:
        /// 0 - TreeType.Entity (Точки учета) 
        /// 1 - TreeType.Schet (Сводные приборы учета) 
        /// 2 - TreeType.ArmPackDev (Портативные пакеты) 
        /// 3 - TreeType.Fider (Фидера и подразделения) 
        /// 4 - TreeType.Rsss (РСС)
        /// </summary>
        public int eType = 0;
        /// <summary>
        /// Показывать только обязательные узлы (только их и всех родителей)(при фильтрации дерева)
        /// </summary>
        public bool onlyReq;
        /// <summary>
        /// Показывать только активные узлы
        /// </summary>
        public bool onlyActive;
        /// <summary>
        /// Параметр сортировки дерева
        /// </summary>
        public TreeSortOrder sort;
        /// <summary>
        /// Состояние сортировки (изменилось или нет)
        /// </summary>
        public bool sortChanged;
        /// <summary>
        /// Список фидеров для формирования запроса дерева данных
        /// </summary>
        public string sqlFiders = "";
        /// <summary>
        /// Список фидеров, которые выделены в дереве
        /// </summary>
        public string fidersToIgnore = "";
        /// <summary>
        /// Has no doc comment; fidersToIgnore above carries the "selected feeders" description.
        /// </summary>
        public string selectedFiders = "";

        /// <summary>
        /// Обновить дерево целиком (перезаписывать сортировку, открывая заново
        /// дерево)
        /// </summary>
        public bool fullRefresh;
        /// <summary>
        /// Режим только для чтения
        /// </summary>
        public bool useReadonly;
        /// <summary>
        /// Выводить расчетные величины в дереве
        /// </summary>
        public bool useCalcData = false;
        /// <summary>
        /// Выводить только тарифы
        /// </summary>
        public bool onlyTarif = false;
        /// <summary>
        /// Выводить приборы учета в дереве
        /// </summary>
        public bool showMeters = false;
        /// <summary>
        /// Использовать связи при формировании дерева (для парков, или ПАЗ)
        /// </summary>
        public bool useLink = false;
        /// <summary>
        /// Дерево ПП, использовать удаленные элементы в нем
        /// </summary>
        public bool useDel = false;
        /// <summary>
        /// Отображать СПУ для задач или нет, может использоваться для обязательных
        /// узлов (вернее для задач, которые используют обязательные узлы)
        /// </summary>
        public string schetMode = "1,2";
        /// <summary>
        /// Отображать серийный номер счетчика
        /// </summary>
        public bool useSerial = true;
        /// <summary>
        /// Выводить лицевые номера в дерево учетных приборов
        /// </summary>
        public bool useBillingNum = false;
        /// <summary>
        /// Использовать мультивыбор в дереве
        /// </summary>
        public bool multiSelect = true;
        /// <summary>
        /// Очищать дерево перед выводом
        /// </summary>
        public bool delEmpty = true;
        /// <summary>
        /// Выводить узлы только со счетчиками
        /// </summary>
        public bool showFiders = true;
        /// <summary>
        /// правило для отображения данных в дереве
        /// </summary>
        public string nodeDenom = string.Empty;
        /// <summary>
        /// Выводить полностью все узлы дерева
        /// </summary>
        public bool readAllSubNodes = false;
        /// <summary>
        /// Тип прибора (для ПП)
        /// ArmDevType
        /// </summary>
        public int tp = -1;
        /// <summary>
        /// Выводить EIC код в дереве вместо серийников (точки учета).
        /// </summary>
        public bool useEIC = false;
        /// <summary>
        /// Отображать только точки учета с ручным вводом.
        /// </summary>
        public bool onlyUseManual = false;
        /// <summary>
        /// Флаг для того чтоб можно было перезагрузить параметры сущ. в дереве
        /// </summary>
        public bool NeedLoadParams = false;
        /// <summary>
        /// Выделять узел
        /// </summary>
        public bool doSelectNode = !MainVar.UseSpeedTree;
        /// <summary>
        /// Выводить только точки учета с небалансом
        /// </summary>
        public bool useUnbalanceOnly = false;

        /// <summary>
        /// All fields keep the defaults set in their initializers.
        /// </summary>
        public LoadTreeParams()
        {
        }
    }
}
