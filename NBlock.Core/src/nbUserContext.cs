/*
 * Keeps one user context per HTTP request in HttpContext.Items, created on first access, exposing
 * the client address and the logged-in user the application assigns.
 */
using System.Web;

namespace NBlock.Core
{
    /// <summary>
    /// 当前请求的用户上下文
    /// </summary>
    public class nbUserContext
    {
        private const string ItemKey = "NBlock.Core.nbUserContext";

        /// <summary>
        /// 当前请求的用户上下文
        /// </summary>
        public static nbUserContext Current
        {
            get
            {
                // HttpContext.Current is null outside a request, so Current and UserIP then throw
                // NullReferenceException.
                var items = HttpContext.Current.Items;
                // Items lives only as long as the current request, so CurrentUser starts out null
                // on every new request until the application sets it again.
                if (!items.Contains(ItemKey))
                    items[ItemKey] = new nbUserContext();
                return (nbUserContext)items[ItemKey];
            }
        }

        /// <summary>
        /// 客户端地址
        /// </summary>
        public string UserIP
        {
            get { return HttpContext.Current.Request.UserHostAddress; }
        }

        /// <summary>
        /// 当前登录用户，由应用程序在用户登录后设置，未登录时为 null
        /// </summary>
        public nbUser CurrentUser { get; set; }
    }

    /// <summary>
    /// 登录用户
    /// </summary>
    public class nbUser
    {
        public string UserId { get; set; }

        public string UserName { get; set; }
    }
}
