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

}
