/*
 * Declares per-language settings: a typed read with a default and an optional fallback to the
 * shared value, and a typed write.
 */
using System.Threading.Tasks;
using Nop.Core.Domain.Localization;

namespace ObneRia.Nop.Services.Configuration
{
    public interface ILocalizedSettingService
    {
        Task<T> GetSettingByKeyAsync<T>(
            string key,
            Language language,
            T defaultValue = default(T),
            bool loadSharedValueIfNotFound = false);

        Task SetSettingAsync<T>(
            string key, 
            T value, 
            Language language);
    }
}
