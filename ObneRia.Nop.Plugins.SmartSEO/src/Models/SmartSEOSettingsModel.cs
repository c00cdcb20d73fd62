/*
 * Two switches, EnableSmartSEO and DontOverrideDefaultMetaData, each labelled from a locale
 * resource.
 */
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;
using System.ComponentModel.DataAnnotations;

namespace ObneRia.Nop.Plugins.SmartSEO.Models
{
    public class SmartSEOSettingsModel
    {
        public SmartSEOSettingsModel()
        { }

        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SmartSEOSettings.EnableSmartSEO")]
        public bool EnableSmartSEO { get; set; }

        /// <summary>
        /// SEOTemplateService.SetMetaData reads a same-named flag on SmartSEOSettings, not on this
        /// model, to keep non-empty default meta data.
        /// </summary>
        [NopResourceDisplayName("ObneRia.NopSmartSEO.Admin.SmartSEOSettings.DontOverrideDefaultMetaData")]
        public bool DontOverrideDefaultMetaData { get; set; }
    }
}
