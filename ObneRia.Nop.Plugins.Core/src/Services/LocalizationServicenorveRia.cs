/*
 * Replaces the platform's XML import of locale string resources for one language.
 * LoadLocaleResourcesFromStream reads name/value pairs from the first Language element of the
 * stream and lowercases each name. ImportResourcesFromXml indexes the language's stored resources
 * by lowercased name. It then sorts each parsed pair into an update of an existing row or an
 * insert of a new one, writes both batches through the repository, and drops cached locale strings
 * by prefix so later lookups read the new values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Nop.Core;
using Nop.Core.Caching;
using Nop.Core.Domain.Localization;
using Nop.Data;
using Nop.Services.Caching;
using Nop.Services.Configuration;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Services.Logging;

namespace ObneRia.Nop.Plugins.Core.Services
{
    public class LocalizationServicenorveRia : LocalizationService
    {
        /// <summary>
        /// The same repository and cache manager go to the base constructor; they are held here for
        /// the batch update/insert and the cache purge in ImportResourcesFromXml.
        /// </summary>
        private readonly IRepository<LocaleStringResource> _lsrRepository;
        private readonly IStaticCacheManager _staticCacheManager;

        public LocalizationServicenorveRia(ICacheKeyService cacheKeyService,
            IEventPublisher eventPublisher,
            ILanguageService languageService,
            ILocalizedEntityService localizedEntityService,
            ILogger logger,
            IRepository<LocaleStringResource> lsrRepository,
            ISettingService settingService,
            IStaticCacheManager staticCacheManager,
            IWorkContext workContext,
            LocalizationSettings localizationSettings) : base(cacheKeyService,
            eventPublisher,
            languageService,
            localizedEntityService,
            logger,
            lsrRepository,
            settingService,
            staticCacheManager,
            workContext,
            localizationSettings)
        {
            _lsrRepository = lsrRepository;
            _staticCacheManager = staticCacheManager;
        }

        /// <summary>
        /// Returns a set of (lowercased name, value) pairs. A pair repeated exactly in the XML is
        /// stored once, but one name given two different values yields two entries.
        /// </summary>
        protected override HashSet<(string resourceName, string resourceValue)> LoadLocaleResourcesFromStream(StreamReader xmlStreamReader, string language)
        {
            var result = new HashSet<(string resourceName, string resourceValue)>();

            using (var xmlReader = XmlReader.Create(xmlStreamReader))
            {
                // Scans forward to a Language element; the break after its subtree ends the scan,
                // so any later Language elements are ignored.
                while (xmlReader.ReadToFollowing("Language"))
                {
                    if (xmlReader.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    using (var languageReader = xmlReader.ReadSubtree())
                    {
                        // Visits each LocaleResource inside the Language subtree; entries with no
                        // Name attribute or no Value element add nothing.
                        while (languageReader.ReadToFollowing("LocaleResource"))
                        {
                            if (xmlReader.NodeType != XmlNodeType.Element)
                            {
                                continue;
                            }

                            var resourceName = xmlReader.GetAttribute("Name");
                            if (resourceName == null)
                            {
                                continue;
                            }

                            // The nested subtree reader limits the search for Value to the current
                            // LocaleResource, so it cannot pick up the next resource's value.
                            using (var localeResourceReader = languageReader.ReadSubtree())
                            {
                                if (!localeResourceReader.ReadToFollowing("Value") || localeResourceReader.NodeType != XmlNodeType.Element)
                                {
                                    continue;
                                }

                                // ReadString takes the text content of Value; for example,
                                // Name="Admin.Title" with Value "Home" becomes ("admin.title",
                                // "Home").
                                result.Add((resourceName.ToLowerInvariant(), localeResourceReader.ReadString()));
                            }
                        }

                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Throws on a null language and returns early on an empty stream. When
        /// updateExistingResources is false, names already stored for the language keep their
        /// values and only new names are inserted.
        /// </summary>
        public override void ImportResourcesFromXml(Language language, StreamReader xmlStreamReader, bool updateExistingResources = true)
        {
            if (language == null)
            {
                throw new ArgumentNullException(nameof(language));
            }

            //stop if the stream is empty
            if (xmlStreamReader.EndOfStream)
            {
                return;
            }

            var existingResources = new Dictionary<string, LocaleStringResource>();
            // Rows are read in Id order, so if two stored names differ only in case, the row with
            // the higher Id ends up in the lookup.
            foreach (var existingResource in _lsrRepository.Table.Where(lsr => lsr.LanguageId == language.Id)
                .OrderBy(lsr => lsr.Id))
            {
                existingResources[existingResource.ResourceName.ToLowerInvariant()] = existingResource;
            }

            var resourcesToUpdate = new List<LocaleStringResource>();
            var resourcesToInsert = new Dictionary<string, LocaleStringResource>();

            // Both sides are compared by lowercased name, so a stored "Admin.Title" and an XML
            // "ADMIN.TITLE" count as the same resource.
            foreach (var (resourceName, resourceValue) in LoadLocaleResourcesFromStream(xmlStreamReader, language.Name))
            {
                if (existingResources.ContainsKey(resourceName))
                {
                    if (!updateExistingResources)
                    {
                        continue;
                    }

                    var lsResource = existingResources[resourceName];
                    lsResource.ResourceValue = resourceValue;
                    resourcesToUpdate.Add(lsResource);
                }
                else
                {
                    var lsResource = new LocaleStringResource
                    {
                        LanguageId = language.Id,
                        ResourceName = resourceName,
                        ResourceValue = resourceValue
                    };

                    // Keying by name means a name parsed with two values produces a single insert,
                    // holding whichever pair the set enumerated last.
                    resourcesToInsert[resourceName] = lsResource;
                }
            }

            // Updates are written before inserts; each call receives its whole collected batch,
            // which may be empty.
            _lsrRepository.Update(resourcesToUpdate);
            _lsrRepository.Insert(resourcesToInsert.Values);

            //clear cache
            _staticCacheManager.RemoveByPrefix(NopLocalizationDefaults.LocaleStringResourcesPrefixCacheKey);
        }
    }
}
