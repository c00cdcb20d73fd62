// Stand-in for the host platform: the synchronous settings calls a settings migration makes.
using System;
using System.Linq.Expressions;
using Nop.Core.Configuration;

namespace Nop.Services.Configuration
{
    public static class SynchronousSettingServiceExtensions
    {
        public static T LoadSetting<T>(this ISettingService settingService, int storeId = 0) where T : ISettings, new() =>
            (T)settingService.LoadSetting(typeof(T), storeId);

        public static void SaveSetting<T, TPropType>(this ISettingService settingService, T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0, bool clearCache = true)
            where T : ISettings, new() =>
            settingService.SaveSettingAsync(settings, keySelector, storeId, clearCache).GetAwaiter().GetResult();
    }
}
