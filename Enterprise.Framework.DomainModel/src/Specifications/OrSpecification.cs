/*
 * Combines two specifications into one predicate that holds when either one holds, evaluated with
 * short-circuit OR.
 */
using System;
using System.Linq.Expressions;

namespace Enterprise.Framework.DomainModel.Specifications
{
    internal class OrSpecification<TEntity> : CompositeSpecification<TEntity> where TEntity : class
    {
        public OrSpecification(ISpecification<TEntity> left, ISpecification<TEntity> right) : base(left, right) { }

        public override Expression<Func<TEntity, bool>> GetExpression()
        {
            // Each side's body still refers to its own lambda parameter, so both are rewritten
            // onto this one new parameter. For example, x => x.Age > 18 and y => y.Active become p
            // => p.Age > 18 || p.Active.
            var paramExpr = Expression.Parameter(typeof(TEntity));

            var replacer = new ParameterReplacer(paramExpr);
            var left = replacer.Replace(Left.GetExpression().Body);
            var right = replacer.Replace(Right.GetExpression().Body);

            // OrElse skips the right side when the left side is true.
            var body = Expression.OrElse(left, right);
            var lambda = Expression.Lambda<Func<TEntity, bool>>(body, paramExpr);

            return lambda;
        }
    }
}
