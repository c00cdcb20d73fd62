/*
 * Represents one link between a slider and a category in the admin: SliderId and CategoryId
 * identify the pair, and Category is the displayed name, edited through the "SliderCategory"
 * editor template.
 */
using System.ComponentModel.DataAnnotations;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin
{
    public class SliderCategoryModel : BaseNopEntityModel
    {
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Category.DisplayText.Category")]
        [UIHint("SliderCategory")]
        public string Category { get; set; }
        public int SliderId { get; set; }
        public int CategoryId { get; set; }
    }
}
