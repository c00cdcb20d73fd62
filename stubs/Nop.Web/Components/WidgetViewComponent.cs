// Stand-in for the host platform: renders the widgets of the active widget plugins in a zone.
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewComponents;
using Nop.Core.Domain.Cms;
using Nop.Services.Cms;
using Nop.Services.Plugins;

namespace Nop.Web.Components
{
    public class WidgetViewComponent : ViewComponent
    {
        private readonly IPluginService _pluginService;
        private readonly WidgetSettings _widgetSettings;

        public WidgetViewComponent(IPluginService pluginService, WidgetSettings widgetSettings)
        {
            _pluginService = pluginService;
            _widgetSettings = widgetSettings;
        }

        public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData = null)
        {
            var builder = new HtmlContentBuilder();
            // Only the active names and the zone select plugins; the host platform also limits
            // them to the current customer's roles and store.
            foreach (var plugin in await _pluginService.GetPluginsAsync<IWidgetPlugin>(LoadPluginsMode.InstalledOnly))
            {
                if (!_widgetSettings.ActiveWidgetSystemNames.Contains(plugin.PluginDescriptor.SystemName) ||
                    !(await plugin.GetWidgetZonesAsync()).Contains(widgetZone))
                    continue;
                var componentType = plugin.GetWidgetViewComponent(widgetZone);
                if (componentType == null)
                    continue;
                var helper = (DefaultViewComponentHelper)HttpContext.RequestServices.GetService(typeof(IViewComponentHelper));
                helper!.Contextualize(ViewContext);
                builder.AppendHtml(await helper.InvokeAsync(componentType, new { widgetZone, additionalData }));
            }
            return new HtmlContentViewComponentResult(builder);
        }
    }
}
