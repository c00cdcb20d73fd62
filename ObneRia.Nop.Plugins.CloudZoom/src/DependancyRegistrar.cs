/*
 * Declares the model mapping between CloudZoomSettingsModel and CloudZoomSettings through the base
 * registrar's CreateModelMappings override.
 */
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Plugins.CloudZoom.Areas.Admin.Models;
using ObneRia.Nop.Plugins.CloudZoom.Domain;

namespace ObneRia.Nop.Plugins.CloudZoom;

public class DependancyRegistrar: BaseDependancyRegistrarnorveRia
{
    protected override void CreateModelMappings()
    {
        CreateMvcModelMap<CloudZoomSettingsModel, CloudZoomSettings>();
    }

    public DependancyRegistrar()
    {
    }
}
