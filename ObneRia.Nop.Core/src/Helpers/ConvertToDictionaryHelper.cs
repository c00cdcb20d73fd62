/*
 * Turns a list of strings that each hold one key and one value separated by a colon into a typed
 * dictionary, converting both parts through CommonHelper.To. The sorted variant calls the plain
 * one and then rebuilds the dictionary from its pairs taken in ascending value order.
 */
using Nop.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObneRia.Nop.Core.Helpers;

public class ConvertToDictionaryHelper : IConvertToDictionaryHelper
{
    public IDictionary<TKey, TValue> CreateDictionaryFromSemicolonSeparatedPairsSortedByValue<TKey, TValue>(
        IList<string> semicolonPairValues)
    {
        // Sorting happens after conversion, so values are compared as TValue rather than as text.
        return
            this.CreateDictionaryFromSemicolonSeparatedPairs<TKey, TValue>(semicolonPairValues)
                .OrderBy(x => x.Value)
                .ToDictionary(x => x.Key, x => x.Value);
    }

    public IDictionary<TKey, TValue> CreateDictionaryFromSemicolonSeparatedPairs<TKey, TValue>(
        IList<string> semicolonPairValues)
    {
        IDictionary<TKey, TValue> resultDictionary = new Dictionary<TKey, TValue>();

        foreach (var participantInput in semicolonPairValues)
        {
            string[] splitedValue = participantInput.Split(
                new[] { ':' },
                StringSplitOptions.RemoveEmptyEntries);

            // Empty parts are dropped, so "a:1" is kept, while ":1", "a:" and "a:1:2" are skipped
            // without error.
            if (splitedValue.Length == 2)
            {
                var key = splitedValue[0].Trim();
                var valueInput = splitedValue[1].Trim();

                TKey castedKey = CommonHelper.To<TKey>(key);
                TValue castedValue = CommonHelper.To<TValue>(valueInput);

                // Add throws when two strings convert to the same key.
                resultDictionary.Add(castedKey, castedValue);
            }
        }

        return resultDictionary;
    }
}
