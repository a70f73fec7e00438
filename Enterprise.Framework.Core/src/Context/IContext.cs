namespace Enterprise.Framework.Core.Context
{
    /// <summary>
    /// 上下文接口
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// 上下文存储结构中是否存在指定的 Key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        bool Contains(string key);

        /// <summary>
        /// 取得上下文存储结构中指定 Key 的值(当指定的 Key 不存在时返回 null)
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        object GetItem(string key);

        /// <summary>
        /// 将数据存储到上下文结构
        /// </summary>
        /// <param name="key">可用于获取数据的键</param>
        /// <param name="value">数据</param>
        void PutItem(string key, object value);

        /// <summary>
        /// 将上下文结构中指定 Key 的数据删除
        /// </summary>
        /// <param name="key"></param>
        void Remove(string key);
    }
}
