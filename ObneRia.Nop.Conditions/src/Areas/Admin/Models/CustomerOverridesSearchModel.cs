/*
 * Holds the admin filters for listing customer overrides of one condition, by email, name and
 * role, together with the chosen override states and customers; the base search model supplies
 * paging.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;
using System.Collections.Generic;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    public record CustomerOverridesSearchModel : BaseSearchModel
    {
        public CustomerOverridesSearchModel()
        {
            // Only this list is created here; the role lists and SelectedCustomerIds stay null
            // until set.
            OverrideStates = new List<SelectListItem>();
        }

        public int ConditionId { get; set; }

        public IList<SelectListItem> OverrideStates { get; set; }

        public IList<SelectListItem> AvailableCustomerRoles { get; set; }
        [NopResourceDisplayName("Admin.Customers.Customers.List.SearchEmail")]
        public string SearchEmail { get; set; }
        [NopResourceDisplayName("Admin.Customers.Customers.List.SearchFirstName")]
        public string SearchFirstName { get; set; }
        [NopResourceDisplayName("Admin.Customers.Customers.List.SearchLastName")]
        public string SearchLastName { get; set; }

        public IList<int> SearchCustomerRoleIds { get; set; }

        public int[] SelectedCustomerIds { get; set; }
    }
}
