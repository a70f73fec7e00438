// Stand-in for EfSearchModel, which no registry here serves: filters any IQueryable by a QueryModel.
// Each item compares its Field's property with Value, converted to the property's type, by its
// Method; items of one non-empty OrGroup are joined with OR, the rest with AND.
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using EfSearchModel.Model;

namespace EfSearchModel
{
    public static class QueryableSearch
    {
        /// <summary>
        /// Uses the items whose Field starts with prefix (all of them for an empty prefix), the
        /// prefix taken off. An unknown field throws ArgumentException.
        /// </summary>
        public static IQueryable<T> Where<T>(this IQueryable<T> table, QueryModel model, string prefix)
        {
            var parameter = Expression.Parameter(typeof(T), "o");
            Expression body = null;
            var items = model.Items.Where(i => i.Field.StartsWith(prefix ?? ""));
            foreach (var group in items.GroupBy(i => string.IsNullOrEmpty(i.OrGroup) ? null : i.OrGroup))
            {
                if (group.Key == null)
                {
                    foreach (var item in group)
                        body = And(body, Compare(parameter, item, prefix));
                }
                else
                {
                    body = And(body, group.Select(item => Compare(parameter, item, prefix)).Aggregate(Expression.OrElse));
                }
            }
            return body == null ? table : table.Where(Expression.Lambda<Func<T, bool>>(body, parameter));
        }

        private class Box<TValue>
        {
            public readonly TValue Value;
            public Box(TValue value) { Value = value; }
        }

        private static Expression And(Expression left, Expression right)
        {
            return left == null ? right : Expression.AndAlso(left, right);
        }

        private static Expression Compare(ParameterExpression parameter, ConditionItem item, string prefix)
        {
            Expression property = parameter;
            foreach (var name in item.Field.Substring((prefix ?? "").Length).TrimStart('.').Split('.'))
                property = Expression.Property(property, name);

            Type type = Nullable.GetUnderlyingType(property.Type) ?? property.Type;
            string text = Convert.ToString(item.Value, CultureInfo.InvariantCulture);
            object value = type == typeof(string) ? text
                : type.IsEnum ? Enum.Parse(type, text, true)
                : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            // Read from a field, as a captured variable is, so that query providers send it as a parameter.
            object box = Activator.CreateInstance(typeof(Box<>).MakeGenericType(property.Type), value);
            Expression constant = Expression.Field(Expression.Constant(box), "Value");

            switch (item.Method)
            {
                case QueryMethod.Like:
                    return Expression.Call(property, typeof(string).GetMethod("Contains", new[] { typeof(string) }), constant);
                case QueryMethod.GreaterThanOrEqual:
                    return Expression.GreaterThanOrEqual(property, constant);
                case QueryMethod.LessThanOrEqual:
                    return Expression.LessThanOrEqual(property, constant);
                default:
                    return Expression.Equal(property, constant);
            }
        }
    }
}
