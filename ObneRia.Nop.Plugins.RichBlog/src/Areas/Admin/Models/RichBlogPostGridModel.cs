using Nop.Web.Framework.Kendoui;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models
{
    /// <summary>
    /// Represents a blog posts list model
    /// </summary>
    public class RichBlogPostGridModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets GridModel
        /// </summary>
        public DataSourceResult GridModel { get; set; }

        #endregion
    }
}
