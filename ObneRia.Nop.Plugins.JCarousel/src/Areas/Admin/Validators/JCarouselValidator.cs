/*
 * FluentValidation rules for the carousel edit form, with error texts fetched from localization
 * resources.
 */
using FluentValidation;
using Nop.Services.Localization;
using Nop.Web.Framework.Validators;
using ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Models;

namespace ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Validators;

public class JCarouselValidator : AbstractValidator<JCarouselSettingsModel>
{
    public JCarouselValidator(ILocalizationService localizationService)
    {
        // NotNull rejects only a missing name; an empty string still passes.
        RuleFor(x => x.Name)
            .NotNull()
            .WithMessageAwait(localizationService.GetResourceAsync("ObneRia.JCarousel.Admin.Settings.Name.Required"));

        // Zero is allowed; only negative image sizes fail.
        RuleFor(x => x.JCarouselEntitySettings.ProductImageSize)
            .GreaterThanOrEqualTo(0)
            .WithMessageAwait(localizationService.GetResourceAsync("ObneRia.JCarousel.Admin.Settings.ProductImageSize.Error.PositiveNumber"));
    }
}
