/*
 * Serializes as a JSON object with lower-case "breakpoint" and "settings" keys; the settings
 * values are arbitrary objects.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace ObneRia.Nop.Plugins.JCarousel.Domain
{
    public class ResponsiveBreakpointDTO
    {
        [JsonProperty("breakpoint")]
        public int Breakpoint { get; set; }

        [JsonProperty("settings")]
        public IDictionary<string, object> Settings { get; set; }
    }
}
