/*
 * Implements repository operations over an Entity Framework ObjectSet, for an entity type that may
 * be a subtype of the set's base type. Writes go through the ObjectSet and are saved only when the
 * owning context's SaveChanges runs. Reads go through QuerySet, which narrows the set to TEntity.
 * Query methods return deferred queries that run when enumerated. Count, Exists, Get and the
 * record count in paged queries hit the database at once. Ordering is given either as a typed key
 * expression or as a property name resolved at run time.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Linq;
using System.Linq.Expressions;

using Enterprise.Framework.DomainModel.Extensions;
using Enterprise.Framework.DomainModel.Specifications;
using Enterprise.Framework.DomainModel.Resource;

namespace Enterprise.Framework.DomainModel.Repositories
{
    internal abstract class EFRepository<TEntity, TBaseEntity>
        where TEntity : class, TBaseEntity
        where TBaseEntity : class
    {
        /// <summary>
        /// Stays null until QuerySet is first read, unless a derived repository supplies a prepared
        /// query, such as one with an Include path.
        /// </summary>
        private ObjectQuery<TEntity> _QuerySet;
        public EFRepository(ObjectSet<TBaseEntity> entities)
        {
            if (entities == null)
                throw new ArgumentNullException("entities");

            this.Entities = entities;
        }

        /// <summary>
        /// Lets a derived repository keep the same ObjectSet for writes while reading through a
        /// different query.
        /// </summary>
        protected EFRepository(ObjectSet<TBaseEntity> entities, ObjectQuery<TEntity> querySet)
            : this(entities)
        {
            this._QuerySet = querySet;
        }

        protected ObjectSet<TBaseEntity> Entities { get; set; }

        protected ObjectQuery<TEntity> QuerySet
        {
            get
            {
                if (this._QuerySet == null)
                    this._QuerySet = Entities.OfType<TEntity>();
                return this._QuerySet;
            }
        }
        #region IRepository<TEntity> 成员

        public virtual void Add(TEntity entity)
        {
            // Marks the entity Added, so the next SaveChanges on the context inserts it.
            Entities.AddObject(entity);
        }
        public virtual void Update(TEntity entity)
        {
            // An entity the context already tracks is saved by its change tracking.
            ObjectStateEntry entry;
            if (Entities.Context.ObjectStateManager.TryGetObjectStateEntry(entity, out entry))
                return;
            // A detached entity is attached and then marked Modified, so SaveChanges writes all of
            // its scalar properties, not only the changed ones.
            Entities.Attach(entity);
            Entities.Context.ObjectStateManager.ChangeObjectState(entity, System.Data.EntityState.Modified);
        }
        public virtual void Delete(TEntity entity)
        {
            // The row is removed when SaveChanges runs on the context.
            Entities.DeleteObject(entity);
        }

        public virtual IEnumerable<TEntity> GetAll()
        {
            // Returns the query itself, so each enumeration runs it against the database again.
            return QuerySet;
        }

        public virtual TEntity Get(ISpecification<TEntity> specification)
        {
            if (specification == null)
                throw new ArgumentNullException("specification");
            // Returns null when no row matches. With several matches, one of them is returned,
            // since no order is applied.
            return QuerySet.Where(specification.GetExpression()).FirstOrDefault<TEntity>();
        }

        public virtual IEnumerable<TEntity> Query(ISpecification<TEntity> specification)
        {
            if (specification == null)
                throw new ArgumentNullException("specification");
            return QuerySet.Where(specification.GetExpression());
        }

        /// <summary>
        /// A null specification means no filter. The typed key goes to Queryable.OrderBy, because
        /// ObjectQuery has no instance OrderBy that takes an expression.
        /// </summary>
        public virtual IEnumerable<TEntity> Query<TKey>(ISpecification<TEntity> specification, Expression<Func<TEntity, TKey>> orderKey, bool isAscending = true)
        {
            if (orderKey == null)
                throw new ArgumentNullException("orderKey");
            if (isAscending)
            {
                if (specification == null)
                    return QuerySet.OrderBy(orderKey);
                else
                    return QuerySet.Where(specification.GetExpression()).OrderBy(orderKey);
            }
            else
            {
                if (specification == null)
                    return QuerySet.OrderByDescending(orderKey);
                else
                    return QuerySet.Where(specification.GetExpression()).OrderByDescending(orderKey);
            }
        }

        public virtual IEnumerable<TEntity> Query(ISpecification<TEntity> specification, string orderKey, bool isAscending = true)
        {
            if (string.IsNullOrEmpty(orderKey))
                throw new ArgumentNullException("orderKey");
            if (isAscending)
            {
                if (specification == null)
                    return IQueryableExtension.OrderBy(QuerySet, orderKey);
                else
                    return QuerySet.Where(specification.GetExpression()).OrderBy(orderKey);
            }
            else
            {
                // ObjectQuery has no OrderByDescending instance method, so the extension method is
                // chosen here.
                if (specification == null)
                    return QuerySet.OrderByDescending(orderKey);
                else
                    return QuerySet.Where(specification.GetExpression()).OrderByDescending(orderKey);
            }
        }

        public virtual IEnumerable<TEntity> Query<TKey>(ISpecification<TEntity> specification, PagerCondition pager, Expression<Func<TEntity, TKey>> orderKey, bool isAscending = true)
        {
            #region 参数校验
            if (pager == null) throw new ArgumentNullException("pager");
            if (orderKey == null) throw new ArgumentNullException("orderKey");
            #endregion

            // The count uses the same filter as the page but ignores paging, so RecordCount is the
            // total across all pages. It runs at once, before the page query.
            if (pager.IsGetRecordCount)
            {
                if (specification == null)
                    pager.RecordCount = QuerySet.Count();
                else
                    pager.RecordCount = this.Count(specification);
            }
            // Page 3 at 10 rows per page skips 20 rows and takes rows 21 to 30. Ordering comes
            // before Skip because LINQ to Entities only supports Skip on sorted input.
            int skip = (pager.CurrentPage - 1) * pager.PageSize;
            if (isAscending)
            {
                if (specification == null)
                {
                    return QuerySet.OrderBy(orderKey).Skip(skip).Take(pager.PageSize);
                }
                else
                {
                    return QuerySet.Where(specification.GetExpression()).OrderBy(orderKey).Skip(skip).Take(pager.PageSize);
                }
            }
            else
            {
                if (specification == null)
                {
                    return QuerySet.OrderByDescending(orderKey).Skip(skip).Take(pager.PageSize);
                }
                else
                {
                    return QuerySet.Where(specification.GetExpression()).OrderByDescending(orderKey).Skip(skip).Take(pager.PageSize);
                }
            }
        }


        public virtual IEnumerable<TEntity> Query(ISpecification<TEntity> specification, PagerCondition pager, string orderKey, bool isAscending = true)
        {
            #region 参数校验
            if (pager == null) throw new ArgumentNullException("pager");
            if (string.IsNullOrEmpty(orderKey)) throw new ArgumentNullException("orderKey");
            #endregion
            if (pager.IsGetRecordCount)
            {
                if (specification == null)
                    pager.RecordCount = QuerySet.Count();
                else
                    pager.RecordCount = this.Count(specification);
            }
            int skip = (pager.CurrentPage - 1) * pager.PageSize;
            if (isAscending)
            {
                if (specification == null)
                {
                    // This is a static call for the same reason as in the unpaged overload:
                    // ObjectQuery<T>'s instance OrderBy would otherwise be picked.
                    return IQueryableExtension.OrderBy(QuerySet, orderKey).Skip(skip).Take(pager.PageSize);
                }
                else
                {
                    return QuerySet.Where(specification.GetExpression()).OrderBy(orderKey).Skip(skip).Take(pager.PageSize);
                }
            }
            else
            {
                if (specification == null)
                {
                    return QuerySet.OrderByDescending(orderKey).Skip(skip).Take(pager.PageSize);
                }
                else
                {
                    return QuerySet.Where(specification.GetExpression()).OrderByDescending(orderKey).Skip(skip).Take(pager.PageSize);
                }
            }
        }

        public virtual bool Exists(ISpecification<TEntity> specification)
        {
            if (specification == null)
                throw new ArgumentNullException("specification");
            // Answers Exists by taking a full count and comparing it with zero.
            return this.Count(specification) > 0;
        }
        public virtual int Count(ISpecification<TEntity> specification)
        {
            if (specification == null)
                throw new ArgumentNullException("specification");
            // Count with a predicate is translated into a single COUNT query.
            return QuerySet.Count(specification.GetExpression());
        }

        public virtual int ExecuteSQL(string sql, params object[] parameters)
        {
            if (string.IsNullOrWhiteSpace(sql))
                throw new ArgumentNullException("sql");
            // Runs the command straight against the store, outside change tracking, and returns
            // the number of affected rows. Empty or whitespace SQL is rejected first.
            return Entities.Context.ExecuteStoreCommand(sql, parameters);
        }
        #endregion
    }
}
