/*
 * Empty search model that carries only what it inherits from BaseSearchModel.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Models
{
    public record JCarouselSettingsSearchModel : BaseSearchModel
    {
    }
}
