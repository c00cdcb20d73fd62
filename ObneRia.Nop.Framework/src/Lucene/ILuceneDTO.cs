using System.Collections.Generic;

namespace ObneRia.Nop.Framework.Lucene
{
    /// <summary>
    /// A row of a search index: its id and, after a highlighted search, the highlighted text of each
    /// field that matched.
    /// </summary>
    public interface ILuceneDTO
    {
        int Id { get; set; }

        Dictionary<string, string> HighlightedTexts { get; set; }
    }
}
