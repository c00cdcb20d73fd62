/*
 * Gives nop's data layer custom table names for the two mapping entities. Both point at the
 * prefixed table names in Constants, and no column is renamed.
 */
using System;
using System.Collections.Generic;
using Nop.Data.Mapping;
using ObneRia.Nop.Mappings.Domain;

namespace ObneRia.Nop.Mappings.Data.Mapping
{
    public class NameCompatability : INameCompatibility
    {
        public Dictionary<Type, string> TableNames 
        {
            get 
            { 
                // A new dictionary is built on every read, so a caller that changes the result
                // does not affect later reads.
                return new Dictionary<Type, string>
                { 
                    { typeof (EntityMapping), Constants.ENTITY_MAPPING_TABLE },
                    { typeof (EntityWidgetMapping), Constants.ENTITY_WIDGET_MAPPING_TABLE },
                }; 
            } 
        }

        public Dictionary<(Type, string), string> ColumnName
        {
            get 
            {
                // Empty, so every column keeps its default name.
                return new Dictionary<(Type, string), string>();               
            } 
        }
    }
}
