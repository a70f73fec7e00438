/*
 * Adds ordering by a property named at run time to IQueryable sources. Each method checks that the
 * property exists on T and builds the lambda o => o.Property as an expression tree. It then calls
 * the matching generic Queryable method through reflection, so the query provider receives the
 * same call a typed OrderBy would produce. The open generic Queryable methods are looked up once
 * and kept in static fields.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using Enterprise.Framework.Core.Exceptions;
using Enterprise.Framework.DomainModel.Resource;

namespace Enterprise.Framework.DomainModel.Extensions
{
    public static class IQueryableExtension
    {
        /// <summary>
        /// Each field is filled on the first call of its method and reused afterward.
        /// </summary>
        private static MethodInfo orderbyInfo = null;
        private static MethodInfo orderbyDescendingInfo = null;

        public static IQueryable<T> OrderBy<T>(this IQueryable<T> query, string property)
            where T : class
        {
            Type type = typeof(T);
            // GetProperty matches the name case-sensitively, so a name in the wrong case is not
            // found and raises FrameException.
            PropertyInfo propertyInfo = type.GetProperty(property);
            if (propertyInfo == null)
            {
                string errMsg = string.Format(DomainModelResource.IQueryableExtension_Property_NotFound, type.FullName, property);
                throw new FrameException(errMsg);
            }
            Type propertyType = propertyInfo.PropertyType;
            ParameterExpression parameterExpression = Expression.Parameter(type, "o");
            MemberExpression memberExpression = Expression.Property(parameterExpression, property);
            // For T = Order and a DateTime property Created, this builds o => o.Created with
            // delegate type Func<Order, DateTime>.
            LambdaExpression lambdaExpression = Expression.Lambda(memberExpression, new ParameterExpression[] { parameterExpression });
            if (orderbyInfo == null)
            {
                MethodInfo[] methodInfos = typeof(Queryable).GetMethods();
                // Queryable has two OrderBy overloads, one with a comparer and one without. The
                // two-parameter filter picks the one without.
                orderbyInfo = methodInfos.Single<MethodInfo>(
                    (x) =>
                    {
                        return x.Name == "OrderBy"
                            && x.GetParameters().Length == 2;
                    });
            }
            // The type arguments are the element type and the key type, which match the lambda
            // built above.
            MethodInfo generic = orderbyInfo.MakeGenericMethod(new Type[] { type, propertyType });
            // The target is null because Queryable.OrderBy is static. The IOrderedQueryable<T>
            // result is returned as IQueryable<T>.
            return generic.Invoke(null, new Object[] { query, lambdaExpression }) as IQueryable<T>;
        }

        /// <summary>
        /// Follows the same steps as OrderBy, but looks up and caches OrderByDescending. Unlike
        /// OrderBy, it puts no class constraint on T.
        /// </summary>
        public static IQueryable<T> OrderByDescending<T>(this IQueryable<T> query, string property)
        {
            Type type = typeof(T);
            PropertyInfo propertyInfo = type.GetProperty(property);
            if (propertyInfo == null)
            {
                string errMsg = string.Format(DomainModelResource.IQueryableExtension_Property_NotFound, type.FullName, property);
                throw new FrameException(errMsg);
            }
            Type propertyType = propertyInfo.PropertyType;
            ParameterExpression parameterExpression = Expression.Parameter(type, "o");
            MemberExpression memberExpression = Expression.Property(parameterExpression, property);
            LambdaExpression lambdaExpression = Expression.Lambda(memberExpression, new ParameterExpression[] { parameterExpression });
            if (orderbyDescendingInfo == null)
            {
                MethodInfo[] methodInfos = typeof(Queryable).GetMethods();
                orderbyDescendingInfo = methodInfos.Single<MethodInfo>(
                    (x) =>
                    {
                        return x.Name == "OrderByDescending"
                            && x.GetParameters().Length == 2;
                    });
            }
            MethodInfo generic = orderbyDescendingInfo.MakeGenericMethod(new Type[] { type, propertyType });
            return generic.Invoke(null, new Object[] { query, lambdaExpression }) as IQueryable<T>;
        }
    }
}
