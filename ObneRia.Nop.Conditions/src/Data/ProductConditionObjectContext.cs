/*
 * Holds the EF Core context for the condition tables. It applies the six entity maps to the model,
 * exposes one DbSet per entity for queries, and lists the tables to drop. The list puts each table
 * that references another ahead of the table it references.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Framework.Data;

namespace ObneRia.Nop.Conditions.Data
{
    public class ProductConditionObjectContext : BasenorveRiaObjectContext
    {
        public ProductConditionObjectContext(DbContextOptions<ProductConditionObjectContext> options)
            : base(options)
        {
        }

        /// <summary>
        /// Each map sets its own table name and key, and most also set a foreign key with cascade
        /// delete. Leaving a map out here keeps that entity's table and relationships out of the
        /// model.
        /// </summary>
        public override void AddEntityFrameworkMappings(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new ConditionMap());
            modelBuilder.ApplyConfiguration(new ConditionGroupMap());
            modelBuilder.ApplyConfiguration(new ConditionStatementMap());
            modelBuilder.ApplyConfiguration(new EntityConditionMap());
            modelBuilder.ApplyConfiguration(new ProductOverrideMap());
            modelBuilder.ApplyConfiguration(new CustomerOverrideMap());
        }

        public DbSet<Condition> Condition { get; set; }
        public DbSet<ConditionGroup> ConditionGroup { get; set; }
        public DbSet<ConditionStatement> ConditionStatement { get; set; }
        public DbSet<EntityCondition> EntityCondition { get; set; }
        public DbSet<ProductOverride> ProductOverrides { get; set; }
        public DbSet<CustomerOverride> CustomerOverrides { get; set; }

        /// <summary>
        /// Dropped in this order, statements go before their groups, and groups and both override
        /// tables go before SS_C_Condition, so no foreign key blocks a drop. SS_C_EntityCondition
        /// has no foreign key here, so its place in the list does not matter.
        /// </summary>
        protected override List<string> GetTablesToDrop()
        {
            return new List<string>
            {
                "SS_C_ConditionStatement",
                "SS_C_ConditionGroup",
                "SS_C_ProductOverride",
                "SS_C_CustomerOverride",
                "SS_C_Condition",
                "SS_C_EntityCondition"
            };
        }
    }
}
