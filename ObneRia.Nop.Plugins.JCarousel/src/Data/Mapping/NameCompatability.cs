/*
 * Maps the Carousel entity to the table name "SS_JC_JCarousel", which must match the name
 * SchemaMigration creates and drops. No column names are remapped, and each property read builds a
 * fresh dictionary.
 */
using System;
using System.Collections.Generic;

using Nop.Data.Mapping;

using ObneRia.Nop.Mappings.Domain;
using ObneRia.Nop.Plugins.JCarousel.Domain;

namespace ObneRia.Nop.Plugins.JCarousel.Data.Mapping
{
    public class NameCompatability : INameCompatibility
    {
        public Dictionary<Type, string> TableNames => new()
        {
            {typeof(Carousel), "SS_JC_JCarousel"}
        };

        public Dictionary<(Type, string), string> ColumnName => new();
    }
}
