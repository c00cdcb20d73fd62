using System.Data.Entity.ModelConfiguration;
using ObneRia.Nop.Plugins.SmartSEO.Domain;

namespace ObneRia.Nop.Plugins.SmartSEO.EFMapping
{
    /// <summary>
    /// Maps SEOTemplate to the "SEOTemplate" table, with Id as its primary key.
    /// </summary>
    public class SEOTemplateMap : EntityTypeConfiguration<SEOTemplate>
    {
        public SEOTemplateMap()
        {
            this.ToTable("SEOTemplate");
            this.HasKey(seoTemplateEntity => seoTemplateEntity.Id);
        }
    }
}
