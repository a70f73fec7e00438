using System.Collections.Generic;
using System.Linq;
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
        /// The parameters that the enclosing nested lambdas declare, which are left as they are.
        /// </summary>
        private readonly HashSet<ParameterExpression> _NestedParameters = new HashSet<ParameterExpression>();

        protected override Expression VisitLambda<T>(Expression<T> node)
        {
            var declared = node.Parameters.Where(_NestedParameters.Add).ToList();
            var result = base.VisitLambda(node);
            declared.ForEach(p => _NestedParameters.Remove(p));
            return result;
        }

        /// <summary>
        /// Every other parameter is replaced, which holds only while each visited body has a single
        /// lambda parameter of its own.
        /// </summary>
        protected override Expression VisitParameter(ParameterExpression p)
        {
            return _NestedParameters.Contains(p) ? p : ParameterExpression;
        }
    }
}
