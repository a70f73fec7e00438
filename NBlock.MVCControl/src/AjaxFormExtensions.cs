/*
 * Extension methods for views that open POST forms with preset attributes and render fixed button
 * bars for those forms. Both form helpers fill in default attributes only when the caller passes
 * no attribute dictionary. When no controller is named, they use the current route's controller,
 * then hand off to the stock BeginForm, so the returned MvcForm must be disposed (a using block)
 * to write the closing tag. The two bar helpers build static HTML through TagBuilder and return it
 * as already-encoded markup.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.Mvc.Html;

namespace NBlock.MVCControl
{
    public static class AjaxFormExtensions
    {
        public static MvcForm nbAjaxBeginForm(this HtmlHelper htmlHelper, string actionName = "Save",
            string controllerName = "", IDictionary<string, object> htmlAttributes = null)
        {
            // Defaults apply only when no dictionary is given; a caller-supplied dictionary is
            // used as is, without the validation class or the onsubmit hook.
            if (htmlAttributes == null)
            {
                htmlAttributes = new Dictionary<string, object>();
                htmlAttributes.Add("class", "pageForm required-validate");
                htmlAttributes.Add("onsubmit", "return validateCallback(this);");
            }

            // An empty controller name makes the form post back to the controller that rendered
            // the view, read from its route data.
            if (string.IsNullOrEmpty(controllerName))
                controllerName = htmlHelper.ViewContext.RouteData.Values["controller"].ToString();

            return htmlHelper.BeginForm(actionName ?? "Save", controllerName, FormMethod.Post, htmlAttributes);
        }

        public static MvcForm nbAjaxImportBeginForm(this HtmlHelper htmlHelper, string actionName = "Import",
            string controllerName = "", IDictionary<string, object> htmlAttributes = null)
        {
            // The multipart encoding lets the import form upload files; a caller-supplied
            // dictionary replaces it entirely.
            if (htmlAttributes == null)
            {
                htmlAttributes = new Dictionary<string, object>();
                htmlAttributes.Add("enctype", "multipart/form-data");
            }

            if (string.IsNullOrEmpty(controllerName))
                controllerName = htmlHelper.ViewContext.RouteData.Values["controller"].ToString();

            return htmlHelper.BeginForm(actionName ?? "Import", controllerName, FormMethod.Post,
                htmlAttributes);
        }

        public static MvcHtmlString DWZFormBar(this HtmlHelper htmlHelper)
        {
            string btnSave = @"
                <li>
                    <div class=""buttonActive"">
                        <div class=""buttonContent"">
                            <button type=""submit"">保存</button>
                        </div>
                    </div>
                </li>";
            string btnCancel = @"
                <li>
                    <div class=""button"">
                        <div class=""buttonContent"">
                            <button type=""button"" class=""close"">取消</button>
                        </div>
                    </div>
                </li>";

            // The result is a div.formBar wrapping a ul whose two items are a submit button and a
            // plain button carrying the close class.
            TagBuilder divBar = new TagBuilder("div");
            divBar.AddCssClass("formBar");

            TagBuilder ulButtons = new TagBuilder("ul");
            ulButtons.InnerHtml = btnSave + btnCancel;

            divBar.InnerHtml = ulButtons.ToString(TagRenderMode.Normal);

            return new MvcHtmlString(divBar.ToString(TagRenderMode.Normal));
        }

        public static MvcHtmlString nbFormBar(this HtmlHelper htmlHelper)
        {
            // The links point at javascript:; so clicking them navigates nowhere; they carry fixed
            // ids and no click target of their own.
            string btnSave = "<a id=\"btnSave\" class=\"button\" href=\"javascript:;\"><span>保　存</span></a>";
            string btnCancel = "<a id=\"btnCancel\" class=\"button\" href=\"javascript:;\"><span>取　消</span></a>";

            TagBuilder divBar = new TagBuilder("div");
            divBar.AddCssClass("buttonpanel");
            divBar.InnerHtml = btnSave + System.Environment.NewLine + btnCancel;

            return new MvcHtmlString(divBar.ToString(TagRenderMode.Normal));
        }
    }
}
