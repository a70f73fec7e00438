/*
 * Reads the Memcached socket pool settings from the "Enterprise.DistributedCache" configuration
 * section. Create hands the section back as a raw XmlNode, and InitMemcachedPool walks its
 * children to apply them. Server elements are collected into a list that is passed to the pool at
 * the end. Pool elements copy any attributes they carry onto the pool. The pool must still be
 * initialized by the caller afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Xml;

namespace Enterprise.Framework.Cache.Config
{
    class DistributedCacheConfigReader : IConfigurationSectionHandler
    {
        internal static string SectionName = "Enterprise.DistributedCache";

        #region IConfigurationSectionHandler 成员

        /// <summary>
        /// Returns the section node unchanged, so GetConfig yields the raw XML and the parsing
        /// happens in InitMemcachedPool.
        /// </summary>
        public object Create(object parent, object configContext, System.Xml.XmlNode section)
        {
            lock (typeof(DistributedCacheConfigReader))
            {
                return section;
            }
        }

        internal static void InitMemcachedPool(Memcached.ClientLibrary.SockIOPool pool)
        {
            // The section must be registered with this handler so that GetConfig returns the node
            // from Create.
            XmlNode sections = System.Configuration.ConfigurationSettings.GetConfig(SectionName) as XmlNode;
            List<string> serverList = new List<string>();
            // Non-element children such as comments and whitespace are skipped, and so are
            // elements with other names.
            foreach (XmlNode node in sections.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == "Server")
                {
                    // Value is required; each Server element adds one trimmed entry, in document
                    // order.
                    string value = node.Attributes["Value"].Value.Trim();
                    serverList.Add(value);
                }
                else if (node.NodeType == XmlNodeType.Element && node.Name == "Pool")
                {
                    // Every attribute is optional and a missing one leaves the pool's default.
                    // With several Pool elements, later ones override earlier values. Bad text
                    // makes int.Parse or bool.Parse throw.
                    if (node.Attributes["InitConnections"] != null)
                        pool.InitConnections = int.Parse(node.Attributes["InitConnections"].Value.Trim());
                    if (node.Attributes["MinConnections"] != null)
                        pool.MinConnections = int.Parse(node.Attributes["MinConnections"].Value.Trim());
                    if (node.Attributes["MaxConnections"] != null)
                        pool.MaxConnections = int.Parse(node.Attributes["MaxConnections"].Value.Trim());
                    if (node.Attributes["SocketConnectTimeout"] != null)
                        pool.SocketConnectTimeout = int.Parse(node.Attributes["SocketConnectTimeout"].Value.Trim());
                    if (node.Attributes["SocketTimeout"] != null)
                        pool.SocketTimeout = int.Parse(node.Attributes["SocketTimeout"].Value.Trim());
                    if (node.Attributes["MaintenanceSleep"] != null)
                        pool.MaintenanceSleep = int.Parse(node.Attributes["MaintenanceSleep"].Value.Trim());
                    if (node.Attributes["Failover"] != null)
                        pool.Failover = bool.Parse(node.Attributes["Failover"].Value.Trim());
                    if (node.Attributes["Nagle"] != null)
                        pool.Nagle = bool.Parse(node.Attributes["Nagle"].Value.Trim());
                }
            }
            // Called once after the loop; with no Server elements the pool receives an empty
            // array.
            pool.SetServers(serverList.ToArray());

        }

        #endregion
    }
}
