/*
 * Admin view model for editing one carousel: scalar settings bound to form fields, the widget
 * zones it appears in, and per-language titles. Validation runs through JCarouselValidator via the
 * FluentValidation attribute. The dropdown option lists are rebuilt on every property read, except
 * AvailableDataSourceTypes, which the caller must fill. Skin options come from the folder list
 * PluginHelper returns for the Skins directory of the plugin's current theme.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using FluentValidation.Attributes;
using Nop.Web.Framework;
using Nop.Web.Framework.Localization;
using Nop.Web.Framework.Mvc;
using ObneRia.Nop.Framework.Theme;
using ObneRia.Nop.Plugins.JCarousel.Validators;
using ObneRia.Nop.Core.Helpers;

namespace ObneRia.Nop.Plugins.JCarousel.Models
{
    /// <summary>
    /// Represents a JCarousel settings model
    /// </summary>
    [Validator(typeof(JCarouselValidator))]
    public class JCarouselSettingsModel : BaseNopEntityModel, ILocalizedModel<JCarouselSettingsLocalizedModel>
    {
        /// <summary>
        /// The collections and the nested add-widget model are created up front, so a freshly
        /// constructed model can be rendered and bound without null checks.
        /// </summary>
        public JCarouselSettingsModel()
        {
            this.Widgets = new List<JCarouselToWidgetModel>();
            this.Locales = new List<JCarouselSettingsLocalizedModel>();
            this.AddCarouselToWidget = new JCarouselToWidgetModel();
        }

        /// <summary>
        /// Bound to the form that attaches this carousel to another widget zone.
        /// </summary>
        public JCarouselToWidgetModel AddCarouselToWidget { get; set; }

        public string CarouselHtmlElementId { get; set; }

        public IList<JCarouselToWidgetModel> Widgets { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.WidgetZoneNames")]
        public string WidgetZoneNames
        {
            get
            {
                // Joins the zone of every widget with " | ": zones "home_page_top" and "footer"
                // give "home_page_top | footer", and no widgets give an empty string. This
                // requires Widgets to be non-null.
                return string.Join(" | ", this.Widgets.Select(x => x.WidgetZone));
            }
        }
        
        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.Name")]
        public string Name { get; set; }
 
        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.Title")]
        public string Title { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.ShowTitle")]
        public bool ShowTitle { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.NumberOfItems")]
        public int NumberOfItems { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.CarouselOrientation")]
        public bool CarouselOrientation { get; set; } 

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.RightToLeft")]
        public bool RightToLeft  { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.StartIndex")]
        public int StartIndex { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.ScrollItems")]
        public int ScrollItems { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.Autoscroll")]
        public int Autoscroll { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.ImageSize")]
        public int ImageSize { get; set; }
        
        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.ShowItemsName")]
        public bool ShowItemsName { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.ShowProdictsPrice")]
        public bool ShowProdictsPrice { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.ShowProdictsOldPrice")]
        public bool ShowProdictsOldPrice { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.ShowShortDescription")]
        public bool ShowShortDescription { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.ShowDetailsButton")]
        public bool ShowDetailsButton { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.WrapItems")]
        public string WrapItems { get; set; }

        public IList<SelectListItem> AvailableWrapItems
        {
            get
            {
                return GetAvailableWrapItems();
            }
        }

        /// <summary>
        /// Each option uses the same string for Text and Value, so WrapItems stores the option name
        /// itself, for example "circular".
        /// </summary>
        private static IList<SelectListItem> GetAvailableWrapItems()
        {
            var wrapItems = new List<string>() { "none", "circular", "first", "last", "both" };

            return wrapItems.Select(wrapItem => new SelectListItem() { Text = wrapItem, Value = wrapItem }).ToList();
        }


        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.AnimationSpeed")]
        public string AnimationSpeed { get; set; }

        public IList<SelectListItem> AvailableAnimationSpeeds
        {
            get
            {
                return GetAvailableAnimationSpeeds();
            }
        }

        /// <summary>
        /// As with the wrap options, the stored AnimationSpeed is the option string, here "none",
        /// "slow" or "fast".
        /// </summary>
        private static IList<SelectListItem> GetAvailableAnimationSpeeds()
        {
            var wrapItems = new List<string>() { "none", "slow", "fast" };

            return wrapItems.Select(animationSpeed => new SelectListItem() { Text = animationSpeed, Value = animationSpeed }).ToList();
        }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.Easing")]
        public string Easing { get; set; }

        public IList<SelectListItem> AvailableEasings
        {
            get
            {
                return GetAvailableEasings();
            }
        }

        /// <summary>
        /// The stored Easing is the option string "none", "linear" or "swing".
        /// </summary>
        private static IList<SelectListItem> GetAvailableEasings()
        {
            var wrapItems = new List<string>() { "none", "linear", "swing" };

            return wrapItems.Select(easing => new SelectListItem() { Text = easing, Value = easing }).ToList();
        }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.DataSourceType")]
        public string DataSourceType { get; set; }

        /// <summary>
        /// Unlike the other option lists, this one has a setter and no computed getter, so the
        /// controller must fill it before rendering or it stays null.
        /// </summary>
        public IList<SelectListItem> AvailableDataSourceTypes { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.Skin")]
        public string Skin { get; set; }

        public IList<SelectListItem> AvailableSkins
        {
            get
            {
                return GetAvailableSkins();
            }
        }

        public IList<JCarouselSettingsLocalizedModel> Locales { get; set; }

        /// <summary>
        /// Reads the theme and folder list again on every access. A theme named "DefaultClean"
        /// gives "~/Plugins/ObneRia.Nop.Plugins.JCarousel/Themes/DefaultClean/Skins", and each
        /// folder name returned becomes an option with the same text and value.
        /// </summary>
        private static IList<SelectListItem> GetAvailableSkins()
        {
            var actualTheme = ThemeHelper.GetPluginTheme("ObneRia.Nop.Plugins.JCarousel");
            var directoryPath = string.Format("~/Plugins/ObneRia.Nop.Plugins.JCarousel/Themes/{0}/Skins", actualTheme);

            var skins = PluginHelper.GetAvailableThemeFolders(directoryPath);

            var themesList = skins.ToList();

            return themesList.Select(skin => new SelectListItem() { Text = skin, Value = skin }).ToList();
        }
    }

    /// <summary>
    /// One entry per language, carrying the title in that language.
    /// </summary>
    public class JCarouselSettingsLocalizedModel : ILocalizedModelLocal
    {
        public int LanguageId { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.Title")]
        public string Title { get; set; }
    }
}
