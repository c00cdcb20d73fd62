// Stand-in for the host platform: what a plugin's admin settings page uses beyond the controller
// bases: field labels from resources, validator messages from resources, and the activity log.
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core;
using Nop.Core.Domain.Logging;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Localization;

namespace Nop.Web.Framework.Mvc.ModelBinding
{
    /// <summary>A field's display name: the value of the resource of the working language.</summary>
    public sealed class NopResourceDisplayNameAttribute : DisplayNameAttribute
    {
        public NopResourceDisplayNameAttribute(string resourceKey) => ResourceKey = resourceKey;

        public string ResourceKey { get; }

        public override string DisplayName => EngineContext.Current.Resolve<ILocalizationService>().GetResourceAsync(ResourceKey).Result;
    }
}

namespace Nop.Web.Framework.Validators
{
    public static class ValidatorExtensions
    {
        /// <summary>The rule's message is the awaited text.</summary>
        public static IRuleBuilderOptions<T, TProperty> WithMessageAwait<T, TProperty>(this IRuleBuilderOptions<T, TProperty> rule, Task<string> message) =>
            rule.WithMessage(_ => message.Result);
    }
}

namespace Nop.Core.Domain.Logging
{
    public class ActivityLog : BaseEntity
    {
        public string SystemKeyword { get; set; }
        public string Comment { get; set; }
        public string EntityName { get; set; }
        public int? EntityId { get; set; }
        public int CustomerId { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }
}

namespace Nop.Services.Logging
{
    public interface ICustomerActivityService
    {
        Task<ActivityLog> InsertActivityAsync(string systemKeyword, string comment, BaseEntity entity = null);
    }

    /// <summary>Logs an activity of the current customer.</summary>
    public class CustomerActivityService : ICustomerActivityService
    {
        private readonly IRepository<ActivityLog> _activityLogRepository;
        private readonly IWorkContext _workContext;

        public CustomerActivityService(IRepository<ActivityLog> activityLogRepository, IWorkContext workContext)
        {
            _activityLogRepository = activityLogRepository;
            _workContext = workContext;
        }

        /// <summary>
        /// Every call inserts a row in this stub; nopCommerce first looks up the activity type by
        /// its keyword and logs nothing, returning null, when that type is missing or disabled.
        /// </summary>
        public async Task<ActivityLog> InsertActivityAsync(string systemKeyword, string comment, BaseEntity entity = null)
        {
            var activity = new ActivityLog
            {
                SystemKeyword = systemKeyword,
                Comment = comment,
                EntityName = entity?.GetType().Name,
                EntityId = entity?.Id,
                CustomerId = (await _workContext.GetCurrentCustomerAsync()).Id,
                CreatedOnUtc = DateTime.UtcNow
            };
            await _activityLogRepository.InsertAsync(activity);
            return activity;
        }
    }

    public static class ActivityLogServiceCollectionExtensions
    {
        public static IServiceCollection AddNopHostActivityLog(this IServiceCollection services) =>
            services.AddScoped<ICustomerActivityService, CustomerActivityService>();
    }
}
