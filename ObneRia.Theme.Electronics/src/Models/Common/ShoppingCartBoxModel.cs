/*
 * Holds the current customer's total shopping-cart quantity, summed over all line quantities, for
 * the cart box partial.
 */
namespace ObneRia.Theme.Electronics.Models.Common
{
    public class ShoppingCartBoxModel
    {
        #region Constructors

        public ShoppingCartBoxModel()
        {
        }

        #endregion

        #region Properties

        public int ItemsCount
        { 
            get; 
            set;
        }

        #endregion
    }
}
