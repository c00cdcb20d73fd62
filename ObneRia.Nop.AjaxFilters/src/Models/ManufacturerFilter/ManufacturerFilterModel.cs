/*
 * Defines data holders for the manufacturer filter. Each item pairs a manufacturer id and name
 * with a filter state. The outer model groups those items with the category id, a priority and the
 * plugin settings. The item's constructor does nothing, so an item made with new has Id 0 and Name
 * null until they are set. The model's constructor creates an empty item list, so items can be
 * added at once.
 */
using System;
using System.Collections.Generic;
using ObneRia.Nop.AjaxFilters.Common;
using ObneRia.Nop.AjaxFilters.Domain;

namespace ObneRia.Nop.AjaxFilters.Models.ManufacturerFilter
{
    public class ManufacturerFilterItem
    {
        private Int32 id;
        private String name;
        private FilterItemState filterItemState;

        public ManufacturerFilterItem() 
        { 
        }
    
        public Int32 Id 
        { 
            get
            {
                return this.id; 
            }
            
            set 
            { 
                this.id = value;
            } 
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

    public class ManufacturerFilterModelnorveRia
    {
        private Int32 categoryId;
        private Int32 priority;
        private IList<ManufacturerFilterItem> manufacturerFilterItems;
        private NopAjaxFiltersSettings nopAjaxFiltersSettings;

        public ManufacturerFilterModelnorveRia()
        {
            this.ManufacturerFilterItems = new List<ManufacturerFilterItem>();
        }

        /// <summary>
        /// Category id defaults to 0 until set, and nothing here checks that it refers to an
        /// existing category.
        /// </summary>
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
        /// Replacing the list through the setter drops the one made in the constructor. If null is
        /// assigned, later Add calls throw instead of adding.
        /// </summary>
        public IList<ManufacturerFilterItem> ManufacturerFilterItems
        {
            get 
            { 
                return this.manufacturerFilterItems; 
            }
            
            set 
            { 
                this.manufacturerFilterItems = value; 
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
