using System.Collections.Generic;
using Newtonsoft.Json;
using Nop.Web.Models.Checkout;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Models.Public
{
    public class PickUpInStoreModelnorveRia
    {
        /// <summary>
        /// The lists start empty so the serialized JSON holds an empty array rather than null when
        /// nothing is added.
        /// </summary>
        public PickUpInStoreModelnorveRia()
        {
            PickupPoints = new List<CheckoutPickupPointModel>();
            Warnings = new List<string>();
        }

        #region JSON properties

        /// <summary>
        /// Allow customers to select a pickup point
        /// </summary>
        [JsonProperty("allowPickUpInStore")]
        public bool AllowPickUpInStore { get; set; }

        /// <summary>
        /// Allow customers to view pick-up-in-store on the map
        /// </summary>
        [JsonProperty("displayPickupPointsOnMap")]
        public bool DisplayPickupPointsOnMap { get; set; }

        /// <summary>
        /// Force customers to select a pickup point
        /// </summary>
        [JsonProperty("pickUpInStoreOnly")]
        public bool PickUpInStoreOnly { get; set; }

        /// <summary>
        /// Customers pick up the order in the store
        /// </summary>
        [JsonProperty("pickUpInStore")]
        public bool PickUpInStore { get; set; }

        /// <summary>
        /// The API key for Google Maps
        /// </summary>
        [JsonProperty("apiKey")]
        public string GoogleMapsApiKey { get; set; }

        /// <summary>
        /// A list of pickup points
        /// </summary>
        [JsonProperty("pickupPoints")]
        public List<CheckoutPickupPointModel> PickupPoints { get; set; }

        /// <summary>
        /// A list of warning
        /// </summary>
        [JsonProperty("warnings")]
        public List<string> Warnings { get; set; }

        #endregion
    }
}
