/*
 * Finds the distinct vendors whose products belong to a given category or manufacturer, caching
 * each result per caller context. Both public methods forward to private workers that build a
 * cache key from the id, the flags, the current customer's role ids and the current store id, then
 * compute the list only on a cache miss. The computation starts from product-category or
 * product-manufacturer mappings, narrows products by visibility rules unless hidden products are
 * requested, and joins what remains to vendors by VendorId. An id of zero returns null before any
 * cache access.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Vendors;
using ObneRia.Nop.Services.Helpers;
using ObneRia.Nop.Services.Catalog.DTO;
using System.Collections.Generic;
using Nop.Core.Domain.Vendors;

namespace ObneRia.Nop.Services.Catalog
{
	public partial class VendorServicenorveRia : IVendorServicenorveRia
	{
		#region Constants

		/// <summary>
		/// Template for the category lookup: the category id, the subcategory flag, the
		/// show-hidden flag, the customer's roles and the store each get a slot. Every combination
		/// is cached under its own key.
		/// </summary>
		private static CacheKey VENDORS_BY_CATEGORYID_KEY
		{
			// Returns a fresh CacheKey on every access, holding only the template text that
			// PrepareKeyForDefaultCache fills in.
			get
			{
				return new CacheKey("Nop.vendors.categoryid-{0}.includeproductsinsubcategories-{1}.showhidden-{2}.roles-{3}.store-{4}");
			}
		}
		
		/// <summary>
		/// Template for the manufacturer lookup: one slot each for the manufacturer id, the
		/// show-hidden flag, the customer's roles and the store.
		/// </summary>
		private static CacheKey VENDORS_BY_MANUFACTURERID_KEY
		{
			get
			{
				return new CacheKey("Nop.vendors.manufacturerid-{0}.showhidden-{1}.roles-{2}.store-{3}");
			}
		}
		
		#endregion

		#region Fields

		/// <summary>
		/// Narrows a product query to the current store; used only when hidden products are not
		/// requested.
		/// </summary>
		private readonly IStoreHelper _storeHelper;
		/// <summary>
		/// Applies access-control filtering to a product query, again only when hidden products are
		/// not requested.
		/// </summary>
		private readonly IAclHelper _aclHelper;
		/// <summary>
		/// The store context, work context and customer service supply the store id and the current
		/// customer's role ids that go into every cache key.
		/// </summary>
		private readonly IStoreContext _storeContext;
		private readonly IWorkContext _workContext;
		private readonly ICustomerService _customerService;
		
		#endregion

		#region Ctor

		/// <summary>
		/// Stores each injected dependency: repositories and services go into the private
		/// properties at the end of the class, helpers and contexts into readonly fields.
		/// </summary>
		public VendorServicenorveRia(
			IRepository<Product> productRepository,
			IRepository<Category> categoryRepository,
			IRepository<Vendor> vendorRepository,
			IRepository<ProductCategory> productCategoryRepository,
			IRepository<ProductManufacturer> productManufacturerRepository,
			IVendorService vendorService,
			ICategoryServicenorveRia categoryServicenorveRia,
			ISettingService settingService,
			IStaticCacheManager cacheManager,
			IStoreHelper storeHelper,
			IAclHelper aclHelper,
			IStoreContext storeContext,
			IWorkContext workContext,
			ICustomerService customerService)
		{
			this._storeHelper = storeHelper;
			this.ProductRepository = productRepository;
			this.CategoryRepository = categoryRepository;
			this.VendorRepository = vendorRepository;
			this.CategoryServicenorveRia = categoryServicenorveRia;
			SettingService = settingService;
			this.CacheManager = cacheManager;
			this.VendorService = vendorService;
			this.ProductCategoryRepository = productCategoryRepository;
			this.ProductManufacturerRepository = productManufacturerRepository;
			this._aclHelper = aclHelper;
			this._storeContext = storeContext;
			this._workContext = workContext;
			this._customerService = customerService;
		}
		#endregion

		#region Getting vendors

		/// <summary>
		/// Passes straight to the category worker; an id of zero yields null, not an empty list.
		/// </summary>
		public async Task<IList<Vendor>> GetVendorsByCategoryIdAsync(
			int categoryId,
			bool includeProductsInSubcategories = false,
			bool showHiddenProducts = false)
		{
			return await this.GetVendorsByCategoryIdInternalAsync(categoryId, includeProductsInSubcategories, showHiddenProducts);
		}

		/// <summary>
		/// Passes straight to the manufacturer worker; unlike the category lookup, there is no
		/// subcategory flag.
		/// </summary>
		public async Task<IList<Vendor>> GetVendorsByManufacturerIdAsync(int manufacturerId, bool showHiddenProducts = false)
		{
			return await this.GetVendorsByManufacturerIdInternalAsync(manufacturerId, showHiddenProducts);
		}

		/// <summary>
		/// Reads the catalog setting by its lower-case key as a bool; when false, featured products
		/// are left out of the non-hidden results.
		/// </summary>
		private async Task<bool> GetIncludeFeaturedProductsInNormalListAsync()
		{
			return await this.SettingService.GetSettingByKeyAsync<bool>("catalogsettings.includefeaturedproductsinnormallists");
		}

		private async Task<IList<Vendor>> GetVendorsByManufacturerIdInternalAsync(int manufacturerId, bool showHiddenProducts = false)
		{
			// Zero returns null without building a key or touching the cache, so callers must
			// handle a null list.
			if (manufacturerId == 0)
			{
				return null;
			}

			// The key takes the manufacturer id, the flag, the roles and the store in the template's
			// order.
			var key = this.CacheManager.PrepareKeyForDefaultCache(VENDORS_BY_MANUFACTURERID_KEY, manufacturerId, showHiddenProducts,
				string.Join(",", await this._customerService.GetCustomerRoleIdsAsync(await this._workContext.GetCurrentCustomerAsync())), (await this._storeContext.GetCurrentStoreAsync()).Id);

			// The factory runs only on a miss. Role ids are joined with commas, so roles 1 and 3
			// fill the roles slot as "1,3" and a customer with another role set gets a separate
			// entry.
			return await this.CacheManager.GetAsync(key, async () =>
			{
				// Starts from the manufacturer mappings joined to products, so a product can
				// appear once per matching mapping row; the final Distinct removes the repeated
				// vendors.
				var productQuery =
					from pm in this.ProductManufacturerRepository.Table
					join p in this.ProductRepository.Table on pm.ProductId equals p.Id
					where pm.ManufacturerId == manufacturerId
					select p;

				// A pass-through projection that gives the later filters a query variable to
				// reassign.
				var query =
					from p in productQuery
					select p;

				// Without showHidden, a product must be published, not deleted, inside its
				// availability window, mapped to the current store and allowed by ACL.
				if (!showHiddenProducts)
				{
					var includeFeaturedProductsInNormalList = await this.GetIncludeFeaturedProductsInNormalListAsync();

					// When the setting is off, a correlated Any over the mapping table drops
					// products featured for this manufacturer.
					if (!includeFeaturedProductsInNormalList)
					{
						query =
							from p in query
							where !this.ProductManufacturerRepository.Table.Any(pm => pm.ProductId == p.Id && pm.ManufacturerId == manufacturerId && pm.IsFeaturedProduct)
							select p;
					}

					// Captured once so every product is compared against the same instant.
					var nowUtc = DateTime.UtcNow;

					// A null start or end date means no bound; both comparisons are strict, so a
					// start equal to now still excludes the product.
					query =
						from p in query
						where p.Published &&
						!p.Deleted &&
						(p.AvailableStartDateTimeUtc == null || p.AvailableStartDateTimeUtc < nowUtc) &&
						(p.AvailableEndDateTimeUtc == null || p.AvailableEndDateTimeUtc > nowUtc)
						select p;

					// The store filter is composed before the ACL filter; each takes the query and
					// returns a narrowed one.
					query = await this._storeHelper.GetProductsForCurrentStoreAsync(query);
					query = await this._aclHelper.BuildAcl(query);
				}
				else
				{
					// With showHidden, only deleted products are removed; unpublished,
					// out-of-window, other-store and ACL-restricted products still count.
					query =
						from p in query
						where !p.Deleted
						select p;
				}

				// Inner join on VendorId: a product whose VendorId matches no vendor row adds
				// nothing to the result.
				var joinTypeQuery = query.Join(this.VendorRepository.Table,
					x => x.VendorId,
					y => y.Id,
					(x, y) => y);

				// Distinct collapses a vendor reached through several products; ToList runs the
				// query inside the factory, so the cache holds materialized vendors, not a
				// deferred query.
				return joinTypeQuery.Distinct().ToList();
			});
		}

		private async Task<IList<Vendor>> GetVendorsByCategoryIdInternalAsync(
			int categoryId,
			bool includeProductsInSubcategories,
			bool showHiddenProducts)
		{
			// Zero returns null before the key is built, so nothing is cached for it.
			if (categoryId == 0)
			{
				return null;
			}

			// The argument order must match the template: category id, subcategory flag,
			// show-hidden flag, roles, store.
			var key = this.CacheManager.PrepareKeyForDefaultCache(
				VENDORS_BY_CATEGORYID_KEY, 
				categoryId, 
				includeProductsInSubcategories, 
				showHiddenProducts,
				string.Join(",", await this._customerService.GetCustomerRoleIdsAsync(await this._workContext.GetCurrentCustomerAsync())),
				(await this._storeContext.GetCurrentStoreAsync()).Id);

			return await this.CacheManager.GetAsync(key, async () =>
			{
				var query =
					from p in this.ProductRepository.Table
					select p;

				if (includeProductsInSubcategories)
				{
					// Fetches the ids under categoryId, passing true for showHidden; Contains on
					// this in-memory list keeps products mapped to any of those ids.
					var subCategoryIds =
						from c in await this.CategoryServicenorveRia.GetCategoryIdsByParentCategoryAsync(categoryId, true)
						select c;

					query =
						from p in query
						join pc in this.ProductCategoryRepository.Table on p.Id equals pc.ProductId
						where subCategoryIds.Contains(pc.CategoryId)
						select p;
				}
				else
				{
					// Without subcategories, only mappings to categoryId itself count.
					query =
						from p in query
						join pc in this.ProductCategoryRepository.Table on p.Id equals pc.ProductId
						where pc.CategoryId == categoryId
						select p;
				}

				if (!showHiddenProducts)
				{
					var includeFeaturedProductsInNormalList = await this.GetIncludeFeaturedProductsInNormalListAsync();

					if (!includeFeaturedProductsInNormalList)
					{
						// The featured exclusion checks only mappings to categoryId itself, even
						// when subcategories are included.
						query =
							from p in query
							where !this.ProductCategoryRepository.Table.Any(pc => pc.ProductId == p.Id && pc.CategoryId == categoryId && pc.IsFeaturedProduct)
							select p;
					}

					var nowUtc = DateTime.UtcNow;

					// Same publish, delete and availability-window rules as the manufacturer path.
					query =
						from p in query
						where p.Published &&
						!p.Deleted &&
						(p.AvailableStartDateTimeUtc == null || p.AvailableStartDateTimeUtc < nowUtc) &&
						(p.AvailableEndDateTimeUtc == null || p.AvailableEndDateTimeUtc > nowUtc)
						select p;

					query = await this._storeHelper.GetProductsForCurrentStoreAsync(query);
					query = await this._aclHelper.BuildAcl(query);
				}
				else
				{
					query =
						from p in query
						where !p.Deleted
						select p;
				}

				// Same vendor join and deduplication as the manufacturer path; a product mapped to
				// several matching categories would otherwise repeat its vendor.
				var joinTypeQuery = query.Join(this.VendorRepository.Table,
					x => x.VendorId,
					y => y.Id,
					(x, y) => y);

				return joinTypeQuery.Distinct().ToList();
			});
		}

		#endregion

		#region Properties
		/// <summary>
		/// Set only in the constructor and read by the workers.
		/// </summary>
		private IRepository<Product> ProductRepository { get; set; }
		private IRepository<Category> CategoryRepository { get; set; }
		private IRepository<Vendor> VendorRepository { get; set; }
		private ICategoryServicenorveRia CategoryServicenorveRia { get; set; }
		private IRepository<ProductCategory> ProductCategoryRepository { get; set; }
		private IRepository<ProductManufacturer> ProductManufacturerRepository { get; set; }
		private IVendorService VendorService { get; set; }
		private ISettingService SettingService { get; set; }
		private IStaticCacheManager CacheManager { get; set; }
		#endregion
	}
}
