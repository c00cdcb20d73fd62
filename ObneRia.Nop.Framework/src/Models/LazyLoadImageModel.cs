using System.Collections.Generic;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Framework.Models
{
    /// <summary>
    /// Attribute name and value pairs of one image element.
    /// </summary>
    public record LazyLoadImageModel : BaseNopModel
    {
        public List<(string, string)> ImageElementParameters { get; set; }

        public bool IsLazyLoadingEnabled { get; set; }
    }
}
