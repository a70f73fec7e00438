/*
 * Creates an object from a TypeInfo by loading the type through its assembly-qualified name and
 * calling the constructor that matches args.
 */
using System;
using Enterprise.Framework.Core.Common;
using Enterprise.Framework.Core.Exceptions;

namespace Enterprise.Framework.Core.Utility
{
    /// <summary>
    /// 实例创建辅助类
    /// </summary>
    public static class InstanceCreator
    {
        /// <summary>
        /// 根据类型信息创建实例
        /// </summary>
        /// <param name="typeInfo">类型信息</param>
        /// <param name="args">构造函数参数</param>
        public static object CreateObjectInstance(TypeInfo typeInfo, object[] args)
        {
            // Type.GetType gives null when the type cannot be found, which becomes a
            // FrameException naming both parts; a null args selects the parameterless constructor.
            Type type = Type.GetType(typeInfo.TypeName + ", " + typeInfo.AssemblyName);
            if (type == null)
                throw new FrameException(string.Format("无法加载类型：{0}, {1}", typeInfo.TypeName, typeInfo.AssemblyName));

            return Activator.CreateInstance(type, args);
        }
    }
}
