/*
 * Fixed identifiers for the plugin: its display name, resource key, system and folder names, store
 * page address, and the single admin submenu entry that points at the settings page.
 */
using ObneRia.Nop.Framework.Plugin;
using System.Collections.Generic;

namespace ObneRia.Nop.Plugins.RealOnePageCheckout.Infrastructure.Constants
{
	public class Plugin
	{
		public const string Name = "Nop Real One Page Checkout";

		public const string ResourceName = "ObneRia.Plugins.RealOnePageCheckout.Admin.Menu.MenuName";

		public const string SystemName = "ObneRia.Nop.Plugins.RealOnePageCheckout";

		public const string FolderName = "ObneRia.Nop.Plugins.RealOnePageCheckout";

		public const string UrlInStore = "http://www.checkout-addons.example/one-page-checkout-plugin-for-nopcommerce";

		public static List<MenuItemnorveRia> MenuItems
		{
			get
			{
				// A new list is built on every read, so a caller that changes it does not affect
				// later reads.
				var menuItems = new List<MenuItemnorveRia>();

				menuItems.Add(new MenuItemnorveRia
                {
					SubMenuName = "ObneRia.RealOnePageCheckout.Admin.Submenus.Settings",
					SubMenuRelativePath = "RealOnePageCheckoutPluginAdmin/Settings"
				});

				return menuItems;
			}
		}

		public static bool IsTrialVersion => false;
	}
}
