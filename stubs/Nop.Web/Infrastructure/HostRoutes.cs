// Stand-in for the host platform: the store's and the admin area's routes.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;

namespace Nop.Web.Infrastructure
{
    public static class HostRoutes
    {
        public static void Register(IEndpointRouteBuilder endpoints)
        {
            // The routes here carry no language code prefix, unlike nopCommerce, which prefixes
            // its public routes with the language code when SEO-friendly URLs for languages are
            // turned on.
            endpoints.MapControllerRoute("Homepage", "", new { controller = "Home", action = "Index" });
            endpoints.MapControllerRoute("Category", "category/{categoryId:int}", new { controller = "Catalog", action = "Category" });
            endpoints.MapControllerRoute("Manufacturer", "manufacturer/{manufacturerId:int}", new { controller = "Catalog", action = "Manufacturer" });
            endpoints.MapControllerRoute("ProductSearch", "search", new { controller = "Catalog", action = "Search" });
            endpoints.MapControllerRoute("Product", "product/{productId:int}", new { controller = "Product", action = "ProductDetails" });
            endpoints.MapControllerRoute("ShoppingCart", "cart", new { controller = "ShoppingCart", action = "Cart" });
            endpoints.MapControllerRoute("Checkout", "checkout", new { controller = "Checkout", action = "Index" });
            endpoints.MapControllerRoute("CheckoutCompleted", "checkout/completed/{orderId:int}", new { controller = "Checkout", action = "Completed" });
            endpoints.MapControllerRoute("Blog", "blog", new { controller = "Blog", action = "List" });
            endpoints.MapControllerRoute("BlogPost", "blog/{SeName}", new { controller = "Blog", action = "BlogPost" });
            endpoints.MapControllerRoute("Topic", "t/{systemName}", new { controller = "Topic", action = "TopicDetails" });
            endpoints.MapControllerRoute("Picture", "images/thumbs/{fileName}", new { controller = "Picture", action = "Thumb" });
            endpoints.MapControllerRoute("AdminHome", "Admin", new { area = "Admin", controller = "Home", action = "Index" });
            endpoints.MapControllerRoute("areaRoute", "{area:exists}/{controller=Home}/{action=Index}/{id?}");
            endpoints.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");
            endpoints.MapDynamicControllerRoute<Nop.Web.Framework.Mvc.Routing.SlugRouteTransformer>("{SeName}", null, 1);
        }
    }
}
