// Stand-in for the host platform: FluentMigrator migrations of plugins, and the table builder that
// turns an entity into a table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FluentMigrator;
using FluentMigrator.Builders.Create;
using FluentMigrator.Builders.Create.Table;
using FluentMigrator.Builders.Create;
using FluentMigrator.Expressions;
using FluentMigrator.Infrastructure;
using FluentMigrator.Model;
using FluentMigrator.Runner;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Data.Mapping;
using Nop.Data.Mapping.Builders;

namespace Nop.Data.Migrations
{
    public enum MigrationProcessType
    {
        NoMatter,
        Installation,
        Update
    }

    /// <summary>A migration whose version is its date, "yyyy/MM/dd HH:mm:ss:fffffff" or "yyyy-MM-dd HH:mm:ss".
    /// It runs outside a transaction: it may change data through the host's services, whose own
    /// connection to the SQLite file would wait for the runner's transaction.</summary>
    public class NopMigrationAttribute : MigrationAttribute
    {
        public NopMigrationAttribute(string dateTime, string description, MigrationProcessType targetMigrationProcess = MigrationProcessType.NoMatter)
            : base(GetVersion(dateTime), TransactionBehavior.None, description)
        {
            TargetMigrationProcess = targetMigrationProcess;
        }

        public MigrationProcessType TargetMigrationProcess { get; }

        private static long GetVersion(string dateTime) =>
            DateTime.ParseExact(dateTime, new[] { "yyyy/MM/dd HH:mm:ss:fffffff", "yyyy-MM-dd HH:mm:ss" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None).Ticks;
    }

    public interface IMigrationManager
    {
        void BuildTable<TEntity>(ICreateExpressionRoot create) where TEntity : BaseEntity;
        void BuildTable<TEntity>(ICreateExpressionRoot create, string tableName) where TEntity : BaseEntity;
        CreateTableExpression GetCreateTableExpression(Type entityType, string tableName);
        void ApplyUpMigrations(Assembly assembly);
        void ApplyDownMigrations(Assembly assembly);
    }

    public class MigrationManager : IMigrationManager
    {
        private readonly ITypeFinder _typeFinder;

        public MigrationManager(ITypeFinder typeFinder) => _typeFinder = typeFinder;

        public void BuildTable<TEntity>(ICreateExpressionRoot create) where TEntity : BaseEntity =>
            BuildTable<TEntity>(create, NameCompatibilityManager.GetTableName(typeof(TEntity)));

        public void BuildTable<TEntity>(ICreateExpressionRoot create, string tableName) where TEntity : BaseEntity
        {
            var builder = (CreateTableExpressionBuilder)create.Table(tableName);
            var expression = GetCreateTableExpression(typeof(TEntity), tableName);
            foreach (var column in expression.Columns)
                builder.Expression.Columns.Add(column);
        }

        /// <summary>The entity builder's columns first, then a column for every other mapped property.</summary>
        public CreateTableExpression GetCreateTableExpression(Type entityType, string tableName)
        {
            var expression = new CreateTableExpression { TableName = tableName };
            var builder = new CreateTableExpressionBuilder(expression, new MigrationContext(null, null, null));
            builder.WithColumn(nameof(BaseEntity.Id)).AsInt32().PrimaryKey().Identity();
            var entityBuilderType = _typeFinder.FindClassesOfType(typeof(IEntityBuilder))
                .FirstOrDefault(t => t.BaseType is { IsGenericType: true } && t.BaseType.GetGenericArguments()[0] == entityType);
            if (entityBuilderType != null)
                ((IEntityBuilder)Activator.CreateInstance(entityBuilderType)!).MapEntity(builder);
            foreach (var column in expression.Columns.Where(c => c.Type == null && c.CustomType == null))
                SetColumnType(column, entityType.GetProperty(column.Name));
            foreach (var property in entityType.GetProperties().Where(DataSettingsManager.IsMappedProperty))
            {
                var name = NameCompatibilityManager.GetColumnName(entityType, property.Name);
                if (expression.Columns.Any(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                    continue;
                var column = new ColumnDefinition { Name = name, TableName = tableName, ModificationType = ColumnModificationType.Create };
                SetColumnType(column, property);
                expression.Columns.Add(column);
            }
            return expression;
        }

        private static void SetColumnType(ColumnDefinition column, PropertyInfo property)
        {
            if (property == null)
            {
                column.Type = System.Data.DbType.Int32;
                return;
            }
            var nullable = Nullable.GetUnderlyingType(property.PropertyType);
            var type = nullable ?? property.PropertyType;
            column.IsNullable ??= nullable != null || type == typeof(string) || type == typeof(byte[]);
            column.Type = type switch
            {
                _ when type.IsEnum => System.Data.DbType.Int32,
                _ when type == typeof(string) => System.Data.DbType.String,
                _ when type == typeof(bool) => System.Data.DbType.Boolean,
                _ when type == typeof(decimal) => System.Data.DbType.Decimal,
                _ when type == typeof(DateTime) => System.Data.DbType.DateTime2,
                _ when type == typeof(Guid) => System.Data.DbType.Guid,
                _ when type == typeof(byte[]) => System.Data.DbType.Binary,
                _ when type == typeof(long) => System.Data.DbType.Int64,
                _ when type == typeof(double) => System.Data.DbType.Double,
                _ => System.Data.DbType.Int32
            };
            if (type == typeof(string) && column.Size == null)
                column.Size = int.MaxValue;
            if (type == typeof(decimal))
            {
                column.Size ??= 18;
                column.Precision ??= 4;
            }
        }

        /// <summary>The runner's services; what a migration's constructor takes besides comes from the host.</summary>
        private static IServiceProvider CreateRunnerServices(Assembly assembly)
        {
            var services = new ServiceCollection()
                .AddSingleton<IMigrationManager>(new MigrationManager(new AppDomainTypeFinder()));
            foreach (var parameterType in assembly.GetTypes().Where(t => !t.IsAbstract && typeof(IMigration).IsAssignableFrom(t))
                         .SelectMany(t => t.GetConstructors()).SelectMany(c => c.GetParameters()).Select(p => p.ParameterType)
                         .Where(t => t != typeof(IMigrationManager)).Distinct())
                services.AddScoped(parameterType, _ => EngineContext.Current.Resolve(parameterType));
            // This stub always runs the migrations on SQLite, with the settings' connection string
            // and in a service provider of its own. nopCommerce runs them through the runner set
            // up for its configured data provider.
            return services
                .AddFluentMigratorCore()
                .ConfigureRunner(rb => rb.AddSQLite().WithGlobalConnectionString(DataSettingsManager.ConnectionString).ScanIn(assembly).For.Migrations())
                .BuildServiceProvider(false);
        }

        /// <summary>A plugin without migrations has nothing to run (the runner would fail on it).</summary>
        private static bool HasMigrations(Assembly assembly) =>
            assembly.GetTypes().Any(t => !t.IsAbstract && typeof(FluentMigrator.IMigration).IsAssignableFrom(t));

        /// <summary>Runs the assembly's migrations that have not run yet.</summary>
        public void ApplyUpMigrations(Assembly assembly)
        {
            if (!HasMigrations(assembly))
                return;
            using var scope = CreateRunnerServices(assembly).CreateScope();
            scope.ServiceProvider.GetRequiredService<IMigrationRunner>().MigrateUp();
        }

        /// <summary>Rolls back the assembly's migrations that have run, newest first.</summary>
        public void ApplyDownMigrations(Assembly assembly)
        {
            if (!HasMigrations(assembly))
                return;
            using var scope = CreateRunnerServices(assembly).CreateScope();
            var runner = scope.ServiceProvider.GetRequiredService<IMigrationRunner>();
            var loader = scope.ServiceProvider.GetRequiredService<IMigrationInformationLoader>();
            var versionLoader = scope.ServiceProvider.GetRequiredService<IVersionLoader>();
            foreach (var migration in loader.LoadMigrations().OrderByDescending(m => m.Key))
            {
                if (versionLoader.VersionInfo.HasAppliedMigration(migration.Key))
                    ((MigrationRunner)runner).ApplyMigrationDown(migration.Value, migration.Value.TransactionBehavior == TransactionBehavior.Default);
            }
        }
    }
}

namespace Nop.Data.Mapping.Builders
{
    public interface IEntityBuilder
    {
        void MapEntity(CreateTableExpressionBuilder table);
    }

    public abstract class NopEntityBuilder<TEntity> : IEntityBuilder where TEntity : BaseEntity
    {
        public abstract void MapEntity(CreateTableExpressionBuilder table);
    }
}

namespace Nop.Data.Extensions
{
    public static class FluentMigratorExtensions
    {
        /// <summary>A foreign key to the primary entity's table, on its Id unless named.</summary>
        public static ICreateTableColumnOptionOrForeignKeyCascadeOrWithColumnSyntax ForeignKey<TPrimary>(this ICreateTableColumnOptionOrWithColumnSyntax column,
            string primaryTableName = null, string primaryColumnName = null, System.Data.Rule onDelete = System.Data.Rule.Cascade) where TPrimary : BaseEntity =>
            column.ForeignKey(primaryTableName ?? NameCompatibilityManager.GetTableName(typeof(TPrimary)), primaryColumnName ?? nameof(BaseEntity.Id)).OnDelete(onDelete);
    }
}
