/*
 * Tests specifications, ordering by property name, paging and domain events over 25 in-memory
 * Items. Items() gives Ids 1 to 25 and names that run the other way, so names sort opposite to
 * Ids.
 */
using System.Collections.Generic;
using System.Linq;
using Enterprise.Framework.Core.Exceptions;
using Enterprise.Framework.DomainModel;
using Enterprise.Framework.DomainModel.DomainEvents;
using Enterprise.Framework.DomainModel.Extensions;
using Enterprise.Framework.DomainModel.Repositories;
using Enterprise.Framework.DomainModel.Specifications;
using Xunit;

namespace Enterprise.Framework.Tests
{
    public class Item
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class ItemRenamed : IDomainEvent
    {
        public string Name { get; set; }
    }

    public class RenameHandler : IDomainEventHandler<ItemRenamed>
    {
        public List<string> Seen = new List<string>();
        public void Handle(ItemRenamed domainEvent) { Seen.Add(domainEvent.Name); }
    }

    public class DomainModelTests
    {
        static IQueryable<Item> Items()
        {
            // Name is 26 minus Id with two digits: Id 1 is "25", Id 25 is "01".
            return Enumerable.Range(1, 25).Select(i => new Item { Id = i, Name = (26 - i).ToString("00") }).AsQueryable();
        }

        [Fact]
        public void Specifications_combine_and_filter_a_query()
        {
            var big = Specification<Item>.Create(o => o.Id > 20);
            var even = Specification<Item>.Create(o => o.Id % 2 == 0);

            Assert.True(big.IsSatisfiedBy(new Item { Id = 21 }));
            Assert.False(big.Not().IsSatisfiedBy(new Item { Id = 21 }));
            Assert.Equal(new[] { 22, 24 }, Items().Where(big.And(even).GetExpression()).Select(o => o.Id));
            Assert.Equal(new[] { 21, 23, 25 }, Items().Where(big.AndNot(even).GetExpression()).Select(o => o.Id));
            // Ids above 20 are 5, even Ids are 12, and 22 and 24 are in both: 5 + 12 - 2 = 15.
            Assert.Equal(15, Items().Count(big.Or(even).GetExpression()));
            Assert.False(big.And(even).Not().IsSatisfiedBy(new Item { Id = 22 }));
            var hasOne = Specification<Item>.Create(o => o.Name.Any(c => c == '1'));
            // Among Ids 21 to 25 the names are "05" down to "01", so only Id 25 contains a '1'.
            Assert.Equal(new[] { 25 }, Items().Where(big.And(hasOne).GetExpression()).Select(o => o.Id));
            var named = Specification<Item>.Create(o => o.Name != null);
            // An Item with no Name fails the left side, and the call returns false without
            // StartsWith throwing on null, so the combined test stops after the left side.
            Assert.False(named.AndNot(Specification<Item>.Create(o => o.Name.StartsWith("0"))).IsSatisfiedBy(new Item()));
            // And with null gives back the same specification rather than a new composite.
            Assert.Same(big, big.And(null));
            var composite = Assert.IsAssignableFrom<ICompositeSpecification<Item>>(big.Or(even));
            Assert.Same(even, composite.Right);
        }

        [Fact]
        public void OrderBy_property_name_sorts_both_ways_and_rejects_unknown_names()
        {
            // Ascending by name the smallest name, "01", belongs to Id 25; descending gives "25",
            // which is Id 1.
            Assert.Equal(25, Items().OrderBy("Name").First().Id);
            Assert.Equal(1, Items().OrderByDescending("Name").First().Id);
            var error = Assert.Throws<FrameException>(() => Items().OrderBy("Missing"));
            Assert.Contains("Missing", error.Message);
            // The lookup is case-sensitive: "name" is refused like an unknown property.
            Assert.Throws<FrameException>(() => Items().OrderByDescending("name"));
        }

        [Fact]
        public void RepositoryExtention_pages_from_one_and_counts_when_asked()
        {
            var pager = new PagerCondition { PageSize = 10, CurrentPage = 3 };
            // Page 3 of size 10 skips 20 rows and leaves Ids 21 to 25; RecordCount stays -1 when
            // no count was asked for.
            Assert.Equal(new[] { 21, 22, 23, 24, 25 }, RepositoryExtention.Query(Items(), pager, "Id").Select(o => o.Id));
            Assert.Equal(-1, pager.RecordCount);

            pager = new PagerCondition { PageSize = 10, CurrentPage = 1, IsGetRecordCount = true };
            // Sorted by descending Id page 1 starts at 25; 25 records give 3 pages of 10, the last
            // one partial.
            Assert.Equal(25, RepositoryExtention.Query(Items(), pager, "Id", false).First().Id);
            Assert.Equal(25, pager.RecordCount);
            Assert.Equal(3, pager.PageCount);
        }

        [Fact]
        public void RaiseEvent_reaches_registered_handlers()
        {
            var handler = new RenameHandler();
            // The registration is static, so the handler stays registered after this test.
            DomainEventConatiner.RegisterEventHandler(handler);
            DomainEventHelper.RaiseEvent(new ItemRenamed { Name = "a" });
            Assert.Equal(new[] { "a" }, handler.Seen);
        }
    }
}
