/*
 * The test model: entity classes, an ObjectContext over the embedded TestModel metadata, a session
 * type, and TestDatabase, which owns a temporary SQLite file. TestDatabase's static constructor
 * hooks resource resolution and builds the schema before the connection string is first used, and
 * Reset drops and recreates the tables and the view. Customer and VipCustomer share the Customer
 * table, which has the Kind and nullable Level columns for them.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Data.SQLite;
using System.IO;
using Enterprise.Framework.DomainModel;

namespace Enterprise.Framework.Tests
{
    // The application's model: TestModel.csdl/.ssdl/.msl mapped onto a SQLite file.
    public class Customer : IEntity
    {
        /// <summary>
        /// Orders starts empty, so a customer loaded without Include has an empty collection, not
        /// null.
        /// </summary>
        public Customer() { Orders = new List<Order>(); }
        public long Id { get; set; }
        public string Name { get; set; }
        public ICollection<Order> Orders { get; set; }
    }

    public class VipCustomer : Customer
    {
        public long Level { get; set; }
    }

    public class Order : IEntity
    {
        public long Id { get; set; }
        public long CustomerId { get; set; }
        public double Amount { get; set; }
        public Customer Customer { get; set; }
    }

    public class CustomerSummary
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public long OrderCount { get; set; }
    }

    public class Unmapped : IEntity
    {
    }

    public class TestEntities : ObjectContext
    {
        public TestEntities() : base(TestDatabase.ConnectionString, "TestEntities")
        {
            // Navigation properties are filled only by Include, never on first access.
            ContextOptions.LazyLoadingEnabled = false;
        }

        /// <summary>
        /// Each read calls CreateObjectSet; there is no VipCustomer set, so derived customers go
        /// through Customers.
        /// </summary>
        public ObjectSet<Customer> Customers { get { return CreateObjectSet<Customer>(); } }
        public ObjectSet<Order> Orders { get { return CreateObjectSet<Order>(); } }
        public ObjectSet<CustomerSummary> CustomerSummaries { get { return CreateObjectSet<CustomerSummary>(); } }
    }

    /// <summary>
    /// The session names its own type as the second type argument.
    /// </summary>
    public class TestSession : DomainSession<TestEntities, TestSession>
    {
    }

    /// <summary>
    /// The host's part: a fresh SQLite file, and the schema resources that Mono's System.Data.Entity
    /// lacks, answered from EntityFramework.dll, which carries resources of the same names.
    /// </summary>
    public static class TestDatabase
    {
        /// <summary>
        /// A new Guid gives each test run its own file in the temp folder; the name is fixed once
        /// per process.
        /// </summary>
        public static readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "backend-domain-" + Guid.NewGuid().ToString("N") + ".db");

        public static string ConnectionString
        {
            get
            {
                const string model = "res://Enterprise.Framework.Tests/TestModel.";
                return "metadata=" + model + "csdl|" + model + "ssdl|" + model + "msl;provider=System.Data.SQLite;"
                    + "provider connection string='Data Source=" + Path + "'";
            }
        }

        static TestDatabase()
        {
            AppDomain.CurrentDomain.ResourceResolve += (sender, e) =>
                e.Name.StartsWith("System.Data.Resources.") ? typeof(System.Data.Entity.DbContext).Assembly : null;
            Reset();
        }

        public static void Reset()
        {
            using (var connection = new SQLiteConnection("Data Source=" + Path))
            {
                connection.Open();
                // The view goes first and Order before Customer, since Order references Customer;
                // Order is bracketed because ORDER is an SQL keyword, and the view counts each
                // customer's orders in a subquery.
                Execute(connection, @"DROP VIEW IF EXISTS CustomerSummary; DROP TABLE IF EXISTS [Order]; DROP TABLE IF EXISTS Customer;
                    CREATE TABLE Customer (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT NOT NULL, Kind TEXT NOT NULL, Level INTEGER);
                    CREATE TABLE [Order] (Id INTEGER PRIMARY KEY AUTOINCREMENT, CustomerId INTEGER NOT NULL REFERENCES Customer(Id), Amount REAL NOT NULL);
                    CREATE VIEW CustomerSummary AS SELECT c.Id, c.Name, (SELECT COUNT(*) FROM [Order] o WHERE o.CustomerId = c.Id) AS OrderCount FROM Customer c;");
            }
        }

        public static long Scalar(string sql)
        {
            using (var connection = new SQLiteConnection("Data Source=" + Path))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                    return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        static void Execute(SQLiteConnection connection, string sql)
        {
            using (var command = new SQLiteCommand(sql, connection))
                command.ExecuteNonQuery();
        }
    }
}
