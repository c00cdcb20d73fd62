/*
 * Hooks the plugin into the shared registrar base, passing an empty string to the base
 * constructor, and registers one MVC model map between NopAjaxCartSettingsModel and
 * NopAjaxCartSettings.
 */
using ObneRia.Nop.Framework.DependancyRegistrar;
using ObneRia.Nop.Plugins.AjaxCart.Domain;
using ObneRia.Nop.Plugins.AjaxCart.Models;

namespace ObneRia.Nop.Plugins.AjaxCart
{
    public class DependencyRegistrar: BaseDependancyRegistrarnorveRia
    {
        public DependencyRegistrar()
            : base(string.Empty)
        {
        }

        protected override void CreateModelMappings()
        {
            this.CreateMvcModelMap<NopAjaxCartSettingsModel, NopAjaxCartSettings>();
        }
    }
}
