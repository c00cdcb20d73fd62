// Stand-in for the older host platform: widget plugins (string widget zones, routes of their
// configuration and display actions) and the active ones of a zone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Routing;
using Nop.Core.Domain.Cms;
using Nop.Core.Plugins;

namespace Nop.Services.Cms
{
    public interface IWidgetPlugin : IPlugin
    {
        IList<string> GetWidgetZones();
        void GetConfigurationRoute(out string actionName, out string controllerName, out RouteValueDictionary routeValues);
        void GetDisplayWidgetRoute(string widgetZone, out string actionName, out string controllerName, out RouteValueDictionary routeValues);
    }

    public interface IWidgetService
    {
        IList<IWidgetPlugin> LoadAllWidgets();
        IList<IWidgetPlugin> LoadActiveWidgets();
        IList<IWidgetPlugin> LoadActiveWidgetsByWidgetZone(string widgetZone);
        IWidgetPlugin LoadWidgetBySystemName(string systemName);
    }

    /// <summary>
    /// A widget is active when it is installed and its system name is in the widget settings.
    /// </summary>
    public class WidgetService : IWidgetService
    {
        private readonly IPluginFinder _pluginFinder;
        private readonly WidgetSettings _widgetSettings;

        public WidgetService(IPluginFinder pluginFinder, WidgetSettings widgetSettings)
        {
            _pluginFinder = pluginFinder;
            _widgetSettings = widgetSettings;
        }

        public IList<IWidgetPlugin> LoadAllWidgets()
        {
            return _pluginFinder.GetPlugins<IWidgetPlugin>().ToList();
        }

        public IList<IWidgetPlugin> LoadActiveWidgets()
        {
            return LoadAllWidgets().Where(w => _widgetSettings.ActiveWidgetSystemNames.Contains(w.PluginDescriptor.SystemName, StringComparer.OrdinalIgnoreCase)).ToList();
        }

        public IList<IWidgetPlugin> LoadActiveWidgetsByWidgetZone(string widgetZone)
        {
            return LoadActiveWidgets().Where(w => w.GetWidgetZones().Contains(widgetZone, StringComparer.OrdinalIgnoreCase)).ToList();
        }

        public IWidgetPlugin LoadWidgetBySystemName(string systemName)
        {
            var descriptor = _pluginFinder.GetPluginDescriptorBySystemName(systemName);
            return descriptor != null && typeof(IWidgetPlugin).IsAssignableFrom(descriptor.PluginType) ? descriptor.Instance<IWidgetPlugin>() : null;
        }
    }
}
