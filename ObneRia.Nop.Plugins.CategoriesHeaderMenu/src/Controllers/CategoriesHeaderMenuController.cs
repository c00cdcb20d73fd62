/*
 * Renders the storefront header menu as prebuilt HTML list markup for categories, for top-level
 * categories and, optionally, for manufacturers. The public action reads the current category from
 * route data and falls back to the first category of the current product. It then gets a model
 * from a cache keyed by category and working language. On a cache miss the builder walks the
 * category tree recursively, marks the selected category active and HTML-encodes the localized
 * names. Entries live in a named static cache that the event consumer and the admin controller
 * clear by key prefix.
 */
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Services.Catalog;
using Nop.Web.Controllers;
using System.Text;
using System.Web.Mvc;
using Nop.Core.Domain.Cms;
using System;
using System.Linq;
using Nop.Core.Caching;
using ObneRia.Nop.Core.Helpers;
using ObneRia.Nop.Plugins.CategoriesHeaderMenu.Models;
using ObneRia.Nop.Plugins.CategoriesHeaderMenu.Domain;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Services.Seo;
using ObneRia.Nop.Framework.Theme;

namespace ObneRia.Nop.Plugins.CategoriesHeaderMenu.Controllers
{
    public class CategoriesHeaderMenuController : BaseNopController
    {
        private readonly ICategoryService categoryService;
        private readonly IManufacturerService manufacturerService;
        private readonly IWorkContext workContext;
        private readonly CategoriesHeaderMenuSettings categoriesHeaderMenuSettings;
        private readonly ICacheManager cacheManager;

        public CategoriesHeaderMenuController(ICategoryService categoryService,
            IManufacturerService manufacturerService,
            IWorkContext workContext,
            CategoriesHeaderMenuSettings categoriesHeaderMenuSettings)
        {
            this.categoryService = categoryService;
            this.manufacturerService = manufacturerService;
            this.workContext = workContext;
            this.categoriesHeaderMenuSettings = categoriesHeaderMenuSettings;
            this.cacheManager = EngineContext.Current.ContainerManager.Resolve<ICacheManager>("ObneRia_cache_static");
        }
        public ActionResult CategoriesHeaderMenu()
        {
            // When the plugin is not installed, the action returns plain text instead of the
            // partial view and builds no menu.
            if (!PluginHelper.IsPluginInstalled("ObneRia.Nop.Plugins.CategoriesHeaderMenu"))
            {
                return Content("Module not installed");
            }

            CategoriesHeaderMenuModel model = this.GetModelData();

            return PartialView("CategoriesHeaderMenu", model);
        }
        private CategoriesHeaderMenuModel GetModelData()
        {
            int categoryId = 0;
            if (this.Url.RequestContext.RouteData.Values.Keys.Contains("categoryId"))
            {
                // Convert.ToInt32 throws a FormatException if the route value is not numeric.
                categoryId = Convert.ToInt32(this.Url.RequestContext.RouteData.Values["categoryId"].ToString());
            }
            int productId = 0;
            if (this.Url.RequestContext.RouteData.Values.Keys.Contains("productId"))
            {
                productId = Convert.ToInt32(this.Url.RequestContext.RouteData.Values["productId"].ToString());
            }

            var category = categoryService.GetCategoryById(categoryId);
            // On a product page there is no categoryId, so the product's first category mapping,
            // in the order the service returns them, becomes the highlighted category.
            if (category == null && productId > 0)
            {
                var productCategories = categoryService.GetProductCategoriesByProductId(productId);
                if (productCategories.Count > 0)
                {
                    category = productCategories[0].Category;
                    categoryId = category.Id;
                }
            }

            // The model for category 0 has no active item and is the one kept when no category
            // could be found.
            CategoriesHeaderMenuModel model = GetModelData(0);
            if (categoryId != 0)
            {
                // For category 12 in language 1 this key is
                // CategoriesHeaderMenuModelDisplayProvider-12-1, the same key that
                // GetModelData(int) builds.
                var cacheKey = string.Format("CategoriesHeaderMenuModelDisplayProvider-{0}-{1}", categoryId, this.workContext.WorkingLanguage.Id);
                model = this.cacheManager.Get(cacheKey, () =>
                {
                    return GetModelData(categoryId);
                });
            }

            // Theme is set again after the cache lookup, so the returned model carries the current
            // plugin theme even if the cached one was built earlier.
            model.Theme = ThemeHelper.GetPluginTheme("ObneRia.Nop.Plugins.CategoriesHeaderMenu");

            return model;
        }

        private CategoriesHeaderMenuModel GetModelData(int categoryId)
        {
            // There is one cache entry for each category and language pair, because both the
            // active class and the localized names differ between pairs.
            string cacheKey = string.Format("CategoriesHeaderMenuModelDisplayProvider-{0}-{1}", categoryId, this.workContext.WorkingLanguage.Id);

            CategoriesHeaderMenuModel model = this.cacheManager.Get(cacheKey, () =>
            {
                return this.GetModelFromCache(categoryId);
            });

            return model;
        }

        private CategoriesHeaderMenuModel GetModelFromCache(int categoryId)
        {
            // Builds a fresh model from the catalog services. The cache calls this as its factory
            // when it has no entry.
            var model = new CategoriesHeaderMenuModel();

            model.ShowManufacturers = this.categoriesHeaderMenuSettings.ShowManufacturers;
            model.ManufacturersHtml = this.GetManufacturersHtml();
            model.Theme = ThemeHelper.GetPluginTheme("ObneRia.Nop.Plugins.CategoriesHeaderMenu");

            this.SetCategoriesModel(categoryId, model);
            return model;
        }

        private void SetCategoriesModel(int selectedCategoryId, CategoriesHeaderMenuModel model)
        {
            var topLevelCategories = this.categoryService.GetAllCategoriesByParentCategoryId(0);

            var showHomePageTopLevelCategoriesOnly = this.categoriesHeaderMenuSettings.ShowHomePageTopLevelCategoriesOnly;
            if (showHomePageTopLevelCategoriesOnly)
            {
                // When this setting is on, only root categories flagged for the home page appear,
                // but their subcategories are still included in full.
                topLevelCategories = topLevelCategories.Where(c => c.ShowOnHomePage).ToList();
            }

            StringBuilder menuBuilder = new StringBuilder();
            StringBuilder topLevelMenuBuilder = new StringBuilder();

            foreach (var topLevelCategory in topLevelCategories)
            {
                // Both lists are built in the same pass, so the flat list and the nested tree
                // contain the same root categories in the same order.
                this.AddTopLevelCategorySubTree(topLevelMenuBuilder, topLevelCategory, selectedCategoryId);
                this.AddSubTree(menuBuilder, topLevelCategory, selectedCategoryId);
            }

            model.CategoriesHtml = menuBuilder.ToString();
            model.TopLevelCategoriesHtml = topLevelMenuBuilder.ToString();
        }

        private string GetManufacturersHtml()
        {
            // When manufacturers are hidden, the HTML is empty and the manufacturer service is not
            // queried.
            if (this.categoriesHeaderMenuSettings.ShowManufacturers)
            {
                var manufacturers = this.manufacturerService.GetAllManufacturers();

                StringBuilder menuBuilder = new StringBuilder();

                foreach (var manufacturer in manufacturers)
                {
                    this.AddManufacturerSubTree(menuBuilder, manufacturer);
                }

                return menuBuilder.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Appends one li holding the category's link, plus a nested ul of its children, recursing
        /// until a category has no subcategories. Every nested list gets the class level_1 at any
        /// depth. Only the exact selected category gets the active class, not its ancestors.
        /// </summary>
        private void AddSubTree(StringBuilder menuBuilder, Category category, int selectedCategoryId)
        {
            // Without a current customer the raw name is used; otherwise the name is localized to
            // the working language.
            var name = workContext.CurrentCustomer == null ? category.Name : category.GetLocalized(x => x.Name, workContext.WorkingLanguage.Id, true, true);
            var categoryUrl = this.Url.RouteUrl("Category", new { SeName = category.GetSeName() });

            if (category.Id == selectedCategoryId)
            {
                menuBuilder.Append("<li class=\"active has-sub\">");
            }
            else
            {
                menuBuilder.Append("<li class=\"has-sub\">");
            }

            // The encoded name fills both the title attribute and the visible span.
            menuBuilder.AppendFormat("<a href=\"{0}\" title=\"{1}\"><span>{1}</span></a>", categoryUrl, System.Web.HttpUtility.HtmlEncode(name));

            var subcategories = this.categoryService.GetAllCategoriesByParentCategoryId(category.Id);
            // No empty ul is emitted: a leaf category closes its li directly.
            if (subcategories != null && subcategories.Count > 0)
            {
                menuBuilder.Append("<ul class=\"level_1\">");
                foreach (var subcategory in subcategories)
                {
                    this.AddSubTree(menuBuilder, subcategory, selectedCategoryId);
                }
                menuBuilder.Append("</ul>");
            }
            menuBuilder.Append("</li>");
        }

        /// <summary>
        /// Emits the same li and link as AddSubTree but without children, for the flat top-level
        /// list.
        /// </summary>
        private void AddTopLevelCategorySubTree(StringBuilder menuBuilder, Category category, int selectedCategoryId)
        {
            var name = workContext.CurrentCustomer == null ? category.Name : category.GetLocalized(x => x.Name, workContext.WorkingLanguage.Id, true, true);
            var categoryUrl = this.Url.RouteUrl("Category", new { SeName = category.GetSeName() });

            if (category.Id == selectedCategoryId)
            {
                menuBuilder.Append("<li class=\"active has-sub\">");
            }
            else
            {
                menuBuilder.Append("<li class=\"has-sub\">");
            }
            menuBuilder.AppendFormat("<a href=\"{0}\" title=\"{1}\"><span>{1}</span></a>", categoryUrl, System.Web.HttpUtility.HtmlEncode(name));

            menuBuilder.Append("</li>");
        }

        /// <summary>
        /// Manufacturer items never get the active class, because selection is tracked only through
        /// the category id.
        /// </summary>
        private void AddManufacturerSubTree(StringBuilder menuBuilder, Manufacturer manufacturer)
        {
            var name = workContext.CurrentCustomer == null ? manufacturer.Name : manufacturer.GetLocalized(x => x.Name, workContext.WorkingLanguage.Id, true, true);
            var manufacturerUrl = this.Url.RouteUrl("Manufacturer", new { SeName = manufacturer.GetSeName() });

            menuBuilder.Append("<li class=\"has-sub\">");
            menuBuilder.AppendFormat("<a href=\"{0}\" title=\"{1}\"><span>{1}</span></a>", manufacturerUrl, System.Web.HttpUtility.HtmlEncode(name));

            menuBuilder.Append("</li>");
        }

    }
}
