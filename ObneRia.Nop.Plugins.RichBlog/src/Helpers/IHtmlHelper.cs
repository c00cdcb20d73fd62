/*
 * Contract for HTML text helpers: splitting a delimited excluded-tags string into a list, building
 * a preview of a given length from a post body, and reading a tag name from tag text.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Helpers
{
    public interface IHtmlHelper
    {
        List<string> GetTagsToBeExcluded(string excludedTags, char separator = ',');

        Task<string> GetBlogPostPreviewAsync(int numberOfCharsToGet, string blogBody, List<string> tagsToBeExcluded);

        string GetTagName(StringBuilder tagHolder);

        string GetTagName(string tagHolder);
    }
}
