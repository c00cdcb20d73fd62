/*
 * Checks a plugin's own manage permission by its system name.
 */
using System.Threading.Tasks;

namespace ObneRia.Nop.Framework.Helpers
{
    public interface IAccessControlHelper
    {
        Task<bool> HasManagePluginPermissionAsync(string pluginSystemName);
    }
}
