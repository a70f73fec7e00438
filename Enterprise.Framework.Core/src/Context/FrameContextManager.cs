/*
 * Hands out the framework's IContext: the class configured under IContext's full name in
 * FrameImplementConfigReader.ImplementClass, created once and kept, or DefaultContext.Current,
 * fetched anew on each call, when no such entry exists.
 */
using Enterprise.Framework.Core.Common;
using Enterprise.Framework.Core.Config;
using Enterprise.Framework.Core.Utility;

namespace Enterprise.Framework.Core.Context
{
    /// <summary>
    /// 框架上下文管理
    /// </summary>
    public static class FrameContextManager
    {
        private static volatile IContext _FrameContext;

        /// <summary>
        /// 取得当前框架上下文：Enterprise.Implement 中 IContext 配置的实现类（只创建一次），否则为默认上下文
        /// </summary>
        public static IContext GetFrameContext()
        {
            if (_FrameContext != null)
                return _FrameContext;
            TypeInfo typeInfo;
            if (!FrameImplementConfigReader.ImplementClass.TryGetValue(typeof(IContext).FullName, out typeInfo))
                return DefaultContext.Current;
            // Checked again inside the lock so that concurrent first callers create only one
            // instance; volatile lets the unlocked check above see the stored instance.
            lock (typeof(FrameContextManager))
            {
                if (_FrameContext == null)
                    _FrameContext = (IContext)InstanceCreator.CreateObjectInstance(typeInfo, null);
            }
            return _FrameContext;
        }
    }
}
