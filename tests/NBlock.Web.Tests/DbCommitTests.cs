/*
 * Checks the DBCommit filter through the Shop routes: a successful add becomes visible in both the
 * shop and the audit store, and the Contexts page reports both contexts as Closed. An add whose
 * action throws leaves both stores without the new name.
 */
using Xunit;

namespace NBlock.Web.Tests
{
    [Collection("Site")]
    public class DbCommitTests
    {
        private readonly Site _Site;
        public DbCommitTests(Site site) { _Site = site; }

        [Fact]
        public void DBCommit_saves_every_context_after_the_action_and_disposes_them_after_the_result()
        {
            Assert.Equal("ok", _Site.Get("/Shop/Add", "name=pen").Body);
            // "1,1" means the added name is found once in each of the two stores.
            Assert.Equal("1,1", _Site.Get("/Shop/Count", "name=pen").Body);
            Assert.Contains("ShopContext:True:Closed;AuditContext:True:Closed", _Site.Get("/Shop/Contexts").Body);
        }

        [Fact]
        public void DBCommit_saves_nothing_when_the_action_throws()
        {
            // fail=true makes the action throw, so the request ends with status 500 and the Count
            // that follows expects nothing saved.
            Assert.Equal(500, _Site.Get("/Shop/Add", "name=ink&fail=true").Status);
            Assert.Equal("0,0", _Site.Get("/Shop/Count", "name=ink").Body);
        }
    }
}
