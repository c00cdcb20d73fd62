/*
 * Builds a store drop-down list for search forms. A localized none entry with value "0" comes
 * first, followed by one item per store showing its name, with its Id as the value.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Services.Stores;
using Nop.Services.Localization;
using Microsoft.AspNetCore.Http;

namespace ObneRia.Nop.Plugins.RichBlog.Helpers
{
    public class SearchModelHelper : ISearchModelHelper
    {
        private readonly IStoreService _storeService;
        private readonly ILocalizationService _localizationService;

        public SearchModelHelper(IStoreService storeService, ILocalizationService localizationService)
        {
            this._storeService = storeService;
            this._localizationService = localizationService;
        }

        public async Task<List<SelectListItem>> PrepareAvailableStoresAsync()
        {
            var storesSelectList = new List<SelectListItem>();

            // The "0" entry always sits at index 0, ahead of the stores in the order
            // GetAllStoresAsync returns them.
            storesSelectList.Add(new SelectListItem { Text = await _localizationService.GetResourceAsync("ObneRia.RichBlog.Admin.Common.None"), Value = "0" });

            var stores = await this._storeService.GetAllStoresAsync();

            storesSelectList.AddRange(stores.Select((s) =>
            {
                return new SelectListItem()
                {
                    Text = s.Name,
                    Value = s.Id.ToString()
                };
            }));

            return storesSelectList;
        }
    }
}
