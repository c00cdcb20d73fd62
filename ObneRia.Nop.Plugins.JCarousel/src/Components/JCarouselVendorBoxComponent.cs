/*
 * View component that renders one vendor through the VendorBox view, handing over the model
 * unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Plugins.JCarousel.Components
{
    [ViewComponent(Name = "JCarouselVendorBox")]
    public class JCarouselVendorBoxComponent : ViewComponent
    {
        public IViewComponentResult Invoke(VendorModel model)
        {
            return View("VendorBox", model);
        }
    }
}
