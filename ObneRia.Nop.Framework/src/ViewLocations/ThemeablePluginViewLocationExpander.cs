/*
 * Lets Razor search plugin and theme folders before its default view locations. PopulateValues
 * runs first for each view lookup and writes three strings into context.Values: the request's
 * theme, the plugin folder and the controller that the current one copies. ExpandViewLocations
 * then reads those three strings back and builds an ordered list of paths. Because Razor caches
 * the locations it finds by these values, each distinct combination of theme, plugin and duplicate
 * has its own cache entry. The theme must already be in HttpContext.Items under ThemeItemKey
 * before the view is found.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.ViewComponents;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;
using Nop.Services.Plugins;

namespace ObneRia.Nop.Framework.ViewLocations
{
    /// <summary>
    /// Views of a plugin's controllers and view components are looked for in the plugin's folder,
    /// the working theme's copy first; a duplicate controller also finds the views of the controller
    /// it copies. A library of the suite that is no plugin keeps its views in the folder named after
    /// its assembly.
    /// </summary>
    public class ThemeablePluginViewLocationExpander : IViewLocationExpander
    {
        /// <summary>
        /// Other code must store the theme name under this key in HttpContext.Items. A missing
        /// entry, or one that is not a string, gives an empty theme, and then no theme folder is
        /// searched.
        /// </summary>
        public const string ThemeItemKey = "ObneRia.StoreTheme";
        /// <summary>
        /// These three keys name entries in context.Values. They must stay stable, because
        /// ExpandViewLocations reads the values back under the same names.
        /// </summary>
        private const string ThemeKey = "obneria-theme";
        private const string PluginKey = "obneria-plugin";
        private const string DuplicateOfKey = "obneria-duplicate-of";

        public void PopulateValues(ViewLocationExpanderContext context)
        {
            var httpContext = context.ActionContext.HttpContext;
            context.Values[ThemeKey] = httpContext.Items[ThemeItemKey] as string ?? string.Empty;

            // Only controller actions get plugin and duplicate values. For other descriptors only
            // the theme is set.
            if (context.ActionContext.ActionDescriptor is ControllerActionDescriptor action)
            {
                var assembly = action.ControllerTypeInfo.Assembly;

                // A view component's views are looked for in the folder of the plugin it belongs to.
                if (context.ViewName.StartsWith("Components/", System.StringComparison.Ordinal))
                {
                    // For the view name "Components/Slider/Default", Split gives "Components",
                    // "Slider" and "Default", so "Slider" is matched against ShortName. If no
                    // component matches, or no provider is registered, the controller's assembly
                    // is kept.
                    var componentName = context.ViewName.Split('/')[1];
                    assembly = httpContext.RequestServices.GetService<IViewComponentDescriptorCollectionProvider>()?.ViewComponents.Items
                        .FirstOrDefault(d => d.ShortName == componentName)?.TypeInfo.Assembly ?? assembly;
                }

                // The plugin is found by the assembly of its PluginType. With no plugin service,
                // or no match, descriptor is null.
                var descriptor = httpContext.RequestServices.GetService<IPluginService>()?.GetPluginDescriptors()
                    .FirstOrDefault(d => d.PluginType.Assembly == assembly);
                var libraryFolder = assembly.GetName().Name;
                var fileProvider = httpContext.RequestServices.GetService<INopFileProvider>();
                // Suppose a library assembly is named Lib and has no plugin descriptor. The value
                // becomes "Lib" only when ~/Plugins/Lib exists; otherwise it is empty, and no
                // plugin path is added later.
                context.Values[PluginKey] = descriptor?.SystemName ??
                    (fileProvider != null && fileProvider.DirectoryExists(fileProvider.MapPath($"~/Plugins/{libraryFolder}")) ? libraryFolder : string.Empty);
                // GetDuplicateOfControllerName matches names case-insensitively and returns null
                // for a controller that copies none; null is stored as empty.
                context.Values[DuplicateOfKey] = httpContext.RequestServices.GetService<IViewLocationsManager>()?
                    .GetDuplicateOfControllerName(action.ControllerName) ?? string.Empty;
            }
        }

        public IEnumerable<string> ExpandViewLocations(ViewLocationExpanderContext context, IEnumerable<string> viewLocations)
        {
            // A key that was never set (any non-controller action) leaves null, which
            // IsNullOrEmpty treats like empty.
            context.Values.TryGetValue(ThemeKey, out var theme);
            context.Values.TryGetValue(PluginKey, out var plugin);
            context.Values.TryGetValue(DuplicateOfKey, out var duplicateOf);
            var locations = new List<string>();

            if (!string.IsNullOrEmpty(plugin))
            {
                // For the area "Admin" this becomes "Areas/Admin/"; with no area it is empty, so
                // paths have no area segment.
                var area = string.IsNullOrEmpty(context.AreaName) ? string.Empty : $"Areas/{context.AreaName}/";

                if (!string.IsNullOrEmpty(theme))
                {
                    // {1} is the controller name and {0} the view name; doubled braces keep them
                    // literal inside the interpolated string. For plugin P, theme T, controller
                    // Home and view Index, the path is
                    // ~/Plugins/P/Themes/T/Views/Home/Index.cshtml.
                    locations.Add($"~/Plugins/{plugin}/Themes/{theme}/{area}Views/{{1}}/{{0}}.cshtml");
                }

                locations.Add($"~/Plugins/{plugin}/{area}Views/{{1}}/{{0}}.cshtml");

                if (!string.IsNullOrEmpty(duplicateOf))
                {
                    // When no view is found in the controller's own folder, the copied
                    // controller's folder is tried, first inside the plugin and then in the
                    // application's Views.
                    locations.Add($"~/Plugins/{plugin}/{area}Views/{duplicateOf}/{{0}}.cshtml");
                    locations.Add($"~/{area}Views/{duplicateOf}/{{0}}.cshtml");
                }

                // Shared is searched only after every controller-specific folder.
                locations.Add($"~/Plugins/{plugin}/{area}Views/Shared/{{0}}.cshtml");
            }

            // A plugin's view component may render on any page: its views are looked for in every
            // plugin folder.
            if (context.ViewName.StartsWith("Components/", System.StringComparison.Ordinal))
            {
                // Each plugin descriptor adds one Shared path, in the order GetPluginDescriptors
                // returns them. Without a plugin service nothing is added.
                var area = string.IsNullOrEmpty(context.AreaName) ? string.Empty : $"Areas/{context.AreaName}/";
                locations.AddRange(context.ActionContext.HttpContext.RequestServices.GetService<IPluginService>()?.GetPluginDescriptors()
                    .Select(d => $"~/Plugins/{d.SystemName}/{area}Views/Shared/{{0}}.cshtml") ?? Enumerable.Empty<string>());
            }

            // The store theme's folders come after all plugin paths, so a plugin's view is chosen
            // before a theme view of the same name.
            if (!string.IsNullOrEmpty(theme))
            {
                locations.Add($"~/Themes/{theme}/Views/{{1}}/{{0}}.cshtml");
                locations.Add($"~/Themes/{theme}/Views/Shared/{{0}}.cshtml");
            }

            // Razor's own locations stay last as the final fallback. Paths that appear twice are
            // not removed.
            return locations.Concat(viewLocations);
        }
    }
}
