/*
 * Renders the blog search form view with no model. The component takes no services and no
 * arguments, so everything the form shows comes from the view itself.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Data;
using Nop.Services.Blogs;
using Nop.Services.Catalog;
using Nop.Services.Common;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Media;
using Nop.Services.Security;
using Nop.Web.Models.Blogs;
using Nop.Core.Domain.Blogs;

namespace ObneRia.Nop.Plugins.RichBlog.Components
{
    public class RichBlogSearchFormViewComponent : ViewComponent
    {
        #region Methods

        /// <summary>
        /// Invoke view component
        /// </summary>
        /// <returns>View component result</returns>
        public IViewComponentResult Invoke()
        {
            return View();
        }

        #endregion Methods
    }
}
