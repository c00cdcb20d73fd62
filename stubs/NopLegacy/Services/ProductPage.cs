// Stand-in for the older host platform: the services the catalog controller of the store takes
// (those its callers never call are contracts without members), reviews, topics, localized values,
// messages, the activity log and permissions, and their registration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Autofac;
using Autofac.Integration.Mvc;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Logging;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Topics;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;

namespace Nop.Services.Catalog
{
    public interface IProductTemplateService { }
    public interface ICategoryTemplateService { }
    public interface IManufacturerTemplateService { }
    public interface IProductAttributeService { }
    public interface IProductAttributeParser { }
    public interface IPriceCalculationService { }
    public interface IPriceFormatter { }
    public interface IRecentlyViewedProductsService { }
    public interface ICompareProductsService { }
    public interface IProductTagService { }
    public interface IBackInStockSubscriptionService { }
    public class ProductTemplateService : IProductTemplateService { }
    public class CategoryTemplateService : ICategoryTemplateService { }
    public class ManufacturerTemplateService : IManufacturerTemplateService { }
    public class ProductAttributeService : IProductAttributeService { }
    public class ProductAttributeParser : IProductAttributeParser { }
    public class PriceCalculationService : IPriceCalculationService { }
    public class PriceFormatter : IPriceFormatter { }
    public class RecentlyViewedProductsService : IRecentlyViewedProductsService { }
    public class CompareProductsService : ICompareProductsService { }
    public class ProductTagService : IProductTagService { }
    public class BackInStockSubscriptionService : IBackInStockSubscriptionService { }

    public interface ISpecificationAttributeService
    {
        /// <summary>
        /// The product's specification attributes shown on its page, in their display order.
        /// </summary>
        IList<ProductSpecificationAttribute> GetProductSpecificationAttributesByProductId(int productId);
        SpecificationAttributeOption GetSpecificationAttributeOptionById(int specificationAttributeOptionId);
        SpecificationAttribute GetSpecificationAttributeById(int specificationAttributeId);
    }

    public class SpecificationAttributeService : ISpecificationAttributeService
    {
        private readonly IRepository<ProductSpecificationAttribute> _productSpecificationAttributeRepository;
        private readonly IRepository<SpecificationAttributeOption> _optionRepository;
        private readonly IRepository<SpecificationAttribute> _attributeRepository;

        public SpecificationAttributeService(IRepository<ProductSpecificationAttribute> productSpecificationAttributeRepository,
            IRepository<SpecificationAttributeOption> optionRepository, IRepository<SpecificationAttribute> attributeRepository)
        {
            _productSpecificationAttributeRepository = productSpecificationAttributeRepository;
            _optionRepository = optionRepository;
            _attributeRepository = attributeRepository;
        }

        public IList<ProductSpecificationAttribute> GetProductSpecificationAttributesByProductId(int productId)
        {
            return _productSpecificationAttributeRepository.Table.Where(a => a.ProductId == productId && a.ShowOnProductPage).OrderBy(a => a.DisplayOrder).ToList();
        }

        public SpecificationAttributeOption GetSpecificationAttributeOptionById(int specificationAttributeOptionId)
        {
            return _optionRepository.GetById(specificationAttributeOptionId);
        }

        public SpecificationAttribute GetSpecificationAttributeById(int specificationAttributeId)
        {
            return _attributeRepository.GetById(specificationAttributeId);
        }
    }
}

namespace Nop.Services.Tax
{
    public interface ITaxService { }
    public class TaxService : ITaxService { }
}

namespace Nop.Services.Directory
{
    public interface ICurrencyService { }
    public class CurrencyService : ICurrencyService { }
}

namespace Nop.Services.Media
{
    public interface IPictureService { }
    public interface IDownloadService { }
    public class PictureService : IPictureService { }
    public class DownloadService : IDownloadService { }
}

namespace Nop.Services.Orders
{
    public interface IShoppingCartService { }
    public interface IOrderReportService { }
    public class ShoppingCartService : IShoppingCartService { }
    public class OrderReportService : IOrderReportService { }
}

namespace Nop.Services.Common
{
    public interface IGenericAttributeService { }
    public class GenericAttributeService : IGenericAttributeService { }
}

namespace Nop.Services.Helpers
{
    public interface IDateTimeHelper { }
    public class DateTimeHelper : IDateTimeHelper { }
}

namespace Nop.Services.Customers
{
    public interface ICustomerContentService
    {
        void InsertCustomerContent(CustomerContent content);
        IList<ProductReview> GetAllProductReviews(int productId, bool approvedOnly);
    }

    public class CustomerContentService : ICustomerContentService
    {
        private readonly IRepository<CustomerContent> _contentRepository;

        public CustomerContentService(IRepository<CustomerContent> contentRepository)
        {
            _contentRepository = contentRepository;
        }

        public void InsertCustomerContent(CustomerContent content)
        {
            _contentRepository.Insert(content);
        }

        public IList<ProductReview> GetAllProductReviews(int productId, bool approvedOnly)
        {
            return _contentRepository.Table.OfType<ProductReview>().Where(r => r.ProductId == productId && (!approvedOnly || r.IsApproved))
                .OrderBy(r => r.CreatedOnUtc).ToList();
        }
    }
}

namespace Nop.Services.Topics
{
    public interface ITopicService
    {
        Topic GetTopicBySystemName(string systemName);
    }

    public class TopicService : ITopicService
    {
        private readonly IRepository<Topic> _topicRepository;

        public TopicService(IRepository<Topic> topicRepository)
        {
            _topicRepository = topicRepository;
        }

        public Topic GetTopicBySystemName(string systemName)
        {
            return string.IsNullOrEmpty(systemName) ? null
                : _topicRepository.Table.FirstOrDefault(t => string.Equals(t.SystemName, systemName, StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace Nop.Services.Localization
{
    public interface ILocalizedEntityService
    {
        void SaveLocalizedValue<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId)
            where T : BaseEntity, ILocalizedEntity;
    }

    /// <summary>
    /// A localized value is kept per entity, language and property; an empty value removes it.
    /// </summary>
    public class LocalizedEntityService : ILocalizedEntityService
    {
        private readonly IRepository<LocalizedProperty> _localizedPropertyRepository;

        public LocalizedEntityService(IRepository<LocalizedProperty> localizedPropertyRepository)
        {
            _localizedPropertyRepository = localizedPropertyRepository;
        }

        public void SaveLocalizedValue<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId)
            where T : BaseEntity, ILocalizedEntity
        {
            var key = ((PropertyInfo)((MemberExpression)keySelector.Body).Member).Name;
            var group = typeof(T).Name;
            var property = _localizedPropertyRepository.Table.FirstOrDefault(lp =>
                lp.EntityId == entity.Id && lp.LanguageId == languageId && lp.LocaleKeyGroup == group && lp.LocaleKey == key);
            if (string.IsNullOrEmpty(localeValue))
            {
                if (property != null)
                    _localizedPropertyRepository.Delete(property);
            }
            else if (property != null)
            {
                property.LocaleValue = localeValue;
                _localizedPropertyRepository.Update(property);
            }
            else
            {
                _localizedPropertyRepository.Insert(new LocalizedProperty { EntityId = entity.Id, LanguageId = languageId, LocaleKeyGroup = group, LocaleKey = key, LocaleValue = localeValue });
            }
        }
    }

    public static class WorkingLanguageLocalizationExtensions
    {
        /// <summary>
        /// The entity's value in the working language.
        /// </summary>
        public static string GetLocalized<T>(this T entity, Expression<Func<T, string>> keySelector) where T : BaseEntity, ILocalizedEntity
        {
            return entity.GetLocalized(keySelector, EngineContext.Current.Resolve<IWorkContext>().WorkingLanguage.Id);
        }
    }
}

namespace Nop.Services.Messages
{
    public interface IWorkflowMessageService
    {
        /// <summary>
        /// Queues the store owner's message about a new product review; returns its id.
        /// </summary>
        int SendProductReviewNotificationMessage(ProductReview productReview, int languageId);
    }

    public class WorkflowMessageService : IWorkflowMessageService
    {
        private readonly IRepository<QueuedEmail> _queuedEmailRepository;
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<Customer> _customerRepository;

        public WorkflowMessageService(IRepository<QueuedEmail> queuedEmailRepository, IRepository<Product> productRepository, IRepository<Customer> customerRepository)
        {
            _queuedEmailRepository = queuedEmailRepository;
            _productRepository = productRepository;
            _customerRepository = customerRepository;
        }

        public int SendProductReviewNotificationMessage(ProductReview productReview, int languageId)
        {
            var product = _productRepository.GetById(productReview.ProductId);
            var owner = _customerRepository.Table.OrderBy(c => c.Id).FirstOrDefault();
            var email = new QueuedEmail
            {
                To = owner == null ? string.Empty : owner.Email,
                Subject = "New product review of " + (product == null ? string.Empty : product.Name),
                Body = productReview.Title + "\n" + productReview.ReviewText,
                CreatedOnUtc = DateTime.UtcNow
            };
            _queuedEmailRepository.Insert(email);
            return email.Id;
        }
    }
}

namespace Nop.Services.Logging
{
    public interface ICustomerActivityService
    {
        ActivityLog InsertActivity(string systemKeyword, string comment, params object[] commentParams);
    }

    public class CustomerActivityService : ICustomerActivityService
    {
        private readonly IRepository<ActivityLog> _activityLogRepository;
        private readonly IWorkContext _workContext;

        public CustomerActivityService(IRepository<ActivityLog> activityLogRepository, IWorkContext workContext)
        {
            _activityLogRepository = activityLogRepository;
            _workContext = workContext;
        }

        public ActivityLog InsertActivity(string systemKeyword, string comment, params object[] commentParams)
        {
            var activity = new ActivityLog
            {
                SystemKeyword = systemKeyword,
                CustomerId = _workContext.CurrentCustomer.Id,
                Comment = commentParams != null && commentParams.Length > 0 ? string.Format(comment, commentParams) : comment,
                CreatedOnUtc = DateTime.UtcNow
            };
            _activityLogRepository.Insert(activity);
            return activity;
        }
    }
}

namespace Nop.Services.Security
{
    public class PermissionRecord
    {
        public string Name { get; set; }
        public string SystemName { get; set; }
    }

    public static class StandardPermissionProvider
    {
        public static readonly PermissionRecord ManageCatalog = new PermissionRecord { Name = "Admin area. Manage Catalog", SystemName = "ManageCatalog" };
        public static readonly PermissionRecord ManageSettings = new PermissionRecord { Name = "Admin area. Manage Settings", SystemName = "ManageSettings" };
    }

    public interface IPermissionService
    {
        bool Authorize(PermissionRecord permission);
    }

    /// <summary>
    /// The store's administration is open to a registered customer (the sample administrator every
    /// request acts as), not to a guest.
    /// </summary>
    public class PermissionService : IPermissionService
    {
        private readonly IWorkContext _workContext;

        public PermissionService(IWorkContext workContext)
        {
            _workContext = workContext;
        }

        public bool Authorize(PermissionRecord permission)
        {
            var customer = _workContext.CurrentCustomer;
            return permission != null && customer != null && !customer.IsGuest();
        }
    }
}

namespace Nop.Web.Framework
{
    using Nop.Services.Catalog;
    using Nop.Services.Common;
    using Nop.Services.Customers;
    using Nop.Services.Directory;
    using Nop.Services.Helpers;
    using Nop.Services.Localization;
    using Nop.Services.Logging;
    using Nop.Services.Media;
    using Nop.Services.Messages;
    using Nop.Services.Orders;
    using Nop.Services.Security;
    using Nop.Services.Tax;
    using Nop.Services.Topics;

    public class ProductPageDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            foreach (var pair in new[]
            {
                Tuple.Create(typeof(ProductTemplateService), typeof(IProductTemplateService)), Tuple.Create(typeof(CategoryTemplateService), typeof(ICategoryTemplateService)),
                Tuple.Create(typeof(ManufacturerTemplateService), typeof(IManufacturerTemplateService)), Tuple.Create(typeof(ProductAttributeService), typeof(IProductAttributeService)),
                Tuple.Create(typeof(ProductAttributeParser), typeof(IProductAttributeParser)), Tuple.Create(typeof(PriceCalculationService), typeof(IPriceCalculationService)),
                Tuple.Create(typeof(PriceFormatter), typeof(IPriceFormatter)), Tuple.Create(typeof(RecentlyViewedProductsService), typeof(IRecentlyViewedProductsService)),
                Tuple.Create(typeof(CompareProductsService), typeof(ICompareProductsService)), Tuple.Create(typeof(ProductTagService), typeof(IProductTagService)),
                Tuple.Create(typeof(BackInStockSubscriptionService), typeof(IBackInStockSubscriptionService)), Tuple.Create(typeof(SpecificationAttributeService), typeof(ISpecificationAttributeService)),
                Tuple.Create(typeof(TaxService), typeof(ITaxService)), Tuple.Create(typeof(CurrencyService), typeof(ICurrencyService)),
                Tuple.Create(typeof(PictureService), typeof(IPictureService)), Tuple.Create(typeof(DownloadService), typeof(IDownloadService)),
                Tuple.Create(typeof(ShoppingCartService), typeof(IShoppingCartService)), Tuple.Create(typeof(OrderReportService), typeof(IOrderReportService)),
                Tuple.Create(typeof(GenericAttributeService), typeof(IGenericAttributeService)), Tuple.Create(typeof(DateTimeHelper), typeof(IDateTimeHelper)),
                Tuple.Create(typeof(CustomerContentService), typeof(ICustomerContentService)), Tuple.Create(typeof(TopicService), typeof(ITopicService)),
                Tuple.Create(typeof(LocalizedEntityService), typeof(ILocalizedEntityService)), Tuple.Create(typeof(WorkflowMessageService), typeof(IWorkflowMessageService)),
                Tuple.Create(typeof(CustomerActivityService), typeof(ICustomerActivityService)), Tuple.Create(typeof(PermissionService), typeof(IPermissionService)),
                Tuple.Create(typeof(WebHelper), typeof(IWebHelper))
            })
                builder.RegisterType(pair.Item1).As(pair.Item2).InstancePerHttpRequest();
            builder.RegisterGeneric(typeof(ConfigurationProvider<>)).As(typeof(IConfigurationProvider<>)).InstancePerLifetimeScope();
        }

        public int Order
        {
            get { return 0; }
        }
    }
}
