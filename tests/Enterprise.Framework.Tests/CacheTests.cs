/*
 * Tests the generic object cache in its four modes, through small subclasses over CachedUser that
 * differ only in CacheMode. Each subclass's static constructor adds a loader for cache misses that
 * counts its calls and supplies a user for every key except "none". The shared InsertGetRemove
 * routine checks insert, replace, remove and the miss path. The mode tests then look behind the
 * cache, into the frame context or a separate MemcachedClient, using the prefix the cache reports
 * as current.
 */
using System;
using Enterprise.Framework.Cache;
using Enterprise.Framework.Core.Context;
using Memcached.ClientLibrary;
using Xunit;

namespace Enterprise.Framework.Tests
{
    [Serializable]
    public class CachedUser
    {
        public string Name { get; set; }
    }

    public abstract class UserCache<TSubClass> : ObjectCache<CachedUser, TSubClass>
        where TSubClass : UserCache<TSubClass>, new()
    {
        /// <summary>
        /// A static field of a generic class exists once per closed type, so each cache subclass
        /// counts its own loader calls and the counts never mix.
        /// </summary>
        public static int Asked;

        static UserCache()
        {
            // The application's loader: "none" is not found anywhere.
            OnCacheObjectNotFound += (sender, e) =>
            {
                Asked++;
                // For "none" CacheObject stays unset, so Get returns null and, as the routine
                // below expects, nothing is stored.
                if (e.Key != "none")
                    e.CacheObject = new CachedUser { Name = "loaded " + e.Key };
            };
        }

        /// <summary>
        /// Every read builds a new value, such as "LocalUserCache_" plus 32 hex digits plus "_", so
        /// the tests never rebuild a key from this property and read the prefix in use from Prefix
        /// instead.
        /// </summary>
        protected override string CacheKey_Prefix { get { return typeof(TSubClass).Name + "_" + Guid.NewGuid().ToString("N") + "_"; } }

        public static string Prefix { get { return CurrentCacheKey_Prefix; } }
    }

    public class LocalUserCache : UserCache<LocalUserCache> { protected override CacheMode CacheMode { get { return CacheMode.Local; } } }
    public class ContextUserCache : UserCache<ContextUserCache> { protected override CacheMode CacheMode { get { return CacheMode.Context; } } }
    public class DistributedUserCache : UserCache<DistributedUserCache> { protected override CacheMode CacheMode { get { return CacheMode.Distributed; } } }
    public class BothUserCache : UserCache<BothUserCache> { protected override CacheMode CacheMode { get { return CacheMode.DistributedContext; } } }

    public class CacheTests
    {
        /// <summary>
        /// Any cache type passes this routine only if its loader is called once per missing key and
        /// never by GetFromCache.
        /// </summary>
        static void InsertGetRemove<TCache>() where TCache : UserCache<TCache>, new()
        {
            UserCache<TCache>.Insert("a", new CachedUser { Name = "A" });
            Assert.True(UserCache<TCache>.KeyExists("a"));
            Assert.Equal("A", UserCache<TCache>.Get("a").Name);
            Assert.Equal("A", UserCache<TCache>.GetFromCache("a").Name);
            UserCache<TCache>.Insert("a", new CachedUser { Name = "A2" });
            Assert.Equal("A2", UserCache<TCache>.GetFromCache("a").Name);
            UserCache<TCache>.Remove("a");
            Assert.False(UserCache<TCache>.KeyExists("a"));
            Assert.Null(UserCache<TCache>.GetFromCache("a"));

            // A miss asks the handler once and caches its answer; GetFromCache never asks it.
            int asked = UserCache<TCache>.Asked;
            Assert.Null(UserCache<TCache>.GetFromCache("b"));
            Assert.Equal(asked, UserCache<TCache>.Asked);
            Assert.Equal("loaded b", UserCache<TCache>.Get("b").Name);
            Assert.Equal("loaded b", UserCache<TCache>.Get("b").Name);
            Assert.Equal(asked + 1, UserCache<TCache>.Asked);
            // A loader that supplies nothing gives null and leaves the key absent, so a later Get
            // asks again.
            Assert.Null(UserCache<TCache>.Get("none"));
            Assert.False(UserCache<TCache>.KeyExists("none"));
        }

        [Fact]
        public void LocalCache_inserts_gets_and_removes()
        {
            InsertGetRemove<LocalUserCache>();
        }

        [Fact]
        public void ContextCache_keeps_prefixed_items_in_the_frame_context()
        {
            InsertGetRemove<ContextUserCache>();
            ContextUserCache.Insert("c", new CachedUser { Name = "C" });
            // The context cache stores each item under the current prefix followed by the caller's
            // key.
            var item = FrameContextManager.GetFrameContext().GetItem(ContextUserCache.Prefix + "c") as CachedUser;
            Assert.Equal("C", item.Name);
        }

        [Fact]
        public void DistributedCache_stores_prefixed_values_on_the_memcached_server()
        {
            InsertGetRemove<DistributedUserCache>();
            DistributedUserCache.Insert("d", new CachedUser { Name = "D" });
            // A second client on the same server sees the value under the prefixed key, and a
            // value it writes is read back by the cache.
            var other = new MemcachedClient();
            Assert.Equal("D", ((CachedUser)other.Get(DistributedUserCache.Prefix + "d")).Name);
            other.Set(DistributedUserCache.Prefix + "e", new CachedUser { Name = "E" });
            Assert.Equal("E", DistributedUserCache.GetFromCache("e").Name);
        }

        [Fact]
        public void DistributedContextCache_reads_the_context_first_and_fills_it_from_memcached()
        {
            InsertGetRemove<BothUserCache>();
            var context = FrameContextManager.GetFrameContext();
            var other = new MemcachedClient();
            string key = BothUserCache.Prefix + "f";
            other.Set(key, new CachedUser { Name = "F" });
            Assert.False(context.Contains(key));
            Assert.Equal("F", BothUserCache.Get("f").Name);
            Assert.True(context.Contains(key));

            // With the memcached copy deleted, GetFromCache still answers from the context, yet
            // KeyExists gives false, so in this mode KeyExists is expected to look at the server
            // only.
            other.Delete(key);
            Assert.Equal("F", BothUserCache.GetFromCache("f").Name);
            Assert.False(BothUserCache.KeyExists("f"));
        }
    }
}
