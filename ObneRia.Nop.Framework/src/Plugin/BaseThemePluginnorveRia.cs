/*
 * Implements a generic theme plugin that is also a widget plugin. It takes the theme name from the
 * last dot-separated segment of the plugin folder name and uses it for the admin menu items, the
 * route controller names and the theme's CSS folder. Its InstallAdditionalSettingsAsync override
 * does three things: it activates the plugin as a widget, inserts any subclass-supplied topics
 * that don't exist yet, and imports the first file in the plugin's LogoImage folder as the theme
 * logo. Services are resolved from the engine container on each property access rather than held
 * in fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ViewComponents;
using Microsoft.AspNetCore.StaticFiles;
using Nop.Core;
using Nop.Core.Domain.Cms;
using Nop.Core.Domain.Topics;
using Nop.Core.Infrastructure;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Media;
using Nop.Services.Seo;
using Nop.Services.Topics;
using ObneRia.Nop.Framework.Areas.Admin.Models;
using ObneRia.Nop.Framework.Domain;

namespace ObneRia.Nop.Framework.Plugin
{
    /// <summary>
    /// Use this class to add/remove control over actions if you need more control over your theme.
    /// </summary>
    /// <typeparam name="TThemeSettings">The type of your theme settings class</typeparam>
    public class BaseThemePluginnorveRia<TThemeSettings> : BaseAdminPluginnorveRia, IWidgetPlugin
        where TThemeSettings : BasenorveRiaThemeSettings, new()
    {
        /// <summary>
        /// Set once in the constructor; for example, folder "A.B.Theme" gives "Theme".
        /// </summary>
        private readonly string _themeName;

        private string ThemeDefaultLogoImageLocation => $"~/Plugins/{PluginFolderName}/LogoImage";
        private string ConfigurationRouteControllerName => $"{_themeName}ThemeAdmin";
        /// <summary>
        /// Returned for every widget zone, so all zones render the same view component.
        /// </summary>
        private string DisplayWidgetRouteControllerName => $"{_themeName}Theme";
        
        protected override string ParentNodeSystemName => "norveRia Themes";

        /// <summary>
        /// False when a subclass leaves AdditionalTopics null or returns an empty list, which skips
        /// topic installation entirely.
        /// </summary>
        private bool HasAdditionalTopics => this.AdditionalTopics != null && this.AdditionalTopics.Count > 0;
        
        /// <summary>
        /// Subclasses override this to supply topics to create at install time; the default null
        /// installs none.
        /// </summary>
        protected virtual IList<Topic> AdditionalTopics => null;

        /// <summary>
        /// Resolved from the engine on every access, not cached.
        /// </summary>
        private IPictureService PictureService => EngineContext.Current.Resolve<IPictureService>();
        private IInstallHelper InstallHelper => EngineContext.Current.Resolve<IInstallHelper>();
        private ISettingService SettingService => EngineContext.Current.Resolve<ISettingService>();
        private IViewComponentSelector ViewComponentSelector => EngineContext.Current.Resolve<IViewComponentSelector>();

        /// <summary>
        /// The theme name is extracted twice: statically for the base constructor's menu items,
        /// because instance fields can't be used before the base call, and again for the field.
        /// </summary>
        protected BaseThemePluginnorveRia(string pluginResourceName, string pluginFolderName, string themeUrlInStore = "")
            : base(BaseThemePluginnorveRia<TThemeSettings>.GetThemeMenuItems(BaseThemePluginnorveRia<TThemeSettings>.ExtractThemeName(pluginFolderName)), pluginResourceName, pluginFolderName, false, themeUrlInStore)
        {
            _themeName = BaseThemePluginnorveRia<TThemeSettings>.ExtractThemeName(pluginFolderName);
        }

        /// <summary>
        /// For theme "X", the menu paths are "XThemeAdmin/Settings" and
        /// "XThemeAdmin/ManageResources".
        /// </summary>
        private static List<MenuItemnorveRia> GetThemeMenuItems(string theme)
        {
            //settings
            return new List<MenuItemnorveRia> 
            {
                new MenuItemnorveRia 
                {
                    SubMenuName = "ObneRia.Themes.Admin.SettingsSubmenu." + theme, 
                    SubMenuRelativePath = theme + "ThemeAdmin/Settings"
                },
                new MenuItemnorveRia 
                {
                    SubMenuName = "ObneRia.Themes.Admin.ManageResources." + theme, 
                    SubMenuRelativePath = theme + "ThemeAdmin/ManageResources"
                }
            };
        }

        private static string ExtractThemeName(string themePluginFolderName)
        {
            // A name without dots gives a one-element array, so the whole name is returned.
            string[] splittedThemeFolderName = themePluginFolderName.Split('.');
            return splittedThemeFolderName[splittedThemeFolderName.Length - 1];
        }

        private async Task InstallLogoImageAsync()
        {
            // The resolved settings instance is changed and saved back, so only LogoImageId is
            // updated.
            TThemeSettings themeSettings = EngineContext.Current.Resolve<TThemeSettings>();
            string imagesPath = this.NopFileProvider.MapPath(this.ThemeDefaultLogoImageLocation);

            // A missing logo folder is not an error; the import is simply skipped.
            if (imagesPath == null || !Directory.Exists(imagesPath))
            {
                return;
            }

            // Only the first enumerated file is considered, and enumeration order is not
            // specified, so the folder should hold a single image.
            string imageFile = Directory.EnumerateFiles(imagesPath).FirstOrDefault();

            if (string.IsNullOrEmpty(imageFile))
            {
                return;
            }

            FileInfo imageFileInfo = new FileInfo(imageFile);
            string[] imageFormatsSupported = new string[] {".jpg", ".jpeg", ".png", ".gif", ".tiff", ".bmp"};

            // The comparison is case-sensitive, so for example "logo.PNG" is skipped.
            if (!imageFormatsSupported.Contains(imageFileInfo.Extension))
            {
                return;
            }

            string fileName = Path.GetFileNameWithoutExtension(imageFile);
            var fileExtensionContentTypeProvider = new FileExtensionContentTypeProvider();
            // If the extension has no known mapping, contentType stays null and is passed on as
            // null.
            fileExtensionContentTypeProvider.TryGetContentType(imageFile, out var contentType);

            // The picture's SEO name is built from the file name without its extension, and the
            // new picture's Id links it to the theme settings.
            themeSettings.LogoImageId = (await this.PictureService.InsertPictureAsync(File.ReadAllBytes(imageFile), 
                                                                               contentType, 
                                                                               await PictureService.GetPictureSeNameAsync(fileName))).Id;
            
            await this.SettingService.SaveSettingAsync(themeSettings);
        }

        private async Task ActivateAsWidgetAsync()
        {
            // The folder name serves as the widget system name.
            string widgetPluginName = this.PluginFolderName;

            var widgetSettings = EngineContext.Current.Resolve<WidgetSettings>();

            // This check keeps the active list free of duplicates and avoids a save when the
            // widget is already active.
            if (!widgetSettings.ActiveWidgetSystemNames.Contains(widgetPluginName))
            {
                widgetSettings.ActiveWidgetSystemNames.Add(widgetPluginName);
                await this.SettingService.SaveSettingAsync(widgetSettings);
            }
        }

        private async Task InstallTopicsAsync()
        {
            if (this.HasAdditionalTopics)
            {
                var topicService = EngineContext.Current.Resolve<ITopicService>();
                var urlRecordService = EngineContext.Current.Resolve<IUrlRecordService>();

                foreach (var additionalTopic in this.AdditionalTopics)
                {
                    // Topics are matched by system name, so reinstalling never duplicates or
                    // overwrites an existing topic.
                    var topic = await topicService.GetTopicBySystemNameAsync(additionalTopic.SystemName);

                    if (topic != null)
                    {
                        continue;
                    }

                    await topicService.InsertTopicAsync(additionalTopic);
                    
                    // The slug is built from Title, falling back to SystemName only when Title is
                    // null; an empty Title is kept as it is.
                    var seName = await urlRecordService.ValidateSeNameAsync(additionalTopic, string.Empty, additionalTopic.Title ?? additionalTopic.SystemName, true);
                    await urlRecordService.SaveSlugAsync(additionalTopic, seName);
                }
            }
        }

        protected override async Task InstallAdditionalSettingsAsync()
        {
            // Steps run in order (widget activation, then topics, then logo), and an exception in
            // one step stops the ones after it.
            await this.ActivateAsWidgetAsync();

            await this.InstallTopicsAsync();

            await this.InstallLogoImageAsync();
        }
        
        /// <summary>
        /// Gets a list of all supported widget zones
        /// </summary>
        /// <returns>Task<IList<string>></returns>
        public async Task<IList<string>> GetWidgetZonesAsync()
        {
            string pluginFolderName = this.PluginFolderName;

            // Supported zones are looked up by plugin folder name and copied into a new list.
            return (await this.InstallHelper.GetSupportedWidgetZonesAsync(pluginFolderName)).ToList();
        }
        
        /// <summary>
        /// Gets a value indicating whether to hide this plugin on the widget list page in the admin area
        /// </summary>
        public bool HideInWidgetList 
        {
            get { return false; }
        }

        public override async Task<WarningsModel> WarningsAsync()
        {
            var warnings = await base.WarningsAsync();

            // The theme's CSS folder must be readable and writable; any problems are added to the
            // warnings from the base check.
            string cssPath = this.NopFileProvider.MapPath($"~/Themes/{_themeName}/Content/css/");
            CheckIfDirectoryExistsAndHasCorrectPermissions(cssPath, warnings, checkRead: true, checkWrite: true);

            return warnings;
        }

        public string GetWidgetViewComponentName(string widgetZone)
        {
            // The widgetZone argument is ignored; every zone maps to "<theme>Theme".
            return this.DisplayWidgetRouteControllerName;
        }

        public override string GetConfigurationPageUrl()
        {
            // For theme "X" this gives "/Admin/XThemeAdmin/Settings", the same action as the
            // Settings menu item.
            return $"/Admin/{this.ConfigurationRouteControllerName}/Settings";
        }

        /// <summary>
        /// Gets a type of a view component for displaying plugin in public store
        /// </summary>
        /// <returns>View component type</returns>
        public Type GetWidgetViewComponent(string widgetZone)
        {
            string viewComponentName = this.GetWidgetViewComponentName(widgetZone);
            // Looks the name up among the registered view components and returns the matching
            // component's CLR type.
            return this.ViewComponentSelector.SelectComponent(viewComponentName).TypeInfo.AsType();
        }
    }
}
