/*
 * Copies every pair with Add, so a key already in dest throws and the pairs copied before it stay
 * in dest.
 */
namespace System.Collections.Generic
{
    public static class DictionaryExtension
    {
        public static void AddRange<K, V>(this IDictionary<K, V> dest, IDictionary<K, V> source)
        {
            foreach (KeyValuePair<K, V> item in source)
                dest.Add(item.Key, item.Value);
        }
    }
}
