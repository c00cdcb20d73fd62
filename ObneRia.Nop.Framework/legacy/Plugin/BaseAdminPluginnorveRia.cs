using System.Collections.Generic;
using System.Linq;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Web.Framework.Menu;
using ObneRia.Nop.Framework.Data;

namespace ObneRia.Nop.Framework.Plugin
{
    /// <summary>
    /// A plugin with admin pages (its menu items under its own node of the admin menu) and, when it
    /// has one, its own object context, whose tables are made on install and dropped on uninstall.
    /// </summary>
    public abstract class BaseAdminPluginnorveRia : BasePluginnorveRia, IAdminMenuPlugin
    {
        private readonly IList<MenuItemnorveRia> _menuItems;
        private readonly string _pluginName;
        private readonly BasenorveRiaObjectContext _dbContext;

        protected BaseAdminPluginnorveRia(IList<MenuItemnorveRia> menuItems, string pluginName, string pluginFolderName)
            : this(menuItems, pluginName, pluginFolderName, null)
        {
        }

        protected BaseAdminPluginnorveRia(IList<MenuItemnorveRia> menuItems, string pluginName, string pluginFolderName, BasenorveRiaObjectContext dbContext)
            : base(pluginFolderName)
        {
            _menuItems = menuItems ?? new List<MenuItemnorveRia>();
            _pluginName = pluginName;
            _dbContext = dbContext;
        }

        public override void Install()
        {
            if (_dbContext != null)
            {
                _dbContext.Install();
            }

            base.Install();
        }

        public override void Uninstall()
        {
            base.Uninstall();

            if (_dbContext != null)
            {
                _dbContext.Uninstall();
            }
        }

        /// <summary>
        /// The plugin's node, titled by the resource of its name, with one child per menu item (its
        /// path taken from the application's root).
        /// </summary>
        public SiteMapNode BuildMenuItem()
        {
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();

            var pluginNode = new SiteMapNode
            {
                SystemName = PluginSystemName,
                Title = localizationService.GetResource(_pluginName)
            };

            foreach (var menuItem in _menuItems)
            {
                pluginNode.ChildNodes.Add(new SiteMapNode
                {
                    SystemName = menuItem.SubMenuName,
                    Title = localizationService.GetResource(menuItem.SubMenuName),
                    Url = "/" + menuItem.SubMenuRelativePath.TrimStart('/')
                });
            }

            return pluginNode;
        }
    }
}
