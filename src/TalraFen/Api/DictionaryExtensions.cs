/*
 * IDictionary helpers that check ContainsKey first, so adding a present key overwrites it, reading
 * an absent key gives default(TValue), and removing an absent key does nothing, where the plain
 * calls would throw.
 */
using System.Collections.Generic;

namespace TalraFen.Api
{
	public static class DictionaryExtensions
	{
		public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue val)
		{
			if(dict.ContainsKey(key))
			{
				dict[key] = val;
				return;
			}

			dict.Add(key, val);
		}

		public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dict, KeyValuePair<TKey, TValue> keyValuePair)
		{
			AddOrUpdate(dict, keyValuePair.Key, keyValuePair.Value);
		}

		public static TValue ValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
		{
			return dict.ContainsKey(key) ? dict[key] : default(TValue);
		}

		public static void RemoveIfExists<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
		{
			if(dict.ContainsKey(key))
				dict.Remove(key);
		}
	}
}
