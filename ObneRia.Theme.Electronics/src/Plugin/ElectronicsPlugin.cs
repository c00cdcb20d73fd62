/*
 * Defines the Electronics theme as an admin plugin on the shared base. It passes the base one menu
 * item for the theme settings page, the strings "NopToLive" and "Electronics", and a null object
 * context. On install it also writes a default value for the category navigation setting.
 */
using System.Collections.Generic;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using ObneRia.Nop.Framework.Data;
using ObneRia.Nop.Framework.Plugin;

namespace ObneRia.Theme.Electronics.Plugin
{
    public class ElectronicsPlugin : BaseAdminPluginnorveRia
    {
        #region Fields

        /// <summary>
        /// Static because it is passed to the base constructor, and an instance field cannot be
        /// used in that call.
        /// </summary>
        private static readonly List<MenuItemnorveRia> notMenuItems =
            new List<MenuItemnorveRia>
            {
                new MenuItemnorveRia
                {
                     // The relative path points to the Settings action of
                     // ElectronicsThemeAdminController.
                     SubMenuName = "Settings",
                     SubMenuRelativePath = "Admin/ElectronicsThemeAdmin/Settings"
                }
            };

        #endregion

        #region Constructor

        public ElectronicsPlugin()
            : base(notMenuItems, "NopToLive", "Electronics", (BasenorveRiaObjectContext)null)
        {

        }

        #endregion

        #region Protected Methods

        protected override void InstallAdditionalSettings()
        {
            // Resolved from the engine container because the plugin gets no services through its
            // constructor.
            ISettingService settingService = EngineContext.Current.Resolve<ISettingService>();

            // The key has the form ElectronicsThemeSettings.PropertyName, so
            // ElectronicsThemeSettings loads it as DefaultCategoryNavigationEnabled. The default
            // is false, and the final argument asks for the settings cache to be cleared.
            settingService.SetSetting<bool>("ElectronicsThemeSettings.DefaultCategoryNavigationEnabled", false, true);
        }

        #endregion
    }
}
