/*
 * Defines the data for the specification filter as a two-level tree: the model holds groups, and
 * each group holds items. A group has an id, a name, an IsMain flag and its items. An item has an
 * id, a name and a filter state. The model adds the category id, a priority and the plugin
 * settings. Both constructors that own lists create empty ones, so a new model can take groups,
 * and a new group can take items, without a null check.
 */
using System;
using System.Collections.Generic;
using ObneRia.Nop.AjaxFilters.Common;
using ObneRia.Nop.AjaxFilters.Domain;

namespace ObneRia.Nop.AjaxFilters.Models.SpecificationFilter
{
    public class SpecificationFilterGroup
    {
        private Int32 id;
        private String name;
        private Boolean isMain;
        /// <summary>
        /// Each group owns its own item list, so two groups built with new never share one.
        /// Assigning the same list to both groups makes them share it.
        /// </summary>
        private IList<SpecificationFilterItem> filterItems;

        public SpecificationFilterGroup() 
        { 
            this.FilterItems = new List<SpecificationFilterItem>();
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

        /// <summary>
        /// IsMain is a plain flag that defaults to false, and nothing here limits how many groups
        /// set it.
        /// </summary>
        public Boolean IsMain
        {
            get 
            { 
                return this.isMain; 
            }
            
            set 
            { 
                this.isMain = value; 
            }
        }

        public IList<SpecificationFilterItem> FilterItems
        {
            get 
            { 
                return this.filterItems; 
            }
            
            set 
            { 
                this.filterItems = value; 
            }
        }
    }

    public class SpecificationFilterItem
    {
        private Int32 id;
        private String name;
        private FilterItemState filterItemState;
        /// <summary>
        /// The constructor does no work, so Id is 0, Name is null and FilterItemState holds its
        /// type default until they are set.
        /// </summary>
        public SpecificationFilterItem() 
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

    /// <summary>
    /// The model's groups start empty. For example, with one group of Id 3 holding two items, the
    /// second item is reached as SpecificationFilterGroups[0].FilterItems[1].
    /// </summary>
    public class SpecificationFilterModelnorveRia
    {
        private Int32 categoryId;
        private Int32 priority;
        private IList<SpecificationFilterGroup> specificationFilterGroups;
        private NopAjaxFiltersSettings nopAjaxFiltersSettings;

        public SpecificationFilterModelnorveRia()
        {
            this.SpecificationFilterGroups = new List<SpecificationFilterGroup>();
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
        /// Assigning through the setter replaces the list from the constructor. If null is
        /// assigned, later Add calls throw instead of adding a group.
        /// </summary>
        public IList<SpecificationFilterGroup> SpecificationFilterGroups
        {
            get 
            { 
                return this.specificationFilterGroups; 
            }
            
            set 
            { 
                this.specificationFilterGroups = value; 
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
