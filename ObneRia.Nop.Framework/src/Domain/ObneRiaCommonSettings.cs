/*
 * A settings object holding one flag on lazy loading of images.
 */
using Nop.Core.Configuration;

namespace ObneRia.Nop.Framework.Domain
{
    public class ObneRiaCommonSettings : ISettings
    {
        public bool LazyLoadImages { get; set; }
    }
}
