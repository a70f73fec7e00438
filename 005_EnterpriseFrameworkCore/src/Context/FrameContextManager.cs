namespace Enterprise.Framework.Core.Context
{
    /// <summary>
    /// 框架上下文管理
    /// </summary>
    public static class FrameContextManager
    {
        /// <summary>
        /// 取得当前框架上下文
        /// </summary>
        public static IContext GetFrameContext()
        {
            return DefaultContext.Current;
        }
    }
}
