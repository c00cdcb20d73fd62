/*
 * Prepares and removes the condition data tied to one entity type by delegating to the
 * entity-condition and condition services. Install only clears leftover links for the type, while
 * uninstall deletes the linked conditions before the links.
 */
using ObneRia.Nop.Framework.Domain.Enums;
using System.Threading.Tasks;

namespace ObneRia.Nop.Conditions.Services
{
	public class ConditionsInstallerService : IConditionsInstallerService
	{
		private readonly IEntityConditionService _entityConditionService;
		private readonly IConditionService _conditionService;

		public ConditionsInstallerService(IEntityConditionService entityConditionService,
			IConditionService conditionService)
		{
			this._entityConditionService = entityConditionService;
			this._conditionService = conditionService;
		}

		public async Task InstallConditionsForEntityAsync(EntityType entityType)
		{
			await _entityConditionService.DeleteEntityConditionsByEntityTypeAsync(entityType);
		}

		public async Task UnInstallConditionsForEntityAsync(EntityType entityType)
		{
			var conditionsForEntity = await _entityConditionService.GetAllConditionsByEntityTypeAsync(entityType);
			foreach (var condition in conditionsForEntity)
			{
				await _conditionService.DeleteConditionAsync(condition);
			}

			// Links go last because the lookup above finds conditions through them; removing the
			// links first would leave the conditions undeleted.
			await _entityConditionService.DeleteEntityConditionsByEntityTypeAsync(entityType);
		}
	}
}
