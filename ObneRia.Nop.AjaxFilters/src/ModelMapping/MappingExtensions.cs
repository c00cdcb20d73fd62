/*
 * Converts between the plugin's settings, view models and search DTOs. ToModel and ToEntity use
 * AutoMapper's static Mapper, so maps for both directions must be configured before they are
 * called. ToEntity writes onto the given settings object and returns it. The three ToDTO methods
 * copy Priority and turn each filter's items into the ids the search needs, judging each item
 * through IsSelected.
 */
using System.Linq;
using AutoMapper;
using ObneRia.Nop.AjaxFilters.Common;
using ObneRia.Nop.AjaxFilters.Domain;
using ObneRia.Nop.AjaxFilters.Models;
using ObneRia.Nop.AjaxFilters.Models.AttributeFilter;
using ObneRia.Nop.AjaxFilters.Models.ManufacturerFilter;
using ObneRia.Nop.AjaxFilters.Models.SpecificationFilter;
using ObneRia.Nop.Services.Catalog.DTO;

namespace ObneRia.Nop.AjaxFilters.ModelMapping
{
    /// <summary>
    /// The settings to their form model and back; a filter model to the search's filter, whose
    /// selected ids are those of its checked items (also when they have no products).
    /// </summary>
    public static class MappingExtensions
    {
        public static NopAjaxFiltersSettingsModel ToModel(this NopAjaxFiltersSettings entity)
        {
            return Mapper.Map<NopAjaxFiltersSettings, NopAjaxFiltersSettingsModel>(entity);
        }

        public static NopAjaxFiltersSettings ToEntity(this NopAjaxFiltersSettingsModel model, NopAjaxFiltersSettings destination)
        {
            return Mapper.Map(model, destination);
        }

        /// <summary>
        /// CheckedDisabled counts as selected. FilterItemStateManager turns a checked item whose
        /// option lost its products into CheckedDisabled, and this rule keeps that choice in the
        /// search until the item becomes Checked again.
        /// </summary>
        private static bool IsSelected(FilterItemState state)
        {
            return state == FilterItemState.Checked || state == FilterItemState.CheckedDisabled;
        }

        public static SpecificationFilterModelDTO ToDTO(this SpecificationFilterModelnorveRia model)
        {
            return new SpecificationFilterModelDTO
            {
                Priority = model.Priority,
                SpecificationFilterDTOs = model.SpecificationFilterGroups.Select(group => new SpecificationFilterDTO
                {
                    Id = group.Id,
                    IsMain = group.IsMain,
                    SelectedFilterIds = group.FilterItems.Where(item => IsSelected(item.FilterItemState)).Select(item => item.Id).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// Each group carries every item's ids as well as the chosen ones. Red [5, 8] checked and
        /// Blue [9] unchecked give SelectedProductVariantIds [5, 8] and AllProductVariantIds [5, 8,
        /// 9]. SelectMany keeps ids repeated across items.
        /// </summary>
        public static AttributeFilterModelDTO ToDTO(this AttributeFilterModelnorveRia model)
        {
            return new AttributeFilterModelDTO
            {
                Priority = model.Priority,
                AttributeFilterDTOs = model.AttributeFilterGroups.Select(group => new AttributeFilterDTO
                {
                    Id = group.Id,
                    IsMain = group.IsMain,
                    SelectedProductVariantIds = group.FilterItems.Where(item => IsSelected(item.FilterItemState)).SelectMany(item => item.ProductVariantAttributeIds).ToList(),
                    AllProductVariantIds = group.FilterItems.SelectMany(item => item.ProductVariantAttributeIds).ToList()
                }).ToList()
            };
        }

        /// <summary>
        /// The manufacturer filter has no groups, so its chosen ids form one flat list.
        /// </summary>
        public static ManufacturerFilterModelDTO ToDTO(this ManufacturerFilterModelnorveRia model)
        {
            return new ManufacturerFilterModelDTO
            {
                Priority = model.Priority,
                SelectedFilterIds = model.ManufacturerFilterItems.Where(item => IsSelected(item.FilterItemState)).Select(item => item.Id).ToList()
            };
        }
    }
}
