/*
 * Renders an obneria-editor element through the HTML helper's Editor call for the bound
 * expression, in place of the tag itself. It builds an attribute dictionary from the placeholder,
 * value, disabled and form-control settings, and wraps required fields in an input group marked
 * with an asterisk. For localized field names it adds the model value to ViewData under the name,
 * with the prefix if one is set. Before rendering, the helper is given the current view context.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Razor.TagHelpers;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Nop.Web.Framework.TagHelpers.Admin;

namespace ObneRia.Nop.Framework.Helpers
{
    /// <summary>
    /// Editor tag helper
    /// </summary>
    [HtmlTargetElement("obneria-editor", Attributes = ForAttributeName, TagStructure = TagStructure.WithoutEndTag)]
    public class ObneRiaEditorTagHelper : NopEditorTagHelper
    {
        #region Constants

        /// <summary>
        /// The target element requires this attribute, so For is always bound when Process runs.
        /// </summary>
        private const string ForAttributeName = "asp-for";
        private const string HtmlFieldPrefixName = "asp-htmlPrefix";

        #endregion

        #region Fields

        private readonly IHtmlHelper _htmlHelper;

        #endregion

        #region Ctor

        public ObneRiaEditorTagHelper(IHtmlHelper htmlHelper) : base(htmlHelper)
        {
            _htmlHelper= htmlHelper;
        }

        #endregion

        #region Properties

        /// <summary>
        /// An expression to be evaluated against the current model
        /// </summary>
        [HtmlAttributeName(HtmlFieldPrefixName)]
        public string HtmlFieldPrefix { get; set; }

        #endregion

        #region Methods

        /// <summary>Synchronously executes the <see cref="TagHelper"/> with the given <paramref name="context"/> and
        /// <paramref name="output"/>.</summary>
        /// <param name="context">Contains information associated with the current HTML tag.</param>
        /// <param name="output">A stateful HTML element used to generate an HTML tag.</param>
        public override void Process(TagHelperContext context, TagHelperOutput output)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (output == null)
                throw new ArgumentNullException(nameof(output));

            // This must run first, because it clears the tag name and any content. The
            // pre-element, post-element and content written after it still render.
            output.SuppressOutput();

            var htmlAttributes = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(Placeholder))
            {
                htmlAttributes.Add("placeholder", Placeholder);
            }

            if (!string.IsNullOrEmpty(Value))
            {
                htmlAttributes.Add("value", Value);
            }

            // These flags are strings. Only text that parses as true, in any letter case, turns
            // them on; null or other text leaves them off.
            if(Boolean.TryParse(IsDisabled, out var isDisabled) && isDisabled == true)
            {
                htmlAttributes.Add("disabled", "disabled");
            }

            if (Boolean.TryParse(IsRequired, out var isRequired) && isRequired == true)
            {
                output.PreElement.SetHtmlContent("<div class='input-group input-group-required'>");
                output.PostElement.SetHtmlContent("<div class=\"input-group-btn\"><span class=\"required\">*</span></div></div>");
            }

            (_htmlHelper as IViewContextAware)?.Contextualize(ViewContext);

            // The class is added when the flag is empty and the model is a string, or when the
            // flag is true. For example, an int property with no flag gets no class, and a string
            // property with "false" gets none either.
            if ((string.IsNullOrEmpty(RenderFormControlClass) && For.Metadata.ModelType.Name.Equals("String")) || (Boolean.TryParse(RenderFormControlClass, out var renderFormControlClass) && renderFormControlClass == true))
            {
                htmlAttributes.Add("class", "form-control");
            }

            // The lookahead matches Locales followed by a bracketed word and a dot. For example,
            // "Locales[0].Name" matches, but "Name" does not.
            var lastDotExtensionNumberRegex = @"Locales(?=\[\w+\]\.)";
            if (!_htmlHelper.ViewData.ContainsKey(For.Name) && Regex.IsMatch(For.Name, lastDotExtensionNumberRegex))
            {
                // With the prefix "Model" and the name "Locales[0].Name", the key becomes
                // "Model.Locales[0].Name".
                var viewDataName = string.IsNullOrEmpty(HtmlFieldPrefix) ? For.Name : $"{HtmlFieldPrefix}.{For.Name}";

                _htmlHelper.ViewData.Add(viewDataName, For.Model);
            }

            // The anonymous object passes the attributes and Postfix to the editor template as
            // additional view data.
            var content = _htmlHelper.Editor(For.Name, Template,
                new
                {
                    htmlAttributes,
                    Postfix
                }
            );

            output.Content.SetHtmlContent(content);
        }

        #endregion
    }
}
