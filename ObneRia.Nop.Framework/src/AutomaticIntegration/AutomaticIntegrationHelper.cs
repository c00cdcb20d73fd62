/*
 * Adds or removes one plugin's view folders in the view location lists of the registered
 * IViewEnginenorveRia engine. An AutomaticIntegrationInfo supplies the plugin folder name and
 * flags that pick which location kinds are affected. The enable flag chooses between the two
 * branches. Each location format is built from the plugin system name, and every add or remove is
 * first checked against the engine's current lists, so repeated calls with the same arguments
 * leave the lists unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ObneRia.Nop.Framework.ViewEngines;

namespace ObneRia.Nop.Framework.AutomaticIntegration
{
    public class AutomaticIntegrationHelper
    {
        /// <summary>
        /// Returns the first engine in the global MVC engine collection that implements
        /// IViewEnginenorveRia, or null if none is registered. The engine is looked up again on
        /// every call.
        /// </summary>
        private static IViewEnginenorveRia GetViewEnginenorveRia()
        {
            var obneRiaViewEngine =
               System.Web.Mvc.ViewEngines.Engines.Where(viewEngine => viewEngine is IViewEnginenorveRia)
                                    .Cast<IViewEnginenorveRia>().FirstOrDefault();

            return obneRiaViewEngine;
        }

        private static string GetLocationFormat(string pluginSystemName)
        {
            // Uses the Razor placeholders {0} for the view name and {1} for the controller name.
            // With a plugin folder named SomePlugin, controller Catalog and view List, the format
            // resolves to ~/Plugins/SomePlugin/Views/Catalog/List.cshtml.
            return "~/Plugins/" + pluginSystemName + "/Views/{1}/{0}.cshtml";
        }

        private static string GetPartialViewLocationFormat(string pluginSystemName)
        {
            // Partial views are searched with the same per-controller pattern as full views.
            return GetLocationFormat(pluginSystemName);
        }

        private static string GetSharedViewLocationFormat(string pluginSystemName)
        {
            // Has only the {0} placeholder, so views here are found for any controller.
            return "~/Plugins/" + pluginSystemName + "/Views/Shared/{0}.cshtml";
        }

        /// <summary>
        /// Requires an IViewEnginenorveRia engine to be registered; otherwise the lookups below get
        /// null.
        /// </summary>
        public static void SetIntegrationStatus(bool isAutomaticIntegrationEnabled,
            AutomaticIntegrationInfo automaticIntegrationInfo)
        {
            if (isAutomaticIntegrationEnabled)
            {
                #region Integrate items

                if (automaticIntegrationInfo.IntegrateView &&
                    !GetViewEnginenorveRia().ContainsViewLocationFormat(GetLocationFormat(automaticIntegrationInfo.PluginSystemName)))
                {
                    GetViewEnginenorveRia().AddViewLocationFormats(new List<string>
                               {
                                   GetLocationFormat(automaticIntegrationInfo.PluginSystemName)
                               });
                }

                if (automaticIntegrationInfo.IntegratePartialView &&
                    !GetViewEnginenorveRia().ContainsPartialViewLocationFromat(GetPartialViewLocationFormat(automaticIntegrationInfo.PluginSystemName)))
                {
                    GetViewEnginenorveRia().AddPartialViewLocationFormats(new List<string>
                               {
                                   GetPartialViewLocationFormat(automaticIntegrationInfo.PluginSystemName)
                               });
                }

                // The shared format goes into the full view list, not the partial view list.
                if (automaticIntegrationInfo.IntegrateSharedView &&
                    !GetViewEnginenorveRia().ContainsViewLocationFormat(GetSharedViewLocationFormat(automaticIntegrationInfo.PluginSystemName)))
                {
                    GetViewEnginenorveRia().AddViewLocationFormats(new List<string>
                               {
                                   GetSharedViewLocationFormat(automaticIntegrationInfo.PluginSystemName)
                               });
                }

            #endregion
            }
            else
            {
                #region Don't Integrate Items

                // Removal is also gated by the Integrate flags, so only the location kinds flagged
                // in the info are taken out.
                if (automaticIntegrationInfo.IntegrateView &&
                    GetViewEnginenorveRia().ContainsViewLocationFormat(GetLocationFormat(automaticIntegrationInfo.PluginSystemName)))
                {
                    GetViewEnginenorveRia().RemoveViewLocationFormats(new List<string>
                                  {
                                      GetLocationFormat(
                                          automaticIntegrationInfo.PluginSystemName)
                                  });
                }

                if (automaticIntegrationInfo.IntegratePartialView &&
                    GetViewEnginenorveRia().ContainsPartialViewLocationFromat(GetPartialViewLocationFormat(automaticIntegrationInfo.PluginSystemName)))
                {
                    GetViewEnginenorveRia().RemovePartialViewLocationFormats(new List<string>
                                  {
                                      GetPartialViewLocationFormat(
                                          automaticIntegrationInfo.PluginSystemName)
                                  });
                }

                if (automaticIntegrationInfo.IntegrateSharedView &&
                    GetViewEnginenorveRia().ContainsViewLocationFormat(GetSharedViewLocationFormat(automaticIntegrationInfo.PluginSystemName)))
                {
                    GetViewEnginenorveRia().RemoveViewLocationFormats(new List<string>
                                  {
                                      GetSharedViewLocationFormat(
                                          automaticIntegrationInfo.PluginSystemName)
                                  });
                }

            #endregion
            }
        }
    }
}
