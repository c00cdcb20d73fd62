/*
 * Defines the admin form model for the plugin's settings and a nested model for picking a widget
 * zone. Most properties carry a NopResourceDisplayName attribute, whose resource key supplies the
 * localized label for that field in the form. The settings model builds its widget model in the
 * constructor, so Widget is non-null unless null is later assigned. The widget model starts with a
 * null zone and a null SelectList until whoever builds the form fills them.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Nop.Core.Domain.Catalog;
using Nop.Web.Framework;
using ObneRia.Nop.AjaxFilters.Domain;

namespace ObneRia.Nop.AjaxFilters.Models
{
    using System;

    public class NopAjaxFiltersSettingsModel
    {
        private String theme;
        private NopAjaxFiltersWidgetModel widget;
        private FiltersUIMode filtersUIMode;
        private String widgetZone;
        /// <summary>
        /// The four enable flags and the subcategory flag default to false, so a model built with
        /// new and never filled shows every filter switched off.
        /// </summary>
        private Boolean enablePriceRangeFilter;
        private Boolean enableSpecificationsFilter;
        private Boolean enableAttributesFilter;
        private Boolean enableManufacturersFilter;
        private Boolean includeProductsFromSubcategories;
        /// <summary>
        /// The six selector strings are stored exactly as given and start as null. Nothing here
        /// checks their format or whether they are empty.
        /// </summary>
        private String productsListPanelSelector;
        private String productsGridPanelSelector;
        private String pagerPanelSelector;
        private String sortOptionsDropDownSelector;
        private String viewOptionsDropDownSelector;
        private String productPageSizeDropDownSelector;

        public NopAjaxFiltersSettingsModel()
        {
            this.Widget = new NopAjaxFiltersWidgetModel();
        }

        /// <summary>
        /// Theme and Widget have no display attribute, so an MVC label for them falls back to the
        /// property name.
        /// </summary>
        public String Theme
        {
            get 
            { 
                return this.theme; 
            }

            set 
            { 
                this.theme = value; 
            }
        }

        /// <summary>
        /// Replacing Widget through the setter discards the instance made in the constructor. If
        /// null is assigned, any later access to Widget.WidgetZone throws.
        /// </summary>
        public NopAjaxFiltersWidgetModel Widget
        {
            get 
            { 
                return this.widget; 
            }

            set 
            { 
                this.widget = value; 
            }
        }

        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.FiltersUIMode")]
        public FiltersUIMode FiltersUIMode
        {
            get 
            { 
                return this.filtersUIMode; 
            }
            
            set 
            { 
                this.filtersUIMode = value; 
            }
        }

        /// <summary>
        /// This zone is separate from Widget.WidgetZone, and writing one leaves the other
        /// unchanged. Code that reads both has to keep them in step itself.
        /// </summary>
        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.WidgetZone")]
        public String WidgetZone
        {
            get 
            { 
                return this.widgetZone; 
            }
            
            set 
            { 
                this.widgetZone = value; 
            }
        }

        /// <summary>
        /// Each enable flag maps to one filter type. A form post binds true or false straight into
        /// these fields, with no dependency checked between them.
        /// </summary>
        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.EnablePriceRangeFilter")]
        public bool EnablePriceRangeFilter
        {
            get 
            { 
                return this.enablePriceRangeFilter; 
            }
            
            set 
            { 
                this.enablePriceRangeFilter = value; 
            }
        }

        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.EnableSpecificationsFilter")]
        public bool EnableSpecificationsFilter
        {
            get 
            { 
                return this.enableSpecificationsFilter; 
            }
            
            set 
            { 
                this.enableSpecificationsFilter = value; 
            }
        }

        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.EnableAttributesFilter")]
        public bool EnableAttributesFilter
        {
            get 
            { 
                return this.enableAttributesFilter; 
            }
            
            set 
            { 
                this.enableAttributesFilter = value; 
            }
        }

        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.EnableManufacturersFilter")]
        public bool EnableManufacturersFilter
        {
            get 
            { 
                return this.enableManufacturersFilter; 
            }
            
            set 
            { 
                this.enableManufacturersFilter = value; 
            }
        }

        /// <summary>
        /// This is only a stored flag. How products are gathered when it is true is decided by the
        /// code that reads the settings.
        /// </summary>
        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.IncludeProductsFromSubcategories")]
        public bool IncludeProductsFromSubcategories
        {
            get 
            { 
                return this.includeProductsFromSubcategories; 
            }
            
            set 
            { 
                this.includeProductsFromSubcategories = value; 
            }
        }

        /// <summary>
        /// The selectors have no default value here. A model built with new gives null for all six
        /// until the form or the settings fill them in.
        /// </summary>
        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.ProductsListPanelSelector")]
        public String ProductsListPanelSelector
        {
            get 
            { 
                return this.productsListPanelSelector; 
            }
            
            set 
            { 
                this.productsListPanelSelector = value; 
            }
        }

        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.ProductsGridPanelSelector")]
        public String ProductsGridPanelSelector
        {
            get 
            { 
                return this.productsGridPanelSelector; 
            }
            
            set 
            { 
                this.productsGridPanelSelector = value; 
            }
        }

        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.PagerPanelSelector")]
        public String PagerPanelSelector
        {
            get 
            { 
                return this.pagerPanelSelector; 
            }
            
            set 
            { 
                this.pagerPanelSelector = value; 
            }
        }

        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.SortOptionsDropDownSelector")]
        public String SortOptionsDropDownSelector
        {
            get
            {
                return this.sortOptionsDropDownSelector;
            }

            set
            {
                this.sortOptionsDropDownSelector = value;
            }
        }

        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.ViewOptionsDropDownSelector")]
        public String ViewOptionsDropDownSelector
        {
            get
            {
                return this.viewOptionsDropDownSelector;
            }

            set
            {
                this.viewOptionsDropDownSelector = value;
            }
        }

        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.ProductPageSizeDropDownSelector")]
        public String ProductPageSizeDropDownSelector
        {
            get
            {
                return this.productPageSizeDropDownSelector;
            }

            set
            {
                this.productPageSizeDropDownSelector = value;
            }
        }
    }

    /// <summary>
    /// Holds the chosen zone and the list of zones on offer. The chosen value is a plain string, so
    /// nothing here ties it to an entry in SupportedWidgetZones.
    /// </summary>
    public class NopAjaxFiltersWidgetModel
    {
        private String widgetZone;
        private SelectList supportedWidgetZones;

        /// <summary>
        /// This resource key differs from the one on the settings model's own WidgetZone, so the
        /// two zone fields can carry different labels.
        /// </summary>
        [NopResourceDisplayName("ObneRia.NopAjaxFilters.Admin.Widget.WidgetZone")]
        public String WidgetZone
        {
            get 
            { 
                return this.widgetZone; 
            }
            
            set 
            { 
                this.widgetZone = value; 
            }
        }

        /// <summary>
        /// SelectList from System.Web.Mvc holds the entries for a drop-down. It starts null because
        /// no constructor here builds it.
        /// </summary>
        public SelectList SupportedWidgetZones
        {
            get 
            { 
                return this.supportedWidgetZones; 
            }
            
            set 
            { 
                this.supportedWidgetZones = value; 
            }
        }
    }
}
