/*
 * Maps URL records whose entity name is richblogcategory, in any casing, to the RichBlog Category
 * action by filling the controller, action, id and SeName route values. Records for any other
 * entity name are left untouched.
 */
using System.Threading.Tasks;
using Nop.Services.Events;
using Nop.Web.Framework.Seo;

namespace ObneRia.Nop.Plugins.RichBlog.Consumers
{
    public class CustomUrlRecordConsumer : IConsumer<CustomUrlRecordEntityNameRequestedEvent>
    {
        public async Task HandleEventAsync(CustomUrlRecordEntityNameRequestedEvent eventMessage)
        {
            if (eventMessage.UrlRecord.EntityName.ToLowerInvariant() == "richblogcategory")
            {
                eventMessage.RouteData.Values["controller"] = "RichBlog";
                eventMessage.RouteData.Values["action"] = "Category";
                eventMessage.RouteData.Values["id"] = eventMessage.UrlRecord.EntityId;
                eventMessage.RouteData.Values["SeName"] = eventMessage.UrlRecord.Slug;
            }
        }
    }
}
