/*
 * Answers catalog-filter questions about specification attribute options. It finds which options
 * occur on visible products of a category or of a product list, and which belong to one product.
 * It also returns options by id in the caller's order, and maps each option id to every option id
 * of the same attribute. Each public method builds its result inside a factory passed to
 * CacheManager.Get under a string key, then copies or reshapes what comes back for the caller.
 * Product visibility is judged against a UTC time taken when the query is built, and that
 * judgement is part of what is cached. Dependencies arrive through the constructor and are reached
 * through private properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Caching;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Services.Configuration;
using ObneRia.Nop.Services.Catalog;

namespace ObneRia.Nop.AjaxFilters.Services
{
    public partial class SpecificationAttributeServicenorveRia : ISpecificationAttributeServicenorveRia
    {
        #region Constructors

        /// <summary>
        /// Stores each injected dependency through its private property; the option repository
        /// argument is kept as SpecificationAttributeOptionRepository, which the option lookups
        /// below read.
        /// </summary>
        public SpecificationAttributeServicenorveRia(IRepository<Product> productRepository, IRepository<ProductVariant> productVariantRepository, IRepository<Category> categoryRepository, 
            IRepository<ProductCategory> productCategoryRepository, IRepository<ProductSpecificationAttribute> productSpecificationAttributeRepository, 
            IRepository<SpecificationAttribute> specificationAttributeRepository, IRepository<SpecificationAttributeOption> specificationAttributeOptionFilterRepository, 
            ICategoryServicenorveRia categoryServicenorveRia, ISettingService settingService, ICacheManager cacheManager)
        {
            this.ProductRepository = productRepository;
            this.ProductVariantRepository = productVariantRepository;
            this.CategoryRepository = categoryRepository;
            this.ProductCategoryRepository = productCategoryRepository;
            this.ProductSpecificationAttributeRepository = productSpecificationAttributeRepository;
            this.SpecificationAttributeRepository = specificationAttributeRepository;
            this.SpecificationAttributeOptionRepository = specificationAttributeOptionFilterRepository;
            this.CategoryServicenorveRia = categoryServicenorveRia;
            this.SettingService = settingService;
            this.CacheManager = cacheManager;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Backing fields behind the private properties below; the methods reach them through those
        /// properties.
        /// </summary>
        private IRepository<Product> productRepository;
        private IRepository<ProductVariant> productVariantRepository;
        private IRepository<Category> categoryRepository;
        private IRepository<ProductCategory> productCategoryRepository;
        private IRepository<ProductSpecificationAttribute> productSpecificationAttributeRepository;
        private IRepository<SpecificationAttribute> specificationAttributeRepository;
        private IRepository<SpecificationAttributeOption> specificationAttributeOptionRepository;
        private ICategoryServicenorveRia categoryServicenorveRia;
        private ISettingService settingService;
        private ICacheManager cacheManager;

        #endregion

        #region Properties

        private IRepository<Product> ProductRepository
        {
            get
            {
                return this.productRepository;
            }

            set
            {
                this.productRepository = value;
            }
        }

        private IRepository<ProductVariant> ProductVariantRepository
        {
            get
            {
                return this.productVariantRepository;
            }

            set
            {
                this.productVariantRepository = value;
            }
        }

        private IRepository<Category> CategoryRepository
        {
            get
            {
                return this.categoryRepository;
            }

            set
            {
                this.categoryRepository = value;
            }
        }

        private IRepository<ProductCategory> ProductCategoryRepository
        {
            get
            {
                return this.productCategoryRepository;
            }

            set
            {
                this.productCategoryRepository = value;
            }
        }

        private IRepository<ProductSpecificationAttribute> ProductSpecificationAttributeRepository
        {
            get
            {
                return this.productSpecificationAttributeRepository;
            }

            set
            {
                this.productSpecificationAttributeRepository = value;
            }
        }

        private IRepository<SpecificationAttribute> SpecificationAttributeRepository
        {
            get
            {
                return this.specificationAttributeRepository;
            }

            set
            {
                this.specificationAttributeRepository = value;
            }
        }

        private IRepository<SpecificationAttributeOption> SpecificationAttributeOptionRepository
        {
            get
            {
                return this.specificationAttributeOptionRepository;
            }

            set
            {
                this.specificationAttributeOptionRepository = value;
            }
        }

        private ICategoryServicenorveRia CategoryServicenorveRia
        {
            get
            {
                return this.categoryServicenorveRia;
            }

            set
            {
                this.categoryServicenorveRia = value;
            }
        }

        private ISettingService SettingService
        {
            get
            {
                return this.settingService;
            }

            set
            {
                this.settingService = value;
            }
        }

        private ICacheManager CacheManager
        {
            get
            {
                return this.cacheManager;
            }

            set
            {
                this.cacheManager = value;
            }
        }

        #endregion

        /// <summary>
        /// Returns the options that occur on at least one visible product in the given category, or
        /// null for id 0. The category itself must be published even when showHiddenProducts is
        /// true; that flag lifts only the product checks.
        /// </summary>
        public virtual IList<SpecificationAttributeOption> GetSpecificationAttributeOptionsByCategoryId(int categoryId, bool includeProductsInSubcategories = false, bool showHiddenProducts = false)
        {
            // Zero yields null rather than an empty list, so callers must check for null.
            if (categoryId == 0)
            {
                return null;
            }

            // Captured before the cache lookup and used inside the factory, so the availability
            // check in the cached query uses the time of the call that built the entry.
            var now = DateTime.UtcNow;
            // The key carries all three arguments; for example, category 7 with subcategories and
            // hidden products off gives Nop.sao.bycategory-7-True-False.
            var cacheKey = string.Format("Nop.sao.bycategory-{0}-{1}-{2}", categoryId, includeProductsInSubcategories, showHiddenProducts);
            var specificationAttributeOptions = this.CacheManager.Get(cacheKey, () =>
            {
                // && binds tighter than ||, so showHiddenProducts alone admits a product;
                // otherwise it must be published, past its start time if it has one, and before
                // its end time if it has one.
                var query = from product in this.ProductRepository.Table
                            from productCategory in product.ProductCategories.Where(x => x.Category.Published == true && x.CategoryId == categoryId)
                            from productSpecificationAttribute in product.ProductSpecificationAttributes
                            where (showHiddenProducts || product.Published && (!product.AvailableStartDateTimeUtc.HasValue || product.AvailableStartDateTimeUtc.Value < now) && 
                                (!product.AvailableEndDateTimeUtc.HasValue || product.AvailableEndDateTimeUtc.Value > now))
                            group product by productSpecificationAttribute.SpecificationAttributeOptionId into grouping
                            select grouping;

                // Replaces the direct-category query rather than extending it, so the results
                // include products whose category is the given one or has it as a parent according
                // to IsParentCategory, which runs on the categories before the query.
                if (includeProductsInSubcategories)
                {
                    // Loads the whole category table into memory so IsParentCategory can run as
                    // ordinary C#; the resulting id list is then used by Contains inside the
                    // database query.
                    var categoryIds = this.CategoryRepository.Table.ToList().Where(x => this.IsParentCategory(x, categoryId)).Select(x => x.Id).ToList();
                    query = from product in this.ProductRepository.Table
                            from productCategory in product.ProductCategories.Where(x =>
                                x.Category.Published &&
                                (x.CategoryId == categoryId || categoryIds.Contains(x.CategoryId)))
                            from productSpecificationAttribute in product.ProductSpecificationAttributes
                            where (showHiddenProducts || product.Published && (!product.AvailableStartDateTimeUtc.HasValue || product.AvailableStartDateTimeUtc.Value < now) && 
                                (!product.AvailableEndDateTimeUtc.HasValue || product.AvailableEndDateTimeUtc.Value > now))
                            group product by productSpecificationAttribute.SpecificationAttributeOptionId into grouping
                            select grouping;
                }

                // Each group's key is an option id, so this gives every option id once, however
                // many products carry it. The array is filled here inside the factory, while the
                // option rows below stay a query that the ToList at the end enumerates.
                var specificationAttributeOptionIds = query.Select(product => product.Key).ToArray();
                return this.SpecificationAttributeOptionRepository.Table.Where(x => specificationAttributeOptionIds.Contains(x.Id));
            });

            // Copies into a new list so the caller gets its own collection.
            return specificationAttributeOptions.ToList();
        }

        /// <summary>
        /// Returns options in the same order as the given ids, or null for a null or empty list.
        /// </summary>
        public virtual IList<SpecificationAttributeOption> GetSpecificationAttributeOptionsByIds(IList<int> specificationAttributeOptionIds)
        {
            if (specificationAttributeOptionIds == null || specificationAttributeOptionIds.Count == 0)
            {
                return null;
            }

            // Ids are joined in the caller's order, so [3,5] and [5,3] are cached under different
            // keys, matching their differently ordered results.
            var cacheKey = string.Format("Nop.sao.byidsOrder-{0}", string.Join(",", specificationAttributeOptionIds));
            var specificationAttributeOptions = this.CacheManager.Get(cacheKey, () =>
            {
                // Fetched in one query, then reordered in memory, because the database returns
                // matches in its own order.
                var specificationAttributeOptionsReturned = (from specOption in this.SpecificationAttributeOptionRepository.Table
                                                             where specificationAttributeOptionIds.Contains(specOption.Id)
                                                             select specOption).ToArray();

                var orderedSpecificationAttributeOptions = new List<SpecificationAttributeOption>();

                // Walks the requested ids so the output follows them. For ids [5,3,9] with no
                // option 9, the result is [option 5, option 3, null], and a repeated id gives a
                // repeated entry.
                foreach (var specificationAttributeOption in specificationAttributeOptionIds)
                {
                    orderedSpecificationAttributeOptions.Add(specificationAttributeOptionsReturned.Where(x => x.Id == specificationAttributeOption).FirstOrDefault());
                }

                return orderedSpecificationAttributeOptions;
            });

            // Returns a copy so changes made by the caller do not alter the cached list.
            return new List<SpecificationAttributeOption>(specificationAttributeOptions);
        }

        /// <summary>
        /// Returns all options, limited to those marked Filterable unless
        /// includeNotAllowFilteringOptions is true.
        /// </summary>
        public virtual IList<SpecificationAttributeOption> GetAllSpecificationAttributeOptions(bool includeNotAllowFilteringOptions = false)
        {
            var specificationAttributeOptions = this.CacheManager.Get("Nop.sao.all", () =>
            {
                return from specificationAttributeOption in this.SpecificationAttributeOptionRepository.Table
                       where includeNotAllowFilteringOptions || specificationAttributeOption.Filterable == true
                       select specificationAttributeOption;
            });

            // Enumerates the cached value into a new list for the caller.
            return new List<SpecificationAttributeOption>(specificationAttributeOptions);
        }

        /// <summary>
        /// Returns the options attached to the given product through its product specification
        /// attributes, or null for id 0.
        /// </summary>
        public virtual IList<SpecificationAttributeOption> GetSpecificationAttributeOptionsByProductId(int productId, bool includeNotAllowFilteringOptions = false)
        {
            if (productId == 0)
            {
                return null;
            }
            var cacheKey = string.Format("sao.byproduct-{0}", productId);
            var specificationAttributeOptions = this.CacheManager.Get(cacheKey, () =>
            {
                // Joins each option to its product specification attributes. An option linked to
                // the product more than once appears once per link, since nothing here removes
                // duplicates.
                return from specificationAttributeOption in this.SpecificationAttributeOptionRepository.Table
                       from productSpecificationAttribute in specificationAttributeOption.ProductSpecificationAttributes
                       where productSpecificationAttribute.ProductId == productId
                       where includeNotAllowFilteringOptions || specificationAttributeOption.Filterable == true
                       select specificationAttributeOption;
            });

            return new List<SpecificationAttributeOption>(specificationAttributeOptions);
        }

        /// <summary>
        /// Returns options for the visible products among productIds, or null for a null or empty
        /// list. Unlike the other methods, the cached value is returned without copying.
        /// </summary>
        public virtual IEnumerable<SpecificationAttributeOption> GetSpecificationAttributeOptionsByProductIds(IList<int> productIds, bool showHiddenProducts = false)
        {
            if (productIds == null || productIds.Count == 0)
            {
                return null;
            }

            // Both the id order and the flag are part of the key; for example, ids [4,2] with
            // hidden products off give Nop.sao.byproductids-4,2-False.
            var cacheKey = string.Format("Nop.sao.byproductids-{0}-{1}", string.Join(",", productIds), showHiddenProducts);
            var specificationAttributeOptions = this.CacheManager.Get(cacheKey, () =>
            {
                // Taken inside the factory, so visibility is judged at the moment the entry is
                // built.
                var now = DateTime.UtcNow;

                var productsQuery = (from product in this.ProductRepository.Table
                                     where productIds.Contains(product.Id)
                                     where (showHiddenProducts || product.Published && (!product.AvailableStartDateTimeUtc.HasValue || product.AvailableStartDateTimeUtc.Value < now) &&
                                            (!product.AvailableEndDateTimeUtc.HasValue || product.AvailableEndDateTimeUtc.Value > now))
                                     select product);

                // Ids absent from the product table or failing the visibility check drop out here,
                // so the sequence passed on may be empty.
                var ids = productsQuery.ToArray().Select(x => x.Id).AsEnumerable();

                // ids is an IEnumerable<int>, which cannot bind to the IList<int> parameter, so
                // this resolves to the IEnumerable<int> overload of this name rather than
                // recursing into this method.
                return this.GetSpecificationAttributeOptionsByProductIds(ids);
            });
            
            return specificationAttributeOptions;
        }

        /// <summary>
        /// Maps each option id used by some product to the list of all such option ids that share
        /// its specification attribute.
        /// </summary>
        public virtual IDictionary<int, IList<int>> GetSpecificationAttributeOptionsDictionary()
        {
            var queryResults = this.CacheManager.Get("Nop.sao.dictionary", () =>
            {
                // Sorting by attribute id keeps each attribute's rows together, and the loop below
                // depends on that. An option used by several products is taken once.
                var query = from psa in this.ProductSpecificationAttributeRepository.Table
                            orderby psa.SpecificationAttributeId
                            select new { psa.SpecificationAttributeId, psa.SpecificationAttributeOptionId };
                return query.Distinct().ToList();
            });

            // Rebuilt from the cached pairs on every call, so each caller gets its own dictionary
            // and lists.
            var dictionary = new Dictionary<int, IList<int>>();

            // Hold the attribute id of the group being collected and that group's option ids; a
            // null list means no group has started yet.
            int tempSpecificationAttributeId = 0;
            List<int> tempSpecificationAttributeOptionIds = null;
            foreach (var queryResult in queryResults)
            {
                // A change of attribute id closes the previous group, and each of its option ids
                // becomes a key pointing to one shared list. Rows (1,10),(1,11),(2,20) yield 10
                // and 11 mapped to the same list [10,11], and 20 mapped to [20].
                if (queryResult.SpecificationAttributeId != tempSpecificationAttributeId)
                {
                    if (tempSpecificationAttributeOptionIds != null)
                    {
                        foreach (int key in tempSpecificationAttributeOptionIds)
                        {
                            // Add throws if the option id is already a key, as happens when one
                            // option id is paired with two attribute ids.
                            dictionary.Add(key, tempSpecificationAttributeOptionIds);
                        }
                    }

                    tempSpecificationAttributeId = queryResult.SpecificationAttributeId;
                    tempSpecificationAttributeOptionIds = new List<int>();
                    tempSpecificationAttributeOptionIds.Add(queryResult.SpecificationAttributeOptionId);
                }
                else
                {
                    tempSpecificationAttributeOptionIds.Add(queryResult.SpecificationAttributeOptionId);
                }
            }

            // Flushes the last group, which the loop never closes because no later attribute id
            // follows it; with no rows at all the dictionary stays empty.
            if (tempSpecificationAttributeOptionIds != null)
            {
                foreach (int key in tempSpecificationAttributeOptionIds)
                {
                    dictionary.Add(key, tempSpecificationAttributeOptionIds);
                }
            }

            return dictionary;
        }
    }
}
