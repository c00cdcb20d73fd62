/*
 * Adds no column definitions for the rich blog post table, leaving its columns to the base
 * NopEntityBuilder.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Data.Mapping.Builders
{
    public class RichBlogPostBuilder : NopEntityBuilder<RichBlogPost>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
        }
    }
}
