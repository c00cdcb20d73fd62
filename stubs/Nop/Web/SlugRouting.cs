// Stand-in for the host platform: the page of a bare slug ("/{SeName}"), routed by the consumers of
// the generic routing event.
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Routing;
using Nop.Core.Events;
using Nop.Services.Seo;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Mvc.Routing;

namespace Nop.Web.Framework.Mvc.Routing
{
    public class SlugRouteTransformer : DynamicRouteValueTransformer
    {
        private readonly IUrlRecordService _urlRecordService;
        private readonly IEventPublisher _eventPublisher;

        public SlugRouteTransformer(IUrlRecordService urlRecordService, IEventPublisher eventPublisher)
        {
            _urlRecordService = urlRecordService;
            _eventPublisher = eventPublisher;
        }

        /// <summary>The route values a consumer sets for the slug's record; no page when none does.</summary>
        public override async ValueTask<RouteValueDictionary> TransformAsync(HttpContext httpContext, RouteValueDictionary values)
        {
            var urlRecord = await _urlRecordService.GetBySlugAsync(values[NopPathRouteDefaults.SeNameFieldKey] as string);
            if (urlRecord == null || !urlRecord.IsActive)
                return null;
            var routeValues = new RouteValueDictionary(values);
            await _eventPublisher.PublishAsync(new GenericRoutingEvent(routeValues, urlRecord));
            return routeValues.ContainsKey(NopPathRouteDefaults.ControllerFieldKey) && routeValues.ContainsKey(NopPathRouteDefaults.ActionFieldKey) ? routeValues : null;
        }
    }
}
