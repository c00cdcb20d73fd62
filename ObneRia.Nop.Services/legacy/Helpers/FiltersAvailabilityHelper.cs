/*
 * Narrows a product search by the selected specification options, variant attribute ids and
 * manufacturers, then works out which choices to offer next. SetFilterModelDTOs must run first,
 * since the groups it stores drive every later step. The filtering method then caches the
 * unfiltered products and each product's variant attribute ids, and the three GetAvailable methods
 * read that cache. Each of those methods unions what the shown products have with what products
 * passing every other group have, so a selected group keeps offering its alternatives.
 */
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.Services.Catalog;
using ObneRia.Nop.Services.Catalog.DTO;

namespace ObneRia.Nop.Services.Helpers
{
    /// <summary>
    /// Filters a search's products by the chosen specification options, attribute values (their
    /// product variant attribute ids) and manufacturers: the choices of one group widen the result,
    /// the groups narrow it. A choice stays available while a product that passes every other group
    /// has it. One instance serves one search.
    /// </summary>
    public class FiltersAvailabilityHelper : IFiltersAvailabilityHelper
    {
        private readonly ISpecificationAttributeServicenorveRia _specificationAttributeService;
        private readonly IProductAttributeServicenorveRia _productAttributeService;
        private readonly IManufacturerServicenorveRia _manufacturerService;
        /// <summary>
        /// Set by SetFilterModelDTOs to the groups that have a selection; each group object is also
        /// what Passes compares in order to skip that group.
        /// </summary>
        private IList<SpecificationFilterDTO> _specificationFilters = new List<SpecificationFilterDTO>();
        private IList<AttributeFilterDTO> _attributeFilters = new List<AttributeFilterDTO>();
        /// <summary>
        /// Empty means no manufacturer filter; the list object itself is the key that Passes
        /// compares.
        /// </summary>
        private IList<int> _manufacturerIds = new List<int>();
        /// <summary>
        /// The products before filtering, tested again by the availability methods against all
        /// groups but one.
        /// </summary>
        private IList<Product> _products = new List<Product>();
        /// <summary>
        /// Maps a product id to its variant attribute ids that have values; a product missing here
        /// has none.
        /// </summary>
        private IDictionary<int, List<int>> _variantAttributeIds = new Dictionary<int, List<int>>();

        public FiltersAvailabilityHelper(ISpecificationAttributeServicenorveRia specificationAttributeService,
            IProductAttributeServicenorveRia productAttributeService, IManufacturerServicenorveRia manufacturerService)
        {
            _specificationAttributeService = specificationAttributeService;
            _productAttributeService = productAttributeService;
            _manufacturerService = manufacturerService;
        }

        public void SetFilterModelDTOs(SpecificationFilterModelDTO specifiationFilterModelDTO, AttributeFilterModelDTO attributeFilterModelDTO, ManufacturerFilterModelDTO manufacturerFilterModelDTO)
        {
            _specificationFilters = specifiationFilterModelDTO == null ? new List<SpecificationFilterDTO>()
                : specifiationFilterModelDTO.SpecificationFilterDTOs.Where(f => f.SelectedFilterIds.Count > 0).ToList();
            _attributeFilters = attributeFilterModelDTO == null ? new List<AttributeFilterDTO>()
                : attributeFilterModelDTO.AttributeFilterDTOs.Where(f => f.SelectedProductVariantIds.Count > 0).ToList();
            _manufacturerIds = manufacturerFilterModelDTO == null ? new List<int>() : manufacturerFilterModelDTO.SelectedFilterIds;
        }

        /// <summary>
        /// The featured flag is left to the caller's query of the products.
        /// </summary>
        public IQueryable<Product> FilterProductsAndDetermineAvailableFiltersForLaterRetrieval(IQueryable<Product> products, bool? featuredProducts)
        {
            // Materialized once, for the in-memory tests here and in later calls; an empty search
            // skips the attribute lookup.
            _products = products.ToList();
            var variantAttributes = _products.Count == 0 ? null
                : _productAttributeService.GetAllProductVariantAttributesWhichHaveValuesByProductIds(_products.Select(p => p.Id).ToList());
            // For example, attributes 7 and 9 on variants of product 3 give 3 → [7, 9].
            _variantAttributeIds = (variantAttributes ?? new List<ProductVariantAttribute>())
                .GroupBy(pva => pva.ProductVariant.ProductId).ToDictionary(g => g.Key, g => g.Select(pva => pva.Id).ToList());
            // Null skips no group; the result is an in-memory list wrapped as a query.
            return _products.Where(p => Passes(p, null)).ToList().AsQueryable();
        }

        public IList<int> GetAvailableSpecificationAttributeOptionsIdsForFilteredProducts(IList<Product> products)
        {
            var available = OptionIds(products);
            var optionsOfAttribute = _specificationAttributeService.GetSpecificationAttributeOptionsDictionary();
            foreach (var filter in _specificationFilters)
            {
                IList<int> siblings;
                // Keyed by the first selected option, which is present because empty groups were
                // dropped; an option missing from the dictionary adds nothing.
                if (optionsOfAttribute.TryGetValue(filter.SelectedFilterIds[0], out siblings))
                {
                    // Adds that attribute's options held by products passing every other group:
                    // with Red chosen under Colour and only red products shown, Blue stays
                    // available if a product matching the other filters is blue.
                    available.AddRange(OptionIds(_products.Where(p => Passes(p, filter)).ToList()).Where(siblings.Contains));
                }
            }
            return available.Distinct().ToList();
        }

        public IList<int> GetAvailableProductVariantAttributeIdsForFilteredProducts(IList<Product> products)
        {
            var available = products.SelectMany(VariantAttributeIds).ToList();
            foreach (var filter in _attributeFilters)
            {
                // Each group adds only its own ids, those in AllProductVariantIds, taken from
                // products passing the other groups.
                available.AddRange(_products.Where(p => Passes(p, filter)).SelectMany(VariantAttributeIds).Where(filter.AllProductVariantIds.Contains));
            }
            return available.Distinct().ToList();
        }

        public IList<int> GetAvailableManufacturerIdsForFilteredProducts()
        {
            // Ignores the shown products and tests every cached product against all groups but the
            // manufacturer one.
            var productIds = _products.Where(p => Passes(p, _manufacturerIds)).Select(p => p.Id).ToList();
            var manufacturers = _manufacturerService.GetManufacturersByProductIds(productIds);
            return manufacturers == null ? new List<int>() : manufacturers.Select(m => m.Id).ToList();
        }

        private List<int> VariantAttributeIds(Product product)
        {
            List<int> ids;
            return _variantAttributeIds.TryGetValue(product.Id, out ids) ? ids : new List<int>();
        }

        private List<int> OptionIds(IList<Product> products)
        {
            var options = products.Count == 0 ? null : _specificationAttributeService.GetSpecificationAttributeOptionsByProductIds(products.Select(p => p.Id).ToList());
            return options == null ? new List<int>() : options.Select(o => o.Id).ToList();
        }

        /// <summary>
        /// Whether the product passes every group but the one given.
        /// </summary>
        private bool Passes(Product product, object exceptGroup)
        {
            var optionIds = product.ProductSpecificationAttributes.Select(psa => psa.SpecificationAttributeOptionId).ToList();
            var variantAttributeIds = VariantAttributeIds(product);
            // Any selected id satisfies a group, and every group must pass; an empty manufacturer
            // list lets every product through. A group is skipped when it is the very object given
            // as exceptGroup.
            return _specificationFilters.All(f => ReferenceEquals(f, exceptGroup) || f.SelectedFilterIds.Any(optionIds.Contains)) &&
                   _attributeFilters.All(f => ReferenceEquals(f, exceptGroup) || f.SelectedProductVariantIds.Any(variantAttributeIds.Contains)) &&
                   (ReferenceEquals(_manufacturerIds, exceptGroup) || _manufacturerIds.Count == 0 ||
                    product.ProductManufacturers.Any(pm => _manufacturerIds.Contains(pm.ManufacturerId)));
        }
    }
}
