/*
 * An MVC error filter that stores the failing exception in the MongoDB exception log, linked to
 * the current MiniProfiler session, then defers to HandleErrorAttribute.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Mvc;
using StackExchange.Profiling; 

namespace NBlock.Log
{
    public class ExceptionLogAttribute : HandleErrorAttribute
    {
        public override void OnException(ExceptionContext filterContext)
        {
            string serverConnection = ConfigurationManager.AppSettings[@"ServerConnection"];
            string logDatabase = ConfigurationManager.AppSettings[@"LogDatabase"];

            var store = new MongoDbStorage(@"", serverConnection, logDatabase);

            // When the exception wraps another, the inner one is logged, so the stored message and
            // stack describe the original error.
            Exception exception = filterContext.Exception.InnerException ?? filterContext.Exception;
            var profiler = MiniProfiler.Current;
            store.Insert(exception, profiler != null ? profiler.Id.ToString() : null);
            base.OnException(filterContext);
        }
    }
}
