// Stand-in for the host platform: the blog's list page and post page.
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Services.Blogs;
using Nop.Services.Seo;
using Nop.Services.Stores;
using Nop.Web.Factories;
using Nop.Web.Models.Blogs;

namespace Nop.Web.Controllers
{
    public class BlogController : BasePublicController
    {
        private readonly IBlogService _blogService;
        private readonly IBlogModelFactory _blogModelFactory;
        private readonly IUrlRecordService _urlRecordService;
        private readonly IStoreMappingService _storeMappingService;
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;
        private readonly BlogSettings _blogSettings;

        public BlogController(IBlogService blogService, IBlogModelFactory blogModelFactory, IUrlRecordService urlRecordService,
            IStoreMappingService storeMappingService, IWorkContext workContext, IStoreContext storeContext, BlogSettings blogSettings)
        {
            _blogService = blogService;
            _blogModelFactory = blogModelFactory;
            _urlRecordService = urlRecordService;
            _storeMappingService = storeMappingService;
            _workContext = workContext;
            _storeContext = storeContext;
            _blogSettings = blogSettings;
        }

        /// <summary>The current posts of the store and language, newest first, a page at a time.</summary>
        public async Task<IActionResult> List(int pageNumber = 1)
        {
            // The blog settings' enabled flag is not checked, unlike the host platform, which
            // sends visitors of a disabled blog to the home page.
            var language = await _workContext.GetWorkingLanguageAsync();
            var posts = await _blogService.GetAllBlogPostsAsync((await _storeContext.GetCurrentStoreAsync()).Id, language.Id,
                pageIndex: pageNumber > 0 ? pageNumber - 1 : 0, pageSize: _blogSettings.PostsPageSize);
            var model = new BlogPostListModel { WorkingLanguageId = language.Id };
            model.PagingFilteringContext.LoadPagedList(posts);
            foreach (var post in posts)
            {
                var postModel = new BlogPostModel();
                await _blogModelFactory.PrepareBlogPostModelAsync(postModel, post, false);
                model.BlogPosts.Add(postModel);
            }
            return View(model);
        }

        /// <summary>The post of the slug; its id goes to the route values, as the host's slug routing gives it.</summary>
        public async Task<IActionResult> BlogPost(string SeName)
        {
            var urlRecord = await _urlRecordService.GetBySlugAsync(SeName);
            var blogPost = urlRecord?.EntityName == nameof(Core.Domain.Blogs.BlogPost) ? await _blogService.GetBlogPostByIdAsync(urlRecord.EntityId) : null;
            // Start and end dates are not checked, unlike the host platform, which hides a post
            // outside them from non-admins.
            if (blogPost == null || !await _storeMappingService.AuthorizeAsync(blogPost))
                return NotFound();
            RouteData.Values["blogPostId"] = blogPost.Id;
            var model = new BlogPostModel();
            await _blogModelFactory.PrepareBlogPostModelAsync(model, blogPost, true);
            return View(model);
        }
    }
}
