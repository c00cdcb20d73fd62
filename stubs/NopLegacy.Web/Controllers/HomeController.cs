using System.Web;
using System.Web.Mvc;
namespace NopLegacy.Web.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index() { return View(); }
        [HttpPost]
        public ActionResult Post(string name)
        {
            Response.Cookies.Add(new HttpCookie("n", name));
            return RedirectToAction("Index");
        }
        public ActionResult Cookie() { return Content("cookie=" + (Request.Cookies["n"] == null ? "" : Request.Cookies["n"].Value)); }
    }
}
