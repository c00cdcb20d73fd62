/*
 * Supplies the child actions of the category-page filter widget. RenderWidget decides whether the
 * widget appears at all, and renders the filters view with the settings model and the category id
 * in ViewBag. The other three actions each build one filter for a category. Each reads
 * IncludeProductsFromSubcategories to decide whether subcategory products count, queries a plugin
 * service and turns the result into a view model. The specification and attribute filters return
 * an empty result instead of a view when no groups come out, so the page gets no empty filter
 * block.
 */
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.AjaxFilters.Domain;
using ObneRia.Nop.AjaxFilters.ModelMapping;
using ObneRia.Nop.AjaxFilters.Models.AttributeFilter;
using ObneRia.Nop.AjaxFilters.Models.PriceRangeFilterSlider;
using ObneRia.Nop.AjaxFilters.Models.SpecificationFilter;
using ObneRia.Nop.AjaxFilters.MVC;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Services.Catalog;

namespace ObneRia.Nop.AjaxFilters.Controllers
{
    /// <summary>
    /// The filters widget of a category page, in the zone of the settings: one form with the price
    /// range, specification and attribute filters the settings enable, and the manufacturer filter
    /// of ManufacturerFilternorveRia, asking CatalognorveRia for the filtered products.
    /// </summary>
    public class NopAjaxFiltersController : Controller
    {
        private readonly NopAjaxFiltersSettings nopAjaxFiltersSettings;
        private readonly IProductServicenorveRia productServicenorveRia;
        private readonly ISpecificationAttributeServicenorveRia specificationAttributeServicenorveRia;
        private readonly IProductAttributeServicenorveRia productAttributeServicenorveRia;
        private readonly IWorkContext workContext;

        public NopAjaxFiltersController(NopAjaxFiltersSettings nopAjaxFiltersSettings, IProductServicenorveRia productServicenorveRia,
            ISpecificationAttributeServicenorveRia specificationAttributeServicenorveRia,
            IProductAttributeServicenorveRia productAttributeServicenorveRia, IWorkContext workContext)
        {
            this.nopAjaxFiltersSettings = nopAjaxFiltersSettings;
            this.productServicenorveRia = productServicenorveRia;
            this.specificationAttributeServicenorveRia = specificationAttributeServicenorveRia;
            this.productAttributeServicenorveRia = productAttributeServicenorveRia;
            this.workContext = workContext;
        }

        /// <summary>
        /// Nothing outside the settings' zone or off a category page.
        /// </summary>
        [ChildActionOnly]
        public ActionResult RenderWidget(string widgetName, string widgetZone, int categoryId = 0)
        {
            // categoryId falls back to 0 when the caller passes none, and that also suppresses the
            // widget.
            if (widgetName != NopWidget.AjaxFilters || widgetZone != this.nopAjaxFiltersSettings.WidgetZone || categoryId == 0)
            {
                return new EmptyResult();
            }

            // The settings model has no category, so the id reaches the filters view through
            // ViewBag.
            this.ViewBag.CategoryId = categoryId;
            return this.PartialView(ViewNames.NopAjaxFilters_GetFilters, this.nopAjaxFiltersSettings.ToModel());
        }

        /// <summary>
        /// The lowest and highest price of the category's products, in the working currency.
        /// </summary>
        [ChildActionOnly]
        public ActionResult GetPriceRangeFilter(int categoryId)
        {
            // Item1 is taken as the lowest price and Item2 as the highest.
            var prices = this.productServicenorveRia.GetMinAndMaxProductPriceForCategory(categoryId, this.nopAjaxFiltersSettings.IncludeProductsFromSubcategories);
            var currency = this.workContext.WorkingCurrency;
            // Both ends are multiplied by the working currency's rate: prices 10 and 250 with a
            // rate of 0.9 give a slider from 9 to 225. The symbol comes from the currency's
            // DisplayLocale, and an unknown culture name makes GetCultureInfo throw
            // CultureNotFoundException.
            var model = new PriceRangeFilterModelnorveRia
            {
                CategoryId = categoryId,
                MinPrice = prices.Item1 * currency.Rate,
                MaxPrice = prices.Item2 * currency.Rate,
                CurrencySymbol = CultureInfo.GetCultureInfo(currency.DisplayLocale).NumberFormat.CurrencySymbol
            };

            return this.PartialView(ViewNames.PriceRangeFilterSlidernorveRia_GetPriceRangeFilter, model);
        }

        /// <summary>
        /// The specification options of the category's products, one group per attribute.
        /// </summary>
        [ChildActionOnly]
        public ActionResult GetSpecificationFilter(int categoryId)
        {
            // A null result is treated as no options.
            var options = this.specificationAttributeServicenorveRia.GetSpecificationAttributeOptionsByCategoryId(categoryId, this.nopAjaxFiltersSettings.IncludeProductsFromSubcategories);
            var model = new SpecificationFilterModelnorveRia { CategoryId = categoryId, NopAjaxFiltersSettings = this.nopAjaxFiltersSettings };
            // Groups follow the attribute's DisplayOrder, with ties broken by Name. Size at order
            // 0 comes before Color at order 1, and two attributes both at order 0 appear
            // alphabetically.
            foreach (var optionsOfAttribute in (options ?? new SpecificationAttributeOption[0]).GroupBy(o => o.SpecificationAttribute)
                         .OrderBy(g => g.Key.DisplayOrder).ThenBy(g => g.Key.Name))
            {
                var group = new SpecificationFilterGroup { Id = optionsOfAttribute.Key.Id, Name = optionsOfAttribute.Key.Name };
                // Options inside a group are ordered the same way.
                foreach (var option in optionsOfAttribute.OrderBy(o => o.DisplayOrder).ThenBy(o => o.Name))
                {
                    group.FilterItems.Add(new SpecificationFilterItem { Id = option.Id, Name = option.Name });
                }

                model.SpecificationFilterGroups.Add(group);
            }

            return model.SpecificationFilterGroups.Count == 0 ? (ActionResult)new EmptyResult()
                : this.PartialView(ViewNames.SpecificationFilternorveRia_GetSpecificationFilter, model);
        }

        /// <summary>
        /// The product attributes of the category's products, one item per value name with the
        /// product variant attributes that have it.
        /// </summary>
        [ChildActionOnly]
        public ActionResult GetProductAttributeFilter(int categoryId)
        {
            var includeSubcategories = this.nopAjaxFiltersSettings.IncludeProductsFromSubcategories;
            var model = new AttributeFilterModelnorveRia { CategoryId = categoryId, NopAjaxFiltersSettings = this.nopAjaxFiltersSettings };
            // A null attribute list yields no groups and so an empty result.
            foreach (var attribute in this.productAttributeServicenorveRia.GetAllProductAttributesByCategoryId(categoryId, includeSubcategories) ?? new ProductAttribute[0])
            {
                var group = new AttributeFilterGroup { Id = attribute.Id, Name = attribute.Name };
                var values = this.productAttributeServicenorveRia.GetAllProductVariantAttributeValuesByProductAttributeIdAndCategoryId(attribute.Id, categoryId, includeSubcategories);
                // Same-named values are merged across variants: "Red" on product variant
                // attributes 5 and 8 becomes one item holding [5, 8], and Distinct drops an id
                // that occurs twice.
                foreach (var valuesOfName in values.GroupBy(v => v.Name))
                {
                    group.FilterItems.Add(new AttributeFilterItem { Name = valuesOfName.Key, ProductVariantAttributeIds = valuesOfName.Select(v => v.ProductVariantAttributeId).Distinct().ToList() });
                }

                model.AttributeFilterGroups.Add(group);
            }

            return model.AttributeFilterGroups.Count == 0 ? (ActionResult)new EmptyResult()
                : this.PartialView(ViewNames.AttributeFilternorveRia_GetProductAttributeFilter, model);
        }
    }
}
