using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Framework.Domain.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Conditions.Services
{
	/// <summary>
	/// Condition service interface
	/// </summary>
	public interface IConditionService
	{
		#region Customer override

		/// <summary>
		/// Creates the override that ties this condition to this customer, or updates the one that
		/// already exists for the pair. The product version states that it removes other overrides
		/// for the condition. This contract makes no such promise, so do not assume one override
		/// per condition.
		/// </summary>
		Task CreateUpdateCustomerOverrideAsync(int conditionId, int customerId);

		/// <summary>
		/// Removes the override for a condition and customer pair. Both arguments identify the
		/// related records, not the override itself. Use the single-argument overload when only the
		/// override id is known.
		/// </summary>
		Task DeleteCustomerOverrideAsync(int conditionId, int customerId);

		/// <summary>
		/// Removes an override by its own identifier. This is not a customer id, even though both
		/// are a single int. Passing a customer id here would address whatever override happens to
		/// have that id.
		/// </summary>
		Task DeleteCustomerOverrideAsync(int id);

		/// <summary>
		/// Saves changes to an override the caller already holds, such as one fetched by id or by
		/// condition and customer. Use CreateUpdateCustomerOverrideAsync when only the two ids are
		/// at hand.
		/// </summary>
		Task UpdateCustomerOverrideAsync(CustomerOverride customerOverride);

		/// <summary>
		/// Inserts a fully built override as given. Unlike CreateUpdateCustomerOverrideAsync, it is
		/// not described as looking for an existing row. The caller must know whether the pair is
		/// already covered.
		/// </summary>
		Task InsertCustomerOverrideAsync(CustomerOverride customerOverride);

		/// <summary>
		/// Returns the customer overrides recorded for one condition. The result is a list, so it
		/// can hold overrides for several customers.
		/// </summary>
		Task<IList<CustomerOverride>> GetCustomerOverridesByConditionIdAsync(int conditionId);

		/// <summary>
		/// Looks up an override by its own identifier, the same id that
		/// DeleteCustomerOverrideAsync(int) expects.
		/// </summary>
		Task<CustomerOverride> GetCustomerOverrideByIdAsync(int id);

		/// <summary>
		/// Looks up the override for one condition and customer pair, the pair that
		/// CreateUpdateCustomerOverrideAsync and DeleteCustomerOverrideAsync(int, int) work on.
		/// </summary>
		Task<CustomerOverride> GetCustomerOverrideByConditionAndCustomerIdsAsync(int conditionId, int customerId);

		#endregion

		#region Condition Management

		/// <summary>
		/// Creates and returns an empty condition. Does not persist it in the database
		/// </summary>
		/// <returns>Condition</returns>
		Task<Condition> CreateConditionAsync();

		/// <summary>
		/// Creates a condition group inside a condition. Does not persist it in the database
		/// </summary>
		/// <param name="condition">A condition instance</param>
		/// <param name="conditionGroup">A condition group instance</param>
		Task CreateConditionGroupAsync(Condition condition, ConditionGroup conditionGroup);

		/// <summary>
		/// Creates a condition group inside a condition and persists it in the database
		/// </summary>
		/// <param name="conditionId">A condition id</param>
		/// <param name="conditionGroup">A condition group instance</param>
		Task CreateConditionGroupAsync(int conditionId, ConditionGroup conditionGroup);

		/// <summary>
		/// Creates a condition statement inside a condition group. Does not persist it in the database
		/// </summary>
		/// <param name="conditionGroup">A condition group instance</param>
		/// <param name="conditionStatement">A condition statement instance</param>
		Task CreateConditionStatementAsync(ConditionGroup conditionGroup, ConditionStatement conditionStatement);

		/// <summary>
		/// Creates a condition statement inside a condition group and persists it in the database
		/// </summary>
		/// <param name="conditionGroupId">A condition group identifier</param>
		/// <param name="conditionStatement">A condition statement instance</param>
		Task CreateConditionStatementAsync(int conditionGroupId, ConditionStatement conditionStatement);

		/// <summary>
		/// Creates a product override for a condition. If this override exists, it overrides the previous one
		/// </summary>
		/// <param name="conditionId">A condition id</param>
		/// <param name="productId">A product id</param>
		/// <remarks>
		/// This method will delete all other product overrides for this condition, despite the one specified. Thus being ensured that only one product override may exist per condition
		/// </remarks>
		Task CreateUpdateProductOverrideAsync(int conditionId, int productId);

		/// <summary>
		/// Removes a condition
		/// </summary>
		/// <param name="condition">A condition instance</param>
		Task DeleteConditionAsync(Condition condition);

		/// <summary>
		/// Removes a condition group with all its condition statements
		/// </summary>
		/// <param name="conditionGroup">A condition group instance</param>
		Task DeleteConditionGroupAsync(ConditionGroup conditionGroup);

		/// <summary>
		/// Removes a condition group with all its condition statements
		/// </summary>
		/// <param name="conditionGroupId">A condition group identifier</param>
		Task DeleteConditionGroupAsync(int conditionGroupId);

		/// <summary>
		/// Removes a condition statements
		/// </summary>
		/// <param name="conditionStatement">A condition statement instance</param>
		Task DeleteConditionStatementAsync(ConditionStatement conditionStatement);

		/// <summary>
		/// Deletes a product override for a condition
		/// </summary>
		/// <param name="conditionId">A condition id</param>
		/// <param name="productId">A product id</param>
		Task DeleteProductOverrideAsync(int conditionId, int productId);

		/// <summary>
		/// Updates a condition statement
		/// </summary>
		/// <param name="conditionStatement">A condition statement instance</param>
		Task UpdateConditionStatementAsync(ConditionStatement conditionStatement);

		#endregion

		#region Product override

		/// <summary>
		/// Deletes a product override for a condition
		/// </summary>
		/// <param name="id">A product override Id</param>
		Task DeleteProductOverrideAsync(int id);

		/// <summary>
		/// Updates a product override
		/// </summary>
		/// <param name="productOverride">A product override instance</param>
		Task UpdateProductOverrideAsync(ProductOverride productOverride);

		/// <summary>
		/// Inserts a product override
		/// </summary>
		/// <param name="productOverride">A product override instance</param>
		Task InsertProductOverrideAsync(ProductOverride productOverride);

		#endregion

		#region Service methods

		/// <summary>
		/// Gets a condition by its identifier
		/// </summary>
		/// <param name="conditionId">A condition id</param>
		/// <returns>Condition</returns>
		Task<Condition> GetConditionByIdAsync(int conditionId);

		/// <summary>
		/// Gets a condition group mapped to an actual group table
		/// </summary>
		/// <param name="conditionGroupId">A condition group id</param>
		/// <returns>ConditionGroup</returns>
		Task<ConditionGroup> GetConditionGroupByIdAsync(int conditionGroupId);

		/// <summary>
		/// Gets the default condition group by the condition identifier
		/// </summary>
		/// <param name="conditionId">A condition identifier</param>
		/// <returns>ConditionGrouop</returns>
		Task<ConditionGroup> GetDefaultConditionGroupByConditionAsync(int conditionId);

		/// <summary>
		/// Gets the condition groups for a specific condition
		/// </summary>
		/// <param name="conditionId">A condition id</param>
		/// <returns>IList of ConditionGroup</returns>
		Task<IList<ConditionGroup>> GetConditionGroupsByConditionAsync(int conditionId);

		/// <summary>
		/// Gets a condition statement with its values
		/// </summary>
		/// <param name="conditionStatementId">A condition statement id</param>
		/// <returns>ConditionStatement</returns>
		Task<ConditionStatement> GetConditionStatementByIdAsync(int conditionStatementId);

		/// <summary>
		/// Gets the condition statements within a condition group
		/// </summary>
		/// <param name="conditionCroupId">A condition group id</param>
		/// <returns>IList of ConditionStatement</returns>
		Task<IList<ConditionStatement>> GetConditionStatementsByConditionGroupAsync(int conditionCroupId);

		/// <summary>
		/// Gets the product overrides for a condition
		/// </summary>
		/// <param name="conditionId">A condition id</param>
		/// <returns>IList of ProductOverride</returns>
		Task<IList<ProductOverride>> GetProductOverridesByConditionIdAsync(int conditionId);

		/// <summary>
		/// Gets a product override by its identifier
		/// </summary>
		/// <param name="id">A product override id</param>
		/// <returns>ProductOverride</returns>
		Task<ProductOverride> GetProductOverrideByIdAsync(int id);

		/// <summary>
		/// Gets a product override for a product mapped to a condition
		/// </summary>
		/// <param name="conditionId">A condition id</param>
		/// <param name="productId">A product id</param>
		/// <returns>ProductOverride</returns>
		Task<ProductOverride> GetProductOverrideByConditionAndProductIdsAsync(int conditionId, int productId);

		/// <summary>
		/// Gets all conditions
		/// </summary>
		/// <returns>IList of Condition</returns>
		Task<IList<Condition>> GetAllConditionsAsync();

		/// <summary>
		/// Persists a condition to the database		
		/// </summary>
		/// <param name="condition">A condition instance</param>
		/// <returns>the inserted condition</returns>
		Task<Condition> CreateConditionAsync(Condition condition);

		/// <summary>
		/// Updates a condition in the database
		/// </summary>
		/// <param name="condition">A condition instance</param>
		/// <returns>the updated condition</returns>
		Task<Condition> UpdateConditionAsync(Condition condition);

		/// <summary>
		/// Gets the condition for an entity based on its corresponding type and Id
		/// </summary>
		/// <param name="entityType">A value of the EntityType enum</param>
		/// <param name="entityId">An entity Id</param>
		/// <param name="isActive">true to retrieve the active condition, otherwise false. Default value is false</param>
		/// <returns>Condition</returns>
		Task<Condition> GetConditionByEntityTypeAndEntityIdAsync(EntityType entityType, int entityId, bool isActive = false);

		/// <summary>
		/// Copies an entity's condition to another
		/// </summary>
		/// <param name="entityType">A value of the EntityType enum</param>
		/// <param name="originalEntityId">The id of the entity for which the condition should be copied</param>
		/// <param name="newEntityId">Then id of the entity to which the condition should be copied to</param>
		Task CopyConditionAsync(EntityType entityType, int originalEntityId, int newEntityId);

		#endregion
	}
}
