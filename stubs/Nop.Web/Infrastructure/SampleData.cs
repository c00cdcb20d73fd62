// Stand-in for the host platform: the sample store made on first start from App_Data/sample-data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Domain.Blogs;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Media;
using Nop.Core.Domain.Seo;
using Nop.Core.Domain.Stores;
using Nop.Core.Domain.Topics;
using Nop.Core.Domain.Vendors;
using Nop.Data;
using Nop.Services.Configuration;
using Nop.Services.Media;
using Nop.Services.Seo;

namespace Nop.Web.Infrastructure
{
    public static class SampleData
    {
        private class PictureData
        {
            public string MimeType { get; set; }
            public string SeoFilename { get; set; }
            public string Base64 { get; set; }
        }

        private class CategoryData
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public List<CategoryData> Children { get; set; } = new();
        }

        private class ProductData
        {
            public string Name { get; set; }
            public string ShortDescription { get; set; }
            public string FullDescription { get; set; }
            public string Sku { get; set; }
            public decimal Price { get; set; }
            public decimal OldPrice { get; set; }
            public bool ShowOnHomepage { get; set; }
            public bool MarkAsNew { get; set; }
            public string Category { get; set; }
            public bool IsFeatured { get; set; }
            public string Manufacturer { get; set; }
            public string Vendor { get; set; }
            public List<PictureData> Pictures { get; set; } = new();
        }

        private class Data
        {
            public Store Store { get; set; }
            public Language Language { get; set; }
            public Currency Currency { get; set; }
            public Customer Admin { get; set; }
            public List<CustomerRole> Roles { get; set; } = new();
            public Dictionary<string, string> Settings { get; set; } = new();
            public Dictionary<string, string> Resources { get; set; } = new();
            public List<CategoryData> Categories { get; set; } = new();
            public List<Manufacturer> Manufacturers { get; set; } = new();
            public List<Vendor> Vendors { get; set; } = new();
            public List<ProductData> Products { get; set; } = new();
            public List<BlogPost> BlogPosts { get; set; } = new();
            public List<Topic> Topics { get; set; } = new();
            public List<Country> Countries { get; set; } = new();
        }

        public static void InstallIfEmpty(IServiceProvider rootServices, string filePath)
        {
            using var scope = rootServices.CreateScope();
            var services = scope.ServiceProvider;
            T Insert<T>(T entity) where T : BaseEntity
            {
                services.GetRequiredService<IRepository<T>>().InsertAsync(entity).GetAwaiter().GetResult();
                return entity;
            }
            void Slug<T>(T entity, string name) where T : BaseEntity, ISlugSupported
            {
                var urlRecordService = services.GetRequiredService<IUrlRecordService>();
                urlRecordService.SaveSlugAsync(entity, urlRecordService.ValidateSeNameAsync(entity, null, name, true).Result).Wait();
            }

            // The sample store is written at start-up whenever the store table is empty, unlike
            // nopCommerce, which installs sample data only from its installation page and only
            // when that option is chosen.
            if (services.GetRequiredService<IRepository<Store>>().Table.Any())
                return;

            var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(filePath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            var now = DateTime.UtcNow;
            Insert(data.Store);
            Insert(data.Language);
            Insert(data.Currency);
            data.Admin.CustomerGuid = Guid.NewGuid();
            data.Admin.CreatedOnUtc = now;
            data.Admin.RegisteredInStoreId = data.Store.Id;
            Insert(data.Admin);
            foreach (var role in data.Roles)
            {
                Insert(role);
                Insert(new CustomerCustomerRoleMapping { CustomerId = data.Admin.Id, CustomerRoleId = role.Id });
            }

            var settingService = services.GetRequiredService<ISettingService>();
            foreach (var setting in data.Settings)
                settingService.SetSettingAsync(setting.Key, setting.Value).Wait();

            var localizationService = services.GetRequiredService<Nop.Services.Localization.ILocalizationService>();
            localizationService.AddOrUpdateLocaleResourceAsync(data.Resources).Wait();

            var categories = new Dictionary<string, Category>();
            void AddCategories(IEnumerable<CategoryData> items, int parentId)
            {
                var order = 0;
                foreach (var item in items)
                {
                    var category = Insert(new Category { Name = item.Name, Description = item.Description, ParentCategoryId = parentId, Published = true, DisplayOrder = order++, IncludeInTopMenu = true });
                    Slug(category, category.Name);
                    categories[item.Name] = category;
                    AddCategories(item.Children, category.Id);
                }
            }
            AddCategories(data.Categories, 0);

            foreach (var manufacturer in data.Manufacturers)
            {
                manufacturer.Published = true;
                Slug(Insert(manufacturer), manufacturer.Name);
            }
            foreach (var vendor in data.Vendors)
            {
                vendor.Active = true;
                Slug(Insert(vendor), vendor.Name);
            }

            var pictureService = services.GetRequiredService<IPictureService>();
            var displayOrder = 0;
            foreach (var item in data.Products)
            {
                var product = Insert(new Product
                {
                    Name = item.Name, ShortDescription = item.ShortDescription, FullDescription = item.FullDescription, Sku = item.Sku,
                    Price = item.Price, OldPrice = item.OldPrice, ShowOnHomepage = item.ShowOnHomepage, MarkAsNew = item.MarkAsNew,
                    Published = true, IsShipEnabled = true, StockQuantity = 100, DisplayOrder = displayOrder++, CreatedOnUtc = now, UpdatedOnUtc = now,
                    VendorId = data.Vendors.FirstOrDefault(v => v.Name == item.Vendor)?.Id ?? 0
                });
                Slug(product, product.Name);
                if (item.Category != null)
                    Insert(new ProductCategory { ProductId = product.Id, CategoryId = categories[item.Category].Id, IsFeaturedProduct = item.IsFeatured });
                if (item.Manufacturer != null)
                    Insert(new ProductManufacturer { ProductId = product.Id, ManufacturerId = data.Manufacturers.First(m => m.Name == item.Manufacturer).Id });
                var pictureOrder = 0;
                foreach (var pictureData in item.Pictures)
                {
                    var picture = pictureService.InsertPictureAsync(Convert.FromBase64String(pictureData.Base64), pictureData.MimeType, pictureData.SeoFilename).Result;
                    Insert(new ProductPicture { ProductId = product.Id, PictureId = picture.Id, DisplayOrder = pictureOrder++ });
                }
            }

            foreach (var blogPost in data.BlogPosts)
            {
                blogPost.LanguageId = data.Language.Id;
                blogPost.CreatedOnUtc = now;
                Slug(Insert(blogPost), blogPost.Title);
            }
            foreach (var country in data.Countries)
                Insert(country);
            foreach (var topic in data.Topics)
                Slug(Insert(topic), topic.SystemName);
        }
    }
}
