/*
 * Declares how a metadata template string is filled with values read from a category, product or
 * manufacturer view model, returning the substituted text.
 */
using Nop.Web.Models.Catalog;
namespace ObneRia.Nop.Plugins.SmartSEO
{
    public interface ISmartSEOTokenManager
    {
        string GetCategoryMetaDataString(CategoryModel categoryModel, string categoryMetaDataTemplateString);
        string GetProductMetaDataString(ProductDetailsModel productModel, string productMetaDataTemplateString);
        string GetManufacturerMetaDataString(ManufacturerModel manufacturerModel, string manufacturerMetaDataTemplateString);
    }
}
