/*
 * Combines a Memcached tier and a frame-context tier. Writes and removals go to both tiers. Reads
 * try the context first and fall back to Memcached, copying any hit into the context.
 */
using System;
using Enterprise.Framework.Core.Context;

namespace Enterprise.Framework.Cache
{
    internal class DistributedContextCache<TCacheObject> : ICache<TCacheObject>
        where TCacheObject : class
    {
        public DistributedContextCache()
        {
            _DistributedCache = new DistributedCache<TCacheObject>();
            _ContextCache = new ContextCache<TCacheObject>();
        }

        protected DistributedCache<TCacheObject> _DistributedCache { get; private set; }

        protected ContextCache<TCacheObject> _ContextCache { get; private set; }

        #region ICache Members

        public void Insert(string key, TCacheObject value)
        {
            _DistributedCache.Insert(key, value);
            _ContextCache.Insert(key, value);
        }

        public TCacheObject Get(string key)
        {
            // On a context hit, the context copy is returned even if the Memcached entry has
            // changed since.
            var keyExists = _ContextCache.KeyExists(key);
            if (!keyExists)
            {
                var cacheValue = _DistributedCache.Get(key);
                // Nulls are not copied into the context, so a later Get for the same key asks
                // Memcached again.
                if (cacheValue != null)
                    _ContextCache.Insert(key, cacheValue);
                return cacheValue;
            }
            else
                return _ContextCache.Get(key);
        }

        public void Remove(string key)
        {
            _ContextCache.Remove(key);
            _DistributedCache.Remove(key);
        }

        public Boolean KeyExists(string key)
        {
            // Only the Memcached tier is consulted; a key held only in the context reports false.
            return _DistributedCache.KeyExists(key);
        }

        #endregion
    }
}
