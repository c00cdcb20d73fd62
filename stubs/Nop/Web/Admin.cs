// Stand-in for the host platform: controller bases, notifications, grid request and result, the
// admin store model and the mapping of entities to admin models.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Routing;
using Nop.Core;
using Nop.Web.Framework.Models;

namespace Nop.Web.Framework.Controllers
{
    public abstract partial class BaseController
    {
        public const string NotificationListKey = "nop.notifications";

        /// <summary>Keeps a message for the next page the layout renders.</summary>
        protected virtual void SuccessNotification(string message, bool persistForTheNextRequest = true) => AddNotification("success", message);

        protected virtual void ErrorNotification(string message, bool persistForTheNextRequest = true) => AddNotification("error", message);

        /// <summary>
        /// Both notification methods ignore persistForTheNextRequest in this stub and always write
        /// to TempData; nopCommerce keeps the message in ViewData, for the current request only,
        /// when the flag is false.
        /// </summary>
        private void AddNotification(string type, string message)
        {
            var list = TempData[NotificationListKey] is string existing ? existing + "\n" : string.Empty;
            TempData[NotificationListKey] = list + type + ":" + message;
        }

        /// <summary>One locale model for every language of the store.</summary>
        protected virtual Task AddLocalesAsync<TLocalizedModelLocal>(Nop.Services.Localization.ILanguageService languageService, IList<TLocalizedModelLocal> locales)
            where TLocalizedModelLocal : ILocalizedLocaleModel, new() => AddLocalesAsync(languageService, locales, null);

        protected virtual async Task AddLocalesAsync<TLocalizedModelLocal>(Nop.Services.Localization.ILanguageService languageService, IList<TLocalizedModelLocal> locales,
            Func<TLocalizedModelLocal, int, Task> configure) where TLocalizedModelLocal : ILocalizedLocaleModel, new()
        {
            foreach (var language in await languageService.GetAllLanguagesAsync(true))
            {
                var locale = new TLocalizedModelLocal { LanguageId = language.Id };
                if (configure != null)
                    await configure(locale, locale.LanguageId);
                locales.Add(locale);
            }
        }

        protected virtual IActionResult AccessDeniedView() => RedirectToAction("AccessDenied", "Security", new { area = "Admin" });

        /// <summary>
        /// This stub sends a fixed English text, where nopCommerce sends the localized
        /// access-denied resource.
        /// </summary>
        protected Task<JsonResult> AccessDeniedDataTablesJson() => Task.FromResult(Json(new { error = "You do not have permission to perform the selected operation." }));

        public virtual void SaveSelectedTabName(string tabName = "", bool persistForTheNextRequest = true) =>
            TempData["nop.selected-tab-name"] = string.IsNullOrEmpty(tabName) ? Request.Form["selected-tab-name"].ToString() : tabName;
    }

    [Area("Admin")]
    public abstract class BaseAdminController : BaseController
    {
    }

    /// <summary>The action runs only when the form holds one of the named keys.</summary>
    public class FormValueRequiredAttribute : ActionMethodSelectorAttribute
    {
        private readonly string[] _submitButtonNames;

        public FormValueRequiredAttribute(params string[] submitButtonNames) => _submitButtonNames = submitButtonNames;

        public override bool IsValidForRequest(RouteContext routeContext, ActionDescriptor action)
        {
            var request = routeContext.HttpContext.Request;
            if (!request.HasFormContentType)
                return false;
            return _submitButtonNames.Any(name => request.Form.Keys.Any(k => k.Equals(name, StringComparison.InvariantCultureIgnoreCase)));
        }
    }
}

namespace Nop.Web.Framework.Mvc
{
    public class NullJsonResult : JsonResult
    {
        public NullJsonResult() : base(null)
        {
        }
    }
}

namespace Nop.Web.Framework.Kendoui
{
    public class DataSourceRequest
    {
        public int Page { get; set; } = 1;
        public int PageSize { get; set; } = 10;
    }

    public class DataSourceResult
    {
        public object ExtraData { get; set; }
        public System.Collections.IEnumerable Data { get; set; }
        public object Errors { get; set; }
        public int Total { get; set; }
    }
}

namespace Nop.Web.Areas.Admin.Models.Stores
{
    public partial record StoreModel : BaseNopEntityModel
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public int DisplayOrder { get; set; }
    }
}

namespace Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions
{
    /// <summary>Maps entities and admin models by property name (AutoMapper).</summary>
    public static class MappingExtensions
    {
        private static readonly ConcurrentDictionary<(Type, Type), IMapper> _mappers = new();

        private static IMapper GetMapper(Type source, Type destination) =>
            _mappers.GetOrAdd((source, destination), pair =>
                new MapperConfiguration(cfg => cfg.CreateMap(pair.Item1, pair.Item2)).CreateMapper());

        /// <summary>
        /// Null gives null in this stub, unlike nopCommerce, which throws ArgumentNullException.
        /// Maps are built by property name only, without nopCommerce's configured profiles.
        /// </summary>
        public static TModel ToModel<TModel>(this BaseEntity entity) where TModel : BaseNopEntityModel =>
            entity == null ? null : (TModel)GetMapper(entity.GetType(), typeof(TModel)).Map(entity, entity.GetType(), typeof(TModel));

        public static TEntity ToEntity<TEntity>(this BaseNopEntityModel model) where TEntity : BaseEntity =>
            model == null ? null : (TEntity)GetMapper(model.GetType(), typeof(TEntity)).Map(model, model.GetType(), typeof(TEntity));
    }
}
