/*
 * Extension methods that emit page markup: stylesheet and script tags, plus grid-row edit and
 * delete links and javascript: URLs that open dialogs or send AJAX calls. ConvertActionUrl is the
 * shared step that turns a bare action name into a routed URL. The edit, delete, dialog and AJAX
 * helpers all pass their action through it. GridRowEditLink builds its href from OpenDialog, so
 * both share the same dialog call format.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace NBlock.MVCControl
{
    public static class LinkExtensions
    {
        public static MvcHtmlString Css(this HtmlHelper html, Theme theme,params string[] cssfilename)
        {
            if (cssfilename != null)
            {
                // The theme enum's name becomes a folder, so Theme.Blue with "site" resolves to
                // ~/Content/themes/Blue/site.css.
                string cssDir = "~/Content/themes/" + theme;
                string html_link = "<link href=\"{0}\" rel=\"Stylesheet\" type=\"text/css\" />";
                StringBuilder sb = new StringBuilder();
                foreach (var filename in cssfilename)
                    sb.AppendFormat(html_link, UrlHelper.GenerateContentUrl(cssDir + "/" + filename + ".css", html.ViewContext.HttpContext));
                return MvcHtmlString.Create(sb.ToString());
            }
            return MvcHtmlString.Empty;
        }
        public static MvcHtmlString Css(this HtmlHelper html, params string[] cssfilename)
        {
            // Overload that uses Theme.Blue for the theme folder.
            return html.Css(Theme.Blue, cssfilename);
        }
        public static MvcHtmlString Js(this HtmlHelper html, params string[] jsKeys)
        {
            if (jsKeys != null)
            {
                string jsDir= "~/Scripts/";
                string html_link = "<script src='{0}' type='text/javascript'></script>";
                StringBuilder sb = new StringBuilder();
                foreach (var jsKey in jsKeys)
                    sb.AppendFormat(html_link, UrlHelper.GenerateContentUrl(jsDir + "/" + jsKey + ".js", html.ViewContext.HttpContext));
                return MvcHtmlString.Create(sb.ToString());
            }
            return MvcHtmlString.Empty;
        }

        public static string GridRowEditLink(this UrlHelper url, string formTitle = "编辑信息", string actionUrl="Edit", object options = null)
        {
            StringBuilder htmlOutput = new StringBuilder();
            actionUrl = url.ConvertActionUrl(actionUrl);
            // Adds the id placeholder with "&" when the URL already has a query string and with
            // "?" otherwise. For example, "/a/Edit" gives "/a/Edit?id=${Id}". The ${Id} text is
            // written into the markup literally.
            string targetURL = actionUrl + (actionUrl.IndexOf("?") >= 0 ? "&id=${Id}" : "?id=${Id}");
            htmlOutput.AppendFormat("<a href=\"{0}\" class=\"imgbtn2\">", url.OpenDialog(targetURL, formTitle, options));
            htmlOutput.Append("<span class=\"Edit\">编辑</span></a>&nbsp;");
            return htmlOutput.ToString();
        }
        public static string GridRowDeleteLink(this UrlHelper url, string fieldName = "", string actionUrl = "Delete")
        {
            StringBuilder htmlOutput = new StringBuilder();
            actionUrl = url.ConvertActionUrl(actionUrl);
            string targetURL = actionUrl + (actionUrl.IndexOf("?") >= 0 ? "&id=${Id}" : "?id=${Id}");
            // A given field name becomes a ${field} placeholder in the confirmation text; an empty
            // name falls back to the fixed label 该记录.
            if (!string.IsNullOrEmpty(fieldName))
                fieldName = "${" + fieldName + "}";
            else fieldName = "该记录";
            htmlOutput.AppendFormat("<a href=\"javascript:DeleteRecord('{0}','{1}')\" class=\"imgbtn2\">", HttpUtility.UrlDecode(targetURL),fieldName);
            htmlOutput.Append("<span class=\"Delete\">删除</span></a>&nbsp;");
            return htmlOutput.ToString();
        }
        public static string GridRowClientDeleteLink(this UrlHelper url, string idField = "${Id}", string gridId = "")
        {
            StringBuilder htmlOutput = new StringBuilder();
            // Neither value is changed or quoted beyond the single quotes in this format, and the
            // default idField is the literal ${Id} placeholder.
            htmlOutput.AppendFormat("<a href=\"javascript:DeleteClientItem('{0}','{1}')\" class=\"imgbtn2\">",idField,gridId);
            htmlOutput.Append("<span class=\"Delete\">删除</span></a>&nbsp;");
            return htmlOutput.ToString();
        }
        /// <summary>
        /// 打开对话框
        /// </summary>
        /// <param name="url"></param>
        /// <param name="actionUrl">操作地址</param>
        /// <param name="formTitle">对话框标题</param>
        /// <param name="options">对话框选项</param>
        /// <returns></returns>
        public static MvcHtmlString OpenDialog(this UrlHelper url, string actionUrl, string formTitle, object options=null)
        {
            StringBuilder htmlOutput = new StringBuilder();
            actionUrl = url.ConvertActionUrl(actionUrl);
            htmlOutput.AppendFormat("javascript:OpenFormDialog('{0}','{1}'", HttpUtility.UrlDecode(actionUrl),formTitle);
            if (options != null)
            {
                // The options are serialized to JSON and every double quote is removed, so the
                // text can sit inside a double-quoted href. For example, new { width = 500 }
                // becomes {width:500}.
                htmlOutput.AppendFormat(",{0}",new JavaScriptSerializer().Serialize(options).Replace("\"",""));
            }
            htmlOutput.Append(")");
            return MvcHtmlString.Create(htmlOutput.ToString());
        }
        /// <summary>
        /// 远程访问
        /// </summary>
        /// <param name="url"></param>
        /// <param name="actionUrl"></param>
        /// <param name="prompt"></param>
        /// <param name="data"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static MvcHtmlString AajxTodo(this UrlHelper url, string actionUrl, string prompt = "", string data = "{}" , string callback = "ajaxCallBack")
        {
            StringBuilder htmlOutput = new StringBuilder();
            // The URL and prompt are wrapped in single quotes, while data and callback go in
            // unquoted, so they must be valid script expressions such as {} and a function name.
            htmlOutput.AppendFormat("javascript:ajaxTodo('{0}',{1},{2},'{3}')", HttpUtility.UrlDecode(url.ConvertActionUrl(actionUrl)), data, callback,prompt);
            return MvcHtmlString.Create(htmlOutput.ToString());
        }
        public static string ConvertActionUrl(this UrlHelper url, string actionUrl)
        {
            // Null, empty or any text with a '/' is returned unchanged as an existing URL. Only a
            // bare name like "Edit" goes through url.Action, which resolves it against the current
            // route's controller.
            if (!string.IsNullOrEmpty(actionUrl) && !actionUrl.Contains('/'))
                actionUrl = url.Action(actionUrl);
            return actionUrl;
        }
        /// <summary>
        /// The action is the called method's name, resolved on TController (its name less
        /// "Controller"). The body must be a method call or the cast throws.
        /// </summary>
        public static string ActionLink<TController>(this UrlHelper urlHelper,
                Expression<Action<TController>> operation) where TController : Controller
        {
            string action = ((MethodCallExpression)operation.Body).Method.Name;
            string controller = typeof(TController).Name;
            // Strips the conventional suffix, so HomeController becomes "Home"; a type name
            // without the suffix is used as it is.
            if (controller.EndsWith("Controller"))
                controller = controller.Substring(0, controller.Length - "Controller".Length);
            return urlHelper.Action(action, controller);
        }
    }
}
