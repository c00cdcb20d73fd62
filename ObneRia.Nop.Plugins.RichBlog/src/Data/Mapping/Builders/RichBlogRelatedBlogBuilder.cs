/*
 * Declares the related-post table's two link columns, BlogPostId and RelatedBlogPostId, as
 * non-null integers; DisplayOrder and any other columns are left to the base NopEntityBuilder.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Data.Mapping.Builders
{
    public class RichBlogRelatedBlogBuilder : NopEntityBuilder<RichBlogRelatedBlog>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table
                .WithColumn(nameof(RichBlogRelatedBlog.BlogPostId)).AsInt32().NotNullable()
                .WithColumn(nameof(RichBlogRelatedBlog.RelatedBlogPostId)).AsInt32().NotNullable();
        }
    }
}
