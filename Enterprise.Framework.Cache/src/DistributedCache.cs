/*
 * Provides two ICache back ends. DistributedCache stores objects in Memcached through one
 * MemcachedClient per instance. ContextCache stores them in whatever frame context
 * FrameContextManager returns at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Memcached.ClientLibrary;

namespace Enterprise.Framework.Cache
{
    class DistributedCache<TCacheObject> : ICache<TCacheObject>
         where TCacheObject : class
    {
        /// <summary>
        /// Runs once per closed TCacheObject type before first use. InitConfig's own flag keeps the
        /// shared pool from being set up more than once.
        /// </summary>
        static DistributedCache()
        {
            Enterprise.Framework.Cache.Initialization.MemcachedInitialization.InitConfig();
        }

        public DistributedCache()
        {
            MemcachedClient = new MemcachedClient();
            MemcachedClient.EnableCompression = false;
        }

        protected MemcachedClient MemcachedClient { get; private set; }

        #region ICache Members

        public void Insert(string key, TCacheObject value)
        {
            // Locking the client serialises Insert and Remove on this instance only; Get and
            // KeyExists do not take the lock.
            lock (MemcachedClient)
            {
                // An existing entry is deleted before Set stores the new value.
                if (MemcachedClient.KeyExists(key))
                {
                    MemcachedClient.Delete(key);
                }
                MemcachedClient.Set(key, value);
            }
        }

        public TCacheObject Get(string key)
        {
            // A missing key yields null. A stored object of another type makes the cast throw.
            return (TCacheObject)MemcachedClient.Get(key);
        }

        public void Remove(string key)
        {
            lock (MemcachedClient)
            {
                if (MemcachedClient.KeyExists(key))
                {
                    MemcachedClient.Delete(key);
                }
            }
        }


        public Boolean KeyExists(string key)
        {
            return MemcachedClient.KeyExists(key);
        }
        #endregion
    }


    class ContextCache<TCacheObject> : ICache<TCacheObject>
        where TCacheObject : class
    {
        /// <summary>
        /// Looked up on every call, so each operation acts on the context that is current at that
        /// moment.
        /// </summary>
        private Enterprise.Framework.Core.Context.IContext GetFrameContext()
        {
            return Enterprise.Framework.Core.Context.FrameContextManager.GetFrameContext();
        }

        #region ICache Members

        public void Insert(string key, TCacheObject value)
        {
            GetFrameContext().PutItem(key, value);
        }

        public TCacheObject Get(string key)
        {
            // Using "as" turns both a missing item and an item of another type into null.
            return GetFrameContext().GetItem(key) as TCacheObject;
        }

        public void Remove(string key)
        {
            GetFrameContext().Remove(key);
        }

        public Boolean KeyExists(string key)
        {
            return GetFrameContext().Contains(key);
        }
        #endregion

    }
}
