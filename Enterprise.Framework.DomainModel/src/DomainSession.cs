/*
 * Provides a unit of work over one Entity Framework ObjectContext, from which repositories are
 * created. CurrentSession keeps one session per context type in the frame context and builds it on
 * first use. CreateNewSession returns a separate session that the caller must dispose.
 * Repositories find their ObjectSet by reflecting over the context's public properties. All
 * repositories from one session share its context, so a single SaveChanges writes their pending
 * changes together.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Linq;
using Enterprise.Framework.Core.Context;
using Enterprise.Framework.Core.Exceptions;
using Enterprise.Framework.DomainModel.Resource;

namespace Enterprise.Framework.DomainModel
{
    /// <summary>
    /// TChildSession is the concrete subclass itself, which lets the static members build instances
    /// of it.
    /// </summary>
    public abstract class DomainSession<TObjectContext, TChildSession> : IDomainSession
        where TObjectContext : ObjectContext, new()
        where TChildSession : DomainSession<TObjectContext, TChildSession>, new()
    {
        public DomainSession()
        {
            ObjectContext = new TObjectContext();
        }

        protected TObjectContext ObjectContext { get; set; }

        public static IDomainSession CurrentSession
        {
            get
            {
                // The key includes the context type's full name, so sessions over different
                // context types get separate slots.
                var key = DomainModelResource.Framework_Context_DomainSessionKey_Prefix + typeof(TObjectContext).FullName;
                var context = FrameContextManager.GetFrameContext();
                if (context.Contains(key))
                {
                    return context.GetItem(key) as IDomainSession;
                }
                else
                {
                    IDomainSession session = new TChildSession();
                    context.PutItem(key, session);
                    return session;
                }
            }
        }
        /// <summary>
        /// This session is not stored in the frame context, so it is independent of CurrentSession
        /// and the caller owns its disposal.
        /// </summary>
        public static IDomainSession CreateNewSession()
        {
            return new TChildSession();
        }

        public virtual Repositories.IEntityRepository<TEntity> CreateEntityRepository<TEntity>() where TEntity : class, IEntity
        {
            var entities = this.GetObjectSetValue<TEntity>();
            return new Repositories.EntityRepository<TEntity, TEntity>(entities);
        }

        public virtual Repositories.IEntityRepository<TEntity> CreateEntityRepository<TEntity, TBaseEntity>()
            where TEntity : class, TBaseEntity, IEntity
            where TBaseEntity : class
        {
            // The set is looked up by the base type, because the entities of an inheritance
            // hierarchy live in the base type's set. The repository then narrows its reads to
            // TEntity.
            var entities = this.GetObjectSetValue<TBaseEntity>();
            return new Repositories.EntityRepository<TEntity, TBaseEntity>(entities);
        }

        public virtual Repositories.IViewRepository<TEntity> CreateViewRepository<TEntity>() where TEntity : class
        {
            var entities = this.GetObjectSetValue<TEntity>();
            return new Repositories.ViewRepository<TEntity>(entities);
        }

        /// <summary>
        /// Commits the pending changes of every repository created from this session, because they
        /// all share its context.
        /// </summary>
        public void SaveChanges()
        {
            this.ObjectContext.SaveChanges();
        }
        public void Dispose()
        {
            // Also removes the shared key when it holds this session, so the next CurrentSession
            // call builds a new session instead of returning a disposed one.
            this.ObjectContext.Dispose();
            var key = DomainModelResource.Framework_Context_DomainSessionKey_Prefix + typeof(TObjectContext).FullName;
            var context = FrameContextManager.GetFrameContext();
            if (context.GetItem(key) == this)
                context.Remove(key);
        }

        /// <summary>
        /// Returns the first public instance property whose type is exactly
        /// ObjectSet&lt;TEntity&gt;. A property typed for a base or derived entity does not match.
        /// When nothing matches, a FrameException names both the context type and the entity type.
        /// </summary>
        private ObjectSet<TEntity> GetObjectSetValue<TEntity>() where TEntity : class
        {
            var objectSetType = typeof(ObjectSet<TEntity>);
            var objectContextType = this.ObjectContext.GetType();
            var properties = objectContextType.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            foreach (var property in properties)
            {
                if (property.PropertyType == objectSetType)
                    return property.GetValue(this.ObjectContext, null) as ObjectSet<TEntity>;
            }
            string errMsg = string.Format(DomainModelResource.DomainSession_ObjectSet_NotFound, objectContextType.FullName, typeof(TEntity).FullName);
            throw new FrameException(errMsg);
        }
    }
}
