/*
 * Plugin options stored through the settings service: a home-page root filter and a manufacturers
 * toggle.
 */
using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.CategoriesHeaderMenu.Domain
{
    public class CategoriesHeaderMenuSettings : ISettings
    {
        public bool ShowHomePageTopLevelCategoriesOnly { get; set; }

        public bool ShowManufacturers { get; set; }
    }
}
