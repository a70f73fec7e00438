using System;
using System.Linq.Expressions;


namespace Enterprise.Framework.DomainModel.Specifications
{
    /// <summary>
    /// Negates the wrapped condition, keeping its own lambda parameter so the negated body still
    /// binds to it.
    /// </summary>
    class NotSpecification<TEntity> : Specification<TEntity>
        where TEntity : class
    {
        private ISpecification<TEntity> _Specification;

        public NotSpecification(ISpecification<TEntity> specification)
        {
            _Specification = specification;
        }

        public override Expression<Func<TEntity, bool>> GetExpression()
        {
            var body = Expression.Not(_Specification.GetExpression().Body);
            // GetExpression is called twice; the body and parameters must come from the same tree.
            return Expression.Lambda<Func<TEntity, bool>>(body, _Specification.GetExpression().Parameters);
        }
    }


    class AndNotSpecification<TEntity> : CompositeSpecification<TEntity>
        where TEntity : class
    {
        public AndNotSpecification(ISpecification<TEntity> left, ISpecification<TEntity> right)
            : base(left, right)
        {
        }

        public override Expression<Func<TEntity, bool>> GetExpression()
        {
            ParameterExpression parameter = Expression.Parameter(typeof(TEntity));
            ParameterReplacer visitor = new ParameterReplacer(parameter);

            Expression leftExpression = visitor.Replace(Left.GetExpression().Body);
            // Both bodies are rebound to one fresh parameter, since the two conditions carry
            // separate parameters.
            Expression rightExpression = visitor.Replace(Expression.Not(Right.GetExpression().Body));
            // Expression.And is a non-short-circuit And; the right side is evaluated even when the
            // left is false.
            var body = Expression.And(leftExpression, rightExpression);

            return Expression.Lambda<Func<TEntity, bool>>(body, parameter);
        }
    }
}
