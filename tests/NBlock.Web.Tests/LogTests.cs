/*
 * End-to-end tests of the log package against the hosted test site. Each test sends requests
 * through the shared Site fixture, then reads the Mongo documents those requests wrote back
 * through /Log/Find and checks their fields. The profiler id that an action returns ties a
 * response to its log rows. GetPageableTests does not use the site; it works straight on a local
 * Mongo collection to check paging, search conditions, filtering and page summaries.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;
using NBlock.Core.ORM;
using NBlock.Log;
using NBlock.MVCControl;
using Xunit;

namespace NBlock.Web.Tests
{
    /// <summary>
    /// Every class in the "Site" collection shares the one Site instance, so the site is copied and
    /// started once.
    /// </summary>
    [Collection("Site")]
    public class LogTests
    {
        private readonly Site _Site;
        public LogTests(Site site) { _Site = site; }

        /// <summary>
        /// Only text is escaped; collection and field go into the query string as given, and the
        /// JSON array comes back as dictionaries that are read through dynamic indexers.
        /// </summary>
        private dynamic[] Find(string collection, string field, string text)
        {
            string json = _Site.Get("/Log/Find", "collection=" + collection + "&field=" + field + "&text=" + Uri.EscapeDataString(text)).Body;
            return ((object[])new JavaScriptSerializer().DeserializeObject(json)).Cast<dynamic>().ToArray();
        }

        [Fact]
        public void BaseController_logs_an_action_exception_with_the_request_profiler_id()
        {
            // Status 500 shows that the exception left the action; the log row is then found by
            // the id in its message.
            Assert.Equal(500, _Site.Get("/Log/Fail/x1").Status);
            var log = Assert.Single(Find("ExceptionLog", "Detail", "failed x1"));
            Assert.Equal("NBlock.Web.Tests.LogController", log["ErrorClass"]);
            Assert.Equal("Fail", log["ErrorFunction"]);
            Assert.Contains("LogController.Fail", (string)log["StackInfo"]);
            // This throws FormatException unless ProfilerId holds a Guid string.
            Guid.Parse((string)log["ProfilerId"]);
        }

        [Fact]
        public void ExceptionLogAttribute_logs_the_inner_exception()
        {
            Assert.Equal(500, _Site.Get("/LogAttribute/Parse/abc").Status);
            var log = Assert.Single(Find("ExceptionLog", "Detail", "Input string"));
            // The Replace step lets either spelling of the parse frame pass the check.
            Assert.Contains("Int32.Parse", ((string)log["StackInfo"]).Replace("int.Parse", "Int32.Parse"));
            // No row carries the wrapping exception's message, so only the inner exception was
            // logged.
            Assert.Empty(Find("ExceptionLog", "Detail", "wrapped"));
        }

        [Fact]
        public void Operation_log_records_the_signed_in_user_and_client_address()
        {
            string profilerId = _Site.Get("/Log/Operate", "user=alice").Body;
            var log = Assert.Single(Find("OperationLog", "OperateName", "审批 alice"));
            Assert.Equal("u-alice", log["UserId"]);
            Assert.Equal("alice", log["UserName"]);
            // Requests sent through Site never cross a network, so the expected client address is
            // loopback.
            Assert.Equal("127.0.0.1", log["ClientIP"]);
            Assert.Equal(profilerId, log["ProfilerId"]);
        }

        [Fact]
        public void Profiler_package_logs_the_non_reader_sql_of_a_request_with_its_parameters()
        {
            string profilerId = _Site.Get("/Log/Reprice", "name=pear&price=7.5").Body;
            // Exactly one SqlLog row is expected, so the query that Single ran to load pear left
            // no row and only the UPDATE did; Id 2 is pear because CreateDatabase inserts apple,
            // pear and pineapple in that order.
            var log = Assert.Single(Find("SqlLog", "ProfilerId", profilerId));
            Assert.Equal("UPDATE [Product]\nSET [Price] = '7.5'\nWHERE ([Id] = '2');\n", ((string)log["Sql"]).Replace("\r", ""));
            log = Assert.Single(Find("SqlLog", "ProfilerId", _Site.Get("/Log/Rename", "name=fig").Body));
            // Raw SQL is logged with its parameters inlined, and the integer ids are quoted too.
            Assert.Equal("UPDATE Product SET Name = 'fig' WHERE Id IN ('100', '101', '102', '103', '104', '105', '106', '107', '108', '109')", log["Sql"]);
        }

        [Fact]
        public void Profiler_package_times_actions_and_views_through_every_view_engine()
        {
            // The Step view prints the steps the profiler recorded for the request, with the
            // controller step before the render step.
            Assert.Equal("<step>Controller: Log.Step</step><step>Render: Step</step>", _Site.Get("/Log/Step").Body.Trim());
            // Two engines are registered and both come back as ProfilingViewEngine, so every
            // registered engine is profiled.
            Assert.Equal("ProfilingViewEngine,ProfilingViewEngine", _Site.Get("/Log/Engines").Body);
        }
    }

    /// <summary>
    /// A document in the test's CostLog collection; BsonId maps Id to Mongo's _id.
    /// </summary>
    public class CostLog
    {
        [BsonId]
        public string Id { get; set; }
        public string Name { get; set; }
        public string Note { get; set; }
        public decimal Cost { get; set; }
        public int Hits { get; set; }
    }

    public class GetPageableTests
    {
        [Fact]
        public void GetPage_pages_searches_literally_filters_and_sums_the_page()
        {
            // Documents are inserted on every run with new Guid ids, so the counts below hold only
            // if CostLog starts empty.
            var collection = MongoServer.Create("mongodb://localhost/pages").GetDatabase("Log").GetCollection<CostLog>("CostLog");
            string[] names = { "alpha", "a.b", "axb", "beta", "gamma" };
            string[] notes = { "", "", "x-ray", "", "xx" };
            for (int i = 0; i < names.Length; i++)
                collection.Insert(new CostLog { Id = Guid.NewGuid().ToString(), Name = names[i], Note = notes[i], Cost = 1 << i, Hits = new[] { 5, 3, 7, 1, 2 }[i] });

            // A total of 3 means the two items combine as "or": Name holds "a.b" (the a.b row) or
            // Note holds "x" (axb with x-ray and gamma with xx); with "and", no row would match.
            var where = new nbSearchCondition();
            where.Items.Add(new SearchConditionItem { Field = "Name", Value = "a.b" });
            where.Items.Add(new SearchConditionItem { Field = "Note", Value = "x" });
            var pager = new nbPageInfo { PageIndex = 0, PageSize = 2 };
            pager.SummaryItems.Add(new SummaryItem { Member = "Cost", Method = "Sum" });
            pager.SummaryItems.Add(new SummaryItem { Member = "Hits", Method = "Max" });

            var page = new GetPageable<CostLog>().GetPage(collection, pager, where);
            Assert.Equal(new[] { "a.b", "axb" }, page.Page.Select(o => o.Name));
            Assert.Equal(3, page.Total);
            // 6 is 2 + 4 from a.b and axb, the two rows of page 0, and the Hits maximum is 7 from
            // axb; gamma's 16 is left out, so summaries cover only the page.
            Assert.Equal(6m, page.Summary["Cost"]);
            Assert.Equal(7, page.Summary["Hits"]);

            pager.PageIndex = 1;
            // Page 1 of size 2 holds the third match.
            Assert.Equal(new[] { "gamma" }, new GetPageable<CostLog>().GetPage(collection, pager, where).Page.Select(o => o.Name));
            // A Cost > 2 predicate keeps axb (4), beta (8) and gamma (16); with no summary items,
            // the summary is empty.
            var filtered = new GetPageable<CostLog>().GetPage(collection, new nbPageInfo { PageSize = 10 }, o => o.Cost > 2);
            Assert.Equal(new[] { "axb", "beta", "gamma" }, filtered.Page.Select(o => o.Name));
            Assert.Empty(filtered.Summary);
        }
    }
}
