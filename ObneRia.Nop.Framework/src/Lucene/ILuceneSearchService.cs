using System.Collections.Generic;

namespace ObneRia.Nop.Framework.Lucene
{
    public interface ILuceneSearchService<T> where T : ILuceneDTO, new()
    {
        void AddUpdateLuceneIndex(T row);

        /// <summary>
        /// Adds or replaces the rows; with clearIndex the index first loses every other row.
        /// </summary>
        void AddUpdateLuceneIndexes(IEnumerable<T> rows, bool clearIndex);

        void ClearLuceneIndexRecord(int id);

        /// <summary>
        /// The rows matching every word of the phrase in the given fields (comma separated; all
        /// searchable fields when empty), best first; with highlightText each row's
        /// HighlightedTexts holds the matching chunks of its fields.
        /// </summary>
        IEnumerable<T> Search(string phrase, string searchFields, int maxResultsCount, bool highlightText, int highlightedTextChunkLength);
    }
}
