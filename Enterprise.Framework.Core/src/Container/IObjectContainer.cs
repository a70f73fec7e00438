namespace Enterprise.Framework.Core.Container
{
    /// <summary>
    /// 对象容器接口
    /// </summary>
    public interface IObjectContainer
    {
        /// <summary>
        /// 注册类型
        /// </summary>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo: class, TFrom;

        /// <summary>
        /// 注册类型
        /// </summary>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        /// <param name="name">指定名称</param>
        void RegisterType<TFrom, TTo>(string name) where TFrom : class where TTo : class, TFrom;

        /// <summary>
        /// 注册类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        void RegisterType<T>() where T : class;

        /// <summary>
        /// 注册类型
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="name">指定名称</param>
        void RegisterType<T>(string name) where T : class;

        /// <summary>
        /// 解析获取类型实例
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T Resolve<T>() where T : class;

        /// <summary>
        /// 解析获取类型实例
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="name">指定名称</param>
        /// <returns></returns>
        T Resolve<T>(string name) where T : class;
    }
}
