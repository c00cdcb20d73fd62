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

    public partial interface IWorkContext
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
