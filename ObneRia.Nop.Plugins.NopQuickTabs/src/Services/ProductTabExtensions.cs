/*
 * Finds the product-tab link for a given product and tab pair in an in-memory list.
 */
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Services
{
    public static class ProductTabExtensions
    {
        public static ProductTab FindProductTab(
            this IList<ProductTab> source, int productId, int tabId)
        {
            // This is a linear scan: if pairs are duplicated, the first one in list order wins,
            // and an empty list or no match returns null.
            foreach (ProductTab productTab in source)
            {
                if (productTab.ProductId == productId && productTab.TabId == tabId)
                {
                    return productTab;
                }
            }

            return null;
        }
    }
}
