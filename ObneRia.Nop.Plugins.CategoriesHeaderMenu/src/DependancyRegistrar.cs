/*
 * Hooks the plugin into the shared dependency registrar base, passing an empty string to its
 * constructor, and registers the mapping between the settings form model and the stored settings
 * that MappingExtensions uses.
 */
using Autofac;
using Autofac.Core;
using Nop.Core.Caching;
using Nop.Core.Infrastructure;
using Nop.Web.Controllers;
using AutoMapper;
using ObneRia.Nop.Plugins.CategoriesHeaderMenu.Models;
using ObneRia.Nop.Plugins.CategoriesHeaderMenu.Domain;
using ObneRia.Nop.Framework.DependancyRegistrar;

namespace ObneRia.Nop.Plugins.CategoriesHeaderMenu
{
    public class DependancyRegistrar : BaseDependancyRegistrarnorveRia
    {
        public DependancyRegistrar()
            : base(string.Empty)
        {

        }

        protected override void CreateModelMappings()
        {
            base.CreateMvcModelMap<CategoriesHeaderMenuSettingsModel, CategoriesHeaderMenuSettings>();
        }
    }
}
