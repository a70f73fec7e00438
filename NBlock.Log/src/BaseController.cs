/*
 * Controllers deriving from this class record unhandled action exceptions in the MongoDB exception
 * log, tagged with the current MiniProfiler session id, before the standard MVC exception handling
 * runs.
 */
using System;
using System.Configuration;
using System.Web.Mvc;
using StackExchange.Profiling;

namespace NBlock.Log
{
    public class BaseController : Controller
    {
        protected override void OnException(ExceptionContext filterContext)
        {
            string serverConnection = ConfigurationManager.AppSettings[@"ServerConnection"];
            string logDatabase = ConfigurationManager.AppSettings[@"LogDatabase"];
            var store = new MongoDbStorage(@"", serverConnection, logDatabase);

            Exception exception = filterContext.Exception;
            var profiler = MiniProfiler.Current;
            // The id is null when no profiler was started for this request.
            store.Insert(exception, profiler != null ? profiler.Id.ToString() : null);

            base.OnException(filterContext);
        }
    }
}
