/*
 * Builds the head-tag meta data for a blog post from the same image model that the image component
 * uses. Only the image URL, title and post URL are copied into a smaller model for the view.
 */
using Microsoft.AspNetCore.Mvc;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Models;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Components
{
    public class RichBlogPostMetaViewComponent : ViewComponent
    {
        #region Fields

        private readonly IRichBlogImageModelHelper _richBlogImageModelHelper;

        #endregion Fields

        #region Ctor

        public RichBlogPostMetaViewComponent(IRichBlogImageModelHelper richBlogImageModelHelper)
        {
            this._richBlogImageModelHelper = richBlogImageModelHelper;
        }

        #endregion Ctor

        #region Methods

        /// <summary>
        /// Invoke view component
        /// </summary>
        /// <returns>View component result</returns>
        public async Task<IViewComponentResult> InvokeAsync(int blogPostId)
        {
            var richBlogImageModel = await this._richBlogImageModelHelper.PrepareRichBlogImageModelAsync(blogPostId);
            // Starts with an empty model, so the view still receives a non-null model when the
            // helper returns null.
            var model = new RichBlogMetaModel();
            if (richBlogImageModel != null)
            {
                model = new RichBlogMetaModel
                {
                    BlogPostImageUrl = richBlogImageModel.BlogPostImageUrl,
                    BlogPostTitle = richBlogImageModel.BlogPostTitle,
                    BlogPostUrl = richBlogImageModel.BlogPostUrl
                };
            }

            return View(model);
        }

        #endregion Methods
    }
}
