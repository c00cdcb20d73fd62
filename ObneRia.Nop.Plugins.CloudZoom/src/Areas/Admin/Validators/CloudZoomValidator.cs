/*
 * Validates the admin settings form: TintOpacity must lie within 0.0 to 1.0 and SmoothMove within
 * 1 to 1000, both bounds included, with error messages awaited from the localization service.
 */
using FluentValidation;
using Nop.Services.Localization;
using Nop.Web.Framework.Validators;
using ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Models;

namespace ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Validators;

public class CloudZoomValidator : AbstractValidator<CloudZoomSettingsModel>
{
    public CloudZoomValidator(ILocalizationService localizationService)
    {
        RuleFor(x => x.TintOpacity)
            .InclusiveBetween(0.0, 1.0).WithMessageAwait(localizationService.GetResourceAsync("ObneRia.CloudZoom.Admin.Settings.TintOpacity.Range"));

        RuleFor(x => x.SmoothMove)
            .InclusiveBetween(1, 1000).WithMessageAwait(localizationService.GetResourceAsync("ObneRia.CloudZoom.Admin.Settings.SmoothMove.Range"));
    }
}
