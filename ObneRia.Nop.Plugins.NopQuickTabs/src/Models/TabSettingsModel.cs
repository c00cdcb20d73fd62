/*
 * Holds the plugin's settings as they are edited on the admin settings page. It has switches for
 * the full description, specifications and reviews tabs, automatic integration and Ajax loading,
 * plus a theme name.
 */
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;
using System.Web;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Models
{
    public class TabSettingsModel : BaseNopModel
    {
        /// <summary>
        /// Every switch starts false, the default for bool, until the caller sets it.
        /// </summary>
        public TabSettingsModel()
        {

        }
        [NopResourceDisplayNameAttribute("ObneRia.NopQuickTabs.Admin.Tabs.Settings.EnableProductFullDescriptionTab")]
        public bool EnableProductFullDescriptionTab { get; set; }

        [NopResourceDisplayNameAttribute("ObneRia.NopQuickTabs.Admin.Tabs.Settings.EnableProductSpecificationsTab")]
        public bool EnableProductSpecificationsTab { get; set; }

        [NopResourceDisplayNameAttribute("ObneRia.NopQuickTabs.Admin.Tabs.Settings.EnableProductReviewsTab")]
        public bool EnableProductReviewsTab { get; set; }

        [NopResourceDisplayNameAttribute("ObneRia.NopQuickTabs.Admin.Tabs.Settings.EnableAutomaticIntegration")]
        public bool EnableAutomaticIntegration { get; set; }

        /// <summary>
        /// Unlike the other properties, Theme has no resource-key attribute for its label.
        /// </summary>
        public string Theme { get; set; }

        [NopResourceDisplayNameAttribute("ObneRia.NopQuickTabs.Admin.Tabs.Settings.EnableAjax")]
        public bool EnableAjax { get; set; }
    }
}
