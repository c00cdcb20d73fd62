/*
 * Gives the plugin's six entity types fixed table names in place of the names the data layer would
 * derive from the types.
 */
using Nop.Data.Mapping;
using ObneRia.Nop.Conditions.Domain;
using System;
using System.Collections.Generic;

namespace ObneRia.Nop.Conditions.Data.Mapping
{
    public class NameCompatability : INameCompatibility
    {
        /// <summary>
        /// Expression-bodied, so each read builds a new dictionary.
        /// </summary>
        public Dictionary<Type, string> TableNames => new Dictionary<Type, string>
        {
            { typeof(Condition), "SS_C_Condition" },
            { typeof(ConditionGroup), "SS_C_ConditionGroup" },
            { typeof(ConditionStatement), "SS_C_ConditionStatement" },
            { typeof(EntityCondition), "SS_C_EntityCondition" },
            { typeof(ProductOverride), "SS_C_ProductOverride" },
            { typeof(CustomerOverride), "SS_C_CustomerOverride" },
        };

        /// <summary>
        /// Empty, so no column is renamed.
        /// </summary>
        public Dictionary<(Type, string), string> ColumnName => new Dictionary<(Type, string), string>
        {
        };
    }
}
