/*
 * Controller actions that the log tests call over HTTP. Each one throws, writes an operation log,
 * changes products through EF, renders a step view or lists view engines, and most of them return
 * the current request's MiniProfiler id so a test can find that request's log rows. Find reads a
 * Mongo log collection back and filters it in memory by one string property, which is how the
 * tests see what the log package stored.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web.Mvc;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using NBlock.Core;
using NBlock.Log;
using StackExchange.Profiling;

namespace NBlock.Web.Tests
{
    public class LogController : BaseController
    {
        public static MongoDbStorage Store
        {
            // A new storage is built from the ServerConnection and LogDatabase app settings on
            // every read, with an empty string as the first argument.
            get { return new MongoDbStorage("", ConfigurationManager.AppSettings["ServerConnection"], ConfigurationManager.AppSettings["LogDatabase"]); }
        }

        /// <summary>
        /// The exception leaves the action with the id in its message, and LogTests searches the
        /// exception log's Detail field for "failed x1".
        /// </summary>
        public ActionResult Fail(string id) { throw new InvalidOperationException("failed " + id); }

        public ActionResult Operate(string user)
        {
            // With no user value, the current user stays as it was; for user=alice the tests
            // expect UserId "u-alice" and UserName "alice".
            if (user != null)
                nbUserContext.Current.CurrentUser = new nbUser { UserId = "u-" + user, UserName = user };
            Store.Insert("审批 " + user, MiniProfiler.Current.Id.ToString());
            return Content(MiniProfiler.Current.Id.ToString());
        }

        public ActionResult Reprice(string name, decimal price)
        {
            using (var shop = new ShopContext())
            {
                // Single throws unless exactly one product has the name; pear is one of the three
                // seeded rows.
                shop.Products.Single(p => p.Name == name).Price = price;
                shop.SaveChanges();
            }
            return Content(MiniProfiler.Current.Id.ToString());
        }

        public ActionResult Rename(string name)
        {
            // Ten ids and the name go in as eleven parameters, with {10} as the name; the test
            // expects the logged SQL with every value inlined as a quoted literal.
            using (var shop = new ShopContext())
                shop.Database.ExecuteSqlCommand("UPDATE Product SET Name = {10} WHERE Id IN ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9})",
                    100, 101, 102, 103, 104, 105, 106, 107, 108, 109, name);
            return Content(MiniProfiler.Current.Id.ToString());
        }

        public ActionResult Step()
        {
            return View("Step");
        }

        public ActionResult Engines()
        {
            return Content(string.Join(",", ViewEngines.Engines.Select(e => e.GetType().Name)));
        }

        /// <summary>The documents of a log collection whose field matches the text.</summary>
        public ActionResult Find(string collection, string field, string text)
        {
            // The exception log is the default, so any collection name other than OperationLog or
            // SqlLog reads it; Query.Exists("_id") matches every document.
            var documents = Store.ExceptionLog.Find(Query.Exists("_id")).Select(d => (object)d);
            if (collection == "OperationLog")
                documents = Store.OperationLog.Find(Query.Exists("_id"));
            if (collection == "SqlLog")
                documents = Store.SqlLog.Find(Query.Exists("_id"));
            // Filtering runs in memory over all fetched documents: the named property is read by
            // reflection, a null or non-string value counts as empty text, and the match is an
            // ordinal substring test.
            return Json(documents.Where(d => (d.GetType().GetProperty(field).GetValue(d, null) as string ?? "").Contains(text)).ToList(), JsonRequestBehavior.AllowGet);
        }
    }

    public class LogAttributeController : Controller
    {
        [ExceptionLog]
        public ActionResult Parse(string id)
        {
            try
            {
                // A non-numeric id throws FormatException, which is wrapped; the tests expect the
                // exception log to hold the inner parse failure and no entry that says "wrapped".
                return Content(int.Parse(id).ToString());
            }
            catch (FormatException e)
            {
                throw new InvalidOperationException("wrapped", e);
            }
        }
    }
}
