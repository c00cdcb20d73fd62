/*
 * Searches rich blog posts in a Lucene index and returns the hits either as JSON for a dropdown or
 * as a paged results page. Both actions use GetItemsAsync, which runs the index search and keeps
 * posts for the current language and store. It then links each hit to the core BlogPost route and
 * attaches highlighted title and body chunks. Paging is done in memory on the filtered list, after
 * the index has already capped the number of hits.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.Routing;
using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;
using Nop.Services.Localization;
using Nop.Web.Controllers;
using Nop.Web.Framework;
using ObneRia.Nop.Framework.Helpers;
using ObneRia.Nop.Framework.Lucene;
using ObneRia.Nop.Plugins.RichBlog.DTO;
using ObneRia.Nop.Plugins.RichBlog.Models;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Controllers
{
    public class RichBlogSearchController : BasePublicController
    {
        private readonly ILuceneSearchService<RichBlogPostRow> _luceneSearchServiceForPost;
        private readonly IWorkContext _workContext;
        private readonly IStoreContext _storeContext;
        private readonly ILocalizationService _localizationService;
        private readonly IHighlightTextChunkHelper _highlightTextChunkHelper;
        private readonly RichBlogSettings _richBlogSettings;
        private readonly IUrlHelperFactory _urlHelperFactory;
        private readonly IActionContextAccessor _actionContextAccessor;

        public RichBlogSearchController(
            IWorkContext workContext,
            IStoreContext storeContext,
            IWebHelper webHelper,
            ILuceneSearchService<RichBlogPostRow> luceneSearchServiceForPost,
            ILocalizationService localizationService,
            IHighlightTextChunkHelper highlightTextChunkHelper,
            RichBlogSettings richBlogSettings,
            IUrlHelperFactory urlHelperFactory,
            IActionContextAccessor actionContextAccessor)
        {
            _workContext = workContext;
            _storeContext = storeContext;
            _luceneSearchServiceForPost = luceneSearchServiceForPost;
            _localizationService = localizationService;
            _highlightTextChunkHelper = highlightTextChunkHelper;
            _richBlogSettings = richBlogSettings;
            _urlHelperFactory = urlHelperFactory;
            _actionContextAccessor = actionContextAccessor;
        }

        /// <summary>
        /// The dropdown searches only the Title field, is capped at NumberOfResultsInDropdown hits
        /// and passes no paging command, so all hits come back on one page.
        /// </summary>
        public async Task<ActionResult> Search(string phrase)
        {
            var items = await GetItemsAsync(phrase,
                "Title",
                _richBlogSettings.NumberOfResultsInDropdown);

            return Json(items);
        }

        /// <summary>
        /// Page size falls back to ResultsPageNumberOfItemsPerPage and page number to 1. The search
        /// then covers all fields with highlighting, up to 1000 hits.
        /// </summary>
        public async Task<IActionResult> ListResults(RichBlogPagingFilteringModel command, string phrase)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));

            // The phrase is searched and echoed as entered, so the page and the search both see
            // the raw text.
            var model = new RichBlogSearchModel
            {
                Phrase = phrase
            };

            //pageSize
            if (command.PageSize <= 0)
            {
                command.PageSize = _richBlogSettings.ResultsPageNumberOfItemsPerPage;
            }

            //pageNumber
            if (command.PageNumber <= 0)
            {
                command.PageNumber = 1;
            }

            // One paged list feeds both the items and the paging context, so the page links match
            // the items shown.
            var items = await GetItemsAsync(phrase, "", 1000, true, command);
            model.Items = items;

            model.PagingFilteringContext.LoadPagedList(items);

            return View("Search", model);
        }

        private async Task<PagedList<SearchModel>> GetItemsAsync(string phrase,
            string searchFields = "",
            int maxResultsCount = 1000,
            bool highlightText = false,
            RichBlogPagingFilteringModel command = null)
        {
            var urlHelper = _urlHelperFactory.GetUrlHelper(_actionContextAccessor.ActionContext);
            // The store and language filter runs lazily and is applied when the sequence is
            // materialized below.
            var lucenePosts = _luceneSearchServiceForPost
                .Search(phrase, searchFields, maxResultsCount, highlightText, _richBlogSettings.HighlightedTextChunkLength)
                .WhereAwait(async x => await IfPostForLanguageAndStoreAsync(x));
            // Body chunks are wrapped with a localized format for the working language, falling
            // back to '... {0} ...' when the resource is missing.
            var textChunkWrapperResourceName = await _localizationService
                .GetResourceAsync("ObneRia.RichBlog.Public.Search.TextChunkWrapper", (await _workContext.GetWorkingLanguageAsync()).Id, true, "... {0} ...");

            var items = await lucenePosts
                .Select(row => new SearchModel
                {
                    Id = row.Id,
                    SEName = row.SEName,
                    Url = urlHelper.RouteUrl("BlogPost", new { SeName = row.SEName }),
                    Title = row.Title,
                    HighlightedTitle = _highlightTextChunkHelper
                      .GetHighlightedValueIfExistsForNonHtmlFields(row.Title, row.HighlightedTexts, "Title", _richBlogSettings.HighlightedTextChunkLength),
                    HighlightedBody = _highlightTextChunkHelper
                      .GetHighlightedValueIfExistsForHtmlFields(row.Body, row.HighlightedTexts, "Body", _richBlogSettings.HighlightedTextChunkLength, textChunkWrapperResourceName)
                })
                .ToListAsync();

            // Without a command the list is one page of size int.MaxValue. With PageNumber 3 and
            // PageSize 10, pageIndex becomes 2 and the page holds items 21 to 30 of the filtered
            // list.
            int pageIndex = 0;
            var pageSize = int.MaxValue;
            if (command != null)
            {
                pageIndex = command.PageNumber - 1;
                pageSize = command.PageSize;
            }

            // A non-positive size from the command is raised to 1 for the paged list.
            if (pageSize <= 0)
            {
                pageSize = 1;
            }

            return new PagedList<SearchModel>(items, pageIndex, pageSize);
        }

        /// <summary>
        /// A post passes when its language is the working language and its store ids either contain
        /// the current store or hold exactly one entry, whatever that entry is.
        /// </summary>
        private async Task<bool> IfPostForLanguageAndStoreAsync(RichBlogPostRow postRow)
        {
            var result = postRow.LanguageId == (await _workContext.GetWorkingLanguageAsync()).Id;

            if (result)
            {
                result = postRow.StoreIds.Contains((await _storeContext.GetCurrentStoreAsync()).Id) ||
                    postRow.StoreIds.Count == 1;
            }

            return result;
        }
    }
}
