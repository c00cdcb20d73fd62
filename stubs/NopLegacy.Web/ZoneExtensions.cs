// Stand-in for the older host's web application: a widget zone of a page.
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Html;

namespace NopLegacy.Web
{
    public static class ZoneExtensions
    {
        /// <summary>
        /// The output of the active widgets of the zone (the store's widget action).
        /// </summary>
        public static IHtmlString Zone(this HtmlHelper html, string widgetZone)
        {
            return html.Action("WidgetsByZone", "Widget", new { widgetZone, area = "" });
        }
    }
}
