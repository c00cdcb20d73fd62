using System.Collections.Generic;
using ObneRia.Nop.Services.Catalog.DTO;
using Nop.Core;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.Services.Catalog
{
    /// <summary>
    /// Product lookups for the store. The ProductSortingEnum value sets the result order. Page
    /// index and page size select one page of that ordered result. For SearchProducts, a zero
    /// category, manufacturer, product tag or store id, and a null featured flag or price bound,
    /// turn that filter off. The specification, attribute and manufacturer filter DTOs narrow the
    /// results further. GetAllProductsInCategories pages over products in any of the listed
    /// categories. GetFirstTaxableProductVariantInCategory returns null when no taxable product is
    /// found. GetFirstNProductsInCategory takes up to the requested number of products from one
    /// category.
    /// </summary>
    public interface IProductServicenorveRia
    {
        /// <summary>
        /// Search products
        /// </summary>
        /// <param name="categoryId">Category identifier; 0 to load all records</param>
        /// <param name="manufacturerId">Manufacturer identifier; 0 to load all records</param>
        /// <param name="featuredProducts">A value indicating whether to load only featured products; null to load all products</param>
        /// <param name="priceMin">Minimum price; null to load all records</param>
        /// <param name="priceMax">Maximum price; null to load all records</param>
        /// <param name="productTagId">Product tag identifier; 0 to load all records</param>
        /// <param name="keywords">Keywords</param>
        /// <param name="searchDescriptions">A value indicating whether to search by a specified "keyword" in product descriptions</param>
        /// <param name="languageId">Language identifier</param>
        /// <param name="specificationFilterModelDTO">Specification filter</param>
        /// <param name="attributeFilterModelDTO">Attribute filter</param>
        /// <param name="manufacturerFilterModelDTO">Manufacturer filter</param>
        /// <param name="orderBy">Order by</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="includeProductsFromSubcategories">A value indicating whether to include products from subcategories</param>
        /// <param name="includeDiscounts">A value indicating whether to include discounts data</param>
        /// <param name="showHidden">A value indicating whether to show hidden records</param>
        /// <param name="storeId">Store identifier; 0 to load all records</param>
        /// <returns>Products</returns>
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
            bool showHidden = false, 
            int storeId = 0);

        /// <summary>
        /// Gets all products for the specified categories identifiers
        /// </summary>
        /// <param name="categoriesIds">The categories identifiers</param>
        /// <param name="orderBy">Order by</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <returns>Products</returns>
        IPagedList<Product> GetAllProductsInCategories(
            List<int> categoriesIds,
            ProductSortingEnum orderBy,
            int pageIndex, 
            int pageSize);

        /// <summary>
        /// Gets the first taxable product in the given category
        /// </summary>
        /// <param name="categoryId">Category identifier</param>
        /// <returns>First taxable product; otherwise - null</returns>
        Product GetFirstTaxableProductVariantInCategory(int categoryId);

        /// <summary>
        /// Gets the first products in the given category
        /// </summary>
        /// <param name="categoryId">Category identifier</param>
        /// <param name="numberOfProducts">Numbers of products to be retrieved</param>
        /// <returns> Collection of the products</returns>
        IList<Product> GetFirstNProductsInCategory(int categoryId, int numberOfProducts);
    }
}
