using System;
using System.Linq.Expressions;

namespace Enterprise.Framework.DomainModel.Specifications
{
    /// <summary>
    /// Wraps a ready-made lambda as a rule; the same expression instance is returned on every call
    /// and is not copied.
    /// </summary>
    internal class ExpressionSpecification<TEntity> : Specification<TEntity> where TEntity : class
    {
        /// <summary>
        /// Initializes a new instance of the SpecificationExpression<TEntity> class
        /// </summary>
        /// <param name="expression">The expression to specify Entities by.</param>
        public ExpressionSpecification(Expression<Func<TEntity, bool>> expression)
        {
            _Expression = expression;
        }

        private Expression<Func<TEntity, bool>> _Expression;

        public override Expression<Func<TEntity, bool>> GetExpression()
        {
            return _Expression;
        }
    }
}
