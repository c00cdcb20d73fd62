// Stand-in for the host platform: blog posts, blog settings, store mappings and the user's time,
// as the blog plugin's callers use them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Stores;
using Nop.Data;

namespace Nop.Core.Domain.Blogs
{
    public class BlogSettings : ISettings
    {
        public int PostsPageSize { get; set; } = 10;
    }
}

namespace Nop.Core.Domain.Media
{
    public enum PictureType
    {
        Entity = 1
    }
}

namespace Nop.Services.Blogs
{
    public partial interface IBlogService
    {
        Task<BlogPost> GetBlogPostByIdAsync(int blogPostId);

        /// <summary>
        /// Posts of the store (0: all) and language (0: all) dated (start date, else creation date)
        /// from dateFrom to dateTo, newest first; unless showHidden, only those whose start and end
        /// dates include now.
        /// </summary>
        Task<IPagedList<BlogPost>> GetAllBlogPostsAsync(int storeId = 0, int languageId = 0, DateTime? dateFrom = null, DateTime? dateTo = null,
            int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false, string title = null);
    }

    public class BlogService : IBlogService
    {
        private readonly IRepository<BlogPost> _blogPostRepository;
        private readonly IRepository<StoreMapping> _storeMappingRepository;

        public BlogService(IRepository<BlogPost> blogPostRepository, IRepository<StoreMapping> storeMappingRepository)
        {
            _blogPostRepository = blogPostRepository;
            _storeMappingRepository = storeMappingRepository;
        }

        public Task<BlogPost> GetBlogPostByIdAsync(int blogPostId) => _blogPostRepository.GetByIdAsync(blogPostId);

        public Task<IPagedList<BlogPost>> GetAllBlogPostsAsync(int storeId = 0, int languageId = 0, DateTime? dateFrom = null, DateTime? dateTo = null,
            int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false, string title = null)
        {
            var utcNow = DateTime.UtcNow;
            var storeBlogPostIds = _storeMappingRepository.Table.Where(sm => sm.EntityName == nameof(BlogPost) && sm.StoreId == storeId).Select(sm => sm.EntityId).ToList();
            // Store limits apply whenever storeId is not 0. nopCommerce skips this store filter
            // when its catalog setting to ignore store limitations is on.
            var posts = _blogPostRepository.Table.ToList().Where(b =>
                (languageId == 0 || b.LanguageId == languageId) &&
                (storeId == 0 || !b.LimitedToStores || storeBlogPostIds.Contains(b.Id)) &&
                (!dateFrom.HasValue || (b.StartDateUtc ?? b.CreatedOnUtc) >= dateFrom.Value) &&
                (!dateTo.HasValue || (b.StartDateUtc ?? b.CreatedOnUtc) <= dateTo.Value) &&
                (showHidden || ((!b.StartDateUtc.HasValue || b.StartDateUtc <= utcNow) && (!b.EndDateUtc.HasValue || b.EndDateUtc >= utcNow))) &&
                (string.IsNullOrEmpty(title) || (b.Title ?? string.Empty).Contains(title, StringComparison.OrdinalIgnoreCase)))
                .OrderByDescending(b => b.StartDateUtc ?? b.CreatedOnUtc)
                .ToList();
            return Task.FromResult<IPagedList<BlogPost>>(new PagedList<BlogPost>(posts, pageIndex, pageSize));
        }
    }
}

namespace Nop.Services.Stores
{
    public interface IStoreMappingService
    {
        /// <summary>Whether the entity shows in the current store: not limited to stores, or mapped to it.</summary>
        Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported;

        Task<bool> AuthorizeAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported;

        Task<int[]> GetStoresIdsWithAccessAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported;
    }

    public class StoreMappingService : IStoreMappingService
    {
        private readonly IRepository<StoreMapping> _storeMappingRepository;
        private readonly IStoreContext _storeContext;

        public StoreMappingService(IRepository<StoreMapping> storeMappingRepository, IStoreContext storeContext)
        {
            _storeMappingRepository = storeMappingRepository;
            _storeContext = storeContext;
        }

        public async Task<bool> AuthorizeAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported =>
            await AuthorizeAsync(entity, (await _storeContext.GetCurrentStoreAsync())?.Id ?? 0);

        /// <summary>
        /// No setting here can lift store limits. nopCommerce returns true for every entity when
        /// its catalog setting to ignore store limitations is on.
        /// </summary>
        public async Task<bool> AuthorizeAsync<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported
        {
            if (entity == null)
                return false;
            if (storeId == 0 || !entity.LimitedToStores)
                return true;
            return (await GetStoresIdsWithAccessAsync(entity)).Contains(storeId);
        }

        public Task<int[]> GetStoresIdsWithAccessAsync<TEntity>(TEntity entity) where TEntity : BaseEntity, IStoreMappingSupported
        {
            var entityName = entity.GetType().Name;
            return Task.FromResult(_storeMappingRepository.Table.Where(sm => sm.EntityName == entityName && sm.EntityId == entity.Id).Select(sm => sm.StoreId).ToArray());
        }
    }
}

namespace Nop.Services.Helpers
{
    /// <summary>The store has no time zone setting: users' time is UTC.</summary>
    public partial interface IDateTimeHelper
    {
        Task<DateTime> ConvertToUserTimeAsync(DateTime dt, DateTimeKind sourceDateTimeKind);

        DateTime ConvertToUtcTime(DateTime dt);
    }

    public class DateTimeHelper : IDateTimeHelper
    {
        public Task<DateTime> ConvertToUserTimeAsync(DateTime dt, DateTimeKind sourceDateTimeKind)
        {
            var utc = sourceDateTimeKind == DateTimeKind.Local ? DateTime.SpecifyKind(dt, DateTimeKind.Local).ToUniversalTime() : dt;
            return Task.FromResult(DateTime.SpecifyKind(utc, DateTimeKind.Unspecified));
        }

        public DateTime ConvertToUtcTime(DateTime dt) =>
            dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : DateTime.SpecifyKind(dt, DateTimeKind.Utc);
    }
}

namespace Nop.Web.Framework
{
    public static class BlogHostServiceCollectionExtensions
    {
        public static IServiceCollection AddNopHostBlog(this IServiceCollection services)
        {
            services.AddScoped<Nop.Services.Blogs.IBlogService, Nop.Services.Blogs.BlogService>();
            services.AddScoped<Nop.Services.Stores.IStoreMappingService, Nop.Services.Stores.StoreMappingService>();
            services.AddScoped<Nop.Services.Helpers.IDateTimeHelper, Nop.Services.Helpers.DateTimeHelper>();
            services.AddScoped<Nop.Web.Factories.IBlogModelFactory, Nop.Web.Factories.BlogModelFactory>();
            services.AddScoped<Nop.Web.Framework.Mvc.Routing.SlugRouteTransformer>();
            services.Configure<Microsoft.AspNetCore.Mvc.MvcOptions>(options => options.Filters.Add<Nop.Web.Framework.Validators.ValidatorsActionFilter>());
            return services;
        }
    }
}
