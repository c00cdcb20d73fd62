// Stand-in for the older host platform: the repository keeps the rows of each entity type in
// memory (no EF6 provider of a database that runs here is served); the sample store is loaded into
// it from a JSON file on first start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Nop.Core;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Topics;
using Nop.Services.Seo;

namespace Nop.Core.Data
{
    public interface IRepository<T> where T : BaseEntity
    {
        T GetById(object id);
        void Insert(T entity);
        void Update(T entity);
        void Delete(T entity);
        IQueryable<T> Table { get; }
    }
}

namespace Nop.Data
{
    public static class MemoryStore
    {
        internal static readonly object Lock = new object();
        internal static readonly Dictionary<Type, List<BaseEntity>> Rows = new Dictionary<Type, List<BaseEntity>>();
        internal static readonly Dictionary<Type, int> LastIds = new Dictionary<Type, int>();

        /// <summary>
        /// Forgets every row.
        /// </summary>
        public static void Clear()
        {
            lock (Lock)
            {
                Rows.Clear();
                LastIds.Clear();
            }
        }

        internal static List<BaseEntity> RowsOf(Type type)
        {
            List<BaseEntity> rows;
            if (!Rows.TryGetValue(type, out rows))
                Rows[type] = rows = new List<BaseEntity>();
            return rows;
        }
    }

    public class MemoryRepository<T> : IRepository<T> where T : BaseEntity
    {
        public T GetById(object id)
        {
            var key = Convert.ToInt32(id);
            lock (MemoryStore.Lock)
                return MemoryStore.RowsOf(typeof(T)).Cast<T>().FirstOrDefault(e => e.Id == key);
        }

        public void Insert(T entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            lock (MemoryStore.Lock)
            {
                int lastId;
                MemoryStore.LastIds.TryGetValue(typeof(T), out lastId);
                entity.Id = MemoryStore.LastIds[typeof(T)] = lastId + 1;
                MemoryStore.RowsOf(typeof(T)).Add(entity);
            }
        }

        public void Update(T entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            lock (MemoryStore.Lock)
            {
                var rows = MemoryStore.RowsOf(typeof(T));
                var index = rows.FindIndex(e => e.Id == entity.Id);
                if (index < 0)
                    throw new InvalidOperationException(typeof(T).Name + " " + entity.Id + " does not exist.");
                rows[index] = entity;
            }
        }

        public void Delete(T entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            lock (MemoryStore.Lock)
                MemoryStore.RowsOf(typeof(T)).RemoveAll(e => e.Id == entity.Id);
        }

        public IQueryable<T> Table
        {
            get
            {
                // Each read copies the rows into a new list under the lock, so the query runs in
                // memory over a snapshot. An Entity Framework set, as the platform's repository
                // returns, is instead queried against the database when enumerated. Rows inserted
                // or deleted after this read are not seen by the returned query.
                lock (MemoryStore.Lock)
                    return MemoryStore.RowsOf(typeof(T)).Cast<T>().ToList().AsQueryable();
            }
        }
    }

    /// <summary>
    /// The sample store of a JSON file (language, administrator, settings, resources, category
    /// tree, manufacturers, products with their variants: the first of the product's SKU and prices,
    /// the further ones of its "Variants"; topics), loaded when there is no language yet.
    /// </summary>
    public static class SampleData
    {
        public static void InstallIfEmpty(string filePath)
        {
            if (new MemoryRepository<Language>().Table.Any())
                return;

            var data = JObject.Parse(File.ReadAllText(filePath));
            T Insert<T>(T entity) where T : BaseEntity
            {
                new MemoryRepository<T>().Insert(entity);
                return entity;
            }
            void Slug(BaseEntity entity, string name)
            {
                Insert(new UrlRecord { EntityId = entity.Id, EntityName = entity.GetType().Name, Slug = SeoExtensions.GetSeName(name), IsActive = true });
            }

            var language = Insert(data["Language"].ToObject<Language>());
            if (data["Currency"] != null)
                Insert(data["Currency"].ToObject<Nop.Core.Domain.Directory.Currency>());
            var admin = data["Admin"].ToObject<Customer>();
            admin.CustomerGuid = Guid.NewGuid();
            admin.CreatedOnUtc = DateTime.UtcNow;
            Insert(admin);
            foreach (var setting in (JObject)data["Settings"] ?? new JObject())
                Insert(new Setting { Name = setting.Key.ToLowerInvariant(), Value = (string)setting.Value });
            foreach (var resource in (JObject)data["Resources"] ?? new JObject())
                Insert(new LocaleStringResource { LanguageId = language.Id, ResourceName = resource.Key, ResourceValue = (string)resource.Value });

            foreach (var item in data["Topics"] ?? new JArray())
                Insert(new Topic { SystemName = (string)item["SystemName"], Title = (string)item["Title"], Body = (string)item["Body"] });

            var categories = new Dictionary<string, Category>();
            void AddCategories(JToken items, int parentId)
            {
                var order = 0;
                foreach (var item in items ?? new JArray())
                {
                    var category = Insert(new Category
                    {
                        Name = (string)item["Name"], Description = (string)item["Description"], ParentCategoryId = parentId,
                        ShowOnHomePage = (bool?)item["ShowOnHomePage"] ?? false, Published = true, DisplayOrder = order++,
                        PageSize = 4, PriceRanges = (string)item["PriceRanges"]
                    });
                    Slug(category, category.Name);
                    categories[category.Name] = category;
                    AddCategories(item["Children"], category.Id);
                }
            }
            AddCategories(data["Categories"], 0);

            var manufacturers = new Dictionary<string, Manufacturer>();
            foreach (var item in data["Manufacturers"] ?? new JArray())
            {
                var manufacturer = Insert(new Manufacturer { Name = (string)item["Name"], Description = (string)item["Description"], DisplayOrder = (int?)item["DisplayOrder"] ?? 0, Published = true });
                Slug(manufacturer, manufacturer.Name);
                manufacturers[manufacturer.Name] = manufacturer;
            }

            foreach (var item in data["Products"] ?? new JArray())
            {
                var product = Insert(new Product
                {
                    Name = (string)item["Name"], ShortDescription = (string)item["ShortDescription"], FullDescription = (string)item["FullDescription"],
                    ShowOnHomePage = (bool?)item["ShowOnHomepage"] ?? false, Published = true, CreatedOnUtc = DateTime.UtcNow, AllowCustomerReviews = true,
                    SeName = SeoExtensions.GetSeName((string)item["Name"])
                });
                Slug(product, product.Name);
                var variant = Insert(new ProductVariant { ProductId = product.Id, Sku = (string)item["Sku"], Price = (decimal?)item["Price"] ?? 0, OldPrice = (decimal?)item["OldPrice"] ?? 0, SpecialPrice = (decimal?)item["SpecialPrice"], Published = true });
                AddSpecificationsAndAttributes(product, variant, item);
                var order = 1;
                foreach (var further in item["Variants"] ?? new JArray())
                    Insert(new ProductVariant { ProductId = product.Id, Name = (string)further["Name"], Sku = (string)further["Sku"], Price = (decimal?)further["Price"] ?? 0, Published = true, DisplayOrder = order++ });
                var category = (string)item["Category"];
                if (category != null)
                    Insert(new ProductCategory { ProductId = product.Id, CategoryId = categories[category].Id, IsFeaturedProduct = (bool?)item["IsFeatured"] ?? false });
                var manufacturer = (string)item["Manufacturer"];
                if (manufacturer != null)
                    Insert(new ProductManufacturer { ProductId = product.Id, ManufacturerId = manufacturers[manufacturer].Id });
            }
        }

        /// <summary>
        /// A product's "Specifications" ({attribute: option}) and its variant's "Attributes"
        /// ({attribute: [values]}); attributes and options are made once by name.
        /// </summary>
        private static void AddSpecificationsAndAttributes(Product product, ProductVariant variant, JToken item)
        {
            T Find<T>(Func<T, bool> match, Func<T> make) where T : BaseEntity
            {
                var repository = new MemoryRepository<T>();
                var found = repository.Table.FirstOrDefault(match);
                if (found == null)
                    repository.Insert(found = make());
                return found;
            }
            foreach (var specification in (item["Specifications"] as JObject) ?? new JObject())
            {
                var attribute = Find(a => a.Name == specification.Key, () => new SpecificationAttribute { Name = specification.Key });
                var name = (string)specification.Value;
                var option = Find(o => o.SpecificationAttributeId == attribute.Id && o.Name == name, () => new SpecificationAttributeOption { SpecificationAttributeId = attribute.Id, Name = name, Filterable = true });
                new MemoryRepository<ProductSpecificationAttribute>().Insert(new ProductSpecificationAttribute { ProductId = product.Id, SpecificationAttributeOptionId = option.Id });
            }
            foreach (var attributeValues in (item["Attributes"] as JObject) ?? new JObject())
            {
                var attribute = Find(a => a.Name == attributeValues.Key, () => new ProductAttribute { Name = attributeValues.Key });
                var variantAttribute = new ProductVariantAttribute { ProductVariantId = variant.Id, ProductAttributeId = attribute.Id };
                new MemoryRepository<ProductVariantAttribute>().Insert(variantAttribute);
                foreach (var value in attributeValues.Value)
                    new MemoryRepository<ProductVariantAttributeValue>().Insert(new ProductVariantAttributeValue { ProductVariantAttributeId = variantAttribute.Id, Name = (string)value });
            }
        }
    }
}
