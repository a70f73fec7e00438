/*
 * Contract for applying a SearchCondition as a filter to a query over any entity class.
 */
using System.Linq;
using NBlock.Core.ORM;

namespace NBlock.Core
{
    /// <summary>
    /// 将查询条件转换为查询
    /// </summary>
    public interface ISearchConditionTranslator
    {
        IQueryable<TEntity> Where<TEntity>(IQueryable<TEntity> table, SearchCondition where) where TEntity : class;
    }
}
