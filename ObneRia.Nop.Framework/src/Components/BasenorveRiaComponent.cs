/*
 * Gives derived view components lazy access to the localization, URL record, customer and static
 * cache services, each resolved from the engine's service container.
 */
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Web.Framework.Components;
using Nop.Services.Seo;
using Nop.Core.Infrastructure;
using Nop.Core.Caching;

namespace ObneRia.Nop.Framework.Components;

public abstract class BasenorveRiaComponent : NopViewComponent
{
    private ILocalizationService _localizationService;
    private IUrlRecordService _urlRecordService;
    private ICustomerService _customerService;
    private IStaticCacheManager _staticCacheManager;

    /// <summary>
    /// Each property resolves its service on first read and keeps it in the backing field, so later
    /// reads on the same component reuse that instance.
    /// </summary>
    protected ILocalizationService LocalizationService =>
        _localizationService ??= EngineContext.Current.Resolve<ILocalizationService>();

    protected IUrlRecordService UrlRecordService =>
        _urlRecordService ??= EngineContext.Current.Resolve<IUrlRecordService>();

    protected ICustomerService CustomerService =>
        _customerService ??= EngineContext.Current.Resolve<ICustomerService>();

    protected IStaticCacheManager StaticCacheManager =>
        _staticCacheManager ??= EngineContext.Current.Resolve<IStaticCacheManager>();
}
