/*
 * Keeps one DefaultContext per managed thread in a static dictionary keyed by the thread id
 * string. Current creates and caches a thread's instance on its first call. Each instance holds
 * its own key/object store.
 */
using System.Collections.Generic;

namespace Enterprise.Framework.Core.Context
{
    internal class DefaultContext : IContext
    {
        private static IDictionary<string, DefaultContext> _ContextObjects = new Dictionary<string, DefaultContext>();
        private IDictionary<string, object> _Dic;

        /// <summary>
        /// Private, so instances come only from Current.
        /// </summary>
        private DefaultContext()
        {
            _Dic = new Dictionary<string, object>();
        }

        public static DefaultContext Current
        {
            get
            {
                // A thread with ManagedThreadId 7 uses the key "7" and gets the same instance on
                // every later call.
                string key = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString();

                // The lookup runs inside the lock, so it never reads while another thread adds.
                lock (_ContextObjects)
                {
                    if (_ContextObjects.ContainsKey(key))
                        return _ContextObjects[key];

                    DefaultContext context = new DefaultContext();
                    // 将实例存入缓存
                    _ContextObjects.Add(key, context);

                    return context;
                }
            }
        }

        #region IContext 成员

        public bool Contains(string key)
        {
            return _Dic.ContainsKey(key);
        }

        public object GetItem(string key)
        {
            // A missing key and a stored null both give null; only Contains tells them apart.
            if (_Dic.ContainsKey(key))
                return _Dic[key];
            else
                return null;
        }

        public void PutItem(string key, object obj)
        {
            lock (_Dic)
            {
                // The existing key is removed first, because Add would throw on a duplicate; this
                // makes PutItem overwrite.
                if (_Dic.ContainsKey(key))
                    _Dic.Remove(key);

                _Dic.Add(key, obj);
            }
        }

        public void Remove(string key)
        {
            lock (_Dic)
            {
                // A key that is not present is ignored rather than treated as an error.
                if (_Dic.ContainsKey(key))
                    _Dic.Remove(key);
            }
        }

        #endregion
    }
}
