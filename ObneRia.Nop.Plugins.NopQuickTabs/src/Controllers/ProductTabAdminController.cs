/*
 * Administers the links that attach tabs to catalog items: manufacturer-to-tab, category-to-tab
 * and product-to-tab. It also serves the product search grids used to pick products. Grid actions
 * answer Telerik grid requests with JSON holding the rows and a total, and each insert, update or
 * delete ends by calling the matching list action. The two popups work in pairs: a GET builds the
 * first view, a list action serves later grid requests, and a POST carrying a "save" form value
 * inserts the chosen links, skipping any that already exist. Most actions check the catalog
 * management permission first, and private helpers turn stored links into grid rows by looking up
 * display names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Nop.Admin.Controllers;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Common;
using Nop.Services.Catalog;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Web.Framework.Controllers;
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;
using ObneRia.Nop.Plugins.NopQuickTabs.Models;
using ObneRia.Nop.Plugins.NopQuickTabs.ModelMapping;
using ObneRia.Nop.Plugins.NopQuickTabs.Services;
using Nop.Admin;
using Telerik.Web.Mvc;
using Nop.Admin.Models.Catalog;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Controllers
{
    /// <summary>
    /// Keeps no state of its own between requests beyond the services held in read-only fields,
    /// which are assigned once in the constructor.
    /// </summary>
    public class ProductTabAdminController : BaseNopController
    {
        private readonly ITabService tabService;
        private readonly IProductService productService;
        private readonly ICategoryService categoryService;
        private readonly IManufacturerService manufacturerService;
        private readonly IWorkContext workContext;
        private readonly ILocalizationService localizationService;
        private readonly ILocalizedEntityService localizedEntityService;
        private readonly IPermissionService permissionService;
        /// <summary>
        /// Supplies GridPageSize, the page size used for the first, unfiltered page of products in
        /// TabAddProductPopup and List; later pages use the size sent by the grid.
        /// </summary>
        private readonly AdminAreaSettings adminAreaSettings;

        /// <summary>
        /// Receives each service through its parameters and stores it unchanged; no action uses a
        /// field before this has run.
        /// </summary>
        public ProductTabAdminController(ITabService tabService, IProductService productService,
                                  ICategoryService categoryService, IManufacturerService manufacturerService,
                                  IWorkContext workContext, ILocalizationService localizationService, ILocalizedEntityService localizedEntityService,
                                  IPermissionService permissionService, AdminAreaSettings adminAreaSettings)
        {
            this.tabService = tabService;
            this.productService = productService;
            this.categoryService = categoryService;
            this.manufacturerService = manufacturerService;
            this.workContext = workContext;
            this.localizationService = localizationService;
            this.localizedEntityService = localizedEntityService;
            this.permissionService = permissionService;
            this.adminAreaSettings = adminAreaSettings;
        }

        /// <summary>
        /// NonAction stops MVC from routing requests to this public method. For each locale entry
        /// it saves two localized values, DisplayName and Description, against the tab for that
        /// entry's language. An empty Locales list saves nothing. The method does no permission
        /// check of its own.
        /// </summary>
        [NonAction]
        public void UpdateLocales(Tab tab, TabModel model)
        {
            foreach (var local in model.Locales)
            {
                this.localizedEntityService.SaveLocalizedValue(tab,
                                                               x => x.DisplayName,
                                                               local.DisplayName,
                                                               local.LanguageId);
                this.localizedEntityService.SaveLocalizedValue(tab,
                                                               x => x.Description,
                                                               local.Description,
                                                               local.LanguageId);
            }
        }

        /// <summary>
        /// Answers the manufacturer grid of one tab by mapping each stored link to a row through
        /// PrepareTabManufacturerModel. The whole list goes back in one response and Total is its
        /// count, so with 7 links the grid receives 7 rows and a total of 7.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        [HttpPost]
        public ActionResult TabManufacturerList(GridCommand command, int tabId)
        {
            // Every grid and popup action requires the catalog management permission and returns
            // the access-denied view without it.
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();
            var tabsManufacturer = this.tabService.GetAllManufacturerTabsByTabId(tabId);
            var gridModel = new GridModel<TabManufacturerModel>
            {
                Data = tabsManufacturer
                .Select(x =>
                {
                    return this.PrepareTabManufacturerModel(x);
                }).ToList(),
                Total = tabsManufacturer.Count()
            };

            // The grid's custom binding reads the Data and Total properties of the serialized
            // GridModel.
            return new JsonResult
            {
                Data = gridModel
            };
        }

        /// <summary>
        /// Builds the new link only from the posted tab id, manufacturer id and display order.
        /// Nothing here looks for an existing link, so posting a manufacturer already on the tab
        /// stores a second row for it.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult TabManufacturerInsert(GridCommand command, TabManufacturerModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            var tabManufacturer =
                new ManufacturerTab
                {
                    TabId = model.TabId,
                    ManufacturerId = model.ManufacturerId,
                    DisplayOrder = model.DisplayOrder
                };

            this.tabService.InsertManufacturerTab(tabManufacturer);

            // Every insert, update and delete ends by returning the current list for the affected
            // tab, so the grid redraws from stored data.
            return this.TabManufacturerList(command, model.TabId);
        }

        /// <summary>
        /// Only the manufacturer and display order are copied from the post. The stored TabId is
        /// kept, and the refreshed list is built for that stored tab rather than for any tab id in
        /// the posted model.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult TabManufacturerUpdate(GridCommand command, TabManufacturerModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();
            var tabManifacturer = this.tabService.GetManufacturerTabById(model.Id);
            // A missing link raises an ArgumentException instead of returning a grid, so the
            // request fails for the grid.
            if (tabManifacturer == null)
                throw new ArgumentException("No tab manufacturer found with the specified id");

            tabManifacturer.ManufacturerId = model.ManufacturerId;
            tabManifacturer.DisplayOrder = model.DisplayOrder;

            this.tabService.UpdateManufacturerTab(tabManifacturer);

            return this.TabManufacturerList(command, tabManifacturer.TabId);
        }

        /// <summary>
        /// The id here is the link's own id, not the manufacturer's.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult TabManufacturerDelete(int id, GridCommand command)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();
            var tabManifacturer = this.tabService.GetManufacturerTabById(id);
            if (tabManifacturer == null)
                throw new ArgumentException("No tab manufacturer found with the specified id");

            // The tab id is read before the delete, so the refreshed list can still be produced
            // after the link is gone.
            var tabId = tabManifacturer.TabId;
            this.tabService.DeleteManufacturerTab(tabManifacturer);

            return this.TabManufacturerList(command, tabId);
        }

        /// <summary>
        /// Same flow as the manufacturer list: every category link of the tab is returned at once,
        /// each row built by PrepareTabCategoryModel, with Total as the list's count.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        [HttpPost]
        public ActionResult TabCategoryList(GridCommand command, int tabId)
        {
            if (!permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();
            var tabsCategories = this.tabService.GetAllCategoryTabsByTabId(tabId);

            var gridModel = new GridModel<TabCategoryModel>
            {
                Data = tabsCategories
                .Select(x =>
                {
                    return this.PrepareTabCategoryModel(x);
                }).ToList(),
                Total = tabsCategories.Count
            };

            return new JsonResult
            {
                Data = gridModel
            };
        }

        /// <summary>
        /// As with manufacturers, no existing link is looked for, so the same category can be
        /// attached to the tab more than once.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult TabCategoryInsert(GridCommand command, TabCategoryModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            var tabCategory =
                new CategoryTab
                {
                    TabId = model.TabId,
                    CategoryId = model.CategoryId,
                    DisplayOrder = model.DisplayOrder
                };

            this.tabService.InsertCategoryTab(tabCategory);

            return this.TabCategoryList(command, model.TabId);
        }

        /// <summary>
        /// Changes only the category and display order of an existing link. The refreshed list uses
        /// the link's stored tab id.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult TabCategoryUpdate(GridCommand command, TabCategoryModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            var tabCategory = this.tabService.GetCategoryTabById(model.Id);
            if (tabCategory == null)
                throw new ArgumentException("No tab category found with the specified id");

            tabCategory.CategoryId = model.CategoryId;
            tabCategory.DisplayOrder = model.DisplayOrder;

            this.tabService.UpdateCategoryTab(tabCategory);

            return this.TabCategoryList(command, tabCategory.TabId);
        }

        /// <summary>
        /// Looks up the link by its own id and fails with an ArgumentException when none exists.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult TabCategoryDelete(int id, GridCommand command)
        {
            if (!permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();
            var productTab = this.tabService.GetCategoryTabById(id);
            if (productTab == null)
                throw new ArgumentException("No tab category found with the specified id");
            // The owning tab id is kept before deletion so the category list for that tab can be
            // rebuilt.
            var tabId = productTab.TabId;
            this.tabService.DeleteCategoryTab(productTab);

            return this.TabCategoryList(command, tabId);
        }


        /// <summary>
        /// Serves the product grid of one tab, with each row carrying the product name and the
        /// tab's system name for display. It takes no GridCommand, so no paging is applied.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult TabProductTabsList(int tabId)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();
            var productTabsList = this.tabService.GetAllProductTabsByTabId(tabId);
            // Rows whose product is marked deleted are left out of the grid, and Total is counted
            // after that filter, so it matches the rows shown. Each product is looked up once here
            // and again when the row is built below.
            productTabsList = productTabsList.Where(x=>!this.productService.GetProductById(x.ProductId).Deleted).ToList();
            
            // Data is left as an unmaterialized Select, so the product and tab lookups for each
            // row run when the JSON result is written, after this method has returned.
            var gridModel = new GridModel<ProductTabModel>
            {
                Data = productTabsList.Select(x =>
                    {
                        var product = this.productService.GetProductById(x.ProductId);

                        // DisplayOrder1 carries the link's display order. TabProductTabsUpdate and
                        // ProductTabsUpdate read the edited value back from this same property.
                        return new ProductTabModel
                        {
                            DisplayOrder1 = x.DisplayOrder,
                            Id = x.Id,
                            ProductId = x.ProductId,
                            TabSystemName = this.tabService.GetTabById(x.TabId).SystemName,
                            ProductName = product.Name
                        };
                    }),
                Total = productTabsList.Count
            };

            return new JsonResult
            {
                Data = gridModel
            };
        }

        /// <summary>
        /// Deletes one product link by its id and returns the remaining links of the same tab. The
        /// grid command is not passed on because the list action takes only the tab id.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult TabProductTabsDelete(int id, GridCommand command)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();
            var productTab = this.tabService.GetProductTabById(id);
            if (productTab == null)
                throw new ArgumentException("No product tab found with the specified id");
            var tabId = productTab.TabId;
            this.tabService.DeleteProductTab(productTab);
            return this.TabProductTabsList(tabId);
        }

        /// <summary>
        /// Tab-side counterpart of ProductTabsUpdate. It returns the tab's list, while the
        /// product-side version returns the product's list.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult TabProductTabsUpdate(GridCommand command, ProductTabModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();
            var productTab = this.tabService.GetProductTabById(model.Id);
            if (productTab == null)
                throw new ArgumentException("No product tab found with the specified id");
            var tabId = productTab.TabId;

            // Only the display order can be edited here. The product and tab of an existing link
            // stay fixed.
            productTab.DisplayOrder = model.DisplayOrder1;

            this.tabService.UpdateProductTab(productTab);

            return this.TabProductTabsList(tabId);
        }

        /// <summary>
        /// Answers paging and filtering requests from the grid inside the add-products popup, using
        /// the category, manufacturer and name filters posted with the model.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        [HttpPost]
        public ActionResult TabAddProductPopupList(GridCommand command, TabAddProductModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            var gridModel = new GridModel();
            IList<int> filterableSpecificationAttributeOptionIds;
            // The grid's page number is 1-based and the search expects a 0-based index, hence Page
            // - 1. For example, page 3 with a page size of 15 becomes index 2, which yields the
            // 31st to 45th matches. The out list is required by the call and is not used
            // afterwards.
            var products = this.productService.SearchProducts(model.SearchCategoryId,
                model.SearchManufacturerId, null, null,
                null, 0, model.SearchProductName,
                false, workContext.WorkingLanguage.Id, new List<int>(),
                ProductSortingEnum.Position, command.Page - 1,
                command.PageSize, false, out filterableSpecificationAttributeOptionIds, true);

            
            gridModel.Data = products.Select(x => x.ToModel());
            // Total is the full match count across all pages, not the size of this page, so the
            // grid can show the correct number of pages.
            gridModel.Total = products.TotalCount;

            return new JsonResult
            {
                Data = gridModel
            };
        } 

        /// <summary>
        /// First load of the add-products popup. It shows page index 0 with no category,
        /// manufacturer or name filter, and stores tabId in the model so the POST knows which tab
        /// receives the chosen products.
        /// </summary>
        public ActionResult TabAddProductPopup(int tabId)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            IList<int> filterableSpecificationAttributeOptionIds;
            var products = this.productService.SearchProducts(0, 0, null, null,
                null, 0, string.Empty, false, 
                this.workContext.WorkingLanguage.Id, new List<int>(), 
                ProductSortingEnum.Position, 0, this.adminAreaSettings.GridPageSize, false, out filterableSpecificationAttributeOptionIds, true);

            // The first page is embedded in the view model. Later pages come from
            // TabAddProductPopupList.
            var model = new TabAddProductModel
                            {
                                TabId = tabId,
                                Products = new GridModel<ProductModel>
                                {
                                    Data = products.Select(x => x.ToModel()),
                                    Total = products.TotalCount
                                }
                            };

            // The "All" entry uses value 0, which the search treats as no category filter,
            // matching the unfiltered first load.
            model.AvailableCategories.Add(new SelectListItem { Text = this.localizationService.GetResource("Admin.Common.All"), Value = "0" });
            // Categories follow the "All" entry, and each is shown by the text that
            // GetCategoryNameWithPrefix produces.
            foreach (var c in this.categoryService.GetAllCategories(true))
                model.AvailableCategories.Add(new SelectListItem
                                                  {
                                                      Text = c.GetCategoryNameWithPrefix(this.categoryService),
                                                      Value = c.Id.ToString()
                                                  });

            // Value 0 stands for all manufacturers, in the same way as the category list.
            model.AvailableManufacturers.Add(new SelectListItem { Text = this.localizationService.GetResource("Admin.Common.All"), Value = "0" });
            foreach (var m in this.manufacturerService.GetAllManufacturers(true))
                model.AvailableManufacturers.Add(new SelectListItem { Text = m.Name, Value = m.Id.ToString() });

            return View("GridAddProductTabs", model);
        }

        /// <summary>
        /// FormValueRequired("save") picks this overload only when the posted form holds a "save"
        /// value. HttpPost keeps it apart from the GET overload of the same name.
        /// </summary>
        [FormValueRequired("save")]
        [HttpPost]
        public ActionResult TabAddProductPopup(string btnId, string formId, TabAddProductModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            // When nothing was selected the list is null and no link is added, but the view is
            // still told to refresh its caller.
            if (model.SelectedProductIds != null)
            {
                foreach (int id in model.SelectedProductIds)
                {
                    // Ids in the selection with no matching product are skipped, and the rest of
                    // the selection is still processed.
                    var product = this.productService.GetProductById(id);
                    if (product != null)
                    {
                        // The product's links are reloaded for each selected id before the
                        // duplicate check is made against them.
                        var productTabs = this.tabService.GetAllProductTabsByProductId(product.Id);

                        // A product gets at most one link to a given tab. Only products not
                        // already linked are inserted, so submitting the same selection twice adds
                        // nothing.
                        if (productTabs.FindProductTab(product.Id, model.TabId) == null)
                        {
                            // New links made from this popup are given no display order, so they
                            // keep the entity's default value.
                            this.tabService.InsertProductTab(
                                new ProductTab
                                    {
                                        TabId = model.TabId,
                                        ProductId = product.Id
                                    });
                        }
                    }
                }
            }

            // RefreshPage, btnId and formId are returned to the popup view so it can close and
            // refresh the grid on the page that opened it. The product grid is emptied because the
            // view only needs to report that the save happened.
            ViewBag.RefreshPage = true;
            ViewBag.btnId = btnId;
            ViewBag.formId = formId;
            
            model.Products = new GridModel<ProductModel>();
            return View("GridAddProductTabs", model);
        }

        /// <summary>
        /// Builds the standalone product page. It has the same first-page search and the same "All"
        /// entries with value 0 as the add-products popup, but renders the GridProducts view.
        /// </summary>
        public ActionResult List()
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            IList<int> filterableSpecificationAttributeOptionIds;
            var products = this.productService.SearchProducts(0, 0, null, null, null, 0, string.Empty, false, this.workContext.WorkingLanguage.Id, new List<int>(), ProductSortingEnum.Position, 0, this.adminAreaSettings.GridPageSize, false, out filterableSpecificationAttributeOptionIds, true);

            var model = new ProductListModel
            {
                Products = new GridModel<ProductModel>
                {
                    Data = products.Select(x => x.ToModel()),
                    Total = products.TotalCount
                }
            };

            model.AvailableCategories.Add(new SelectListItem { Text = this.localizationService.GetResource("Admin.Common.All"), Value = "0" });
            foreach (var c in this.categoryService.GetAllCategories(true))
                model.AvailableCategories.Add(new SelectListItem { Text = c.GetCategoryNameWithPrefix(this.categoryService), Value = c.Id.ToString() });

            model.AvailableManufacturers.Add(new SelectListItem { Text = this.localizationService.GetResource("Admin.Common.All"), Value = "0" });
            foreach (var m in this.manufacturerService.GetAllManufacturers(true))
                model.AvailableManufacturers.Add(new SelectListItem { Text = m.Name, Value = m.Id.ToString() });

            return View("GridProducts", model);
        }

        /// <summary>
        /// Paging and filtering for the product page grid. It works like TabAddProductPopupList,
        /// converting the 1-based grid page into the 0-based search index and using the full match
        /// count as Total.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        [HttpPost]
        public ActionResult ProductList(GridCommand command, ProductListModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            var gridModel = new GridModel();
            IList<int> filterableSpecificationAttributeOptionIds;
            var products = this.productService.SearchProducts(
                model.SearchCategoryId,
                model.SearchManufacturerId, null, null,
                null, 0, model.SearchProductName,
                false, workContext.WorkingLanguage.Id, new List<int>(),
                ProductSortingEnum.Position, command.Page - 1,
                command.PageSize, false, out filterableSpecificationAttributeOptionIds, true);


            gridModel.Data = products.Select(x => x.ToModel());
            gridModel.Total = products.TotalCount;

            return new JsonResult
            {
                Data = gridModel
            };
        }

        /// <summary>
        /// Serves the tab grid of one product. Only the tab's system name is looked up per row, so
        /// ProductName stays unset in these rows.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult ProductTabsList(int productId)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            // Lists every tab linked to one product for the product tab grid. Unlike the tab-side
            // list, rows for deleted products are not filtered out here.
            var producttabslist = this.tabService.GetAllProductTabsByProductId(productId);
            
            // As in TabProductTabsList, Data is an unmaterialized Select, so GetTabById runs per
            // row while the response is being written.
            var gridModel = new GridModel<ProductTabModel>
            {
                Data = producttabslist.Select(x =>
                    {
                        return new ProductTabModel
                                   {
                                       DisplayOrder1 = x.DisplayOrder,
                                       Id = x.Id,
                                       ProductId = x.ProductId,
                                       TabSystemName = this.tabService.GetTabById(x.TabId).SystemName,
                                   };
                    }),
                Total = producttabslist.Count
            };

            return new JsonResult
            {
                Data = gridModel
            };
        }

        /// <summary>
        /// Product-side edit of a link's display order. The product and tab of the link are left
        /// unchanged, and the refreshed grid lists that product's links.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult ProductTabsUpdate(GridCommand command, ProductTabModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            var productTab = this.tabService.GetProductTabById(model.Id);
            if (productTab == null)
                throw new ArgumentException("No product tab found with the specified id");

            productTab.DisplayOrder = model.DisplayOrder1;

            this.tabService.UpdateProductTab(productTab);

            // The product id comes from the stored link, not from the posted model.
            return this.ProductTabsList(productTab.ProductId);
        }

        /// <summary>
        /// Deletes one link by its own id from the product grid.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        public ActionResult ProductTabsDelete(int id, GridCommand command)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            var productTab = this.tabService.GetProductTabById(id);
            if (productTab == null)
                throw new ArgumentException("No product tab found with the specified id");
            // The product id is captured before deletion and used to reload that product's
            // remaining tab links.
            var productId = productTab.ProductId;
            this.tabService.DeleteProductTab(productTab);

            return this.ProductTabsList(productId);
        }

        /// <summary>
        /// This popup lists every tab unpaged and starts with nothing selected. Unlike the other
        /// actions, it performs no permission check before doing so.
        /// </summary>
        public ActionResult ProductTabAddPopup(int productId)
        {
            // The tab list is read once and used for both rows and Total, so with 4 tabs the popup
            // shows 4 rows and a total of 4.
            var tabs = this.tabService.GetAllTabs();
            var gridModel = new GridModel<TabModel>
            {
                Data = tabs.Select(x => x.ToModel()),
                Total = tabs.Count

            };

            // SelectedTabIds starts as an empty array rather than null.
            var model = new AddProductTabModel
                            {
                                Tabs = gridModel,
                                SelectedTabIds = new int[0],
                                ProductId = productId
                            };


            return this.View("GridTabs", model);
        }

        /// <summary>
        /// Grid requests from the tabs popup get the full tab list in one response whatever page
        /// the command asks for, matching the unpaged first load.
        /// </summary>
        [GridAction(EnableCustomBinding = true)]
        [HttpPost]
        public ActionResult ProductTabAddPopupList(GridCommand command, AddProductTabModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();

            var tabs = this.tabService.GetAllTabs();
            var gridModel = new GridModel<TabModel>
            {
                Data = tabs.Select(x => x.ToModel()),
                Total = tabs.Count

            };
            return new JsonResult
            {
                Data = gridModel
            };
        }

        /// <summary>
        /// Save handler of the tabs popup, chosen over the GET overload by HttpPost and the "save"
        /// form value. Unlike the product popup's save, it gets no form id and returns only the
        /// button id.
        /// </summary>
        [FormValueRequired("save")]
        [HttpPost]
        public ActionResult ProductTabAddPopup(string btnId, AddProductTabModel model)
        {
            if (!this.permissionService.Authorize(StandardPermissionProvider.ManageCatalog))
                return AccessDeniedView();


            // A null selection adds nothing, yet the view still signals a refresh.
            if (model.SelectedTabIds != null)
            {
                foreach (var id in model.SelectedTabIds)
                {
                    var tab = this.tabService.GetTabById(id);
                    // Selected ids that match no tab are skipped rather than treated as an error.
                    if (tab != null)
                    {
                        // The product's links are reloaded on every pass. An insert made earlier
                        // in this loop is therefore seen, and a tab id repeated in the selection
                        // is added only once.
                        var productTabs = this.tabService.GetAllProductTabsByProductId(model.ProductId);

                        if (productTabs.FindProductTab(model.ProductId, tab.Id) == null)
                        {
                            // Tabs linked from this popup always start with display order 1. It
                            // can be changed afterwards through the product tab grid.
                            this.tabService.InsertProductTab(
                                new ProductTab
                                    {
                                        ProductId = model.ProductId,
                                        TabId = tab.Id,
                                        DisplayOrder = 1
                                    });
                        }
                    }
                }

            }
            // The refresh flag and button id tell the popup view to refresh the caller's grid. The
            // tab grid is emptied because the save result needs no rows.
            ViewBag.RefreshPage = true;
            ViewBag.btnId = btnId;

            model.Tabs = new GridModel<TabModel>();
            return this.View("GridTabs", model);
        }

        /// <summary>
        /// Called once per row by TabManufacturerList, so a tab with n manufacturer links triggers
        /// n manufacturer lookups.
        /// </summary>
        private TabManufacturerModel PrepareTabManufacturerModel(ManufacturerTab tabManifacturer)
        {
            var tabManifacturerModel = new TabManufacturerModel();
            tabManifacturerModel.Id = tabManifacturer.Id;
            // The grid shows the manufacturer's name, while ManufacturerId carries the key used
            // for editing.
            tabManifacturerModel.Manufacturer = this.manufacturerService.GetManufacturerById(tabManifacturer.ManufacturerId).Name;
            tabManifacturerModel.TabId = tabManifacturer.TabId;
            tabManifacturerModel.ManufacturerId = tabManifacturer.ManufacturerId;
            tabManifacturerModel.DisplayOrder = tabManifacturer.DisplayOrder;

            return tabManifacturerModel;
        }

        /// <summary>
        /// Called once per row by TabCategoryList. Each row costs one category lookup plus whatever
        /// further category reads building the breadcrumb needs.
        /// </summary>
        private TabCategoryModel PrepareTabCategoryModel(CategoryTab tabCategory)
        {
            var tabCategoryModel = new TabCategoryModel();
            tabCategoryModel.Id = tabCategory.Id;
            // Categories are shown as their full breadcrumb path, so that subcategories with the
            // same name can be told apart.
            tabCategoryModel.Category = this.categoryService.GetCategoryById(tabCategory.CategoryId).GetCategoryBreadCrumb(this.categoryService);
            tabCategoryModel.TabId = tabCategory.TabId;
            tabCategoryModel.CategoryId = tabCategory.CategoryId;
            tabCategoryModel.DisplayOrder = tabCategory.DisplayOrder;

            return tabCategoryModel;
        } 
    }
}
