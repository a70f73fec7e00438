namespace Enterprise.Framework.Core.Initialization
{
    /// <summary>
    /// 初始化接口
    /// </summary>
    public interface IInitialization
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        void Init();
    }
}
