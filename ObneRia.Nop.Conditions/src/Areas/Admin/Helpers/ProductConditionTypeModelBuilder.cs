/*
 * Tells the admin condition editor, for each product condition property, which operators it
 * allows, which input control holds its value and, where there is one, how to load the values to
 * choose from. The three overrides each fill one inherited map keyed by ProductConditionProperty:
 * operators, value control type, and value-loading delegates. The seven numeric-textbox properties
 * get no delegate. The eight boolean dropdowns share one fixed True/False list. The four combo
 * boxes query the catalog, manufacturer, vendor or product service with the typed search term.
 * These services are resolved from the engine container on first use.
 */
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Services.Catalog;
using Nop.Services.Vendors;
using ObneRia.Nop.Conditions.Areas.Admin.Extensions;
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Conditions.Areas.Admin.Helpers
{
    /// <summary>
    /// The generic argument keys every inherited map by ProductConditionProperty, so each Add below
    /// pairs one enum value with its operators, control type or value loader.
    /// </summary>
    public class ProductConditionTypeModelBuilder : BaseConditionTypeModelBuilder<ProductConditionProperty>
    {
        #region Private properties

        /// <summary>
        /// These four fields stay null until the matching property below is first read, then hold
        /// the resolved service.
        /// </summary>
        private ICategoryService _categoryService;

        private IProductService _productService;

        private IManufacturerService _manufacturerService;

        private IVendorService _vendorService;

        private ICategoryService CategoryService
        {
            get
            {
                // The first read resolves the service from EngineContext and stores it in the
                // field, so later reads reuse that instance; the three properties below follow the
                // same pattern.
                return this._categoryService ?? (this._categoryService = EngineContext.Current.Resolve<ICategoryService>());
            }
        }

        private IProductService ProductService
        {
            get
            {
                return this._productService ?? (this._productService = EngineContext.Current.Resolve<IProductService>());
            }
        }

        private IManufacturerService ManufacturerService
        {
            get
            {
                return this._manufacturerService ?? (this._manufacturerService = EngineContext.Current.Resolve<IManufacturerService>());
            }
        }

        private IVendorService VendorService
        {
            get
            {
                return this._vendorService ?? (this._vendorService = EngineContext.Current.Resolve<IVendorService>());
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Nineteen properties are registered here: category, manufacturer, vendor, name and the
        /// yes/no flags get boolean operators, while ages, amounts, percentages, price and quantity
        /// get the numeric set.
        /// </summary>
        protected override async Task CreateOperatorsAsync()
        {
            // Each operator list is fetched once and the same list object is added for several
            // properties, so anything that changes one property's list changes it for all of them.
            var booleanOperators = await this.OperatorTypeModelBuilder.BooleanOperatorsAsync();
            var numericOperators = await this.OperatorTypeModelBuilder.AllNumericOperatorsAsync();

            this.ConditionPropertyToOperators.Add(ProductConditionProperty.Category, booleanOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.Manufacturer, booleanOperators);
            // Numeric operators go only to properties whose value is typed as a number, matching
            // the NumericTextbox entries in CreateValuesType.
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.ProductAgeHours, numericOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.DiscountAmmount, numericOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.DiscountPercentage, numericOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.PriceDifferenceAmmount, numericOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.PriceDifferencePercentage, numericOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.MinPrice, numericOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.Quantity, numericOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.PreOrder, booleanOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.FreeShipping, booleanOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.HasSpecialPrice, booleanOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.MarkedAsNew, booleanOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.Vendor, booleanOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.Name, booleanOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.ShippingEnabled, booleanOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.IsInCart, booleanOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.IsInWishlist, booleanOperators);
            this.ConditionPropertyToOperators.Add(ProductConditionProperty.CallForPrice, booleanOperators);
        }

        /// <summary>
        /// Each property must get the same kind of control here as its operators imply: ComboBox
        /// for searchable store entities, Dropdown for the True/False flags, NumericTextbox for
        /// free numeric input.
        /// </summary>
        protected override void CreateValuesType()
        {
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.Category, ConditionPropertyValueType.ComboBox);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.Manufacturer, ConditionPropertyValueType.ComboBox);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.ProductAgeHours, ConditionPropertyValueType.NumericTextbox);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.DiscountAmmount, ConditionPropertyValueType.NumericTextbox);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.DiscountPercentage, ConditionPropertyValueType.NumericTextbox);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.PriceDifferenceAmmount, ConditionPropertyValueType.NumericTextbox);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.PriceDifferencePercentage, ConditionPropertyValueType.NumericTextbox);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.MinPrice, ConditionPropertyValueType.NumericTextbox);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.Quantity, ConditionPropertyValueType.NumericTextbox);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.PreOrder, ConditionPropertyValueType.Dropdown);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.FreeShipping, ConditionPropertyValueType.Dropdown);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.HasSpecialPrice, ConditionPropertyValueType.Dropdown);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.MarkedAsNew, ConditionPropertyValueType.Dropdown);
            // Vendor and Name are combo boxes, so their delegates below receive the text the user
            // types and filter by it.
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.Vendor, ConditionPropertyValueType.ComboBox);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.Name, ConditionPropertyValueType.ComboBox);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.ShippingEnabled, ConditionPropertyValueType.Dropdown);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.IsInCart, ConditionPropertyValueType.Dropdown);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.IsInWishlist, ConditionPropertyValueType.Dropdown);
            this.ConditionPropertyToValueType.Add(ProductConditionProperty.CallForPrice, ConditionPropertyValueType.Dropdown);
        }

        /// <summary>
        /// Delegates exist only for combo box and dropdown properties; numeric properties have none
        /// because their value is typed freely. Each delegate takes the search term and returns the
        /// selectable values.
        /// </summary>
        protected override void CreateDelegates()
        {
            this.ConditionPropertyToValues.Add(ProductConditionProperty.Category, async searchTerm =>
            {
                // Categories matching the term, hidden ones included, are each turned into a task
                // that formats the full parent path joined by ">>", for example "Computers >>
                // Notebooks". The second Select blocks on each task's Result in turn, so the list
                // holds finished models in the service's order with the category id as the value.
                return (await this.CategoryService.GetAllCategoriesAsync(searchTerm, showHidden: true))
                    .Select(async x => new ConditionValueModel
                    {
                        Text = await CategoryService.GetFormattedBreadCrumbAsync(x, null, ">>", 0),
                        Value = x.Id.ToString()
                    })
                    .Select(x => x.Result)
                    .ToList();
            });

            // Manufacturers matching the term, including hidden ones, are listed by name, and the
            // id is kept as the stored value.
            this.ConditionPropertyToValues.Add(ProductConditionProperty.Manufacturer, async searchTerm =>
            {
                return (await this.ManufacturerService.GetAllManufacturersAsync(searchTerm, showHidden: true))
                    .Select(x => new ConditionValueModel
                    {
                        Text = x.Name,
                        Value = x.Id.ToString()
                    })
                    .ToList();
            });

            this.ConditionPropertyToValues.Add(ProductConditionProperty.Vendor, async searchTerm =>
            {
                // Vendors are listed by name with their id as the value, and showHidden lets
                // inactive vendors be chosen as well.
                return (await this.VendorService.GetAllVendorsAsync(searchTerm, showHidden: true))
                    .Select(x => new ConditionValueModel
                    {
                        Text = x.Name,
                        Value = x.Id.ToString()
                    })
                    .ToList();
            });

            this.ConditionPropertyToValues.Add(ProductConditionProperty.Name, async searchTerm =>
            {
                // The search term is passed as product keywords. Although the property is Name,
                // the stored value is the product id and only the displayed text is the name.
                return (await this.ProductService.SearchProductsAsync(keywords: searchTerm, showHidden: true))
                    .Select(x => new ConditionValueModel
                    {
                        Text = x.Name,
                        Value = x.Id.ToString()
                    })
                    .ToList();
            });

            // The delegate ignores its search argument, so every boolean property offers the same
            // two choices whatever the user types.
            this.ConditionPropertyToValues.Add(ProductConditionProperty.PreOrder, notUsedDelegateParameter => this.GetBooleanValuesAsync());

            this.ConditionPropertyToValues.Add(ProductConditionProperty.FreeShipping, notUsedDelegateParameter => this.GetBooleanValuesAsync());

            this.ConditionPropertyToValues.Add(ProductConditionProperty.HasSpecialPrice, notUsedDelegateParameter => this.GetBooleanValuesAsync());

            this.ConditionPropertyToValues.Add(ProductConditionProperty.MarkedAsNew, notUsedDelegateParameter => this.GetBooleanValuesAsync());

            this.ConditionPropertyToValues.Add(ProductConditionProperty.ShippingEnabled, notUsedDelegateParameter => this.GetBooleanValuesAsync());

            this.ConditionPropertyToValues.Add(ProductConditionProperty.IsInCart, notUsedDelegateParameter => this.GetBooleanValuesAsync());

            this.ConditionPropertyToValues.Add(ProductConditionProperty.IsInWishlist, notUsedDelegateParameter => this.GetBooleanValuesAsync());

            this.ConditionPropertyToValues.Add(ProductConditionProperty.CallForPrice, notUsedDelegateParameter => this.GetBooleanValuesAsync());
        }

        /// <summary>
        /// A new list is built on every call, so callers never share or alter one another's copy.
        /// </summary>
        private async Task<IList<ConditionValueModel>> GetBooleanValuesAsync()
        {
            var valuesForProperty = new List<ConditionValueModel>()
            {
                new ConditionValueModel()
                {
                    // Text and value are both the framework's "True" and "False" strings, so a
                    // stored value reads back directly with bool.Parse.
                    Text = bool.TrueString,
                    Value = bool.TrueString
                },

                new ConditionValueModel()
                {
                    Text = bool.FalseString,
                    Value = bool.FalseString
                }
            };

            // Task.FromResult wraps the ready list in a completed task, so awaiting it never
            // yields.
            return await Task.FromResult(valuesForProperty);
        }

        #endregion
    }
}
