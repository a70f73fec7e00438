/*
 * Integration tests of DomainSession and its entity and view repositories against TestDatabase's
 * SQLite file. The constructor, run anew for each test, rebuilds the schema and seeds Carol, Alice
 * and Bob as customers and Dave as a VIP customer with two orders of 10 and 20. Checks go through
 * TestDatabase.Scalar on its own connection, so they see only what has reached the database. The
 * collection keeps these tests from running in parallel, since every test shares and resets that
 * one file.
 */
using System.Linq;
using System.Threading;
using Enterprise.Framework.Core.Exceptions;
using Enterprise.Framework.DomainModel;
using Enterprise.Framework.DomainModel.Specifications;
using Xunit;

namespace Enterprise.Framework.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside any other collection.
    /// </summary>
    [CollectionDefinition("TestDatabase", DisableParallelization = true)]
    public class TestDatabaseCollection { }

    [Collection("TestDatabase")]
    public class DomainSessionTests
    {
        public DomainSessionTests()
        {
            TestDatabase.Reset();
            // Two SaveChanges calls, because the orders need vip.Id, which the database assigns
            // during the first one.
            using (var session = TestSession.CreateNewSession())
            {
                var customers = session.CreateEntityRepository<Customer>();
                foreach (var name in new[] { "Carol", "Alice", "Bob" })
                    customers.Add(new Customer { Name = name });
                var vip = new VipCustomer { Name = "Dave", Level = 2 };
                // VipCustomer is reached through the Customer set, since TestEntities has no set
                // of its own for it.
                session.CreateEntityRepository<VipCustomer, Customer>().Add(vip);
                session.SaveChanges();

                var orders = session.CreateEntityRepository<Order>();
                orders.Add(new Order { CustomerId = vip.Id, Amount = 10 });
                orders.Add(new Order { CustomerId = vip.Id, Amount = 20 });
                session.SaveChanges();
            }
        }

        static ISpecification<Customer> Named(string name)
        {
            return Specification<Customer>.Create(o => o.Name == name);
        }

        [Fact]
        public void CurrentSession_is_one_per_frame_context_until_disposed()
        {
            var current = TestSession.CurrentSession;
            Assert.Same(current, TestSession.CurrentSession);
            current.CreateEntityRepository<Customer>().Add(new Customer { Name = "Erin" });
            // A new session is separate from the current one, and disposing it leaves the current
            // session and its pending Erin untouched.
            var other = TestSession.CreateNewSession();
            Assert.NotSame(current, other);
            other.Dispose();
            TestSession.CurrentSession.SaveChanges();
            Assert.Equal(1, TestDatabase.Scalar("SELECT COUNT(*) FROM Customer WHERE Name = 'Erin'"));

            IDomainSession onOtherThread = null;
            // With the per-thread ThreadFrameContext in App.config, another thread gets its own
            // current session.
            var thread = new Thread(() => onOtherThread = TestSession.CurrentSession);
            thread.Start();
            thread.Join();
            Assert.NotSame(current, onOtherThread);

            current.Dispose();
            // Once disposed, the current session is replaced by a new one on the next read.
            Assert.NotSame(current, TestSession.CurrentSession);
        }

        [Fact]
        public void Add_update_and_delete_reach_the_database_on_SaveChanges()
        {
            using (var session = TestSession.CreateNewSession())
            {
                var customers = session.CreateEntityRepository<Customer>();
                customers.Add(new Customer { Name = "Erin" });
                // Add only queues the entity; nothing reaches the database before SaveChanges.
                Assert.Equal(0, TestDatabase.Scalar("SELECT COUNT(*) FROM Customer WHERE Name = 'Erin'"));
                session.SaveChanges();
                // A plain Customer is stored with 'C' in the Kind column.
                Assert.Equal(1, TestDatabase.Scalar("SELECT COUNT(*) FROM Customer WHERE Name = 'Erin' AND Kind = 'C'"));

                var bob = customers.Get(Named("Bob"));
                bob.Name = "Robert";
                customers.Update(bob);
                customers.Delete(customers.Get(Named("Alice")));
                session.SaveChanges();

                Customer carol;
                // Carol is loaded by a session that is disposed at once, and Update in this
                // session still saves the change.
                using (var other = TestSession.CreateNewSession())
                    carol = other.CreateEntityRepository<Customer>().Get(Named("Carol"));
                carol.Name = "Caroline";
                customers.Update(carol);
                session.SaveChanges();
            }
            Assert.Equal(1, TestDatabase.Scalar("SELECT COUNT(*) FROM Customer WHERE Name = 'Robert'"));
            Assert.Equal(1, TestDatabase.Scalar("SELECT COUNT(*) FROM Customer WHERE Name = 'Caroline'"));
            Assert.Equal(0, TestDatabase.Scalar("SELECT COUNT(*) FROM Customer WHERE Name IN ('Alice', 'Bob')"));
        }

        [Fact]
        public void Entity_repository_queries_sorts_pages_counts_and_includes()
        {
            using (var session = TestSession.CreateNewSession())
            {
                var customers = session.CreateEntityRepository<Customer>();
                // Four rows: the three customers plus Dave, since the base set includes derived
                // VIP customers.
                Assert.Equal(4, customers.GetAll().Count());
                Assert.Null(customers.Get(Named("Nobody")));
                Assert.Equal(new[] { "Bob" }, customers.Query(Named("Bob")).Select(o => o.Name));
                // A null specification applies no filter.
                Assert.Equal(new[] { "Alice", "Bob", "Carol", "Dave" }, customers.Query(null, o => o.Name).Select(o => o.Name));
                Assert.Equal(new[] { "Dave", "Carol", "Bob", "Alice" }, customers.Query(null, "Name", false).Select(o => o.Name));
                Assert.Equal(new[] { "Bob", "Alice" }, customers.Query(Named("Bob").Or(Named("Alice")), "Name", false).Select(o => o.Name));
                Assert.True(customers.Exists(Named("Carol")));
                Assert.Equal(2, customers.Count(Named("Carol").Or(Named("Dave"))));

                var vips = session.CreateEntityRepository<VipCustomer, Customer>();
                Assert.Equal(2, vips.GetAll().Single().Level);
                // Lazy loading is off in TestEntities, so without Include the orders stay empty;
                // with it they sum to 10 + 20 = 30.
                Assert.Empty(vips.Get(Specification<VipCustomer>.Create(o => o.Level == 2)).Orders);
                var dave = vips.Include("Orders").Get(Specification<VipCustomer>.Create(o => o.Level == 2));
                Assert.Equal(30, dave.Orders.Sum(o => o.Amount));

                // @p0 and @p1 take the arguments in order; the statement runs at once and returns
                // the rows changed, with no SaveChanges needed.
                Assert.Equal(1, customers.ExecuteSQL("UPDATE Customer SET Name = @p0 WHERE Name = @p1", "Caroline", "Carol"));
                Assert.Equal(1, TestDatabase.Scalar("SELECT COUNT(*) FROM Customer WHERE Name = 'Caroline'"));
            }
        }

        [Fact]
        public void View_repository_reads_and_pages_the_view()
        {
            using (var session = TestSession.CreateNewSession())
            {
                var summaries = session.CreateViewRepository<CustomerSummary>();
                Assert.Equal(2, summaries.Objects.Single(o => o.Name == "Dave").OrderCount);
                Assert.Equal(4, summaries.GetAll().Count());
                // Ids follow the seeding order, and this expects Alice to have Id 2.
                Assert.Equal("Alice", summaries.Get(Specification<CustomerSummary>.Create(o => o.OrderCount == 0 && o.Id == 2)).Name);
                Assert.Equal(3, summaries.Count(Specification<CustomerSummary>.Create(o => o.OrderCount == 0)));
                Assert.False(summaries.Exists(Specification<CustomerSummary>.Create(o => o.OrderCount > 2)));

                var pager = new PagerCondition { PageSize = 3, CurrentPage = 2, IsGetRecordCount = true };
                // Sorted by name, page 2 of size 3 skips Alice, Bob and Carol and leaves Dave,
                // while RecordCount counts all 4 rows.
                Assert.Equal(new[] { "Dave" }, summaries.Query(null, pager, o => o.Name).Select(o => o.Name));
                Assert.Equal(4, pager.RecordCount);
                pager = new PagerCondition { PageSize = 2, CurrentPage = 1, IsGetRecordCount = true };
                var noOrders = Specification<CustomerSummary>.Create(o => o.OrderCount == 0);
                // The three customers without orders, sorted by descending name, are Carol, Bob,
                // Alice; page 1 of size 2 holds Carol and Bob, and page 2 holds Alice.
                Assert.Equal(new[] { "Carol", "Bob" }, summaries.Query(noOrders, pager, "Name", false).Select(o => o.Name));
                Assert.Equal(3, pager.RecordCount);
                Assert.Equal(new[] { "Alice" }, summaries.Query(noOrders, new PagerCondition { PageSize = 2, CurrentPage = 2 }, o => o.Name, false).Select(o => o.Name));
            }
        }

        [Fact]
        public void A_context_without_the_object_set_gives_FrameException()
        {
            using (var session = TestSession.CreateNewSession())
            {
                // Unmapped has no object set in TestEntities, and the error names both the context
                // type and the entity type.
                var error = Assert.Throws<FrameException>(() => session.CreateEntityRepository<Unmapped>());
                Assert.Contains(typeof(TestEntities).FullName, error.Message);
                Assert.Contains(typeof(Unmapped).FullName, error.Message);
            }
        }
    }
}
