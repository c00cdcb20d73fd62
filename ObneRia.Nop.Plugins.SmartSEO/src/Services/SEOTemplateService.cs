/*
 * Reads and writes SEOTemplate rows through an injected repository. It also chooses between
 * default and generated meta data according to SmartSEOSettings. Lookups return null when nothing
 * matches, and insert, delete and update reject null before reaching the repository.
 */
using Nop.Core.Data;
using ObneRia.Nop.Plugins.SmartSEO.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObneRia.Nop.Plugins.SmartSEO.Services
{
    public class SEOTemplateService : ISEOTemplateService
    {
        #region Fields

        private readonly SmartSEOSettings smartSEOSettings;

        #endregion

        #region Properties

        private IRepository<SEOTemplate> seoTemplateRepository;

        private IRepository<SEOTemplate> SEOTemplateRepository
        {
            get
            {
                return this.seoTemplateRepository;
            }
            set
            {
                this.seoTemplateRepository = value;
            }
        }

        #endregion

        #region Constructor

        public SEOTemplateService(IRepository<SEOTemplate> seoTemplateRepository, SmartSEOSettings smartSEOSettings)
        {
            this.smartSEOSettings = smartSEOSettings;

            this.SEOTemplateRepository = seoTemplateRepository;
        }

        #endregion

        #region ISEOTemplateService members

        /// <summary>
        /// Id 0 returns null without querying the repository; any other id, including a negative
        /// one, is passed to GetById.
        /// </summary>
        public SEOTemplate GetSEOTemplateById(int seoTemplateId)
        {
            if (seoTemplateId == 0)
            {
                return null;
            }

            return this.SEOTemplateRepository.GetById(seoTemplateId);
        }

        /// <summary>
        /// Loads every row into memory; an empty table gives an empty list, not null.
        /// </summary>
        public IList<SEOTemplate> GetAllSEOTempaltes()
        {
            var query = from bt in this.SEOTemplateRepository.Table
                        select bt;

            return query.ToList();
        }

        /// <summary>
        /// No ordering is applied. When several templates are both Global and Active, the one
        /// returned depends on the database; when none match, the result is null.
        /// </summary>
        public SEOTemplate GetFirstGlobalActiveSEOTemplate()
        {
            var query = from bt in this.SEOTemplateRepository.Table
                        where bt.Global == true && bt.Active == true
                        select bt;

            return query.FirstOrDefault();
        }

        /// <summary>
        /// Keeps defaultMetaData only when DontOverrideDefaultMetaData is on and the default is
        /// non-empty. With the setting on, a default of "Shoes" gives "Shoes", while a default of
        /// "" or null gives smartSEOMetaData. With the setting off, the result is always
        /// smartSEOMetaData, even if that is null.
        /// </summary>
        public string SetMetaData(string defaultMetaData, string smartSEOMetaData)
        {
            if (this.smartSEOSettings.DontOverrideDefaultMetaData && !string.IsNullOrEmpty(defaultMetaData))
            {
                return defaultMetaData;
            }
            else
            {
                return smartSEOMetaData;
            }
        }

        public void InsertSEOTemplate(SEOTemplate seoTemplate)
        {
            // A null argument throws ArgumentNullException before the repository is touched; the
            // same check guards delete and update.
            if (seoTemplate == null)
            {
                throw new ArgumentNullException("seoTemplate");
            }

            this.SEOTemplateRepository.Insert(seoTemplate);
        }

        public void DeleteSEOTemplate(SEOTemplate seoTemplate)
        {
            if (seoTemplate == null)
            {
                throw new ArgumentNullException("seoTemplate");
            }

            this.SEOTemplateRepository.Delete(seoTemplate);
        }

        public void UpdateSEOTemplate(SEOTemplate seoTemplate)
        {
            if (seoTemplate == null)
            {
                throw new ArgumentNullException("seoTemplate");
            }

            this.SEOTemplateRepository.Update(seoTemplate);
        }

        #endregion
    }
}
