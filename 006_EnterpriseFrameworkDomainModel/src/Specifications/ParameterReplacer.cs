using System.Linq.Expressions;

namespace Enterprise.Framework.DomainModel.Specifications
{
    /// <summary>
    /// Rewrites every parameter in an expression to one given parameter so bodies from separate
    /// lambdas can be joined under one lambda.
    /// </summary>
    internal class ParameterReplacer : ExpressionVisitor
    {
        public ParameterReplacer(ParameterExpression paramExpr)
        {
            ParameterExpression = paramExpr;
        }

        public ParameterExpression ParameterExpression { get; private set; }

        public Expression Replace(Expression expr)
        {
            return Visit(expr);
        }

        /// <summary>
        /// Every parameter is replaced, which holds only while each visited body has a single
        /// lambda parameter.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression p)
        {
            return ParameterExpression;
        }
    }
}
