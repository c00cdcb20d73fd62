/*
 * Copies the contact, location and custom attribute fields of one address onto another, in place.
 * Destination properties not listed here, such as its Id, are left unchanged.
 */
using Nop.Core.Domain.Common;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Extensions
{
    public static class AddressExtensions
    {
        /// <summary>
        /// Both arguments must be non-null, or the first property access throws a
        /// NullReferenceException.
        /// </summary>
        public static void CopyTo(this Address source, Address destination)
        {
            destination.FirstName = source.FirstName;
            destination.LastName = source.LastName;
            destination.Email = source.Email;
            destination.Company = source.Company;
            destination.CountryId = source.CountryId;
            destination.StateProvinceId = source.StateProvinceId;
            destination.City = source.City;
            destination.County = source.County;
            destination.Address1 = source.Address1;
            destination.Address2 = source.Address2;
            destination.ZipPostalCode = source.ZipPostalCode;
            destination.PhoneNumber = source.PhoneNumber;
            destination.FaxNumber = source.FaxNumber;
            // The same attribute XML string is assigned, so both addresses carry identical custom
            // attributes.
            destination.CustomAttributes = source.CustomAttributes;
        }
    }
}
