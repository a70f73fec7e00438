/*
 * Turns a SearchCondition into a QueryModel of ConditionItems and applies it to the query through
 * the Where extension that takes a model and an empty string. Errors while applying it are
 * rethrown as ORMException.
 */
using System.Linq;
using EfSearchModel;
using EfSearchModel.Model;
using NBlock.Core;
using NBlock.Core.ORM;
using System;

namespace NBlock.EFSearchAdapter
{
    public class EFSearchConditionTranslator : ISearchConditionTranslator
    {
        public IQueryable<TEntity> Where<TEntity>(IQueryable<TEntity> table, SearchCondition where) where TEntity : class
        {

            var queryModel = new QueryModel();

            foreach (SearchConditionItem item in where.Items)
            {
                // OP must match a QueryMethod member name exactly, since Enum.Parse here is
                // case-sensitive. A bad OP throws ArgumentException before the try, so it is not
                // wrapped.
                queryModel.Items.Add(
                    new ConditionItem()
                    {
                        Field = item.Field,
                        Method = (QueryMethod)Enum.Parse(typeof(QueryMethod), item.OP),
                        Value = item.Value,
                        OrGroup = item.OrGroup
                    });
            }
            try
            {
                return table.Where(queryModel, "");
            }
            catch (Exception e)
            {


                var fields = where.Items.Select(item => item.Field).ToArray();
                // The message asks the caller to check the query fields and lists every requested
                // field.
                throw new ORMException(string.Format("请检查查询字段是否正确！查询字段有：{0}", string.Join("，", fields)), e);
            }
        }
    }
}
