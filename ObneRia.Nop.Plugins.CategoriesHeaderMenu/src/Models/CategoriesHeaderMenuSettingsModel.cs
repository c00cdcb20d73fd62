/*
 * Admin form for the plugin options, with labels taken from locale resources. Enabled has no field
 * in the stored settings, and the admin controller derives it from the active widget list.
 */
using System.Web;
using System.Web.Mvc;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;

namespace ObneRia.Nop.Plugins.CategoriesHeaderMenu.Models
{
    public class CategoriesHeaderMenuSettingsModel
    {
        [NopResourceDisplayName("ObneRia.CategoriesHeaderMenu.Admin.Settings.Enabled")]
        public bool Enabled { get; set; }

        [NopResourceDisplayName("ObneRia.CategoriesHeaderMenu.Admin.Settings.ShowHomePageTopLevelCategoriesOnly")]
        public bool ShowHomePageTopLevelCategoriesOnly { get; set; }

        [NopResourceDisplayName("ObneRia.CategoriesHeaderMenu.Admin.Settings.ShowManufacturers")]
        public bool ShowManufacturers { get; set; }
    }
}
