/*
 * Carries warning messages for an admin view; the list starts empty.
 */
using System.Collections.Generic;
using Nop.Web.Framework.Models;

namespace ObneRia.Nop.Framework.Areas.Admin.Models
{
    public record WarningsModel : BaseNopModel
    {
        public IList<string> Warnings { get; set; } = new List<string>();
    }
}
