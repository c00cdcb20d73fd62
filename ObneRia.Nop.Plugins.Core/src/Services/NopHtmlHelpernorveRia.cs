/*
 * Overrides page-title generation so that a per-store setting can suppress the default title. The
 * setting is read first; when it is true, the default title is dropped no matter what the caller
 * asked for, and otherwise the caller's choice passes straight through.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Hosting;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Seo;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Web.Framework.UI;
using System;
using System.Text.Encodings.Web;
using WebOptimizer;

namespace ObneRia.Nop.Plugins.Core.Services
{
    public class NopHtmlHelpernorveRia : NopHtmlHelper
    {
        /// <summary>
        /// All dependencies are passed unchanged to the base helper.
        /// </summary>
        public NopHtmlHelpernorveRia(
            AppSettings appSettings,
            HtmlEncoder htmlEncoder,
            IActionContextAccessor actionContextAccessor,
            IAssetPipeline assetPipeline,
            Lazy<ILocalizationService> localizationService,
            IStoreContext storeContext,
            IUrlHelperFactory urlHelperFactory,
            IWebHostEnvironment webHostEnvironment,
            SeoSettings seoSettings
            )
            : base(appSettings, htmlEncoder, actionContextAccessor, assetPipeline, localizationService, storeContext, urlHelperFactory, webHostEnvironment, seoSettings)
        { }

        public override async Task<IHtmlContent> GenerateTitleAsync(bool addDefaultTitle = true, string part = "")
        {
            var currentStore = await EngineContext.Current.Resolve<IStoreContext>().GetCurrentStoreAsync();
            // Looks up the key for the current store, falls back to the shared value, and uses
            // false when neither exists. Example: the caller passes true and the setting is true,
            // so the base receives false.
            if ((EngineContext.Current.Resolve<ISettingService>().GetSettingByKeyAsync("smartseosettings.removedefaulttitle", false, currentStore.Id, true)).Result)
            {
                return await base.GenerateTitleAsync(false, part);
            }
            else
            {
                return await base.GenerateTitleAsync(addDefaultTitle, part);
            }
        }
    }
}
