using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ViewComponents;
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

        /// <summary>
        /// The view component of the name GetWidgetViewComponentName gives; none without a name.
        /// </summary>
        public virtual Type GetWidgetViewComponent(string widgetZone)
        {
            var viewComponentName = GetWidgetViewComponentName(widgetZone);

            return viewComponentName == null ? null
                : EngineContext.Current.Resolve<IViewComponentSelector>().SelectComponent(viewComponentName)?.TypeInfo.AsType();
        }

        public virtual string GetWidgetViewComponentName(string widgetZone)
        {
            return null;
        }

        protected virtual IList<string> GetSupportedAdminWidgetZones()
        {
            return new List<string>();
        }
    }
}
