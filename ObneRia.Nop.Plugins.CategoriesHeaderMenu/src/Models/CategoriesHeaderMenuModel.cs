/*
 * View model for the header menu, holding ready-made HTML fragments for each list plus the
 * manufacturer flag and the theme name.
 */
using Nop.Web.Models.Catalog;
using System.Web;

namespace ObneRia.Nop.Plugins.CategoriesHeaderMenu.Models
{
    public class CategoriesHeaderMenuModel
    {
        public bool ShowManufacturers { get; set; }

        public string CategoriesHtml { get; set; }

        public string TopLevelCategoriesHtml { get; set; }

        public string ManufacturersHtml { get; set; }

        public string Theme { get; set; }

    }
}
