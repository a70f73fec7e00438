/*
 * Holds the DomainModel assembly's string.Format message templates and a key prefix as constants;
 * because they are const, their values are compiled into every place that uses them.
 */
namespace Enterprise.Framework.DomainModel.Resource
{
    /// <summary>
    /// 领域模型资源字符串
    /// </summary>
    internal static class DomainModelResource
    {
        /// <summary>
        /// {0}：类型全名，{1}：属性名
        /// </summary>
        internal const string IQueryableExtension_Property_NotFound = "类型 {0} 中不存在属性 {1}";

        internal const string Framework_Context_DomainSessionKey_Prefix = "Enterprise.Framework.DomainSession_";

        /// <summary>
        /// {0}：ObjectContext 类型全名，{1}：实体类型全名
        /// </summary>
        internal const string DomainSession_ObjectSet_NotFound = "{0} 中不存在 ObjectSet<{1}> 属性";
    }
}
