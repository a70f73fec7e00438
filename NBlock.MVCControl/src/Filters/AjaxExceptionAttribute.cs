/*
 * Exception filter that logs every exception raised in the decorated controller or action. For
 * Ajax requests only, it then replaces the result with a JSON failure message and marks the
 * exception handled. Non-Ajax requests keep the exception, so the normal error handling still runs
 * after logging.
 */
using System;
using System.Web.Mvc;
using NBlock.Core.Log;

namespace NBlock.MVCControl.Filters
{
    /// <summary>
    ///     Ajax异常统一处理
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AjaxExceptionAttribute : ActionFilterAttribute, IExceptionFilter
    {
        public void OnException(ExceptionContext filterContext)
        {
            WebLog.WriteException(filterContext.Exception);

            if (!filterContext.HttpContext.Request.IsAjaxRequest())
                return;

            filterContext.Result = AjaxError(filterContext.Exception.Message, filterContext);
            filterContext.ExceptionHandled = true;
        }

        /// <summary>
        ///     生成Ajax异常“返回结果”
        /// </summary>
        /// <param name="message"></param>
        /// <param name="filterContext"></param>
        /// <returns></returns>
        protected JsonResult AjaxError(string message, ExceptionContext filterContext)
        {
            if (String.IsNullOrEmpty(message))
                message = "在处理您的请求时发生异常，请刷新页面并再次尝试。";

            // Stops IIS from swapping its own custom error page in for this error response.
            filterContext.HttpContext.Response.TrySkipIisCustomErrors = true;

            AjaxMessage resultData = new AjaxMessage { IsSuccess = false, Msg = message };

            // With DenyGet, MVC refuses to write this JSON for a GET request.
            return new JsonResult
            {
                Data = resultData,
                ContentEncoding = System.Text.Encoding.UTF8,
                JsonRequestBehavior = JsonRequestBehavior.DenyGet
            };
        }
    }
}
