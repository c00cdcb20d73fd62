/*
 * Unit tests for two helpers that run without the host: reordering entities to follow a list of
 * ids, and parsing "key:value" strings into typed dictionaries, kept either in input order or
 * sorted by value.
 */
using System.Collections.Generic;
using Nop.Core.Domain.Catalog;
using ObneRia.Nop.Core;
using ObneRia.Nop.Core.Helpers;
using Xunit;

namespace ObneRia.Tests
{
    public class CoreTests
    {
        [Fact]
        public void SortAs_orders_entities_by_the_id_list_with_unknown_ids_first()
        {
            var items = new List<Product> { new() { Id = 1 }, new() { Id = 2 }, new() { Id = 3 }, new() { Id = 9 } };

            // Id 9 is not in the order list, so the test expects it ahead of 3, 1 and 2.
            var sorted = items.SortAs(new[] { 3, 1, 2 });

            Assert.Equal(new[] { 9, 3, 1, 2 }, System.Linq.Enumerable.Select(sorted, p => p.Id));
        }

        [Fact]
        public void Key_value_pairs_become_a_typed_dictionary_skipping_malformed_entries()
        {
            var helper = new ConvertToDictionaryHelper();
            // " 3 : 30" checks that spaces around the colon are trimmed. "a:b:c" and "2:" are
            // expected to be skipped, so key 2 comes only from "2:5".
            var input = new List<string> { " 3 : 30", "1:10", "a:b:c", "2:", "2:5" };

            var unsorted = helper.CreateDictionaryFromSemicolonSeparatedPairs<int, int>(input);
            var sorted = helper.CreateDictionaryFromSemicolonSeparatedPairsSortedByValue<int, int>(input);

            Assert.Equal(new[] { 3, 1, 2 }, unsorted.Keys);
            // Sorted by value: 2 maps to 5, 1 to 10 and 3 to 30.
            Assert.Equal(new[] { 2, 1, 3 }, sorted.Keys);
            Assert.Equal(30, sorted[3]);
        }
    }
}
