using Nop.Data;
using ObneRia.Nop.Framework.Domain.Enums;
using System.Threading.Tasks;

namespace ObneRia.Nop.Conditions.Services
{
	/// <summary>
	/// Install service for the conditions component
	/// </summary>
	public interface IConditionsInstallerService
	{
		/// <summary>
		/// Install the conditions component for an entity
		/// </summary>
		/// <param name="entityType">A value of the EntityType enum</param>
		/// <returns>Task</returns>
		Task InstallConditionsForEntityAsync(EntityType entityType);

		/// <summary>
		/// Uninstalls the conditions added for an entity
		/// </summary>
		/// <param name="entityType">A value of the EntityType enum</param>
		/// <returns>Task</returns>
		Task UnInstallConditionsForEntityAsync(EntityType entityType);
	}
}
