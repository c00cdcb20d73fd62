/*
 * Runs after a controller action and, when the plugin is enabled and listed among the active
 * widgets, rewrites each post in a blog list view's model before the view renders. Posts with no
 * overview get their body replaced by a preview from the HTML helper, cut to the configured length
 * and skipping tags named in settings. Posts with an overview keep the same text. The helper and
 * both settings objects are resolved from the engine container on first use and cached for the
 * life of the filter instance.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Nop.Core;
using Nop.Core.Domain.Cms;
using Nop.Core.Infrastructure;
using Nop.Web.Models.Blogs;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using ObneRia.Nop.Plugins.RichBlog.Helpers;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.ActionFilters
{
    public class BlogListActionFilterAttribute : ActionFilterAttribute
    {
        private IHtmlHelper _htmlHelper;
        private RichBlogSettings _richBlogSettings;
        private WidgetSettings _widgetSettings;

        /// <summary>
        /// Resolved once from the engine container and then reused; the two settings properties
        /// below follow the same lazy pattern.
        /// </summary>
        private IHtmlHelper HtmlHelper
        {
            get
            {
                if (this._htmlHelper == null)
                {
                    this._htmlHelper = EngineContext.Current.Resolve<IHtmlHelper>();
                }

                return this._htmlHelper;
            }
        }

        private RichBlogSettings RichBlogSettings
        {
            get
            {
                if (this._richBlogSettings == null)
                {
                    this._richBlogSettings = EngineContext.Current.Resolve<RichBlogSettings>();
                }

                return this._richBlogSettings;
            }
        }

        private WidgetSettings WidgetSettings
        {
            get
            {
                if (this._widgetSettings == null)
                {
                    this._widgetSettings = EngineContext.Current.Resolve<WidgetSettings>();
                }

                return this._widgetSettings;
            }
        }

        public override async Task OnActionExecutionAsync(ActionExecutingContext filterContext, ActionExecutionDelegate next)
        {
            // The action runs first so its ViewResult and model exist; the result is not rendered
            // until after this filter returns, so changes to the model still show.
            var executedContext = await next();

            // Both conditions must hold, and the widget system name must match exactly, or the
            // list is left as the action built it.
            if (this.RichBlogSettings.Enabled && this.WidgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.RichBlog"))
            {
                var viewResult = executedContext.Result as ViewResult;

                if (viewResult != null)
                {
                    var blogModel = viewResult.Model as BlogPostListModel;

                    if (blogModel != null)
                    {
                        var blogPosts = blogModel.BlogPosts;
                        foreach (BlogPostModel blogModel2 in blogPosts)
                        {
                            StringBuilder blogPostContent = new StringBuilder();

                            if (string.IsNullOrEmpty(blogModel2.BodyOverview))
                            {
                                string blogPostPreview = blogModel2.Body;
                                // A limit of zero or below skips truncation, so the full body
                                // becomes the preview.
                                if (this.RichBlogSettings.NumberOfCharactersInBlogPostPreviewOnBlogListPage > 0)
                                {
                                    // The limit is capped at the body length, e.g. a limit of 300
                                    // on a 120-character body gives 120, and on a 1000-character
                                    // body gives 300.
                                    int length = System.Math.Min(
                                        this.RichBlogSettings.NumberOfCharactersInBlogPostPreviewOnBlogListPage,
                                        blogModel2.Body.Length);

                                    // The excluded tags come from a comma-separated settings
                                    // string, since the default separator is used.
                                    var tagsToBeExcluded = this.HtmlHelper.GetTagsToBeExcluded(this.RichBlogSettings.ExcludedTags);
                                    blogPostPreview = await this.HtmlHelper.GetBlogPostPreviewAsync(length, blogModel2.Body, tagsToBeExcluded);
                                }

                                blogPostContent.Append(blogPostPreview);
                                // Overwrites Body itself, so the list view shows the preview in
                                // place of the full post.
                                blogModel2.Body = blogPostContent.ToString();
                            }
                            else
                            {
                                blogPostContent.Append(blogModel2.BodyOverview);
                                blogModel2.BodyOverview = blogPostContent.ToString();
                            }
                        }
                    }
                }
            }
        }
    }
}
