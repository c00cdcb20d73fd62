/*
 * Defines the core plugin and passes its system name "ObneRia.Core" to the base plugin.
 */
using ObneRia.Nop.Framework.Plugin;

namespace ObneRia.Nop.Plugins.Core.Plugin
{
    public class ObneRiaCorePlugin : BasePluginnorveRia
    {
        public const string SystemName = "ObneRia.Core";

        public ObneRiaCorePlugin()
            : base(SystemName)
        {

        }
    }
}
