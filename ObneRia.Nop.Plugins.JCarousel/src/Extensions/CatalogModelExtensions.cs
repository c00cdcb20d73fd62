/*
 * Maps a category or a manufacturer to the storefront catalog model with its id, localized name
 * and description, and search-engine name. The localization and URL record services are resolved
 * from the engine container on each call, because a static extension class has no constructor to
 * receive them.
 */
using System.Threading.Tasks;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Services.Seo;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Plugins.JCarousel.Extensions
{
    /// <summary>
    /// The public models of a category and a manufacturer: localized name and description, slug.
    /// </summary>
    public static class CatalogModelExtensions
    {
        public static async Task<CategoryModel> ToModelAsync(this Category category)
        {
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();

            // The awaits run one after another, so each model costs three lookups in sequence.
            return new CategoryModel
            {
                Id = category.Id,
                Name = await localizationService.GetLocalizedAsync(category, x => x.Name),
                Description = await localizationService.GetLocalizedAsync(category, x => x.Description),
                SeName = await EngineContext.Current.Resolve<IUrlRecordService>().GetSeNameAsync(category)
            };
        }

        /// <summary>
        /// Asynchronous despite its name; the result must be awaited just like that of
        /// ToModelAsync.
        /// </summary>
        public static async Task<ManufacturerModel> ToModel(this Manufacturer manufacturer)
        {
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();

            return new ManufacturerModel
            {
                Id = manufacturer.Id,
                Name = await localizationService.GetLocalizedAsync(manufacturer, x => x.Name),
                Description = await localizationService.GetLocalizedAsync(manufacturer, x => x.Description),
                SeName = await EngineContext.Current.Resolve<IUrlRecordService>().GetSeNameAsync(manufacturer)
            };
        }
    }
}
