/*
 * Object context whose model gets its mappings from every BasenorveRiaObjectContext resolved from
 * the engine container, and which names no tables to drop.
 */
using Microsoft.EntityFrameworkCore;
using Nop.Core.Infrastructure;
using System.Collections.Generic;

namespace ObneRia.Nop.Framework.Data
{
	public class _norveRiaObjectContext : BasenorveRiaObjectContext
    {
		public _norveRiaObjectContext(DbContextOptions<_norveRiaObjectContext> options)
            : base(options)
        {
        }
        
        public override void AddEntityFrameworkMappings(ModelBuilder modelBuilder)
        {
            // Each resolved context adds its mappings to the same ModelBuilder, in the order the
            // container returns them.
            var providers = EngineContext.Current.Resolve<IEnumerable<BasenorveRiaObjectContext>>();

			foreach (var provider in providers)
			{
				provider.AddEntityFrameworkMappings(modelBuilder);
			}
        }

		/// <summary>
		/// The list is empty.
		/// </summary>
		protected override List<string> GetTablesToDrop()
        {
            return new List<string>();
        }
    }
}
