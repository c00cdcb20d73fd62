// Stand-in for the host platform: languages, locale string resources and localized properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Localization;
using Nop.Data;

namespace Nop.Services.Localization
{
    public interface ILanguageService
    {
        Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0);
        IList<Language> GetAllLanguages(bool showHidden = false, int storeId = 0);
        Task<Language> GetLanguageByIdAsync(int languageId);
        Language GetLanguageById(int languageId);
    }

    public class LanguageService : ILanguageService
    {
        private readonly IRepository<Language> _languageRepository;

        public LanguageService(IRepository<Language> languageRepository) => _languageRepository = languageRepository;

        public Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0) => Task.FromResult(GetAllLanguages(showHidden, storeId));

        /// <summary>
        /// The storeId argument is ignored here, so every language is returned whatever its store
        /// mapping, unlike nopCommerce, which limits the list to the store when an id above 0 is
        /// given.
        /// </summary>
        public IList<Language> GetAllLanguages(bool showHidden = false, int storeId = 0) =>
            _languageRepository.Table.Where(l => showHidden || l.Published).OrderBy(l => l.DisplayOrder).ThenBy(l => l.Id).ToList();

        public Task<Language> GetLanguageByIdAsync(int languageId) => _languageRepository.GetByIdAsync(languageId);

        public Language GetLanguageById(int languageId) => _languageRepository.GetById(languageId);
    }

    public partial interface ILocalizationService
    {
        Task<string> GetResourceAsync(string resourceKey);
        Task<string> GetResourceAsync(string resourceKey, int languageId, bool logIfNotFound = true, string defaultValue = "", bool returnEmptyIfNotFound = false);
        Task<LocaleStringResource> GetLocaleStringResourceByNameAsync(string resourceName, int languageId, bool logIfNotFound = true);
        Task<IList<LocaleStringResource>> GetAllResourcesAsync(int languageId);
        Task InsertLocaleStringResourceAsync(LocaleStringResource resource);
        Task UpdateLocaleStringResourceAsync(LocaleStringResource resource);
        Task DeleteLocaleStringResourceAsync(LocaleStringResource resource);
        Task AddOrUpdateLocaleResourceAsync(string resourceName, string resourceValue, string languageCulture = null);
        Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null);
        Task DeleteLocaleResourceAsync(string resourceName);
        Task DeleteLocaleResourcesAsync(string resourceNamePrefix, int? languageId = null);
        Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where TEntity : BaseEntity, ILocalizedEntity;
        Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue, int? languageId = null) where TEnum : struct;
    }

    public interface ILocalizedEntityService
    {
        Task SaveLocalizedValueAsync<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId) where T : BaseEntity, ILocalizedEntity;
        Task<string> GetLocalizedValueAsync(int languageId, int entityId, string localeKeyGroup, string localeKey);
    }

    public partial class LocalizationService : ILocalizationService, ILocalizedEntityService
    {
        private readonly IRepository<LocaleStringResource> _resourceRepository;
        private readonly IRepository<LocalizedProperty> _localizedPropertyRepository;
        private readonly ILanguageService _languageService;
        private readonly IWorkContext _workContext;

        public LocalizationService(IRepository<LocaleStringResource> resourceRepository,
            IRepository<LocalizedProperty> localizedPropertyRepository,
            ILanguageService languageService,
            IWorkContext workContext)
        {
            _resourceRepository = resourceRepository;
            _localizedPropertyRepository = localizedPropertyRepository;
            _languageService = languageService;
            _workContext = workContext;
        }

        private async Task<int> GetWorkingLanguageIdAsync() => (await _workContext.GetWorkingLanguageAsync())?.Id ?? 0;

        public async Task<string> GetResourceAsync(string resourceKey) =>
            await GetResourceAsync(resourceKey, await GetWorkingLanguageIdAsync());

        /// <summary>
        /// The logIfNotFound flag is ignored: a missing resource is never logged in this stub,
        /// while nopCommerce logs a warning for it.
        /// </summary>
        public async Task<string> GetResourceAsync(string resourceKey, int languageId, bool logIfNotFound = true, string defaultValue = "", bool returnEmptyIfNotFound = false)
        {
            var resource = await GetLocaleStringResourceByNameAsync(resourceKey, languageId, logIfNotFound);
            if (resource != null)
                return resource.ResourceValue;
            if (!string.IsNullOrEmpty(defaultValue))
                return defaultValue;
            // With no resource and no default value, the caller gets the key itself, or an empty
            // string when asked for one.
            return returnEmptyIfNotFound ? string.Empty : resourceKey;
        }

        public Task<LocaleStringResource> GetLocaleStringResourceByNameAsync(string resourceName, int languageId, bool logIfNotFound = true)
        {
            var name = (resourceName ?? string.Empty).Trim().ToLowerInvariant();
            return Task.FromResult(_resourceRepository.Table.FirstOrDefault(r => r.LanguageId == languageId && r.ResourceName == name));
        }

        public Task<IList<LocaleStringResource>> GetAllResourcesAsync(int languageId) =>
            _resourceRepository.GetAllAsync(q => q.Where(r => r.LanguageId == languageId).OrderBy(r => r.ResourceName));

        public Task InsertLocaleStringResourceAsync(LocaleStringResource resource)
        {
            resource.ResourceName = resource.ResourceName.Trim().ToLowerInvariant();
            return _resourceRepository.InsertAsync(resource);
        }

        public Task UpdateLocaleStringResourceAsync(LocaleStringResource resource) => _resourceRepository.UpdateAsync(resource);
        public Task DeleteLocaleStringResourceAsync(LocaleStringResource resource) => _resourceRepository.DeleteAsync(resource);

        public async Task AddOrUpdateLocaleResourceAsync(string resourceName, string resourceValue, string languageCulture = null)
        {
            foreach (var language in await _languageService.GetAllLanguagesAsync(true))
            {
                if (!string.IsNullOrEmpty(languageCulture) && !languageCulture.Equals(language.LanguageCulture, StringComparison.OrdinalIgnoreCase))
                    continue;
                await SaveResourceAsync(resourceName, resourceValue, language.Id);
            }
        }

        public async Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null)
        {
            foreach (var language in await _languageService.GetAllLanguagesAsync(true))
            {
                if (languageId.HasValue && languageId.Value != language.Id)
                    continue;
                foreach (var pair in resources)
                    await SaveResourceAsync(pair.Key, pair.Value, language.Id);
            }
        }

        private async Task SaveResourceAsync(string resourceName, string resourceValue, int languageId)
        {
            var resource = await GetLocaleStringResourceByNameAsync(resourceName, languageId, false);
            if (resource == null)
                await InsertLocaleStringResourceAsync(new LocaleStringResource { LanguageId = languageId, ResourceName = resourceName, ResourceValue = resourceValue });
            else
            {
                resource.ResourceValue = resourceValue;
                await UpdateLocaleStringResourceAsync(resource);
            }
        }

        public async Task DeleteLocaleResourceAsync(string resourceName)
        {
            var name = resourceName.Trim().ToLowerInvariant();
            await _resourceRepository.DeleteAsync(r => r.ResourceName == name);
        }

        public async Task DeleteLocaleResourcesAsync(string resourceNamePrefix, int? languageId = null)
        {
            var prefix = resourceNamePrefix.Trim().ToLowerInvariant();
            await _resourceRepository.DeleteAsync(r => r.ResourceName.StartsWith(prefix) && (!languageId.HasValue || r.LanguageId == languageId.Value));
        }

        /// <summary>
        /// The ensureTwoPublishedLanguages flag is ignored, so a localized value is looked up even
        /// with one published language; nopCommerce returns only the default value unless at least
        /// two are published.
        /// </summary>
        public async Task<TPropType> GetLocalizedAsync<TEntity, TPropType>(TEntity entity, Expression<Func<TEntity, TPropType>> keySelector, int? languageId = null, bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where TEntity : BaseEntity, ILocalizedEntity
        {
            ArgumentNullException.ThrowIfNull(entity);
            var member = (keySelector.Body as MemberExpression)?.Member as PropertyInfo
                         ?? throw new ArgumentException("The key selector must name a property", nameof(keySelector));
            var langId = languageId ?? await GetWorkingLanguageIdAsync();
            var value = await GetLocalizedValueAsync(langId, entity.Id, typeof(TEntity).Name, member.Name);
            if (!string.IsNullOrEmpty(value))
                return CommonHelper.To<TPropType>(value);
            return returnDefaultValue ? keySelector.Compile()(entity) : default;
        }

        public async Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue, int? languageId = null) where TEnum : struct
        {
            var key = $"Enums.{typeof(TEnum)}.{enumValue}";
            var result = await GetResourceAsync(key, languageId ?? await GetWorkingLanguageIdAsync(), false, string.Empty, true);
            // With no resource, the stub returns the enum name as written, while nopCommerce turns
            // that name into separate words.
            return string.IsNullOrEmpty(result) ? enumValue.ToString() : result;
        }

        public async Task SaveLocalizedValueAsync<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId) where T : BaseEntity, ILocalizedEntity
        {
            var key = ((MemberExpression)keySelector.Body).Member.Name;
            var group = typeof(T).Name;
            var property = _localizedPropertyRepository.Table.FirstOrDefault(p => p.EntityId == entity.Id && p.LanguageId == languageId && p.LocaleKeyGroup == group && p.LocaleKey == key);
            if (property != null)
            {
                if (string.IsNullOrWhiteSpace(localeValue))
                    await _localizedPropertyRepository.DeleteAsync(property);
                else
                {
                    property.LocaleValue = localeValue;
                    await _localizedPropertyRepository.UpdateAsync(property);
                }
            }
            else if (!string.IsNullOrWhiteSpace(localeValue))
                await _localizedPropertyRepository.InsertAsync(new LocalizedProperty { EntityId = entity.Id, LanguageId = languageId, LocaleKeyGroup = group, LocaleKey = key, LocaleValue = localeValue });
        }

        public Task<string> GetLocalizedValueAsync(int languageId, int entityId, string localeKeyGroup, string localeKey) =>
            Task.FromResult(_localizedPropertyRepository.Table
                .Where(p => p.LanguageId == languageId && p.EntityId == entityId && p.LocaleKeyGroup == localeKeyGroup && p.LocaleKey == localeKey)
                .Select(p => p.LocaleValue).FirstOrDefault());
    }
}
