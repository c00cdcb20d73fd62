/*
 * Validates the tab form model before it is saved: SystemName must not be null.
 */
using FluentValidation;
using ObneRia.Nop.Plugins.NopQuickTabs.Models;
using Nop.Services.Localization;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Validators
{
    public class TabValidator : AbstractValidator<TabModel>
    {
        public TabValidator(ILocalizationService localizationService)
        {
            // The message is looked up once, when the validator is built. NotNull still accepts an
            // empty string.
            RuleFor(x => x.SystemName).NotNull().WithMessage(localizationService.GetResource("Plugins.NopQuickTabs.AdminAddEdit.Fields.SystemName.Required"));
        }
    }
}
