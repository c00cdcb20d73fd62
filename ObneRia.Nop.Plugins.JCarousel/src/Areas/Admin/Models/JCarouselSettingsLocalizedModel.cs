/*
 * A per-language entry that holds the carousel Title translated for the language given by
 * LanguageId.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Models
{
    public class JCarouselSettingsLocalizedModel : ILocalizedLocaleModel
    {
        public int LanguageId { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.Title")]
        public string Title { get; set; }

    }
}
