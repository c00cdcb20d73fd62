/*
 * Converts between the stored CloudZoomSettings and the admin form model through AutoMapper's
 * static Mapper, which needs maps registered for both directions before these are called. The
 * two-argument ToEntity writes onto the given settings object and returns it instead of creating a
 * new one.
 */
using System.Web;
using Nop.Web.Framework;
using AutoMapper;
using ObneRia.Nop.Framework.PropertyNameMapping;
using ObneRia.Nop.Plugins.CloudZoom.Domain;
using ObneRia.Nop.Plugins.CloudZoom.Models;

namespace ObneRia.Nop.Plugins.CloudZoom.ModelMapping
{
    public static class MappingExtensions
    {
        public static CloudZoomSettingsModel ToModel(this CloudZoomSettings entity)
        {
            return Mapper.Map<CloudZoomSettings, CloudZoomSettingsModel>(entity);
        }

        public static CloudZoomSettings ToEntity(this CloudZoomSettingsModel model)
        {
            return Mapper.Map<CloudZoomSettingsModel, CloudZoomSettings>(model);
        }

        public static CloudZoomSettings ToEntity(this CloudZoomSettingsModel model, CloudZoomSettings destination)
        {
            return Mapper.Map(model, destination);
        }
    }
}
