/*
 * Overrides page title generation so that a per-store setting can suppress the default store
 * title. GenerateTitle resolves the setting service and the current store from the engine
 * container on every call and reads a boolean key for that store. When the key is true, it calls
 * the base builder with addDefaultTitle forced to false; otherwise the caller's flag passes
 * through unchanged.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Seo;
using Nop.Core.Infrastructure;
using Nop.Services.Caching;
using Nop.Services.Configuration;
using Nop.Services.Seo;
using Nop.Web.Framework.UI;

namespace ObneRia.Nop.Plugins.Core.Services
{
    public class PageHeadBuildernorveRia : PageHeadBuilder
    {
        public PageHeadBuildernorveRia(CachingSettings cachingSettings,
            CommonSettings commonSettings,
            IActionContextAccessor actionContextAccessor,
            ICacheKeyService cacheKeyService,
            IWebHostEnvironment webHostingEnvironment,
            INopFileProvider fileProvider,
            IStaticCacheManager cacheManager,
            IUrlHelperFactory urlHelperFactory,
            IUrlRecordService urlRecordService,
            SeoSettings seoSettings) : base(cachingSettings, commonSettings, actionContextAccessor, cacheKeyService, webHostingEnvironment, fileProvider, cacheManager, urlHelperFactory, urlRecordService, seoSettings)
        {
        }

        public override string GenerateTitle(bool addDefaultTitle)
        {
            var settingService = EngineContext.Current.Resolve<ISettingService>();
            var currentStoreId = EngineContext.Current.Resolve<IStoreContext>().CurrentStore.Id;

            // A missing key reads as false, so the caller's choice stands unless the setting is
            // turned on. The last argument lets a shared value apply when no store-specific value
            // exists.
            if (settingService.GetSettingByKey<bool>("smartseosettings.removedefaulttitle", false, currentStoreId, true))
            {
                return base.GenerateTitle(false);
            }

            return base.GenerateTitle(addDefaultTitle);
        }
    }
}
