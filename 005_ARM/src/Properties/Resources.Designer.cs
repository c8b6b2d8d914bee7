namespace ARM.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ARM.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap _1407239012_link5 {
            get {
                object obj = ResourceManager.GetObject("1407239012_link5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap _1407239240_database_link {
            get {
                object obj = ResourceManager.GetObject("1407239240_database_link", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap add_folder16 {
            get {
                object obj = ResourceManager.GetObject("add_folder16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap alarm_log {
            get {
                object obj = ResourceManager.GetObject("alarm_log", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на All files (*.*)|*.*.
        /// </summary>
        internal static string AllFiles {
            get {
                return ResourceManager.GetString("AllFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на И.
        /// </summary>
        internal static string AND {
            get {
                return ResourceManager.GetString("AND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap BringToFront {
            get {
                object obj = ResourceManager.GetObject("BringToFront", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Добавить.
        /// </summary>
        internal static string btAdd {
            get {
                return ResourceManager.GetString("btAdd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Отмена.
        /// </summary>
        internal static string btCancel {
            get {
                return ResourceManager.GetString("btCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Удалить.
        /// </summary>
        internal static string btDelete {
            get {
                return ResourceManager.GetString("btDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Редактировать.
        /// </summary>
        internal static string btEdit {
            get {
                return ResourceManager.GetString("btEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Отправить.
        /// </summary>
        internal static string btSend {
            get {
                return ResourceManager.GetString("btSend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap cancel16 {
            get {
                object obj = ResourceManager.GetObject("cancel16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap cancel161 {
            get {
                object obj = ResourceManager.GetObject("cancel161", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Блоки.
        /// </summary>
        internal static string cBlocks {
            get {
                return ResourceManager.GetString("cBlocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap check16 {
            get {
                object obj = ResourceManager.GetObject("check16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap close16 {
            get {
                object obj = ResourceManager.GetObject("close16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Треб.сост.
        /// </summary>
        internal static string cNeedState {
            get {
                return ResourceManager.GetString("cNeedState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Текущ.сост.
        /// </summary>
        internal static string cNowState {
            get {
                return ResourceManager.GetString("cNowState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap copy16 {
            get {
                object obj = ResourceManager.GetObject("copy16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Пароль.
        /// </summary>
        internal static string cPassw {
            get {
                return ResourceManager.GetString("cPassw", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Мнемосхемы.
        /// </summary>
        internal static string cScheme {
            get {
                return ResourceManager.GetString("cScheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Мнемосхема.
        /// </summary>
        internal static string cSchemeName {
            get {
                return ResourceManager.GetString("cSchemeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Объект.
        /// </summary>
        internal static string cStateObjectPath {
            get {
                return ResourceManager.GetString("cStateObjectPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Тип объекта.
        /// </summary>
        internal static string cStateObjectType {
            get {
                return ResourceManager.GetString("cStateObjectType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap cut16 {
            get {
                object obj = ResourceManager.GetObject("cut16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Подтверждение на удаление условия.
        /// </summary>
        internal static string cwDeleteAplay {
            get {
                return ResourceManager.GetString("cwDeleteAplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Подтверждение на удаление записи.
        /// </summary>
        internal static string cwDeleteRec {
            get {
                return ResourceManager.GetString("cwDeleteRec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap database_go {
            get {
                object obj = ResourceManager.GetObject("database_go", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap database_save {
            get {
                object obj = ResourceManager.GetObject("database_save", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap db_add16 {
            get {
                object obj = ResourceManager.GetObject("db_add16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap del_group16 {
            get {
                object obj = ResourceManager.GetObject("del_group16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap delete16 {
            get {
                object obj = ResourceManager.GetObject("delete16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap delete16_2 {
            get {
                object obj = ResourceManager.GetObject("delete16_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap edit16 {
            get {
                object obj = ResourceManager.GetObject("edit16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Невозможно создать меню из файла {0}. Причина: {1}.
        /// </summary>
        internal static string errMenuCreate {
            get {
                return ResourceManager.GetString("errMenuCreate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Невозможно прочитать настройки пользователя из базы!.
        /// </summary>
        internal static string errReadUserObj {
            get {
                return ResourceManager.GetString("errReadUserObj", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Ошибка! Подсистема сохранения данных не поддерживает сохранение измерений выбранного типа ({0})! Отмена сохранения данных..
        /// </summary>
        internal static string errSaveTrandNotSupport {
            get {
                return ResourceManager.GetString("errSaveTrandNotSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Невозможно сохранить настройки пользователя в базу!.
        /// </summary>
        internal static string errSaveUserObj {
            get {
                return ResourceManager.GetString("errSaveUserObj", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Невозможно открыть вкладку с мнемосхемой типа {0}.
        /// </summary>
        internal static string errTabOpen {
            get {
                return ResourceManager.GetString("errTabOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap excel16 {
            get {
                object obj = ResourceManager.GetObject("excel16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap excel24 {
            get {
                object obj = ResourceManager.GetObject("excel24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap excel32 {
            get {
                object obj = ResourceManager.GetObject("excel32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap exit16 {
            get {
                object obj = ResourceManager.GetObject("exit16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap export16 {
            get {
                object obj = ResourceManager.GetObject("export16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Файлы.
        /// </summary>
        internal static string files {
            get {
                return ResourceManager.GetString("files", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap filter_add {
            get {
                object obj = ResourceManager.GetObject("filter_add", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap filter_del {
            get {
                object obj = ResourceManager.GetObject("filter_del", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap filter_edit {
            get {
                object obj = ResourceManager.GetObject("filter_edit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap filter12 {
            get {
                object obj = ResourceManager.GetObject("filter12", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap find16 {
            get {
                object obj = ResourceManager.GetObject("find16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Состояние.
        /// </summary>
        internal static string fState {
            get {
                return ResourceManager.GetString("fState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap fullscreen {
            get {
                object obj = ResourceManager.GetObject("fullscreen", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap fullscreen_exit {
            get {
                object obj = ResourceManager.GetObject("fullscreen_exit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap group16_2 {
            get {
                object obj = ResourceManager.GetObject("group16_2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap hand16 {
            get {
                object obj = ResourceManager.GetObject("hand16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap history16 {
            get {
                object obj = ResourceManager.GetObject("history16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap import16 {
            get {
                object obj = ResourceManager.GetObject("import16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на All Csv files (*.csv)|*.csv.
        /// </summary>
        internal static string ImportFiles {
            get {
                return ResourceManager.GetString("ImportFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap info {
            get {
                object obj = ResourceManager.GetObject("info", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Текущўе значение.
        /// </summary>
        internal static string lCurVal {
            get {
                return ResourceManager.GetString("lCurVal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap left16 {
            get {
                object obj = ResourceManager.GetObject("left16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Имя:.
        /// </summary>
        internal static string lName {
            get {
                return ResourceManager.GetString("lName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Информация об объекте.
        /// </summary>
        internal static string lObjectInfo {
            get {
                return ResourceManager.GetString("lObjectInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Логическая операция.
        /// </summary>
        internal static string LogicalOperation {
            get {
                return ResourceManager.GetString("LogicalOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Выберите новой значение для передачи.
        /// </summary>
        internal static string lSelNewVal {
            get {
                return ResourceManager.GetString("lSelNewVal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Информация о сигнале.
        /// </summary>
        internal static string lSignalInfo {
            get {
                return ResourceManager.GetString("lSignalInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap menuedit16 {
            get {
                object obj = ResourceManager.GetObject("menuedit16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Сигналы со следующими именами отсутствуют в базе данных. Для возможности сохранения вам необходимо создать сигналы с указанными именами ПОСЛЕ сохранения..
        /// </summary>
        internal static string msgCheckSchemeSignalsError {
            get {
                return ResourceManager.GetString("msgCheckSchemeSignalsError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Все сигналы имеются в базе данных!.
        /// </summary>
        internal static string msgCheckSchemeSignalsOk {
            get {
                return ResourceManager.GetString("msgCheckSchemeSignalsOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на В связи с закрытием вкладки открытая мнемосхема потеряет свою актуальность.
        ///Хотите выполнить сохранение картинки мнемосхемы на диск? .
        /// </summary>
        internal static string msgCloseTab {
            get {
                return ResourceManager.GetString("msgCloseTab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Результаты квитирования в мнемосхеме могут отменить квитирование, которое Вы выполняете прямо сейчас.
        ///Вы уверены, что хотите удалить данный элемент?.
        /// </summary>
        internal static string msgDeleteSosElWarning {
            get {
                return ResourceManager.GetString("msgDeleteSosElWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Вставка элемента отменена, так как не указан сигнал, отслеживающий его состояние.
        ///Выберите сигнал для отображения состояния выбранного элемента и попробуйте снова..
        /// </summary>
        internal static string msgEmptyElement {
            get {
                return ResourceManager.GetString("msgEmptyElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Вы не заполнили одно или несколько обязательных полей. Сохранение записи невозможно..
        /// </summary>
        internal static string msgEmptyObjectField {
            get {
                return ResourceManager.GetString("msgEmptyObjectField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Ошибка. Cообщите об ошибке и получите исправленную версию бесплатно! Заранее спасибо. Версия вашей программы  - {0}.
        /// </summary>
        internal static string msgErr {
            get {
                return ResourceManager.GetString("msgErr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Нельзя удалить введенное значение. Это свойство имеет его максимальной значение.
        ///Измененение запрещено..
        /// </summary>
        internal static string msgGreatMax {
            get {
                return ResourceManager.GetString("msgGreatMax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на В поле может быть введено только число..
        /// </summary>
        internal static string msgInputNoNumber {
            get {
                return ResourceManager.GetString("msgInputNoNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Введенное Вами значение меньше минимально допустимого значения {0}. Введеное значение не может быть больше {1} и меньше {2}. Хотите использовать значение по умолчанию? .
        /// </summary>
        internal static string msgLessMin {
            get {
                return ResourceManager.GetString("msgLessMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Хотите изменить иерархию дерева в соответствии с наборами в таблице конфигурации?.
        /// </summary>
        internal static string msgMoveDetail {
            get {
                return ResourceManager.GetString("msgMoveDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Ошибка! Передача сигнала не произведена!.
        /// </summary>
        internal static string msgMoveError {
            get {
                return ResourceManager.GetString("msgMoveError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Перемещение элемента {0} в группу {1} для данного типа объекта не поддерживается.
        /// </summary>
        internal static string msgMoveNotAccept {
            get {
                return ResourceManager.GetString("msgMoveNotAccept", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Для проведения последующих передач по данной мнемосхеме необходимо ввести пароль!.
        /// </summary>
        internal static string msgNeedPassword {
            get {
                return ResourceManager.GetString("msgNeedPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на ЭкоСкада.
        /// </summary>
        internal static string msgOk {
            get {
                return ResourceManager.GetString("msgOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на ЭкоСкада.
        /// </summary>
        internal static string msgOk2 {
            get {
                return ResourceManager.GetString("msgOk2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Пароль введен неверно!.
        /// </summary>
        internal static string msgPasswordIncorrect {
            get {
                return ResourceManager.GetString("msgPasswordIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Вопрос?.
        /// </summary>
        internal static string msgQuestion {
            get {
                return ResourceManager.GetString("msgQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Сохранить мнемосхему {0} ?.
        /// </summary>
        internal static string msgSaveScheme {
            get {
                return ResourceManager.GetString("msgSaveScheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Сохранение возможно только после сохранения мнемосхемы..
        /// </summary>
        internal static string msgSaveSchemePlease {
            get {
                return ResourceManager.GetString("msgSaveSchemePlease", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Вы уверены, что хотите отправить следующие команды/значения в устройства? Если да, нажмите Ок..
        /// </summary>
        internal static string msgSendtoDevice {
            get {
                return ResourceManager.GetString("msgSendtoDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Вы уверены, что хотите отправить следующие значения/команды в ОИК? Если да, нажмите Ок..
        /// </summary>
        internal static string msgSendtoOIK {
            get {
                return ResourceManager.GetString("msgSendtoOIK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Вы уверены, что хотите отправить следующие значения/команды в УСПД? Если да, нажмите Ок..
        /// </summary>
        internal static string msgSendtoUSPD {
            get {
                return ResourceManager.GetString("msgSendtoUSPD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Значение поля {0} сохранено!.
        /// </summary>
        internal static string msgSetOK {
            get {
                return ResourceManager.GetString("msgSetOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Сигнал проведен!.
        /// </summary>
        internal static string msgSignalDone {
            get {
                return ResourceManager.GetString("msgSignalDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Ваши настройки сохранены в базе данных. Чтобы вернуть их на место - сотрите базу и пересоздайте ее..
        /// </summary>
        internal static string msgUserObjSaved {
            get {
                return ResourceManager.GetString("msgUserObjSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Предупреждение!.
        /// </summary>
        internal static string msgWarning {
            get {
                return ResourceManager.GetString("msgWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap new16 {
            get {
                object obj = ResourceManager.GetObject("new16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Новый объект.
        /// </summary>
        internal static string newProject {
            get {
                return ResourceManager.GetString("newProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Новая мнемосхема.
        /// </summary>
        internal static string newScheme {
            get {
                return ResourceManager.GetString("newScheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Новый тренд.
        /// </summary>
        internal static string newTrand {
            get {
                return ResourceManager.GetString("newTrand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap next16 {
            get {
                object obj = ResourceManager.GetObject("next16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap objects16 {
            get {
                object obj = ResourceManager.GetObject("objects16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ok16 {
            get {
                object obj = ResourceManager.GetObject("ok16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap open16 {
            get {
                object obj = ResourceManager.GetObject("open16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Open Project or Mnemoscheme (*.escada)|*.escada|.
        /// </summary>
        internal static string openProjOrScheme {
            get {
                return ResourceManager.GetString("openProjOrScheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Или.
        /// </summary>
        internal static string OR {
            get {
                return ResourceManager.GetString("OR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap otmena16 {
            get {
                object obj = ResourceManager.GetObject("otmena16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap pagesetup16 {
            get {
                object obj = ResourceManager.GetObject("pagesetup16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap palette16 {
            get {
                object obj = ResourceManager.GetObject("palette16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap paste16 {
            get {
                object obj = ResourceManager.GetObject("paste16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Цвет фона.
        /// </summary>
        internal static string pBackgroundColor {
            get {
                return ResourceManager.GetString("pBackgroundColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Фоновое изображение.
        /// </summary>
        internal static string pBackgroundImage {
            get {
                return ResourceManager.GetString("pBackgroundImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Тип фонового изображения.
        /// </summary>
        internal static string pBackgroundImageType {
            get {
                return ResourceManager.GetString("pBackgroundImageType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Шаг сетки.
        /// </summary>
        internal static string pGridSize {
            get {
                return ResourceManager.GetString("pGridSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap play16 {
            get {
                object obj = ResourceManager.GetObject("play16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap prev16 {
            get {
                object obj = ResourceManager.GetObject("prev16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap preview16 {
            get {
                object obj = ResourceManager.GetObject("preview16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap print16 {
            get {
                object obj = ResourceManager.GetObject("print16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap print24 {
            get {
                object obj = ResourceManager.GetObject("print24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap print32 {
            get {
                object obj = ResourceManager.GetObject("print32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Project and scheme files (*.eproj,*.escada)|*.eproj;*.escada.
        /// </summary>
        internal static string ProjectAndSchemeFiles {
            get {
                return ResourceManager.GetString("ProjectAndSchemeFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Project files (*.eproj)|*.eproj.
        /// </summary>
        internal static string ProjectFiles {
            get {
                return ResourceManager.GetString("ProjectFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Интервал обработки мнемосхемы.
        /// </summary>
        internal static string pSchemeInterval {
            get {
                return ResourceManager.GetString("pSchemeInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Размер мнемосхемы.
        /// </summary>
        internal static string pSchemeSize {
            get {
                return ResourceManager.GetString("pSchemeSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Тип мнемосхемы.
        /// </summary>
        internal static string pSchemeType {
            get {
                return ResourceManager.GetString("pSchemeType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Уровень масштаба.
        /// </summary>
        internal static string pZoom {
            get {
                return ResourceManager.GetString("pZoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на А.
        /// </summary>
        internal static string rcAuto {
            get {
                return ResourceManager.GetString("rcAuto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на I.
        /// </summary>
        internal static string rcManual {
            get {
                return ResourceManager.GetString("rcManual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap redo16 {
            get {
                object obj = ResourceManager.GetObject("redo16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap resize_corner {
            get {
                object obj = ResourceManager.GetObject("resize_corner", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap right {
            get {
                object obj = ResourceManager.GetObject("right", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Вручную.
        /// </summary>
        internal static string rManual {
            get {
                return ResourceManager.GetString("rManual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Выключено.
        /// </summary>
        internal static string rOff {
            get {
                return ResourceManager.GetString("rOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Наладка.
        /// </summary>
        internal static string rSetup {
            get {
                return ResourceManager.GetString("rSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Неизвестно.
        /// </summary>
        internal static string rUnknown {
            get {
                return ResourceManager.GetString("rUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Включено.
        /// </summary>
        internal static string rWork {
            get {
                return ResourceManager.GetString("rWork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap save12 {
            get {
                object obj = ResourceManager.GetObject("save12", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap save16 {
            get {
                object obj = ResourceManager.GetObject("save16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap save24 {
            get {
                object obj = ResourceManager.GetObject("save24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap saveimage16 {
            get {
                object obj = ResourceManager.GetObject("saveimage16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Сохранить объект как....
        /// </summary>
        internal static string SaveObjAs {
            get {
                return ResourceManager.GetString("SaveObjAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Escada schemes (*.escada)|*.escada.
        /// </summary>
        internal static string SchemeFiles {
            get {
                return ResourceManager.GetString("SchemeFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Test mnemoscheme.
        /// </summary>
        internal static string SchemeTest {
            get {
                return ResourceManager.GetString("SchemeTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap sel_group16 {
            get {
                object obj = ResourceManager.GetObject("sel_group16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap SendToBack {
            get {
                object obj = ResourceManager.GetObject("SendToBack", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Сделать стартовой.
        /// </summary>
        internal static string SetDefaultScheme {
            get {
                return ResourceManager.GetString("SetDefaultScheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap setting16 {
            get {
                object obj = ResourceManager.GetObject("setting16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap signal16 {
            get {
                object obj = ResourceManager.GetObject("signal16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap signal161 {
            get {
                object obj = ResourceManager.GetObject("signal161", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap start_scheme16 {
            get {
                object obj = ResourceManager.GetObject("start_scheme16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Подтверждение.
        /// </summary>
        internal static string statusLab {
            get {
                return ResourceManager.GetString("statusLab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap stop16 {
            get {
                object obj = ResourceManager.GetObject("stop16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap tr_fail {
            get {
                object obj = ResourceManager.GetObject("tr_fail", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap tr_info {
            get {
                object obj = ResourceManager.GetObject("tr_info", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap tr_warning {
            get {
                object obj = ResourceManager.GetObject("tr_warning", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap trend16 {
            get {
                object obj = ResourceManager.GetObject("trend16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap undo16 {
            get {
                object obj = ResourceManager.GetObject("undo16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Версия.
        /// </summary>
        internal static string vers {
            get {
                return ResourceManager.GetString("vers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap view_data {
            get {
                object obj = ResourceManager.GetObject("view_data", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Команда/Значение.
        /// </summary>
        internal static string wSetValTS {
            get {
                return ResourceManager.GetString("wSetValTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Типы сигналов.
        /// </summary>
        internal static string wSignalTU {
            get {
                return ResourceManager.GetString("wSignalTU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap zoom_in {
            get {
                object obj = ResourceManager.GetObject("zoom_in", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск типизированного ресурса типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap zoom_out {
            get {
                object obj = ResourceManager.GetObject("zoom_out", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Начало работы ЭкоСкада.
        /// </summary>
        internal static string zStartScheme {
            get {
                return ResourceManager.GetString("zStartScheme", resourceCulture);
            }
        }
    }
}
