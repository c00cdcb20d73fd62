/*
 * Holds the string constants used across the conditions plugin: the controller namespace, plugin
 * identity names, admin view names and database table names, plus one cache key for entity
 * conditions looked up by type.
 */
using Nop.Core.Caching;
using ObneRia.Nop.Conditions.Domain;

namespace ObneRia.Nop.Conditions
{
    public class Constants
    {
        public const string ControllersNamespace = "ObneRia.Nop.Conditions.Controllers";
        public const string PluginFolderName = "ObneRia.Nop.Conditions";
        /// <summary>
        /// PluginSystemName also begins the cache key built below, so changing it renames those
        /// cached entries.
        /// </summary>
        public const string PluginSystemName = "ObneRia.Nop.Conditions";
        public const string PluginName = "Nop Conditions";
        public const string PluginResourceName = "ObneRia.Conditions";

        /// <summary>
        /// Short view names such as Create, List and ProductOverrides carry no path, unlike the two
        /// full paths, so MVC's usual view lookup resolves them for the calling controller.
        /// </summary>
        public const string ViewAdminConditionCreate = "Create";
        public const string ViewAdminConditionEdit = "Edit";
        /// <summary>
        /// Full paths point into the ObneRia.Core plugin's views, not this plugin's folder, so
        /// that plugin must be present for these views to resolve.
        /// </summary>
        public const string ViewAdminConditionCreateOrUpdate = "~/Plugins/ObneRia.Core/Areas/Admin/Views/Components/ConditionsAdmin/_CreateOrUpdate.cshtml";
        public const string ViewAdminConditionsList = "List";
        public const string ViewAdminCondition = "~/Plugins/ObneRia.Core/Areas/Admin/Views/Components/ConditionsAdmin/Condition.cshtml";

        public const string ViewAdminProductOverrides = "ProductOverrides";
        public const string ViewAdminProductOverridesPopup = "ProductOverridesPopup";

        public const string ViewAdminCustomerOverrides = "CustomerOverrides";
        public const string ViewAdminCustomerOverridesPopup = "CustomerOverridesPopup";

        // Db tableNames
        public const string CONDITION_TABLE_NAME = "SS_C_Condition";
        /// <summary>
        /// All six table names share the SS_C_ prefix.
        /// </summary>
        public const string CONDITION_GROUP_TABLE_NAME = "SS_C_ConditionGroup";
        public const string CONDITION_STATEMENT_TABLE_NAME = "SS_C_ConditionStatement";
        public const string ENTITY_CONDITION_TABLE_NAME = "SS_C_EntityCondition";

        public const string PRODUCT_OVERRIDE_TABLE_NAME = "SS_C_ProductOverride";
        public const string CUSTOMER_OVERRIDE_TABLE_NAME = "SS_C_CustomerOverride";

        /// <summary>
        /// The doubled braces leave a literal {0} placeholder in the key for a type value supplied
        /// later. The EntityCondition AllPrefix tag lets removal by that prefix clear these
        /// entries, and each read of the property builds a new CacheKey.
        /// </summary>
        public static CacheKey EntityConditionsByTypeCacheKey => new CacheKey($"{PluginSystemName}.Entity.Type.Conditions.{{0}}", NopEntityCacheDefaults<EntityCondition>.AllPrefix);
    }
}
