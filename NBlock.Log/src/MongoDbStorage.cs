/*
 * Acts both as MiniProfiler's storage and as the application's log writer in MongoDB. Exception
 * and user-operation entries are inserted directly. Finished profiles are walked for SQL timings,
 * and each non-reader command is saved with its parameters inlined. The database and the three
 * collections are opened lazily on first use and cached for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using MongoDB.Bson;
using MongoDB.Driver;
using NBlock.Core;
using NBlock.Core.ORM;
using NBlock.MVCControl;
using StackExchange.Profiling;
using StackExchange.Profiling.Data;
using StackExchange.Profiling.Storage;

namespace NBlock.Log
{
    public class MongoDbStorage : DatabaseStorageBase
    {
        /// <summary>
        /// Holds the MongoDB server connection string; the shortest constructor sets it to a local
        /// server.
        /// </summary>
        private string mongoConnectionString;
        private string _databaseName;
        private MongoDatabase _db;

        private MongoDatabase Db
        {
            get
            {
                // The handle is created on first access, and later accesses reuse the same
                // database handle.
                if (_db == null)
                {
                    MongoServer server = MongoServer.Create(mongoConnectionString);
                    _db = server.GetDatabase(_databaseName);
                }
                return _db;
            }
        }


        private MongoCollection<ExceptionLogPoco> _exceptionLog;

        public MongoCollection<ExceptionLogPoco> ExceptionLog
        {
            get
            {
                if (_exceptionLog == null)
                {
                    _exceptionLog = Db.GetCollection<ExceptionLogPoco>(@"ExceptionLog"); 
                }
                return _exceptionLog;
            }
        }

        private MongoCollection<OperationLogPoco> _operationLog;

        public MongoCollection<OperationLogPoco> OperationLog
        {
            get
            {
                if (_operationLog == null)
                {
                    _operationLog = Db.GetCollection<OperationLogPoco>(@"OperationLog"); 
                }
                return _operationLog;
            }
        }

        private MongoCollection<SqlLogPoco> _sqlLog;

        public MongoCollection<SqlLogPoco> SqlLog
        {
            get
            {
                if (_sqlLog == null)
                {
                    _sqlLog = Db.GetCollection<SqlLogPoco>(@"SqlLog"); 
                }
                return _sqlLog;
            }
        }

        /// <summary>
        /// Uses a MongoDB server on localhost and a database named Log; the given string is passed
        /// only to the base storage class.
        /// </summary>
        public MongoDbStorage(string connectionString)
            : base(connectionString)
        {
            mongoConnectionString = @"mongodb://localhost";
            _databaseName = @"Log";
        }

        public MongoDbStorage(string connectionString, string mongodbConnectionString)
            : base(connectionString)
        {
            mongoConnectionString = mongodbConnectionString;
            _databaseName = @"Log";
        }

        /// <summary>
        /// The exception filters and MiniProfilerPackage use this constructor, taking server and
        /// database from the ServerConnection and LogDatabase app settings.
        /// </summary>
        public MongoDbStorage(string connectionString, string mongodbConnectionString, string databaseName)
            : base(connectionString)
        {
            mongoConnectionString = mongodbConnectionString;
            _databaseName = databaseName;
        }

        /// <summary>
        /// Records the exception's message and stack trace, plus the method and type where it was
        /// thrown. The entry gets a fresh GUID as Id and the local time as CreateDate; ProfilerId
        /// may be null.
        /// </summary>
        public void Insert(Exception ex,string ProfilerId)
        {
            ExceptionLogPoco info = new ExceptionLogPoco();
            info.Id = Guid.NewGuid().ToString();
            info.StackInfo = ex.StackTrace;
            info.ErrorFunction = ex.TargetSite.Name;
            info.ErrorClass = ex.TargetSite.DeclaringType.ToString();
            info.Detail = ex.Message;
            info.CreateDate = DateTime.Now;
            info.IsDelete = false;
            info.ProfilerId = ProfilerId;

            ExceptionLog.Insert<ExceptionLogPoco>(info);
        }


        /// <summary>
        /// Records a named user operation, reading the client IP and the user's id and name from
        /// nbUserContext.Current, so that context and its CurrentUser must be available.
        /// </summary>
        public void Insert(string OperateName,string ProfilerId)
        {
            OperationLogPoco info = new OperationLogPoco();
            info.Id = Guid.NewGuid().ToString();
            info.OperateName = OperateName;
            info.ClientIP = nbUserContext.Current.UserIP;
            info.UserId = nbUserContext.Current.CurrentUser.UserId ;
            info.UserName = nbUserContext.Current.CurrentUser.UserName;
            info.CreateDate = DateTime.Now;
            info.IsDelete = false;
            info.ProfilerId = ProfilerId;

            OperationLog.Insert<OperationLogPoco>(info);
        }

         
        public override void Save(MiniProfiler profiler)
        {
            // No log entries are written for a profile that has no SQL timings.
            if (!profiler.HasSqlTimings) return;
            SaveSqlTiming(profiler, profiler.Root);
        }

        string Truncate(string s, int maxLength)
        {
            // Null values and strings of up to maxLength characters are returned unchanged; longer
            // strings keep only their first maxLength characters.
            return s != null && s.Length > maxLength ? s.Substring(0, maxLength) : s;
        }

        /// <summary>
        /// Depth-first: a timing's own SQL commands are saved before those of its children,
        /// recursing to any depth.
        /// </summary>
        private void SaveSqlTiming(MiniProfiler profiler, Timing t)
        {
            if (t.HasSqlTimings)
            {
                foreach (var sqlTiming in t.SqlTimings)
                {
                    SaveSql(profiler, sqlTiming);
                }
            }
            if (t.HasChildren)
            {
                foreach (var child in t.Children)
                {
                    SaveSqlTiming(profiler, child);
                }
            }
        }
       
        private void SaveSql(MiniProfiler profiler, SqlTiming s)
        {
            // Commands executed as readers are not logged; all other execute types are stored.
            if (s.ExecuteType == ExecuteType.Reader) return;
            string realSql = ResetSql(s.CommandString, s);
            // The SQL timing's own id becomes the document id, and ProfilerId links the entry to
            // the whole profile.
            SqlLogPoco sqllog = new SqlLogPoco
            {
                Id = s.Id.ToString(),
                Sql = realSql,
                ProfilerId = profiler.Id.ToString(),
                CreateDate = DateTime.Now
            };

            SqlLog.Insert<SqlLogPoco>(sqllog);
        }

        private string ResetSql(string sql, SqlTiming s)
        {
            if (s.Parameters != null && s.Parameters.Count > 0)
            {
                // Plain text replacement, longer names first, so "@p1" is not replaced inside
                // "@p10".
                foreach (var p in s.Parameters.OrderByDescending(t => t.Name.Length))
                {
                    // With @p1 = 5 and @p10 = 7, @p10 becomes '7' first, then @p1 becomes '5';
                    // names are cut to 150 characters before matching.
                    sql = sql.Replace(Truncate(p.Name, 150), "'" + p.Value + "'");
                }
            }

            return sql;
        }
 
        protected override DbConnection GetConnection()
        {
            return null;
        }

        public override MiniProfiler Load(Guid id)
        {
            return null;
        }

        public override void SetUnviewed(string user, Guid id)
        {
        }

        public override void SetViewed(string user, Guid id)
        {
        }

        public override List<Guid> GetUnviewedIds(string user)
        {
            return null;
        }

        public override IEnumerable<Guid> List(int maxResults, DateTime? start = null, DateTime? finish = null,
            ListResultsOrder orderBy = ListResultsOrder.Descending)
        {
            return null;
        }
    }
}
