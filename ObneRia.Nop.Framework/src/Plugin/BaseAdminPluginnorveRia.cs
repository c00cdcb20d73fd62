/*
 * Base for plugins with admin pages. It adds a node for the plugin, with one child per menu item,
 * under a parent node that plugins share in the admin site map. It creates a permission to manage
 * the plugin and grants it to the administrators role. It also offers a directory check that
 * appends read, write or existence problems to a warnings model. Services are resolved from the
 * engine each time a property is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Security;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Web.Framework.Menu;
using ObneRia.Nop.Framework.Areas.Admin.Models;

namespace ObneRia.Nop.Framework.Plugin
{
    /// <summary>
    /// A plugin with admin pages: its menu items go under the parent node in the admin menu.
    /// </summary>
    public abstract class BaseAdminPluginnorveRia : BasePluginnorveRia, IAdminMenuPlugin
    {
        private readonly List<MenuItemnorveRia> _menuItems;
        private readonly string _resourceName;

        protected BaseAdminPluginnorveRia(List<MenuItemnorveRia> menuItems, string resourceName, string systemName, bool isTrialVersion, string urlInStore)
            : base(systemName)
        {
            // A null list gives a plugin node with no children.
            _menuItems = menuItems ?? new List<MenuItemnorveRia>();
            _resourceName = resourceName;
            PluginFolderName = systemName;
            IsTrialVersion = isTrialVersion;
            UrlInStore = urlInStore;
        }

        public string PluginFolderName { get; }

        public bool IsTrialVersion { get; }

        public string UrlInStore { get; }

        /// <summary>
        /// Plugins with the same parent name share one node: the first to run adds it, and the
        /// others find it.
        /// </summary>
        protected virtual string ParentNodeSystemName => "norveRia";

        protected INopFileProvider NopFileProvider => EngineContext.Current.Resolve<INopFileProvider>();

        protected ILocalizationService LocalizationService => EngineContext.Current.Resolve<ILocalizationService>();

        /// <summary>
        /// The store's URL, ending with "/".
        /// </summary>
        protected string StoreLocation => EngineContext.Current.Resolve<IWebHelper>().GetStoreLocation();

        public async Task ManageSiteMapAsync(SiteMapNode rootNode)
        {
            // Only the root's direct children are searched for the parent.
            var parentNode = rootNode.ChildNodes.FirstOrDefault(x => x.SystemName == ParentNodeSystemName);

            if (parentNode == null)
            {
                // A new parent node uses its system name as its title, not a localized text.
                parentNode = new SiteMapNode { SystemName = ParentNodeSystemName, Title = ParentNodeSystemName };
                rootNode.ChildNodes.Add(parentNode);
            }

            var pluginNode = new SiteMapNode
            {
                SystemName = PluginFolderName,
                Title = await LocalizationService.GetResourceAsync(_resourceName)
            };

            foreach (var menuItem in _menuItems)
            {
                // Each item's SubMenuName serves as both the system name and the resource key for
                // the title. A relative path "Plugin/Configure" gives the URL
                // "/Admin/Plugin/Configure".
                pluginNode.ChildNodes.Add(new SiteMapNode
                {
                    SystemName = menuItem.SubMenuName,
                    Title = await LocalizationService.GetResourceAsync(menuItem.SubMenuName),
                    Url = "/Admin/" + menuItem.SubMenuRelativePath
                });
            }

            parentNode.ChildNodes.Add(pluginNode);
        }

        public static string GetManagePluginPermissionSystemName(string pluginSystemName)
        {
            // For "MyPlugin" this gives "ObneRia.ManagePlugin.MyPlugin".
            return "ObneRia.ManagePlugin." + pluginSystemName;
        }

        /// <summary>
        /// Makes sure the permission to manage this plugin exists and is granted to the
        /// administrators.
        /// </summary>
        public async Task SetupPermissionRecordsAsync()
        {
            var permissionRepository = EngineContext.Current.Resolve<IRepository<PermissionRecord>>();
            var systemName = GetManagePluginPermissionSystemName(PluginSystemName);

            // An existing permission ends the method, so the role mapping is only added together
            // with a new permission.
            if (permissionRepository.Table.Any(p => p.SystemName == systemName))
            {
                return;
            }

            var permission = new PermissionRecord
            {
                Name = "Admin area. Manage " + PluginSystemName,
                SystemName = systemName,
                Category = "Plugin"
            };
            // The permission is inserted first because the mapping below reads its Id.
            await permissionRepository.InsertAsync(permission);

            var administrators = EngineContext.Current.Resolve<IRepository<CustomerRole>>().Table
                .FirstOrDefault(r => r.SystemName == NopCustomerDefaults.AdministratorsRoleName);

            // Without an administrators role, the permission exists but no role is granted it.
            if (administrators != null)
            {
                await EngineContext.Current.Resolve<IRepository<PermissionRecordCustomerRoleMapping>>()
                    .InsertAsync(new PermissionRecordCustomerRoleMapping { PermissionRecordId = permission.Id, CustomerRoleId = administrators.Id });
            }
        }

        public virtual Task<WarningsModel> WarningsAsync()
        {
            return Task.FromResult(new WarningsModel());
        }

        protected void CheckIfDirectoryExistsAndHasCorrectPermissions(string path, WarningsModel warnings, bool checkRead, bool checkWrite)
        {
            // A missing directory gives one warning, and the read and write checks are skipped.
            if (!Directory.Exists(path))
            {
                warnings.Warnings.Add($"The directory {path} does not exist.");
                return;
            }

            if (checkRead)
            {
                try
                {
                    // Any forces the listing to run so access errors surface; its result is not
                    // needed.
                    Directory.EnumerateFileSystemEntries(path).Any();
                }
                catch (Exception)
                {
                    warnings.Warnings.Add($"The directory {path} cannot be read.");
                }
            }

            if (checkWrite)
            {
                // A random file name keeps the test from overwriting an existing file. If the
                // delete throws, the written file stays and a warning is still added.
                var testFile = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");

                try
                {
                    File.WriteAllText(testFile, string.Empty);
                    File.Delete(testFile);
                }
                catch (Exception)
                {
                    warnings.Warnings.Add($"The directory {path} cannot be written.");
                }
            }
        }
    }
}
