namespace ObneRia.Nop.Framework.Constants
{
    /// <summary>
    /// Names of the partial views a theme of the suite gives its route provider.
    /// </summary>
    public static class Partials
    {
        /// <summary>
        /// The theme's top menu.
        /// </summary>
        public const string TopMenu = "TopMenu";
    }
}
