/*
 * Validates the plugin settings form. The number of blog posts to show must be above zero, and a
 * failure shows the localized warning text from the resource table.
 */
using FluentValidation;
using Nop.Core;
using Nop.Services.Localization;
using Nop.Web.Framework.Validators;
using ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Models;

namespace ObneRia.Nop.Plugins.RichBlog.Areas.Admin.Validators
{
    public class RichBlogSettingsValidator : AbstractValidator<RichBlogSettingsModel>
    {
        public RichBlogSettingsValidator(ILocalizationService localizationService, IStoreContext storeContext)
        {
            RuleFor(x => x.NumberOfBlogPostsToShow).GreaterThan(0).WithMessageAwait(localizationService.GetResourceAsync("ObneRia.RichBlog.Admin.Settings.NumberOfBlogPostsToShow.Warning"));
        }
    }
}
