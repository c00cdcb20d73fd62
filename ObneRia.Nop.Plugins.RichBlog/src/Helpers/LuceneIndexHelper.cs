/*
 * Turns rich blog posts into RichBlogPostRow documents and passes them to the Lucene search
 * service, one at a time or as a batch. Each public indexing entry point first checks
 * DisableLuceneSearch and does nothing when it is set. PreparePostRow loads the underlying
 * BlogPost by BlogPostId and copies its title, body, tags and language. It takes the slug for the
 * current working language and fills StoreIds from store mappings when the post is limited to
 * stores. A post whose BlogPost cannot be loaded yields null and is left out of the index.
 */
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Services.Blogs;
using Nop.Services.Seo;
using Nop.Services.Stores;
using ObneRia.Nop.Framework.Lucene;
using ObneRia.Nop.Plugins.RichBlog.DTO;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Services;

namespace ObneRia.Nop.Plugins.RichBlog.Helpers
{
    public class LuceneIndexHelper: ILuceneIndexHelper
    {
        private readonly ILuceneSearchService<RichBlogPostRow> _luceneSearchServiceForPost;
        private readonly IStoreMappingService _storeMappingService;
        private readonly IBlogService _blogService;
        private readonly IRichBlogPostService _richBlogPostService;
        private readonly IWorkContext _workContext;
        private readonly IUrlRecordService _urlRecordService;
        private readonly RichBlogSettings _richBlogSettings;

        public LuceneIndexHelper(
            ILuceneSearchService<RichBlogPostRow> luceneSearchServiceForPost,
            IStoreMappingService storeMappingService,
            IBlogService blogService,
            IRichBlogPostService richBlogPostService,
            IWorkContext workContext,
            IUrlRecordService urlRecordService, 
            RichBlogSettings richBlogSettings)
        {
            this._luceneSearchServiceForPost = luceneSearchServiceForPost;
            this._storeMappingService = storeMappingService;
            this._blogService = blogService;
            this._richBlogPostService = richBlogPostService;
            this._workContext = workContext;
            this._urlRecordService = urlRecordService;
            this._richBlogSettings = richBlogSettings;
        }

        /// <summary>
        /// Builds one row per post and skips posts with no matching BlogPost. It then sends every
        /// row in a single AddUpdateLuceneIndexes call, so an empty input still makes that call
        /// with an empty list.
        /// </summary>
        public async Task IndexBlogPostWithLuceneAsync(IList<RichBlogPost> posts)
        {
            if (this._richBlogSettings.DisableLuceneSearch)
            {
                return;
            }

            var postRows = new List<RichBlogPostRow>();

            foreach (var post in posts)
            {
                var postRow = await this.PreparePostRow(post);

                if (postRow != null)
                {
                    postRows.Add(postRow);
                }
            }

            this._luceneSearchServiceForPost.AddUpdateLuceneIndexes(postRows, true);
        }

        /// <summary>
        /// Single-post variant: it returns without touching the index when the BlogPost is missing.
        /// </summary>
        public async Task IndexBlogPostWithLuceneAsync(RichBlogPost post)
        {
            if (this._richBlogSettings.DisableLuceneSearch)
            {
                return;
            }

            var postRow = await this.PreparePostRow(post);

            if (postRow == null)
            {
                return;
            }

            this._luceneSearchServiceForPost.AddUpdateLuceneIndex(postRow);
        }

        /// <summary>
        /// Prefers the second argument and falls back to the first. It returns an empty string only
        /// when both are null: ("Post", null) gives "Post", and (null, null) gives "".
        /// </summary>
        public string EnsureNotNull(string entityField, string localizedFieldValue)
        {
            if (localizedFieldValue == null && entityField == null)
            {
                return string.Empty;
            }
            if (localizedFieldValue == null)
            {
                return entityField;
            }
            return localizedFieldValue;
        }

        /// <summary>
        /// Loads the rich blog posts into a list and indexes them through the batch overload, so
        /// posts without a BlogPost are skipped there.
        /// </summary>
        public async Task ReindexAsync()
        {
            if (this._richBlogSettings.DisableLuceneSearch)
            {
                return;
            }

            var allBlogPosts = (await this._richBlogPostService.GetRichBlogPostsAsync(int.MaxValue)).ToList();

            await this.IndexBlogPostWithLuceneAsync(allBlogPosts);
        }

        private async Task<RichBlogPostRow> PreparePostRow(RichBlogPost post)
        {
            var blogPost = await this._blogService.GetBlogPostByIdAsync(post.BlogPostId);

            if (blogPost == null)
            {
                return null;
            }

            // The slug is looked up for the current request's working language, not for
            // blogPost.LanguageId. EnsureNotNull turns a null result into an empty string.
            var workingLanguage = await this._workContext.GetWorkingLanguageAsync();
            
            var seName = await this._urlRecordService.GetSeNameAsync(blogPost, workingLanguage.Id, returnDefaultValue: false, ensureTwoPublishedLanguages: false);
            seName = this.EnsureNotNull(
                await this._urlRecordService.GetSeNameAsync(blogPost,
                workingLanguage.Id, returnDefaultValue: false, ensureTwoPublishedLanguages: false), seName);

            var title = blogPost.Title;
            title = this.EnsureNotNull(blogPost.Title, title);

            var body = blogPost.Body;
            body = this.EnsureNotNull(blogPost.Body, body);

            var tags = blogPost.Tags;
            tags = this.EnsureNotNull(blogPost.Tags, tags);
            // HighlightedTexts starts empty, and StoreIds keeps the constructor default unless the
            // store check below changes it.
            var postRow = new RichBlogPostRow()
            {
                Id = post.BlogPostId,
                Title = title,
                SEName = seName,
                Body = body,
                LanguageId = blogPost.LanguageId,
                Tags = tags,
                HighlightedTexts = new Dictionary<string, string>()
            };

            // Only store-limited posts consult store mappings. When no store IDs come back, the
            // default entry is cleared so the row lists no stores.
            if (blogPost.LimitedToStores)
            {
                var storeIds = (await this._storeMappingService.GetStoresIdsWithAccessAsync(blogPost)).ToArray();

                if (storeIds.Length == 0)
                {
                    postRow.StoreIds.Clear();
                }

                postRow.StoreIds.AddRange(storeIds);
            }

            return postRow;
        }
    }
}
