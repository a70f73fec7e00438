/*
 * Declares the specification contract: a condition over an entity that can be read as an
 * expression tree for query providers or tested directly against one object, and combined with
 * others through And, Or, AndNot and Not. A composite specification exposes the two specifications
 * it was built from as Left and Right.
 */
using System;
using System.Linq.Expressions;

namespace Enterprise.Framework.DomainModel.Specifications
{
    /// <summary>
    /// 规约接口
    /// </summary>
    public interface ISpecification<TEntity> where TEntity : class
    {
        /// <summary>
        /// 取得规约的表达式
        /// </summary>
        Expression<Func<TEntity, bool>> GetExpression();

        /// <summary>
        /// 对象是否满足规约
        /// </summary>
        bool IsSatisfiedBy(TEntity entity);

        ISpecification<TEntity> And(ISpecification<TEntity> other);

        ISpecification<TEntity> Or(ISpecification<TEntity> other);

        ISpecification<TEntity> AndNot(ISpecification<TEntity> other);

        ISpecification<TEntity> Not();
    }

    /// <summary>
    /// 组合规约接口
    /// </summary>
    public interface ICompositeSpecification<TEntity> : ISpecification<TEntity> where TEntity : class
    {
        ISpecification<TEntity> Left { get; }

        ISpecification<TEntity> Right { get; }
    }
}
