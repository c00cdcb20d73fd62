/*
 * Maps the Schedule entity to the table name "SS_S_Schedule" and renames no columns. Each read of
 * either property builds a new dictionary.
 */
using System;
using System.Collections.Generic;
using Nop.Data.Mapping;
using ObneRia.Nop.Scheduling.Domain;

namespace ObneRia.Nop.Scheduling.Data.Mapping
{
    public class NameCompatability : INameCompatibility
    {
        public Dictionary<Type, string> TableNames => new Dictionary<Type, string>
        {
            { typeof(Schedule), "SS_S_Schedule" }
        };

        public Dictionary<(Type, string), string> ColumnName => new Dictionary<(Type, string), string>();
    }
}
