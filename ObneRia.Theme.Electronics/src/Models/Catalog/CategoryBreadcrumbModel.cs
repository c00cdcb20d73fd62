/*
 * View model for the breadcrumb partial. It holds a flag for whether to show the breadcrumb, the
 * categories ordered from root down, and an optional product whose localized name the controller
 * sets on product pages. The constructor creates an empty list, so the controller can add to it
 * directly.
 */
namespace ObneRia.Theme.Electronics.Models.Catalog
{
    using System.Collections.Generic;
    using ObneRia.Theme.Electronics.Models.Common;
        
    public class CategoryBreadcrumbModel
    {
        #region Constructors
        
        public CategoryBreadcrumbModel()
        {
            this.CategoryBreadcrumb = new List<CategoryModel>();
        }

        #endregion

        #region Properties

        public bool DisplayCategoryBreadcrumb
        {
            get;
            set;
        }

        public IList<CategoryModel> CategoryBreadcrumb
        {
            get;
            set;
        }

        public CompareProductsProductModel Product
        {
            get;
            set;
        }

        #endregion
    }
}
