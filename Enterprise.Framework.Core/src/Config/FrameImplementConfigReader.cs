/*
 * Reads the "Enterprise.Implement" configuration section into a dictionary. Each Interface
 * element's Name maps to a TypeInfo holding its trimmed ImplClass and Assembly values.
 * ImplementClass loads the section on first access through ConfigurationSettings.GetConfig and
 * caches the result in a static field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

using Enterprise.Framework.Core.Common;

namespace Enterprise.Framework.Core.Config
{
    /// <summary>
    /// 框架实现类配置项
    /// </summary>
    internal class FrameImplementConfigReader : IConfigurationSectionHandler
    {
        #region -- ConfigurationSectionHandler Members --

        internal static string SectionName = "Enterprise.Implement";

        public object Create(object parent, object configContext, XmlNode section)
        {
            lock (typeof(FrameImplementConfigReader))
            {
                string name;
                TypeInfo info;
                IDictionary<string, TypeInfo> classDic = new Dictionary<string, TypeInfo>();
                foreach (XmlNode node in section.ChildNodes)
                {
                    // Comments, whitespace and elements with any other name are skipped.
                    if (node.NodeType == XmlNodeType.Element && node.Name == "Interface")
                    {
                        // If the Name, ImplClass or Assembly attribute is missing, the indexer
                        // yields null and reading Value throws, so parsing of the whole section
                        // fails.
                        name = node.Attributes["Name"].Value.Trim();

                        info = new TypeInfo();
                        info.TypeName = node.Attributes["ImplClass"].Value.Trim();
                        info.AssemblyName = node.Attributes["Assembly"].Value.Trim();

                        // Add throws on a duplicate Name, so two Interface elements with the same
                        // Name make the section fail.
                        classDic.Add(name, info);
                    }
                }

                return classDic;
            }
        }

        #endregion

        private static IDictionary<string, TypeInfo> _ImplementClass;
        /// <summary>
        /// 实现类配置项
        /// </summary>
        public static IDictionary<string, TypeInfo> ImplementClass
        {
            get
            {
                if (_ImplementClass == null)
                {
                    // The as cast yields null when the section is absent or returns another type,
                    // and the check below then falls back to an empty dictionary.
                    _ImplementClass = ConfigurationSettings.GetConfig(SectionName) as IDictionary<string, TypeInfo>;

                    // 当配置文件中没有对 <Enterprise.Implement /> 进行定义时
                    if (_ImplementClass == null)
                        _ImplementClass = new Dictionary<string, TypeInfo>();
                }

                return _ImplementClass;
            }
        }
    }
}
