/*
 * Keeps cache entries in an in-process dictionary owned by the instance. Every operation locks
 * that dictionary, so Insert, Get, Remove and KeyExists are serialised per instance. Entries stay
 * until removed or replaced. Nothing expires them.
 */
using System;
using System.Collections.Generic;

namespace Enterprise.Framework.Cache
{
    class LocalCache<TCacheObject> : ICache<TCacheObject>
         where TCacheObject : class
    {
        /// <summary>
        /// Holds the entries and also serves as the lock object for every member.
        /// </summary>
        private IDictionary<String, TCacheObject> Dictionary = new Dictionary<String, TCacheObject>();

        #region ICache Members

        public void Insert(string key, TCacheObject value)
        {
            lock (Dictionary)
            {
                // Removing before Add makes Insert a replace, since Add throws on a duplicate key.
                if (Dictionary.ContainsKey(key))
                    Dictionary.Remove(key);
                Dictionary.Add(key, value);
            }
        }

        /// <summary>
        /// Reads under the same lock as Insert and Remove; a missing key returns null.
        /// </summary>
        public TCacheObject Get(string key)
        {
            lock (Dictionary)
            {
                if (Dictionary.ContainsKey(key))
                    return Dictionary[key];
                else
                    return default(TCacheObject);
            }
        }

        public void Remove(string key)
        {
            lock (Dictionary)
            {
                if (Dictionary.ContainsKey(key))
                    Dictionary.Remove(key);
            }
        }

        public Boolean KeyExists(string key)
        {
            lock (Dictionary)
            {
                return Dictionary.ContainsKey(key);
            }
        }

        #endregion
    }
}
