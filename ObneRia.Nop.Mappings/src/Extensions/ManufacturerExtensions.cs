using System.Collections.Generic;
using System.Linq;
using Nop.Core.Domain.Catalog;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Catalog;

namespace ObneRia.Nop.Mappings.Extensions
{
    public static class ManufacturerExtensions
    {
        /// <summary>
        /// Returns the manufacturers in the same order as manufacturerIds. Null or empty input
        /// returns an empty list without a query.
        /// </summary>
        public static IList<Manufacturer> GetManufacturersByIds(this IManufacturerService manufacturerService, int[] manufacturerIds)
        {
            // Avoid fetching all available manufacturers by performing a simple short-circuit.
            if (manufacturerIds == null || manufacturerIds.Length == 0)
                return new List<Manufacturer>();

            // Load the requested manufacturers from the database in a single statement.
            var manufacturersQuery = EngineContext.Current.Resolve<IRepository<Manufacturer>>().Table;
            // The query runs once and is materialized with ToList, so the matching below works on
            // memory, not the database.
            var allManufacturers = manufacturersQuery.Where(manufacturer => manufacturerIds.Contains(manufacturer.Id)).ToList();

            // The database is likely to have shuffled the order, so sort the results yourself.
            var sortedManufacturers = new List<Manufacturer>();
            // Unknown ids add nothing. Duplicates repeat: ids [3, 8, 3] give three entries when 3
            // and 8 exist.
            foreach (var manufacturerId in manufacturerIds)
            {
                var manufacturer = allManufacturers.Find(x => x.Id == manufacturerId);
                if (manufacturer != null)
                    sortedManufacturers.Add(manufacturer);
            }

            return sortedManufacturers;
        }
    }
}
