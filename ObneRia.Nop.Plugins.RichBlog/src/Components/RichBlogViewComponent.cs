/*
 * Acts as the plugin's single widget entry point. It returns empty content unless the plugin is
 * enabled and active as a widget. It then matches the requested zone against zone names from
 * settings and a few fixed zone names, adding a section name and its arguments to a dictionary for
 * each match. Post-specific sections take the post id from the widget's extra data, or else from
 * route data. The dictionary becomes the view's model, and an empty one yields empty content.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Core.Domain.Cms;
using Nop.Web.Models.Blogs;
using ObneRia.Nop.Plugins.RichBlog.Domain;
using System.Collections.Generic;
using System.Linq;

namespace ObneRia.Nop.Plugins.RichBlog.Components
{
    public class RichBlogViewComponent : ViewComponent
    {
        #region Fields

        private readonly RichBlogSettings _richBlogSettings;
        /// <summary>
        /// Supplies the active widget system names checked on every call.
        /// </summary>
        private readonly WidgetSettings _widgetSettings;

        #endregion Fields

        #region Ctor

        public RichBlogViewComponent(RichBlogSettings richBlogSettings, WidgetSettings widgetSettings)
        {
            this._richBlogSettings = richBlogSettings;
            this._widgetSettings = widgetSettings;
        }

        #endregion Ctor

        #region Methods

        /// <summary>
        /// Invoke view component
        /// </summary>
        /// <returns>View component result</returns>
        public IViewComponentResult Invoke(string widgetZone, object additionalData = null)
        {
            //Check here for enable the widget and return view or content

            if (!this._richBlogSettings.Enabled || !this._widgetSettings.ActiveWidgetSystemNames.Contains("ObneRia.Nop.Plugins.RichBlog"))
            {
                // Both checks must pass: either disabling the plugin in its settings or
                // deactivating it in the widget list hides every section.
                return Content(string.Empty);
            }

            const string RichBlogHomePage = "RichBlogHomePage";
            const string RichBlogSearchForm = "RichBlogSearchForm";
            const string RichBlogCategoryNavigation = "RichBlogCategoryNavigation";
            const string RichBlogPostImage = "RichBlogPostImage";
            const string RichBlogPostPrevNext = "RichBlogPostPrevNext";
            const string RichBlogPostFooter = "RichBlogPostFooter";
            const string RichBlogPostMeta = "RichBlogPostMeta";

            // Maps a section name to its arguments, or to null when it needs none. Add throws on a
            // repeated key, so the list and details image zone settings must name different zones,
            // because both add RichBlogPostImage.
            var model = new Dictionary<string, object>();

            // RICH BLOG HOME PAGE
            if (widgetZone == this._richBlogSettings.HomePageWidgetZone)
            {
                model.Add(RichBlogHomePage, null);
            }

            // RICH BLOG SEARCH FORM
            if (widgetZone == this._richBlogSettings.BlogSearchWidgetZone)
            {
                model.Add(RichBlogSearchForm, null);
            }

            // RICH BLOG CATEGORY NAVIGATION
            if (widgetZone == this._richBlogSettings.BlogCategoryNavigationWidgetZone)
            {
                model.Add(RichBlogCategoryNavigation, null);
            }

            // RICH BLOG POST IMAGE
            if (widgetZone == this._richBlogSettings.BlogListImageWidgetZone)
            {
                int blogPostId = GetBlogPostId(additionalData);

                // A zero id means no post was found in the extra data or the route, so the section
                // is left out.
                if (blogPostId > 0)
                {
                    model.Add(RichBlogPostImage, new
                    {
                        BlogPostId = blogPostId
                    });
                }
            }

            // Uses the same section key as the list image but sets IsBlogDetailsPage to true. It
            // is skipped entirely when ShowImageOnBlogPostPage is off.
            if (widgetZone == this._richBlogSettings.BlogDetailsImageWidgetZone)
            {
                if (this._richBlogSettings.ShowImageOnBlogPostPage == false)
                {
                    // The image on blog post page should not be shown
                }
                else
                {
                    int blogPostId = GetBlogPostId(additionalData);

                    if (blogPostId > 0)
                    {
                        model.Add(RichBlogPostImage, new
                        {
                            BlogPostId = blogPostId,
                            IsBlogDetailsPage = true
                        });
                    }
                }
            }

            //blog post prev / next
            if (widgetZone == this._richBlogSettings.BlogDetailsPrevNextWidgetZone)
            {
                int blogPostId = this.GetBlogPostId(additionalData);
                if (blogPostId > 0)
                {
                    model.Add(RichBlogPostPrevNext, new
                    {
                        BlogPostId = blogPostId
                    });
                }
            }

            // RICH BLOG POST FOOTER.
            if (widgetZone == "bloglist_page_inside_post")
            {
                int blogPostId = GetBlogPostId(additionalData);

                if (blogPostId > 0)
                {
                    // This zone and the next are fixed zone names, not settings. Both add the
                    // footer section and differ only in IsBlogDetailsPage.
                    model.Add(RichBlogPostFooter, new
                    {
                        BlogPostId = blogPostId,
                        IsBlogDetailsPage = false
                    });
                }
            }

            if (widgetZone == "blogpost_page_before_comments")
            {
                int blogPostId = GetBlogPostId(additionalData);

                if (blogPostId > 0)
                {
                    model.Add(RichBlogPostFooter, new
                    {
                        BlogPostId = blogPostId,
                        IsBlogDetailsPage = true
                    });
                }
            }

            //add blog post meta data that is shown in the HTML head tag
            if (widgetZone == "head_html_tag")
            {
                int blogPostId = GetBlogPostId(additionalData);

                if (blogPostId > 0)
                {
                    model.Add(RichBlogPostMeta, new
                    {
                        BlogPostId = blogPostId
                    });
                }
            }

            // Returning here means the view is never rendered for zones where this widget has
            // nothing to show.
            if (model.Count == 0)
            {
                // None of the widget zones matched, return an empty response
                return Content(string.Empty);
            }

           return View(model);
        }

        /// <summary>
        /// Resolves the id in this order: a BlogPostModel gives its Id, a boxed int overrides that,
        /// and a result still at zero falls back to the route value blogPostId. For example, null
        /// extra data with route value 42 gives 42.
        /// </summary>
        private int GetBlogPostId(object additionalData)
        {
            int blogPostId = 0;

            var blogPostModelData = additionalData as BlogPostModel;
            if (blogPostModelData != null)
            {
                blogPostId = blogPostModelData.Id;
            }

            if (additionalData is int)
            {
                blogPostId = (int)additionalData;
            }

            // Try to get the nopCommerce blog post id from the Router Data
            if (blogPostId == 0)
            {
                blogPostId = this.GetBlogPostIdFromRouteData("blogPostId");
            }

            return blogPostId;
        }

        private int GetBlogPostIdFromRouteData(string routeDataKey)
        {
            int id = 0;

            // The key is matched ignoring case. A value that does not parse as an int leaves id at
            // 0, so abc yields 0 and the caller drops the section.
            if (this.RouteData.Values.Keys.Any(x => x.Equals(routeDataKey, System.StringComparison.OrdinalIgnoreCase)))
            {
                int.TryParse(this.RouteData.Values[routeDataKey].ToString(), out id);
            }

            return id;
        }

        #endregion Methods
    }
}
