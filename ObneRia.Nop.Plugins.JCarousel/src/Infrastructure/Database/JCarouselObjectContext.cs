/*
 * Entity Framework context for the carousel plugin: it applies JCarouselMap in
 * AddEntityFrameworkMappings, exposes Carousel rows through a DbSet, and lists SS_JC_JCarousel as
 * the table to drop.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Nop.Core;
using Nop.Data;
using ObneRia.Nop.Framework.Data;
using ObneRia.Nop.Plugins.JCarousel.Domain;

namespace ObneRia.Nop.Plugins.JCarousel.Infrastructure.Database
{
    public class JCarouselObjectContext : BasenorveRiaObjectContext
    {
        public JCarouselObjectContext(DbContextOptions<JCarouselObjectContext> options)
            : base(options)
        {
        }

        public override void AddEntityFrameworkMappings(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new JCarouselMap());
        }

        public DbSet<Carousel> Carousel { get; set; }

        /// <summary>
        /// The name here must match the one JCarouselMap passes to ToTable, since both refer to the
        /// same carousel table.
        /// </summary>
        protected override List<string> GetTablesToDrop()
        {
            return new List<string>()
            {
                "SS_JC_JCarousel"
            };
        }
    }
}
