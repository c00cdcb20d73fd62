/*
 * Defines plain data holders for the attribute filter. An item carries a display name, a list of
 * product variant attribute ids and its filter state. The outer model carries the category id, a
 * priority, a list of groups and the plugin settings. Both constructors create empty lists, so
 * callers can add at once without a null check, but the setters accept any value, including null.
 */
using System;
using System.Collections.Generic;
using ObneRia.Nop.AjaxFilters.Common;
using ObneRia.Nop.AjaxFilters.Domain;

namespace ObneRia.Nop.AjaxFilters.Models.AttributeFilter
{
    public class AttributeFilterItem
    {
        private string name;
        private IList<Int32> productVariantAttributeIds;
        private FilterItemState filterItemState;

        public AttributeFilterItem()
        {
            this.ProductVariantAttributeIds = new List<Int32>();
        }

        public String Name
        {
            get 
            { 
                return this.name; 
            }

            set 
            {
                this.name = value; 
            }
        }

        /// <summary>
        /// One item can carry several ids. Assigning this property replaces the whole list with the
        /// reference given, not a copy, so later changes to that list show up here too.
        /// </summary>
        public IList<Int32> ProductVariantAttributeIds
        {
            get 
            { 
                return this.productVariantAttributeIds; 
            }

            set 
            { 
                this.productVariantAttributeIds = value;
            }
        }

        public FilterItemState FilterItemState
        {
            get 
            { 
                return this.filterItemState; 
            }

            set 
            { 
                this.filterItemState = value; 
            }
        }
    }

    /// <summary>
    /// The constructor fills only the groups list, so the category id, priority and settings stay
    /// at 0, 0 and null until they are set.
    /// </summary>
    public class AttributeFilterModelnorveRia
    {
        private Int32 categoryId;
        private Int32 priority;
        private IList<AttributeFilterGroup> attributeFilterGroups;
        private NopAjaxFiltersSettings nopAjaxFiltersSettings;

        public AttributeFilterModelnorveRia()
        {
            this.AttributeFilterGroups = new List<AttributeFilterGroup>();
        }

        public Int32 CategoryId
        {
            get 
            { 
                return this.categoryId; 
            }
            
            set
            { 
                this.categoryId = value; 
            }
        }

        public Int32 Priority
        {
            get 
            { 
                return this.priority; 
            }
            
            set 
            { 
                this.priority = value; 
            }
        }

        /// <summary>
        /// Assigning null here makes a later Add on AttributeFilterGroups throw, because the empty
        /// list from the constructor is gone.
        /// </summary>
        public IList<AttributeFilterGroup> AttributeFilterGroups
        {
            get 
            { 
                return this.attributeFilterGroups; 
            }
            
            set 
            { 
                this.attributeFilterGroups = value; 
            }
        }

        public NopAjaxFiltersSettings NopAjaxFiltersSettings 
        {
            get 
            {
                return this.nopAjaxFiltersSettings; 
            }
            
            set 
            {
                this.nopAjaxFiltersSettings = value;
            }
        }
    }
}
