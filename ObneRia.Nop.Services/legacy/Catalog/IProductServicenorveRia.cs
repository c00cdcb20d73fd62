using System;
using System.Collections.Generic;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.Services.Catalog.DTO;

namespace ObneRia.Nop.Services.Catalog
{
    /// <summary>
    /// The older host's synchronous shape of the product lookups: no store, and the first taxable
    /// product variant of a category; also the price bounds of a category's products.
    /// </summary>
    public interface IProductServicenorveRia
    {
        ProductsResultDataDTO SearchProducts(
            int categoryId,
            int manufacturerId,
            bool? featuredProducts,
            decimal? priceMin,
            decimal? priceMax,
            int productTagId,
            string keywords,
            bool searchDescriptions,
            int languageId,
            SpecificationFilterModelDTO specificationFilterModelDTO,
            AttributeFilterModelDTO attributeFilterModelDTO,
            ManufacturerFilterModelDTO manufacturerFilterModelDTO,
            ProductSortingEnum orderBy,
            int pageIndex,
            int pageSize,
            bool includeProductsFromSubcategories = false,
            bool includeDiscounts = false,
            bool showHidden = false);

        IPagedList<Product> GetAllProductsInCategories(List<int> categoriesIds, ProductSortingEnum orderBy, int pageIndex, int pageSize);

        ProductVariant GetFirstTaxableProductVariantInCategory(int categoryId);

        IList<Product> GetFirstNProductsInCategory(int categoryId, int numberOfProducts);

        /// <summary>
        /// The lowest and the highest current price (Item1, Item2) of the category's products.
        /// </summary>
        Tuple<decimal, decimal> GetMinAndMaxProductPriceForCategory(int categoryId, bool includeProductsInSubcategories = false, bool showHidden = false);
    }
}
