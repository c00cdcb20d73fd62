// Stand-in for the older host platform: the catalog controller's part of the product page (a
// product's specifications, the product reviews model its subclasses prepare), the public models of
// reviews, specifications and topics and the topic's model mapping.
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Topics;
using Nop.Services.Catalog;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Seo;
using Nop.Web.Models.Catalog;

namespace Nop.Web.Models.Catalog
{
    public class ProductReviewsModel
    {
        public ProductReviewsModel()
        {
            Items = new List<ProductReviewModel>();
            AddProductReview = new AddProductReviewModel();
        }

        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public string ProductSeName { get; set; }
        public IList<ProductReviewModel> Items { get; set; }
        public AddProductReviewModel AddProductReview { get; set; }
    }

    public class ProductReviewModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string ReviewText { get; set; }
        public int Rating { get; set; }
        public string WrittenOnStr { get; set; }
    }

    public class AddProductReviewModel
    {
        public string Title { get; set; }
        public string ReviewText { get; set; }
        public int Rating { get; set; }
        public bool SuccessfullyAdded { get; set; }
        public string Result { get; set; }
    }

    public class ProductSpecificationModel
    {
        public string SpecificationAttributeName { get; set; }
        public string SpecificationAttributeOption { get; set; }
    }
}

namespace Nop.Web.Models.Topics
{
    public class TopicModel
    {
        public int Id { get; set; }
        public string SystemName { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
    }
}

namespace Nop.Web.Extensions
{
    using Nop.Web.Models.Topics;

    public static class MappingExtensions
    {
        /// <summary>
        /// The topic with its title and body in the working language.
        /// </summary>
        public static TopicModel ToModel(this Topic entity)
        {
            return new TopicModel
            {
                Id = entity.Id,
                SystemName = entity.SystemName,
                Title = entity.GetLocalized(x => x.Title),
                Body = entity.GetLocalized(x => x.Body)
            };
        }
    }
}

namespace Nop.Web.Controllers
{
    public partial class CatalogController
    {
        private readonly ISpecificationAttributeService _specificationAttributeService;
        private readonly ICustomerContentService _customerContentService;

        /// <summary>
        /// The names and values of the product's specification attributes.
        /// </summary>
        [ChildActionOnly]
        public ActionResult ProductSpecifications(int productId)
        {
            // All of the product's specification attributes are listed here, while the host asks
            // only for those marked to show on the product page.
            var model = _specificationAttributeService.GetProductSpecificationAttributesByProductId(productId)
                .Select(a => a.SpecificationAttributeOption).Where(o => o != null && o.SpecificationAttribute != null)
                .Select(o => new ProductSpecificationModel { SpecificationAttributeName = o.SpecificationAttribute.Name, SpecificationAttributeOption = o.Name })
                .ToList();
            return PartialView(model);
        }

        /// <summary>
        /// The product's name and slug and its approved reviews, the oldest first.
        /// </summary>
        [NonAction]
        protected void PrepareProductReviewsModel(ProductReviewsModel model, Product product)
        {
            model.ProductId = product.Id;
            model.ProductName = product.GetLocalized(x => x.Name);
            model.ProductSeName = product.GetSeName();
            // Dates are the raw UTC time in this stub, while the host converts them to the user's
            // time zone and also fills each reviewer's name and the helpfulness counts.
            model.Items = _customerContentService.GetAllProductReviews(product.Id, true)
                .Select(r => new ProductReviewModel { Id = r.Id, Title = r.Title, ReviewText = r.ReviewText, Rating = r.Rating, WrittenOnStr = r.CreatedOnUtc.ToString("yyyy-MM-dd HH:mm") })
                .ToList();
        }
    }
}
