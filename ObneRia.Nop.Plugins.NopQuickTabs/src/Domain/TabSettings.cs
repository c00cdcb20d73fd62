/*
 * Plugin settings stored through the settings service. They include flags for the built-in product
 * tabs, automatic integration, AJAX loading, and a theme name.
 */
using Nop.Core.Configuration;

namespace ObneRia.Nop.Plugins.NopQuickTabs.Domain
{
	public class TabSettings : ISettings
	{
		#region [Properties]
		public bool EnableProductFullDescriptionTab { get; set; }
		public bool EnableProductSpecificationsTab { get; set; }
		public bool EnableProductReviewsTab { get; set; }

		public bool EnableAutomaticIntegration { get; set; }
		public string Theme { get; set; }

		public bool EnableAjax { get; set; }

		#endregion

		#region [Ctor]
		public TabSettings()
		{
		}
		#endregion
	}
}
