/*
 * Repository that reads straight from its ObjectSet, because its entity type and base type are the
 * same.
 */
using System.Data.Objects;
using System.Linq.Expressions;

using Enterprise.Framework.DomainModel.Specifications;
using Enterprise.Framework.DomainModel.Resource;

namespace Enterprise.Framework.DomainModel.Repositories
{
    internal class ViewRepository<TEntity> : EFRepository<TEntity, TEntity>, IViewRepository<TEntity> where TEntity : class
    {
        public ViewRepository(ObjectSet<TEntity> entities) : base(entities) { }

        public ObjectQuery<TEntity> Objects
        {
            get
            {
                // Returns the ObjectSet itself, which is an ObjectQuery<TEntity>, so no OfType
                // narrowing applies.
                return this.Entities;
            }
        }
    }
}
