/*
 * Fills metadata template strings by swapping %Entity.Field% tokens for values read from
 * nopCommerce category, product and manufacturer view models. The constructor builds one table per
 * entity that maps each token's text to a getter on the model. Each public method walks its table
 * and runs String.Replace once per entry, so the tables are the only list of supported tokens. A
 * product template can also name the product's manufacturer, which is looked up through a product
 * service that is resolved from the engine container on first use and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Nop.Web.Models.Catalog;
using Nop.Services.Localization;
using Nop.Services.Catalog;
using Nop.Core.Infrastructure;

namespace ObneRia.Nop.Plugins.SmartSEO
{
    public class SmartSEOTokenManager : ISmartSEOTokenManager
    {
        /// <summary>
        /// Maps token text to a getter. Keys must match the template exactly, because
        /// String.Replace compares ordinally and is case-sensitive.
        /// </summary>
        private readonly Dictionary<string, Func<CategoryModel, string>> categoryTokensDictionary;

        private readonly Dictionary<string, Func<ProductDetailsModel, string>> productTokensDictionary;

        private readonly Dictionary<string, Func<ManufacturerModel, string>> manufacturerTokensDictionary;

        /// <summary>
        /// Stays null until ProductService is first read, which is when a product template is
        /// filled.
        /// </summary>
        private IProductService productService;
		
		public SmartSEOTokenManager()
		{
            // The PermaLink tokens here and in the other tables read SeName, not a full URL.
            this.categoryTokensDictionary = new Dictionary<string, Func<CategoryModel, string>> {
                {
                    "%Category.Name%",
                    x => x.Name
                },
                {
                    "%Category.Description%",
                    x => x.Description
                },
                {
                    "%Category.PermaLink%",
                    x => x.SeName
                },
                {
                    "%Category.MetaTitle%",
                    x => x.MetaTitle
                },
                {
                    "%Category.MetaDescription%",
                    x => x.MetaDescription
                },
                {
                    "%Category.MetaKeywords%",
                    x => x.MetaKeywords
                }
            };
            // %Product.Description% reads FullDescription; ShortDescription has its own token.
            // Price comes only from the first variant's price string and is empty when there are
            // no variants. The manufacturer entry calls GetManufacturer, which goes through the
            // product service.
            this.productTokensDictionary = new Dictionary<string, Func<ProductDetailsModel, string>>{
                {
                    "%Product.Name%",
                    x => x.Name
                },
                {
                    "%Product.ShortDescription%",
                    x => x.ShortDescription
                },
                {
                    "%Product.Description%",
                    x => x.FullDescription
                },
                {
                    "%Product.Price%",
                    x => x.ProductVariantModels.Any() ? x.ProductVariantModels[0].ProductVariantPrice.Price : string.Empty
                },
                {
                    "%Product.Manufacturer%",
                    x => this.GetManufacturer(x.Id)
                },
                {
                    "%Product.PermaLink%",
                    x => x.SeName
                },
                {
                    "%Product.MetaTitle%",
                    x => x.MetaTitle
                },
                {
                    "%Product.MetaDescription%",
                    x => x.MetaDescription
                },
                {
                    "%Product.MetaKeywords%",
                    x => x.MetaKeywords
                }
            };
            this.manufacturerTokensDictionary = new Dictionary<string, Func<ManufacturerModel, string>> {
                {
                    "%Manufacturer.Name%",
                    x => x.Name
                },
                {
                    "%Manufacturer.Description%",
                    x => x.Description
                },
                {
                    "%Manufacturer.PermaLink%",
                    x => x.SeName
                },
                {
                    "%Manufacturer.MetaTitle%",
                    x => x.MetaTitle
                },
                {
                    "%Manufacturer.MetaDescription%",
                    x => x.MetaDescription
                },
                {
                    "%Manufacturer.MetaKeywords%",
                    x => x.MetaKeywords
                }
            };
        }

        /// <summary>
        /// Resolves the service from EngineContext on first access and stores it in the field, so
        /// later reads reuse the same instance.
        /// </summary>
        private IProductService ProductService
        {
            get
            {
                if (this.productService == null)
                {
                    this.productService = EngineContext.Current.Resolve<IProductService>();
                }

                return this.productService;
            }
        }
		
		public string GetCategoryMetaDataString(CategoryModel categoryModel, string categoryMetaDataTemplateString)
		{
            // Every getter runs on each call, whether or not its token appears. A null value
            // removes the token, because Replace treats null as empty. Text inserted by one entry
            // is searched again by later entries. The template itself must not be null, since
            // Replace is called on it. Example: "Shop %Category.Name%" with Name "Lamps" gives
            // "Shop Lamps", and a template without tokens comes back unchanged.
            foreach (var token in this.categoryTokensDictionary)
            {
                var tokenValue = token.Value(categoryModel);
                categoryMetaDataTemplateString = categoryMetaDataTemplateString.Replace(token.Key, tokenValue);
            }

            return categoryMetaDataTemplateString;
		}
		
		public string GetProductMetaDataString(ProductDetailsModel productModel, string productMetaDataTemplateString)
		{
            // Because every getter runs, each call also loads the product by id for the
            // manufacturer token, even when the template does not use it.
            foreach (var token in this.productTokensDictionary)
            {
                var tokenValue = token.Value(productModel);
                productMetaDataTemplateString = productMetaDataTemplateString.Replace(token.Key, tokenValue);
            }

            return productMetaDataTemplateString;            
        }

        public string GetManufacturerMetaDataString(ManufacturerModel manufacturerModel, string manufacturerMetaDataTemplateString)
        {
            // Works like the category version, but only %Manufacturer.*% tokens are recognized, so
            // tokens of other entities stay in the text.
            foreach (var token in this.manufacturerTokensDictionary)
            {
                var tokenValue = token.Value(manufacturerModel);
                manufacturerMetaDataTemplateString = manufacturerMetaDataTemplateString.Replace(token.Key, tokenValue);
            }

            return manufacturerMetaDataTemplateString;            
        }

        /// <summary>
        /// Loads the product again by its id, because the view model passed in does not supply the
        /// manufacturer name. Returns an empty string when the product has no manufacturer mapping.
        /// </summary>
        private string GetManufacturer(int productId)
        {
            var result = string.Empty;

            var product = this.ProductService.GetProductById(productId);
            // When a product is mapped to several manufacturers, only the first mapping in the
            // collection is used.
            var productManufacturer = product.ProductManufacturers.FirstOrDefault();
            if (productManufacturer != null)
            {
                // Takes the localized value of the manufacturer's Name rather than the raw stored
                // name.
                result = productManufacturer.Manufacturer.GetLocalized(x => x.Name);
            }

            return result;
        }

        private TPropertyType GetPropValue<T, TPropertyType>(T src, Expression<Func<T, TPropertyType>> propertyExpression)
        {
            if (src == null)
            {
                throw new ArgumentNullException("src");
            }

            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException(string.Format("Expression '{0}' must be a property expression.", propertyExpression));
            }

            var propertyInfo = memberExpression.Member as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new ArgumentException(string.Format("Expression '{0}' must be a property expression, instead it is a field experession.", propertyExpression));
            }

            var propertyDelegate = propertyExpression.Compile();

            return propertyDelegate(src);
        }
	}
}
