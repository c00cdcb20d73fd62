/*
 * Renders a blog post's image block. The helper builds the image model from the post id, and the
 * component then records whether the block is on the details page before passing the model to its
 * view.
 */
using Microsoft.AspNetCore.Mvc;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Components
{
    public class RichBlogPostImageViewComponent : ViewComponent
    {
        #region Fields

        private readonly IRichBlogImageModelHelper _richBlogImageModelHelper;

        #endregion Fields

        #region Ctor

        public RichBlogPostImageViewComponent(IRichBlogImageModelHelper richBlogImageModelHelper)
        {
            this._richBlogImageModelHelper = richBlogImageModelHelper;
        }

        #endregion Ctor

        #region Methods

        /// <summary>
        /// Invoke view component
        /// </summary>
        /// <returns>View component result</returns>
        public async Task<IViewComponentResult> InvokeAsync(int blogPostId, bool isBlogDetailsPage = false)
        {
            var model = await this._richBlogImageModelHelper.PrepareRichBlogImageModelAsync(blogPostId);
            // Set after preparation because the helper takes only the post id; callers that leave
            // out the argument get false.
            model.IsBlogDetailsPage = isBlogDetailsPage;
            return View(model);
        }

        #endregion Methods
    }
}
