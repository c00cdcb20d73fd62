/*
 * Carousel feature consumer, switched on by the theme's productboxesimagescarouselenabled setting.
 * It uses the picture service and media settings, both resolved lazily, to fill each product box's
 * custom properties.
 */
using Nop.Services.Media;
using Nop.Web.Models.Catalog;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;
using Nop.Core.Domain.Media;

namespace ObneRia.Nop.Framework.Consumers;

/// <summary>
/// Adds the product's thumbnail URLs to its box when it has at least two pictures.
/// </summary>
public class ProductBoxPicturesCarouselConsumer : BaseProductOverviewModelConsumer
{
    private IPictureService _pictureService;
    private MediaSettings _mediaSettings;

    protected override string Name => "ProductBoxPicturesCarousel";

    private IPictureService PictureService =>
        _pictureService ??= EngineContext.Current.Resolve<IPictureService>();

    private MediaSettings MediaSettings =>
        _mediaSettings ??= EngineContext.Current.Resolve<MediaSettings>();

    protected override string GetSettingKeyTemplate() => "{0}themesettings.productboxesimagescarouselenabled";

    protected override async Task PrepareProductModelAsync(ProductOverviewModel model)
    {
        // A model reached through more than one event path keeps its first list, and the Add below
        // runs only once per model.
        if (model.CustomProperties.ContainsKey("ProductCarouselImages"))
        {
            return;
        }

        var productPictures = await PictureService.GetPicturesByProductIdAsync(model.Id);

        // Zero or one picture gives nothing to rotate through.
        if (productPictures.Count <= 1)
        {
            return;
        }

        // The lambda reads the _pictureService field, which the PictureService property call above
        // has already filled. URLs are built at the configured thumbnail size, in picture order.
        model.CustomProperties.Add("ProductCarouselImages", await productPictures.SelectAwait(async x => await _pictureService.GetPictureUrlAsync(x.Id, MediaSettings.ProductThumbPictureSize)).ToListAsync());
    }
}
