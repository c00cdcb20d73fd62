/*
 * Answers plugin permission checks by handing the permission service the permission system name
 * that BaseAdminPluginnorveRia derives from the plugin's system name.
 */
using System.Threading.Tasks;
using Nop.Services.Security;
using ObneRia.Nop.Framework.Plugin;

namespace ObneRia.Nop.Framework.Helpers
{
    public class AccessControlHelper : IAccessControlHelper
    {
        private readonly IPermissionService _permissionService;

        public AccessControlHelper(IPermissionService permissionService)
        {
            _permissionService = permissionService;
        }

        /// <summary>
        /// The permission record the plugin sets up when the store starts.
        /// </summary>
        public async Task<bool> HasManagePluginPermissionAsync(string pluginSystemName)
        {
            return await _permissionService.AuthorizeAsync(BaseAdminPluginnorveRia.GetManagePluginPermissionSystemName(pluginSystemName));
        }
    }
}
