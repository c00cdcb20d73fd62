using Nop.Web.Framework;
using Nop.Web.Framework.Localization;
using Nop.Web.Framework.Mvc;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Web.Mvc;

namespace ObneRia.Nop.Plugins.SmartSEO.Models
{
    /// <summary>
    /// Combined admin page model holding the plugin settings and the template being edited.
    /// </summary>
    public class SmartSEOModel : BaseNopEntityModel, ILocalizedModel<SEOTemplateLocalizedModel>
    {
        private IList<SEOTemplateLocalizedModel> locales;

        public SmartSEOModel()
        { }

        public SmartSEOSettingsModel SmartSEOSettingsModel { get; set; }

        public SEOTemplateModel SEOTemplateModel { get; set; }

        /// <summary>
        /// Reads go through SEOTemplateModel, so it must be set before Locales is read or a
        /// NullReferenceException follows.
        /// </summary>
        public IList<SEOTemplateLocalizedModel> Locales
        {
            get
            {
                return this.SEOTemplateModel.Locales;
            }
            set
            {
                this.locales = value;
            }
        }
    }
}
