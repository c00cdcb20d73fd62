/*
 * FluentValidation rules for the carousel settings form. Name and Skin must each be non-null, and
 * each failure message is looked up through the localization service when the validator is built.
 */
using FluentValidation;
using Nop.Services.Localization;
using ObneRia.Nop.Plugins.JCarousel.Models;

namespace ObneRia.Nop.Plugins.JCarousel.Validators
{
    public class JCarouselValidator : AbstractValidator<JCarouselSettingsModel>
    {
        public JCarouselValidator(ILocalizationService localizationService)
        {
            // NotNull only rejects null, so an empty or blank Name still passes.
            this.RuleFor(x => x.Name).NotNull()
                .WithMessage(localizationService.GetResource("ObneRia.JCarousel.Admin.Settings.Name.Required"));
            this.RuleFor(x => x.Skin).NotNull()
                .WithMessage(localizationService.GetResource("ObneRia.JCarousel.Admin.Settings.Skin.Required"));
        }
    }
}
