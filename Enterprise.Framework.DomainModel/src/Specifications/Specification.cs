/*
 * Base class for query predicates held as expression trees, so the same rule can filter a database
 * query or test a single object in memory. Combining specifications creates new objects and leaves
 * the operands unchanged.
 */
using System;
using System.Linq.Expressions;

namespace Enterprise.Framework.DomainModel.Specifications
{
    public abstract class Specification<TEntity> : ISpecification<TEntity> where TEntity : class
    {
        public abstract Expression<Func<TEntity, bool>> GetExpression();

        public static ISpecification<TEntity> Create(Expression<Func<TEntity, bool>> expression)
        {
            // Wraps a ready-made lambda in a specification.
            return new ExpressionSpecification<TEntity>(expression);
        }

        public virtual bool IsSatisfiedBy(TEntity entity)
        {
            var expression = GetExpression();
            // Compiles a new delegate from the expression on every call.
            return expression.Compile()(entity);
        }

        public virtual ISpecification<TEntity> And(ISpecification<TEntity> other)
        {
            // A null operand makes this specification the result instead of failing.
            if (other == null) return this;
            return new AndSpecification<TEntity>(this, other);
        }

        public virtual ISpecification<TEntity> Or(ISpecification<TEntity> other)
        {
            if (other == null) return this;
            return new OrSpecification<TEntity>(this, other);
        }

        public virtual ISpecification<TEntity> AndNot(ISpecification<TEntity> other)
        {
            if (other == null) return this;
            return new AndNotSpecification<TEntity>(this, other);
        }

        public virtual ISpecification<TEntity> Not()
        {
            return new NotSpecification<TEntity>(this);
        }
    }
}
