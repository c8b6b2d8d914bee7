namespace ARM.Common
{
    /// <summary>
    /// Priority of a script result.
    /// </summary>
    public enum ScriptResultPriority
    {
        High,
        Middle,
        Low,
    }
}
