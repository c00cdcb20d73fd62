/*
 * Renders pager markup as list items for a pageable model, building on the base Pager's display
 * switches, page-index helpers and URL builder. GetCustomHtmlString appends, in order, an optional
 * total summary, then First, Previous, the individual pages, Next and Last, with separator items
 * between groups. Every link goes through CreatePageLink, which turns a 1-based page number into
 * an anchor. Page indexes in the model are 0-based.
 */
using System.Web;
using System.Web.Mvc;
using Nop.Core.Infrastructure;
using Nop.Services.Localization;
using Nop.Web.Framework.UI.Paging;

namespace ObneRia.Nop.Framework.UI.Paging
{
    public class PagernorveRia : Pager
    {
        public PagernorveRia(IPageableModel model, ViewContext context)
            : base(model, context)
        {

        }

        public string GetCustomHtmlString()
        {
            // With no items the result is null, not an empty string.
            if (this.model.TotalItems == 0)
            {
                return null;
            }

            // The localization service is resolved from the engine container on each call.
            var localizationService = EngineContext.Current.Resolve<ILocalizationService>();

            var builder = new System.Text.StringBuilder();
            if (this.showTotalSummary && (this.model.TotalPages > 0))
            {
                // The Pager.CurrentPage resource is formatted with TotalItems as its only
                // argument, {0}.
                var summary = string.Format(localizationService.GetResource("Pager.CurrentPage"),
                                            this.model.TotalItems);

                builder.AppendFormat("<li class='total-summary'>{0}</li>",
                                     summary);
            }
            // Navigation items appear only when there is more than one page.
            if (this.showPagerItems && (this.model.TotalPages > 1))
            {
                if (this.showFirst)
                {
                    // Don't show "First" when on page 3 or lower unless there are more pages than we display individually.
                    if ((this.model.PageIndex >= 3) && (this.model.TotalPages > this.individualPagesDisplayedCount))
                    {
                        // First
                        if (this.showIndividualPages)
                        {
                            builder.Append("<li class='separator'></li>");
                        }
                        builder.Append(CreatePageLink(1, localizationService.GetResource("Pager.First")));
                        // && binds tighter than ||, so the separator follows First when individual
                        // pages or Last are shown, or when Previous will render.
                        if (this.showIndividualPages || this.showPrevious && (this.model.PageIndex > 0) || this.showLast)
                        {
                            builder.Append("<li class='separator'></li>");
                        }

                    }
                }

                //previous
                if (this.showPrevious && (this.model.PageIndex > 0))
                {
                    // The 0-based PageIndex equals the previous page's 1-based number: at
                    // PageIndex 4 (page 5) the link points to page 4.
                    builder.Append(CreatePageLink(this.model.PageIndex, "<span>&rsaquo;</span>", new System.Collections.Generic.Dictionary<string, string>() { { "class", "navigation back previous" } }));
                }

                // individual pages
                if (this.showIndividualPages)
                {
                    int firstIndividualPageIndex = this.GetFirstIndividualPageIndex();
                    int lastIndividualPageIndex = this.GetLastIndividualPageIndex();
                    for (int i = firstIndividualPageIndex; i <= lastIndividualPageIndex; i++)
                    {
                        if (this.model.PageIndex == i)
                        {
                            // The current page is written as an empty current-page marker item
                            // followed by its plain 1-based number, with no link.
                            builder.AppendFormat("<li class='current-page'></li><li>{0}</li>", (i + 1));
                        }
                        else
                        {
                            // Other pages link to their 1-based number, i + 1.
                            builder.Append(CreatePageLink((i + 1), (i + 1).ToString(),
                                new System.Collections.Generic.Dictionary<string, string>() { { "class", "individual-page" } }
                                ));
                        }
                    }
                }

                //next
                if (this.showNext && (this.model.PageIndex + 1 < this.model.TotalPages))
                {
                    // PageIndex + 2 is the next page's 1-based number: at PageIndex 4 (page 5) the
                    // link points to page 6.
                    builder.Append(CreatePageLink((this.model.PageIndex + 2), 
                        "<span>&rsaquo;</span>", 
                        new System.Collections.Generic.Dictionary<string, string>() {{"class", "navigation forward next"}}
                        ));
                }
                if (this.showLast)
                {
                    // Don't show "Last" if there are less than 3 pages after the current page unless there are more pages than we display individually.
                    if ((this.model.PageIndex + 3 < this.model.TotalPages) && (this.model.TotalPages > this.individualPagesDisplayedCount))
                    {
                        // Last
                        if (this.showIndividualPages || (this.showNext && (this.model.PageIndex + 1 < this.model.TotalPages)))
                        {
                            builder.Append("<li class='separator'></li>");
                        }
                        builder.Append(CreatePageLink(this.model.TotalPages, localizationService.GetResource("Pager.Last")));

                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Only text exactly equal to the arrow span markup is inserted as raw HTML; any other text
        /// is HTML-encoded by SetInnerText.
        /// </summary>
        protected virtual string CreatePageLink(int pageNumber, string text, System.Collections.Generic.Dictionary<string, string> htmlAttributes)
        {
            var link = new TagBuilder("a");

            if (text != "<span>&rsaquo;</span>")
            {
                link.SetInnerText(text);
            }
            else
            {
                link.InnerHtml = text;
            }

            // The base Pager's urlBuilder maps the 1-based page number to the link URL.
            link.MergeAttribute("href", this.urlBuilder(pageNumber));

            // MergeAttributes keeps attributes already set by default, so an href in
            // htmlAttributes would not replace the one above.
            link.MergeAttributes(htmlAttributes);

            return link.ToString(TagRenderMode.Normal);
        }
    }
}
