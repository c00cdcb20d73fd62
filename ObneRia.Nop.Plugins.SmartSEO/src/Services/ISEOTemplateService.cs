/*
 * Declares storage operations for SEO templates, a lookup of the first global active template, and
 * a method that takes the default and the SmartSEO metadata and returns one string.
 */
using System.Collections.Generic;

using ObneRia.Nop.Plugins.SmartSEO.Domain;

namespace ObneRia.Nop.Plugins.SmartSEO.Services
{
    public interface ISEOTemplateService
    {
        SEOTemplate GetSEOTemplateById(int seoTemplateId);
        IList<SEOTemplate> GetAllSEOTempaltes();
        void InsertSEOTemplate(SEOTemplate seoTemplate);
        void DeleteSEOTemplate(SEOTemplate seoTemplate);
        void UpdateSEOTemplate(SEOTemplate seoTemplate);
        SEOTemplate GetFirstGlobalActiveSEOTemplate();
        string SetMetaData(string defaultMetaData, string smartSEOMetaData);
    }
}
