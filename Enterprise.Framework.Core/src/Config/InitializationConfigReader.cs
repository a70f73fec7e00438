/*
 * Reads the Enterprise.Initialization configuration section into a list of TypeInfo entries and
 * caches that list for the process. The configuration system calls Create with the section's XML,
 * and each Initialization child element yields one TypeInfo, in document order, from its ImplClass
 * and Assembly attributes. InitSettings fetches the section once through
 * ConfigurationSettings.GetConfig and substitutes an empty list when the section is absent, so
 * callers get a list, not null.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

using Enterprise.Framework.Core.Common;

namespace Enterprise.Framework.Core.Config
{
    /// <summary>
    /// 系统初始化配置项
    /// </summary>
    internal class InitializationConfigReader : IConfigurationSectionHandler
    {
        #region -- ConfigurationSectionHandler Members --

        internal static string SectionName = "Enterprise.Initialization";

        public object Create(object parent, object configContext, XmlNode section)
        {
            lock (typeof(InitializationConfigReader))
            {
                TypeInfo info;
                IList<TypeInfo> initList = new List<TypeInfo>();
                foreach (XmlNode node in section.ChildNodes)
                {
                    // Comments, whitespace and child elements with any other name are skipped.
                    if (node.NodeType == XmlNodeType.Element && node.Name == "Initialization")
                    {
                        info = new TypeInfo();
                        // A missing ImplClass or Assembly attribute makes the indexer return null,
                        // so reading .Value throws NullReferenceException and the section fails to
                        // load.
                        info.TypeName = node.Attributes["ImplClass"].Value.Trim();
                        info.AssemblyName = node.Attributes["Assembly"].Value.Trim();

                        initList.Add(info);
                    }
                }

                return initList;
            }
        }

        #endregion

        private static IList<TypeInfo> _InitSettings;
        /// <summary>
        /// 初始化配置项（按配置文件中的顺序）
        /// </summary>
        public static IList<TypeInfo> InitSettings
        {
            get
            {
                if (_InitSettings == null)
                {
                    _InitSettings = ConfigurationSettings.GetConfig(SectionName) as IList<TypeInfo>;

                    // 当配置文件中没有对 <Enterprise.Initialization /> 进行定义时
                    if (_InitSettings == null)
                        _InitSettings = new List<TypeInfo>();
                }

                return _InitSettings;
            }
        }
    }
}
