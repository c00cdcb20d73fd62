/*
 * Entity Framework context for the plugin's two tables. It registers the carousel and widget
 * mappings when the model is built, exposes both entity sets, and tells the shared base context
 * which tables to drop and to skip automatic database initialization.
 */
namespace ObneRia.Nop.Plugins.JCarousel.Data
{
    #region Usings

    using ObneRia.Nop.Framework.Data;
    using ObneRia.Nop.Plugins.JCarousel.Domain;
    using System.Collections.Generic;
    using System.Data.Entity;

    #endregion Usings

    public class JCarouselObjectContext : BasenorveRiaObjectContext
    {
        #region Constructors

        public JCarouselObjectContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Both mappings must be added here, or the carousel and widget types have no table
        /// configuration in this context.
        /// </summary>
        protected override void AddEntityFrameworkMappings(DbModelBuilder modelBuilder)
        {
            modelBuilder.Configurations.Add(new JCarouselMap());
            modelBuilder.Configurations.Add(new CarouselWidgetMap());
        }

        #endregion Methods
        public DbSet<Carousel> Carousel { get; set; }
        public DbSet<CarouselWidget> CarouselWidgets { get; set; }

        protected override List<string> GetTablesToDrop()
        {
            // Widget table comes first because its rows hold a foreign key to JCarousel; dropping
            // JCarousel first would hit that constraint.
            return new List<string>()
            {
                "JCarouselWidget", "JCarousel"
            };
        }

        protected override void SetDatabaseInitializerToNull()
        {
            // Passing null stops Entity Framework from creating or changing the schema on its own
            // for this context.
            Database.SetInitializer<JCarouselObjectContext>(null);
        }
    }
}
