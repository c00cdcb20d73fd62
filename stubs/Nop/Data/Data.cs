// Stand-in for the host platform: repositories over one SQLite database through LinqToDB.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using LinqToDB.Metadata;
using Nop.Core;
using Nop.Core.Events;

namespace Nop.Data.Mapping
{
    /// <summary>Table and column names that differ from the entity's own names.</summary>
    public interface INameCompatibility
    {
        Dictionary<Type, string> TableNames { get; }
        Dictionary<(Type, string), string> ColumnName { get; }
    }

    public static class NameCompatibilityManager
    {
        private static readonly ConcurrentDictionary<Type, string> _tableNames = new();
        private static readonly ConcurrentDictionary<(Type, string), string> _columnNames = new();

        public static void Add(INameCompatibility compatibility)
        {
            foreach (var pair in compatibility.TableNames)
                _tableNames[pair.Key] = pair.Value;
            foreach (var pair in compatibility.ColumnName)
                _columnNames[pair.Key] = pair.Value;
        }

        public static string GetTableName(Type type) => _tableNames.TryGetValue(type, out var name) ? name : type.Name;

        public static string GetColumnName(Type type, string propertyName) =>
            _columnNames.TryGetValue((type, propertyName), out var name) ? name : propertyName;
    }
}

namespace Nop.Data
{
    using Nop.Data.Mapping;

    public static class DataSettingsManager
    {
        public static string ConnectionString { get; set; }

        private static readonly Lazy<MappingSchema> _mappingSchema = new(() =>
        {
            var schema = new MappingSchema("Nop");
            schema.AddMetadataReader(new NopMetadataReader());
            return schema;
        });

        public static MappingSchema MappingSchema => _mappingSchema.Value;

        public static DataOptions GetDataOptions() =>
            new DataOptions().UseSQLite(ConnectionString).UseMappingSchema(MappingSchema);

        public static DataConnection CreateDataConnection() => new(GetDataOptions());

        /// <summary>Whether the host's tables are made: the setting table exists.</summary>
        public static bool IsDatabaseInstalled()
        {
            if (string.IsNullOrEmpty(ConnectionString))
                return false;
            using var db = CreateDataConnection();
            return db.Execute<long>("select count(*) from sqlite_master where type = 'table' and name = @name",
                new DataParameter("name", NameCompatibilityManager.GetTableName(typeof(Nop.Core.Domain.Configuration.Setting)))) > 0;
        }

        public static bool IsMappedProperty(PropertyInfo property)
        {
            if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                return false;
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            // An enum property that wraps an "...Id" column is not a column itself.
            if (type.IsEnum && property.DeclaringType?.GetProperty(property.Name + "Id") != null)
                return false;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                   type == typeof(DateTime) || type == typeof(Guid) || type == typeof(byte[]) || type == typeof(TimeSpan);
        }
    }

    /// <summary>Maps every entity: table name from the name compatibility, Id as identity key.</summary>
    public class NopMetadataReader : IMetadataReader
    {
        public MappingAttribute[] GetAttributes(Type type) =>
            typeof(BaseEntity).IsAssignableFrom(type)
                ? new MappingAttribute[] { new TableAttribute(NameCompatibilityManager.GetTableName(type)) { IsColumnAttributeRequired = false } }
                : Array.Empty<MappingAttribute>();

        public MappingAttribute[] GetAttributes(Type type, MemberInfo memberInfo)
        {
            if (!typeof(BaseEntity).IsAssignableFrom(type) || memberInfo is not PropertyInfo property)
                return Array.Empty<MappingAttribute>();
            if (!DataSettingsManager.IsMappedProperty(property))
                return new MappingAttribute[] { new NotColumnAttribute() };
            if (property.Name == nameof(BaseEntity.Id))
                return new MappingAttribute[] { new ColumnAttribute("Id") { IsPrimaryKey = true, IsIdentity = true }, new PrimaryKeyAttribute(), new IdentityAttribute() };
            return new MappingAttribute[] { new ColumnAttribute(NameCompatibilityManager.GetColumnName(type, property.Name)) };
        }

        public MemberInfo[] GetDynamicColumns(Type type) => Array.Empty<MemberInfo>();

        public string GetObjectID() => "." + nameof(NopMetadataReader) + ".";
    }

    public interface IRepository<TEntity> where TEntity : BaseEntity
    {
        IQueryable<TEntity> Table { get; }
        Task<TEntity> GetByIdAsync(int? id, Func<object, object> getCacheKey = null, bool includeDeleted = true);
        TEntity GetById(int? id);
        Task<IList<TEntity>> GetByIdsAsync(IList<int> ids, Func<object, object> getCacheKey = null, bool includeDeleted = true);
        Task<IList<TEntity>> GetAllAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, Func<object, object> getCacheKey = null, bool includeDeleted = true);
        IList<TEntity> GetAll(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null);
        Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, int pageIndex = 0, int pageSize = int.MaxValue, bool getOnlyTotalCount = false, bool includeDeleted = true);
        Task InsertAsync(TEntity entity, bool publishEvent = true);
        Task InsertAsync(IList<TEntity> entities, bool publishEvent = true);
        void Insert(TEntity entity);
        Task UpdateAsync(TEntity entity, bool publishEvent = true);
        Task UpdateAsync(IList<TEntity> entities, bool publishEvent = true);
        void Update(TEntity entity);
        Task DeleteAsync(TEntity entity, bool publishEvent = true);
        Task DeleteAsync(IList<TEntity> entities, bool publishEvent = true);
        Task<int> DeleteAsync(System.Linq.Expressions.Expression<Func<TEntity, bool>> predicate);
        void Delete(TEntity entity);
    }

    public class EntityRepository<TEntity> : IRepository<TEntity>, IDisposable where TEntity : BaseEntity
    {
        private readonly IEventPublisher _eventPublisher;
        private DataContext _dataContext;

        public EntityRepository(IEventPublisher eventPublisher = null)
        {
            _eventPublisher = eventPublisher;
        }

        private DataContext DataContext => _dataContext ??= new DataContext(DataSettingsManager.GetDataOptions());

        public IQueryable<TEntity> Table => DataContext.GetTable<TEntity>();

        /// <summary>
        /// This stub ignores getCacheKey and includeDeleted here and in the other reads: every call
        /// queries the table, and a row with Deleted set is still returned. nopCommerce caches by
        /// the key, and it leaves soft-deleted entities out when includeDeleted is false.
        /// </summary>
        public async Task<TEntity> GetByIdAsync(int? id, Func<object, object> getCacheKey = null, bool includeDeleted = true) =>
            !id.HasValue || id == 0 ? null : await Task.FromResult(Table.FirstOrDefault(e => e.Id == id.Value));

        public TEntity GetById(int? id) => GetByIdAsync(id).GetAwaiter().GetResult();

        public Task<IList<TEntity>> GetByIdsAsync(IList<int> ids, Func<object, object> getCacheKey = null, bool includeDeleted = true)
        {
            if (ids == null || !ids.Any())
                return Task.FromResult<IList<TEntity>>(new List<TEntity>());
            var byId = Table.Where(e => ids.Contains(e.Id)).ToDictionary(e => e.Id);
            return Task.FromResult<IList<TEntity>>(ids.Where(byId.ContainsKey).Select(id => byId[id]).ToList());
        }

        public Task<IList<TEntity>> GetAllAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, Func<object, object> getCacheKey = null, bool includeDeleted = true) =>
            Task.FromResult(GetAll(func));

        public IList<TEntity> GetAll(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null) =>
            (func != null ? func(Table) : Table).ToList();

        public Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, int pageIndex = 0, int pageSize = int.MaxValue, bool getOnlyTotalCount = false, bool includeDeleted = true)
        {
            var query = func != null ? func(Table) : Table;
            return Task.FromResult<IPagedList<TEntity>>(new PagedList<TEntity>(query.ToList(), pageIndex, pageSize));
        }

        public async Task InsertAsync(TEntity entity, bool publishEvent = true)
        {
            ArgumentNullException.ThrowIfNull(entity);
            entity.Id = Convert.ToInt32(DataContext.InsertWithIdentity(entity));
            if (publishEvent && _eventPublisher != null)
                await _eventPublisher.EntityInsertedAsync(entity);
        }

        /// <summary>
        /// Each entity is inserted and its event published before the next one, with no transaction
        /// around the list, so a failure partway leaves the earlier rows in place. nopCommerce
        /// bulk-inserts the list in one transaction and only then publishes the events.
        /// </summary>
        public async Task InsertAsync(IList<TEntity> entities, bool publishEvent = true)
        {
            foreach (var entity in entities)
                await InsertAsync(entity, publishEvent);
        }

        public void Insert(TEntity entity) => InsertAsync(entity).GetAwaiter().GetResult();

        public async Task UpdateAsync(TEntity entity, bool publishEvent = true)
        {
            ArgumentNullException.ThrowIfNull(entity);
            DataContext.Update(entity);
            if (publishEvent && _eventPublisher != null)
                await _eventPublisher.EntityUpdatedAsync(entity);
        }

        public async Task UpdateAsync(IList<TEntity> entities, bool publishEvent = true)
        {
            foreach (var entity in entities)
                DataContext.Update(entity);
            if (publishEvent && _eventPublisher != null)
                foreach (var entity in entities)
                    await _eventPublisher.EntityUpdatedAsync(entity);
        }

        public void Update(TEntity entity) => UpdateAsync(entity).GetAwaiter().GetResult();

        public async Task DeleteAsync(TEntity entity, bool publishEvent = true)
        {
            ArgumentNullException.ThrowIfNull(entity);
            // This stub always removes the row. nopCommerce instead marks an entity that
            // implements its soft-delete interface as deleted and saves it with an update.
            DataContext.Delete(entity);
            if (publishEvent && _eventPublisher != null)
                await _eventPublisher.EntityDeletedAsync(entity);
        }

        public async Task DeleteAsync(IList<TEntity> entities, bool publishEvent = true)
        {
            foreach (var entity in entities)
                await DeleteAsync(entity, publishEvent);
        }

        public Task<int> DeleteAsync(System.Linq.Expressions.Expression<Func<TEntity, bool>> predicate) =>
            Task.FromResult(Table.Where(predicate).Delete());

        public void Delete(TEntity entity) => DeleteAsync(entity).GetAwaiter().GetResult();

        public void Dispose() => _dataContext?.Dispose();
    }
}

namespace System.Linq
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Nop.Core;

    /// <summary>The host's async helpers over queries and sequences.</summary>
    public static class AsyncIQueryableExtensions
    {
        /// <summary>
        /// Each helper runs its query synchronously and wraps the result in an already completed
        /// task. nopCommerce's helpers call LinqToDB's asynchronous query methods instead.
        /// </summary>
        public static Task<List<T>> ToListAsync<T>(this IQueryable<T> source) => Task.FromResult(source.ToList());
        public static Task<T[]> ToArrayAsync<T>(this IQueryable<T> source) => Task.FromResult(source.ToArray());
        public static Task<int> CountAsync<T>(this IQueryable<T> source) => Task.FromResult(source.Count());
        public static Task<int> CountAsync<T>(this IQueryable<T> source, Expressions.Expression<Func<T, bool>> predicate) => Task.FromResult(source.Count(predicate));
        public static Task<bool> AnyAsync<T>(this IQueryable<T> source) => Task.FromResult(source.Any());
        public static Task<bool> AnyAsync<T>(this IQueryable<T> source, Expressions.Expression<Func<T, bool>> predicate) => Task.FromResult(source.Any(predicate));
        public static Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> source) => Task.FromResult(source.FirstOrDefault());
        public static Task<T> FirstOrDefaultAsync<T>(this IQueryable<T> source, Expressions.Expression<Func<T, bool>> predicate) => Task.FromResult(source.FirstOrDefault(predicate));
        public static Task<T> SingleOrDefaultAsync<T>(this IQueryable<T> source, Expressions.Expression<Func<T, bool>> predicate) => Task.FromResult(source.SingleOrDefault(predicate));

        public static Task<IPagedList<T>> ToPagedListAsync<T>(this IQueryable<T> source, int pageIndex, int pageSize, bool getOnlyTotalCount = false)
        {
            var count = source.Count();
            var items = getOnlyTotalCount ? new List<T>() : source.Skip(pageIndex * Math.Max(pageSize, 1)).Take(Math.Max(pageSize, 1)).ToList();
            return Task.FromResult<IPagedList<T>>(new PagedList<T>(items, pageIndex, pageSize, count));
        }
    }

    public static class AsyncIEnumerableExtensions
    {
        public static Task<List<TSource>> ToListAsync<TSource>(this IEnumerable<TSource> source) => Task.FromResult(source.ToList());

        public static async IAsyncEnumerable<TResult> SelectAwait<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, ValueTask<TResult>> selector)
        {
            foreach (var item in source)
                yield return await selector(item);
        }

        public static async IAsyncEnumerable<TSource> WhereAwait<TSource>(this IEnumerable<TSource> source, Func<TSource, ValueTask<bool>> predicate)
        {
            foreach (var item in source)
                if (await predicate(item))
                    yield return item;
        }

        public static async IAsyncEnumerable<TResult> SelectManyAwait<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, Task<IList<TResult>>> selector)
        {
            foreach (var item in source)
                foreach (var result in await selector(item))
                    yield return result;
        }

        public static async Task<bool> AnyAwaitAsync<TSource>(this IEnumerable<TSource> source, Func<TSource, ValueTask<bool>> predicate)
        {
            foreach (var item in source)
                if (await predicate(item))
                    return true;
            return false;
        }

        public static async Task<bool> AllAwaitAsync<TSource>(this IEnumerable<TSource> source, Func<TSource, ValueTask<bool>> predicate)
        {
            foreach (var item in source)
                if (!await predicate(item))
                    return false;
            return true;
        }

        public static async Task<TSource> FirstOrDefaultAwaitAsync<TSource>(this IEnumerable<TSource> source, Func<TSource, ValueTask<bool>> predicate)
        {
            foreach (var item in source)
                if (await predicate(item))
                    return item;
            return default;
        }
    }
}
