/*
 * Creates or updates the four rich blog tables on upgrade and drops them on downgrade. The table
 * names must agree with the NameCompatability mapping, or entities and tables will not line up.
 */
using Nop.Data.Migrations;
using ObneRia.Nop.Framework.Migrations;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Data.Migrations
{
    [NopMigration("2020/04/10 09:00:00:0000000", "Rich Blog base schema", MigrationProcessType.NoMatter)]
    public class SchemaMigration : BasenorveRiaSchemaMigration
    {
        public SchemaMigration(IMigrationManager migrationManager) : base(migrationManager)
        {
        }

        public override void Up()
        {
            // Each call pairs an entity with its table name, so renaming a table means changing
            // both this list and Down.
            CreateOrUpdateTableIfExist<RichBlogPost>("SS_RB_Post");
            CreateOrUpdateTableIfExist<RichBlogRelatedBlog>("SS_RB_RelatedBlog");
            CreateOrUpdateTableIfExist<RichBlogCategory>("SS_RB_Category");
            CreateOrUpdateTableIfExist<RichBlogPostCategoryMapping>("SS_RB_RichBlogPostCategoryMapping");
        }

        public override void Down()
        {
            DeleteTablesIfExist("SS_RB_Post",
                "SS_RB_RelatedBlog",
                "SS_RB_Category",
                "SS_RB_RichBlogPostCategoryMapping");
        }
    }
}
