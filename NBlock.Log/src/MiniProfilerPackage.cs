/*
 * Wires MiniProfiler in two phases. PreStart configures SQL formatting, MongoDB storage, Entity
 * Framework profiling, the request module and a global action filter. PostStart wraps each
 * registered view engine so that view rendering is timed.
 */
using System.Configuration;
using System.Linq;
using System.Web.Mvc;
using Microsoft.Web.Infrastructure.DynamicModuleHelper;
using StackExchange.Profiling;
using StackExchange.Profiling.MVCHelpers;
using StackExchange.Profiling.SqlFormatters;

namespace NBlock.Log
{
    public static class MiniProfilerPackage
    {
        public static void PreStart()
        {
            MiniProfiler.Settings.SqlFormatter = new SqlServerFormatter();
            MiniProfiler.Settings.Storage = new MongoDbStorage(@"", ConfigurationManager.AppSettings[@"ServerConnection"], ConfigurationManager.AppSettings[@"LogDatabase"]);
            MiniProfilerEF.Initialize(true);

            // An HTTP module can be registered this way only before the application starts.
            DynamicModuleUtility.RegisterModule(typeof(MiniProfilerStartupModule));

            GlobalFilters.Filters.Add(new ProfilingActionFilter());
        }
        public static void PostStart()
        {
            // A copy is taken because the live collection is cleared and refilled below.
            var copy = ViewEngines.Engines.ToList();
            ViewEngines.Engines.Clear();
            foreach (var item in copy)
            {
                ViewEngines.Engines.Add(new ProfilingViewEngine(item));
            }
        }
    }
}
