/*
 * Repository for entity types. It adds eager-loading paths and direct access to the query the
 * repository reads through.
 */
using System.Data.Objects;
using System.Linq.Expressions;

using Enterprise.Framework.DomainModel.Extensions;
using Enterprise.Framework.DomainModel.Specifications;
using Enterprise.Framework.DomainModel.Resource;

namespace Enterprise.Framework.DomainModel.Repositories
{
    internal class EntityRepository<TEntity, TBaseEntity> : EFRepository<TEntity, TBaseEntity>, IEntityRepository<TEntity>
        where TEntity : class, TBaseEntity, IEntity
        where TBaseEntity : class
    {
        public EntityRepository(ObjectSet<TBaseEntity> entities) : base(entities) { }
        protected EntityRepository(ObjectSet<TBaseEntity> entities, ObjectQuery<TEntity> querySet) : base(entities, querySet) { }

        public virtual IEntityRepository<TEntity> Include(string path)
        {
            var query = this.QuerySet.Include(path);
            // Returns a new repository whose reads include the given path while sharing the same
            // ObjectSet for writes. This repository is left unchanged, so Include calls can be
            // chained, each adding a path.
            return new EntityRepository<TEntity, TBaseEntity>(this.Entities, query);
        }

        public ObjectQuery<TEntity> Objects
        {
            get
            {
                // Exposes the narrowed query, including any Include paths, not the raw ObjectSet.
                return this.QuerySet;
            }
        }
    }
}
