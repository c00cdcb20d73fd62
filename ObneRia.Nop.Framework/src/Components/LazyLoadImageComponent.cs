/*
 * Renders an image element through a shared view, passing the given string pairs and the
 * lazy-loading setting as its model.
 */
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using ObneRia.Nop.Framework.Domain;
using ObneRia.Nop.Framework.Models;

namespace ObneRia.Nop.Framework.Components
{
    [ViewComponent(Name = "LazyLoadImage")]
    public class LazyLoadImageComponent : ViewComponent
    {
        private readonly ObneRiaCommonSettings _basenorveRiaCommonSettings;

        public LazyLoadImageComponent(ObneRiaCommonSettings basenorveRiaCommonSettings)
        {
            _basenorveRiaCommonSettings = basenorveRiaCommonSettings;
        }

        /// <summary>
        /// The pairs are kept in the order given; with no arguments the list is empty. The
        /// lazy-loading flag is read from settings on each call.
        /// </summary>
        public IViewComponentResult Invoke(params (string, string)[] pairs)
        {
            var model = new LazyLoadImageModel
            {
                ImageElementParameters = pairs.ToList(),
                IsLazyLoadingEnabled = _basenorveRiaCommonSettings.LazyLoadImages
            };
            return View("~/Plugins/ObneRia.Core/Views/Components/LazyLoadImage/Default.cshtml", model);
        }
    }
}
