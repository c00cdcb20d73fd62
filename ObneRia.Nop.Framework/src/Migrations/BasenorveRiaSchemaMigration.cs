/*
 * Base for FluentMigrator migrations of plugin tables. It takes an entity's column definitions
 * from the migration manager. When the table is missing, it queues one create-table expression
 * with the given foreign keys. Otherwise it queues add-column expressions for just the columns the
 * table lacks. Tables are deleted only when they exist, and the queued expressions run when the
 * migration is applied.
 */
using System.Data;
using System.Linq;
using FluentMigrator;
using FluentMigrator.Builders.Create.Column;
using FluentMigrator.Builders.Create.Table;
using FluentMigrator.Model;
using Nop.Core;
using Nop.Data.Migrations;

namespace ObneRia.Nop.Framework.Migrations
{
    /// <summary>
    /// Creates an entity's table with its foreign keys, or adds the columns an existing one lacks.
    /// </summary>
    public abstract class BasenorveRiaSchemaMigration : Migration
    {
        private readonly IMigrationManager _migrationManager;

        protected BasenorveRiaSchemaMigration(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }

        protected void CreateOrUpdateTableIfExist<TEntity>(string tableName, params ForeignKeyInfo[] foreignKeys) where TEntity : BaseEntity
        {
            // The columns come from the entity type, the same definitions nopCommerce would use to
            // create the table.
            var expression = _migrationManager.GetCreateTableExpression(typeof(TEntity), tableName);

            if (!Schema.Table(tableName).Exists())
            {
                foreach (var foreignKey in foreignKeys)
                {
                    // First throws when a foreign column is not one of the entity's columns. With
                    // FromTable "Order", ToTable "Customer" and ForeignColumn "CustomerId", the
                    // key is FK_Order_Customer_CustomerId, and deleting a customer deletes its
                    // rows.
                    var column = expression.Columns.First(c => c.Name == foreignKey.ForeignColumn);
                    column.IsForeignKey = true;
                    column.ForeignKey = new ForeignKeyDefinition
                    {
                        Name = $"FK_{foreignKey.FromTable}_{foreignKey.ToTable}_{foreignKey.ForeignColumn}",
                        ForeignTable = foreignKey.FromTable,
                        PrimaryTable = foreignKey.ToTable,
                        ForeignColumns = { foreignKey.ForeignColumn },
                        PrimaryColumns = { foreignKey.PrimaryColumn },
                        OnDelete = Rule.Cascade
                    };
                }

                // Create.Table registers the expression with the migration; the cast reaches it so
                // the prepared columns can be copied in directly.
                var table = (CreateTableExpressionBuilder)Create.Table(tableName);
                foreach (var column in expression.Columns)
                {
                    table.Expression.Columns.Add(column);
                }

                // Foreign keys are only set when the table is created; an existing table gets none
                // here.
                return;
            }

            foreach (var column in expression.Columns.Where(c => !Schema.Table(tableName).Column(c.Name).Exists()))
            {
                // A column added to a table that already has rows is made nullable, and not a key
                // or identity, so the rows already present need no value.
                column.IsPrimaryKey = false;
                column.IsIdentity = false;
                column.IsNullable = true;
                var builder = (CreateColumnExpressionBuilder)Create.Column(column.Name).OnTable(tableName);
                // The column carries the table name so the add-column expression targets this
                // table.
                column.TableName = tableName;
                builder.Expression.Column = column;
            }
        }

        protected void DeleteTablesIfExist(params string[] tableNames)
        {
            foreach (var tableName in tableNames.Where(t => Schema.Table(t).Exists()))
            {
                Delete.Table(tableName);
            }
        }
    }
}
