/*
 * Creates an instance of each TypeInfo in InitializationConfigReader.InitSettings, in enumeration
 * order, with no constructor arguments. It calls Init only on instances implementing
 * IInitialization and discards the others.
 */
using Enterprise.Framework.Core.Utility;
using Enterprise.Framework.Core.Config;

namespace Enterprise.Framework.Core.Initialization
{
    /// <summary>
    /// 初始化辅助类
    /// </summary>
    public static class InitializationHelper
    {
        /// <summary>
        /// 系统初始化
        /// </summary>
        public static void InitSystem()
        {
            foreach (Enterprise.Framework.Core.Common.TypeInfo typeInfo in InitializationConfigReader.InitSettings)
            {
                object instance = InstanceCreator.CreateObjectInstance(typeInfo, new object[0]);
                if (instance is IInitialization)
                {
                    (instance as IInitialization).Init();
                }
            }
        }
    }
}
