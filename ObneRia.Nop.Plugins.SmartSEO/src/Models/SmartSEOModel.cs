/*
 * Combines the settings model and the template model into one model, and exposes the template's
 * per-language entries through Locales.
 */
using Nop.Web.Framework;
using Nop.Web.Framework.Localization;
using Nop.Web.Framework.Mvc;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Web.Mvc;

namespace ObneRia.Nop.Plugins.SmartSEO.Models
{
    public class SmartSEOModel : BaseNopEntityModel, ILocalizedModel<SEOTemplateLocalizedModel>
    {
        /// <summary>
        /// Null until assigned, because the constructor does not create it; it is used only while
        /// SEOTemplateModel is null.
        /// </summary>
        private IList<SEOTemplateLocalizedModel> locales;

        public SmartSEOModel()
        { }

        public SmartSEOSettingsModel SmartSEOSettingsModel { get; set; }

        public SEOTemplateModel SEOTemplateModel { get; set; }

        /// <summary>
        /// The locales of SEOTemplateModel; kept here while there is none.
        /// </summary>
        public IList<SEOTemplateLocalizedModel> Locales
        {
            get
            {
                // A list set while SEOTemplateModel was null is no longer returned once
                // SEOTemplateModel is assigned; the getter then reads SEOTemplateModel.Locales.
                return this.SEOTemplateModel != null ? this.SEOTemplateModel.Locales : this.locales;
            }
            set
            {
                if (this.SEOTemplateModel != null) this.SEOTemplateModel.Locales = value; else this.locales = value;
            }
        }
    }
}
