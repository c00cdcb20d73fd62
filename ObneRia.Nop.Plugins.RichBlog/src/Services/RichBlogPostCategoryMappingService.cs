/*
 * Stores the links between blog posts and rich blog categories and answers questions about them.
 * Lookups by id throw ArgumentException for ids of zero or less, and the insert, update and delete
 * methods reject a null mapping. The queryable methods return unexecuted queries that callers can
 * extend, and the list methods materialize those same queries. The per-category count combines the
 * current store and working language, a publication date window and store mapping rows into one
 * grouped database query.
 */
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Catalog;
using Nop.Data;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using StoreMapping = Nop.Core.Domain.Stores.StoreMapping;

namespace ObneRia.Nop.Plugins.RichBlog.Services;

public class RichBlogPostCategoryMappingService : IRichBlogPostCategoryMappingService
{
    #region Fields

    private readonly IRepository<RichBlogPostCategoryMapping> _richBlogPostMappingRepository;
    private readonly IRepository<BlogPost> _blogPostRepository;
    private readonly IRepository<StoreMapping> _storeMappingRepository;
    private readonly IWorkContext _workContext;
    private readonly IStoreContext _storeContext;
    private readonly CatalogSettings _catalogSettings;

    #endregion

    #region Ctor

    public RichBlogPostCategoryMappingService(IRepository<RichBlogPostCategoryMapping> richBlogPostMappingRepository,
        IRepository<BlogPost> blogPostRepository,
        IRepository<StoreMapping> storeMappingRepository,
        IWorkContext workContext,
        IStoreContext storeContext,
        CatalogSettings catalogSettings)
    {
        _richBlogPostMappingRepository = richBlogPostMappingRepository;
        _blogPostRepository = blogPostRepository;
        _workContext = workContext;
        _storeContext = storeContext;
        _catalogSettings = catalogSettings;
        _storeMappingRepository = storeMappingRepository;
    }

    #endregion

    #region Methods

    public async Task InsertAsync(RichBlogPostCategoryMapping mapping)
    {
        ValidateRichBlogPostMapping(mapping);

        await _richBlogPostMappingRepository.InsertAsync(mapping);
    }

    public async Task UpdateAsync(RichBlogPostCategoryMapping mapping)
    {
        ValidateRichBlogPostMapping(mapping);

        await _richBlogPostMappingRepository.UpdateAsync(mapping);
    }
    
    public async Task DeleteAsync(RichBlogPostCategoryMapping mapping)
    {
        ValidateRichBlogPostMapping(mapping);

        await _richBlogPostMappingRepository.DeleteAsync(mapping);
    }

    /// <summary>
    /// Returns the first mapping with both ids, or null when none exists.
    /// </summary>
    public async Task<RichBlogPostCategoryMapping> GetMappingAsync(int categoryId, int blogPostId)
    {
        if (categoryId > 0 && blogPostId > 0)
        {
            return await _richBlogPostMappingRepository.Table.Where(map =>
                map.CategoryId == categoryId && map.BlogPostId == blogPostId).FirstOrDefaultAsync();
        }
        throw new ArgumentException("category id or blog post id is not valid");
    }

    public async Task<List<RichBlogPostCategoryMapping>> GetMappingsForPostAsync(int blogPostId)
    {
        return await GetMappingsForPostAsQuerable(blogPostId).ToListAsync();
    }

    /// <summary>
    /// The id check runs when this method is called, not when the returned query is enumerated,
    /// because the method is not an iterator.
    /// </summary>
    public IQueryable<RichBlogPostCategoryMapping> GetMappingsForPostAsQuerable(int blogPostId)
    {
        if (blogPostId > 0)
        {
            return _richBlogPostMappingRepository.Table
                .Where(map => map.BlogPostId == blogPostId);
        }
        throw new ArgumentException("blog post id is not valid");
    }

    public IQueryable<RichBlogPostCategoryMapping> GetMappingsForCategoryAsQuerable(int categoryId)
    {
        if (categoryId > 0)
        {
            return _richBlogPostMappingRepository.Table
                .Where(map => map.CategoryId == categoryId);
        }

        throw new ArgumentException("category id is not valid");
    }

    public async Task<Dictionary<int, int>> GetBlogPostsCountForEachCategoryAsync(List<int> listOfCategoryIds)
    {
        // Counts the posts a category page shows: of the working language, current, and in the
        // current store.
        var storeId = (await _storeContext.GetCurrentStoreAsync()).Id;
        var languageId = (await _workContext.GetWorkingLanguageAsync()).Id;
        // storeBlogPostIds is not executed here; it becomes a subquery inside the Contains below.
        var storeBlogPostIds = _storeMappingRepository.Table
            .Where(sm => sm.EntityName == nameof(BlogPost) && sm.StoreId == storeId).Select(sm => sm.EntityId);

        // The join keeps only mappings whose post is inside its date window. A post not limited to
        // stores counts in every store, while a limited post counts only if it has a mapping row
        // for the current store. For example, if category 1 links three posts and one has an
        // EndDateUtc in the past, category 1 gets a count of 2.
        var counts = await (from map in _richBlogPostMappingRepository.Table
                            join blogPost in FilterBlogPostsByStartAndEndDates(_blogPostRepository.Table) on map.BlogPostId equals blogPost.Id
                            where listOfCategoryIds.Contains(map.CategoryId) && blogPost.LanguageId == languageId
                                  && (!blogPost.LimitedToStores || storeBlogPostIds.Contains(blogPost.Id))
                            group map by map.CategoryId into categoryMappings
                            select new { CategoryId = categoryMappings.Key, Count = categoryMappings.Count() }).ToListAsync();

        // A category with no qualifying posts gets no key here, so callers must read a missing key
        // as zero.
        return counts.ToDictionary(x => x.CategoryId, x => x.Count);
    }

    /// <summary>
    /// Loads every matching row and returns true when there is at least one.
    /// </summary>
    public async Task<bool> MappingExistsAsync(int blogPostId, int categoryId)
    {
        if (blogPostId > 0 && categoryId > 0)
        {
            var result = await _richBlogPostMappingRepository.Table
                .Where(map => map.BlogPostId == blogPostId && map.CategoryId == categoryId).ToListAsync();
                
            return result.Count > 0;
        }
        throw new ArgumentException("blog post id or category id is not valid");
    }

    public async Task<List<RichBlogPostCategoryMapping>> GetMappingsForCategoryAsync(int categoryId)
    {
        return await GetMappingsForCategoryAsQuerable(categoryId).ToListAsync();
    }

    #endregion

    #region Utilities

    /// <summary>
    /// A missing start or end date leaves that side open, and both bounds are inclusive. For
    /// example, a post whose EndDateUtc equals the current instant still passes.
    /// </summary>
    private IQueryable<BlogPost> FilterBlogPostsByStartAndEndDates(IQueryable<BlogPost> query)
    {
        // The time is read once so both conditions compare against the same instant.
        var utcNow = DateTime.UtcNow;

        query = query.Where(blogPost => !blogPost.StartDateUtc.HasValue || blogPost.StartDateUtc <= utcNow);
        query = query.Where(blogPost => !blogPost.EndDateUtc.HasValue || blogPost.EndDateUtc >= utcNow);

        return query;
    }

    /// <summary>
    /// Only null is rejected; the ids inside the mapping are not checked.
    /// </summary>
    private void ValidateRichBlogPostMapping(RichBlogPostCategoryMapping mapping)
    {
        if (mapping == null)
        {
            throw new ArgumentNullException(nameof(mapping));
        }
    }

    #endregion

}
