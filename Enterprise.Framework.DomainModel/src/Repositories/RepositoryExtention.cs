/*
 * Orders and pages any IQueryable by a property name, and fills the pager's record count when
 * asked. It serves queries built outside a repository.
 */
using System;
using System.Data.Objects;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

using Enterprise.Framework.DomainModel.Resource;
using DomainModel = Enterprise.Framework.DomainModel;
using Enterprise.Framework.DomainModel.Extensions;

namespace Enterprise.Framework.DomainModel.Repositories
{
    public static class RepositoryExtention
    {
        public static IEnumerable<TEntity> Query<TEntity>(IQueryable<TEntity> objects, PagerCondition pager, string orderKey, bool isAscending = true) where TEntity : class
        {
            #region 参数校验
            if (objects == null) throw new ArgumentNullException("objects");
            if (pager == null) throw new ArgumentNullException("pager");
            if (string.IsNullOrEmpty(orderKey)) throw new ArgumentNullException("orderKey");
            #endregion

            // Counts the whole source before paging, and that count runs at once.
            if (pager.IsGetRecordCount) pager.RecordCount = objects.Count();
            // For page 2 at 10 per page, skip is 10, so rows 11 to 20 are returned.
            int skip = (pager.CurrentPage - 1) * pager.PageSize;
            if (isAscending)
            {
                // objects is typed as IQueryable, so this binds to the IQueryableExtension method
                // even when an ObjectQuery is passed in.
                return objects.OrderBy(orderKey).Skip(skip).Take(pager.PageSize);
            }
            else
            {
                return objects.OrderByDescending(orderKey).Skip(skip).Take(pager.PageSize);
            }
        }
    }
}
