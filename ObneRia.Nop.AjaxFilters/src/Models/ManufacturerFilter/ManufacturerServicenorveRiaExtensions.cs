using System.Linq;
using Nop.Core;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using ObneRia.Nop.AjaxFilters.Domain;
using ObneRia.Nop.Services.Catalog;

namespace ObneRia.Nop.AjaxFilters.Models.ManufacturerFilter
{
    public static class ManufacturerServicenorveRiaExtensions
    {
        /// <summary>
        /// The manufacturer filter of a category: the manufacturers of its products (and of its
        /// subcategories' products when the settings say so), none checked, in the working
        /// language; a model of category 0 when there are none.
        /// </summary>
        public static ManufacturerFilterModelnorveRia PrepareManufacturerFiltersModel(this IManufacturerServicenorveRia manufacturerService, int categoryId)
        {
            var settings = EngineContext.Current.Resolve<NopAjaxFiltersSettings>();
            var languageId = EngineContext.Current.Resolve<IWorkContext>().WorkingLanguage.Id;
            var manufacturers = manufacturerService.GetManufacturersByCategoryId(categoryId, settings.IncludeProductsFromSubcategories);
            var model = new ManufacturerFilterModelnorveRia { NopAjaxFiltersSettings = settings };

            if (manufacturers == null || manufacturers.Count == 0)
            {
                return model;
            }

            model.CategoryId = categoryId;
            foreach (var manufacturer in manufacturers.OrderBy(m => m.DisplayOrder).ThenBy(m => m.Name))
            {
                model.ManufacturerFilterItems.Add(new ManufacturerFilterItem { Id = manufacturer.Id, Name = manufacturer.GetLocalized(m => m.Name, languageId) });
            }

            return model;
        }
    }
}
