/*
 * View model that holds the categories menu markup as a single pre-built HTML string.
 */
namespace ObneRia.Theme.Electronics.Models.Common
{
    public class CategoriesHeaderMenuModel
    {
        #region Constructors

        public CategoriesHeaderMenuModel()
        {
        }

        #endregion

        #region Properties

        public string CategoriesHtml { get; set; }

        #endregion
    }
}
