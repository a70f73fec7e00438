/*
 * Action filter for controllers or actions. After an action that threw no exception, it commits
 * every DbContextBase the dependency resolver returns through EFHelper.Commit. After the result
 * has run, it closes any open connection and disposes each context. Each hook asks the resolver on
 * its own, so both work on the same contexts only if the resolver returns the same instances for
 * the request.
 */
using System;
using System.Data;
using System.Data.Entity;
using System.Web.Mvc;
using System.Web.Routing;
using NBlock.Core.ORM.EF;

namespace NBlock.MVCControl.Filters {
    /// <summary>
    /// 一个Controller的方法如果加上此特性，则自动把所有EF数据库上下文的更改提交到数据库
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class DBCommitAttribute : ActionFilterAttribute, IActionFilter {

        public override void OnActionExecuted(ActionExecutedContext filterContext) {
            // When the action threw, nothing is committed, but OnResultExecuted still closes and
            // disposes the contexts.
            if (filterContext.Exception == null)//没有异常
            {
                var contexts = DependencyResolver.Current.GetServices<DbContextBase>();//这是一个静态
                foreach (var dbContext in contexts) {
                    EFHelper.Commit(dbContext);
                }
            }
            base.OnActionExecuted(filterContext);
        }

        public override void OnResultExecuted(ResultExecutedContext filterContext) {
            base.OnResultExecuted(filterContext);
            var contexts = DependencyResolver.Current.GetServices<DbContextBase>();//这是一个静态
            foreach (var dbContext in contexts) {
                // The connection is closed only when it is open, so a context that never connected
                // is just disposed.
                if (dbContext.Database.Connection.State == ConnectionState.Open) {
                    dbContext.Database.Connection.Close();
                }
                dbContext.Dispose();
            }
        }
    }
}
