using Nop.Services.Localization;
using System.Collections;
using System.Text;

namespace ObneRia.Nop.Plugins.RichBlog.Helpers
{
    public class HtmlHelper: IHtmlHelper
    {
        private readonly ILocalizationService _localizationService;

        public HtmlHelper(ILocalizationService localizationService)
        {
            this._localizationService = localizationService;
        }

        /// <summary>
        /// Gets list of Html tags which should be excluded from publishing, and returns it as list.
        /// </summary>
        /// <param name="excludedTags">Tags which have to be excluded from publishing.</param>
        /// <param name="separator">Separator among tags.</param>
        /// <returns>List with excluded tags.</returns>
        public List<string> GetTagsToBeExcluded(string excludedTags, char separator = ',')
        {
            if (string.IsNullOrEmpty(excludedTags))
            {
                return new List<string>();
            }

            // Remove all white spaces and split it with the separator.
            return excludedTags.Replace(" ", string.Empty).Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// Gets Blog Post Preview from the body content.
        /// </summary>
        /// <param name="numberOfCharsToGet">Number of chars to get.</param>
        /// <param name="blogBody">Blog body content.</param>
        /// <param name="tagsToBeExcluded">Tags which are excluded, and will not take part of body preview.</param>
        /// <returns>Blog Post preview</returns>
        public async Task<string> GetBlogPostPreviewAsync(int numberOfCharsToGet, string blogBody, List<string> tagsToBeExcluded)
        {
            // index counts visible characters only; tag markup never counts toward
            // numberOfCharsToGet, and each complete HTML entity counts as one.
            var index = 0;

            var blogBodyPreview = new StringBuilder();

            // Holds opening tags that are still open, so they can be closed after the preview
            // marker.
            var tagsForClosing = new Stack();

            var isTagOpen = false;

            var isTagClosed = false;

            var isHtmlEntityOpen = false;

            var isHtmlEntityClosed = false;

            var tagHolder = new StringBuilder();

            for (int i = 0; i < blogBody.Length; i++)
            {
                var character = blogBody[i];

                if (character == '<')
                {
                    isTagOpen = true;
                    isTagClosed = false;
                }
                else if (character == '>')
                {
                    isTagOpen = false;
                    isTagClosed = true;
                }

                // An ampersand or semicolon inside a tag is markup, not an entity boundary.
                if (character == '&' && !isTagOpen)
                {
                    isHtmlEntityOpen = true;
                }
                else if (character == ';' && !isTagOpen)
                {
                    isHtmlEntityOpen = false;
                    isHtmlEntityClosed = true;
                }

                if (isHtmlEntityOpen)
                {
                    blogBodyPreview.Append(character);
                }
                else if (isHtmlEntityClosed)
                {
                    blogBodyPreview.Append(character);
                    index++;
                    isHtmlEntityClosed = false;
                }
                else if (isTagOpen)
                {
                    tagHolder.Append(character);
                }
                else if (isTagClosed && blogBody[i - 1] != '/')
                {
                    tagHolder.Append(character);

                    if (!tagsToBeExcluded.Contains(this.GetTagName(tagHolder)))
                    {
                        var stringTag = tagHolder.ToString();

                        if (this.IsClosingTag(stringTag))
                        {
                            if (tagsForClosing.Count > 0)
                            {
                                tagsForClosing.Pop();
                            }
                        }
                        else
                        {
                            tagsForClosing.Push(tagHolder.ToString());
                        }

                        blogBodyPreview.Append(tagHolder);
                    }

                    tagHolder = new StringBuilder();

                    isTagClosed = false;
                }
                else if (isTagClosed)
                {
                    tagHolder.Append(character);

                    if (!tagsToBeExcluded.Contains(this.GetTagName(tagHolder)))
                    {
                        blogBodyPreview.Append(tagHolder);
                    }

                    tagHolder = new StringBuilder();

                    isTagClosed = false;
                }
                else
                {
                    // The limit is checked before appending, so at most numberOfCharsToGet visible
                    // characters are copied. Example: a limit of 3 on "<b>Hello</b>" gives
                    // "<b>Hel", then the marker, then "</b>".
                    if (index == numberOfCharsToGet)
                    {
                        break;
                    }

                    blogBodyPreview.Append(character);

                    index++;
                }
            }
            
            // The marker is appended even when the body fits within the limit.
            blogBodyPreview.Append((await _localizationService.GetResourceAsync("ObneRia.RichBlog.Public.Blog.Post.Preview.Marker")));

            if (tagsForClosing.Count != 0)
            {
                // Popping from the stack closes tags in reverse order of opening, which keeps the
                // nesting valid.
                while (tagsForClosing.Count != 0)
                {
                    var closingTag = this.GetTagName(tagsForClosing.Pop().ToString());

                    blogBodyPreview.Append($"</{closingTag}>");
                }
            }

            return blogBodyPreview.ToString();
        }

        /// <summary>
        /// A tag counts as closing when it starts with "&lt;/".
        /// </summary>
        private bool IsClosingTag(string currentTag)
        {
            return currentTag.StartsWith("</");
        }

        /// <summary>
        /// Gets tag name from the tag, which is inside tag holder.
        /// </summary>
        /// <param name="tagHolder">Tag holder, containing the opening angle bracket.</param>
        /// <returns>Tag name.</returns>
        public string GetTagName(StringBuilder tagHolder)
        {
            return TagName(tagHolder.ToString());
        }

        /// <summary>
        /// Gets tag name from the tag, which is inside tag holder.
        /// </summary>
        /// <param name="tagHolder">Tag holder, containing the opening angle bracket, as string.</param>
        /// <returns>Tag name.</returns>
        public string GetTagName(string tagHolder)
        {
            return TagName(tagHolder);
        }

        /// <summary>
        /// Strips the angle brackets and slashes and keeps text up to the first space. Example:
        /// "&lt;a href=x&gt;" gives "a", "&lt;/p&gt;" gives "p".
        /// </summary>
        private static string TagName(string tagHolder)
        {
            var tagName = new StringBuilder();

            foreach (var tagSymbol in tagHolder)
            {
                if (tagSymbol == '<')
                {
                    continue;
                }
                else if (tagSymbol == '>')
                {
                    continue;
                }
                else if (tagSymbol != '/')
                {
                    tagName.Append(tagSymbol);
                }

                if (tagSymbol == ' ')
                {
                    break;
                }
            }
            return tagName.ToString().Trim();
        }
    }
}
