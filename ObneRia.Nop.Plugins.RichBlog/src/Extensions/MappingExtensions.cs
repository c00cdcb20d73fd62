/*
 * Maps a RichBlogCategory entity to its RichBlogCategoryModel through the shared AutoMapper
 * extension MapTo.
 */
using ObneRia.Nop.Framework.AutoMapper;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Extensions
{
    public static class MappingExtensions
    {
        public static RichBlogCategoryModel ToModel(this RichBlogCategory entity)
        {
            return entity.MapTo<RichBlogCategory, RichBlogCategoryModel>();
        }
    }
}
