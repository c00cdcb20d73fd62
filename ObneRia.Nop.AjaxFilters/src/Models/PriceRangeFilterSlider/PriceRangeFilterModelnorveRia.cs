/*
 * Carries the values for the price-range slider: the category id, a priority, the selected range,
 * the lowest and highest price, and the currency symbol. The class has no constructor, so every
 * field keeps its type default. An unfilled model therefore has MinPrice and MaxPrice both 0 and a
 * null currency symbol.
 */
using System;
using Nop.Core.Domain.Catalog;

namespace ObneRia.Nop.AjaxFilters.Models.PriceRangeFilterSlider
{
    public class PriceRangeFilterModelnorveRia
    {
        private Int32 categoryId;
        private Int32 priority;
        private PriceRange selectedPriceRange;
        private Decimal minPrice;
        private Decimal maxPrice;
        private String currencySymbol;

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
        /// SelectedPriceRange is stored apart from MinPrice and MaxPrice, and setting one does not
        /// change the others.
        /// </summary>
        public PriceRange SelectedPriceRange
        {
            get 
            { 
                return this.selectedPriceRange; 
            }
            
            set 
            { 
                this.selectedPriceRange = value; 
            }
        }

        /// <summary>
        /// No check keeps MinPrice at or below MaxPrice. If a caller sets 50 and then 20, both are
        /// stored as given.
        /// </summary>
        public Decimal MinPrice
        {
            get 
            { 
                return this.minPrice; 
            }
            
            set 
            { 
                this.minPrice = value; 
            }
        }

        public Decimal MaxPrice
        {
            get 
            { 
                return this.maxPrice; 
            }
            
            set 
            { 
                this.maxPrice = value; 
            }
        }

        public String CurrencySymbol
        {
            get 
            { 
                return this.currencySymbol; 
            }
            
            set 
            { 
                this.currencySymbol = value; 
            }
        }
    }
}
