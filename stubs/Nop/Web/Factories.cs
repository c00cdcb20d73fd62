// Stand-in for the host platform: the public site's product box models.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Media;
using Nop.Services.Catalog;
using Nop.Services.Media;
using Nop.Services.Seo;
using Nop.Web.Models.Catalog;
using Nop.Web.Models.Media;

namespace Nop.Web.Factories
{
    /// <summary>
    /// Builds one overview box per product, in input order: name, slug, formatted price and the
    /// thumbnail URL of its first picture.
    /// </summary>
    public interface IProductModelFactory
    {
        Task<IEnumerable<ProductOverviewModel>> PrepareProductOverviewModelsAsync(IEnumerable<Product> products, bool preparePriceModel = true,
            bool preparePictureModel = true, int? productThumbPictureSize = null, bool prepareSpecificationAttributes = false,
            bool forceRedirectionAfterAddingToCart = false);
    }

    /// <summary>A box per product: name, slug, price and first picture.</summary>
    public class ProductModelFactory : IProductModelFactory
    {
        private readonly IPictureService _pictureService;
        private readonly IUrlRecordService _urlRecordService;
        private readonly IPriceFormatter _priceFormatter;
        private readonly MediaSettings _mediaSettings;

        public ProductModelFactory(IPictureService pictureService, IUrlRecordService urlRecordService, IPriceFormatter priceFormatter, MediaSettings mediaSettings)
        {
            _pictureService = pictureService;
            _urlRecordService = urlRecordService;
            _priceFormatter = priceFormatter;
            _mediaSettings = mediaSettings;
        }

        /// <summary>
        /// In this stub, prepareSpecificationAttributes and forceRedirectionAfterAddingToCart are
        /// ignored, and the price is formatted straight from product.Price with no tax, discount or
        /// currency conversion, unlike nopCommerce's factory.
        /// </summary>
        public async Task<IEnumerable<ProductOverviewModel>> PrepareProductOverviewModelsAsync(IEnumerable<Product> products, bool preparePriceModel = true,
            bool preparePictureModel = true, int? productThumbPictureSize = null, bool prepareSpecificationAttributes = false,
            bool forceRedirectionAfterAddingToCart = false)
        {
            var models = new List<ProductOverviewModel>();
            foreach (var product in products)
            {
                var model = new ProductOverviewModel
                {
                    Id = product.Id,
                    Name = product.Name,
                    ShortDescription = product.ShortDescription,
                    SeName = await _urlRecordService.GetSeNameAsync(product),
                    Sku = product.Sku,
                    MarkAsNew = product.MarkAsNew,
                    Price = preparePriceModel ? await _priceFormatter.FormatPriceAsync(product.Price) : null
                };
                if (preparePictureModel)
                {
                    var picture = (await _pictureService.GetPicturesByProductIdAsync(product.Id, 1)).FirstOrDefault();
                    model.PictureModels.Add(new PictureModel
                    {
                        ImageUrl = (await _pictureService.GetPictureUrlAsync(picture, productThumbPictureSize ?? _mediaSettings.ProductThumbPictureSize)).Url,
                        Title = product.Name,
                        AlternateText = product.Name
                    });
                }
                models.Add(model);
            }
            return models;
        }
    }
}
