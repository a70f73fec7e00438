/*
 * Carries a type's full name and the name of its assembly as a plain serializable pair;
 * InstanceCreator joins the two as "TypeName, AssemblyName" to load the type.
 */
using System;

namespace Enterprise.Framework.Core.Common
{
    /// <summary>
    /// 类型信息（类名及所在程序集）
    /// </summary>
    [Serializable]
    public class TypeInfo
    {
        private string _TypeName;
        /// <summary>
        /// 类型全名
        /// </summary>
        public string TypeName
        {
            get { return _TypeName; }
            set { _TypeName = value; }
        }

        private string _AssemblyName;
        /// <summary>
        /// 程序集名称
        /// </summary>
        public string AssemblyName
        {
            get { return _AssemblyName; }
            set { _AssemblyName = value; }
        }
    }
}
