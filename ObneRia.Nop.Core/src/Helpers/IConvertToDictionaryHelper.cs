/*
 * Declares two conversions from colon-separated key and value strings to typed dictionaries, the
 * second adding its entries in ascending value order.
 */
using System.Collections.Generic;

namespace ObneRia.Nop.Core.Helpers;

public interface IConvertToDictionaryHelper
{
    IDictionary<TKey, TValue> CreateDictionaryFromSemicolonSeparatedPairsSortedByValue<TKey, TValue>(
        IList<string> semicolonPairValues);
    IDictionary<TKey, TValue> CreateDictionaryFromSemicolonSeparatedPairs<TKey, TValue>(
        IList<string> semicolonPairValues);
}
