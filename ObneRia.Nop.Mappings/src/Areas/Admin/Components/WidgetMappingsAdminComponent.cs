/*
 * Renders the "List" view for the widget-zone mappings of one entity and adds a drop-down source
 * of the zones a plugin supports. The injected install helper is asked for those zones by plugin
 * folder name. Invoke is synchronous, so it waits on the returned task through Result.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using ObneRia.Nop.Framework;
using ObneRia.Nop.Framework.Domain.Enums;
using ObneRia.Nop.Mappings.Areas.Admin.Models.WidgetMappings;

namespace ObneRia.Nop.Mappings.Areas.Admin.Components
{
    [ViewComponent(Name = "WidgetMappingsAdmin")]
    public class WidgetMappingsAdminComponent : ViewComponent
    {
        #region Fields

        private readonly IInstallHelper _installHelper;

        #endregion

        #region Constructor

        public WidgetMappingsAdminComponent(IInstallHelper installHelper)
        {
            _installHelper = installHelper;
        }

        #endregion

        #region Methods

        public IViewComponentResult Invoke(int entityId, EntityType entityType, string pluginFolderName)
        {
            var supportedWidgetZones = _installHelper.GetSupportedWidgetZonesAsync(pluginFolderName).Result;

            var model = new WidgetMappingModel
            {
                EntityType = entityType,
                EntityId = entityId,
                SupportedWidgetZones = new SelectList(supportedWidgetZones)
            };

            return View("List", model);
        }

        #endregion
    }
}
