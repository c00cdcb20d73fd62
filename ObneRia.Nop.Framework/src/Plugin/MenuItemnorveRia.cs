/*
 * Holds one admin sub-menu entry: its resource-key name and relative route path.
 */
namespace ObneRia.Nop.Framework.Plugin
{
    public struct MenuItemnorveRia
    {
        public string SubMenuName { get; set; }
        public string SubMenuRelativePath { get; set; }
    }
}
