/*
 * Builds one page of documents from a MongoDB collection. Search items become a server-side query,
 * an optional predicate filters the results, and Skip/Take cut the page. The result carries the
 * page, the filtered total before paging, and summary values computed over the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using NBlock.Core;
using NBlock.Core.ORM;
using NBlock.MVCControl;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace NBlock.Log
{
    public class GetPageable<T>
        where T : class 
    {
        public Pageable<T> GetPage(MongoCollection<T> Coll, nbPageInfo pager, Expression<Func<T, bool>> predicate = null, nbSearchCondition where = null)
        {
            // Matches every document that has an _id, so with no search items the whole collection
            // is read.
            IMongoQuery query = Query.Exists(@"_id");
            if (where != null && where.Items.Count > 0)
            {
                IMongoQuery[] matches = new IMongoQuery[where.Items.Count];
                for (int i = 0; i < where.Items.Count; i++)
                {
                    SearchConditionItem item = where.Items[i];
                    // Each value is regex-escaped, so it matches as a literal substring: searching
                    // "a.b" finds "a.b" but not "axb".
                    matches[i] = Query.Matches(item.Field, new BsonRegularExpression(Regex.Escape(item.Value.ToString())));
                }
                // Items are combined with OR, so a document matching any one field is kept.
                query = Query.Or(matches);
            }

            IQueryable<T> documents = Coll.Find(query).AsQueryable();
            if (predicate != null)
                documents = documents.Where(predicate);

            // PageIndex is zero-based here: PageIndex 2 with PageSize 20 skips 40 documents and
            // takes the next 20.
            IQueryable<T> page = documents.Skip(pager.PageIndex * pager.PageSize).Take(pager.PageSize);

            return new Pageable<T>
            {
                Page = page,
                Total = documents.Count(),
                Summary = GetSummary(pager, page)
            };
        }

        public Pageable<T> GetPage(MongoCollection<T> Coll, nbPageInfo pager,   nbSearchCondition where = null)
        {
            return GetPage(Coll, pager, null, where);
        }

        Dictionary<string, object> GetSummary(PageInfo pageInfo, IQueryable<T> query)
        {
            Dictionary<string, object> summary = new Dictionary<string, object>();
            if (pageInfo.SummaryItems.Count > 0)
            {
                foreach (SummaryItem item in pageInfo.SummaryItems)
                {
                    if (!summary.ContainsKey(item.Member))
                    {
                        // Only the first item for a member is used, and a null result is stored as
                        // 0.
                        summary[item.Member] = query.Summary<T>(item.Method, item.Member)??0;
                    }
                }
            }
            return summary;
        }



    }



}
