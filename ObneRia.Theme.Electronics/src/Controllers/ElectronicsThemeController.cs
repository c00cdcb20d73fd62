/*
 * Two child actions render small footer fragments as raw content. One emits a fixed link that the
 * theme settings' RemoveCopyright flag can switch off. The other fills a localized resource
 * template with the current year and the configured store name. Both actions only read the
 * injected settings and never change them.
 */
namespace ObneRia.Theme.Electronics.Controllers
{
    using System;
    using System.Web.Mvc;
    using ObneRia.Theme.Electronics.Models.Common;
    using global::Nop.Web.Framework.Localization;
    using global::Nop.Core.Domain;
    using global::Nop.Services.Localization;
    using ObneRia.Theme.Electronics.Domain;

    public class ElectronicsThemeController : Controller
    {
        #region Private members

        private readonly ILocalizationService localizationService;
        private readonly StoreInformationSettings storeInformationSettings;
        private readonly ElectronicsThemeSettings electronicsThemeSettings;

        #endregion

        #region Constructors

        public ElectronicsThemeController(
            ILocalizationService localizationService,
            StoreInformationSettings storeInformationSettings,
            ElectronicsThemeSettings electronicsThemeSettings)
        {
            this.localizationService = localizationService;
            this.storeInformationSettings = storeInformationSettings;
            this.electronicsThemeSettings = electronicsThemeSettings;
        }

        #endregion

        #region Actions

        /// <summary>
        /// ChildActionOnly limits this action to being rendered from inside a view, so it cannot be
        /// requested by URL.
        /// </summary>
        [ChildActionOnly]
        public ActionResult NopCommerceCopyright()
        {
            if (this.electronicsThemeSettings.RemoveCopyright)
            {
                // Returning empty content rather than an empty partial leaves no markup in the
                // footer.
                return Content(string.Empty);
            }

            // Shown unless RemoveCopyright is set in the theme settings.
            return Content(@"<a href=""http://www.nopcommerce.com/"" target=""_blank"" alt=""Powered by nopCommerce"">Powered by nopCommerce</a>");
        }

        [ChildActionOnly]
        public ActionResult ContentCopyrightNotice()
        {
            // If the resource text uses a placeholder index above {1}, String.Format throws. Text
            // with no placeholders comes back unchanged.
            string copyrightNoticeString = this.localizationService.GetResource("ObneRia.Themes.Electronics.Common.FooterCopyright");
            // The resource string takes {0} as the current year and {1} as the store name, for
            // example 2024 and the store name.
            copyrightNoticeString = String.Format(copyrightNoticeString, DateTime.Now.Year, this.storeInformationSettings.StoreName);

            // The string is written as is, without HTML encoding, so any markup in the resource
            // text reaches the page.
            return Content(copyrightNoticeString);
        }
        #endregion
    }
}
