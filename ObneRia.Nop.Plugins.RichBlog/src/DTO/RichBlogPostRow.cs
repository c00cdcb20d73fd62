/*
 * Data row for one blog post in the Lucene index. Title, body, tags, language and store IDs are
 * marked searchable, the body is flagged as holding HTML, and HighlightedTexts holds per-field
 * highlight text.
 */
using ObneRia.Nop.Framework.FieldAttributes;
using ObneRia.Nop.Framework.Lucene;
using ObneRia.Nop.Framework.Lucene.AttributeMarkers;

namespace ObneRia.Nop.Plugins.RichBlog.DTO
{
    public class RichBlogPostRow: ILuceneDTO
    {
        public RichBlogPostRow()
        {
            // Starts as a list holding store ID 0. LuceneIndexHelper clears it only when a
            // store-limited post has no mapped stores.
            this.StoreIds = new List<int>() { 0 };
        }

        public int Id { get; set; }

        [Searchable]
        public string Title { get; set; }

        [Searchable]
        [HasHtml]
        public string Body { get; set; }

        [Searchable]
        public string Tags { get; set; }

        public string SEName { get; set; }

        public Dictionary<string, string> HighlightedTexts { get; set; }

        [Searchable]
        public int LanguageId { get; set; }

        [Searchable]
        public List<int> StoreIds { get; set; }
    }
}
