/*
 * Registers the plugin as an admin widget with one settings submenu, points configuration to the
 * CloudZoomAdmin settings page, and returns CloudZoomComponent for every widget zone. Installation
 * adds the plugin's system name to the active widget list.
 */
using System.Threading.Tasks;
using ObneRia.Nop.Framework.Plugin;
using ObneRia.Nop.Framework.Routing;
using ObneRia.Nop.Plugins.CloudZoom.Components;
using Nop.Core.Domain.Cms;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Microsoft.AspNetCore.Routing;
using Nop.Services.Localization;
using System;
using System.Collections.Generic;
using Nop.Web.Framework.Menu;


namespace ObneRia.Nop.Plugins.CloudZoom.Infrastructure;
public class CloudZoomPlugin : BaseAdminWidgetPluginnorveRia
{
    #region Properties

    private readonly WidgetSettings _widgetSettings;
    private readonly ISettingService _settingService;

    #endregion

    #region Ctor

    public CloudZoomPlugin(WidgetSettings widgetSettings, ISettingService settingService) : base(MenuItems, "ObneRia.Plugins.CloudZoom.Admin.Menu.MenuName", "ObneRia.Nop.Plugins.CloudZoom", IsTrialVersion,
        "http://www.plugin-vendor.example/cloud-zoom-plugin-for-nopcommerce")
    {
        _widgetSettings = widgetSettings;
        _settingService = settingService;
    }

    #endregion

    #region Methods
    
    private static bool IsTrialVersion
    {
        get { return false; }
    }

    public override string GetConfigurationPageUrl()
    {
        return StoreLocation + "Admin/CloudZoomAdmin/Settings";
    }

    protected override async Task InstallAdditionalSettingsAsync()
    {
        // The Contains check keeps the name from being added twice, and the widget settings are
        // saved only when the list changed.
        if (!_widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.CloudZoom"))
        {
            _widgetSettings.ActiveWidgetSystemNames.Add("ObneRia.Nop.Plugins.CloudZoom");
            await _settingService.SaveSettingAsync(_widgetSettings);
        }
    }

    public override Type GetWidgetViewComponent(string widgetZone)
    {
        return typeof(CloudZoomComponent);
    }
    #endregion

    #region Static Fields
    
    /// <summary>
    /// Static so that it can be passed to the base constructor. Its relative path matches the
    /// configuration page URL.
    /// </summary>
    private static readonly List<MenuItemnorveRia> MenuItems = new List<MenuItemnorveRia>()
    {
        new()
        {
            SubMenuName = "ObneRia.CloudZoom.Admin.Submenus.Settings",
            SubMenuRelativePath = "CloudZoomAdmin/Settings"
        },
    };

    #endregion
}

/// <summary>
/// Supplies the plugin system name to the shared base route provider.
/// </summary>
internal class RouteProvider : BaseRouteProvider
{
    protected override string PluginSystemName
    {
        get { return "ObneRia.Nop.Plugins.CloudZoom"; }
    }

    public RouteProvider()
        : base(true)
    {
    }
}
