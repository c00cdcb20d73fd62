/*
 * Shows and saves the plugin's zoom settings in the admin area for the currently selected store
 * scope. The GET action loads the settings for that scope, maps them to a view model and folds in
 * whether the widget is active. For a specific store, it also flags which fields have a value
 * stored for that store. The POST action activates the widget if asked, maps the posted model back
 * to a settings object and passes each field with its override flag to a store-scope helper. It
 * then clears the settings cache, logs the change and redirects to the GET action.
 */
using System.Threading.Tasks;
using ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Extensions;
using ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Models;
using ObneRia.Nop.Plugins.CloudZoom.Domain;
using ObneRia.Nop.Plugins.CloudZoom.Infrastructure.Constants;
using ObneRia.Nop.Framework.Areas.Admin.ControllerAttributes;
using ObneRia.Nop.Framework.Areas.Admin.Controllers;
using ObneRia.Nop.Framework.Areas.Admin.Helpers;
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Domain.Cms;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Security;

namespace ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Controllers;

/// <summary>
/// Both actions are guarded by the plugin-management authorization attribute, keyed to this
/// plugin's system name.
/// </summary>
[ManagePluginsAdminAuthorize(Plugin.SystemName, false)]
public class CloudZoomAdminController : BasenorveRiaAdminController
{
    #region Constructors

    private readonly ISettingService _settingService;
    private readonly ICustomerActivityService _customerActivityService;
    private readonly ILocalizationService _localizationService;
    /// <summary>
    /// Global widget settings: the plugin counts as active only while its system name is in
    /// ActiveWidgetSystemNames, which both actions read.
    /// </summary>
    private readonly WidgetSettings _widgetSettings;

    public CloudZoomAdminController(
        IPermissionService permissionService,
        ISettingService settingService,
        ICustomerActivityService customerActivityService,
        ILocalizationService localizationService,
        WidgetSettings widgetSettings)
    {
        this._settingService = settingService;
        this._customerActivityService = customerActivityService;
        this._localizationService = localizationService;
        this._widgetSettings = widgetSettings;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Builds the settings form for the active store scope.
    /// </summary>
    public async Task<ActionResult> Settings()
    {
        // A scope of 0 stands for all stores; the override check below runs only for a specific
        // store.
        var activeStoreScopeConfiguration = await this.StoreContext.GetActiveStoreScopeConfigurationAsync();
        var cloudZoomSettings =
            await this._settingService
                .LoadSettingAsync<CloudZoomSettings>(activeStoreScopeConfiguration);

        CloudZoomSettingsModel model = cloudZoomSettings.ToModel();
        // A missing position falls back to "outside" so the position field always has a value to
        // show.
        if (model.ZoomPosition is null)
        {
            // The position field is the only one given a fallback here; every other field shows
            // whatever was loaded.
            model.ZoomPosition = "outside";
        }

        model.ActiveStoreScopeConfiguration = activeStoreScopeConfiguration;
        // The checkbox shows on only when the stored flag is on and the widget is active. For
        // example, a stored Enable of true with the widget missing from the active list displays
        // as false.
        model.Enable = model.Enable && this._widgetSettings.ActiveWidgetSystemNames.Contains(Plugin.SystemName);

        // At the all-stores scope the override flags keep their defaults, since there is no
        // store-specific value to report.
        if (activeStoreScopeConfiguration > 0)
        {
            var storeScopeSetting = new StoreScopeSettingsHelper<CloudZoomSettings>(
                cloudZoomSettings,
                activeStoreScopeConfiguration,
                this._settingService);
            // Each flag is true when a value for that property is stored for the selected store,
            // so the form can mark which fields override the shared setting.
            model.Enable_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.Enable);
            model.EnableClickToZoom_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.EnableClickToZoom);
            model.EnablePictureThumbnailsInCarousel_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.EnablePictureThumbnailsInCarousel);
            model.ZoomWidth_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ZoomWidth);
            model.ZoomHeight_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ZoomHeight);
            model.AdjustX_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.AdjustX);
            model.AdjustY_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.AdjustY);
            model.EnableTint_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.EnableTint);
            model.TintColor_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.TintColor);
            model.TintOpacity_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.TintOpacity);
            model.SmoothMove_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.SmoothMove);
            model.TouchStartDelay_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.TouchStartDelay);
            model.ShowTitle_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ShowTitle);
            model.DefaultImageContainerSelector_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.DefaultImageContainerSelector);
            model.SelectorOfTheParentElementOfTheCloudZoomWindow_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.SelectorOfTheParentElementOfTheCloudZoomWindow);
            model.ZoomPosition_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ZoomPosition);
            model.ZoomAutoInside_OverrideForStore = await storeScopeSetting.SettingExistsAsync(x => x.ZoomAutoInside);
        }

        model.IsTrialVersion = false;

        return this.View(Views.Settings, model);
    }

    /// <summary>
    /// Saves the posted form for the active store scope and then redisplays the form.
    /// </summary>
    [HttpPost]
    public async Task<ActionResult> Settings(CloudZoomSettingsModel model)
    {
        // The Contains check keeps the name from being added twice. The widget settings are saved
        // under store 0, so activation applies to all stores. Unticking Enable leaves this list
        // untouched and changes only the stored Enable value.
        if (model.Enable && !this._widgetSettings.ActiveWidgetSystemNames.Contains(Plugin.SystemName))
        {
            this._widgetSettings.ActiveWidgetSystemNames.Add(Plugin.SystemName);
            await this._settingService.SaveSettingAsync(this._widgetSettings, 0);
        }

        // The scope is read again from the store context rather than taken from the posted model.
        var activeStoreScopeConfiguration = await this.StoreContext.GetActiveStoreScopeConfigurationAsync();
        // A new settings object is built from the posted values only, not merged with what was
        // stored.
        var cloudZoomSettings = model.ToEntity();

        // Each call below handles one property: the posted override flag tells the helper how that
        // value is saved for the current scope. A property added to the settings needs its own
        // line here and in the GET action.
        var storeScopeSetting = new StoreScopeSettingsHelper<CloudZoomSettings>(
            cloudZoomSettings,
            activeStoreScopeConfiguration,
            this._settingService);
        await storeScopeSetting.SaveStoreSettingAsync(model.Enable_OverrideForStore, x => x.Enable);
        await storeScopeSetting.SaveStoreSettingAsync(model.EnableClickToZoom_OverrideForStore, x => x.EnableClickToZoom);
        await storeScopeSetting.SaveStoreSettingAsync(model.EnablePictureThumbnailsInCarousel_OverrideForStore, x => x.EnablePictureThumbnailsInCarousel);
        await storeScopeSetting.SaveStoreSettingAsync(model.ZoomWidth_OverrideForStore, x => x.ZoomWidth);
        await storeScopeSetting.SaveStoreSettingAsync(model.ZoomHeight_OverrideForStore, x => x.ZoomHeight);
        await storeScopeSetting.SaveStoreSettingAsync(model.AdjustX_OverrideForStore, x => x.AdjustX);
        await storeScopeSetting.SaveStoreSettingAsync(model.AdjustY_OverrideForStore, x => x.AdjustY);
        await storeScopeSetting.SaveStoreSettingAsync(model.EnableTint_OverrideForStore, x => x.EnableTint);
        await storeScopeSetting.SaveStoreSettingAsync(model.TintColor_OverrideForStore, x => x.TintColor);
        await storeScopeSetting.SaveStoreSettingAsync(model.TintOpacity_OverrideForStore, x => x.TintOpacity);
        await storeScopeSetting.SaveStoreSettingAsync(model.SmoothMove_OverrideForStore, x => x.SmoothMove);
        await storeScopeSetting.SaveStoreSettingAsync(model.TouchStartDelay_OverrideForStore, x => x.TouchStartDelay);
        await storeScopeSetting.SaveStoreSettingAsync(model.ShowTitle_OverrideForStore, x => x.ShowTitle);
        await storeScopeSetting.SaveStoreSettingAsync(model.DefaultImageContainerSelector_OverrideForStore, x => x.DefaultImageContainerSelector);
        await storeScopeSetting.SaveStoreSettingAsync(model.SelectorOfTheParentElementOfTheCloudZoomWindow_OverrideForStore, x => x.SelectorOfTheParentElementOfTheCloudZoomWindow);
        await storeScopeSetting.SaveStoreSettingAsync(model.ZoomPosition_OverrideForStore, x => x.ZoomPosition);
        await storeScopeSetting.SaveStoreSettingAsync(model.ZoomAutoInside_OverrideForStore, x => x.ZoomAutoInside);

        // Clearing the cache lets the redirected GET request load the values just saved instead of
        // cached ones.
        await this._settingService.ClearCacheAsync();

        // Records the edit in the activity log with a localized message and no related entity.
        await this._customerActivityService
            .InsertActivityAsync(
                "EditCloudZoomSettings",
                await this._localizationService.GetResourceAsync("ActivityLog.EditCloudZoomSettings"),
                null);

        var successNotification =
            await this._localizationService.GetResourceAsync("Admin.Configuration.Updated");
        this.SuccessNotification(successNotification);

        // Stores an empty tab name for the next request, so the redirected page opens without a
        // remembered tab.
        this.SaveSelectedTabName("", persistForTheNextRequest: true);

        // Redirecting after the POST means a browser refresh reloads the form instead of
        // resubmitting it.
        return this.RedirectToAction("Settings");
    }

    #endregion
}
