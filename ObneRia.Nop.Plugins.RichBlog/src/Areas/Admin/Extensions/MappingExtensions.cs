/*
 * Converts between the plugin's domain entities and its admin models for settings, posts and
 * categories, with each conversion delegating to AutoMapperConfigurationnorveRia.MapTo. The
 * ToEntity overloads that take a destination copy model values onto an existing entity instead of
 * creating a new one. IgnoreAllNonExisting is a helper for mapping configuration that tells
 * AutoMapper to skip destination properties the source type lacks.
 */
using AutoMapper;
using ObneRia.Nop.Framework.AutoMapper;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Extensions
{
    public static class MappingExtensions
    {
        public static RichBlogSettingsModel ToModel(this RichBlogSettings entity)
        {
            return AutoMapperConfigurationnorveRia.MapTo<RichBlogSettings, RichBlogSettingsModel>(entity);
        }

        public static RichBlogSettings ToEntity(this RichBlogSettingsModel model)
        {
            return AutoMapperConfigurationnorveRia.MapTo<RichBlogSettingsModel, RichBlogSettings>(model);
        }

        /// <summary>
        /// Maps onto the given entity, so properties the mapping does not touch keep their current
        /// values; the result of MapTo is returned.
        /// </summary>
        public static RichBlogSettings ToEntity(this RichBlogSettingsModel model, RichBlogSettings destination)
        {
            return AutoMapperConfigurationnorveRia.MapTo(model, destination);
        }

        public static RichBlogPost ToEntity(this RichBlogPostModel model)
        {
            return AutoMapperConfigurationnorveRia.MapTo<RichBlogPostModel, RichBlogPost>(model);
        }

        public static RichBlogPost ToEntity(this RichBlogPostModel model, RichBlogPost destination)
        {
            return AutoMapperConfigurationnorveRia.MapTo(model, destination);
        }

        public static RichBlogCategoryAdminModel ToModel(this RichBlogCategory entity)
        {
            return AutoMapperConfigurationnorveRia.MapTo<RichBlogCategory, RichBlogCategoryAdminModel>(entity);
        }

        public static RichBlogCategory ToEntity(this RichBlogCategoryAdminModel model)
        {
            return AutoMapperConfigurationnorveRia.MapTo<RichBlogCategoryAdminModel, RichBlogCategory>(model);
        }

        public static RichBlogCategory ToEntity(this RichBlogCategoryAdminModel model, RichBlogCategory destination)
        {
            return AutoMapperConfigurationnorveRia.MapTo(model, destination);
        }

        public static RichBlogPostModel ToModel(this RichBlogPost model)
        {
            return AutoMapperConfigurationnorveRia.MapTo<RichBlogPost, RichBlogPostModel>(model);
        }

        /// <summary>
        /// Scans the public instance properties of TDestination and marks Ignore on each one that
        /// has no same-named public instance property on TSource, so AutoMapper's configuration
        /// checks do not report it as unmapped. For example, a destination property IsTrialVersion
        /// with no source counterpart is ignored and keeps its value.
        /// </summary>
        public static void IgnoreAllNonExisting<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expression)
        {
            var flags = System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.Instance;
            var sourceType = typeof(TSource);
            var destinationProperties = typeof(TDestination).GetProperties(flags);

            foreach (var property in destinationProperties)
            {
                // The name match is case-sensitive because no IgnoreCase flag is passed, so a
                // source property that differs only in letter case does not count and the
                // destination member is ignored.
                if (sourceType.GetProperty(property.Name, flags) == null)
                {
                    expression.ForMember(property.Name, opt => opt.Ignore());
                }
            }
        }
    }
}
