/*
 * View component that renders a single manufacturer with the ManufacturerBox view, passing the
 * model through unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Plugins.JCarousel.Components
{
    [ViewComponent(Name = "JCarouselManufacturerBox")]
    public class JCarouselManufacturerBoxComponent : ViewComponent
    {
        public IViewComponentResult Invoke(ManufacturerModel model)
        {
            return View("ManufacturerBox", model);
        }
    }
}
