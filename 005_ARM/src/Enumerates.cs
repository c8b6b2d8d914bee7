using System;

namespace ARM
{
    /// <summary>
    /// Values are fixed from zero, so code that stores or casts the mode as an int keeps its
    /// meaning only while these numbers stay unchanged.
    /// </summary>
    public enum ViewDataMode : int
    {
        ViewIntegr = 0,
        ViewAlarm = 1,
        ViewTrend = 2
    }

    /// <summary>
    /// Numbering starts at 1, so a default or zeroed value matches no member and must be treated as
    /// unset.
    /// </summary>
    public enum addMode
    {
        addNew = 1,
        changeCur = 2,
        viewInfo = 3,
    }


    /// <summary>
    /// Порядок сортировки дерева
    /// </summary>
    public enum TreeSortOrder
    {
        /// <summary>
        /// без сортировки
        /// </summary>
        None = -1,
        /// <summary>
        /// По номеру
        /// </summary>
        Number = 0,
        /// <summary>
        /// По алфавиту
        /// </summary>
        Alphabet = 1,
        ParameterValue = 2
    }

    /// <summary>
    /// Перечень пользовательских функций с возможностым редактирования
    /// </summary>
    public enum UserFunctions : int
    {
        /// <summary>
        /// Не определена
        /// </summary>
        Null = 0,

        /// <summary>
        /// УСПД
        /// </summary>
        SystemSetup = 1,

        /// <summary>
        /// Ручное опрос
        /// </summary>
        RemoteReq = 2,

        /// <summary>
        /// Точка доступа
        /// </summary>
        AccPointEdit = 3,

        /// <summary>
        /// Графики опроса
        /// </summary>
        ReqPointEdit = 4,

        /// <summary>
        /// Слепки графиков нагрузки
        /// </summary>
        MaketEdit = 5,

        /// <summary>
        /// Расчет
        /// </summary>
        CalcParamEdit = 6,

        /// <summary>
        /// Ограничения
        /// </summary>
        LimitEdit = 7,

        /// <summary>
        /// Сальдо
        /// </summary>
        LossEdit = 8,


        /// <summary>
        /// Скрипты
        /// </summary>
        ScriptEdit = 9,

        /// <summary>
        /// Прогноз и заполнение
        /// </summary>
        ForecastAndFill = 10,


        /// <summary>
        /// Схемы 
        /// </summary>
        SchemeEdit = 11,

        /// <summary>
        /// Разрешение суток 
        /// </summary>
        DayZoneEdit = 12,

        /// <summary>
        /// Владельцы счетчиков 
        /// </summary>
        FirmEdit = 13,

        /// <summary>
        /// Адреса рассылки 
        /// </summary>
        EmailEdit = 14,

        /// <summary>
        /// Экспорт файла конфигурации 
        /// </summary>
        ExportConf =15,

        /// <summary>
        /// Импорт файла конфигурации 
        /// </summary>
        ImportConf = 16,

        /// <summary>
        /// Экспорт табличных данных 
        /// </summary>
        TableExpot = 17,

        /// <summary>
        /// Редактор дерева объектов 
        /// </summary>
        TreeNodeDict = 18,

        /// <summary>
        /// Редактор параметров 
        /// </summary>
        NodeParamDict = 19,

        /// <summary>
        /// Журнал приема передачи - вывод данных слепков графиков нагрузки
        /// </summary>
        JourInOutMaket = 20,

        /// <summary>
        /// Журнал событий
        /// </summary>
        EventJourView = 21,

        /// <summary>
        /// Оценка достаточности объема данных
        /// </summary>
        DataCapacity = 22,

        /// <summary>
        /// Оценка достоверности данных
        /// </summary>
        ReqQuality = 23,

        /// <summary>
        /// Вывод слепков графиков нагрузки
        /// </summary>
        InOutMaket = 24,

        /// <summary>
        /// признак наличия функции 
        /// </summary>
        AccPRequestPeriodity = 25,

        /// <summary>
        /// Метрология - метрологический журнал в пользовательской программе 
        /// </summary>
        Metrology =26,

        /// <summary>
        /// Время счетчика 
        /// </summary>
        MeterTime = 27,

        /// <summary>
        /// Журнал замены счетчика 
        /// </summary>
        JourMeterChng = 28,

        /// <summary>
        /// Работа с обходчиком 
        /// </summary>
        BypassSelector = 29,

        /// <summary>
        /// Прогноз 
        /// </summary>
        Forecast = 30,

        /// <summary>
        /// номера счетчиков для прокола 104 
        /// </summary>
        Prot104Adr = 31,

        /// <summary>
        /// Формирование потерь 
        /// </summary>
        LossTypeDict = 32,

        /// <summary>
        /// Редактор слепков графиков нагрузки 
        /// </summary>
        MaketTypeDict = 33,

        /// <summary>
        /// Редактор коэффициентов 
        /// </summary>
        KoeffDict = 34,

        /// <summary>
        /// Редактор дат 
        /// </summary>
        DateDict = 35,

        /// <summary>
        /// Редактор коэффициентов для секундно-получасовых графиков 
        /// </summary>
        ReqSecDict = 36,

        /// <summary>
        /// Редактор таблицы скриптов 
        /// </summary>
        ScriptDict = 37,

        /// <summary>
        /// Редактор таблица ошибок 
        /// </summary>
        ErrScriptDict = 38,

        /// <summary>
        /// Справочные таблицы 
        /// </summary>
        DictDict = 39,

        /// <summary>
        /// 创建群组任务 
        /// </summary>
        MassTaskCreate = 86,

        /// <summary>
        /// 确认群组任务
        /// </summary>
        MassTaskConfirm = 87,

        /// <summary>
        /// 展示负荷图 
        /// </summary>
        ShowLoadGraph = 88,

        /// <summary>
        /// 显示密码
        /// </summary>
        ShowMeterPassword = 89,

        /// <summary>
        /// 设置用户过滤器
        /// </summary>
        SettingUserFilters = 90,
        /// <summary>
        /// Добавление новых подтипов счетчиков
        /// </summary>
        AddNewMeterSubtypes = 91
    }

    /// <summary>
    /// Pairs one application with its access level; the default value of this struct carries the
    /// zero member of each enum, if one exists.
    /// </summary>
    public struct sUserAccess
    {
        public AppList appId;
        public AppAccess appAccess;
    }

    /// <summary>
    /// Типы операций с данными
    /// </summary>
    public enum SQL
    {
        /// <summary>
        /// Codes come in insert, update, delete triples counted upward by one from 101, so each
        /// table's code block can be found from its first value.
        /// </summary>
        sp_Shina_Insert = 101,
        sp_Shina_Update = 102,
        sp_Shina_Delete = 103,

        sp_TypeFiders_Insert = 104,
        sp_TypeFiders_Update = 105,
        sp_TypeFiders_Delete = 106,

        sp_TypeSchet_Insert = 107,
        sp_TypeSchet_Update = 108,
        sp_TypeSchet_Delete = 109,

        sp_GRCom_Insert = 110,
        sp_GRCom_Update = 111,
        sp_GRCom_Delete = 112,

        sp_TypePort_Insert = 113,
        sp_TypePort_Update = 114,
        sp_TypePort_Delete = 115,

        gr_Descr_Insert = 116,
        gr_Descr_Update = 117,
        gr_Descr_Delete = 118,

        t_Objects_Insert = 119,
        t_Objects_Update = 120,
        t_Objects_Delete = 121,

        t_Schet_Insert = 122,
        t_Schet_Update = 123,
        /// <summary>
        /// This block has four codes: a marking delete comes before the full delete, so the
        /// sequence shifts by one here.
        /// </summary>
        t_Schet_Mark_Delete = 124,
        t_Schet_Delete = 125,

        /// <summary>
        /// Numbering jumps from 125 to 151; the codes in between are not used by any member, and a
        /// new code placed there must not clash with values stored elsewhere.
        /// </summary>
        t_Shina_Insert = 151,
        t_Shina_Update = 152,
        t_Shina_Delete = 153

    }

    /// <summary>
    /// The dt field defaults to DateTime.MinValue when the struct is not filled in, so a zero date
    /// can mean no value was set.
    /// </summary>
    public struct scData
    {
        public int idF;
        public int idP;
        public double val;
        public DateTime dt;
    }



    // Обработка кодировки ошибок
    public enum ecErrors : Int32
    {
        /// <summary>
        /// Zero means success; every other value is a failure kind, so callers can test against
        /// zero alone.
        /// </summary>
        NO_ERRORS                    =   0 , // Результат без ошибок

        PacketTooShort               =   1 , // пакет короче минимально возможного - уточните в протоколе
        BadStartChar                 =   2 , // не правильно указан стартовый символ пакета - уточните в протоколе
        BadProtocolConfig            =   3 , // неправильная конфигурация протокола
        BadStopChar                  =   4 , // не правильно указан стоповый символ пакета - уточните в протоколе
        BadBufferPointer             =   5 , // в параметрах указан неправильный указатель на буфер
        BadCheckSum                  =   6 , // ошибка при проверке цикловой суммы
        SizeOutOfRange               =   7 , // размер пакета...
        UnknownType                  =   8 , // неизвестный тип ответа
        BadLinkAddres                =   9 , // ошибка в заголовке, указанный адрес абонента не соответствует адресу узла

        BufferTooShort               =  10 , // размер буфера недостаточен для заполнения требуемыми данными

        NotSuported                  =  11 , // не поддерживается
        
        BadNetworkStream             =  12 , // нарушен сетевой поток данных (при получении данных)
        ReadError                    =  13 , // ошибка при чтении данных

        MakePackError                =  14 , // ошибка при формировании пакета на передачу
        WriteError                   =  15 , // ошибка при передаче данных
        RequestFinished              =  16 , // запрос на 3-ем этапе уже закончен
        ProcessDataExcption          =  17 , // ошибка при обработке данных

        /// <summary>
        /// Values 18 and 19 are skipped, so a numeric range check over this enum cannot assume the
        /// codes are contiguous.
        /// </summary>
        NoRequests                   =  20, // заданий не найдено
        SyncMaxError                 =  21 , // ошибка проверки неустойчивой работы связи - уровень максимум


        //-------для модуля читателя---------
        Exception                    =  22,
        ConnectionTimeLimit          =  23,
        WrongCommonAsduAdress        =  24,
        FileOperationError           =  25,//ошибка при работе с файлом
        NoClient                     =  26,
        CreateConnectionFail         =  27,
        DataBaseParametrError        =  28,
        CloseConnectionFail          =  29,
        ParametrError                =  30, //ошибка с параметрами модуля

        PortNotFound                 =  31, //порт не найден
        UnknownResult                =  32, //result неизвестен
        InitError                    =  33, //ошибка при инициализации
        HandShakeError               =  34,
        DataBaseConnectionError      =  35,
        PortError                    =  36, //ошибка работы порта
        DataBaseWriteError           =  37, //ошибка записи в бд

        CloseDeviceError             =  38,
        Cancel                       =  39, //отмена
        NotFullData                  =  40,
        CreateConnectionFail_Busy    =  41,
        NoReadData                   =  42,
        CrcError                     = 43, //crc ошибка
        NoMetersFound                = 44, //Для 3х точек сбора счетчики не найдены
        /// <summary>
        /// Stands far apart from the rest at 100; its comment holds a percent placeholder, so the
        /// text shown for this code carries a value filled in at run time.
        /// </summary>
        MeterTimeDiff                = 100, //Разница со временем счетчика %1%%

    }



    /// <summary>
    /// Структура данных для получения массива данных по координатам из АПРД
    /// </summary>
    public struct SignalData
    {
        /// <summary>
        /// A struct, so it is copied on assignment; changing a copy does not change the element
        /// held in an array.
        /// </summary>
        public int id;
        public int ch;
        public double val;
        public DateTime dt;
        public byte rcode;
        /// <summary>
        /// Declared as object, so a value type stored here is boxed and must be unboxed to its
        /// exact type when read.
        /// </summary>
        public object dval;
    }



    /// <summary>
    /// Тип сигнала
    /// </summary>
    public enum SignalType
    {
        /// <summary>
        /// The zero member is the default of an unassigned field, so a blank signal always reads as
        /// None.
        /// </summary>
        None = 0,
        TI = 1,
        TS = 2,
        TU = 3,
        TD = 4

    }

    /// <summary>
    /// Перечень типов окон редактирования
    /// </summary>
    public enum UserAccessListType
    {
        /// <summary>
        /// Values run from 0 to 7 without gaps, so they can serve as indices into an array of eight
        /// entries.
        /// </summary>
        Uzel = 0,
        Func = 1,
        Scheme = 2,
        Group = 3,
        Fider = 4,
        Report = 5,
        Maket = 6, //!	Слепки суток
        Transport = 7
    }

    /// <summary>
    /// The sign gives the direction: sending is negative, receiving positive, and zero means the
    /// direction is unknown.
    /// </summary>
    public enum TrDirs { SENDING = -1, UNKNOWN = 0, RECEIVING = 1 };

    /// <summary>
    /// Перечень типов схем
    /// </summary>
    public enum eSchemeType
    {
        /// <summary>
        /// Later members take implicit values, so Еlectro is 1, Water 2, Gas 3 and Warm 4; putting
        /// a new member before Warm shifts the later values, while Tele stays at 10 because it is
        /// set explicitly.
        /// </summary>
        None = 0,
        /// <summary>
        /// The first letter of this name is a Cyrillic character, not a Latin E, so searching for
        /// it with Latin text will not find it.
        /// </summary>
        Еlectro,
        Water, //! Вода
        Gas, //! Газ
        Warm,  //! Теплоснабжение
        Tele = 10
    };

    /// <summary>
    /// Тип изображения для фона схем
    /// </summary>
    public enum eBackImageType
    {
        /// <summary>
        /// Stored as 0 or 1, so any other integer read back has no matching member.
        /// </summary>
        Bitmap = 0,   //растровый 
        Metafile = 1  //векторный
    };

    public struct sElementVisible
    {
        public ElementList Element;
        public bool isVisible;
    }

    public struct StateRec
    {
        public int objref; // ссылка на объект
        public int val; //
        public string denom;
    }

    public enum eResizeType
    {
        /// <summary>
        /// Only the first member has an explicit value; the rest follow as 1, 2 and 3, so changing
        /// the order changes the stored numbers.
        /// </summary>
        Proportionally = 0,
        NoProportionally,
        OnlyHeight,
        OnlyWidth

    };


}
