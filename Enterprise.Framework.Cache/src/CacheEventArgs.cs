/*
 * Event data for a cache miss: the key that was not found and the object a handler supplies for
 * it.
 */
using System;

namespace Enterprise.Framework.Cache
{
    public class CacheEventArgs : EventArgs
    {
        public string Key { get; set; }

        public Object CacheObject { get; set; }
    }
}
