// Stand-in for the older host platform: settings (and their configuration provider), languages, localization, localized properties,
// search engine names, customers and their activity log, pictures over the in-memory repositories.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Data;
using Nop.Core.Domain.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Seo;
using Nop.Core.Infrastructure;
using Nop.Services.Events;

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        Setting GetSettingByName(string name);
        T GetSettingByKey<T>(string key, T defaultValue = default(T));
        /// <summary>
        /// clearCache: the stand-in keeps no settings cache.
        /// </summary>
        void SetSetting<T>(string key, T value, bool clearCache = true);
        IList<Setting> GetAllSettings();
        void DeleteSetting(Setting setting);
        T LoadSetting<T>() where T : ISettings, new();
        void SaveSetting<T>(T settings) where T : ISettings, new();
        Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default(T));
        Task SetSettingAsync<T>(string key, T value);
    }

    /// <summary>
    /// Settings are kept by lower-case name; a settings class's property is "class.property".
    /// </summary>
    public class SettingService : ISettingService
    {
        private readonly IRepository<Setting> _settingRepository;
        private readonly IEventPublisher _eventPublisher;

        public SettingService(IRepository<Setting> settingRepository, IEventPublisher eventPublisher)
        {
            _settingRepository = settingRepository;
            _eventPublisher = eventPublisher;
        }

        public Setting GetSettingByName(string name)
        {
            var key = (name ?? string.Empty).Trim().ToLowerInvariant();
            return _settingRepository.Table.FirstOrDefault(s => s.Name == key);
        }

        public T GetSettingByKey<T>(string key, T defaultValue = default(T))
        {
            var setting = GetSettingByName(key);
            return setting == null ? defaultValue : CommonHelper.To<T>(setting.Value);
        }

        public void SetSetting<T>(string key, T value, bool clearCache = true)
        {
            var text = CommonHelper.ToStorage(value);
            var setting = GetSettingByName(key);
            if (setting == null)
            {
                setting = new Setting { Name = key.Trim().ToLowerInvariant(), Value = text };
                _settingRepository.Insert(setting);
                _eventPublisher.EntityInserted(setting);
            }
            else
            {
                setting.Value = text;
                _settingRepository.Update(setting);
                _eventPublisher.EntityUpdated(setting);
            }
        }

        public IList<Setting> GetAllSettings()
        {
            return _settingRepository.Table.OrderBy(s => s.Name).ToList();
        }

        public void DeleteSetting(Setting setting)
        {
            _settingRepository.Delete(setting);
            _eventPublisher.EntityDeleted(setting);
        }

        public T LoadSetting<T>() where T : ISettings, new()
        {
            var settings = new T();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite))
            {
                var setting = GetSettingByName(typeof(T).Name + "." + property.Name);
                if (setting != null)
                    property.SetValue(settings, CommonHelper.To(setting.Value, property.PropertyType), null);
            }
            return settings;
        }

        public void SaveSetting<T>(T settings) where T : ISettings, new()
        {
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite))
                SetSetting(typeof(T).Name + "." + property.Name, property.GetValue(settings, null));
        }

        public Task<T> GetSettingByKeyAsync<T>(string key, T defaultValue = default(T))
        {
            return Task.FromResult(GetSettingByKey(key, defaultValue));
        }

        public Task SetSettingAsync<T>(string key, T value)
        {
            SetSetting(key, value);
            return Task.FromResult(0);
        }
    }
}

namespace Nop.Services.Configuration
{
    /// <summary>
    /// The settings class from the stored settings; saving stores each of its properties.
    /// </summary>
    public class ConfigurationProvider<TSettings> : IConfigurationProvider<TSettings> where TSettings : ISettings, new()
    {
        private readonly ISettingService _settingService;

        public ConfigurationProvider(ISettingService settingService)
        {
            _settingService = settingService;
            Settings = settingService.LoadSetting<TSettings>();
        }

        public TSettings Settings { get; private set; }

        public void SaveSettings(TSettings settings)
        {
            _settingService.SaveSetting(settings);
            Settings = settings;
        }
    }
}

namespace Nop.Services.Localization
{
    using Nop.Services.Configuration;

    public interface ILanguageService
    {
        Language GetLanguageById(int languageId);
        IList<Language> GetAllLanguages(bool showHidden = false);
    }

    public class LanguageService : ILanguageService
    {
        private readonly IRepository<Language> _languageRepository;

        public LanguageService(IRepository<Language> languageRepository)
        {
            _languageRepository = languageRepository;
        }

        public Language GetLanguageById(int languageId)
        {
            return languageId == 0 ? null : _languageRepository.GetById(languageId);
        }

        public IList<Language> GetAllLanguages(bool showHidden = false)
        {
            return _languageRepository.Table.Where(l => showHidden || l.Published).OrderBy(l => l.DisplayOrder).ToList();
        }
    }

    public interface ILocalizationService
    {
        /// <summary>
        /// The resource of the working language; the key itself when there is none.
        /// </summary>
        string GetResource(string resourceKey);
        LocaleStringResource GetLocaleStringResourceByName(string resourceName, int languageId);
        void InsertLocaleStringResource(LocaleStringResource resource);
        void DeleteLocaleStringResource(LocaleStringResource resource);
        IList<LocaleStringResource> GetAllResources(int languageId);
    }

    public class LocalizationService : ILocalizationService
    {
        private readonly IRepository<LocaleStringResource> _resourceRepository;
        private readonly IWorkContext _workContext;

        public LocalizationService(IRepository<LocaleStringResource> resourceRepository, IWorkContext workContext)
        {
            _resourceRepository = resourceRepository;
            _workContext = workContext;
        }

        public string GetResource(string resourceKey)
        {
            var language = _workContext.WorkingLanguage;
            // When no resource is found the key is returned without any logging, whereas the
            // platform's service also writes a warning to its log.
            var resource = language == null ? null : GetLocaleStringResourceByName(resourceKey, language.Id);
            return resource != null ? resource.ResourceValue : resourceKey;
        }

        public LocaleStringResource GetLocaleStringResourceByName(string resourceName, int languageId)
        {
            return _resourceRepository.Table.FirstOrDefault(r => r.LanguageId == languageId &&
                string.Equals(r.ResourceName, resourceName, StringComparison.OrdinalIgnoreCase));
        }

        public void InsertLocaleStringResource(LocaleStringResource resource)
        {
            _resourceRepository.Insert(resource);
        }

        public void DeleteLocaleStringResource(LocaleStringResource resource)
        {
            _resourceRepository.Delete(resource);
        }

        public IList<LocaleStringResource> GetAllResources(int languageId)
        {
            return _resourceRepository.Table.Where(r => r.LanguageId == languageId).OrderBy(r => r.ResourceName).ToList();
        }
    }

    public static class LocalizationExtensions
    {
        /// <summary>
        /// The entity's value in the language (a localized property); the entity's own value when
        /// there is none and returnDefaultValue is set, or when fewer than two languages are
        /// published and ensureTwoPublishedLanguages is set.
        /// </summary>
        public static string GetLocalized<T>(this T entity, Expression<Func<T, string>> keySelector, int languageId,
            bool returnDefaultValue = true, bool ensureTwoPublishedLanguages = true) where T : BaseEntity, ILocalizedEntity
        {
            var property = (PropertyInfo)((MemberExpression)keySelector.Body).Member;
            var defaultValue = returnDefaultValue ? keySelector.Compile()(entity) : string.Empty;
            if (ensureTwoPublishedLanguages && EngineContext.Current.Resolve<ILanguageService>().GetAllLanguages().Count < 2)
                return defaultValue;
            var entityName = typeof(T).Name;
            var localized = EngineContext.Current.Resolve<IRepository<LocalizedProperty>>().Table.FirstOrDefault(lp =>
                lp.EntityId == entity.Id && lp.LanguageId == languageId && lp.LocaleKeyGroup == entityName && lp.LocaleKey == property.Name);
            return localized != null && !string.IsNullOrEmpty(localized.LocaleValue) ? localized.LocaleValue : defaultValue;
        }

        /// <summary>
        /// The entity's value in the working language.
        /// </summary>
        public static string GetLocalized<T>(this T entity, Expression<Func<T, string>> keySelector) where T : BaseEntity, ILocalizedEntity
        {
            var language = EngineContext.Current.Resolve<IWorkContext>().WorkingLanguage;
            return entity.GetLocalized(keySelector, language == null ? 0 : language.Id);
        }
    }

    public interface ILocalizedEntityService
    {
        void SaveLocalizedValue<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId) where T : BaseEntity, ILocalizedEntity;
    }

    /// <summary>
    /// Keeps an entity's property value in a language as a localized property; an empty value
    /// removes it.
    /// </summary>
    public class LocalizedEntityService : ILocalizedEntityService
    {
        private readonly IRepository<LocalizedProperty> _localizedPropertyRepository;

        public LocalizedEntityService(IRepository<LocalizedProperty> localizedPropertyRepository)
        {
            _localizedPropertyRepository = localizedPropertyRepository;
        }

        public void SaveLocalizedValue<T>(T entity, Expression<Func<T, string>> keySelector, string localeValue, int languageId) where T : BaseEntity, ILocalizedEntity
        {
            var key = ((MemberExpression)keySelector.Body).Member.Name;
            var group = typeof(T).Name;
            var property = _localizedPropertyRepository.Table.FirstOrDefault(lp =>
                lp.EntityId == entity.Id && lp.LanguageId == languageId && lp.LocaleKeyGroup == group && lp.LocaleKey == key);
            if (property != null && string.IsNullOrWhiteSpace(localeValue))
            {
                _localizedPropertyRepository.Delete(property);
            }
            else if (property != null)
            {
                property.LocaleValue = localeValue;
                _localizedPropertyRepository.Update(property);
            }
            else if (!string.IsNullOrWhiteSpace(localeValue))
            {
                _localizedPropertyRepository.Insert(new LocalizedProperty { EntityId = entity.Id, LanguageId = languageId, LocaleKeyGroup = group, LocaleKey = key, LocaleValue = localeValue });
            }
        }
    }
}

namespace Nop.Services.Logging
{
    using Nop.Core.Domain.Logging;

    public interface ICustomerActivityService
    {
        ActivityLog InsertActivity(string systemKeyword, string comment, params object[] commentParams);
    }

    /// <summary>
    /// The current customer's activities, the comment formatted with its parameters.
    /// </summary>
    public class CustomerActivityService : ICustomerActivityService
    {
        private readonly IRepository<ActivityLog> _activityLogRepository;
        private readonly IWorkContext _workContext;

        public CustomerActivityService(IRepository<ActivityLog> activityLogRepository, IWorkContext workContext)
        {
            _activityLogRepository = activityLogRepository;
            _workContext = workContext;
        }

        public ActivityLog InsertActivity(string systemKeyword, string comment, params object[] commentParams)
        {
            // Any keyword is stored as given; the platform's service first looks up the activity
            // log type by keyword, and when that type is missing or disabled it inserts nothing
            // and returns null.
            var customer = _workContext.CurrentCustomer;
            var activity = new ActivityLog
            {
                SystemKeyword = systemKeyword,
                CustomerId = customer == null ? 0 : customer.Id,
                Comment = string.Format(comment ?? string.Empty, commentParams),
                CreatedOnUtc = DateTime.UtcNow
            };
            _activityLogRepository.Insert(activity);
            return activity;
        }
    }
}

namespace Nop.Services.Seo
{
    public interface IUrlRecordService
    {
        UrlRecord GetBySlug(string slug);
    }

    public class UrlRecordService : IUrlRecordService
    {
        private readonly IRepository<UrlRecord> _urlRecordRepository;

        public UrlRecordService(IRepository<UrlRecord> urlRecordRepository)
        {
            _urlRecordRepository = urlRecordRepository;
        }

        public UrlRecord GetBySlug(string slug)
        {
            // Inactive records never match here; the platform's GetBySlug returns a record with
            // that slug whether or not it is active.
            return _urlRecordRepository.Table.FirstOrDefault(u => u.IsActive && string.Equals(u.Slug, slug, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class SeoExtensions
    {
        /// <summary>
        /// The entity's active slug; its id when it has none.
        /// </summary>
        public static string GetSeName<T>(this T entity) where T : BaseEntity, ISlugSupported
        {
            // Only the slug for language 0 is looked up, and the id is returned when there is
            // none; the platform's extension tries the working language's slug first and returns
            // an empty string when no slug is found.
            var entityName = typeof(T).Name;
            var record = EngineContext.Current.Resolve<IRepository<UrlRecord>>().Table
                .FirstOrDefault(u => u.EntityId == entity.Id && u.EntityName == entityName && u.IsActive && u.LanguageId == 0);
            return record != null ? record.Slug : entity.Id.ToString();
        }

        /// <summary>
        /// A name made fit for a URL: lower case letters and digits, other runs of characters as "-".
        /// </summary>
        public static string GetSeName(string name)
        {
            var builder = new StringBuilder();
            // Any Unicode letter or digit is kept and underscores become "-", whereas the platform
            // by default keeps only ASCII letters, digits, "-" and "_".
            foreach (var c in (name ?? string.Empty).Trim().ToLowerInvariant())
            {
                if (char.IsLetterOrDigit(c))
                    builder.Append(c);
                else if (builder.Length > 0 && builder[builder.Length - 1] != '-')
                    builder.Append('-');
            }
            return builder.ToString().Trim('-');
        }
    }
}

namespace Nop.Services.Customers
{
    public interface ICustomerService
    {
        IList<Customer> GetAllCustomers();
    }

    public class CustomerService : ICustomerService
    {
        private readonly IRepository<Customer> _customerRepository;

        public CustomerService(IRepository<Customer> customerRepository)
        {
            _customerRepository = customerRepository;
        }

        public IList<Customer> GetAllCustomers()
        {
            return _customerRepository.Table.OrderBy(c => c.Id).ToList();
        }
    }
}

namespace Nop.Services.Media
{
    using Nop.Core.Domain.Media;

    public interface IPictureService
    {
        string GetPictureUrl(int pictureId, int targetSize = 0, bool showDefaultPicture = true);
        Picture GetPictureById(int pictureId);
        Picture InsertPicture(byte[] pictureBinary, string mimeType, string seoFilename, bool isNew);
    }

    /// <summary>
    /// Pictures kept in memory, served whole (at any size) by the host's picture action.
    /// </summary>
    public class PictureService : IPictureService
    {
        private readonly IRepository<Picture> _pictureRepository;

        public PictureService(IRepository<Picture> pictureRepository)
        {
            _pictureRepository = pictureRepository;
        }

        public string GetPictureUrl(int pictureId, int targetSize = 0, bool showDefaultPicture = true)
        {
            if (GetPictureById(pictureId) != null)
                return "/Picture/Show/" + pictureId;
            return showDefaultPicture ? "/Content/default-image.png" : string.Empty;
        }

        public Picture GetPictureById(int pictureId)
        {
            return pictureId == 0 ? null : _pictureRepository.GetById(pictureId);
        }

        public Picture InsertPicture(byte[] pictureBinary, string mimeType, string seoFilename, bool isNew)
        {
            // The bytes are stored exactly as passed, whereas the platform's service validates the
            // picture first and shrinks one larger than the configured maximum size.
            var picture = new Picture { PictureBinary = pictureBinary, MimeType = mimeType, SeoFilename = seoFilename, IsNew = isNew };
            _pictureRepository.Insert(picture);
            return picture;
        }
    }
}
