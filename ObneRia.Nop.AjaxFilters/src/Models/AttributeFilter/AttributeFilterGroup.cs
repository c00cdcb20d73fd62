/*
 * Holds one attribute's id, name, IsMain flag and filter items in plain backing fields;
 * MappingExtensions reads all four to build an AttributeFilterDTO.
 */
using System;
using System.Collections.Generic;

namespace ObneRia.Nop.AjaxFilters.Models.AttributeFilter
{
    /// <summary>
    /// One product attribute with its values, one item per value name.
    /// </summary>
    public class AttributeFilterGroup
    {
        private Int32 id;
        private String name;
        private Boolean isMain;
        private IList<AttributeFilterItem> filterItems;

        /// <summary>
        /// The item list is created up front so callers such as GetProductAttributeFilter can Add
        /// without a null check. Assigning FilterItems replaces the list.
        /// </summary>
        public AttributeFilterGroup()
        {
            this.FilterItems = new List<AttributeFilterItem>();
        }

        public Int32 Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public Boolean IsMain
        {
            get { return this.isMain; }
            set { this.isMain = value; }
        }

        public IList<AttributeFilterItem> FilterItems
        {
            get { return this.filterItems; }
            set { this.filterItems = value; }
        }
    }
}
