/*
 * A plain record for one customer's override row, with Id inherited from BaseNopEntityModel; the
 * override state is carried both as display text and as a numeric id.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    /// <summary>
    /// One row of the customer-overrides grid or of the popup's customer search.
    /// </summary>
    public record OverridedCustomerModel : BaseNopEntityModel
    {
        public int CustomerId { get; set; }
        public int ConditionId { get; set; }
        public string CustomerName { get; set; }
        public string CustomerEmail { get; set; }
        public string OverrideState { get; set; }
        public int OverrideStateId { get; set; }
        public bool Included { get; set; }
        public bool Selected { get; set; }
        public bool Active { get; set; }
        public string CustomerRoleNames { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until the code building the model fills it.
        /// </summary>
        public IList<SelectListItem> AvailableCustomerRoles { get; set; }
    }
}
