using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Blogs;
using Nop.Core.Events;
using Nop.Data;
using Nop.Services.Stores;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Linq.Expressions;

namespace ObneRia.Nop.Plugins.RichBlog.Services
{
    /// <summary>
    /// Reads and writes links between two blog posts, treating each link as valid in both
    /// directions.
    /// </summary>
    public class RelatedBlogPostService: IRelatedBlogPostService
    {
        private readonly IRepository<RichBlogRelatedBlog> _richBlogRelatedBlogPostRepository;
        private readonly IRepository<BlogPost> _blogPostRepository;
        private readonly IStoreMappingService _storeMappingService;
        private readonly IEventPublisher _eventPublisher;

        public RelatedBlogPostService(
            IRepository<RichBlogRelatedBlog> richBlogRelatedBlogPostRepository,
            IRepository<BlogPost> blogPostRepository,
            IStoreMappingService storeMappingService,
            IEventPublisher eventPublisher
        )
        {
            _richBlogRelatedBlogPostRepository = richBlogRelatedBlogPostRepository;
            _blogPostRepository = blogPostRepository;
            _storeMappingService = storeMappingService;
            _eventPublisher = eventPublisher;
        }

        /// <summary>
        /// Gets all related blog post mappings defined for a blog post
        /// </summary>
        /// <param name="blogPostId">Blog post id</param>
        /// <returns>List of related blog posts for the provided blog post id</returns>
        public async Task<IList<RelatedBlogPostAdminModel>> GetAllRelatedBlogPostsAsync(int blogPostId)
        {
            // Both tables are loaded whole and the pairing runs in memory, so cost grows with
            // links times posts on every call.
            var allRelatedBlogPosts = await _richBlogRelatedBlogPostRepository.Table.ToListAsync();
            var allBlogPosts = await _blogPostRepository.Table.ToListAsync();

            // A link is undirected: a row matches when either end is blogPostId, and the joined
            // post is the other end. Excluding bp.Id == blogPostId keeps the current post out, so
            // a row linking 5 and 9 yields post 9 when asked for 5, and post 5 when asked for 9.
            var result = await allRelatedBlogPosts.SelectMany(rbp => allBlogPosts, (rbp, bp) => new
            {
                // If both Ids are equal this means that there is a related blog post defined for the same blog post
                // This means that we should set it as RelatedBlogPost, not the blog post we are in.
                rbp,
                bp
            }).Where(
                b => (
                    b.rbp.BlogPostId == b.bp.Id || b.rbp.RelatedBlogPostId == b.bp.Id)
                    && (b.rbp.BlogPostId == blogPostId || b.rbp.RelatedBlogPostId == blogPostId) && b.bp.Id != blogPostId)
                .OrderBy(b => b.rbp.DisplayOrder)
                .Select(b =>
                {
                    // Id is the link row's id, not the post's, so edits and deletes target the
                    // mapping.
                    return new RelatedBlogPostAdminModel
                    {
                        Id = b.rbp.Id,
                        RelatedBlogPostId = b.bp.Id,
                        RelatedBlogPostTitle = b.bp.Title,
                        DisplayOrder = b.rbp.DisplayOrder
                    };
                }).ToListAsync();

            return result;
        }

        /// <summary>
        /// Gets all related blog posts for a blog post
        /// </summary>
        /// <param name="blogPostId">Blog post id</param>
        /// <returns>List of related blog posts for the provided blog post id</returns>
        public async Task<IList<BlogPost>> GetRelatedBlogPostsForPostAsync(int blogPostId)
        {
            var allRelatedBlogPosts = await _richBlogRelatedBlogPostRepository.Table.ToListAsync();
            var allBlogPosts = await _blogPostRepository.Table.ToListAsync();

            // Same pairing as the admin list, then drops posts the current store may not show. The
            // store check runs per post after the whole list is built, so it sees every candidate
            // in display order.
            return await (await allRelatedBlogPosts.SelectMany(rbp => allBlogPosts, (rbp, bp) => new
            {
                // If both Ids are equal this means that there is a related blog post defined for the same blog post
                // This means that we should set it as RelatedBlogPost, not the blog post we are in.
                rbp,
                bp
            }).Where(
                b => (
                    b.rbp.BlogPostId == b.bp.Id || b.rbp.RelatedBlogPostId == b.bp.Id)
                    && (b.rbp.BlogPostId == blogPostId || b.rbp.RelatedBlogPostId == blogPostId) && b.bp.Id != blogPostId)
                .OrderBy(b => b.rbp.DisplayOrder)
                .Select(b => b.bp)
                .ToListAsync())
                .WhereAwait(async bp => await _storeMappingService.AuthorizeAsync(bp))
                .ToListAsync();
        }

        /// <summary>
        /// Gets a related blog post mapping
        /// </summary>
        /// <param name="id">Related blog post mapping identifier.</param>
        /// <returns>Related blog post mapping.</returns>
        public async Task<RichBlogRelatedBlog> GetRelatedBlogPostMappingAsync(int id)
        {
            // Looks up the mapping row by its own id, not by a blog post id.
            return await _richBlogRelatedBlogPostRepository.GetByIdAsync(id);
        }

        /// <summary>
        /// Inserts a related blog post
        /// </summary>
        /// <param name="relatedBlogPost">Related blog post</param>
        public async Task InsertRelatedBlogPostAsync(RichBlogRelatedBlog relatedBlogPost)
        {
            if (relatedBlogPost == null)
                throw new ArgumentNullException(nameof(relatedBlogPost));

            // Inserts as given; duplicate pairs are not checked here, so callers check
            // MappingsExistAsync first.
            await _richBlogRelatedBlogPostRepository.InsertAsync(relatedBlogPost);

            //event notification
            await _eventPublisher.EntityInsertedAsync(relatedBlogPost);
        }

        /// <summary>
        /// Updates a related blog post
        /// </summary>
        /// <param name="relatedBlogPost">Related blog post</param>
        public async Task UpdateRelatedBlogPostAsync(RichBlogRelatedBlog relatedBlogPost)
        {
            if (relatedBlogPost == null)
                throw new ArgumentNullException(nameof(relatedBlogPost));

            // Stores the row as given; changing either post id here bypasses the duplicate check.
            await _richBlogRelatedBlogPostRepository.UpdateAsync(relatedBlogPost);

            //event notification
            await _eventPublisher.EntityUpdatedAsync(relatedBlogPost);
        }

        /// <summary>
        /// Deletes a related blog post
        /// </summary>
        /// <param name="relatedBlogPost">Related blog post</param>
        public async Task DeleteRelatedBlogPostAsync(RichBlogRelatedBlog relatedBlogPost)
        {
            if (relatedBlogPost == null)
                throw new ArgumentNullException(nameof(relatedBlogPost));

            // Removes only this row; a link stored in the other direction is a separate row.
            await _richBlogRelatedBlogPostRepository.DeleteAsync(relatedBlogPost);

            //event notification
            await _eventPublisher.EntityDeletedAsync(relatedBlogPost);
        }

        /// <summary>
        /// Checks whether mapping exists between two blog posts
        /// </summary>
        /// <param name="blogPostId">blogPostId</param>
        /// <param name="relatedBlogPostId">relatedBlogPostId</param>
        /// <returns>True if mapping exists between the two blog posts, to prevent duplicates. Otherwise false</returns>
        public async Task<bool> MappingsExistAsync(int blogPostId, int relatedBlogPostId)
        {
            // Checks both directions, so a link 5→9 also blocks adding 9→5; callers rely on this
            // to avoid duplicate pairs.
            return await _richBlogRelatedBlogPostRepository.Table.Where(bp => (bp.BlogPostId == blogPostId && bp.RelatedBlogPostId == relatedBlogPostId) || (bp.RelatedBlogPostId == blogPostId && bp.BlogPostId == relatedBlogPostId)).AnyAsync();
        }
    }
}
