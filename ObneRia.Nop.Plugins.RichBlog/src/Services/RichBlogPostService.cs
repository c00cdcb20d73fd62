/*
 * Serves blog posts by combining core BlogPost rows with the plugin's RichBlogPost rows, which are
 * keyed by BlogPostId. Listing fetches core posts through the blog service, loads the matching
 * rich rows, and fills any gaps with factory-made entries that are held only in memory. Category
 * and title searches build IQueryable chains over the post repository. A shared start/end date
 * filter and an optional store-mapping join narrow these chains, and they run once at the end. The
 * previous and next lookups query by date around a given creation time and return only a title and
 * SE name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;
using Nop.Data;
using Nop.Services.Blogs;
using Nop.Services.Helpers;
using Nop.Services.Seo;
using ObneRia.Nop.Core;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Services
{
    public class RichBlogPostService : IRichBlogPostService
    {
        #region Fields

        private readonly IRepository<Domain.RichBlogPost> _richBlogPostRepository;
        private readonly IRepository<BlogPost> _blogPostRepository;
        private readonly IRichBlogPostCategoryMappingService _richBlogPostCategoryMappingService;
        private readonly IBlogService _blogService;
        private readonly IStoreContext _storeContext;
        private readonly IWorkContext _workContext;
        private readonly IDateTimeHelper _dateTimeHelper;
        private readonly IRichBlogPostFactory _richBlogPostFactory;
        private readonly IRepository<StoreMapping> _storeMappingRepository;
        private readonly IUrlRecordService _urlRecordService;

        #endregion

        #region Constructor

        public RichBlogPostService(IRepository<Domain.RichBlogPost> richBlogPostRepository,
            IBlogService blogService,
            IRichBlogPostCategoryMappingService richBlogPostCategoryMappingService,
            IRepository<BlogPost> blogPostRepository,
            IStoreContext storeContext,
            IRichBlogPostFactory richBlogPostFactory,
            IRepository<StoreMapping> storeMappingRepository,
            IWorkContext workContext,
            IDateTimeHelper dateTimeHelper,
            IUrlRecordService urlRecordService)
        {
            _storeMappingRepository = storeMappingRepository;
            _workContext = workContext;
            _dateTimeHelper = dateTimeHelper;
            _blogService = blogService;
            _richBlogPostCategoryMappingService = richBlogPostCategoryMappingService;
            _blogPostRepository = blogPostRepository;
            _storeContext = storeContext;
            _richBlogPostFactory = richBlogPostFactory;
            _richBlogPostRepository = richBlogPostRepository;
            _urlRecordService = urlRecordService;
        }
        #endregion

        #region Methods

        public async Task<IList<RichBlogPost>> GetRichBlogPostsAsync(int numberRichBlogPostsToGet, int languageId = 0)
        {
            // Takes the first page, of size numberRichBlogPostsToGet, of posts for the current
            // store and the given language, with no date bounds.
            var blogPosts = await _blogService.GetAllBlogPostsAsync((await _storeContext.GetCurrentStoreAsync()).Id, languageId, null, null, 0, numberRichBlogPostsToGet);
            // Orders ids newest first by start date, falling back to the creation date when there
            // is no start date. The sequence stays deferred and is enumerated again by the query
            // below and by ToArray.
            var blogPostsIds = blogPosts.OrderByDescending(b => b.StartDateUtc ?? b.CreatedOnUtc).Select(b => b.Id);

            // Loads only the rich rows whose BlogPostId is among the fetched posts.
            var richBlogPosts = await _richBlogPostRepository.Table.Where(richBlogPost => blogPostsIds.Contains(richBlogPost.BlogPostId)).ToListAsync();

            // Appends a factory-made rich entry for each fetched post that has no row. These
            // entries are added to the list only; nothing is inserted into the repository here.
            MapNotMappedPosts(blogPosts, richBlogPosts);

            // Passes the date-ordered id array to SortAs so the result follows the fetched posts'
            // order, not the database row order.
            return richBlogPosts.SortAs(blogPostsIds.ToArray()).ToList();
        }

        public async Task<IList<BlogPost>> SearchPostsAsync(string postTitle,int languageId,int storeId)
        {
            // The title match runs on the core post's title.
            var categoryMappingsBlogPostIds = _blogPostRepository.Table
               .Where(x =>  x.Title.Contains(postTitle)).Select(x => x.Id);

            // The title subquery stays an IQueryable, so the language and id filters compose with
            // it into one database query.
            var blogPostsByCategoryId = _blogPostRepository.Table.Where(x => x.LanguageId == languageId && categoryMappingsBlogPostIds.Contains(x.Id));

            if (storeId > 0)
            {
                // Left-joins store mappings for the BlogPost entity. A post is kept if it is not
                // limited to stores or if a mapping names storeId. Distinct is needed because an
                // unlimited post with mappings for stores 1 and 2 yields two joined rows.
                blogPostsByCategoryId = (from bp in blogPostsByCategoryId
                                         join sm in _storeMappingRepository.Table
                                             on new { c1 = bp.Id, c2 = nameof(BlogPost) } equals new { c1 = sm.EntityId, c2 = sm.EntityName } into bpSm
                                         from sm in bpSm.DefaultIfEmpty()
                                         where !bp.LimitedToStores || storeId == sm.StoreId
                                         select bp).Distinct();
            }

            // Posts outside their start or end window are hidden here. storeId limits the search
            // when it is greater than 0.
            return await FilterBlogPostsByStartAndEndDates(blogPostsByCategoryId).ToListAsync();
        }

        /// <summary>
        /// Returns one page of a category's posts for a language, newest first, using the start
        /// date or else the creation date. A storeId of 0 skips the store filter. A categoryId of 0
        /// or less throws ArgumentException.
        /// </summary>
        public async Task<IPagedList<BlogPost>> GetBlogPostsByCategoryIdAndLanguageIdAsync(int categoryId, int storeId, int languageId, int pageIndex, int pageSize)
        {
            if (categoryId > 0)
            {
                var query = (await BlogPostsByCategoryIdAsync(categoryId, storeId)).Where(x => x.LanguageId == languageId).OrderByDescending(b => b.StartDateUtc ?? b.CreatedOnUtc);

                return await query.ToPagedListAsync(pageIndex, pageSize);
            }

            throw new ArgumentException("category id must be gratter than 0");
        }

        /// <summary>
        /// Returns the category's posts within their date window, with no store or language filter
        /// and no explicit ordering.
        /// </summary>
        public async Task<IList<BlogPost>> GetBlogPostsByCategoryIdAsync(int categoryId)
        {
            if (categoryId > 0)
            {
                return await (await BlogPostsByCategoryIdAsync(categoryId)).ToListAsync();
            }

            throw new ArgumentException("category id must be gratter than 0");
        }

        public async Task<int> GetRichBlogPostImageIdByBlogPostIdAsync(int blogPostId)
        {
            if (blogPostId > 0)
            {
                // Yields the first matching row's PictureId, or 0 when no rich row exists, because
                // 0 is the default for int.
                return await _richBlogPostRepository.Table.Where(richBlogPost => richBlogPost.BlogPostId == blogPostId).Select(richBlogPost => richBlogPost.PictureId).FirstOrDefaultAsync();
            }

            throw new ArgumentException("blog post id must be gratter than 0");
        }

        public async Task<PrevNextBlogPostModel> GetPrevBlogPostAsync(DateTime createdOnUtc)
        {
            // The caller's time is converted to UTC so it can be compared with the posts' UTC
            // dates.
            var creationDate = _dateTimeHelper.ConvertToUtcTime(createdOnUtc);
            var currentStore = await _storeContext.GetCurrentStoreAsync();
            var workingLanguage = await _workContext.GetWorkingLanguageAsync();

            // Asks for a page of at most two posts for the current store and working language,
            // bounded above by creationDate and with no lower bound.
            var blogPosts = await _blogService.GetAllBlogPostsAsync(currentStore.Id, workingLanguage.Id, null, creationDate, 0, 2);
            // The last post of that page is taken as the previous candidate.
            var prevBlogPost = blogPosts.LastOrDefault();

            var prevBlogPostModel = new PrevNextBlogPostModel();
            if (prevBlogPost != null)
            {
                // A candidate whose start-or-created date equals creationDate is not reported. In
                // that case both fields stay null, for example when the page holds one post dated
                // exactly creationDate.
                if (!(prevBlogPost.StartDateUtc ?? prevBlogPost.CreatedOnUtc).Equals(creationDate))
                {
                    prevBlogPostModel.SEName = await _urlRecordService.GetSeNameAsync(prevBlogPost, workingLanguage.Id);
                    prevBlogPostModel.Title = prevBlogPost.Title;
                }
            }

            return prevBlogPostModel;
        }

        public async Task<PrevNextBlogPostModel> GetNextBlogPostAsync(DateTime createdOnUtc, BlogPost currentBlogPost)
        {
            // The upper bound is the current time converted to the user's time zone, while
            // creationDate below is in UTC.
            var nowInUserTime = await _dateTimeHelper.ConvertToUserTimeAsync(DateTime.UtcNow, DateTimeKind.Utc);
            var creationDate = _dateTimeHelper.ConvertToUtcTime(createdOnUtc);
            // Posts are bounded from creationDate up to that time, for the current store and
            // working language.
            var blogPosts = (await _blogService.GetAllBlogPostsAsync((await _storeContext.GetCurrentStoreAsync()).Id, (await _workContext.GetWorkingLanguageAsync()).Id, creationDate, nowInUserTime)).ToList();
            BlogPost nextBlogPost = null;

            if (blogPosts.Count > 0)
            {
                // Walks from the end of the list toward the start and takes the first post that is
                // not the current one. For a list [C, B, A] with A current, index 2 is skipped and
                // B is chosen. currentBlogPost must be non-null whenever the list is not empty.
                for (var i = blogPosts.Count - 1; i >= 0; i--)
                {
                    if (blogPosts[i].Id != currentBlogPost.Id)
                    {
                        nextBlogPost = blogPosts[i];
                        break;
                    }
                }
            }

            var nextBlogPostModel = new PrevNextBlogPostModel();
            if (nextBlogPost != null)
            {
                // An empty model, with both fields null, is returned when no other post falls in
                // the range.
                nextBlogPostModel.SEName = await _urlRecordService.GetSeNameAsync(nextBlogPost, (await _workContext.GetWorkingLanguageAsync()).Id);
                nextBlogPostModel.Title = nextBlogPost.Title;
            }

            return nextBlogPostModel;
        }

        public async Task<Domain.RichBlogPost> GetRichBlogPostByBlogPostIdAsync(int blogPostId)
        {
            // Returns null when the blog post has no rich row.
            return await _richBlogPostRepository.Table.FirstOrDefaultAsync(rb => rb.BlogPostId == blogPostId);
        }

        public async Task InsertRichBlogPostAsync(Domain.RichBlogPost richBlogPost)
        {
            // Only a null argument is rejected; the entity's contents are not checked.
            ValidateRichBlogPostEntity(richBlogPost);

            await _richBlogPostRepository.InsertAsync(richBlogPost);
        }

        public async Task UpdateRichBlogPostAsync(Domain.RichBlogPost richBlogPost)
        {
            ValidateRichBlogPostEntity(richBlogPost);

            await _richBlogPostRepository.UpdateAsync(richBlogPost);
        }

        public async Task DeleteRichBlogPostAsync(RichBlogPost richBlogPost)
        {
            ValidateRichBlogPostEntity(richBlogPost);

            await _richBlogPostRepository.DeleteAsync(richBlogPost);
        }

        #endregion

        #region Utilities

        private void ValidateRichBlogPostEntity(RichBlogPost richBlogPost)
        {
            if (richBlogPost == null)
            {
                throw new ArgumentNullException(nameof(richBlogPost));
            }
        }

        /// <summary>
        /// Loads the category's mappings into memory first, so their ids enter the post query as a
        /// fixed list. The query is returned unexecuted for callers to extend.
        /// </summary>
        private async Task<IQueryable<BlogPost>> BlogPostsByCategoryIdAsync(int categoryId, int storeId = 0)
        {
            var categoryMappings = (await _richBlogPostCategoryMappingService.GetMappingsForCategoryAsync(categoryId)).ToList();

            IList<int> categoryMappingsBlogPostIds = categoryMappings.Select(x => x.BlogPostId).ToList();

            var blogPostsByCategoryId =  _blogPostRepository.Table.Where(x => categoryMappingsBlogPostIds.Contains(x.Id));

            // The date window is applied before the store join, so both category callers get it
            // regardless of storeId.
            blogPostsByCategoryId = FilterBlogPostsByStartAndEndDates(blogPostsByCategoryId);

            if (storeId > 0)
            {
                // The same left join and store rule as the title search. Posts with no mapping
                // survive only when LimitedToStores is false.
                blogPostsByCategoryId = from bp in blogPostsByCategoryId
                                        join sm in _storeMappingRepository.Table
                                            on new { c1 = bp.Id, c2 = nameof(BlogPost) } equals new { c1 = sm.EntityId, c2 = sm.EntityName } into bpSm
                                        from sm in bpSm.DefaultIfEmpty()
                                        where !bp.LimitedToStores || storeId == sm.StoreId
                                        select bp;

                // Removes the duplicate rows that an unlimited post with several store mappings
                // produces in the join.
                blogPostsByCategoryId = blogPostsByCategoryId.Distinct();
            }

            return blogPostsByCategoryId;
        }

        private IQueryable<BlogPost> FilterBlogPostsByStartAndEndDates(IQueryable<BlogPost> query)
        {
            // Captured once so that both bounds compare against the same instant.
            var utcNow = DateTime.UtcNow;
            // A missing start date means no lower bound, and a start equal to utcNow still passes.
            query = query.Where(blogPost => !blogPost.StartDateUtc.HasValue || blogPost.StartDateUtc <= utcNow);
            // A missing end date means no upper bound, and an end equal to utcNow still passes.
            query = query.Where(blogPost => !blogPost.EndDateUtc.HasValue || blogPost.EndDateUtc >= utcNow);

            return query;
        }

        private void MapNotMappedPosts(IPagedList<BlogPost> blogPosts, List<Domain.RichBlogPost> richBlogPosts)
        {
            // Compares every post with every rich row, so the cost grows with the product of the
            // two counts.
            foreach (var blogPost in blogPosts)
            {
                var isPostMapped = false;
                foreach (var richBlogPost in richBlogPosts)
                {
                    if(richBlogPost.BlogPostId == blogPost.Id)
                    {
                        richBlogPost.BlogPostId = blogPost.Id;
                        isPostMapped = true;
                        break;
                    }
                }

                if (!isPostMapped)
                {
                    // Creates a rich entry from the core post for posts that have no stored rich
                    // row.
                    var newBlogPost = _richBlogPostFactory.CreateRichBlogPost(blogPost);
                    richBlogPosts.Add(newBlogPost);
                }
            }
        }

        #endregion
    }
}
