/*
 * Central string constants the plugin uses for its system name, folder, controller namespace,
 * display name, data context name, admin view names and front-end view paths. The admin view names
 * are dotted identifiers, while the three front-end views and the Nivo skins location are
 * application-relative paths under the plugin folder.
 */
namespace ObneRia.Nop.Plugins.AnywhereSliders.MVC
{
    public static class PluginNames
    {
        /// <summary>
        /// The system name and folder name hold the same text, but other code refers to them
        /// separately.
        /// </summary>
        public const string PluginSystemName = "ObneRia.Nop.Plugins.AnywhereSliders";
        public const string PluginFolderName = "ObneRia.Nop.Plugins.AnywhereSliders";
        /// <summary>
        /// Used to restrict controller lookup to this plugin, both by the route provider and by the
        /// widget display route.
        /// </summary>
        public const string PluginControllersNamespace = "ObneRia.Nop.Plugins.AnywhereSliders.Controllers";

        public const string PluginName = "Nop Anywhere Sliders";

        /// <summary>
        /// Format string whose {0} slot takes a theme name, so a theme called Example resolves to
        /// ~/Plugins/ObneRia.Nop.Plugins.AnywhereSliders/Themes/Example/Content/nivo/skins.
        /// </summary>
        public const string NivoSliderSkinsLocation = "~/Plugins/ObneRia.Nop.Plugins.AnywhereSliders/Themes/{0}/Content/nivo/skins";

        public const string AnywhereSlidersContextName = "norveria_anywhere_sliders_object_context";

        /// <summary>
        /// Admin views are named by dotted identifiers rather than file paths.
        /// </summary>
        public const string ViewAdminSlidersList = "ObneRia.Nop.Plugins.AnywhereSliders.Views.AnywhereSliders.List";
        public const string ViewAdminSlidersEdit = "ObneRia.Nop.Plugins.AnywhereSliders.Views.AnywhereSliders.Edit";
        public const string ViewAdminSlidersSettings = "ObneRia.Nop.Plugins.AnywhereSliders.Views.AnywhereSliders.SliderSettings";
        public const string ViewAdminSlidersCreate = "ObneRia.Nop.Plugins.AnywhereSliders.Views.AnywhereSliders.Create";
        public const string ViewAdminSlidersCreateOrUpdate = "ObneRia.Nop.Plugins.AnywhereSliders.Views.AnywhereSliders._CreateOrUpdate";

        public const string ViewAdminSliderImageEdit = "ObneRia.Nop.Plugins.AnywhereSliders.Views.AnywhereSliders.EditSliderImage";
        public const string ViewAdminSliderImageCreate = "ObneRia.Nop.Plugins.AnywhereSliders.Views.AnywhereSliders.CreateSliderImage";
        public const string ViewAdminSliderImageCreateOrUpdate = "ObneRia.Nop.Plugins.AnywhereSliders.Views.AnywhereSliders._CreateOrUpdateSliderImage";

        public const string ViewAdminWidgetConfigure = "ObneRia.Nop.Plugins.AnywhereSliders.Views.Widget.Configure";
        
        /// <summary>
        /// Front-end slider views use full virtual paths to the .cshtml files, one per slider kind.
        /// </summary>
        public const string ViewCarouselSlider = "~/Plugins/ObneRia.Nop.Plugins.AnywhereSliders/Views/AnywhereSliders/CarouselSlider.cshtml";
        public const string ViewCarousel3DSlider = "~/Plugins/ObneRia.Nop.Plugins.AnywhereSliders/Views/AnywhereSliders/Carousel3DSlider.cshtml";
        public const string ViewNivoSlider = "~/Plugins/ObneRia.Nop.Plugins.AnywhereSliders/Views/AnywhereSliders/NivoSlider.cshtml";
    }
}
