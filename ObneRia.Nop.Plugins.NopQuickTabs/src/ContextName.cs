namespace ObneRia.Nop.Plugins.NopQuickTabs
{
    /// <summary>
    /// The name of the plugin's object context and of its connection.
    /// </summary>
    public static class ContextName
    {
        public const string Name = "nop_object_context_quick_tabs";
    }
}
