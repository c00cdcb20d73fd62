using System.Collections.Generic;
using Nop.Web.Framework.Models;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Framework.Models
{
    /// <summary>
    /// A model that carries product boxes of its own, so the product overview consumers reach them.
    /// </summary>
    public record BasenorveRiaProductsModel : BaseNopModel
    {
        /// <summary>
        /// The product boxes the named consumer works on; none by default.
        /// </summary>
        public virtual IList<ProductOverviewModel> GetProductOverviewModels(string consumerName)
        {
            return new List<ProductOverviewModel>();
        }
    }
}
