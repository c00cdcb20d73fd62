using System.Collections.Generic;

namespace ObneRia.Nop.Framework.Helpers
{
    public interface IHighlightTextChunkHelper
    {
        /// <summary>
        /// The field's highlighted text (HTML) when the search found one, else the value HTML-encoded.
        /// </summary>
        string GetHighlightedValueIfExistsForNonHtmlFields(string value, Dictionary<string, string> highlightedTexts, string fieldName, int chunkLength);

        /// <summary>
        /// The field's highlighted chunk set in the wrapper format, else the start of the value's text
        /// without markup, chunkLength characters at most (HTML-encoded).
        /// </summary>
        string GetHighlightedValueIfExistsForHtmlFields(string value, Dictionary<string, string> highlightedTexts, string fieldName, int chunkLength, string wrapperFormat);
    }
}
