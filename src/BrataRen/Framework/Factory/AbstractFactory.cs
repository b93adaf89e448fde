/*
 * Generic keyed store behind the IFactory interface, backed by a KeyValueContainer created in
 * Init. Until Init runs, Add and Remove are ignored, Get returns the default value and Contains
 * returns false. Calling Init again replaces the container and drops earlier entries.
 */
using BrataRen.Framework.Common;

namespace BrataRen.Framework.Factory
{
    public abstract class AbstractFactory<K, V> : IFactory
    {
        private KeyValueContainer<K, V> factoryDataMap;
        protected bool initialized;
        private bool storeAsSingleton;
        protected bool instanceFactory;

        /// <summary>
        /// Source of initial entries for subclasses; SingletonFactory reads it during its Init.
        /// </summary>
        protected IFactoryInitalizer<V> initializer;

        protected AbstractFactory()
        {
        }

        public virtual bool Init(bool i_storeAsSingleton = false)
        {
            factoryDataMap = new KeyValueContainer<K, V>();
            initialized = true;
            this.storeAsSingleton = i_storeAsSingleton;
            return initialized;
        }

        public void Add(K i_objectKey, V i_objectValue)
        {
            if (initialized)
            {
                // With singleton storage, the first value added for a key is kept and later Adds
                // for it are ignored.
                if (!storeAsSingleton)
                {
                    factoryDataMap.Put(i_objectKey, i_objectValue);
                }
                else
                {
                    if (!factoryDataMap.Contains(i_objectKey))
                    {
                        factoryDataMap.Put(i_objectKey, i_objectValue);
                    }
                }
            }
        }

        public bool IsInitialized()
        {
            return initialized;
        }

        public V Get(K i_objectKey)
        {
            return initialized ? factoryDataMap.Get(i_objectKey) : default(V);
        }

        public void Remove(K i_objectKey)
        {
            if (initialized)
            {
                factoryDataMap.Remove(i_objectKey);
            }
        }

        public bool Contains(K i_objectKey)
        {
            // The null check comes before the container lookup, so a null key reports false.
            return initialized && i_objectKey != null && factoryDataMap.Contains(i_objectKey);
        }

        public bool Destroy()
        {
            return true;
        }

        public int Count()
        {
            return factoryDataMap.Count();
        }
    }
}
