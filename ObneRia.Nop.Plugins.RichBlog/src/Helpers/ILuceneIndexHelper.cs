/*
 * Contract for indexing one rich blog post with Lucene, rebuilding the whole index, and a string
 * helper that takes an entity field and a localized value.
 */
using System.Threading.Tasks;

namespace ObneRia.Nop.Plugins.RichBlog.Helpers
{
    public interface ILuceneIndexHelper
    {
        Task IndexBlogPostWithLuceneAsync(Domain.RichBlogPost post);
                string EnsureNotNull(string entityField, string localizedFieldValue);
        Task ReindexAsync();
    }
}
