/*
 * Holds the plugin name, store URL and extra message for a trial.
 */
namespace ObneRia.Nop.Framework.Trial
{
	public class TrialData
	{
		public string PluginName { get; set; }

		public string PluginUrlInStore { get; set; }

		public string AdditionalMessage { get; set; }
	}
}
