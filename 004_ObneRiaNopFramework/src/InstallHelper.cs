using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Nop.Core.Infrastructure;

namespace ObneRia.Nop.Framework
{
    public class InstallHelper : IInstallHelper
    {
        private readonly INopFileProvider _fileProvider;

        public InstallHelper(INopFileProvider fileProvider)
        {
            _fileProvider = fileProvider;
        }

        public Task<IEnumerable<string>> GetSupportedWidgetZonesAsync(string pluginFolderName)
        {
            var filePath = _fileProvider.MapPath($"~/Plugins/{pluginFolderName}/SupportedWidgetZones.xml");

            if (!_fileProvider.FileExists(filePath))
            {
                return Task.FromResult(Enumerable.Empty<string>());
            }

            var widgetZones = XDocument.Load(filePath).Root?.Elements("WidgetZone")
                .Select(x => x.Value.Trim())
                .Where(x => x.Length > 0)
                .ToList() ?? new List<string>();

            return Task.FromResult<IEnumerable<string>>(widgetZones);
        }
    }
}
