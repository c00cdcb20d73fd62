using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObneRia.Nop.Framework
{
    public interface IInstallHelper
    {
        /// <summary>
        /// The widget zones listed in the plugin folder's SupportedWidgetZones.xml; none when the
        /// file is missing.
        /// </summary>
        Task<IEnumerable<string>> GetSupportedWidgetZonesAsync(string pluginFolderName);
    }
}
