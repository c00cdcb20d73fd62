/*
 * Carries one condition's editable settings between the admin controller and views: its name,
 * active flag, a default value with its dropdown options, and the condition's groups and available
 * types held as plain strings.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Mvc.ModelBinding;

using System.Collections.Generic;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    /// <summary>
    /// Does not derive from BaseNopEntityModel, unlike OverridedCustomerModel, so the id is carried
    /// in ConditionId.
    /// </summary>
    public class ConditionModel
    {
        public int ConditionId { get; set; }

        [NopResourceDisplayName("ObneRia.Conditions.Admin.Condition.ConditionName")]
        public string ConditionName { get; set; }

        [NopResourceDisplayName("ObneRia.Conditions.Admin.Condition.Active")]
        public bool Active { get; set; }

        public int DefaultConditionStatementId { get; set; }

        [NopResourceDisplayName("ObneRia.Conditions.Admin.Condition.DefaultConditionValue")]
        public string DefaultConditionValue { get; set; }

        /// <summary>
        /// Null until a caller fills it, since the class has no constructor.
        /// </summary>
        public IList<SelectListItem> AvailableDefaultConditionValues { get; set; }

        public string ConditionGroups { get; set; }
        public string AvailableConditionTypesCommaSeparated { get; set; }
    }
}
