namespace ObneRia.Nop.Mappings
{
    /// <summary>
    /// Shared names for the plugin. PluginSystemName has to equal PluginFolderName for the plugin
    /// to work. NameCompatability maps EntityMapping and EntityWidgetMapping to the table names
    /// below, so renaming one makes those entities read and write a different table. Several list
    /// views share the view name "List", so a change to one of those constants leaves the others as
    /// they are.
    /// </summary>
    public class Constants
    {
        #region Core

        /// <summary>
        /// Controllers location name.
        /// </summary>
        public const string ControllersNamespace = "ObneRia.Nop.Mappings.Controllers";

        /// <summary>
        /// Plugin folder name.
        /// </summary>
        public const string PluginFolderName = "ObneRia.Nop.Mappings";
        
        /// <summary>
        /// Name of the plugin, must be the same as the plugin folder name, in order to work.
        /// </summary>
        public const string PluginSystemName = "ObneRia.Nop.Mappings";

        /// <summary>
        /// Plugin name.
        /// </summary>
        public const string PluginName = "Nop Mappings";

        /// <summary>
        /// Plugin resources, located in nop database.
        /// </summary>
        public const string PluginResourceName = "ObneRia.Mappings";

        #endregion

        #region Views

        /// <summary>
        /// View constant for the plugin configuration page
        /// </summary>
        public const string ViewAdminProductMappingsList = "List";

        /// <summary>
        /// View constant for the plugin configuration page
        /// </summary>
        public const string ViewAdminProductMappingsAdd = "ProductAdd";

        /// <summary>
        /// View constant for the plugin configuration page
        /// </summary>
        public const string ViewAdminProductMappingsAddPopup = "ProductAddPopup";

        /// <summary>
        /// Selecting the Categories data view constant
        /// </summary>
        public const string ViewAdminCategoryMappingsList = "List";

        /// <summary>
        /// View popup constant
        /// </summary>
        public const string ViewAdminCategoryMappingsAddPopup = "CategoryAddPopup";

        /// <summary>
        /// Selecting the Allowed Manufacturers data view constant
        /// </summary>
        public const string ViewAdminManufacturerMappingsList = "List";

        /// <summary>
        /// View popup constant
        /// </summary>
        public const string ViewAdminManufacturerMappingsAddPopup = "ManufacturerAddPopup";

        /// <summary>
        /// Selecting the Allowed Vendors data view constant
        /// </summary>
        public const string ViewAdminVendorMappingsList = "List";

        /// <summary>
        /// View popup constant
        /// </summary>
        public const string ViewAdminVendorMappingsAddPopup = "VendorAddPopup";

        /// <summary>
        /// Selecting the Blog Posts and News for the widgets
        /// </summary>
        public const string ViewAdminWidgetMappingsList = "List";

        #endregion

        #region Table names

        /// <summary>
        /// Mapping table name
        /// </summary>
        public const string ENTITY_MAPPING_TABLE = "SS_MAP_EntityMapping";

        /// <summary>
        /// Entity widget mapping table name.
        /// </summary>
        public const string ENTITY_WIDGET_MAPPING_TABLE = "SS_MAP_EntityWidgetMapping";

        #endregion
    }
}
