/*
 * View model for one category entry. The breadcrumb action fills its id, localized name and SE
 * name for each step.
 */
namespace ObneRia.Theme.Electronics.Models.Common
{
    public class CategoryModel
    {
        #region Constructors

        public CategoryModel()
        {
        }

        #endregion

        #region Properties

        public int Id
        {
            get; 
            set; 
        }

        public string Name 
        { 
            get; 
            set; 
        }

        public string SeName 
        { 
            get; 
            set; 
        }

        #endregion       
    }
}
