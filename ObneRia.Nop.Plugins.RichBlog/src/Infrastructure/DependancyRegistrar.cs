/*
 * Plugs the rich blog into the shared registrar base in two ways. It declares the object mappings
 * between admin or public models and the domain entities, and it registers the plugin's services
 * with the dependency container. The base class decides when these two overrides run.
 */
using ObneRia.Nop.Framework.AutoMapper;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Framework.Helpers;
using ObneRia.Nop.Framework.Lucene;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.DTO;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using ObneRia.Nop.Plugins.RichBlog.Infrastructure.Constants;
using ObneRia.Nop.Plugins.RichBlog.Models;
using ObneRia.Nop.Plugins.RichBlog.Services;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;

namespace ObneRia.Nop.Plugins.RichBlog.Infrastructure
{
    public class DependancyRegistrar : BaseDependancyRegistrarnorveRia
    {
        /// <summary>
        /// Category maps run in both directions, for the admin model and for the public model.
        /// Posts map from the model to the entity and back. Every map added to the shared
        /// configuration expression is chained with IgnoreAllNonExisting.
        /// </summary>
        protected override void CreateModelMappings()
        {
            // The settings map goes through the base class helper rather than through the shared
            // expression directly.
            CreateMvcModelMap<RichBlogSettingsModel, RichBlogSettings>();
            AutoMapperConfigurationnorveRia.MapperConfigurationExpression
                .CreateMap<RichBlogPostModel, Domain.RichBlogPost>().IgnoreAllNonExisting<RichBlogPostModel, Domain.RichBlogPost>();
            AutoMapperConfigurationnorveRia.MapperConfigurationExpression
                .CreateMap<RichBlogPostModel, Domain.RichBlogPost>().IgnoreAllNonExisting<RichBlogPostModel, Domain.RichBlogPost>();
            AutoMapperConfigurationnorveRia.MapperConfigurationExpression
                .CreateMap<RichBlogCategory, RichBlogCategoryAdminModel>().IgnoreAllNonExisting<RichBlogCategory, RichBlogCategoryAdminModel>();
            AutoMapperConfigurationnorveRia.MapperConfigurationExpression
                .CreateMap<RichBlogCategoryAdminModel, RichBlogCategory>().IgnoreAllNonExisting<RichBlogCategoryAdminModel, RichBlogCategory>();
            AutoMapperConfigurationnorveRia.MapperConfigurationExpression
                .CreateMap<RichBlogCategory, RichBlogCategoryModel>().IgnoreAllNonExisting<RichBlogCategory, RichBlogCategoryModel>();
            AutoMapperConfigurationnorveRia.MapperConfigurationExpression
                .CreateMap<RichBlogCategoryModel, RichBlogCategory>().IgnoreAllNonExisting<RichBlogCategoryModel, RichBlogCategory>();
            AutoMapperConfigurationnorveRia.MapperConfigurationExpression
                .CreateMap<Domain.RichBlogPost, RichBlogPostModel>().IgnoreAllNonExisting<Domain.RichBlogPost, RichBlogPostModel>();
        }

        /// <summary>
        /// Every service here is transient, so each resolution builds a new instance and none of
        /// them keeps state between requests or between consumers.
        /// </summary>
        protected override void RegisterPluginServices(IServiceCollection services)
        {
            services.AddTransient<IRichBlogPostService, RichBlogPostService>();
            services.AddTransient<IRichBlogCategoryService, RichBlogCategoryService>();
            services.AddTransient<IRichBlogPostCategoryMappingService, RichBlogPostCategoryMappingService>();
            services.AddTransient<IRelatedBlogPostService, RelatedBlogPostService>();

            services.AddTransient<ISearchModelHelper, SearchModelHelper>();
            services.AddTransient<IHtmlHelper, HtmlHelper>();
            services.AddTransient<IRichBlogPostFactory, RichBlogPostFactory>();
            services.AddTransient<ILuceneIndexHelper, LuceneIndexHelper>();
            services.AddTransient<IHighlightTextChunkHelper, HighlightTextChunkHelper>();
            services.AddTransient<IRichBlogImageModelHelper, RichBlogImageModelHelper>();

            // This one is built through a factory because its constructor needs the plugin's
            // system name, which the container cannot supply. The factory passes that name as the
            // first argument, next to the file provider it resolves from the container.
            services.AddTransient<ILuceneSearchService<RichBlogPostRow>>(c => new LuceneSearchService<RichBlogPostRow>(Plugin.SystemName, c.GetService<INopFileProvider>()));
        }
    }
}
