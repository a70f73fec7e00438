/*
 * Builds negated predicate expressions from existing specifications. One kind inverts a single
 * specification's lambda; the other keeps entities matching a left specification but not a right
 * one. Both return a new Expression<Func<TEntity, bool>>, so the result can be composed further or
 * passed to a LINQ provider.
 */
using System;
using System.Linq.Expressions;


namespace Enterprise.Framework.DomainModel.Specifications
{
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
            // GetExpression is called once, so the body and parameters come from the same tree.
            var expression = _Specification.GetExpression();
            var body = Expression.Not(expression.Body);
            // The original parameters are reused because the negated body still refers to those
            // same parameter objects.
            return Expression.Lambda<Func<TEntity, bool>>(body, expression.Parameters);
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
            // The two source lambdas each bring their own parameter objects, so both bodies go
            // through a replacer built on one new parameter, which the final lambda binds.
            ParameterReplacer visitor = new ParameterReplacer(parameter);

            Expression leftExpression = visitor.Replace(Left.GetExpression().Body);
            // Not wraps the right body before replacement; for example, left x => x.Active and
            // right x => x.Deleted give p => p.Active && !p.Deleted.
            Expression rightExpression = visitor.Replace(Expression.Not(Right.GetExpression().Body));
            // AndAlso short-circuits, as in AndSpecification: the right side is not evaluated when
            // the left is false.
            var body = Expression.AndAlso(leftExpression, rightExpression);

            return Expression.Lambda<Func<TEntity, bool>>(body, parameter);
        }
    }
}
