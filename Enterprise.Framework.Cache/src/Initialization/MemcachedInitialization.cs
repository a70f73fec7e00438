/*
 * Sets up the process-wide Memcached socket pool once: it is configured from the config section
 * and then initialized, all under a static lock.
 */
using Enterprise.Framework.Cache.Config;

namespace Enterprise.Framework.Cache.Initialization
{
    class MemcachedInitialization
    {
        private static bool IsInit = false;
        private static object LockObject = new object();

        public static void InitConfig()
        {
            lock (LockObject)
            {
                if (!IsInit)
                {
                    Memcached.ClientLibrary.SockIOPool pool = Memcached.ClientLibrary.SockIOPool.GetInstance();
                    DistributedCacheConfigReader.InitMemcachedPool(pool);
                    pool.Initialize();
                }
                // Set after the first call, so later calls skip pool setup entirely.
                IsInit = true;
            }
        }

        /// <summary>
        /// Shuts down the shared pool when an instance of this class is finalized.
        /// </summary>
        ~MemcachedInitialization()
        {
            Memcached.ClientLibrary.SockIOPool pool = Memcached.ClientLibrary.SockIOPool.GetInstance();
            pool.Shutdown();
        }
    }
}
