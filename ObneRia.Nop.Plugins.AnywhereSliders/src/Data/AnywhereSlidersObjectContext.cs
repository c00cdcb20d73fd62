/*
 * Defines the Entity Framework context for the plugin's slider tables. It registers a mapping for
 * each entity, exposes a DbSet for each, lists the tables the base context drops and turns off the
 * default database initializer. The connection string, or its name, is passed straight through to
 * the base context.
 */
using System.Collections.Generic;
using System.Data.Entity;
using ObneRia.Nop.Framework.Data;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Settings;
using ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders;
using ObneRia.Nop.Plugins.AnywhereSliders.Mappings.Settings;
using ObneRia.Nop.Plugins.AnywhereSliders.Mappings.Sliders;
using Slider = ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders.Slider;
using SliderImageMap = ObneRia.Nop.Plugins.AnywhereSliders.Mappings.Sliders.SliderImageMap;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Data
{
    public class AnywhereSlidersObjectContext : BasenorveRiaObjectContext
    {
        public AnywhereSlidersObjectContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }
        /// <summary>
        /// Every entity with a DbSet below needs its map registered here. Without a registered map,
        /// an entity would be mapped by Entity Framework convention rather than by the plugin's own
        /// configuration.
        /// </summary>
        protected override void AddEntityFrameworkMappings(DbModelBuilder modelBuilder)
        {
            // Sliders mappings
            modelBuilder.Configurations.Add(new SliderMap());
            modelBuilder.Configurations.Add(new SliderImageMap());
            modelBuilder.Configurations.Add(new SliderWidgetZoneMap());
            modelBuilder.Configurations.Add(new SliderCategoryMap());

            // Settings Mappings
            modelBuilder.Configurations.Add(new CarouselSettingsMap());
            modelBuilder.Configurations.Add(new Carousel3DSettingsMap());
            modelBuilder.Configurations.Add(new NivoSettingsMap());
        }

        /// <summary>
        /// Slider Image collection
        /// </summary>
        public DbSet<SliderImage> SliderImages { get; set; }

        /// <summary>
        /// Slider collection
        /// </summary>
        public DbSet<Slider> Sliders { get; set; }

        /// <summary>
        /// Slider Widget collection
        /// </summary>
        public DbSet<SliderWidget> SliderWidgets { get; set; }

        /// <summary>
        /// Slider Category collection
        /// </summary>
        public DbSet<SliderCategory> SliderCategories { get; set; }

        /// <summary>
        /// CarouselSettings collection
        /// </summary>
        public DbSet<CarouselSettings> CarouselSettings { get; set; }

        /// <summary>
        /// Carousel3DSettings collection
        /// </summary>
        public DbSet<Carousel3DSettings> Carousel3DSettings { get; set; }

        /// <summary>
        /// NivoSettings collection
        /// </summary>
        public DbSet<NivoSettings> NivoSettings { get; set; }

        /// <summary>
        /// The table names are literals and are not read from the maps. Renaming a table in a map
        /// class therefore means changing its entry here as well; all seven entity tables are
        /// listed.
        /// </summary>
        protected override List<string> GetTablesToDrop()
        {
            var tablesToDrop = new List<string>();

            tablesToDrop.Add("Nop_norveRia_AnywhereSliders_SliderImage");
            tablesToDrop.Add("Nop_norveRia_AnywhereSliders_Slider");
            tablesToDrop.Add("Nop_norveRia_AnywhereSliders_SliderWidget");
            tablesToDrop.Add("Nop_norveRia_AnywhereSliders_SliderCategory");
            tablesToDrop.Add("Nop_norveRia_AnywhereSliders_CarouselSettings");
            tablesToDrop.Add("Nop_norveRia_AnywhereSliders_Carousel3DSettings");
            tablesToDrop.Add("Nop_norveRia_AnywhereSliders_NivoSettings");

            return tablesToDrop;
        }

        protected override void SetDatabaseInitializerToNull()
        {
            // Passing null removes Entity Framework's default initializer, so this context never
            // creates or checks the schema by itself when it is first used.
            Database.SetInitializer<AnywhereSlidersObjectContext>(null);
        }
    }
}
