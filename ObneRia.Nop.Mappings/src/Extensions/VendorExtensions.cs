using System.Collections.Generic;
using System.Linq;
using Nop.Core.Domain.Vendors;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Vendors;

namespace ObneRia.Nop.Mappings.Extensions
{
    public static class VendorExtensions
    {
        /// <summary>
        /// Returns the vendors ordered as in vendorIds. Null or empty input returns an empty list
        /// before any query.
        /// </summary>
        public static IList<Vendor> GetVendorsByIds(this IVendorService vendorService, int[] vendorIds)
        {
            // Avoid fetching all available vendors by performing a simple short-circuit.
            if (vendorIds == null || vendorIds.Length == 0)
                return new List<Vendor>();

            // Load the requested vendors from the database in a single statement.
            var vendorsQuery = EngineContext.Current.Resolve<IRepository<Vendor>>().Table;
            var allVendors = vendorsQuery.Where(vendor => vendorIds.Contains(vendor.Id)).ToList();

            // The database is likely to have shuffled the order, so sort the results yourself.
            var sortedVendors = new List<Vendor>();
            // A missing vendor id is dropped. A duplicated id yields the vendor twice, e.g. [4, 4]
            // gives two entries.
            foreach (var vendorId in vendorIds)
            {
                var vendor = allVendors.Find(x => x.Id == vendorId);
                if (vendor != null)
                    sortedVendors.Add(vendor);
            }

            return sortedVendors;
        }
    }
}
