using System.Collections.Generic;

namespace BrataRen.Framework.Common
{
    /// <summary>
    /// A named map of values, as held by Context (one per context name) and the factories.
    /// </summary>
    public class KeyValueContainer<K, V>
    {
        private readonly Dictionary<K, V> map = new Dictionary<K, V>();

        public string Name { get; private set; }

        public KeyValueContainer() { }

        public KeyValueContainer(string i_name)
        {
            Name = i_name;
        }

        /// <summary>
        /// A key that is already held keeps its value unless i_updateIfExists is set.
        /// </summary>
        public void Put(K i_key, V i_value, bool i_updateIfExists = true)
        {
            if (!map.ContainsKey(i_key) || i_updateIfExists)
            {
                map[i_key] = i_value;
            }
        }

        public V Get(K i_key)
        {
            V value;
            return i_key != null && map.TryGetValue(i_key, out value) ? value : default(V);
        }

        public bool Contains(K i_key)
        {
            return i_key != null && map.ContainsKey(i_key);
        }

        public void Remove(K i_key)
        {
            if (i_key != null)
            {
                map.Remove(i_key);
            }
        }

        public int Count()
        {
            return map.Count;
        }
    }
}
