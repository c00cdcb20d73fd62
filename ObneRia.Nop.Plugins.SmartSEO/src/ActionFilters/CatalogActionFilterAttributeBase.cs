/*
 * Gives catalog action filters their services without constructor injection. Each property returns
 * its backing field, resolves the service from the engine's container on first read, and caches it
 * in that field. A setter can supply a different instance instead. The caching is per filter
 * instance, so a service resolved once is reused for as long as that attribute object lives.
 */
using System.Web.Mvc;
using ObneRia.Nop.Services.Configuration;
using Nop.Services.Configuration;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;

namespace ObneRia.Nop.Plugins.SmartSEO.ActionFilters
{
    public abstract class CatalogActionFilterAttributeBase : ActionFilterAttribute
    {
        private ILocalizedSettingService _localizedSettingService;
        private ISettingService _settingService;
        private IWorkContext _workContext;
        private IManufacturerService _manufacturerService;

        internal new ILocalizedSettingService LocalizedSettingService
        {
            get
            {
                // The null-coalescing assignment resolves only while the field is null. After
                // that, every read returns the same cached instance.
                return _localizedSettingService ?? (_localizedSettingService = EngineContext.Current.Resolve<ILocalizedSettingService>());
            }
            // Assigning null here does not disable the service: the next read resolves it from the
            // container again.
            set
            {
                _localizedSettingService = value;
            }
        }

        internal new ISettingService SettingService
        {
            get
            {
                return _settingService ?? (_settingService = EngineContext.Current.Resolve<ISettingService>());
            }
            set
            {
                _settingService = value;
            }
        }

        internal new IWorkContext WorkContext
        {
            get
            {
                return _workContext ?? (_workContext = EngineContext.Current.Resolve<IWorkContext>());
            }
            set
            {
                _workContext = value;
            }
        }

        internal IManufacturerService ManufacturerService
        {
            get
            {
                return _manufacturerService ?? (_manufacturerService = EngineContext.Current.Resolve<IManufacturerService>());
            }
            set
            {
                _manufacturerService = value;
            }
        }
    }
}
