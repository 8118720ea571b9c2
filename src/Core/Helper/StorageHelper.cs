/*
 * Holds a process-wide key-to-object store in one static dictionary that exists only while it is
 * needed: the write methods create it through Init, Pop sets it back to null through Refresh once
 * the last entry is gone, and ForceClear drops it at once.
 */
using System.Collections.Generic;

namespace Core.Helper
{
    public static class StorageHelper
    {
        private static Dictionary<string, object> _dec = null;

        public static bool Add(string key, object value)
        {
            Init();

            if (_dec.ContainsKey(key))
                return false;

            _dec.Add(key, value);
            return true;
        }

        /// <summary>
        /// The cast to object selects the non-generic overload; without it the call would bind to
        /// this generic method again and recurse.
        /// </summary>
        public static bool Add<T>(string key, T value) => Add(key, (object)value);

        public static void AddOrUpdate(string key, object value)
        {
            Init();

            if (_dec.ContainsKey(key))
                _dec[key] = value;
            else
                _dec.Add(key, value);
        }

        public static bool Update(string key, object value)
        {
            Init();

            if (!_dec.ContainsKey(key))
                return false;

            _dec[key] = value;

            return true;
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value, so callers
        /// cannot tell the two apart.
        /// </summary>
        public static object Get(string key)
        {
            if (_dec == null || !_dec.ContainsKey(key))
                return null;

            return _dec[key];
        }

        public static object Pop(string key)
        {
            if (_dec == null || !_dec.ContainsKey(key))
                return null;

            var elem = _dec[key];
            _dec.Remove(key);
            Refresh();
            return elem;
        }

        static void Init()
        {
            if (_dec == null)
                _dec = new Dictionary<string, object>();
        }

        static void Refresh()
        {
            if (_dec.Count == 0)
                _dec = null;
        }

        public static void ForceClear()
        {
            _dec = null;
        }
    }
}
