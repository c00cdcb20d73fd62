/*
 * Small product view model with a display name, SE name and id. The comparison partial fills all
 * three, while the breadcrumb sets only DisplayName.
 */
namespace ObneRia.Theme.Electronics.Models.Common
{
    public class CompareProductsProductModel
    {
        #region Constructors

        public CompareProductsProductModel()
        {
        }

        #endregion

        #region Properties

        public string DisplayName 
        { 
            get; 
            set; 
        }

        public string SeName
        { 
            get; 
            set; 
        }

        public int Id
        { 
            get; 
            set; 
        }

        #endregion
    }
}
