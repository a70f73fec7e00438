/*
 * CreateDatabase builds the SQLite schema and seeds three products at application start.
 * ShopContext and AuditContext then each open their own connection to that file and add themselves
 * to SiteContext.Created. ShopController takes the request-scoped contexts from the dependency
 * resolver, so the DBCommit filter sees the same instances the action changed. Contexts later
 * reports whether each context was disposed and what state its connection was left in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SQLite;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using NBlock.Core.ORM.EF;
using NBlock.MVCControl.Filters;

namespace NBlock.Web.Tests
{
    // The test site's data: two EF6 contexts on one SQLite file in the site folder.
    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }

    public class AuditEntry
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// CHARINDEX(find, text[, start]), 1-based and 0 when not found, which the EF6 SQLite provider
    /// asks for string Contains and which plain SQLite lacks.
    /// </summary>
    [SQLiteFunction(Name = "CHARINDEX", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class CharIndexFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            // If either the search string or the subject is null or DBNull, the result is SQL
            // NULL.
            if (args[0] == null || args[1] == null || args[0] is DBNull || args[1] is DBNull)
                return null;
            // The optional start is 1-based and clamped to the first character, so start 3 becomes
            // index 2, and 0 or a negative start becomes 0.
            int start = args.Length > 2 ? Math.Max(Convert.ToInt32(args[2]) - 1, 0) : 0;
            // CHARINDEX('pp', 'apple') is IndexOf 1 plus 1, which is 2; a miss gives -1 + 1, which
            // is 0.
            return ((string)args[1]).IndexOf((string)args[0], start, StringComparison.Ordinal) + 1;
        }
    }

    public abstract class SiteContext : DbContextBase
    {
        /// <summary>Every context made, with its connection, so a test can see what became of them.</summary>
        public static readonly List<SiteContext> Created = new List<SiteContext>();
        public readonly DbConnection Connection;
        public bool Disposed;

        protected SiteContext(DbConnection connection) : base(connection, false)
        {
            Connection = connection;
            // The add is locked because request threads can create contexts at the same time; the
            // list keeps every context for the life of the app domain.
            lock (Created) Created.Add(this);
        }

        /// <summary>
        /// The file lives in the application root, which is the temporary folder that Site copies
        /// the site into.
        /// </summary>
        public static string DatabasePath { get { return HttpRuntime.AppDomainAppPath + "shop.db"; } }

        public static void CreateDatabase()
        {
            // The function is registered before any context runs a query, so LINQ string Contains
            // can use CHARINDEX.
            SQLiteFunction.RegisterFunction(typeof(CharIndexFunction));
            // Null initializers stop EF from creating or checking the schema; the script below
            // supplies the tables.
            Database.SetInitializer<ShopContext>(null);
            Database.SetInitializer<AuditContext>(null);
            using (var connection = new SQLiteConnection("Data Source=" + DatabasePath))
            {
                connection.Open();
                // CREATE TABLE has no IF NOT EXISTS, so this script fails on a shop.db that
                // already has the tables, and it can run only once per fresh site folder.
                using (var command = new SQLiteCommand("CREATE TABLE Product (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, Price NUMERIC);"
                    + "CREATE TABLE AuditEntry (Id INTEGER PRIMARY KEY AUTOINCREMENT, Text TEXT);", connection))
                    command.ExecuteNonQuery();
            }
            using (var shop = new ShopContext())
            {
                shop.Products.Add(new Product { Name = "apple", Price = 3 });
                shop.Products.Add(new Product { Name = "pear", Price = 5 });
                shop.Products.Add(new Product { Name = "pineapple", Price = 12 });
                shop.SaveChanges();
            }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Table names stay singular, so Product and AuditEntry map to the tables created
            // above.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
        }

        protected override void Dispose(bool disposing)
        {
            Disposed = true;
            base.Dispose(disposing);
        }
    }

    public class ShopContext : SiteContext
    {
        public ShopContext() : base(new SQLiteConnection("Data Source=" + DatabasePath)) { }
        public DbSet<Product> Products { get; set; }
    }

    public class AuditContext : SiteContext
    {
        public AuditContext() : base(new SQLiteConnection("Data Source=" + DatabasePath)) { }
        public DbSet<AuditEntry> Entries { get; set; }
    }

    public class ShopController : Controller
    {
        private T Context<T>() where T : DbContextBase
        {
            // Single fails unless exactly one resolved context has type T; both contexts are bound
            // to DbContextBase, so the resolver gives one of each.
            return DependencyResolver.Current.GetServices<DbContextBase>().OfType<T>().Single();
        }

        [DBCommit]
        public ActionResult Add(string name, bool fail = false)
        {
            Context<ShopContext>().Products.Add(new Product { Name = name, Price = 9.5m });
            var audit = Context<AuditContext>();
            audit.Entries.Add(new AuditEntry { Text = "added " + name });
            // The audit connection is opened by hand and left open when the action returns or
            // throws; Contexts reports what state it ends in.
            audit.Database.Connection.Open();
            // When fail is set, the exception is thrown while both contexts hold unsaved adds, and
            // Count then shows whether either add was stored.
            if (fail)
                throw new InvalidOperationException("rolled back");
            return Content("ok");
        }

        public ActionResult Count(string name)
        {
            // Fresh contexts are used rather than the request's, so the counts read what reached
            // the file; the output is "products,audit entries".
            using (var shop = new ShopContext())
            using (var audit = new AuditContext())
                return Content(shop.Products.Count(p => p.Name == name) + "," + audit.Entries.Count(e => e.Text == "added " + name));
        }

        /// <summary>Contexts made so far: disposed and connection state of each.</summary>
        public ActionResult Contexts()
        {
            lock (SiteContext.Created)
                return Content(string.Join(";", SiteContext.Created.Select(c => c.GetType().Name + ":" + c.Disposed + ":" + c.Connection.State)));
        }
    }
}
