/*
 * Form model for the plugin's admin settings page, validated by CloudZoomSettingsValidator and
 * labelled through localized resource keys. Its constructor fills the zoom-position dropdown, so
 * every instance, including one built while binding a post, carries the same six options.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using FluentValidation.Attributes;
using Nop.Web.Framework;
using ObneRia.Nop.Plugins.CloudZoom.Infrastructure;
using ObneRia.Nop.Plugins.CloudZoom.Validators;

namespace ObneRia.Nop.Plugins.CloudZoom.Models
{
    [Validator(typeof(CloudZoomSettingsValidator))]
    public class CloudZoomSettingsModel
    {
        /// <summary>
        /// The default model binder creates posted models through this constructor, so the dropdown
        /// list is present again when the form is redisplayed after a post.
        /// </summary>
        public CloudZoomSettingsModel()
        {
            this.AvailableZoomPositions = GetPositions();
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.EnableAutomaticIntegration")]
        public bool EnableAutomaticIntegration
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.Enable")]
        public bool Enable
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.ZoomWidth")]
        public int ZoomWidth
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.ZoomHeight")]
        public int ZoomHeight
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.AdjustX")]
        public int AdjustX
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.AdjustY")]
        public int AdjustY
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.EnableTint")]
        public bool EnableTint
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.TintColor")]
        public string TintColor
        {
            get;
            set;
        }

        /// <summary>
        /// Shows the value with two decimals in both display and edit mode, for example 0.5 as
        /// 0.50, using the current culture's decimal separator.
        /// </summary>
        [DisplayFormat(DataFormatString = "{0:F2}", ApplyFormatInEditMode = true)]
        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.TintOpacity")]
        public double TintOpacity
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.LensOpacity")]
        [DisplayFormat(DataFormatString = "{0:F2}", ApplyFormatInEditMode = true)]
        public double LensOpacity
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.SoftFocus")]
        public bool SoftFocus
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.SmoothMove")]
        public int SmoothMove
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.ShowTitle")]
        public bool ShowTitle
        {
            get;
            set;
        }

        [DisplayFormat(DataFormatString = "{0:F2}", ApplyFormatInEditMode = true)]
        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.TitleOpacity")]
        public double TitleOpacity
        {
            get;
            set;
        }

        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.ElementId")]
        public string ElementId
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the Value of the selected dropdown item, which is one of the ZoomPositionType
        /// constants when the user picks from the list.
        /// </summary>
        [NopResourceDisplayName("ObneRia.CloudZoom.Admin.Settings.ZoomPosition")]
        public string ZoomPosition
        {
            get;
            set;
        }

        public IList<SelectListItem> AvailableZoomPositions
        {
            get;
            set;
        }

        /// <summary>
        /// Each option uses the same constant for its Text and its Value, so the posted
        /// ZoomPosition is the raw constant that the storefront switch compares against. The order
        /// of this list sets the order of the dropdown.
        /// </summary>
        private static IList<SelectListItem> GetPositions()
        {
            var positions = new List<string>
            {
                ZoomPositionType.FOLLOWMOUSE,
                ZoomPositionType.INSIDEADJUSTED,
                ZoomPositionType.LENSINSIDE,
                ZoomPositionType.RIGHT,
                ZoomPositionType.INSIDE,
                ZoomPositionType.RIGHTALTERNATIVE
            };

            return positions.Select(position =>
                new SelectListItem
                {
                    Text = position,
                    Value = position,
                }).ToList();
        }
    }
}
