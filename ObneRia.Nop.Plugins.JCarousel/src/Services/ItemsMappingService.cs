/*
 * Turns a carousel's EntityMapping rows into visible catalog entities. Each public method takes
 * the ids of one mapping type from GetListOfIdsForType in DisplayOrder, loads them through the
 * matching Nop service, and drops deleted or unpublished items. Products, categories and
 * manufacturers must also pass store-mapping and ACL checks, while vendors need only be active.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Vendors;
using Nop.Services.Catalog;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Services.Vendors;
using ObneRia.Nop.Mappings.Domain;
using ObneRia.Nop.Mappings.Domain.Enums;
using ObneRia.Nop.Plugins.JCarousel.Infrastructure.Constants;
using Nop.Data;

namespace ObneRia.Nop.Plugins.JCarousel.Services
{
    public class ItemsMappingService : IItemsMappingService
    {
        private readonly IProductService _productService;
        private readonly ICategoryService _categoryService;
        private readonly IManufacturerService _manufacturerService;
        private readonly IVendorService _vendorService;
        private readonly IStoreMappingService _storeMappingService;
        private readonly IAclService _aclService;
        private readonly IRepository<EntityMapping> _entityMappingRepository;

        public ItemsMappingService(
            IProductService productService,
            ICategoryService categoryService,
            IManufacturerService manufacturerService,
            IVendorService vendorService,
            IStoreMappingService storeMappingService,
            IAclService aclService,
            IRepository<EntityMapping> entityMappingRepository)
        {
            this._productService = productService;
            this._categoryService = categoryService;
            this._manufacturerService = manufacturerService;
            this._vendorService = vendorService;
            this._storeMappingService = storeMappingService;
            this._aclService = aclService;
            this._entityMappingRepository = entityMappingRepository;
        }

        /// <summary>
        /// Products come from one batch call, and each is kept only if it is not deleted, is
        /// published and is authorized by both the store mapping and the ACL.
        /// </summary>
        public async Task<IList<Product>> GetProductsMappedToTheJCarouselAsync(int jCarouselId)
        {
            var productIds = this.GetListOfIdsForType(jCarouselId, MappingType.Product);

            // ToArray runs the id query once, and the && chain stops at the first false test, so
            // deleted or unpublished products skip the authorization calls.
            return await (await this._productService.GetProductsByIdsAsync(productIds.ToArray()))
                .WhereAwait(async p => !p.Deleted &&
                    p.Published &&
                    await this._storeMappingService.AuthorizeAsync(p) &&
                    await this._aclService.AuthorizeAsync(p)).ToListAsync();
        }

        public async Task<List<Category>> GetCategoriesMappedToTheJCarouselAsync(int jCarouselId)
        {
            // Categories are fetched one id at a time in mapping order, so the output keeps
            // DisplayOrder; e.g. rows (id 4, order 1) and (id 9, order 0) yield category 9 then
            // category 4.
            return await this.GetListOfIdsForType(jCarouselId, MappingType.Category)
                .SelectAwait(async jc => await this._categoryService.GetCategoryByIdAsync(jc))
                .WhereAwait(async c => !c.Deleted &&
                    c.Published &&
                    await this._storeMappingService.AuthorizeAsync(c) &&
                    await this._aclService.AuthorizeAsync(c))
                .ToListAsync();
        }

        public async Task<List<Manufacturer>> GetManufacturersMappedToTheJCarouselAsync(int jCarouselId)
        {
            // ToList materializes the ids, so the database query completes before the per-id
            // manufacturer lookups begin.
            return await this.GetListOfIdsForType(jCarouselId, MappingType.Manufacturer)
                .ToList()
                .SelectAwait(async jc => await this._manufacturerService.GetManufacturerByIdAsync(jc))
                .WhereAwait(async m => !m.Deleted &&
                                       m.Published &&
                                       await this._storeMappingService.AuthorizeAsync(m) &&
                                       await this._aclService.AuthorizeAsync(m))
                .ToListAsync();
        }

        public async Task<List<Vendor>> GetVendorsMappedToTheJCarouselAsync(int jCarouselId)
        {
            // Vendors are filtered on Deleted and Active only; no store-mapping or ACL check is
            // applied.
            return await this.GetListOfIdsForType(jCarouselId, MappingType.Vendor)
                .ToList()
                .SelectAwait(async jc => await this._vendorService.GetVendorByIdAsync(jc))
                .Where(m => !m.Deleted &&
                            m.Active)
                .ToListAsync();
        }

        /// <summary>
        /// The result is a deferred query that runs on each enumeration, selecting MappedEntityId
        /// from rows that match this carousel, the plugin's entity type and the given mapping type.
        /// </summary>
        private IEnumerable<int> GetListOfIdsForType(int jCarouselId, MappingType type)
        {
            return this._entityMappingRepository.Table
                .Where(em => em.EntityId == jCarouselId && 
                             em.EntityType == Plugin.EntityType &&
                             em.MappingType == type)
                .OrderBy(em => em.DisplayOrder)
                .Select(em => em.MappedEntityId);
        }
    }
}
