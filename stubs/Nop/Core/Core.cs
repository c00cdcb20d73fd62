// Stand-in for the host platform: the Nop.Core base types this repository's code calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Stores;

namespace Nop.Core
{
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }

    public static class CommonHelper
    {
        static CommonHelper()
        {
            TypeDescriptor.AddAttributes(typeof(List<string>), new TypeConverterAttribute(typeof(GenericListTypeConverter<string>)));
            TypeDescriptor.AddAttributes(typeof(List<int>), new TypeConverterAttribute(typeof(GenericListTypeConverter<int>)));
        }

        public static T To<T>(object value) => (T)To(value, typeof(T));

        public static object To(object value, Type destinationType)
        {
            if (value == null)
                return null;
            var sourceType = value.GetType();
            if (destinationType.IsAssignableFrom(sourceType))
                return value;
            var destinationConverter = TypeDescriptor.GetConverter(destinationType);
            if (destinationConverter.CanConvertFrom(sourceType))
                return destinationConverter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
            var sourceConverter = TypeDescriptor.GetConverter(sourceType);
            if (sourceConverter.CanConvertTo(destinationType))
                return sourceConverter.ConvertTo(null, CultureInfo.InvariantCulture, value, destinationType);
            if (destinationType.IsEnum && value is int intValue)
                return Enum.ToObject(destinationType, intValue);
            return Convert.ChangeType(value, destinationType, CultureInfo.InvariantCulture);
        }

        public static string ConvertToString(object value) =>
            value == null ? null : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
    }

    /// <summary>Comma-separated list converter for settings of list type.</summary>
    public class GenericListTypeConverter<T> : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            ((string)value ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(x.Trim())).ToList();

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            value is IEnumerable<T> list ? string.Join(",", list.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture))) : string.Empty;
    }

    public interface IPagedList<T> : IList<T>
    {
        int PageIndex { get; }
        int PageSize { get; }
        int TotalCount { get; }
        int TotalPages { get; }
        bool HasPreviousPage { get; }
        bool HasNextPage { get; }
    }

    public class PagedList<T> : List<T>, IPagedList<T>
    {
        public PagedList(IList<T> source, int pageIndex, int pageSize, int? totalCount = null)
        {
            pageSize = Math.Max(pageSize, 1);
            TotalCount = totalCount ?? source.Count;
            TotalPages = TotalCount / pageSize + (TotalCount % pageSize > 0 ? 1 : 0);
            PageSize = pageSize;
            PageIndex = pageIndex;
            AddRange(totalCount != null ? source : source.Skip(pageIndex * pageSize).Take(pageSize));
        }

        public int PageIndex { get; }
        public int PageSize { get; }
        public int TotalCount { get; }
        public int TotalPages { get; }
        public bool HasPreviousPage => PageIndex > 0;
        public bool HasNextPage => PageIndex + 1 < TotalPages;
    }

    public partial interface IWorkContext
    {
        /// <summary>
        /// Only these three members are declared here, while nopCommerce's IWorkContext also has
        /// setters for the current customer, language and currency and a getter for the current
        /// vendor, among others.
        /// </summary>
        Task<Customer> GetCurrentCustomerAsync();
        Task<Currency> GetWorkingCurrencyAsync();
        Task<Language> GetWorkingLanguageAsync();
    }

    public interface IStoreContext
    {
        Task<Store> GetCurrentStoreAsync();
        Store GetCurrentStore();
        Task<int> GetActiveStoreScopeConfigurationAsync();
    }

    public partial interface IWebHelper
    {
        bool IsCurrentConnectionSecured();
        string GetStoreLocation(bool? useSsl = null);
        string GetThisPageUrl(bool includeQueryString, bool? useSsl = null, bool lowercaseUrl = false);
        string GetUrlReferrer();
    }
}

namespace Nop.Core.Configuration
{
    public interface ISettings
    {
    }

    /// <summary>
    /// Empty in this stub, unlike nopCommerce's AppSettings, which holds the configuration sections
    /// read at start-up and hands them out through Get&lt;T&gt;.
    /// </summary>
    public class AppSettings
    {
    }
}
