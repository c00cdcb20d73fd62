/*
 * Validation for the admin slider image model: only a null Url fails, while an empty Url passes
 * NotNull.
 */
using FluentValidation;
using Nop.Services.Localization;
using ObneRia.Nop.Plugins.AnywhereSliders.Models.Sliders.Admin;

namespace ObneRia.Nop.Plugins.AnywhereSliders.Validators
{
    public class SliderImageValidator : AbstractValidator<SliderImageModel>
    {
        public SliderImageValidator(ILocalizationService localizationService)
        {
            // The message is resolved once, when the validator is constructed, in the language
            // current at that moment.
            RuleFor(x => x.Url).NotNull().WithMessage(localizationService.GetResource("ObneRia.Plugins.AnywhereSliders.Admin.SliderImage.Url.NotNull"));
        }
    }
}
