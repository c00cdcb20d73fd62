/*
 * String constants shared across the plugin: the embedded view paths for the public widget and the
 * admin pages, the plugin's system and folder names, the name of its data context, and the skin
 * folder path. These are plain compile-time values; nothing here checks that the named views or
 * folders exist.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.JCarousel
{
    public class Constants
    {
        #region Widgets

        public const string ViewJCarousel = "JCarousel";

        #endregion Widgets

        #region Admin

        /// <summary>
        /// Admin views are named by their full embedded-resource style path rather than a short
        /// name, unlike the widget view above.
        /// </summary>
        public const string ViewAdminJCarouselCreate = "ObneRia.Nop.Plugins.JCarousel.Views.JCarouselAdmin.Create";

        public const string ViewAdminJCarouselEdit = "ObneRia.Nop.Plugins.JCarousel.Views.JCarouselAdmin.Edit";

        public const string ViewAdminJCarouselCreateOrUpdate = "ObneRia.Nop.Plugins.JCarousel.Views.JCarouselAdmin._CreateOrUpdate";
        public const string ViewAdminCarouselSettings = "ObneRia.Nop.Plugins.JCarousel.Views.JCarouselAdmin.CarouselSettings";

        public const string ViewAdminCarouselList = "ObneRia.Nop.Plugins.JCarousel.Views.JCarouselAdmin.List";

        #endregion Admin

        public const string PluginFolerName = "ObneRia.Nop.Plugins.JCarousel";
        public const string PluginSystemName = "ObneRia.Nop.Plugins.JCarousel";
        /// <summary>
        /// Name under which the plugin's data context is identified.
        /// </summary>
        public const string JCarouselContextName = "norveria_jcarousel_object_context";
        /// <summary>
        /// Format string: the {0} slot takes the theme folder name, giving that theme's skins
        /// folder under the plugin.
        /// </summary>
        public const string JCarouselSkinLocation = "~/Plugins/ObneRia.Nop.Plugins.JCarousel/Themes/{0}/Skins";

        public const string PluginName = "Nop JCarousel";

        public const string PluginControllersNamespace = "ObneRia.Nop.Plugins.JCarousel.Controllers";

        /// <summary>
        /// Holds the same value as PluginControllersNamespace.
        /// </summary>
        public const string ControllersNamespace = "ObneRia.Nop.Plugins.JCarousel.Controllers";
    }
}
