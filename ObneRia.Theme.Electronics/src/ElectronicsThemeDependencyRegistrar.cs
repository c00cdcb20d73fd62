/*
 * Registers the theme with the shared base registrar, passing an empty string to its constructor.
 * It also asks the base to create the model map between ElectronicsThemeSettingsModel and
 * ElectronicsThemeSettings.
 */
using Nop.Web.Framework.Mvc;
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Theme.Electronics.Models.Admin;
using ObneRia.Theme.Electronics.Domain;

internal sealed class ElectronicsThemeDependencyRegistrar : BaseDependancyRegistrarnorveRia
{
    public ElectronicsThemeDependencyRegistrar()
        :
            base(string.Empty)
    {

    }

    protected override void CreateModelMappings()
    {
        this.CreateMvcModelMap<ElectronicsThemeSettingsModel, ElectronicsThemeSettings>();
    }
}
