/*
 * Handles the generic routing event the same way: a URL record named richblogcategory, compared
 * case-insensitively, gets route values pointing at RichBlogController.Category with its entity id
 * and slug. Other entities are untouched.
 */
using System.Threading.Tasks;
using Nop.Services.Events;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Mvc.Routing;

namespace ObneRia.Nop.Plugins.RichBlog.Consumers
{
    public class GenericRoutingEventConsumer : IConsumer<GenericRoutingEvent>
    {
        public async Task HandleEventAsync(GenericRoutingEvent eventMessage)
        {
            if (eventMessage.UrlRecord.EntityName.ToLowerInvariant() == "richblogcategory")
            {
                eventMessage.RouteValues[NopPathRouteDefaults.ControllerFieldKey] = "RichBlog";
                eventMessage.RouteValues[NopPathRouteDefaults.ActionFieldKey] = "Category";
                eventMessage.RouteValues["id"] = eventMessage.UrlRecord.EntityId;
                // Category looks the category up again from this slug, not from the id.
                eventMessage.RouteValues[NopPathRouteDefaults.SeNameFieldKey] = eventMessage.UrlRecord.Slug;
            }
        }
    }
}
