using System.Collections.Generic;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Data;
using Nop.Core.Caching;
using Nop.Data;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Framework.Domain.Enums;

namespace ObneRia.Nop.Conditions.Services
{
	/// <summary>
	/// EntityCondition service interface
	/// </summary>
	public interface IEntityConditionService
	{
		/// <summary>
		/// Gets all the conditions belonging to a specific entity type
		/// </summary>
		/// <param name="entityType">A value of the EntityType enum</param>
		/// <returns>List of Condition</returns>
		Task<IList<Condition>> GetAllConditionsByEntityTypeAsync(EntityType entityType);

		/// <summary>
		/// Gets all entity conditions
		/// </summary>
		/// <returns>IList of EntityCondition</returns>
		Task<IList<EntityCondition>> GetAllEntityConditionsAsync();

		/// <summary>
		/// Gets an entity condition
		/// </summary>
		/// <param name="id">EntityCondition Id</param>
		/// <returns>The found EntityCondition instance or null</returns>
		Task<EntityCondition> GetEntityConditionByIdAsync(int id);

		/// <summary>
		/// Insert a new EntityCondition
		/// </summary>
		/// <param name="entityCondition">A EntityCondition instance</param>
		Task InsertEntityConditionAsync(EntityCondition entityCondition);

		/// <summary>
		/// Updates an EntityCondition
		/// </summary>
		/// <param name="entityCondition">An EntityCondition instance</param>
		Task UpdateEntityConditionAsync(EntityCondition entityCondition);

		/// <summary>
		/// Deletes an entity condition
		/// </summary>
		/// <param name="entityCondition">An EntityCondition instance</param>
		Task DeleteEntityConditionAsync(EntityCondition entityCondition);

		/// <summary>
		/// Deletes all entity conditions by the entity type
		/// </summary>
		/// <param name="entityType">An enum value of type EntityType</param>
		Task DeleteEntityConditionsByEntityTypeAsync(EntityType entityType);
	}
}
