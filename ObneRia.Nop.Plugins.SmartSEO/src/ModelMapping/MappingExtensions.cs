/*
 * Extension methods that convert between the SEO template and settings entities and their view
 * models through AutoMapper's static Mapper. They rely on the maps that DependancyRegister
 * creates.
 */
using ObneRia.Nop.Plugins.SmartSEO.Domain;
using ObneRia.Nop.Plugins.SmartSEO.Models;

namespace ObneRia.Nop.Plugins.SmartSEO.ModelMapping
{
    public static class MappingExtensions
    {
        #region SEO template

        public static SEOTemplateModel ToModel(this SEOTemplate seoTemplate)
        {
            return AutoMapper.Mapper.Map<SEOTemplate, SEOTemplateModel>(seoTemplate);
        }

        public static SEOTemplate ToEntity(this SEOTemplateModel seoTemplateModel)
        {
            return AutoMapper.Mapper.Map<SEOTemplateModel, SEOTemplate>(seoTemplateModel);
        }

        /// <summary>
        /// Writes the model's values into the given existing entity and returns that same instance,
        /// rather than creating a new one.
        /// </summary>
        public static SEOTemplate ToEntity(this SEOTemplateModel seoTemplateModel, SEOTemplate seoTemplate)
        {
            return AutoMapper.Mapper.Map(seoTemplateModel, seoTemplate);
        }

        #endregion

        #region Smart SEO settings

        public static SmartSEOSettingsModel ToModel(this SmartSEOSettings smartSEOSettings)
        {
            return AutoMapper.Mapper.Map<SmartSEOSettings, SmartSEOSettingsModel>(smartSEOSettings);
        }

        /// <summary>
        /// Creates a new settings object from the model on each call; the controller passes the
        /// result to SaveSetting.
        /// </summary>
        public static SmartSEOSettings ToEntity(this SmartSEOSettingsModel smartSEOSettingsModel)
        {
            return AutoMapper.Mapper.Map<SmartSEOSettingsModel, SmartSEOSettings>(smartSEOSettingsModel);
        }

        #endregion
    }
}
