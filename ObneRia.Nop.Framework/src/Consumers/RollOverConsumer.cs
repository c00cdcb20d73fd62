/*
 * Roll-over feature consumer. When the theme's rolloverenabled setting is on, it hands each
 * product box model to the roll-over service, which prepares the product's pictures.
 */
using Nop.Web.Models.Catalog;
using System.Threading.Tasks;
using ObneRia.Nop.Framework.RollOver;
using Nop.Core.Infrastructure;

namespace ObneRia.Nop.Framework.Consumers;

public class RollOverConsumer : BaseProductOverviewModelConsumer
{
    private IRollOverService _rollOverService;

    /// <summary>
    /// Selects the roll-over product lists from BasenorveRiaProductsModel instances.
    /// </summary>
    protected override string Name => "RollOver";
    
    private IRollOverService RollOverService =>
        _rollOverService ??= EngineContext.Current.Resolve<IRollOverService>();

    protected override string GetSettingKeyTemplate() => "{0}themesettings.rolloverenabled";

    protected override async Task PrepareProductModelAsync(ProductOverviewModel model) =>
        await RollOverService.PrepareProductPicturesAsync(model);
}
