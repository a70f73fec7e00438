using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Enterprise.Framework.DomainModel.Specifications;
using System.Data.Objects;


namespace Enterprise.Framework.DomainModel.Repositories
{
    /// <summary>
    /// 核心仓储接口
    /// </summary>
    public interface IEntityRepository<TEntity>
        where TEntity : class, IEntity
    {
        /// <summary>
        /// 获取ObjectSet中的所有对象
        /// </summary>
        /// <value>The objects.</value>
        System.Data.Objects.ObjectQuery<TEntity> Objects { get; }

        /// <summary>
        /// 增加
        /// </summary>
        void Add(TEntity entity);


        /// <summary>
        /// 更新
        /// </summary>
        void Update(TEntity entity);


        /// <summary>
        /// 删除
        /// </summary>
        void Delete(TEntity entity);


        /// <summary>
        /// 获取所有数据
        /// </summary>
        IEnumerable<TEntity> GetAll();


        /// <summary>
        /// 根据某个指标获取，该指标是唯一的
        /// </summary>
        TEntity Get(ISpecification<TEntity> specification);



        /// <summary>
        /// 获取符合条件的数据
        /// </summary>
        IEnumerable<TEntity> Query(ISpecification<TEntity> specification);


        /// <summary>
        /// 获取表达式中所有符合条件的数据
        /// </summary>
        /// <param name="isAscending">默认升序</param>
        IEnumerable<TEntity> Query<TKey>(ISpecification<TEntity> specification, Expression<Func<TEntity, TKey>> orderKey, bool isAscending = true);
        /// <summary>
        /// Same as the typed overload, but the sort key is a property name given as a string.
        /// </summary>
        IEnumerable<TEntity> Query(ISpecification<TEntity> specification, string orderKey, bool isAscending = true);

        /// <summary>
        /// 判断某一条件的数据是否存在
        /// </summary>
        bool Exists(ISpecification<TEntity> specification);


        /// <summary>
        ///  取得符合条件的总条数
        /// </summary>
        int Count(ISpecification<TEntity> specification);


        /// <summary>
        /// 添加加载关联Table
        /// </summary>
        IEntityRepository<TEntity> Include(string path);

        /// <summary>
        /// Runs raw SQL on the store, outside specification filtering; returns the count reported
        /// by the command.
        /// </summary>
        int ExecuteSQL(string sql, params object[] parameters);
    }
}
