/*
 * Renders one subcategory model through the "CategoryBox" view, passing the model through
 * unchanged, so the view gets exactly what the caller supplied.
 */
using Microsoft.AspNetCore.Mvc;

using Nop.Web.Models.Catalog;

namespace ObneRia.Nop.Plugins.JCarousel.Components
{
    [ViewComponent(Name = "JCarouselCategoryBox")]
    public class JCarouselCategoryBoxComponent : ViewComponent
    {
        public IViewComponentResult Invoke(CategoryModel.SubCategoryModel model)
        {
            return View("CategoryBox", model);
        }
    }
}
