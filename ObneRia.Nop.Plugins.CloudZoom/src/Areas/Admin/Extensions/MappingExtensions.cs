/*
 * Converts between the stored zoom settings and the admin form model through the shared AutoMapper
 * configuration. The admin controller uses ToModel to fill the form and ToEntity to turn posted
 * values into settings for saving.
 */
using ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Models;
using ObneRia.Nop.Plugins.CloudZoom.Domain;
using AutoMapperConfiguration = ObneRia.Nop.Framework.AutoMapper.AutoMapperConfigurationnorveRia;

namespace ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Extensions;

public static class MappingExtensions
{
    public static CloudZoomSettingsModel ToModel(this CloudZoomSettings entity) =>
        AutoMapperConfiguration.MapTo<CloudZoomSettings, CloudZoomSettingsModel>(entity);

    public static CloudZoomSettings ToEntity(this CloudZoomSettingsModel model) =>
        AutoMapperConfiguration.MapTo<CloudZoomSettingsModel, CloudZoomSettings>(model);

    /// <summary>
    /// Copies the model's values onto an existing settings object instead of creating a new one.
    /// </summary>
    public static CloudZoomSettings ToEntity(
        this CloudZoomSettingsModel model,
        CloudZoomSettings destination) =>
        AutoMapperConfiguration.MapTo(model, destination);
}
