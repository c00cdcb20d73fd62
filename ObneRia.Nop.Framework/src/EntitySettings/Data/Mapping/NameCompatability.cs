/*
 * Maps the EntitySetting entity to the table SS_ES_EntitySetting and renames no columns; each
 * property read builds a new dictionary.
 */
using System;
using System.Collections.Generic;
using Nop.Data.Mapping;
using ObneRia.Nop.EntitySettings.Domain;

namespace ObneRia.Nop.EntitySettings.Data.Mapping
{
    public class NameCompatability : INameCompatibility
    {
        public Dictionary<Type, string> TableNames => new Dictionary<Type, string>
        {
            { typeof(EntitySetting), "SS_ES_EntitySetting" }
        };

        public Dictionary<(Type, string), string> ColumnName => new Dictionary<(Type, string), string>();
    }
}
