/*
 * Runs as an update migration only on an installed database. It sets DefaultImageContainerSelector
 * to the product gallery selector and saves just that property, overwriting any earlier value.
 */
using System.Linq.Expressions;
using FluentMigrator;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Data.Migrations;
using Nop.Services.Configuration;
using ObneRia.Nop.Plugins.CloudZoom.Domain;

namespace ObneRia.Nop.Plugins.CloudZoom.Migrations.UpgradeTo460;

[NopMigration("2022-12-29 16:00:00", "Cloud Zoom Settings Update for version 4.6", MigrationProcessType.Update)]
public class SettingMigration : MigrationBase
{
    public override void Up()
    {
        if (!DataSettingsManager.IsDatabaseInstalled())
        {
            return;
        }

        var settingService = EngineContext.Current.Resolve<ISettingService>();
        var cloudZoomSettings = settingService.LoadSetting<CloudZoomSettings>();

        cloudZoomSettings.DefaultImageContainerSelector = ".product-essential .picture-gallery";

        settingService.SaveSetting(cloudZoomSettings, settings => settings.DefaultImageContainerSelector);
    }

    /// <summary>
    /// Empty, so rolling back leaves the saved selector in place.
    /// </summary>
    public override void Down()
    {
    }
}
