/*
 * View model listing the compared products. The constructor starts an empty list, so a disabled or
 * empty comparison has zero entries rather than null.
 */
namespace ObneRia.Theme.Electronics.Models.Common
{
    using System.Collections.Generic;

    public class CompareProductsModel
    {
        #region Constructors

        public CompareProductsModel()
        {
            this.Products = new List<CompareProductsProductModel>();
        }

        #endregion

        #region Properties

        public IList<CompareProductsProductModel> Products
        {
            get; 
            set; 
        }

        #endregion
    }
}
