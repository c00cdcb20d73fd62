/*
 * Hooks the plugin into the shared route-provider base. It maps the blog category URL, attaches
 * action filters to core Blog actions and to its own category action, and lists its controllers as
 * duplicates of Blog for view location. It also builds the Lucene search index at startup when
 * none exists. Dependencies are resolved from the engine context rather than injected, and each is
 * cached in a field after first use.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObneRia.Nop.Framework.ActionFilters;
using ObneRia.Nop.Framework.Routing;
using ObneRia.Nop.Framework.ViewLocations;
using ObneRia.Nop.Plugins.RichBlog.ActionFilters;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Infrastructure
{
    public class RouteProvider : BaseRouteProvider
    {
        private ILuceneIndexHelper _luceneIndexHelper;
        private INopFileProvider _fileProvider;
        private RichBlogSettings _richBlogSettings;

        /// <summary>
        /// Each of these properties resolves its service on first access and keeps it, so later
        /// calls reuse the same instance for the life of this provider.
        /// </summary>
        private ILuceneIndexHelper LuceneIndexHelper => _luceneIndexHelper ?? (_luceneIndexHelper = EngineContext.Current.Resolve<ILuceneIndexHelper>());

        private INopFileProvider FileProvider => _fileProvider ??
                                                 (_fileProvider = EngineContext.Current.Resolve<INopFileProvider>());


        private RichBlogSettings RichBlogSettings => _richBlogSettings ?? (_richBlogSettings = EngineContext.Current.Resolve<RichBlogSettings>());

        public RouteProvider() : base(true)
        {
        }

        /// <summary>
        /// Builds the index only when four things hold: Lucene search is not disabled, the plugin
        /// is enabled, the search widget zone setting is not "0", and the plugin's Lucene folder
        /// does not yet exist. An existing folder therefore stops the reindex, so later startups
        /// skip it.
        /// </summary>
        private async Task ReindexLuceneAsync()
        {
            if (this.RichBlogSettings.DisableLuceneSearch)
            {
                return;
            }

            if (this.RichBlogSettings.Enabled && this.RichBlogSettings.BlogSearchWidgetZone != "0" && !System.IO.Directory.Exists(this.FileProvider.MapPath("~/Plugins/ObneRia.Nop.Plugins.RichBlog/Lucene/")))
            {
                await this.LuceneIndexHelper.ReindexAsync();
            }
        }

        /// <summary>
        /// Runs at start when the plugin is installed.
        /// </summary>
        protected override Task CheckBackwardCompatibilityAsync()
        {
            return ReindexLuceneAsync();
        }

        /// <summary>
        /// Both entries go to the view locations manager in a single call. Any further controller
        /// that should be listed under Blog needs its own DuplicateControllerInfo added to this
        /// list.
        /// </summary>
        protected override void RegisterDuplicateControllers(IViewLocationsManager viewLocationsManager)
        {
            var duplicateControllers = new List<DuplicateControllerInfo>();
            
            var rickBlogController = new DuplicateControllerInfo()
            {
                DuplicateControllerName = "RichBlog",
                DuplicateOfControllerName = "Blog",
            };

            var richBlogSearchController = new DuplicateControllerInfo()
            {
                DuplicateControllerName = "RichBlogSearch",
                DuplicateOfControllerName = "Blog",
            };

            duplicateControllers.Add(rickBlogController);
            duplicateControllers.Add(richBlogSearchController);

            viewLocationsManager.AddDuplicateControllers(duplicateControllers);
        }

        protected override void RegisterPluginActionFilters(IList<Microsoft.AspNetCore.Mvc.Filters.IFilterProvider> providers)
        {
            // One provider carries all the filters, and each factory names the controller and
            // action it attaches to. The plugin's own RichBlog Category action gets the same list
            // filter as the core Blog list, tag and month pages.
            var generalActionFilterProvider = new GeneralActionFilterProvider(string.Empty, string.Empty);

            generalActionFilterProvider.Add(new GenericActionFilterFactory<BlogListActionFilterAttribute>("Blog", "List"));
            generalActionFilterProvider.Add(new GenericActionFilterFactory<BlogListActionFilterAttribute>("Blog", "BlogByTag"));
            generalActionFilterProvider.Add(new GenericActionFilterFactory<BlogListActionFilterAttribute>("Blog", "BlogByMonth"));
            generalActionFilterProvider.Add(new GenericActionFilterFactory<BlogListActionFilterAttribute>("RichBlog", "Category"));

            // Attaches the admin filter to the admin blog post create and edit pages.
            generalActionFilterProvider.Add(new GenericActionFilterFactory<BlogPostAdminActionFilterAttribute>("Blog", "BlogPostCreate"));
            generalActionFilterProvider.Add(new GenericActionFilterFactory<BlogPostAdminActionFilterAttribute>("Blog", "BlogPostEdit"));

            providers.Add(generalActionFilterProvider);
        }

        protected override async Task RegisterRoutesAccessibleByNameAsync(IEndpointRouteBuilder routeBuilder)
        {
            // Base routes are mapped first. With the language pattern as a prefix, a URL such as
            // blog/category/news reaches RichBlog.Category with SeName set to news, which is the
            // action that receives the list filter registered above.
            await base.RegisterRoutesAccessibleByNameAsync(routeBuilder);

            var routeLanguagePattern = await GetRouteLanguagePatternAsync(routeBuilder);
            routeBuilder.MapControllerRoute(
                name: "BlogByCategory",
                pattern: routeLanguagePattern + "blog/category/{SeName}",
                defaults: new { controller = "RichBlog", action = "Category" });
        }

        protected override string PluginSystemName => "ObneRia.Nop.Plugins.RichBlog";
    }
}
