// Stand-in for MiniProfiler 2 (StackExchange.Profiling), which no registry here serves: a profiler
// per web request with a tree of timed steps and the SQL run under each, saved through the
// configured storage when the request's profiler stops.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using StackExchange.Profiling.Data;
using StackExchange.Profiling.SqlFormatters;
using StackExchange.Profiling.Storage;

namespace StackExchange.Profiling
{
    public enum ProfileLevel
    {
        Info,
        Verbose
    }

    public class MiniProfiler
    {
        private const string ItemKey = "StackExchange.Profiling.MiniProfiler";

        public static class Settings
        {
            public static ISqlFormatter SqlFormatter { get; set; }
            public static IStorage Storage { get; set; }
        }

        public MiniProfiler(string name)
        {
            Id = Guid.NewGuid();
            Root = new Timing(this, null, name);
            Head = Root;
        }

        public Guid Id { get; private set; }
        public Timing Root { get; private set; }

        /// <summary>The step now running; new steps and SQL go under it.</summary>
        public Timing Head { get; set; }

        public bool HasSqlTimings
        {
            get { return Root.Descendants().Any(t => t.HasSqlTimings); }
        }

        /// <summary>The profiler of the current request, or null when it is not profiled.</summary>
        public static MiniProfiler Current
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items[ItemKey] as MiniProfiler; }
        }

        /// <summary>
        /// The level argument is ignored in this stub, unlike MiniProfiler 2, which keeps it as the
        /// profiler's Level and uses it to skip steps of a higher level.
        /// </summary>
        public static MiniProfiler Start(ProfileLevel level = ProfileLevel.Info)
        {
            var context = HttpContext.Current;
            if (context == null)
                return null;
            var profiler = new MiniProfiler(context.Request.Url.OriginalString);
            context.Items[ItemKey] = profiler;
            return profiler;
        }

        /// <summary>Stops the current request's profiler and saves it through Settings.Storage.</summary>
        public static void Stop(bool discardResults = false)
        {
            var profiler = Current;
            if (profiler == null)
                return;
            profiler.Root.Stop();
            HttpContext.Current.Items.Remove(ItemKey);
            // Settings.Storage has no default in this stub, so a stopped profiler is saved only
            // when a storage has been set. MiniProfiler 2 falls back to a storage in the
            // HttpRuntime cache.
            if (!discardResults && Settings.Storage != null)
                Settings.Storage.Save(profiler);
        }
    }

    public static class MiniProfilerExtensions
    {
        /// <summary>Times a step under the profiler's head until disposed; null when not profiling.</summary>
        public static IDisposable Step(this MiniProfiler profiler, string name)
        {
            if (profiler == null)
                return null;
            var timing = new Timing(profiler, profiler.Head, name);
            profiler.Head = timing;
            return timing;
        }
    }

    public class Timing : IDisposable
    {
        private readonly MiniProfiler _Profiler;
        private readonly Stopwatch _Watch = Stopwatch.StartNew();

        public Timing(MiniProfiler profiler, Timing parent, string name)
        {
            _Profiler = profiler;
            Id = Guid.NewGuid();
            Name = name;
            Parent = parent;
            Children = new List<Timing>();
            SqlTimings = new List<SqlTiming>();
            if (parent != null)
                parent.Children.Add(this);
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public Timing Parent { get; private set; }
        public List<Timing> Children { get; private set; }
        public List<SqlTiming> SqlTimings { get; private set; }
        public decimal? DurationMilliseconds { get; private set; }

        public bool HasChildren { get { return Children.Count > 0; } }
        public bool HasSqlTimings { get { return SqlTimings.Count > 0; } }

        internal IEnumerable<Timing> Descendants()
        {
            return new[] { this }.Concat(Children.SelectMany(c => c.Descendants()));
        }

        public void Stop()
        {
            if (DurationMilliseconds == null)
                DurationMilliseconds = (decimal)_Watch.Elapsed.TotalMilliseconds;
        }

        public void Dispose()
        {
            Stop();
            if (_Profiler.Head == this)
                _Profiler.Head = Parent;
        }
    }

    public class SqlTiming
    {
        public SqlTiming(string commandString, ExecuteType executeType, List<SqlTimingParameter> parameters)
        {
            Id = Guid.NewGuid();
            CommandString = commandString;
            ExecuteType = executeType;
            Parameters = parameters;
        }

        public Guid Id { get; private set; }
        public string CommandString { get; private set; }
        public ExecuteType ExecuteType { get; private set; }
        public List<SqlTimingParameter> Parameters { get; private set; }
    }

    public class SqlTimingParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

namespace StackExchange.Profiling.Data
{
    /// <summary>How a command was executed.</summary>
    public enum ExecuteType
    {
        None,
        NonQuery,
        Scalar,
        Reader
    }
}

namespace StackExchange.Profiling.SqlFormatters
{
    /// <summary>How the profiler's SQL is to be shown; nothing here shows it.</summary>
    public interface ISqlFormatter
    {
    }

    public class SqlServerFormatter : ISqlFormatter
    {
    }
}

namespace StackExchange.Profiling.Storage
{
    public enum ListResultsOrder
    {
        Ascending,
        Descending
    }

    public interface IStorage
    {
        void Save(MiniProfiler profiler);
        MiniProfiler Load(Guid id);
        void SetUnviewed(string user, Guid id);
        void SetViewed(string user, Guid id);
        List<Guid> GetUnviewedIds(string user);
        IEnumerable<Guid> List(int maxResults, DateTime? start = null, DateTime? finish = null, ListResultsOrder orderBy = ListResultsOrder.Descending);
    }

    /// <summary>Base of storages kept in a database reached by a connection string.</summary>
    public abstract class DatabaseStorageBase : IStorage
    {
        protected DatabaseStorageBase(string connectionString)
        {
            ConnectionString = connectionString;
        }

        protected string ConnectionString { get; private set; }

        protected abstract System.Data.Common.DbConnection GetConnection();

        public abstract void Save(MiniProfiler profiler);
        public abstract MiniProfiler Load(Guid id);
        public abstract void SetUnviewed(string user, Guid id);
        public abstract void SetViewed(string user, Guid id);
        public abstract List<Guid> GetUnviewedIds(string user);
        public abstract IEnumerable<Guid> List(int maxResults, DateTime? start = null, DateTime? finish = null, ListResultsOrder orderBy = ListResultsOrder.Descending);
    }
}
