using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Enterprise.Framework.DomainModel.Specifications;
using System.Data.Objects;




namespace Enterprise.Framework.DomainModel.Repositories
{
    /// <summary>
    /// 数据视图仓储，只有读操作
    /// </summary>
    public interface IViewRepository<TEntity>
        where TEntity : class
    {
        /// <summary>
        /// Exposes the underlying query so callers can compose it further; views have no add,
        /// update or delete.
        /// </summary>
        System.Data.Objects.ObjectQuery<TEntity> Objects { get; }

        /// <summary>
        /// 获取所有数据
        /// </summary>
        IEnumerable<TEntity> GetAll();


        /// <summary>
        /// 根据某个指标获取，该指标是唯一的
        /// </summary>
        TEntity Get(ISpecification<TEntity> specification);


        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="specification">查询条件</param>
        /// <returns>数据结果</returns>
        IEnumerable<TEntity> Query(ISpecification<TEntity> specification);


        /// <summary>
        /// 查询数据，带排序
        /// </summary>
        /// <param name="specification">查询条件</param>
        /// <param name="orderKey">排序字段</param>
        /// <param name="isAscending">是否单调递增</param>
        /// <returns>数据结果</returns>
        IEnumerable<TEntity> Query<TKey>(ISpecification<TEntity> specification, Expression<Func<TEntity, TKey>> orderKey, bool isAscending = true);

        /// <summary>
        /// 查询数据，带排序
        /// </summary>
        /// <param name="specification">查询条件</param>
        /// <param name="orderKey">排序字段</param>
        /// <param name="isAscending">是否单调递增</param>
        /// <returns>数据结果</returns>
        IEnumerable<TEntity> Query(ISpecification<TEntity> specification, string orderKey, bool isAscending = true);

        /// <summary>
        /// 查询数据，带分页
        /// </summary>
        /// <param name="specification">查询条件</param>
        /// <param name="pager">分页</param>
        /// <returns>数据结果</returns>
        IEnumerable<TEntity> Query<TKey>(ISpecification<TEntity> specification, PagerCondition pager, Expression<Func<TEntity, TKey>> orderKey, bool isAscending = true);

        /// <summary>
        /// 查询数据，带分页
        /// </summary>
        /// <param name="specification">查询条件</param>
        /// <param name="pager">分页</param>
        /// <returns>数据结果</returns>
        IEnumerable<TEntity> Query(ISpecification<TEntity> specification, PagerCondition pager, string orderKey, bool isAscending = true);


        /// <summary>
        /// 判断某一条件的数据是否存在
        /// </summary>
        bool Exists(ISpecification<TEntity> specification);


        /// <summary>
        ///  取得符合条件的总条数
        /// </summary>
        int Count(ISpecification<TEntity> specification);  
    }
}
