// Stand-in for MiniProfiler 2's Entity Framework and MVC hooks (StackExchange.Profiling), which no
// registry here serves: the SQL that Entity Framework 6 sends, actions and view rendering, recorded
// under the current request's profiler.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using StackExchange.Profiling.Data;

namespace StackExchange.Profiling
{
    public static class MiniProfilerEF
    {
        private static bool _Initialized;

        /// <summary>Records every command EF6 sends as a SqlTiming under the current step.</summary>
        public static void Initialize(bool supportExplicitConnectionStrings = true)
        {
            lock (typeof(MiniProfilerEF))
            {
                if (_Initialized)
                    return;
                DbInterception.Add(new CommandRecorder());
                _Initialized = true;
            }
        }

        private class CommandRecorder : IDbCommandInterceptor
        {
            private static void Record(DbCommand command, ExecuteType type)
            {
                var profiler = MiniProfiler.Current;
                if (profiler == null)
                    return;
                var parameters = command.Parameters.Cast<DbParameter>()
                    .Select(p => new SqlTimingParameter { Name = p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName, Value = Convert.ToString(p.Value) })
                    .ToList();
                profiler.Head.SqlTimings.Add(new SqlTiming(command.CommandText, type, parameters));
            }

            public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { Record(command, ExecuteType.NonQuery); }
            /// <summary>
            /// The Executed hooks do nothing in this stub, so a SqlTiming records no duration.
            /// MiniProfiler's Entity Framework profiling times each command until it completes.
            /// </summary>
            public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }
            public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { Record(command, ExecuteType.Reader); }
            public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { }
            public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { Record(command, ExecuteType.Scalar); }
            public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
        }
    }
}

namespace StackExchange.Profiling.MVCHelpers
{
    /// <summary>Times each action as a child step of the request.</summary>
    public class ProfilingActionFilter : ActionFilterAttribute
    {
        private const string StackKey = "StackExchange.Profiling.MVCHelpers.ProfilingActionFilter";

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var stack = filterContext.HttpContext.Items[StackKey] as Stack<IDisposable> ?? new Stack<IDisposable>();
            filterContext.HttpContext.Items[StackKey] = stack;
            stack.Push(MiniProfiler.Current.Step("Controller: " + filterContext.ActionDescriptor.ControllerDescriptor.ControllerName + "." + filterContext.ActionDescriptor.ActionName));
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            var stack = filterContext.HttpContext.Items[StackKey] as Stack<IDisposable>;
            if (stack != null && stack.Count > 0)
            {
                var step = stack.Pop();
                if (step != null)
                    step.Dispose();
            }
        }
    }

    /// <summary>Wraps a view engine so that rendering each view it finds is timed as a step.</summary>
    public class ProfilingViewEngine : IViewEngine
    {
        private readonly IViewEngine _Wrapped;

        public ProfilingViewEngine(IViewEngine wrapped)
        {
            _Wrapped = wrapped;
        }

        public ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
        {
            return Wrap(_Wrapped.FindPartialView(controllerContext, partialViewName, useCache), partialViewName);
        }

        public ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
        {
            return Wrap(_Wrapped.FindView(controllerContext, viewName, masterName, useCache), viewName);
        }

        public void ReleaseView(ControllerContext controllerContext, IView view)
        {
            var profiled = view as ProfilingView;
            _Wrapped.ReleaseView(controllerContext, profiled != null ? profiled.Wrapped : view);
        }

        private ViewEngineResult Wrap(ViewEngineResult result, string name)
        {
            return result.View == null ? result : new ViewEngineResult(new ProfilingView(result.View, name), this);
        }

        private class ProfilingView : IView
        {
            public readonly IView Wrapped;
            private readonly string _Name;

            public ProfilingView(IView wrapped, string name)
            {
                Wrapped = wrapped;
                _Name = name;
            }

            public void Render(ViewContext viewContext, TextWriter writer)
            {
                using (MiniProfiler.Current.Step("Render: " + _Name))
                    Wrapped.Render(viewContext, writer);
            }
        }
    }
}
