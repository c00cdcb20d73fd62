/*
 * View names for the plugin; Settings is the view the admin controller renders for both actions.
 */
namespace ObneRia.Nop.Plugins.CloudZoom.Infrastructure.Constants;

public static class Views
{
    public const string CloudZoom = "CloudZoom";

    public const string Settings = "Settings";
    public const string SettingsGeneral = "_Settings.General";
    public const string SettingsConfiguration = "_Settings.Configuration";
    public const string SettingsSelectors = "_Settings.Selectors";
}
