/*
 * Holds one versioned group of save values in four public typed dictionaries. Setters add entries
 * and throw if the key already exists; getters index directly and throw KeyNotFoundException for a
 * missing key. Lists are flattened into ints or strings: a count under "key_C" and each item under
 * "key_0", "key_1" and so on. Dictionaries become two such lists, "key_K" and "key_V", and enums
 * are stored as ints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace SystemSaver
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Global")]
    public class SaveBlob
    {
        /// <summary>
        /// Fixed at construction; SaveBox writes it next to the blob's entries and restores it on
        /// download.
        /// </summary>
        public int Version { get; }
        
        /// <summary>
        /// Public so SaveBox can enumerate and refill the dictionaries directly.
        /// </summary>
        public readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public readonly Dictionary<string, long> longs = new Dictionary<string, long>();
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public SaveBlob(int version)
        {
            Version = version;
        }

        #region Set data
        public void SetInt([NotNull] string key, int value)
        {
            ints.Add(key, value);
        }

        public void SetLong([NotNull] string key, long value)
        {
            longs.Add(key, value);
        }

        public void SetBool([NotNull] string key, bool value)
        {
            bools.Add(key, value);
        }

        public void SetString([NotNull] string key, string value)
        {
            strings.Add(key, value);
        }

        public void SetEnum<T>([NotNull] string key, T value) where T : struct
        {
            // Stores the enum's numeric value through IConvertible.
            SetInt(key, Convert.ToInt32(value));
        }

        public void SetIntList([NotNull] string key, [NotNull] List<int> list)
        {
            // For example, key "jobs" with [5, 7] stores jobs_C=2, jobs_0=5 and jobs_1=7. Setting
            // the same list key twice throws on the repeated count key.
            SetInt(key + "_C", list.Count);
            for (var i = 0; i < list.Count; i++) {
                SetInt(key + "_" + i, list[i]);
            }
        }

        public void SetStringList([NotNull] string key, [NotNull, ItemNotNull] List<string> list)
        {
            SetInt(key + "_C", list.Count);
            for (var i = 0; i < list.Count; i++) {
                SetString(key + "_" + i, list[i]);
            }
        }

        public void SetEnumList<T>([NotNull] string key, [NotNull] List<T> list) where T : struct
        {
            // Cast<int> unboxes each element, which succeeds only for enums whose underlying type
            // is int; other types throw InvalidCastException.
            SetIntList(key, list.Cast<int>().ToList());
        }

        public void SetStringStringDictionary([NotNull] string key, [NotNull] Dictionary<string, string> dictionary)
        {
            // Keys and Values enumerate in matching order, so index i in both lists forms one
            // pair.
            SetStringList(key + "_K", dictionary.Keys.ToList());
            SetStringList(key + "_V", dictionary.Values.ToList());
        }

        public void SetEnumEnumDictionary<T1, T2>([NotNull] string key, [NotNull] Dictionary<T1, T2> dictionary) where T1 : struct where T2 : struct
        {
            SetIntList(key + "_K", dictionary.Keys.Cast<int>().ToList());
            SetIntList(key + "_V", dictionary.Values.Cast<int>().ToList());
        }
        #endregion

        #region Get data
        [Pure]
        public int GetInt([NotNull] string key)
        {
            return ints[key];
        }

        [Pure]
        public long GetLong([NotNull] string key)
        {
            return longs[key];
        }

        [Pure]
        public bool GetBool([NotNull] string key)
        {
            return bools[key];
        }

        [Pure]
        [NotNull]
        public string GetString([NotNull] string key)
        {
            return strings[key];
        }

        [Pure]
        public T GetEnum<T>([NotNull] string key) where T : struct
        {
            // Boxes the int and unboxes it as T, which works for int-backed enums.
            return (T) (object) GetInt(key);
        }

        [Pure]
        [NotNull]
        public List<int> GetIntList([NotNull] string key)
        {
            // A missing count key throws, so a list that was never stored fails here instead of
            // coming back empty.
            var count = GetInt(key + "_C");
            var list = new List<int>(count);
            for (var i = 0; i < count; i++) {
                list.Add(GetInt(key + "_" + i));
            }
            return list;
        }

        [Pure]
        [NotNull, ItemNotNull]
        public List<string> GetStringList([NotNull] string key)
        {
            var count = GetInt(key + "_C");
            var list = new List<string>(count);
            for (var i = 0; i < count; i++) {
                list.Add(GetString(key + "_" + i));
            }
            return list;
        }

        [Pure]
        [NotNull]
        public List<T> GetEnumList<T>([NotNull] string key) where T : struct
        {
            return GetIntList(key).Cast<T>().ToList();
        }

        [Pure]
        [NotNull]
        public Dictionary<string, string> GetStringStringDictionary([NotNull] string key)
        {
            var keys = GetStringList(key + "_K");
            var values = GetStringList(key + "_V");
            // Pairs key i with value i. A shorter value list makes the indexing throw, and
            // repeated keys make ToDictionary throw.
            return keys.Select((k, i) => new {k, v = values[i]}).ToDictionary(pair => pair.k, pair => pair.v);
        }

        [Pure]
        [NotNull]
        public Dictionary<T1, T2> GetEnumEnumDictionary<T1, T2>([NotNull] string key) where T1 : struct where T2 : struct
        {
            var keys = GetIntList(key + "_K").Cast<T1>().ToList();
            var values = GetIntList(key + "_V").Cast<T2>().ToList();
            return keys.Select((k, i) => new {k, v = values[i]}).ToDictionary(pair => pair.k, pair => pair.v);
        }
        #endregion
    }
}
