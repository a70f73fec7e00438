/*
 * Runs an aggregate named by method over one property of a query, building the call to the
 * matching Queryable method at run time and executing it through the query's own provider.
 */
using System.Linq;
using System.Linq.Expressions;

namespace NBlock.Core
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// 对查询的某个字段做汇总统计，method 为 Sum、Average、Min 或 Max
        /// </summary>
        public static object Summary<T>(this IQueryable<T> query, string method, string member)
        {
            var parameter = Expression.Parameter(typeof(T), "o");
            // member must name a public property of T, otherwise Expression.Property throws
            // ArgumentException.
            var property = Expression.Property(parameter, member);
            var selector = Expression.Lambda(property, parameter);
            // Min/Max are generic in the result type; Sum/Average have one overload per numeric type.
            var summary = typeof(Queryable).GetMethods()
                .Where(m => m.Name == method && m.GetParameters().Length == 2)
                .Select(m => m.GetGenericArguments().Length == 2 ? m.MakeGenericMethod(typeof(T), property.Type) : m.MakeGenericMethod(typeof(T)))
                .Single(m => m.GetParameters()[1].ParameterType.GetGenericArguments()[0].GetGenericArguments()[1] == property.Type);
            // For Sum over a decimal Price this calls Queryable.Sum<T>(source, Expression<Func<T,
            // decimal>>) and returns a boxed decimal; the selector is quoted because Queryable
            // takes it as an expression tree, and Single throws when no overload fits the property
            // type.
            return query.Provider.Execute(Expression.Call(summary, query.Expression, Expression.Quote(selector)));
        }
    }
}
