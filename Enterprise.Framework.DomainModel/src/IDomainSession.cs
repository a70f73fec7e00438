using System;
using Enterprise.Framework.DomainModel.Repositories;

namespace Enterprise.Framework.DomainModel
{
    /// <summary>
    /// 会话接口
    /// </summary>
    public interface IDomainSession : IDisposable
    {
        /// <summary>
        /// 创建一个核心仓储接口
        /// </summary>
        IEntityRepository<TEntity> CreateEntityRepository<TEntity>() where TEntity : class, IEntity;


        /// <summary>
        /// 创建一个核心仓储接口
        /// </summary>
        IEntityRepository<TEntity> CreateEntityRepository<TEntity, TBaseEntity>() 
            where TEntity : class, TBaseEntity, IEntity
            where TBaseEntity : class;

        
        /// <summary>
        /// 创建视图只读仓储接口
        /// </summary>
        IViewRepository<TEntity> CreateViewRepository<TEntity>() where TEntity : class;

        /// <summary>
        /// 保存改动
        /// </summary>
        void SaveChanges();
    }
}
