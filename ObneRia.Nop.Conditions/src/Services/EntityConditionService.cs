/*
 * Stores and queries the records that link conditions to an entity type, through the
 * entity-condition and condition repositories. Single insert, update and delete write through the
 * repository and then publish the matching entity event. The bulk delete by type sends each row
 * through the single delete, so every removed row raises its own event.
 */
using Nop.Core.Caching;
using Nop.Core.Events;
using Nop.Data;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Framework.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObneRia.Nop.Conditions.Services
{
	public class EntityConditionService : IEntityConditionService
	{
		private readonly IRepository<EntityCondition> _entityConditionRepository;
		private readonly IRepository<Domain.Condition> _conditionRepository;
		private readonly IEventPublisher _eventPublisher;

		public EntityConditionService(IRepository<EntityCondition> entityConditionRepository,
			IRepository<Domain.Condition> conditionRepository,
			IEventPublisher eventPublisher)
		{
			this._entityConditionRepository = entityConditionRepository;
			this._conditionRepository = conditionRepository;
			this._eventPublisher = eventPublisher;
		}

		#region Public methods

		public async Task<IList<EntityCondition>> GetAllEntityConditionsAsync()
		{
			var entityConditionsFromRepo = await _entityConditionRepository.GetAllAsync(query =>
			{
				return query.Select(ec => ec);
			}, getCacheKey => null);

			return entityConditionsFromRepo;
		}

		public async Task<EntityCondition> GetEntityConditionByIdAsync(int id)
		{
			// Loads every record and filters in memory; returns null when no record has the id.
			return (await GetAllEntityConditionsAsync()).FirstOrDefault(x => x.Id == id);
		}

		public async Task<IList<Domain.Condition>> GetAllConditionsByEntityTypeAsync(EntityType entityType)
		{
			// An inner join on ConditionId leaves out conditions with no link of this type, and a
			// condition linked several times to the type appears once per link; no match gives an
			// empty list.
			return await (from condition in _conditionRepository.Table
							  join entityCondition in _entityConditionRepository.Table on condition.Id equals entityCondition.ConditionId
							  where entityCondition.EntityType == entityType
							  select condition).ToListAsync();
		}

		public async Task InsertEntityConditionAsync(EntityCondition entityCondition)
		{
			if (entityCondition == null)
			{
				throw new ArgumentNullException(nameof(entityCondition));
			}

			// The event below follows this write, so a failing insert raises no event.
			await _entityConditionRepository.InsertAsync(entityCondition);

			//event notification
			await _eventPublisher.EntityInsertedAsync(entityCondition);
		}

		public async Task UpdateEntityConditionAsync(EntityCondition entityCondition)
		{
			if (entityCondition == null)
			{
				throw new ArgumentNullException(nameof(entityCondition));
			}

			await _entityConditionRepository.UpdateAsync(entityCondition);

			//event notification
			await _eventPublisher.EntityUpdatedAsync(entityCondition);
		}

		public async Task DeleteEntityConditionAsync(EntityCondition entityCondition)
		{
			if (entityCondition == null)
			{
				throw new ArgumentNullException(nameof(entityCondition));
			}

			await _entityConditionRepository.DeleteAsync(entityCondition);

			//event notification
			await _eventPublisher.EntityDeletedAsync(entityCondition);
		}

		public async Task DeleteEntityConditionsByEntityTypeAsync(EntityType entityType)
		{
			// ToList loads the matching rows before deleting, so the loop does not run against a
			// live query over the table it is changing.
			var ecForDelete = _entityConditionRepository.Table
				.Where(entityCondition => entityCondition.EntityType == entityType)
				.ToList();

			foreach (var entityCondition in ecForDelete)
			{
				await DeleteEntityConditionAsync(entityCondition);
			}
		}
		#endregion
	}
}
