namespace ARM
{
    /// <summary>
    /// Типы узлов дерева конфигурации (t_conftree.typedenom)
    /// </summary>
    public static class NodeTypes
    {
        public const string FIDER = "FIDER";
        public const string LINK = "LINK";
        public const string METER = "METER";
        public const string TARIFF = "TARIFF";
    }

    /// <summary>
    /// Оконные сообщения, которые получает главное окно сервера
    /// </summary>
    public enum MessageTypes
    {
        LOG_MESSAGE = ecLogger.WM_ecLOGGER,
        REQUEST_NUMBER = ecLogger.WM_ecLOGGER + 10,
    }
}
