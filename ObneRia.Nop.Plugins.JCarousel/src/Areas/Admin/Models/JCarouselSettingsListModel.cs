/*
 * Paged list of JCarouselSettingsModel rows, adding no members to its base.
 */
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Plugins.JCarousel.Areas.Admin.Models;

public record JCarouselSettingsListModel : BasePagedListModel<JCarouselSettingsModel>
{
}
