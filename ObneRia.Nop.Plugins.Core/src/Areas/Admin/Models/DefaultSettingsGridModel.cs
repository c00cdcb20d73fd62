/*
 * Carries the plugin folder name and store dropdown items to the default-settings grid partial;
 * the constructor starts the list empty rather than null.
 */
using Microsoft.AspNetCore.Mvc.Rendering;

namespace ObneRia.Nop.Plugins.Core.Areas.Admin.Models
{
    public class DefaultSettingsGridModel
    {
		#region Properties

		public DefaultSettingsGridModel()
		{
            AvailableStores = new List<SelectListItem>();
        }

		public string PluginFolderName { get; set; }

		public IList<SelectListItem> AvailableStores { get; set; }

		#endregion
	}
}
