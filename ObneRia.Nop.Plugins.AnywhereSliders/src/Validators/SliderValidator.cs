/*
 * Validation for the admin slider model: only a null SystemName fails, while an empty string
 * passes NotNull.
 */
using FluentValidation;
using Nop.Services.Localization;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Validators
{
    public class SliderValidator : AbstractValidator<SliderModel>
    {
        public SliderValidator(ILocalizationService localizationService)
        {
            RuleFor(x => x.SystemName).NotNull().WithMessage(localizationService.GetResource("ObneRia.Plugins.AnywhereSliders.Admin.SliderName.NotNull"));
        }
    }
}
