// Stand-in for the older host platform: base entity, type conversion, paths, the work context
// contract and the settings marker.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;

namespace Nop.Core
{
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }

    public interface IWorkContext
    {
        Customer CurrentCustomer { get; }
        Language WorkingLanguage { get; }
    }

    public static class CommonHelper
    {
        /// <summary>
        /// Converts a stored text to T (invariant culture); a list of strings is stored comma-separated.
        /// </summary>
        public static T To<T>(object value)
        {
            return (T)To(value, typeof(T));
        }

        public static object To(object value, Type destinationType)
        {
            if (value == null || destinationType.IsInstanceOfType(value))
                return value ?? (destinationType.IsValueType ? Activator.CreateInstance(destinationType) : null);
            if (destinationType == typeof(List<string>))
                return value.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
            var converter = TypeDescriptor.GetConverter(destinationType);
            return converter.ConvertFrom(null, CultureInfo.InvariantCulture, value.ToString());
        }

        public static string ToStorage(object value)
        {
            if (value is IEnumerable<string> list && !(value is string))
                return string.Join(",", list);
            return value == null ? string.Empty : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
        }

        /// <summary>
        /// The physical path of an application path such as "~/Plugins/X"; outside a web host the
        /// application's base directory stands for "~".
        /// </summary>
        public static string MapPath(string path)
        {
            if (HostingEnvironment.IsHosted)
                return HostingEnvironment.MapPath(path);
            var relative = path.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative);
        }
    }
}

namespace Nop.Core.Configuration
{
    public interface ISettings
    {
    }
}

// The paged list of a search, the request's helper and the settings of a type through the
// setting service.
namespace Nop.Core
{
    public interface IPagedList<T> : IList<T>
    {
        int PageIndex { get; }
        int PageSize { get; }
        int TotalCount { get; }
        int TotalPages { get; }
    }

    public class PagedList<T> : List<T>, IPagedList<T>
    {
        public PagedList(IEnumerable<T> source, int pageIndex, int pageSize)
        {
            var all = source.ToList();
            TotalCount = all.Count;
            PageIndex = pageIndex;
            PageSize = pageSize;
            TotalPages = pageSize > 0 && TotalCount > 0 ? (TotalCount - 1) / pageSize + 1 : 0;
            AddRange(all.Skip(pageIndex * pageSize).Take(pageSize));
        }

        public int PageIndex { get; private set; }
        public int PageSize { get; private set; }
        public int TotalCount { get; private set; }
        public int TotalPages { get; private set; }
    }

    public interface IWebHelper
    {
        string GetCurrentIpAddress();
    }

    public class WebHelper : IWebHelper
    {
        public string GetCurrentIpAddress()
        {
            var context = System.Web.HttpContext.Current;
            return context == null ? string.Empty : context.Request.UserHostAddress ?? string.Empty;
        }
    }
}

namespace Nop.Core.Configuration
{
    public interface IConfigurationProvider<TSettings> where TSettings : ISettings, new()
    {
        TSettings Settings { get; }
    }

    public class ConfigurationProvider<TSettings> : IConfigurationProvider<TSettings> where TSettings : ISettings, new()
    {
        private readonly Nop.Services.Configuration.ISettingService _settingService;

        public ConfigurationProvider(Nop.Services.Configuration.ISettingService settingService)
        {
            _settingService = settingService;
        }

        public TSettings Settings
        {
            get { return _settingService.LoadSetting<TSettings>(); }
        }
    }
}
