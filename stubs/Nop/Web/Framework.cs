// Stand-in for the host platform: web framework base classes, models, events and tag helpers.
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Razor.TagHelpers;

namespace Nop.Web.Framework.Models
{
    public partial record BaseNopModel
    {
        /// <summary>
        /// Bare base models, events, controllers and an editor tag helper.
        /// </summary>
        public Dictionary<string, object> CustomProperties { get; set; } = new();
    }

    public partial record BaseNopEntityModel : BaseNopModel
    {
        public virtual int Id { get; set; }
    }

    public interface ILocalizedLocaleModel
    {
        int LanguageId { get; set; }
    }

    public interface ILocalizedModel<TLocalizedModel> where TLocalizedModel : ILocalizedLocaleModel
    {
        IList<TLocalizedModel> Locales { get; set; }
    }
}

namespace Nop.Web.Framework.Events
{
    /// <summary>Published after a page's model has been prepared.</summary>
    public class ModelPreparedEvent<T>
    {
        public ModelPreparedEvent(T model) { Model = model; }
        public T Model { get; }
    }
}

namespace Nop.Web.Framework.Themes
{
    public interface IThemeContext
    {
        Task<string> GetWorkingThemeNameAsync();
        Task SetWorkingThemeNameAsync(string workingThemeName);
    }
}

namespace Nop.Web.Framework.Components
{
    /// <summary>
    /// Empty here, so returning a view does not publish ModelPreparedEvent as nopCommerce's view
    /// component base does.
    /// </summary>
    public abstract class NopViewComponent : ViewComponent
    {
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract partial class BaseController : Controller
    {
    }

    public abstract class BasePluginController : BaseController
    {
    }
}

namespace Nop.Web.Controllers
{
    public abstract class BasePublicController : Nop.Web.Framework.Controllers.BaseController
    {
        protected virtual IActionResult InvokeHttp404() => NotFound();
    }
}

namespace Nop.Web.Framework.TagHelpers.Admin
{
    /// <summary>Renders the editor template of the bound property.</summary>
    [HtmlTargetElement("nop-editor", Attributes = "asp-for", TagStructure = TagStructure.WithoutEndTag)]
    public class NopEditorTagHelper : TagHelper
    {
        private readonly IHtmlHelper _htmlHelper;

        public NopEditorTagHelper(IHtmlHelper htmlHelper) => _htmlHelper = htmlHelper;

        [HtmlAttributeName("asp-for")]
        public ModelExpression For { get; set; }

        [HtmlAttributeName("asp-template")]
        public string Template { get; set; }

        [HtmlAttributeName("asp-postfix")]
        public string Postfix { get; set; }

        [HtmlAttributeName("asp-disabled")]
        public string IsDisabled { get; set; }

        [HtmlAttributeName("asp-required")]
        public string IsRequired { get; set; }

        [HtmlAttributeName("placeholder")]
        public string Placeholder { get; set; }

        [HtmlAttributeName("asp-render-form-control-class")]
        public string RenderFormControlClass { get; set; }

        [HtmlAttributeName("asp-value")]
        public string Value { get; set; }

        [HtmlAttributeNotBound]
        [ViewContext]
        public ViewContext ViewContext { get; set; }

        /// <summary>
        /// Only Postfix reaches the editor template here; asp-disabled, asp-required, placeholder,
        /// asp-render-form-control-class and asp-value are bound but ignored, whereas nopCommerce
        /// turns them into HTML attributes.
        /// </summary>
        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            output.SuppressOutput();
            (_htmlHelper as IViewContextAware)?.Contextualize(ViewContext);
            output.Content.SetHtmlContent(_htmlHelper.Editor(For.Name, Template, new { Postfix }));
        }
    }
}
