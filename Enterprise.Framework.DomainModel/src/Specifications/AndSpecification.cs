/*
 * Combines two specifications into one predicate that holds only when both hold, evaluated with
 * short-circuit AND.
 */
using System;
using System.Linq.Expressions;

namespace Enterprise.Framework.DomainModel.Specifications
{
    internal class AndSpecification<TEntity> : CompositeSpecification<TEntity> where TEntity : class
    {
        public AndSpecification(ISpecification<TEntity> left, ISpecification<TEntity> right) : base(left, right) { }

        public override Expression<Func<TEntity, bool>> GetExpression()
        {
            // Each side's body still refers to its own lambda parameter, so both are rewritten
            // onto this one new parameter. For example, x => x.Age > 18 and y => y.Active become p
            // => p.Age > 18 && p.Active.
            var paramExpr = Expression.Parameter(typeof(TEntity));

            var replacer = new ParameterReplacer(paramExpr);
            var left = replacer.Replace(Left.GetExpression().Body);
            var right = replacer.Replace(Right.GetExpression().Body);

            // AndAlso skips the right side when the left side is false.
            var body = Expression.AndAlso(left, right);
            var lambda = Expression.Lambda<Func<TEntity, bool>>(body, paramExpr);

            return lambda;
        }
    }
}
