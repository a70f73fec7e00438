/*
 * Gives application Entity Framework contexts a common base that passes DbContext either a
 * connection-string name or an existing connection, with a flag saying whether the context owns
 * it, and adds a helper that saves a context's pending changes.
 */
using System.Data.Common;
using System.Data.Entity;

namespace NBlock.Core.ORM.EF
{
    /// <summary>
    /// 应用程序 EF 数据库上下文的基类
    /// </summary>
    public abstract class DbContextBase : DbContext
    {
        protected DbContextBase(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        protected DbContextBase(DbConnection existingConnection, bool contextOwnsConnection)
            : base(existingConnection, contextOwnsConnection)
        {
        }
    }

    public static class EFHelper
    {
        /// <summary>
        /// 提交上下文中的更改
        /// </summary>
        public static void Commit(DbContextBase context)
        {
            context.SaveChanges();
        }
    }
}
