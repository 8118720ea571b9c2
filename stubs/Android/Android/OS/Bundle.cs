// Stand-in for Android.OS.Bundle (Mono.Android): a map of named values (saved state, intent extras).
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => _values.Keys;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        /// <summary>
        /// A null key throws here because Dictionary rejects it, whereas Android's Bundle stores
        /// null keys.
        /// </summary>
        internal void Put(string key, object value) => _values[key] = value;

        internal object Get(string key) => key != null && _values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => Put(key, value);

        public string GetString(string key) => Get(key) as string;

        public void PutInt(string key, int value) => Put(key, value);

        public int GetInt(string key, int defaultValue = 0) => Get(key) is int value ? value : defaultValue;
    }
}
