/*
 * Exposes static cache operations for a subclass that picks a storage mode and a key prefix.
 * Because statics are per closed generic type, each TSubClass has its own backend and prefix. Both
 * are read lazily from a throwaway instance of the subclass on first use. Every public method
 * prepends the prefix before calling the ICache backend. Get can fill a miss through the
 * OnCacheObjectNotFound event.
 */
using System;

namespace Enterprise.Framework.Cache
{

    public enum CacheMode
    {
        Local,
        Distributed,
        Context,
        DistributedContext
    }

    /// <summary>
    /// TSubClass is the subclass itself, which lets the static members create it with new() and
    /// read its abstract properties.
    /// </summary>
    public abstract class ObjectCache<TCacheObject, TSubClass>
         where TCacheObject : class
         where TSubClass : ObjectCache<TCacheObject, TSubClass>, new()
    {

        protected abstract CacheMode CacheMode { get; }

        protected abstract string CacheKey_Prefix { get; }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        private static ICache<TCacheObject> _CurrentCache;
        private static ICache<TCacheObject> CurrentCache
        {
            get
            {
                if (_CurrentCache == null)
                {
                    // The instance exists only to read CacheMode. The switch maps each enum value
                    // to its ICache implementation.
                    TSubClass obj = new TSubClass();
                    switch (obj.CacheMode)
                    {
                        case CacheMode.Local:
                            _CurrentCache = new LocalCache<TCacheObject>();
                            break;
                        case CacheMode.Distributed:
                            _CurrentCache = new DistributedCache<TCacheObject>();
                            break;
                        case CacheMode.DistributedContext:
                            _CurrentCache = new DistributedContextCache<TCacheObject>();
                            break;
                        case CacheMode.Context:
                            _CurrentCache = new ContextCache<TCacheObject>();
                            break;
                    }
                }
                return _CurrentCache;
            }
        }

        private static string _CurrentCacheKey_Prefix;
        protected static string CurrentCacheKey_Prefix
        {
            get
            {
                // A null or whitespace prefix is not cached, so a new subclass instance is created
                // and read on every access.
                if (String.IsNullOrWhiteSpace(_CurrentCacheKey_Prefix))
                {
                    TSubClass obj = new TSubClass();
                    _CurrentCacheKey_Prefix = obj.CacheKey_Prefix;
                }
                return _CurrentCacheKey_Prefix;
            }
        }

        public static void Insert(string key, TCacheObject value)
        {
            // For example, the prefix "User_" with the key "42" stores the entry under "User_42".
            key = CurrentCacheKey_Prefix + key;
            CurrentCache.Insert(key, value);
        }

        public static TCacheObject Get(string key)
        {
            String currentKey = CurrentCacheKey_Prefix + key;
            var outValue = CurrentCache.Get(currentKey);
            // A miss only triggers the event when a handler is subscribed; otherwise null is
            // returned.
            if (outValue == null)
            {
                if (OnCacheObjectNotFound != null)
                {
                    // The handler receives the unprefixed key, and Insert adds the prefix again
                    // when storing.
                    var e = new CacheEventArgs() { Key = key };
                    OnCacheObjectNotFound(null, e);
                    if (e.CacheObject != null)
                        Insert(key, (TCacheObject)e.CacheObject);
                    // Returns the handler's object even when it is null, so a handler that
                    // supplies nothing still yields null.
                    return (TCacheObject)e.CacheObject;
                }
            }
            return outValue;
        }

        /// <summary>
        /// 说明：只从缓存中获取,不会通过委托获取,如果没有,则返回NULL
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static TCacheObject GetFromCache(string key)
        {
            String currentKey = CurrentCacheKey_Prefix + key;
            return CurrentCache.Get(currentKey);
        }

        public static void Remove(string key)
        {
            key = CurrentCacheKey_Prefix + key;
            CurrentCache.Remove(key);
        }

        public static Boolean KeyExists(string key)
        {
            key = CurrentCacheKey_Prefix + key;
            return CurrentCache.KeyExists(key);
        }

        /// <summary>
        /// Protected and static, so subclasses subscribe once and the handler serves every Get miss
        /// for that closed type.
        /// </summary>
        protected static event EventHandler<CacheEventArgs> OnCacheObjectNotFound;
    }

    /// <summary>
    /// The contract that every backend implements. Keys arrive here already prefixed, and Get
    /// returns null on a miss.
    /// </summary>
    interface ICache<TCacheObject>
        where TCacheObject : class
    {
        void Insert(string key, TCacheObject value);

        TCacheObject Get(string key);

        void Remove(string key);

        Boolean KeyExists(string key);

    }

}
