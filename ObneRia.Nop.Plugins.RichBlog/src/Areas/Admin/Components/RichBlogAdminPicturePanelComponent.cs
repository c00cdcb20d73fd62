/*
 * Renders the admin picture panel for a blog post, using the post's RichBlog record as the model.
 * An id of zero gives a null model. Any other id must match an existing blog post. When that post
 * has no RichBlog record yet, one is created, saved and indexed in Lucene before it is mapped to
 * the view model.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Blogs;
using ObneRia.Nop.Framework.Components;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Services;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Components
{
    [ViewComponent(Name = "RichBlogAdminPicturePanel")]
    public class RichBlogAdminPicturePanelComponent : BasenorveRiaComponent
    {
        private readonly IBlogService _blogService;
        private readonly IRichBlogPostService _richBlogPostService;
        private readonly ILuceneIndexHelper _luceneIndexHelper;

        public RichBlogAdminPicturePanelComponent(IBlogService blogService, 
            IRichBlogPostService richBlogPostService, 
            ILuceneIndexHelper luceneIndexHelper)
        {
            this._blogService = blogService;
            this._richBlogPostService = richBlogPostService;
            this._luceneIndexHelper = luceneIndexHelper;
        }

        public async Task<IViewComponentResult> InvokeAsync(int additionalData)
        {
            // Id 0 skips every lookup and hands the view a null model, so the view has to cope
            // with null.
            var model = additionalData != 0 ? await this.PrepareRichBlogModelAsync(additionalData) : null;

            return View("RichBlogPicturePanel", model);
        }

        private async Task<RichBlogPostModel> PrepareRichBlogModelAsync(int blogPostId)
        {
            var blogPost = await this._blogService.GetBlogPostByIdAsync(blogPostId);
            // A non-zero id with no matching blog post throws, which stops the render.
            if (blogPost == null)
            {
                throw new System.NullReferenceException("Id is not found");
            }

            var richBlogPostEntity = await this._richBlogPostService.GetRichBlogPostByBlogPostIdAsync(blogPostId);
            // The first visit creates the companion record lazily, so later calls find it and skip
            // both the insert and the indexing.
            if (richBlogPostEntity == null)
            {
                richBlogPostEntity = new Domain.RichBlogPost 
                { 
                    BlogPostId = blogPost.Id
                };

                // The insert runs before indexing, so the index helper always receives an entity
                // that has already been saved.
                await this._richBlogPostService.InsertRichBlogPostAsync(richBlogPostEntity);
                await this._luceneIndexHelper.IndexBlogPostWithLuceneAsync(richBlogPostEntity);
            }

            return richBlogPostEntity.ToModel();
        }
    }
}
