using System.Collections.Generic;
using System.Linq;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.AjaxFilters.Services
{
    public partial class ProductAttributeServicenorveRia
    {
        /// <summary>
        /// The tier prices of the variant, by quantity; none for an unknown variant.
        /// </summary>
        public virtual IEnumerable<TierPrice> GetTierPricesByProductVariant(int productVariantId)
        {
            var productVariant = this._productVariantRepository.GetById(productVariantId);

            return productVariant == null ? new List<TierPrice>() : productVariant.TierPrices.OrderBy(tp => tp.Quantity).ToList();
        }
    }
}
