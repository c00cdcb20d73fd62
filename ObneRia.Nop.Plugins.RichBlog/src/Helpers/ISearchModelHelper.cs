using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Helpers
{
    /// <summary>
    /// Contract for asynchronously building the available stores as select-list items.
    /// </summary>
    public interface ISearchModelHelper
    {
        Task<List<SelectListItem>> PrepareAvailableStoresAsync();
    }
}
