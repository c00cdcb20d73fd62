using FluentValidation.Attributes;
using Nop.Web.Framework;
using Nop.Web.Framework.Mvc;
using ObneRia.Nop.Plugins.AnywhereSliders.Validators;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin
{
    /// <summary>
    /// A slider's form: its system name and type (a SliderType value).
    /// </summary>
    [Validator(typeof(SliderValidator))]
    public class SliderModel : BaseNopEntityModel
    {
        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Slider.SystemName")]
        public string SystemName { get; set; }

        [NopResourceDisplayName("ObneRia.Plugins.AnywhereSliders.Admin.Slider.SliderType")]
        public int SliderType { get; set; }
    }
}
