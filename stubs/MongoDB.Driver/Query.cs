// Stand-in for the MongoDB C# driver 1.x query builders, evaluated against the stored documents.
using System;
using System.Linq;
using MongoDB.Bson;

namespace MongoDB.Driver.Builders
{
    public static class Query
    {
        private class Predicate : IMongoQuery
        {
            private readonly Func<BsonDocument, bool> _Test;
            public Predicate(Func<BsonDocument, bool> test) { _Test = test; }
            public bool Matches(BsonDocument document) { return _Test(document); }
        }

        public static IMongoQuery Exists(string name)
        {
            return new Predicate(d => d.Contains(name));
        }

        /// <summary>A string field that the regular expression matches.</summary>
        public static IMongoQuery Matches(string name, BsonRegularExpression regex)
        {
            var expression = regex.ToRegex();
            return new Predicate(d => d.Contains(name) && d[name].IsString && expression.IsMatch(d[name].AsString));
        }

        public static IMongoQuery Or(params IMongoQuery[] queries)
        {
            return new Predicate(d => queries.Any(q => q.Matches(d)));
        }
    }
}
