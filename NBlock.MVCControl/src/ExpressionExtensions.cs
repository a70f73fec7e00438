/*
 * Strips one unary wrapper, such as the boxing Convert in x => (object)x.Age, from an expression.
 */
using System.Linq.Expressions;

namespace NBlock.MVCControl
{
    public static class ExpressionExtensions
    {
        public static Expression RemoveUnary(this Expression body)
        {
            var ue = body as UnaryExpression;
            return ue != null ? ue.Operand : body;
        }
    }
}
