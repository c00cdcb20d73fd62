// Stand-in for the host platform: the admin area's search and list models of catalog items and
// vendors, their model factories, and the grid helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Vendors;
using Nop.Data;
using Nop.Web.Framework.Models;

namespace Nop.Web.Framework.Models
{
    /// <summary>The paging of a grid request: the 1-based page and its size, or Start rows skipped and
    /// Length rows asked for.</summary>
    public abstract partial record BaseSearchModel : BaseNopModel
    {
        public int Draw { get; set; }
        public int Start { get; set; }
        public int Length { get; set; } = 10;
        /// <summary>
        /// Page and PageSize are set on their own in this stub, while nopCommerce derives them from
        /// the grid's Start and Length (Start 20 and Length 10 give Page 3, PageSize 10).
        /// </summary>
        public int Page { get; set; } = 1;
        public int PageSize { get; set; } = 10;
    }

    public abstract partial record BasePagedListModel<T> : BaseNopModel where T : BaseNopModel
    {
        public IEnumerable<T> Data { get; set; }
        public int Draw { get; set; }
        public int RecordsFiltered { get; set; }
        public int RecordsTotal { get; set; }
    }
}

namespace Nop.Web.Framework.Models.Extensions
{
    public static class ModelExtensions
    {
        public static TListModel PrepareToGrid<TListModel, TModel, TObject>(this TListModel listModel, BaseSearchModel searchModel,
            IPagedList<TObject> objectList, Func<IEnumerable<TModel>> dataFillFunction)
            where TListModel : BasePagedListModel<TModel> where TModel : BaseNopModel
        {
            listModel.Data = dataFillFunction().ToList();
            listModel.Draw = searchModel?.Draw ?? 0;
            listModel.RecordsTotal = objectList?.TotalCount ?? 0;
            listModel.RecordsFiltered = objectList?.TotalCount ?? 0;
            return listModel;
        }
    }
}

namespace Nop.Web.Areas.Admin.Models.Catalog
{
    public partial record CategorySearchModel : BaseSearchModel { public string SearchCategoryName { get; set; } }
    public partial record CategoryModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public string Breadcrumb { get; set; }
        public bool Published { get; set; }
        public int DisplayOrder { get; set; }
    }
    public partial record CategoryListModel : BasePagedListModel<CategoryModel> { }

    public partial record ManufacturerSearchModel : BaseSearchModel { public string SearchManufacturerName { get; set; } }
    public partial record ManufacturerModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public bool Published { get; set; }
        public int DisplayOrder { get; set; }
    }
    public partial record ManufacturerListModel : BasePagedListModel<ManufacturerModel> { }

    public partial record ProductSearchModel : BaseSearchModel
    {
        public string SearchProductName { get; set; }
        public string GoDirectlyToSku { get; set; }
    }
    public partial record ProductModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public string Sku { get; set; }
        public decimal Price { get; set; }
        public bool Published { get; set; }
    }
    public partial record ProductListModel : BasePagedListModel<ProductModel> { }
}

namespace Nop.Web.Areas.Admin.Models.Vendors
{
    public partial record VendorSearchModel : BaseSearchModel { public string SearchName { get; set; } }
    public partial record VendorModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public bool Active { get; set; }
    }
    public partial record VendorListModel : BasePagedListModel<VendorModel> { }
}

namespace Nop.Web.Areas.Admin.Factories
{
    using Nop.Services.Catalog;
    using Nop.Web.Areas.Admin.Models.Catalog;
    using Nop.Web.Areas.Admin.Models.Vendors;

    public interface ICategoryModelFactory
    {
        CategorySearchModel PrepareCategorySearchModel(CategorySearchModel searchModel);
        CategoryListModel PrepareCategoryListModel(CategorySearchModel searchModel);
    }

    public interface IManufacturerModelFactory
    {
        ManufacturerSearchModel PrepareManufacturerSearchModel(ManufacturerSearchModel searchModel);
        ManufacturerListModel PrepareManufacturerListModel(ManufacturerSearchModel searchModel);
    }

    public interface IProductModelFactory
    {
        ProductSearchModel PrepareProductSearchModel(ProductSearchModel searchModel);
        ProductListModel PrepareProductListModel(ProductSearchModel searchModel);
    }

    public interface IVendorModelFactory
    {
        VendorSearchModel PrepareVendorSearchModel(VendorSearchModel searchModel);
        VendorListModel PrepareVendorListModel(VendorSearchModel searchModel);
    }

    /// <summary>Lists of not deleted items whose name holds the searched text, one page of them.</summary>
    public class CatalogModelFactories : ICategoryModelFactory, IManufacturerModelFactory, IProductModelFactory, IVendorModelFactory
    {
        private readonly IRepository<Category> _categoryRepository;
        private readonly IRepository<Manufacturer> _manufacturerRepository;
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<Vendor> _vendorRepository;
        private readonly ICategoryService _categoryService;

        public CatalogModelFactories(IRepository<Category> categoryRepository, IRepository<Manufacturer> manufacturerRepository,
            IRepository<Product> productRepository, IRepository<Vendor> vendorRepository, ICategoryService categoryService)
        {
            _categoryRepository = categoryRepository;
            _manufacturerRepository = manufacturerRepository;
            _productRepository = productRepository;
            _vendorRepository = vendorRepository;
            _categoryService = categoryService;
        }

        /// <summary>
        /// The page is cut with Start and Length and the whole query is counted; Page and PageSize
        /// play no part. nopCommerce's factories instead call the catalog and vendor services with
        /// a page index of Page - 1 and PageSize.
        /// </summary>
        private static TList ToList<TList, TModel, TEntity>(BaseSearchModel searchModel, IQueryable<TEntity> query, Func<TEntity, TModel> toModel)
            where TList : BasePagedListModel<TModel>, new() where TModel : BaseNopModel
        {
            var total = query.Count();
            var page = query.Skip(searchModel.Start).Take(searchModel.Length).ToList();
            return new TList { Data = page.Select(toModel).ToList(), Draw = searchModel.Draw, RecordsTotal = total, RecordsFiltered = total };
        }

        /// <summary>
        /// Each search-model method returns its argument unchanged in this stub; nopCommerce's
        /// factories also fill the search lists, such as the stores to pick from, and set the grid
        /// page size from the admin settings.
        /// </summary>
        public CategorySearchModel PrepareCategorySearchModel(CategorySearchModel searchModel) => searchModel;

        public CategoryListModel PrepareCategoryListModel(CategorySearchModel searchModel) =>
            ToList<CategoryListModel, CategoryModel, Category>(searchModel,
                _categoryRepository.Table.Where(c => !c.Deleted && (string.IsNullOrEmpty(searchModel.SearchCategoryName) || c.Name.Contains(searchModel.SearchCategoryName)))
                    .OrderBy(c => c.ParentCategoryId).ThenBy(c => c.DisplayOrder).ThenBy(c => c.Id),
                c => new CategoryModel { Id = c.Id, Name = c.Name, Breadcrumb = _categoryService.GetFormattedBreadCrumb(c), Published = c.Published, DisplayOrder = c.DisplayOrder });

        public ManufacturerSearchModel PrepareManufacturerSearchModel(ManufacturerSearchModel searchModel) => searchModel;

        public ManufacturerListModel PrepareManufacturerListModel(ManufacturerSearchModel searchModel) =>
            ToList<ManufacturerListModel, ManufacturerModel, Manufacturer>(searchModel,
                _manufacturerRepository.Table.Where(m => !m.Deleted && (string.IsNullOrEmpty(searchModel.SearchManufacturerName) || m.Name.Contains(searchModel.SearchManufacturerName)))
                    .OrderBy(m => m.DisplayOrder).ThenBy(m => m.Id),
                m => new ManufacturerModel { Id = m.Id, Name = m.Name, Published = m.Published, DisplayOrder = m.DisplayOrder });

        public ProductSearchModel PrepareProductSearchModel(ProductSearchModel searchModel) => searchModel;

        public ProductListModel PrepareProductListModel(ProductSearchModel searchModel) =>
            ToList<ProductListModel, ProductModel, Product>(searchModel,
                _productRepository.Table.Where(p => !p.Deleted && (string.IsNullOrEmpty(searchModel.SearchProductName) || p.Name.Contains(searchModel.SearchProductName)))
                    .OrderBy(p => p.Name).ThenBy(p => p.Id),
                p => new ProductModel { Id = p.Id, Name = p.Name, Sku = p.Sku, Price = p.Price, Published = p.Published });

        public VendorSearchModel PrepareVendorSearchModel(VendorSearchModel searchModel) => searchModel;

        public VendorListModel PrepareVendorListModel(VendorSearchModel searchModel) =>
            ToList<VendorListModel, VendorModel, Vendor>(searchModel,
                _vendorRepository.Table.Where(v => !v.Deleted && (string.IsNullOrEmpty(searchModel.SearchName) || v.Name.Contains(searchModel.SearchName)))
                    .OrderBy(v => v.DisplayOrder).ThenBy(v => v.Id),
                v => new VendorModel { Id = v.Id, Name = v.Name, Email = v.Email, Active = v.Active });
    }
}

namespace Nop.Core.Domain.Common
{
    public class AdminAreaSettings : Nop.Core.Configuration.ISettings
    {
        public int DefaultGridPageSize { get; set; } = 15;
    }
}
