using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;
using Nop.Services.Cms;

namespace ObneRia.Nop.Framework.Plugin
{
    /// <summary>
    /// A plugin with admin pages that shows a widget in the zones its folder lists.
    /// </summary>
    public abstract class BaseAdminWidgetPluginnorveRia : BaseAdminPluginnorveRia, IWidgetPlugin
    {
        protected BaseAdminWidgetPluginnorveRia(List<MenuItemnorveRia> menuItems, string resourceName, string systemName, bool isTrialVersion, string urlInStore)
            : base(menuItems, resourceName, systemName, isTrialVersion, urlInStore)
        {
        }

        public bool HideInWidgetList => false;

        /// <summary>
        /// The zones of the plugin folder's SupportedWidgetZones.xml, then the admin zones.
        /// </summary>
        public async Task<IList<string>> GetWidgetZonesAsync()
        {
            var widgetZones = await EngineContext.Current.Resolve<IInstallHelper>().GetSupportedWidgetZonesAsync(PluginFolderName);

            return widgetZones.Concat(GetSupportedAdminWidgetZones()).ToList();
        }

        public virtual Type GetWidgetViewComponent(string widgetZone)
        {
            return null;
        }

        public virtual string GetWidgetViewComponentName(string widgetZone)
        {
            return GetWidgetViewComponent(widgetZone)?.Name;
        }

        protected virtual IList<string> GetSupportedAdminWidgetZones()
        {
            return new List<string>();
        }
    }
}
