/*
 * Declares the rich blog category table's Name column as a non-null string of maximum length;
 * other columns are left to the base NopEntityBuilder.
 */
using FluentMigrator.Builders.Create.Table;
using Nop.Data;
using Nop.Data.Mapping.Builders;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Data.Mapping.Builders
{
    public class RichBlogCategoryBuilder : NopEntityBuilder<RichBlogCategory>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table
                .WithColumn(nameof(RichBlogCategory.Name)).AsString(int.MaxValue).NotNullable();
        }
    }
}
