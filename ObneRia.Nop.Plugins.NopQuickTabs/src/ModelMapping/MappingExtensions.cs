/*
 * Converts Tab and TabSettings entities to and from their view models through AutoMapper's static
 * Mapper. Maps for each pair must be configured before any of these methods is called.
 */
using AutoMapper;
using ObneRia.Nop.Plugins.NopQuickTabs.Domain;
using ObneRia.Nop.Plugins.NopQuickTabs.Models;

namespace ObneRia.Nop.Plugins.NopQuickTabs.ModelMapping
{
    public static class MappingExtensions
    {
        public static TabModel ToModel(this Tab entity)
        {
            // Each single-argument overload creates a new target object.
            return Mapper.Map<Tab, TabModel>(entity);
        }

        public static Tab ToEntity(this TabModel model)
        {
            return Mapper.Map<TabModel, Tab>(model);
        }

        /// <summary>
        /// Copies model values onto an existing destination, such as a loaded entity, and returns
        /// that same instance instead of a new one.
        /// </summary>
        public static Tab ToEntity(this TabModel model, Tab destination)
        {
            return Mapper.Map(model, destination);
        }

        public static TabSettingsModel ToModel(this TabSettings entity)
        {
            return Mapper.Map<TabSettings, TabSettingsModel>(entity);
        }

        public static TabSettings ToEntity(this TabSettingsModel model)
        {
            return Mapper.Map<TabSettingsModel, TabSettings>(model);
        }

        public static TabSettings ToEntity(this TabSettingsModel model, TabSettings destination)
        {
            // The same in-place update as the Tab overload above.
            return Mapper.Map(model, destination);
        }
    }
}
