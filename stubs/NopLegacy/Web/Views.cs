// Stand-in for the older host platform: the theme of the store, the Razor view engine that finds
// the views of the store's theme (~/Themes/{theme}/) and a plugin controller's views in its plugin
// folder, and the pager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Nop.Core.Domain;
using Nop.Core.Infrastructure;
using Nop.Core.Plugins;

namespace Nop.Web.Framework.Themes
{
    /// <summary>
    /// Works out the store's theme name from its settings, with DefaultClean when none is set.
    /// Looks for Razor views first in that theme's folder, then in the plugin folder of the
    /// controller's assembly, and for a master in the area and shared master locations. Also holds
    /// the pager's state: which parts it shows, the window of page numbers around the current page,
    /// and the link for each page.
    /// </summary>
    public interface IThemeContext
    {
        string WorkingDesktopTheme { get; }
    }

    public class ThemeContext : IThemeContext
    {
        private readonly StoreInformationSettings _storeInformationSettings;

        public ThemeContext(StoreInformationSettings storeInformationSettings)
        {
            _storeInformationSettings = storeInformationSettings;
        }

        public string WorkingDesktopTheme
        {
            get { return string.IsNullOrEmpty(_storeInformationSettings.DefaultStoreTheme) ? "DefaultClean" : _storeInformationSettings.DefaultStoreTheme; }
        }
    }

    /// <summary>
    /// The Razor view engine; on the store's pages the views of the store's theme come first, and
    /// a page takes the theme's layout (Shared/_Layout) when it has one. A view (or master) it
    /// doesn't find is then looked for in the plugin folder of the controller's assembly:
    /// ~/Plugins/{folder}/Views/{controller}/, Views/Shared/ and Views/ (a view named
    /// "{assembly}.Views.{folder}.{name}" also in Views/{folder}/).
    /// </summary>
    public class ThemeableRazorViewEngine : RazorViewEngine
    {
        public override ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
        {
            var themeView = FindInTheme(controllerContext, viewName);
            var themeLayout = string.IsNullOrEmpty(masterName) ? FindInTheme(controllerContext, "_Layout") : null;
            if (themeView != null || themeLayout != null)
            {
                var found = themeView == null ? base.FindView(controllerContext, viewName, masterName, useCache).View as RazorView : null;
                var path = themeView ?? (found != null ? found.ViewPath : FindInPluginFolder(controllerContext, viewName));
                if (path != null)
                    return new ViewEngineResult(CreateView(controllerContext, path, themeLayout ?? string.Empty), this);
            }
            var result = base.FindView(controllerContext, viewName, masterName, useCache);
            var viewPath = result.View == null ? FindInPluginFolder(controllerContext, viewName) : null;
            if (viewPath == null)
                return result;
            var masterPath = string.IsNullOrEmpty(masterName) ? string.Empty
                : FindInPluginFolder(controllerContext, masterName) ?? FindMaster(controllerContext, masterName);
            return masterPath == null ? result : new ViewEngineResult(CreateView(controllerContext, viewPath, masterPath), this);
        }

        public override ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
        {
            var themePartial = FindInTheme(controllerContext, partialViewName);
            if (themePartial != null)
                return new ViewEngineResult(CreatePartialView(controllerContext, themePartial), this);
            var result = base.FindPartialView(controllerContext, partialViewName, useCache);
            var path = result.View == null ? FindInPluginFolder(controllerContext, partialViewName) : null;
            return path == null ? result : new ViewEngineResult(CreatePartialView(controllerContext, path), this);
        }

        /// <summary>
        /// A view of the store's theme (~/Themes/{theme}/Views/{controller}/ or Shared/) for a request
        /// outside an area (the store's pages).
        /// </summary>
        private string FindInTheme(ControllerContext controllerContext, string name)
        {
            object area;
            if (name.StartsWith("~", StringComparison.Ordinal) || (controllerContext.RouteData.DataTokens.TryGetValue("area", out area) && !string.IsNullOrEmpty(area as string)))
                return null;
            var folder = "~/Themes/" + EngineContext.Current.Resolve<IThemeContext>().WorkingDesktopTheme + "/Views/";
            var controller = controllerContext.RouteData.GetRequiredString("controller");
            return new[] { folder + controller + "/" + name + ".cshtml", folder + "Shared/" + name + ".cshtml" }
                .FirstOrDefault(path => FileExists(controllerContext, path));
        }

        private string FindInPluginFolder(ControllerContext controllerContext, string name)
        {
            if (name.StartsWith("~", StringComparison.Ordinal) || controllerContext.Controller == null)
                return null;
            var assembly = controllerContext.Controller.GetType().Assembly;
            var descriptor = PluginManager.ReferencedPlugins.FirstOrDefault(d => d.PluginType.Assembly == assembly);
            if (descriptor == null)
                return null;
            var folder = "~/Plugins/" + descriptor.FolderName + "/Views/";
            var controller = controllerContext.RouteData.GetRequiredString("controller");
            var paths = new[] { folder + controller + "/" + name + ".cshtml", folder + "Shared/" + name + ".cshtml", folder + name + ".cshtml" };
            // A view named by its resource, "{assembly}.Views.{folder}.{name}": also Views/{folder}/{name}.cshtml of the plugin.
            var resource = name.LastIndexOf(".Views.", StringComparison.Ordinal);
            var dot = resource < 0 ? -1 : name.IndexOf('.', resource + 7);
            if (dot > 0)
                paths = paths.Concat(new[] { folder + name.Substring(resource + 7, dot - resource - 7) + "/" + name.Substring(dot + 1) + ".cshtml" }).ToArray();
            return paths.FirstOrDefault(path => FileExists(controllerContext, path));
        }

        private string FindMaster(ControllerContext controllerContext, string masterName)
        {
            var controller = controllerContext.RouteData.GetRequiredString("controller");
            object area;
            controllerContext.RouteData.DataTokens.TryGetValue("area", out area);
            var formats = (area != null ? AreaMasterLocationFormats : new string[0]).Concat(MasterLocationFormats);
            return formats.Select(f => string.Format(f, masterName, controller, area))
                .FirstOrDefault(path => FileExists(controllerContext, path));
        }
    }
}

namespace Nop.Web.Framework.UI.Paging
{
    public interface IPageableModel
    {
        int PageIndex { get; }
        int TotalItems { get; }
        int TotalPages { get; }
    }

    /// <summary>
    /// A pager of a pageable model: summary, first, previous, a window of page numbers, next, last;
    /// a page's link is the current URL with "page" set.
    /// </summary>
    public class Pager
    {
        protected readonly IPageableModel model;
        protected readonly ViewContext viewContext;
        protected bool showTotalSummary;
        protected bool showPagerItems = true;
        protected bool showFirst = true;
        protected bool showPrevious = true;
        protected bool showNext = true;
        protected bool showLast = true;
        protected bool showIndividualPages = true;
        protected int individualPagesDisplayedCount = 5;
        protected Func<int, string> urlBuilder;

        public Pager(IPageableModel model, ViewContext context)
        {
            this.model = model;
            this.viewContext = context;
            this.urlBuilder = CreateDefaultUrl;
        }

        protected int GetFirstIndividualPageIndex()
        {
            if (model.TotalPages < individualPagesDisplayedCount || model.PageIndex - individualPagesDisplayedCount / 2 < 0)
                return 0;
            if (model.PageIndex + individualPagesDisplayedCount / 2 >= model.TotalPages)
                return model.TotalPages - individualPagesDisplayedCount;
            return model.PageIndex - individualPagesDisplayedCount / 2;
        }

        protected int GetLastIndividualPageIndex()
        {
            var after = individualPagesDisplayedCount / 2 - (individualPagesDisplayedCount % 2 == 0 ? 1 : 0);
            if (model.TotalPages < individualPagesDisplayedCount || model.PageIndex + after >= model.TotalPages)
                return model.TotalPages - 1;
            if (model.PageIndex - individualPagesDisplayedCount / 2 < 0)
                return individualPagesDisplayedCount - 1;
            return model.PageIndex + after;
        }

        protected virtual string CreatePageLink(int pageNumber, string text)
        {
            var link = new TagBuilder("a");
            link.SetInnerText(text);
            link.MergeAttribute("href", urlBuilder(pageNumber));
            return link.ToString(TagRenderMode.Normal);
        }

        protected virtual string CreateDefaultUrl(int pageNumber)
        {
            var routeValues = new RouteValueDictionary(viewContext.RouteData.Values);
            var query = viewContext.HttpContext.Request.QueryString;
            foreach (var key in query.AllKeys.Where(k => k != null))
                routeValues[key] = query[key];
            routeValues["page"] = pageNumber;
            return new UrlHelper(viewContext.RequestContext).RouteUrl(routeValues);
        }
    }
}
