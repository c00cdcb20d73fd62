/*
 * Declares the data operations for tabs and for the records linking a tab to a product, category
 * or manufacturer. Every one of the four entity types gets list-all, get-by-id, insert, update and
 * delete. Each of the three link types also gets two filtered lists: one by the owning entity's
 * id, one by the tab's id.
 */
using System.Collections.Generic;
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Services
{
    public interface ITabService
    {
        #region Public methods

        IList<Tab> GetAllTabs();

        /// <summary>
        /// Takes the tab's own id, not a product, category or manufacturer id.
        /// </summary>
        Tab GetTabById(int tabId);

        void InsertTab(Tab tab);

        void DeleteTab(Tab tab);

        void UpdateTab(Tab tab);

        IList<ProductTab> GetAllProductTabs();

        ProductTab GetProductTabById(int productTabId);

        void InsertProductTab(ProductTab productTab);

        void UpdateProductTab(ProductTab productTab);

        void DeleteProductTab(ProductTab productTab);

        /// <summary>
        /// Finds the links from the product side. GetAllProductTabsByTabId below finds the same
        /// link type from the tab side.
        /// </summary>
        IList<ProductTab> GetAllProductTabsByProductId(int productId);

        IList<ProductTab> GetAllProductTabsByTabId(int tabId);

        IList<CategoryTab> GetAllCategoryTabs();

        CategoryTab GetCategoryTabById(int categoryTabId);

        void InsertCategoryTab(CategoryTab categoryTab);

        void UpdateCategoryTab(CategoryTab categoryTab);

        void DeleteCategoryTab(CategoryTab categoryTab);

        IList<CategoryTab> GetAllCategoryTabsByCategoryId(int categoryId);

        IList<CategoryTab> GetAllCategoryTabsByTabId(int tabId);

        IList<ManufacturerTab> GetAllManufacturerTabs();

        ManufacturerTab GetManufacturerTabById(int manufacturerTabId);

        void InsertManufacturerTab(ManufacturerTab manufacturerTab);

        void UpdateManufacturerTab(ManufacturerTab manufacturerTab);

        void DeleteManufacturerTab(ManufacturerTab manufacturerTab);

        IList<ManufacturerTab> GetAllManufacturerTabsByManufacturerId(int manufacturerId);

        IList<ManufacturerTab> GetAllManufacturerTabsByTabId(int tabId);

        #endregion
    }
}
