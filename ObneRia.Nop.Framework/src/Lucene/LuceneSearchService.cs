/*
 * Keeps a Lucene.Net index on disk for each plugin and searches it. Each write opens the folder
 * and a writer, applies the change and commits, under a lock shared by every instance that uses
 * the same folder. A row becomes a document with its Id as an exact key, the whole row as stored
 * JSON, and its Searchable properties as fields. Search parses the phrase against the string
 * properties, rebuilds each hit from its JSON, and can add highlighted fragments.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Search.Highlight;
using Lucene.Net.Store;
using Lucene.Net.Util;
using Nop.Core.Infrastructure;
using ObneRia.Nop.Framework.FieldAttributes;
using ObneRia.Nop.Framework.Lucene.AttributeMarkers;

namespace ObneRia.Nop.Framework.Lucene
{
    /// <summary>
    /// A search index of rows of T kept under ~/Plugins/{plugin}/Lucene/. Each row is stored whole;
    /// its [Searchable] text properties are indexed (markup left out for [HasHtml] ones), its other
    /// [Searchable] properties as exact values.
    /// </summary>
    public class LuceneSearchService<T> : ILuceneSearchService<T> where T : ILuceneDTO, new()
    {
        /// <summary>
        /// The analyzer and the writer both use this version, so indexing and searching split text
        /// into the same tokens.
        /// </summary>
        private const LuceneVersion Version = LuceneVersion.LUCENE_48;
        private const string IdField = "Id";
        private const string RowField = "__row";
        /// <summary>
        /// This is static and keyed by path, so services for different row types that share a
        /// folder still share one lock.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> Locks = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Computed once for each row type: only properties marked Searchable get fields.
        /// </summary>
        private static readonly PropertyInfo[] SearchableProperties = typeof(T).GetProperties()
            .Where(p => p.GetCustomAttribute<SearchableAttribute>() != null).ToArray();

        private readonly string _indexPath;

        public LuceneSearchService(string pluginSystemName, INopFileProvider fileProvider)
        {
            _indexPath = fileProvider.MapPath($"~/Plugins/{pluginSystemName}/Lucene/");
        }

        private object WriteLock => Locks.GetOrAdd(_indexPath, _ => new object());

        private static string StripHtml(string text)
        {
            // Tags become spaces before decoding, so "a<br>b" gives "a b" rather than "ab".
            // Entities are decoded after tag removal, so "&lt;b&gt;" stays text. Runs of
            // whitespace shrink to one space: "<p>Fish&amp;Chips</p>\n<p>x</p>" gives "Fish&Chips
            // x".
            return Regex.Replace(System.Net.WebUtility.HtmlDecode(Regex.Replace(text ?? string.Empty, "<[^>]*>", " ")), @"\s+", " ").Trim();
        }

        private static string TextOf(T row, PropertyInfo property)
        {
            var value = property.GetValue(row) as string;
            // A non-string or null value gives an empty string.
            return property.GetCustomAttribute<HasHtmlAttribute>() != null ? StripHtml(value) : value ?? string.Empty;
        }

        private static Document ToDocument(T row)
        {
            // The Id is an untokenized field, so the Term lookups in updates and deletes match
            // "42" exactly. The JSON copy is stored only, not searchable.
            var document = new Document
            {
                new StringField(IdField, row.Id.ToString(), Field.Store.YES),
                new StoredField(RowField, JsonSerializer.Serialize(row))
            };

            foreach (var property in SearchableProperties)
            {
                // String properties are analyzed but not stored, since the JSON copy already holds
                // them. This test must come first: a string is also IEnumerable and would
                // otherwise be split into characters.
                if (property.PropertyType == typeof(string))
                {
                    document.Add(new TextField(property.Name, TextOf(row, property), Field.Store.NO));
                }
                else if (property.GetValue(row) is System.Collections.IEnumerable values)
                {
                    foreach (var value in values)
                    {
                        document.Add(new StringField(property.Name, Convert.ToString(value), Field.Store.NO));
                    }
                }
                else
                {
                    document.Add(new StringField(property.Name, Convert.ToString(property.GetValue(row)), Field.Store.NO));
                }
            }

            return document;
        }

        private void Write(Action<IndexWriter> write)
        {
            lock (WriteLock)
            {
                // Creates the folder before the first write and does nothing when it exists.
                System.IO.Directory.CreateDirectory(_indexPath);
                using var directory = FSDirectory.Open(_indexPath);
                using var analyzer = new StandardAnalyzer(Version);
                // CREATE_OR_APPEND starts a new index on first use and appends afterwards. The
                // commit runs before the writer, analyzer and directory are disposed, in that
                // order.
                using var writer = new IndexWriter(directory, new IndexWriterConfig(Version, analyzer) { OpenMode = OpenMode.CREATE_OR_APPEND });
                write(writer);
                writer.Commit();
            }
        }

        public void AddUpdateLuceneIndex(T row)
        {
            AddUpdateLuceneIndexes(new[] { row }, false);
        }

        public void AddUpdateLuceneIndexes(IEnumerable<T> rows, bool clearIndex)
        {
            Write(writer =>
            {
                if (clearIndex)
                {
                    // With clearIndex, the wipe and the new rows go out in the same commit.
                    writer.DeleteAll();
                }

                foreach (var row in rows)
                {
                    // UpdateDocument removes any document with this Id before adding, so a row is
                    // replaced rather than duplicated; for duplicate ids in rows, the last one
                    // wins.
                    writer.UpdateDocument(new Term(IdField, row.Id.ToString()), ToDocument(row));
                }
            });
        }

        public void ClearLuceneIndexRecord(int id)
        {
            Write(writer => writer.DeleteDocuments(new Term(IdField, id.ToString())));
        }

        public IEnumerable<T> Search(string phrase, string searchFields, int maxResultsCount, bool highlightText, int highlightedTextChunkLength)
        {
            var results = new List<T>();

            // An empty phrase, a count of zero or less, or a missing index folder gives an empty
            // result without opening the index.
            if (string.IsNullOrWhiteSpace(phrase) || maxResultsCount <= 0 || !System.IO.Directory.Exists(_indexPath))
            {
                return results;
            }

            // Only string Searchable properties can be searched. Listed names are trimmed and
            // matched case-sensitively: "Name, Description" picks both, but "name" picks nothing
            // and the result is empty.
            var fields = SearchableProperties.Where(p => p.PropertyType == typeof(string))
                .Where(p => string.IsNullOrEmpty(searchFields) || searchFields.Split(',').Any(f => f.Trim() == p.Name))
                .ToList();

            using var directory = FSDirectory.Open(_indexPath);

            // The folder can exist with no committed index yet, for example when the first write
            // failed.
            if (fields.Count == 0 || !DirectoryReader.IndexExists(directory))
            {
                return results;
            }

            using var analyzer = new StandardAnalyzer(Version);
            // AND means every word must match in at least one of the fields: "red shoe" needs both
            // "red" and "shoe".
            var parser = new MultiFieldQueryParser(Version, fields.Select(f => f.Name).ToArray(), analyzer) { DefaultOperator = Operator.AND };
            // Escaping makes query syntax such as "C++ (new)" literal text, so user input cannot
            // change the query or fail to parse.
            var query = parser.Parse(QueryParserBase.Escape(phrase.Trim()));

            using var reader = DirectoryReader.Open(directory);
            var searcher = new IndexSearcher(reader);

            // Hits come best score first, at most maxResultsCount of them.
            foreach (var hit in searcher.Search(query, maxResultsCount).ScoreDocs)
            {
                // The row is rebuilt from the stored JSON, and HighlightedTexts is reset so no
                // stale values from the JSON remain.
                var row = JsonSerializer.Deserialize<T>(searcher.Doc(hit.Doc).Get(RowField));
                row.HighlightedTexts = new Dictionary<string, string>();

                if (highlightText)
                {
                    foreach (var field in fields)
                    {
                        // The scorer is limited to this field, so only its terms count. The
                        // fragment length is at least 1. Matches are wrapped in bold tags and the
                        // rest of the text is HTML-encoded.
                        var highlighter = new Highlighter(new SimpleHTMLFormatter(), new SimpleHTMLEncoder(), new QueryScorer(query, field.Name))
                        {
                            TextFragmenter = new SimpleFragmenter(Math.Max(highlightedTextChunkLength, 1))
                        };
                        // The text is rebuilt with TextOf, markup stripped as at indexing, so the
                        // fragment lines up with the indexed tokens.
                        var fragment = highlighter.GetBestFragment(analyzer, field.Name, TextOf(row, field));

                        // A field where no query term occurs gets no entry.
                        if (!string.IsNullOrEmpty(fragment))
                        {
                            row.HighlightedTexts[field.Name] = fragment;
                        }
                    }
                }

                results.Add(row);
            }

            return results;
        }
    }
}
