/*
 * Constants that identify the plugin. SystemName keys the admin authorization attribute and is the
 * entry checked against the active widget list.
 */
namespace ObneRia.Nop.Plugins.CloudZoom.Infrastructure.Constants;

public static class Plugin
{
    public const string SystemName = "ObneRia.Nop.Plugins.CloudZoom";
    public const string FolderName = "ObneRia.Nop.Plugins.CloudZoom";

    public const string Name = "Nop Cloud Zoom";

    public const string ResourceName =
        "ObneRia.Plugins.CloudZoom.Admin.Menu.MenuName";
    public const string UrlInStore = "http://www.plugin-store.example/cloud-zoom-plugin-for-nopcommerce";
}
