/*
 * Keeps quick tabs and their links to products, categories and manufacturers in four repositories,
 * one per entity type. Every link list is read through Ordered, and every write is guarded by
 * Checked, which throws ArgumentNullException named after the parameter. DeleteTab reads the tab's
 * links of each kind through the by-tab queries and deletes them one by one with the single-link
 * delete methods before deleting the tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Data;
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Services
{
    /// <summary>
    /// Tabs and their links to products, categories and manufacturers over the plugin's
    /// repositories. Links are listed in their display order; deleting a tab deletes its links, as
    /// the required keys of the maps do.
    /// </summary>
    public class TabService : ITabService
    {
        private readonly IRepository<Tab> _tabRepository;
        private readonly IRepository<ProductTab> _productTabRepository;
        private readonly IRepository<CategoryTab> _categoryTabRepository;
        private readonly IRepository<ManufacturerTab> _manufacturerTabRepository;

        public TabService(IRepository<Tab> tabRepository, IRepository<ProductTab> productTabRepository,
            IRepository<CategoryTab> categoryTabRepository, IRepository<ManufacturerTab> manufacturerTabRepository)
        {
            _tabRepository = tabRepository;
            _productTabRepository = productTabRepository;
            _categoryTabRepository = categoryTabRepository;
            _manufacturerTabRepository = manufacturerTabRepository;
        }

        /// <summary>
        /// Tabs have no display order of their own here; they come back by ascending id, sorted in
        /// the query.
        /// </summary>
        public IList<Tab> GetAllTabs()
        {
            return _tabRepository.Table.OrderBy(t => t.Id).ToList();
        }

        /// <summary>
        /// Zero means no tab and returns null without touching the repository; every other id,
        /// negative included, is passed on. The by-id lookups of the three link kinds follow the
        /// same rule.
        /// </summary>
        public Tab GetTabById(int tabId)
        {
            return tabId == 0 ? null : _tabRepository.GetById(tabId);
        }

        public void InsertTab(Tab tab)
        {
            _tabRepository.Insert(Checked(tab, "tab"));
        }

        public void DeleteTab(Tab tab)
        {
            // Checked runs first because tab.Id is read below; a null tab throws before anything
            // is deleted.
            Checked(tab, "tab");
            // The by-tab queries return finished lists, so deleting rows inside the loop does not
            // disturb the enumeration. Links go before the tab, so no link row is left referring
            // to a removed tab.
            foreach (var productTab in GetAllProductTabsByTabId(tab.Id))
                DeleteProductTab(productTab);
            foreach (var categoryTab in GetAllCategoryTabsByTabId(tab.Id))
                DeleteCategoryTab(categoryTab);
            foreach (var manufacturerTab in GetAllManufacturerTabsByTabId(tab.Id))
                DeleteManufacturerTab(manufacturerTab);
            _tabRepository.Delete(tab);
        }

        public void UpdateTab(Tab tab)
        {
            _tabRepository.Update(Checked(tab, "tab"));
        }

        /// <summary>
        /// All links of this kind over every tab, read wholly into memory to be sorted.
        /// </summary>
        public IList<ProductTab> GetAllProductTabs()
        {
            return Ordered(_productTabRepository.Table, pt => pt.DisplayOrder);
        }

        public ProductTab GetProductTabById(int productTabId)
        {
            return productTabId == 0 ? null : _productTabRepository.GetById(productTabId);
        }

        public void InsertProductTab(ProductTab productTab)
        {
            _productTabRepository.Insert(Checked(productTab, "productTab"));
        }

        public void UpdateProductTab(ProductTab productTab)
        {
            _productTabRepository.Update(Checked(productTab, "productTab"));
        }

        public void DeleteProductTab(ProductTab productTab)
        {
            _productTabRepository.Delete(Checked(productTab, "productTab"));
        }

        /// <summary>
        /// A product's links across all tabs, in display order; the category and manufacturer
        /// queries below work the same way.
        /// </summary>
        public IList<ProductTab> GetAllProductTabsByProductId(int productId)
        {
            return Ordered(_productTabRepository.Table.Where(pt => pt.ProductId == productId), pt => pt.DisplayOrder);
        }

        public IList<ProductTab> GetAllProductTabsByTabId(int tabId)
        {
            return Ordered(_productTabRepository.Table.Where(pt => pt.TabId == tabId), pt => pt.DisplayOrder);
        }

        public IList<CategoryTab> GetAllCategoryTabs()
        {
            return Ordered(_categoryTabRepository.Table, ct => ct.DisplayOrder);
        }

        public CategoryTab GetCategoryTabById(int categoryTabId)
        {
            return categoryTabId == 0 ? null : _categoryTabRepository.GetById(categoryTabId);
        }

        public void InsertCategoryTab(CategoryTab categoryTab)
        {
            _categoryTabRepository.Insert(Checked(categoryTab, "categoryTab"));
        }

        public void UpdateCategoryTab(CategoryTab categoryTab)
        {
            _categoryTabRepository.Update(Checked(categoryTab, "categoryTab"));
        }

        public void DeleteCategoryTab(CategoryTab categoryTab)
        {
            _categoryTabRepository.Delete(Checked(categoryTab, "categoryTab"));
        }

        public IList<CategoryTab> GetAllCategoryTabsByCategoryId(int categoryId)
        {
            return Ordered(_categoryTabRepository.Table.Where(ct => ct.CategoryId == categoryId), ct => ct.DisplayOrder);
        }

        public IList<CategoryTab> GetAllCategoryTabsByTabId(int tabId)
        {
            return Ordered(_categoryTabRepository.Table.Where(ct => ct.TabId == tabId), ct => ct.DisplayOrder);
        }

        public IList<ManufacturerTab> GetAllManufacturerTabs()
        {
            return Ordered(_manufacturerTabRepository.Table, mt => mt.DisplayOrder);
        }

        public ManufacturerTab GetManufacturerTabById(int manufacturerTabId)
        {
            return manufacturerTabId == 0 ? null : _manufacturerTabRepository.GetById(manufacturerTabId);
        }

        public void InsertManufacturerTab(ManufacturerTab manufacturerTab)
        {
            _manufacturerTabRepository.Insert(Checked(manufacturerTab, "manufacturerTab"));
        }

        public void UpdateManufacturerTab(ManufacturerTab manufacturerTab)
        {
            _manufacturerTabRepository.Update(Checked(manufacturerTab, "manufacturerTab"));
        }

        public void DeleteManufacturerTab(ManufacturerTab manufacturerTab)
        {
            _manufacturerTabRepository.Delete(Checked(manufacturerTab, "manufacturerTab"));
        }

        public IList<ManufacturerTab> GetAllManufacturerTabsByManufacturerId(int manufacturerId)
        {
            return Ordered(_manufacturerTabRepository.Table.Where(mt => mt.ManufacturerId == manufacturerId), mt => mt.DisplayOrder);
        }

        public IList<ManufacturerTab> GetAllManufacturerTabsByTabId(int tabId)
        {
            return Ordered(_manufacturerTabRepository.Table.Where(mt => mt.TabId == tabId), mt => mt.DisplayOrder);
        }

        /// <summary>
        /// The key is a compiled delegate, not an expression, so the filter runs in the query but
        /// the sort runs in memory after AsEnumerable loads the matching rows. Equal display orders
        /// are broken by Id, which the BaseEntity constraint supplies: display orders 1, 0, 1 on
        /// ids 5, 7, 3 come back as ids 7, 3, 5.
        /// </summary>
        private static IList<T> Ordered<T>(IQueryable<T> links, Func<T, int> displayOrder) where T : global::Nop.Core.BaseEntity
        {
            return links.AsEnumerable().OrderBy(displayOrder).ThenBy(l => l.Id).ToList();
        }

        /// <summary>
        /// Returns the same instance so a call can wrap the argument inside the repository call;
        /// name becomes the exception's ParamName.
        /// </summary>
        private static T Checked<T>(T entity, string name) where T : class
        {
            if (entity == null)
                throw new ArgumentNullException(name);
            return entity;
        }
    }
}
