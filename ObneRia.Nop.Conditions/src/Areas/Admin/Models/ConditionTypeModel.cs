/*
 * Groups the selectable properties offered under one condition type in the admin editor.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Conditions.Areas.Admin.Models
{
    public class ConditionTypeModel
    {
        public int ConditionTypeId { get; set; }
        public string ConditionType { get; set; }

        public IList<ConditionPropertyModel> ConditionProperties { get; set; }
    }
}
