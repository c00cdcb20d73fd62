/*
 * A type-filter attribute for admin actions: MVC builds the nested filter per use, passing the
 * attribute's Arguments into its constructor, and the filter resolves its services from the
 * request on each authorization. The general manage-plugins permission is checked first and the
 * plugin's own permission only after it passes, so either failing ends the request with a 403
 * result. Nothing is set when access is allowed, which lets the action run.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Nop.Services.Security;
using ObneRia.Nop.Framework.Helpers;

namespace ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes
{
    /// <summary>
    /// Lets through who may manage plugins and, unless the plugin's own permission is ignored or no
    /// plugin is named, who may manage that plugin; others get 403.
    /// </summary>
    public class ManagePluginsAdminAuthorizeAttribute : TypeFilterAttribute
    {
        public ManagePluginsAdminAuthorizeAttribute(string pluginSystemName, bool ignorePluginPermission)
            : base(typeof(ManagePluginsAdminAuthorizeFilter))
        {
            // These values feed the nested filter's constructor, so they must stay in step with
            // its parameters, a string and then a bool.
            Arguments = new object[] { pluginSystemName, ignorePluginPermission };
        }

        private class ManagePluginsAdminAuthorizeFilter : IAsyncAuthorizationFilter
        {
            private readonly string _pluginSystemName;
            private readonly bool _ignorePluginPermission;

            public ManagePluginsAdminAuthorizeFilter(string pluginSystemName, bool ignorePluginPermission)
            {
                _pluginSystemName = pluginSystemName;
                _ignorePluginPermission = ignorePluginPermission;
            }

            public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
            {
                var services = context.HttpContext.RequestServices;
                // When this check fails, the plugin check below is skipped and the request is
                // refused at once.
                var allowed = await services.GetRequiredService<IPermissionService>().AuthorizeAsync(StandardPermissionProvider.ManagePlugins);

                // Example: allowed is true, ignorePluginPermission is false and the name is
                // non-empty, so the plugin permission decides the result; with an empty name or
                // the ignore flag set, the general permission alone decides.
                if (allowed && !_ignorePluginPermission && !string.IsNullOrEmpty(_pluginSystemName))
                {
                    allowed = await services.GetRequiredService<IAccessControlHelper>().HasManagePluginPermissionAsync(_pluginSystemName);
                }

                if (!allowed)
                {
                    // Setting a result short-circuits the pipeline; leaving Result null lets the
                    // request continue to the action.
                    context.Result = new StatusCodeResult(403);
                }
            }
        }
    }
}
