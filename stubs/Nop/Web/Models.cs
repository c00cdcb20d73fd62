// Stand-in for the host platform: the public site's models, model factory and cache keys.
using System.Collections.Generic;
using System.Threading.Tasks;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Web.Framework.Models;
using Nop.Web.Models.Media;

namespace Nop.Web.Models.Media
{
    public partial record PictureModel : BaseNopModel
    {
        public string ImageUrl { get; set; }
        public string ThumbImageUrl { get; set; }
        public string FullSizeImageUrl { get; set; }
        public string Title { get; set; }
        public string AlternateText { get; set; }
    }
}

namespace Nop.Web.Models.Catalog
{
    public partial record ProductOverviewModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string SeName { get; set; }
        public string Sku { get; set; }
        /// <summary>
        /// The price is one ready string in this stub, where the host's overview model carries a
        /// nested price model instead.
        /// </summary>
        public string Price { get; set; }
        public bool MarkAsNew { get; set; }
        public IList<PictureModel> PictureModels { get; set; } = new List<PictureModel>();
    }

    public partial record CatalogProductsModel : BaseNopModel
    {
        public IList<ProductOverviewModel> Products { get; set; } = new List<ProductOverviewModel>();
    }

    public partial record CategorySimpleModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public string SeName { get; set; }
        public int? NumberOfProducts { get; set; }
        public bool IncludeInTopMenu { get; set; }
        public List<CategorySimpleModel> SubCategories { get; set; } = new();
    }

    public partial record CategoryModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string SeName { get; set; }
        public CatalogProductsModel CatalogProductsModel { get; set; } = new();
    }

    public partial record ManufacturerModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string SeName { get; set; }
        public CatalogProductsModel CatalogProductsModel { get; set; } = new();
    }

    public partial record SearchModel : BaseNopModel
    {
        public string q { get; set; }
        public CatalogProductsModel CatalogProductsModel { get; set; } = new();
    }

    public partial record ProductDetailsModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string FullDescription { get; set; }
        public string SeName { get; set; }
        public PictureModel DefaultPictureModel { get; set; } = new();
        public IList<PictureModel> PictureModels { get; set; } = new List<PictureModel>();
        public IList<ProductAttributeModel> ProductAttributes { get; set; } = new List<ProductAttributeModel>();

        public partial record ProductAttributeModel : BaseNopEntityModel
        {
            public int ProductId { get; set; }
            public int ProductAttributeId { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string TextPrompt { get; set; }
            public bool IsRequired { get; set; }
            public AttributeControlType AttributeControlType { get; set; }
            public IList<ProductAttributeValueModel> Values { get; set; } = new List<ProductAttributeValueModel>();
        }

        public partial record ProductAttributeValueModel : BaseNopEntityModel
        {
            public string Name { get; set; }
            public string ColorSquaresRgb { get; set; }
            public PictureModel ImageSquaresPictureModel { get; set; }
            public string PriceAdjustment { get; set; }
            public decimal PriceAdjustmentValue { get; set; }
            public bool IsPreSelected { get; set; }
            public int PictureId { get; set; }
        }
    }
}

namespace Nop.Web.Factories
{
    using Nop.Web.Models.Catalog;

    public interface ICatalogModelFactory
    {
        /// <summary>
        /// Only the subcategory method is declared here; the host's catalog model factory also
        /// prepares the category, manufacturer, search and other models.
        /// </summary>
        Task<List<CategorySimpleModel>> PrepareSubCategoriesAsync(int categoryId);
    }
}

namespace Nop.Web.Infrastructure.Cache
{
    public static class NopModelCacheDefaults
    {
        /// <summary>Picture id, secured connection, store id.</summary>
        public static CacheKey ProductAttributeImageSquarePictureModelKey => new("Nop.pres.productattribute.imagesquare.picture-{0}-{1}-{2}");

        /// <summary>Category id, picture size, default picture, language id, secured connection, store id.</summary>
        public static CacheKey CategoryPictureModelKey => new("Nop.pres.category.picture-{0}-{1}-{2}-{3}-{4}-{5}");

        /// <summary>Vendor id, picture size, default picture, language id, secured connection, store id.</summary>
        public static CacheKey VendorPictureModelKey => new("Nop.pres.vendor.picture-{0}-{1}-{2}-{3}-{4}-{5}");

        /// <summary>Manufacturer id, picture size, default picture, language id, secured connection, store id.</summary>
        public static CacheKey ManufacturerPictureModelKey => new("Nop.pres.manufacturer.picture-{0}-{1}-{2}-{3}-{4}-{5}");
    }
}
