// Stand-in for the MongoDB C# driver 1.x, which no registry here serves, and for the MongoDB server,
// which cannot be had here: each server's databases are kept in memory for the process, found again
// by the same connection string, documents serialized with MongoDB.Bson and queries evaluated here.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoDB.Driver
{
    public class MongoServer
    {
        private static readonly Dictionary<string, MongoServer> Servers = new Dictionary<string, MongoServer>();
        private readonly Dictionary<string, MongoDatabase> _Databases = new Dictionary<string, MongoDatabase>();

        public static MongoServer Create(string connectionString)
        {
            lock (Servers)
            {
                MongoServer server;
                if (!Servers.TryGetValue(connectionString, out server))
                    Servers[connectionString] = server = new MongoServer();
                return server;
            }
        }

        public MongoDatabase GetDatabase(string databaseName)
        {
            lock (_Databases)
            {
                MongoDatabase database;
                if (!_Databases.TryGetValue(databaseName, out database))
                    _Databases[databaseName] = database = new MongoDatabase();
                return database;
            }
        }
    }

    public class MongoDatabase
    {
        private readonly Dictionary<string, List<BsonDocument>> _Collections = new Dictionary<string, List<BsonDocument>>();

        public MongoCollection<T> GetCollection<T>(string collectionName)
        {
            lock (_Collections)
            {
                List<BsonDocument> documents;
                if (!_Collections.TryGetValue(collectionName, out documents))
                    _Collections[collectionName] = documents = new List<BsonDocument>();
                return new MongoCollection<T>(documents);
            }
        }
    }

    public class MongoCollection<T>
    {
        private readonly List<BsonDocument> _Documents;

        internal MongoCollection(List<BsonDocument> documents)
        {
            _Documents = documents;
        }

        /// <summary>Stores a copy of the document; a second document with the same _id is refused.</summary>
        public void Insert<TNominalType>(TNominalType document)
        {
            var bson = document.ToBsonDocument();
            lock (_Documents)
            {
                if (bson.Contains("_id") && _Documents.Any(d => d["_id"] == bson["_id"]))
                    throw new MongoException("E11000 duplicate key error: _id " + bson["_id"]);
                _Documents.Add(bson);
            }
        }

        public MongoCursor<T> Find(IMongoQuery query)
        {
            lock (_Documents)
                return new MongoCursor<T>(_Documents.Where(query.Matches).ToList());
        }
    }

    /// <summary>The documents a query found, deserialized as they are read.</summary>
    public class MongoCursor<T> : IEnumerable<T>
    {
        private readonly List<BsonDocument> _Documents;

        internal MongoCursor(List<BsonDocument> documents)
        {
            _Documents = documents;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _Documents.Select(d => BsonSerializer.Deserialize<T>(d)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class MongoException : System.Exception
    {
        public MongoException(string message) : base(message) { }
    }

    public interface IMongoQuery
    {
        bool Matches(BsonDocument document);
    }
}
