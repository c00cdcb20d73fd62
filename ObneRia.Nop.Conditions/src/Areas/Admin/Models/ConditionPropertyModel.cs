/*
 * Describes one condition property for the admin editor: which input kind to show for its value,
 * and the operators and preset values offered with it.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    public class ConditionPropertyModel
    {
        public int ConditionPropertyValue { get; set; }
        public string ConditionPropertyText { get; set; }
        public bool ShowDropdown { get; set; }
        public bool ShowNumericTextbox { get; set; }
        public bool ShowTextbox { get; set; }

        public IList<ConditionOperatorModel> Operators { get; set; }
        public IList<ConditionValueModel> Values { get; set; }
    }
}
