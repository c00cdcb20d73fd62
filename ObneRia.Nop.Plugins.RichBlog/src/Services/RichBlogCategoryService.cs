/*
 * Reads and maintains blog categories held in a repository, filtering them by store access,
 * language and published state, and publishes an entity event after each insert, update or delete.
 * Category lists are ordered by DisplayOrder in the database query. The store check then runs in
 * memory, with one awaited store mapping call for each loaded category. Categories for a post are
 * found by loading that post's mappings through the mapping service and then selecting the
 * categories whose ids appear in them.
 */
using Nop.Core.Events;
using Nop.Data;
using Nop.Services.Stores;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Services;

public class RichBlogCategoryService : IRichBlogCategoryService

{
    #region Fields

    private readonly IRepository<RichBlogCategory> _richBlogCategoryRepository;
    private readonly IRichBlogPostCategoryMappingService _richBlogPostCategoryMappingService;
    private readonly IStoreMappingService _storeMappingService;
    private readonly IEventPublisher _eventPublisher;

    #endregion

    #region Constructor

    public RichBlogCategoryService(
        IRepository<RichBlogCategory> richBlogCategoryRepository,
        IRichBlogPostCategoryMappingService richBlogPostCategoryMappingService,
        IStoreMappingService storeMappingService,
        IEventPublisher eventPublisher)
    {
        _richBlogCategoryRepository = richBlogCategoryRepository;
        _richBlogPostCategoryMappingService = richBlogPostCategoryMappingService;
        _storeMappingService = storeMappingService;
        _eventPublisher = eventPublisher;
    }

    #endregion

    #region Methods

    /// <summary>
    /// A storeId of zero or less returns every category unfiltered. Otherwise a category is kept
    /// only when the store mapping service authorizes it for that store id.
    /// </summary>
    public async Task<List<RichBlogCategory>> GetAllCategoriesAsync(int storeId = 0)
    {
        var richBlogCategories = await _richBlogCategoryRepository.Table
            .OrderBy(c => c.DisplayOrder).ToListAsync();

        //store mapping
        if (storeId <= 0)
            return richBlogCategories;

        // WhereAwait runs the async check per item over the already loaded list, so this filter
        // cannot be pushed into the database query.
        richBlogCategories = await richBlogCategories
            .WhereAwait(async category =>
                await _storeMappingService.AuthorizeAsync(category, storeId))
            .ToListAsync();

        return richBlogCategories;
    }

    /// <summary>
    /// Matches categories whose Name contains categoryName as a substring, then applies the same
    /// store rule as GetAllCategoriesAsync.
    /// </summary>
    public async Task<List<RichBlogCategory>> SearchCategoriesAsync(string categoryName, int storeId)
    {
        var richBlogCategories = await _richBlogCategoryRepository.Table
            .Where(c => c.Name.Contains(categoryName))
            .OrderBy(c => c.DisplayOrder)
            .ToListAsync();

        if (storeId <= 0)
            return richBlogCategories;

        richBlogCategories = await richBlogCategories
            .WhereAwait(async category =>
                await _storeMappingService.AuthorizeAsync(category, storeId))
            .ToListAsync();

        return richBlogCategories;
    }

    /// <summary>
    /// A languageId of zero or less keeps all languages. The store check uses the AuthorizeAsync
    /// overload without a store id, which in nopCommerce checks against the current store.
    /// </summary>
    public async Task<List<RichBlogCategory>> GetAllPublishedCategoriesAsync(int languageId = 0)
    {
        var richBlogCategories = _richBlogCategoryRepository.Table;

        //filter by language
        if (languageId > 0)
            richBlogCategories = richBlogCategories.Where(c => c.LanguageId == languageId);


        // These Where and OrderBy calls only compose the IQueryable, so the language, published
        // and order conditions all run in one database query at ToListAsync.
        richBlogCategories = richBlogCategories.Where(c => c.Published);
        richBlogCategories = richBlogCategories.OrderBy(c => c.DisplayOrder);

        return await (await richBlogCategories.ToListAsync())
            .WhereAwait(async category =>
                await _storeMappingService.AuthorizeAsync(category))
            .ToListAsync();
    }


    /// <summary>
    /// A blogPostId of zero or less returns an empty list. The guard also avoids
    /// GetMappingsForPostAsync, which throws ArgumentException for such ids.
    /// </summary>
    public async Task<List<RichBlogCategory>> GetAllCategoriesForPostAsync(int blogPostId, int languageId = 0)
    {
        if (blogPostId > 0)
        {
            var richBlogPostCategoryMappings =
                await _richBlogPostCategoryMappingService.GetMappingsForPostAsync(blogPostId);
            // categoryIds is an in-memory sequence, so Contains becomes an id list in the query.
            // For example, a post mapped to categories 3 and 7 selects only categories with Id 3
            // or 7.
            var categoryIds = richBlogPostCategoryMappings.Select(x => x.CategoryId);

            IQueryable<RichBlogCategory> richBlogCategories = _richBlogCategoryRepository.Table
                .Where(richBlogCategory => categoryIds.Contains(richBlogCategory.Id))
                .OrderBy(richBlogCategory => richBlogCategory.DisplayOrder);

            // Adding the language filter after OrderBy still composes into the same query and
            // keeps the DisplayOrder ordering.
            if (languageId > 0)
            {
                richBlogCategories =
                    richBlogCategories.Where(category => category.LanguageId == languageId);
            }

            return await (await richBlogCategories.ToListAsync())
                .WhereAwait(async category =>
                    await _storeMappingService.AuthorizeAsync(category))
                .ToListAsync();
        }

        return new List<RichBlogCategory>();
    }

    /// <summary>
    /// Same flow as GetAllCategoriesForPostAsync, but unpublished categories are also dropped in
    /// the database query.
    /// </summary>
    public async Task<List<RichBlogCategory>> GetAllPublishedCategoriesForPostAsync(int blogPostId, int languageId = 0)
    {
        if (blogPostId > 0)
        {
            var richBlogPostCategoryMappings =
                await _richBlogPostCategoryMappingService.GetMappingsForPostAsync(blogPostId);
            var categoryIds = richBlogPostCategoryMappings.Select(x => x.CategoryId);

            IQueryable<RichBlogCategory> richBlogCategories = _richBlogCategoryRepository.Table
                .Where(richBlogCategory =>
                    richBlogCategory.Published && categoryIds.Contains(richBlogCategory.Id))
                .OrderBy(richBlogCategory => richBlogCategory.DisplayOrder);

            if (languageId > 0)
            {
                richBlogCategories =
                    richBlogCategories.Where(category => category.LanguageId == languageId);
            }

            return await (await richBlogCategories.ToListAsync())
                .WhereAwait(async category =>
                    await _storeMappingService.AuthorizeAsync(category))
                .ToListAsync();
        }

        return new List<RichBlogCategory>();
    }

    /// <summary>
    /// A non-positive id returns null without querying the repository.
    /// </summary>
    public async Task<RichBlogCategory> GetCategoryByIdAsync(int id)
    {
        if (id > 0)
            return await _richBlogCategoryRepository.GetByIdAsync(id);

        return null;
    }

    /// <summary>
    /// The event is published only after the repository call returns, so a failed insert throws
    /// before any event goes out. Update and delete follow the same order.
    /// </summary>
    public async Task InsertCategoryAsync(RichBlogCategory category)
    {
        ValidateCategory(category);

        await _richBlogCategoryRepository.InsertAsync(category);
        await _eventPublisher.EntityInsertedAsync(category);
    }

    public async Task UpdateCategoryAsync(RichBlogCategory category)
    {
        ValidateCategory(category);

        await _richBlogCategoryRepository.UpdateAsync(category);
        await _eventPublisher.EntityUpdatedAsync(category);
    }

    public async Task DeleteCategoryAsync(RichBlogCategory category)
    {
        ValidateCategory(category);

        await _richBlogCategoryRepository.DeleteAsync(category);
        await _eventPublisher.EntityDeletedAsync(category);
    }

    /// <summary>
    /// Only null is rejected; other fields of the category are not checked here.
    /// </summary>
    private void ValidateCategory(RichBlogCategory category)
    {
        if (category == null)
        {
            throw new ArgumentNullException(nameof(category));
        }
    }

    #endregion
}
