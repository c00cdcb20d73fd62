/*
 * Declares how localized, template-based meta titles, descriptions and keywords are produced for
 * category, product and manufacturer page models, and which character separates keywords.
 */
using Nop.Web.Models.Catalog;
namespace ObneRia.Nop.Plugins.SmartSEO
{
    public interface ISmartSEOHelper
    {
        char GetKeyWordsSeparator();

        /// <summary>
        /// Each of the nine getters takes the page's view model and returns the finished text for
        /// one meta field.
        /// </summary>
        string GetLocalizedTemplatedMetaTitleForCategory(CategoryModel categoryModel);
        string GetLocalizedTemplatedMetaDescriptionForCategory(CategoryModel categoryModel);
        string GetLocalizedTemplatedMetaKeywordsForCategory(CategoryModel categoryModel);

        string GetLocalizedTemplatedMetaTitleForProduct(ProductDetailsModel productModel);
        string GetLocalizedTemplatedMetaDescriptionForProduct(ProductDetailsModel productModel);
        string GetLocalizedTemplatedMetaKeywordsForProduct(ProductDetailsModel productModel);

        string GetLocalizedTemplatedMetaTitleForManufacturer(ManufacturerModel manufacturerModel);
        string GetLocalizedTemplatedMetaDescriptionForManufacturer(ManufacturerModel manufacturerModel);
        string GetLocalizedTemplatedMetaKeywordsForManufacturer(ManufacturerModel manufacturerModel);
    }
}
