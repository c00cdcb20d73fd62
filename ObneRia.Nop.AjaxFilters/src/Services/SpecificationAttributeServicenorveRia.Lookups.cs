/*
 * Two lookups of the specification attribute service: a walk up a category's parent chain through
 * CategoryServicenorveRia, and a join from products to the options they use.
 */
using System.Collections.Generic;
using System.Linq;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.AjaxFilters.Services
{
    public partial class SpecificationAttributeServicenorveRia
    {
        /// <summary>
        /// Whether the category lies below the given one, at any depth.
        /// </summary>
        private bool IsParentCategory(Category category, int parentCategoryId)
        {
            // The walk ends at a root (ParentCategoryId 0) or at a category that is not found.
            // With C under B under A, asking about C and A loads B, finds A and returns true. A
            // root category asked about its own id gives false.
            while (category != null && category.ParentCategoryId != 0)
            {
                if (category.ParentCategoryId == parentCategoryId)
                {
                    return true;
                }

                category = this.CategoryServicenorveRia.GetCategoryById(category.ParentCategoryId);
            }

            return false;
        }

        /// <summary>
        /// The options of the given products, each once; the products are not checked.
        /// </summary>
        public virtual IEnumerable<SpecificationAttributeOption> GetSpecificationAttributeOptionsByProductIds(IEnumerable<int> productIds)
        {
            // Materialized once, so the input is enumerated one time and Contains is tested
            // against a list.
            var ids = productIds.ToList();

            return (from productSpecificationAttribute in this.ProductSpecificationAttributeRepository.Table
                    where ids.Contains(productSpecificationAttribute.ProductId)
                    join specificationAttributeOption in this.SpecificationAttributeOptionRepository.Table
                        on productSpecificationAttribute.SpecificationAttributeOptionId equals specificationAttributeOption.Id
                    select specificationAttributeOption).Distinct().ToList();
        }
    }
}
