/*
 * Writes its value as JSON with Newtonsoft.Json rather than through the MVC output formatter,
 * using one static settings object shared by every instance.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.ActionResults
{
    /// <summary>
    /// JSON whose property names and dictionary keys are camel-cased.
    /// </summary>
    public class CamelCaseJsonResult : JsonResult
    {
        /// <summary>
        /// Ignore skips a property that would lead back to an object already being written instead
        /// of throwing, so entity graphs with back references still serialize.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public CamelCaseJsonResult(object data) : base(data)
        {
        }

        public override async Task ExecuteResultAsync(ActionContext context)
        {
            var response = context.HttpContext.Response;
            response.ContentType = "application/json; charset=utf-8";
            await response.WriteAsync(JsonConvert.SerializeObject(Value, Settings));
        }
    }
}
