/*
 * Adds no column definitions for the post-to-category mapping table, so its columns come from the
 * base NopEntityBuilder.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Data.Mapping.Builders
{
    public class RichBlogPostCategoryMappingBuilder : NopEntityBuilder<RichBlogPostCategoryMapping>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
        }
    }
}
