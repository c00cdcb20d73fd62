/*
 * Admin view model for editing one carousel: its name, title, data source type, widget zone
 * placements, product mapping, store limits and per-language titles. The constructor fills the
 * widget, locale, add-widget, product mapping and store mapping members. The option lists for
 * animation speed and easing are fixed and rebuilt on each read. The data source list must be
 * supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.AspNetCore.Mvc.Rendering;
using ObneRia.Nop.Framework.Areas.Admin.Models;
using ObneRia.Nop.Plugins.JCarousel.Models;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Models
{
    public record JCarouselSettingsModel : BaseNopEntityModel, ILocalizedModel<JCarouselSettingsLocalizedModel>
    {
        /// <summary>
        /// Widgets must not be null, because WidgetZoneNames enumerates it. A caller that assigns
        /// null to Widgets later makes that getter throw.
        /// </summary>
        public JCarouselSettingsModel()
        {
            Widgets = new List<JCarouselToWidgetModel>();
            Locales = new List<JCarouselSettingsLocalizedModel>();
            AddCarouselToWidget = new JCarouselToWidgetModel();
            ProductMapping = new JCarouselProductMappingModel();
            this.StoreMappingModel = new StoreMappingModel();
        }

        public JCarouselProductMappingModel ProductMapping { get; set; }

        public bool IsTrialVersion { get; set; }

        public JCarouselToWidgetModel AddCarouselToWidget { get; set; }

        public string CarouselHtmlElementId { get; set; }

        public IList<JCarouselToWidgetModel> Widgets { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.WidgetZoneNames")]
        public string WidgetZoneNames
        {
            get
            {
                // Joins the zones in list order with " | ". For example, zones "home_top" and
                // "footer" give "home_top | footer", and an empty list gives an empty string.
                return string.Join(" | ", Widgets.Select(x => x.WidgetZone));
            }
        }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.Name")]
        public string Name { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.Title")]
        public string Title { get; set; }

        [NopResourceDisplayName("ObneRia.JCarousel.Admin.Settings.DataSourceType")]
        public string DataSourceType { get; set; }

        /// <summary>
        /// Recomputed on every access, giving a new three-item list whose Text and Value are the
        /// same string. AvailableEasings works the same way.
        /// </summary>
        public IList<SelectListItem> AvailableAnimationSpeeds => GetAvailableAnimationSpeeds();

        private static IList<SelectListItem> GetAvailableAnimationSpeeds()
        {
            var availableAnimationSpeeds = new List<String>
            {
                "none",
                "slow",
                "fast"
            };

            return availableAnimationSpeeds
                .Select(animationSpeed =>
                    new SelectListItem
                    {
                        Text = animationSpeed,
                        Value = animationSpeed
                    })
                .ToList();
        }

        public IList<SelectListItem> AvailableEasings => GetAvailableEasings();

        private static IList<SelectListItem> GetAvailableEasings()
        {
            var availableEasings = new List<String>
            {
                "none",
                "linear",
                "swing"
            };

            return availableEasings
                .Select(easing =>
                    new SelectListItem
                    {
                        Text = easing,
                        Value = easing
                    })
                .ToList();
        }

        /// <summary>
        /// The constructor does not set this, so it stays null until something assigns it.
        /// </summary>
        public IList<SelectListItem> AvailableDataSourceTypes { get; set; }

        public IList<JCarouselSettingsLocalizedModel> Locales { get; set; }

        [NopResourceDisplayName("Admin.Catalog.Products.Fields.LimitedToStores")]
        public bool LimitedToStores { get; set; }

        public StoreMappingModel StoreMappingModel { get; set; }

        public JCarouselEntitySettingsModel JCarouselEntitySettings { get; set; }
    }
}
