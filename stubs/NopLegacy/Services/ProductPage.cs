// Stand-in for the older host platform: the services of the product page: specifications,
// reviews, topics, the review message and permissions (those the catalog controller takes are
// registered with it), and the registration of the others.
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Integration.Mvc;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Data;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Messages;
using Nop.Core.Domain.Topics;
using Nop.Core.Infrastructure;
using Nop.Core.Infrastructure.DependencyManagement;

namespace Nop.Services.Catalog
{
    /// <summary>
    /// These product-page services read their repositories directly, and only TopicService is
    /// registered by the registrar at the end.
    /// </summary>
    public interface ISpecificationAttributeService
    {
        /// <summary>
        /// The product's specification attributes in their display order.
        /// </summary>
        IList<ProductSpecificationAttribute> GetProductSpecificationAttributesByProductId(int productId);
    }

    public class SpecificationAttributeService : ISpecificationAttributeService
    {
        private readonly IRepository<ProductSpecificationAttribute> _productSpecificationAttributeRepository;

        public SpecificationAttributeService(IRepository<ProductSpecificationAttribute> productSpecificationAttributeRepository)
        {
            _productSpecificationAttributeRepository = productSpecificationAttributeRepository;
        }

        public IList<ProductSpecificationAttribute> GetProductSpecificationAttributesByProductId(int productId)
        {
            return _productSpecificationAttributeRepository.Table.Where(a => a.ProductId == productId).OrderBy(a => a.DisplayOrder).ThenBy(a => a.Id).ToList();
        }
    }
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
            // The stub sends the mail to the customer with the lowest id and builds the text
            // itself. nopCommerce uses the review message template, sends to the store's email
            // account, and returns 0 when that template is inactive.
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
            // The stub allows any permission to a customer who is not a guest. nopCommerce checks
            // the permission against the permission records of the customer's roles.
            return permission != null && customer != null && !customer.IsGuest();
        }
    }
}

namespace Nop.Web.Framework
{
    using Nop.Services.Topics;

    public class ProductPageDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            builder.RegisterType<TopicService>().As<ITopicService>().InstancePerHttpRequest();
        }

        public int Order
        {
            get { return 0; }
        }
    }
}
