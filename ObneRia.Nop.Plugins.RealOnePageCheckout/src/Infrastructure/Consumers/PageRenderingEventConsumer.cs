/*
 * Adds payment-provider client scripts and styles to the footer of the one-page checkout page as
 * it renders. On each page-rendering event it first checks that the current route is the
 * RealOnePageCheckout action of the RealOnePageCheckout controller, and returns early otherwise.
 * Then, for each of the Payments.Square, Payments.Qualpay and Payments.PayPalSmartPaymentButtons
 * plugins that is both installed and active, it registers that provider's external script. Qualpay
 * also gets a stylesheet. PayPal's script address is built from its stored settings, and a local
 * helper script is added after it.
 */
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.WebUtilities;
using Nop.Services.Configuration;
using Nop.Services.Customers;
using Nop.Services.Directory;
using Nop.Services.Events;
using Nop.Services.Payments;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Directory;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Infrastructure.Consumers
{
    public class PageRenderingEventConsumer : IConsumer<PageRenderingEvent>
    {
        private readonly IPaymentService _paymentService;
        private readonly IPaymentPluginManager _paymentPluginManager;
        private readonly PaymentSettings _paymentSettings;
        private readonly ISettingService _settingService;
        private readonly CurrencySettings _currencySettings;
        private readonly ICurrencyService _currencyService;
        private readonly IActionContextAccessor _actionContextAccessor;

        public PageRenderingEventConsumer(IPaymentService paymentService,
            IPaymentPluginManager paymentPluginManager,
            PaymentSettings paymentSettings,
            ISettingService settingService,
            CurrencySettings currencySettings,
            ICurrencyService currencyService,
            IActionContextAccessor actionContextAccessor)
        {
            _paymentService = paymentService;
            _paymentPluginManager = paymentPluginManager;
            _paymentSettings = paymentSettings;
            _settingService = settingService;
            _currencySettings = currencySettings;
            _currencyService = currencyService;
            _actionContextAccessor = actionContextAccessor;
        }

        public async Task HandleEventAsync(PageRenderingEvent eventMessage)
		{
			var actionContext = _actionContextAccessor.ActionContext;
			// Without an action descriptor there is no routed action to match, so nothing is
			// added.
			if (actionContext.ActionDescriptor == null)
			{
				return;
			}

			var routeName = eventMessage.GetRouteName(false);
			var routers = actionContext.RouteData.Routers.OfType<INamedRouter>();

			var currentController = actionContext.RouteData.Values["controller"];
			var currentAction = actionContext.RouteData.Values["action"];

			// Both route values must match. The order/checkout/ route mapped in
			// RouteProviderOnePage supplies exactly this controller and action pair.
			if (!currentController.Equals("RealOnePageCheckout")
				|| !currentAction.Equals("RealOnePageCheckout"))
			{
				return;
			}

			var squarePaymentMethod = await _paymentPluginManager.LoadPluginBySystemNameAsync("Payments.Square");
			var qualPayPaymentMethod = await _paymentPluginManager.LoadPluginBySystemNameAsync("Payments.Qualpay");
			var paypalSmartPaymentButtons = await _paymentPluginManager.LoadPluginBySystemNameAsync("Payments.PayPalSmartPaymentButtons");

			// The null-conditional chain compares null with true, which is false, so a plugin that
			// failed to load counts as not installed.
			if (squarePaymentMethod?.PluginDescriptor?.Installed == true
				&& _paymentPluginManager.IsPluginActive(squarePaymentMethod))
			{
				// The UseSandbox setting picks the sandbox script host. A missing setting reads as
				// the bool default, false, and gives the production script.
				var url = await _settingService.GetSettingByKeyAsync<bool>("squarePaymentSettings.UseSandbox") ?
					"https://js.squareupsandbox.com/v2/paymentform" : "https://js.squareup.com/v2/paymentform";

				eventMessage.Helper.AddScriptParts(ResourceLocation.Footer, url, string.Empty, true);
			}

			if (qualPayPaymentMethod?.PluginDescriptor?.Installed == true
				&& _paymentPluginManager.IsPluginActive(qualPayPaymentMethod))
			{
				eventMessage.Helper.AddScriptParts(ResourceLocation.Footer, "https://app.qualpay.com/hosted/embedded/js/qp-embedded-sdk.min.js", string.Empty, true);
				eventMessage.Helper.AddCssFileParts("https://app.qualpay.com/hosted/embedded/css/qp-embedded.css",
					"https://app.qualpay.com/hosted/embedded/css/qp-embedded.css", true);
			}

			if (paypalSmartPaymentButtons?.PluginDescriptor?.Installed == true
				&& _paymentPluginManager.IsPluginActive(paypalSmartPaymentButtons))
			{
				// Each PayPal setting falls back to an empty string when it is absent.
				var clientId = await _settingService.GetSettingByKeyAsync<string>("paypalsmartpaymentbuttonssettings.clientid", string.Empty);
				var paymentType = await _settingService.GetSettingByKeyAsync<string>("paypalsmartpaymentbuttonssettings.paymenttype", string.Empty);
				var disabledFunding = await _settingService.GetSettingByKeyAsync<string>("paypalsmartpaymentbuttonssettings.disabledfunding", string.Empty);
				var disableCards = await _settingService.GetSettingByKeyAsync<string>("paypalsmartpaymentbuttonssettings.disabledcards", string.Empty);

				// The currency is the primary store currency's code in upper case, and intent is
				// the payment type in lower case, so "Capture" becomes "capture".
				var queryParams = new Dictionary<string, string>() { ["client-id"] = clientId };
				queryParams["currency"] = (await _currencyService.GetCurrencyByIdAsync(_currencySettings.PrimaryStoreCurrencyId))?.CurrencyCode?.ToUpper();
				queryParams["intent"] = paymentType.ToLower();
				// bool.ToString gives "False", so lowercasing fixes commit, vault and debug to
				// "false".
				queryParams["commit"] = false.ToString().ToLower();
				queryParams["vault"] = false.ToString().ToLower();
				queryParams["debug"] = false.ToString().ToLower();
				// disable-funding and disable-card are sent only when their settings hold text.
				if (!string.IsNullOrEmpty(disabledFunding))
				{
					queryParams["disable-funding"] = disabledFunding;
				}
				if (!string.IsNullOrEmpty(disableCards))
				{
					queryParams["disable-card"] = disableCards;
				}

				// AddQueryString URL-encodes each key and value and appends them to the SDK
				// address.
				var url = QueryHelpers.AddQueryString("https://www.paypal.com/sdk/js", queryParams);

				eventMessage.Helper.AddScriptParts(ResourceLocation.Footer, url, string.Empty, true);
				// The plugin's own helper script is registered after the SDK script, in the same
				// footer location.
				eventMessage.Helper.AddScriptParts(ResourceLocation.Footer, "~/Plugins/ObneRia.Nop.Plugins.RealOnePageCheckout/Scripts/paymentMethodScripts/paypalSmartPaymentButtons.js", string.Empty, true);
			}
		}
    }
}
