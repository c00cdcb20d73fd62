/*
 * Chooses between a search highlight and the field's own value for display, HTML-encoding text
 * taken from the value.
 */
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace ObneRia.Nop.Framework.Helpers
{
    public class HighlightTextChunkHelper : IHighlightTextChunkHelper
    {
        public string GetHighlightedValueIfExistsForNonHtmlFields(string value, Dictionary<string, string> highlightedTexts, string fieldName, int chunkLength)
        {
            // A highlight found for the field is returned as it is; only the plain value is
            // encoded.
            return highlightedTexts != null && highlightedTexts.TryGetValue(fieldName, out var highlighted) ? highlighted : WebUtility.HtmlEncode(value);
        }

        public string GetHighlightedValueIfExistsForHtmlFields(string value, Dictionary<string, string> highlightedTexts, string fieldName, int chunkLength, string wrapperFormat)
        {
            if (highlightedTexts != null && highlightedTexts.TryGetValue(fieldName, out var highlighted))
            {
                return string.Format(wrapperFormat, highlighted);
            }

            // Tags become spaces so words in adjacent elements don't merge: "<p>a</p><p>b</p>"
            // becomes "a  b" after trimming; decoding before the cut counts an entity as one
            // character.
            var text = WebUtility.HtmlDecode(Regex.Replace(value ?? string.Empty, "<[^>]*>", " ")).Trim();

            // A chunkLength of zero or less keeps the whole text; encoding after the cut cannot
            // split an entity, e.g. 10 characters with chunkLength 4 keep the first 4.
            return WebUtility.HtmlEncode(chunkLength > 0 && text.Length > chunkLength ? text.Substring(0, chunkLength) : text);
        }
    }
}
