/*
 * Carries one language's values for a slider image, with LanguageId selecting the language for the
 * display text, URL and alt text.
 */
using System.Web.Mvc;
using Nop.Web.Framework;
using Nop.Web.Framework.Localization;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin
{
    public class SliderImageLocalizedModel : ILocalizedModelLocal
    {
        public int LanguageId { get; set; }

        /// <summary>
        /// AllowHtml lets this field accept markup on post without the request validation error
        /// that ASP.NET MVC raises for HTML input.
        /// </summary>
        [AllowHtml]
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.SliderImage.DisplayText")]
        public string DisplayText { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.SliderImage.Url")]
        public string Url { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.SliderImage.Alt")]
        public string Alt { get; set; }
    }
}
