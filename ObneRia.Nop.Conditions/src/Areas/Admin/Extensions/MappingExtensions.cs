/*
 * Converts between the condition domain entities and their admin view models in both directions
 * through the MapTo helper. ToModel builds a new model from an entity, while each ToEntity either
 * builds a new entity or takes a destination entity and maps the model onto it.
 */
using ObneRia.Nop.Conditions.Areas.Admin.Models;
using ObneRia.Nop.Conditions.Domain;
using ObneRia.Nop.Framework.AutoMapper;

namespace ObneRia.Nop.Conditions.Areas.Admin.Extensions
{
    public static class MappingExtensions
    {
        public static ConditionStatementModel ToModel(this ConditionStatement entity)
        {
            return entity.MapTo<ConditionStatement, ConditionStatementModel>();
        }

        public static ConditionModel ToModel(this Condition entity)
        {
            return entity.MapTo<Condition, ConditionModel>();
        }

        public static Condition ToEntity(this ConditionModel model)
        {
            return model.MapTo<ConditionModel, Condition>();
        }

        /// <summary>
        /// Takes an existing entity as the destination and returns whatever MapTo gives back for
        /// it.
        /// </summary>
        public static Condition ToEntity(this ConditionModel model, Condition destination)
        {
            return model.MapTo(destination);
        }

        public static EntityConditionModel ToModel(this EntityCondition entityCondition)
        {
            return entityCondition.MapTo<EntityCondition, EntityConditionModel>();
        }

        public static EntityCondition ToEntity(this EntityConditionModel entityConditionModel)
        {
            return entityConditionModel.MapTo<EntityConditionModel, EntityCondition>();
        }

        /// <summary>
        /// Hands the destination entity to MapTo and returns its result, as the Condition overload
        /// does.
        /// </summary>
        public static EntityCondition ToEntity(this EntityConditionModel model, EntityCondition destination)
        {
            return model.MapTo(destination);
        }
    }
}
