/*
 * Builds form fields for ASP.NET MVC views: each nb* helper renders a label, an input control and
 * optional extra markup (an image button, or a hidden field plus lookup link), then wraps them in
 * one <p> element through nbInputHelper. Chained extension methods such as Required, Email,
 * MaxLength or ReadOnly then rewrite that markup as a string, adding CSS classes or attributes to
 * the control. They share a per-request dictionary in HttpContext.Current.Items: nbInputHelper
 * records each control's HTML under its name, and ReplaceByFun takes the first name attribute in a
 * fragment, edits the recorded control text and swaps the result back into the fragment. A
 * modifier therefore only changes a field whose control an nb* helper recorded earlier in the same
 * request under that exact name; otherwise the markup comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using System.Linq.Expressions;
using NBlock.Core;
using System.Text.RegularExpressions;
using System.Collections;
using System.Web.Script.Serialization;

namespace NBlock.MVCControl
{
    /// <summary>
    /// Every member is static and the class keeps no fields; the only shared state is the control
    /// dictionary in HttpContext.Current.Items, so every helper that records or looks up a control
    /// needs a live HTTP request.
    /// </summary>
    public static class NBInputExtensions
    {
        /// <summary>
        /// 输入文本框，格式如 标签+输入框
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="name">输入框对象名称</param>
        /// <param name="labelText">标签名称</param>
        /// <param name="value">输入框默认值</param>
        /// <param name="htmlAttributes"></param>
        /// <returns>格式如 标签+输入框</returns>
        public static MvcHtmlString nbTextBox(this HtmlHelper htmlHelper, string name, string labelText = "", object value = null, object htmlAttributes = null)
        {
            // The anonymous object is turned into a dictionary so that the dictionary overload
            // does all of the work; that overload also falls back to a new dictionary when it
            // receives null.
            return nbTextBox(htmlHelper, name, labelText, value,  HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString nbTextBox(this HtmlHelper htmlHelper, string name, string labelText, object value, IDictionary<string, object> htmlAttributes)
        {
            MvcHtmlString label = htmlHelper.Label(name, labelText);
            // A dictionary passed in by the caller is changed in place, so reusing one dictionary
            // for several fields makes the added classes pile up across them.
            var _htmlAttributes = htmlAttributes ?? new Dictionary<string, object>();
            // AddClass appends to any class the caller already gave, so a caller class "wide"
            // becomes "wide textInput".
            AddClass(_htmlAttributes, "textInput");
            MvcHtmlString control = htmlHelper.TextBox(name, value, _htmlAttributes);
            // The cache key here is the name as passed in, which is also the key ReplaceByFun
            // looks up once it reads the name attribute back from the rendered input.
            return nbInputHelper(htmlHelper, label, control, name);
        }

        /// <summary>
        /// 输入文本框，格式如 标签+输入框
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="expression">输入框对象名称</param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString nbTextBoxFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, object htmlAttributes = null)
        {
            // The arguments are named so that this call lands on the dictionary-plus-button
            // overload; a null button becomes an empty MvcHtmlString and adds no markup after the
            // control.
            return nbTextBoxFor<TModel, TProperty>(htmlHelper, expression, htmlAttributes:HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes), button: null);
        }

        /// <summary>
        /// This overload lets a caller pass raw button HTML, which is placed after the input inside
        /// the same &lt;p&gt;.
        /// </summary>
        public static MvcHtmlString nbTextBoxFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, string button, object htmlAttributes = null)
        {
            // Converts the anonymous attributes to a dictionary before handing both on to the full
            // overload.
            return nbTextBoxFor<TModel, TProperty>(htmlHelper, expression, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes), button);
        }

        public static MvcHtmlString nbTextBoxFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, IDictionary<string, object> htmlAttributes, string button)
        {
            // LabelFor takes its text from the property's metadata rather than from a
            // caller-supplied string.
            MvcHtmlString label = htmlHelper.LabelFor(expression);
            var _htmlAttributes = htmlAttributes ?? new Dictionary<string, object>();
            AddClass(_htmlAttributes, "textInput");
            MvcHtmlString control = htmlHelper.TextBoxFor(expression, _htmlAttributes);
            // The expression text, for example "Address.City" for m => m.Address.City, is the key
            // under which nbInputHelper records the control.
            string name = ExpressionHelper.GetExpressionText(expression);
            // The button string is wrapped as-is, with no HTML encoding, so it must already be
            // valid markup.
            return nbInputHelper(htmlHelper, label, control, name, MvcHtmlString.Create(button));
        }

        /// <summary>
        /// 选框窗口文本框，格式如 标签+输入框 输入框为只读，点击时弹出打开选框窗口进行选择
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="expression">输入框对象名称</param>
        /// <param name="onClick">点击图片时执行方法  eg:'openDlg()' or 'openDlg'</param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString nbButtonEditFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, string onClick, string btnClass = "", object htmlAttributes = null)
        {
            // The wrapper converts the anonymous attributes and passes onClick and btnClass
            // through unchanged.
            return nbButtonEditFor<TModel, TProperty>(htmlHelper, expression, onClick, btnClass, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString nbButtonEditFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, string onClick, string btnClass, IDictionary<string, object> htmlAttributes)
        {
            MvcHtmlString label = htmlHelper.LabelFor(expression);
            var _htmlAttributes = htmlAttributes ?? new Dictionary<string, object>();
            AddClass(_htmlAttributes, "textInput");
            // Both classes are appended, giving for example class="textInput buttonedit-input"
            // when the caller gave none.
            AddClass(_htmlAttributes, "buttonedit-input");
            // AddAttribute keeps a caller value for readonly only when its text already contains
            // "true"; any other value is overwritten with "true".
            AddAttribute(_htmlAttributes, "readonly", "true");
            MvcHtmlString control = htmlHelper.TextBoxFor(expression, _htmlAttributes);
            // The clickable part is an img element with a fixed image source; its look comes from
            // the buttonedit class plus any btnClass.
            TagBuilder button = new TagBuilder("img");
            button.MergeAttribute("align", "middle");
            button.MergeAttribute("src", "/Content/themes/Blue/images/icons/s.gif");
            button.AddCssClass("buttonedit");
            if (!string.IsNullOrWhiteSpace(onClick))
            {
                // A bare function name gets "()" appended, so "openDlg" becomes
                // onclick="openDlg()", while "openDlg('x')" already ends with ")" and is kept
                // verbatim.
                button.MergeAttribute("onclick", onClick.EndsWith(")") ? onClick : string.Format("{0}()", onClick));
            }
            // An empty or whitespace btnClass adds no class, which leaves only buttonedit on the
            // image.
            if (!string.IsNullOrWhiteSpace(btnClass))
            {
                button.AddCssClass(btnClass);
            }
            string name = ExpressionHelper.GetExpressionText(expression);
            // The img markup travels as the button argument, so it follows the read-only input
            // inside the same <p>.
            return nbInputHelper(htmlHelper, label, control, name, MvcHtmlString.Create(button.ToString()));
        }

        /// <summary>
        /// 密码文本框，格式如 标签+输入框
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="expression">输入框对象名称</param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString nbPasswordFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, object htmlAttributes = null)
        {
            // Converts the anonymous attributes to a dictionary for the overload below.
            return nbPasswordFor<TModel, TProperty>(htmlHelper, expression, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString nbPasswordFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, IDictionary<string, object> htmlAttributes)
        {
            MvcHtmlString label = htmlHelper.LabelFor(expression);
            var _htmlAttributes = htmlAttributes ?? new Dictionary<string, object>();
            AddClass(_htmlAttributes, "textInput");
            // The control is recorded under the expression text, so modifiers such as Required or
            // MinLength can later find this password input.
            MvcHtmlString control = htmlHelper.PasswordFor(expression,_htmlAttributes);
            string name = ExpressionHelper.GetExpressionText(expression);
            return nbInputHelper(htmlHelper, label, control, name);
        }

        /// <summary>
        /// 密码文本框，格式如 标签+输入框
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <param name="name">输入框对象名称</param>
        /// <param name="labelText">标签名称</param>
        /// <param name="value">输入框默认值</param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString nbPassword(this HtmlHelper htmlHelper, string name, string labelText, object value = null, IDictionary<string, object> htmlAttributes = null)
        {
            // Unlike the strongly typed version, the label text and the initial value both come
            // from the caller.
            MvcHtmlString label = htmlHelper.Label(name, labelText);
            var _htmlAttributes = htmlAttributes ?? new Dictionary<string, object>();
            AddClass(_htmlAttributes, "textInput");
            // The value is passed explicitly to Password, so any default given here is written
            // into the rendered input.
            MvcHtmlString control = htmlHelper.Password(name, value, _htmlAttributes);
            return nbInputHelper(htmlHelper, label, control, name);
        }

        /// <summary>
        /// 文本域控件，格式如 标签+输入框
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="expression">输入框对象名称</param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString nbTextAreaFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, object htmlAttributes = null)
        {
            // Converts the anonymous attributes to a dictionary for the overload below.
            return nbTextAreaFor<TModel, TProperty>(htmlHelper, expression, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString nbTextAreaFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, IDictionary<string, object> htmlAttributes)
        {
            MvcHtmlString label = htmlHelper.LabelFor(expression);
            var _htmlAttributes = htmlAttributes ?? new Dictionary<string, object>();
            // longtextInput replaces the usual textInput class, so text areas take a different CSS
            // width from single-line inputs.
            AddClass(_htmlAttributes, "longtextInput");
            // Through AddAttribute a caller's rows value is kept only when its text contains "4":
            // "10" becomes "4", but "14" stays "14".
            AddAttribute(_htmlAttributes, "rows", "4");
            MvcHtmlString control = htmlHelper.TextAreaFor(expression,_htmlAttributes);
            string name = ExpressionHelper.GetExpressionText(expression);
            // The control is recorded before the <p> tag is altered below, so later modifiers
            // still find the unchanged text-area markup.
            MvcHtmlString result = nbInputHelper(htmlHelper, label, control, name);
            // TagBuilder renders the wrapper as a bare "<p>", and text inside the text area is
            // HTML-encoded, so this replacement only reaches the wrapper and marks it nowrap.
            return MvcHtmlString.Create(result.ToHtmlString().Replace("<p>", "<p class=\"nowrap\">"));
        }

        /// <summary>
        /// 选框窗口文本框，格式如 标签+输入框 输入框为只读，点击时弹出打开选框窗口进行选择
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="expression">输入框对象名称</param>
        /// <param name="groupName">查找带回的关联组名称</param>
        /// <param name="url">打开查找窗口的链接</param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString nbLookupFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, string groupName, string url, object htmlAttributes = null)
        {
            // The hidden key field defaults to the "id" member of the lookup group.
            return  nbLookupFor(htmlHelper, expression, groupName, url, "id",HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString nbLookupFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, string groupName, string url,string lookupPk, IDictionary<string, object> htmlAttributes)
        {
            MvcHtmlString label = htmlHelper.LabelFor(expression);
            var _htmlAttributes = htmlAttributes ?? new Dictionary<string, object>();
            // The width is written as an inline style; the Line modifier later looks for this
            // exact "200px" text and swaps it for "580px".
            AddStyle(_htmlAttributes, "width", "200px");
            // The lookupgroup attribute ties the visible box to the anchor created below, which
            // carries the same group name.
            AddAttribute(_htmlAttributes, "lookupgroup", groupName);
            MvcHtmlString control = htmlHelper.TextBoxFor(expression, _htmlAttributes);
            //使控件的name为关联组名.控件原name  key=fruitGroup.name
            string controlStr = control.ToHtmlString().Replace("name=\"", string.Format("name=\"dwz.{0}.", groupName));
            //缓存控件时使用控件实际的name
            string name = string.Format("dwz.{0}.{1}", groupName, htmlHelper.ViewData.TemplateInfo.GetFullHtmlFieldName(ExpressionHelper.GetExpressionText(expression)));
            //产生查找带回开发现隐藏输入框
            MvcHtmlString hidden = htmlHelper.Hidden(string.Format("{0}.{1}", groupName, lookupPk));
            // With group "fruitGroup" and the default key, the hidden field above is named
            // "fruitGroup.id" and sits before this anchor in the same <p>.
            TagBuilder tb = new TagBuilder("a");
            tb.AddCssClass("btnLook");
            // The href is the page opened for the lookup; it is written exactly as given.
            tb.Attributes.Add("href", url);
            tb.Attributes.Add("lookupgroup", groupName);
            tb.SetInnerText("查找带回");
            // Adding a string and a TagBuilder calls its ToString, which renders the anchor with
            // its closing tag, so the extra markup is the hidden input followed by the anchor.
            return nbInputHelper(htmlHelper, label, MvcHtmlString.Create(controlStr), name, MvcHtmlString.Create(hidden.ToHtmlString()+tb));
        }

        /// <summary>
        /// The format defaults to "yyyy-MM-dd" and is applied only when the bound model value
        /// parses as a date.
        /// </summary>
        public static MvcHtmlString nbDateFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, string format = "yyyy-MM-dd", object htmlAttributes = null)
        {
            // Converts the anonymous attributes and passes the format string on unchanged.
            return nbDateFor<TModel, TProperty>(htmlHelper, expression, format, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString nbDateFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, string format, IDictionary<string, object> htmlAttributes)
        {
            MvcHtmlString label = htmlHelper.LabelFor(expression);
            var _htmlAttributes = htmlAttributes ?? new Dictionary<string, object>();
            AddClass(_htmlAttributes, "textInput");
            // formatdate is added beside textInput, so the rendered class becomes "textInput
            // formatdate" when the caller gave no class.
            AddClass(_htmlAttributes, "formatdate");
            MvcHtmlString control = htmlHelper.TextBoxFor(expression, _htmlAttributes);
            string name = ExpressionHelper.GetExpressionText(expression);
            // The control is treated as plain text so that its value can be rewritten below.
            string controlHtml = control.ToHtmlString();
            //如果有值则格式化值
            var metaData = ModelMetadata.FromLambdaExpression(expression,htmlHelper.ViewData);
            if (metaData.Model != null)
            {
                DateTime time;
                // The model's ToString output is parsed back in the current culture; a null model
                // or text that does not parse leaves the value exactly as TextBoxFor wrote it.
                if(DateTime.TryParse(metaData.Model.ToString(),out time))
                {
                    // TextBoxFor writes the value with the default date ToString, so that same
                    // text is found in the markup and swapped for the formatted one; if the two
                    // strings differ, nothing is replaced.
                    controlHtml = controlHtml.Replace(time.ToString(), time.ToString(format));
                }
            }
            // The formatted markup, not the original control, is what nbInputHelper records, so
            // later modifiers edit the reformatted input.
            return nbInputHelper(htmlHelper, label, MvcHtmlString.Create(controlHtml), name);
        }

        /// <summary>
        /// Unwraps Nullable&lt;T&gt;, so a model type of int? or SomeEnum? yields int or SomeEnum,
        /// and any other type is returned as is.
        /// </summary>
        private static Type GetNonNullableModelType(ModelMetadata modelMetadata)
        {
            Type modelType = modelMetadata.ModelType;
            Type underlyingType = Nullable.GetUnderlyingType(modelType);
            if (underlyingType != null)
            {
                modelType = underlyingType;
            }
            return modelType;
        }

        /// <summary>
        /// 枚举下拉列表控件，格式如 标签+输入框
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TEnum"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="expression">输入框对象名称</param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString nbEnumDropDownListFor<TModel, TEnum>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TEnum>> expression, object htmlAttributes = null)
        {
            //获得目标枚举
            ModelMetadata metaData = ModelMetadata.FromLambdaExpression(expression, htmlHelper.ViewData);
            // For a property of type Color? the lookup key becomes the full name of Color, not of
            // the nullable wrapper.
            Type enumType = GetNonNullableModelType(metaData);
            // The option list comes from the IEnumService registered with the MVC dependency
            // resolver; if none is resolved, GetService returns null and this call throws.
            var items = DependencyResolver.Current.GetService<IEnumService>().GetEnumDataSource(enumType.FullName);
            // A "<请选择>" placeholder is added only when the property is a nullable value type, so a
            // non-nullable enum always renders with a real option selected.
            return nbDropDownListFor(htmlHelper, expression, items, metaData.IsNullableValueType, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        /// <summary>
        /// 枚举下拉列表控件，格式如 标签+输入框
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="expression">输入框对象名称</param>
        /// <param name="enumKey"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString nbDropDownListFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, string enumKey, object htmlAttributes = null)
        {
            // Here the key is a string chosen by the caller rather than derived from the property
            // type.
            var items = DependencyResolver.Current.GetService<IEnumService>().GetEnumDataSource(enumKey);
            // allowEmpty is always true on this path, so the placeholder option is always added.
            return nbDropDownListFor(htmlHelper, expression, items, true, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString nbDropDownListFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, IList<SelectListItem> items, bool allowEmpty, IDictionary<string, object> htmlAttributes)
        {
            MvcHtmlString label = htmlHelper.LabelFor(expression);
            if (allowEmpty)
            {
                // The placeholder is inserted into the list object passed in, so whoever owns that
                // list will also see the extra first item with an empty value.
                items.Insert(0, new SelectListItem { Text = "<请选择>", Value = "" });
            }
            // No textInput class is added to drop-down lists; htmlAttributes goes to
            // DropDownListFor as given.
            MvcHtmlString control = htmlHelper.DropDownListFor(expression, items, htmlAttributes);
            string name = ExpressionHelper.GetExpressionText(expression);
            return nbInputHelper(htmlHelper, label, control, name);
        }

        public static MvcHtmlString nbDropDownList(this HtmlHelper htmlHelper, string expression, string enumType, bool allowEmpty = true, object htmlAttributes = null)
        {
            // This untyped helper returns a bare drop-down with no label, no <p> wrapper, and no
            // entry in the control cache.
            var items = DependencyResolver.Current.GetService<IEnumService>().GetEnumDataSource(enumType);
            if (allowEmpty)
            {
                items.Insert(0, new SelectListItem { Text = "<请选择>", Value = "" });
            }
            // Because nothing is recorded here, ReplaceByFun finds no cache entry for this name,
            // so modifiers leave the output unchanged unless a control with the same name was
            // recorded earlier in the request.
            return htmlHelper.DropDownList(expression, items, htmlAttributes);
        }

        /// <summary>
        /// 提供枚举类型多选控件
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="expression">输入框对象名称</param>
        /// <param name="enumType"></param>
        /// <param name="format"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString nbCheckBoxListFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper,
            Expression<Func<TModel, TProperty>> expression, string enumType,Func<object,object> format = null, object htmlAttributes = null)
        {
            // Converts the anonymous attributes to a dictionary for the overload below.
            return nbCheckBoxListFor(htmlHelper, expression, enumType, format, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString nbCheckBoxListFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper,
            Expression<Func<TModel, TProperty>> expression, string enumType, Func<object, object> format, IDictionary<string, object> htmlAttributes)
        {
            MvcHtmlString label = htmlHelper.LabelFor(expression);
            // The list markup itself comes from SCheckBoxListFor; this method only adds the label,
            // the wrapper and the cache entry.
            MvcHtmlString control = htmlHelper.SCheckBoxListFor(expression, enumType, format, htmlAttributes);
            string name = ExpressionHelper.GetExpressionText(expression);
            // The whole list markup is recorded under the expression text, and ReplaceByFun edits
            // that whole recorded text.
            return nbInputHelper(htmlHelper, label, control, name);
        }


        public static MvcHtmlString nbEnumRadioListFor<TModel, TEnum>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TEnum>> expression, Func<object, object> format = null, object htmlAttributes = null)
        {
            // The option list is keyed on the property's enum type, resolved the same way as in
            // nbEnumDropDownListFor.
            ModelMetadata metaData = ModelMetadata.FromLambdaExpression(expression, htmlHelper.ViewData);
            Type enumType = GetNonNullableModelType(metaData);
            var items = DependencyResolver.Current.GetService<IEnumService>().GetEnumDataSource(enumType.FullName);
            //假如非空无需添加空行
            bool allowEmpty = metaData.IsNullableValueType;
            // With a non-nullable enum property no "清空" item is added, so the radio list offers no
            // empty choice.
            return nbRadioListFor(htmlHelper, expression, items, allowEmpty, format, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        /// <summary>
        /// <para>
        /// 枚举单选框控件，提供一列可供选择的选项，如未选择任何项，则返回空。
        /// </para>
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="expression"></param>
        /// <param name="format">格式化显示枚举的描述性文本</param>
        /// <param name="enumKey">枚举类完整名称 如Fruit.Common.Enums.WhetherAble</param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString nbRadioListFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, string enumKey, bool allowEmpty = true, Func<object, object> format = null, object htmlAttributes = null)
        {
            // The key is the full enum class name supplied by the caller, and allowEmpty defaults
            // to true.
            var items = DependencyResolver.Current.GetService<IEnumService>().GetEnumDataSource(enumKey);
            return nbRadioListFor(htmlHelper, expression, items, allowEmpty, format, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        /// <summary>
        /// <para>
        /// 枚举单选框控件，提供一列可供选择的选项，如未选择任何项，则返回空。
        /// </para>
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="htmlHelper"></param>
        /// <param name="expression"></param>
        /// <param name="items">SelectListItem的集合</param>
        /// <param name="format">格式化显示枚举的描述性文本</param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString nbRadioListFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, IList<SelectListItem> items, bool allowEmpty, Func<object, object> format, IDictionary<string, object> htmlAttributes)
        {
            MvcHtmlString label = htmlHelper.LabelFor(expression);
            if (allowEmpty)
            {
                // The empty choice is the first item in the list passed in, and that list is
                // changed in place.
                items.Insert(0, new SelectListItem { Text = "清空", Value = "" });
            }
            // Rendering of the radio inputs is handed to SRadioListFor together with the optional
            // format callback.
            MvcHtmlString control = htmlHelper.SRadioListFor(expression, items, format, htmlAttributes);
            string name = ExpressionHelper.GetExpressionText(expression);
            return nbInputHelper(htmlHelper, label, control, name);
        }

        /// <summary>
        /// 用于两个控件分行显示输出形成一个空行的控件
        /// </summary>
        /// <param name="htmlHelper"></param>
        /// <returns></returns>
        public static MvcHtmlString nbEmptyBox(this HtmlHelper htmlHelper)
        {
            // Produces "<p></p>" with no label or control, so nothing is recorded in the cache.
            TagBuilder p = new TagBuilder("p");
            return MvcHtmlString.Create(p.ToString());
        }

        /// <summary>
        /// 将文本控件的标签添加一些文本，如必填，整型，固定长度，json对象"{required:true}"
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static MvcHtmlString Title(this IHtmlString strHtml, string title)
        {
            // The label is located by plain string search, so this works on any fragment whose
            // first label ends in "</label>".
            string str = strHtml.ToHtmlString();
            // When the fragment has no "</label>", IndexOf returns -1 and the Substring call below
            // throws ArgumentOutOfRangeException.
            int endTagIndex = str.IndexOf(@"</label>");
            // The label text starts right after the last ">" before the closing tag, which is the
            // end of the opening <label ...> tag.
            int startTagIndex = str.Substring(0, endTagIndex).LastIndexOf(">") + 1;
            // For "<p><label for=\"A\">A</label>..." and title "Name", the result is "<p><label
            // for=\"A\">Name</label>..."; the title is inserted raw, and the cache is not touched
            // because only the label changes.
            string tag = str.Substring(0, startTagIndex) + title + str.Substring(endTagIndex);
            return MvcHtmlString.Create(tag);
        }
        /// <summary>
        /// 标记文本框为必填
        /// </summary>
        /// <param name="strHtml">控件HTML</param>
        /// <returns></returns>
        public static MvcHtmlString Required(this IHtmlString strHtml)
        {
            // The class is added to the recorded control first, so the asterisk below is added
            // whether or not that step found a cached control.
            MvcHtmlString html = replaceClass(strHtml, "required");
            //加红色* 标记
            string tag = html.ToHtmlString().Replace("</p>", @"<span class=""xeasy-formItemMust"">*</span></p>");
            return MvcHtmlString.Create(tag);
        }

        /// <summary>
        /// 标记文本框是否电话
        /// </summary>
        /// <param name="strHtml">控件HTML</param>
        /// <returns></returns>
        public static MvcHtmlString Phone(this IHtmlString strHtml)
        {
            // Like the methods that follow, this only adds a CSS class to the cached control;
            // calling it twice gives the class twice, such as "textInput phone phone".
            return replaceClass(strHtml, "phone");
        }

        /// <summary>
        /// 标记文本框是否邮箱
        /// </summary>
        /// <param name="strHtml">控件HTML</param>
        /// <returns></returns>
        public static MvcHtmlString Email(this IHtmlString strHtml)
        {
            // Adds the email class through replaceClass in the same way.
            return replaceClass(strHtml, "email");
        }

        /// <summary>
        /// 标记文本框是否整数
        /// </summary>
        /// <param name="strHtml">控件HTML</param>
        /// <returns></returns>
        public static MvcHtmlString Digits(this IHtmlString strHtml)
        {
            // Adds the digits class through replaceClass in the same way.
            return replaceClass(strHtml, "digits");
        }

        /// <summary>
        /// 标记文本框是否任意数字
        /// </summary>
        /// <param name="strHtml">控件HTML</param>
        /// <returns></returns>
        public static MvcHtmlString Number(this IHtmlString strHtml)
        {
            // Adds the number class through replaceClass in the same way.
            return replaceClass(strHtml, "number");
        }

        /// <summary>
        /// 标记文本框是否数字英文
        /// </summary>
        /// <param name="strHtml">控件HTML</param>
        /// <returns></returns>
        public static MvcHtmlString Alphanumeric(this IHtmlString strHtml)
        {
            // Adds the alphanumeric class through replaceClass in the same way.
            return replaceClass(strHtml, "alphanumeric");
        }

        /// <summary>
        /// 标记文本框是否英文
        /// </summary>
        /// <param name="strHtml">控件HTML</param>
        /// <returns></returns>
        public static MvcHtmlString Lettersonly(this IHtmlString strHtml)
        {
            // Adds the lettersonly class through replaceClass in the same way.
            return replaceClass(strHtml, "lettersonly");
        }

        /// <summary>
        /// 标记文本框是否网址
        /// </summary>
        /// <param name="strHtml">控件HTML</param>
        /// <returns></returns>
        public static MvcHtmlString Url(this IHtmlString strHtml)
        {
            // Adds the url class through replaceClass in the same way.
            return replaceClass(strHtml, "url");
        }

        /// <summary>
        /// 标记控件为只读属性
        /// </summary>
        /// <param name="strHtml">控件HTML</param>
        /// <param name="IsReadOnly">默认true，false则取消只读状态</param>
        /// <returns></returns>
        public static MvcHtmlString ReadOnly(this IHtmlString strHtml, bool IsReadOnly = true)
        {
            // The edit runs on the cached control only, so the label and any button or lookup link
            // in the fragment are left as they were.
            return ReplaceByFun(strHtml, (control) =>
            {
                string tag = control;
                // Any non-empty readonly value matches, including readonly="readonly" written by
                // MVC itself, and the match ignores case.
                Match m = Regex.Match(control, @"readonly=""(?<name>[^""]+)""",RegexOptions.IgnoreCase);
                if (!m.Success)
                {
                    if (IsReadOnly)
                    {
                        // The attribute goes right before name=, so <input id="A" name="A" ...>
                        // becomes <input id="A" readonly="true" name="A" ...>.
                        tag = control.Replace("name=", string.Format("{0} name=", "readonly=\"true\""));
                    }
                }
                else
                {
                    if (!IsReadOnly)
                    {
                        // Removing the whole matched text clears the attribute, which is how
                        // ReadOnly(false) undoes the read-only state set by nbButtonEditFor.
                        tag = control.Replace(m.Groups[0].Value, "");
                    }
                }
                // When the requested state already holds, the control comes back unchanged.
                return tag;
            });
        }

        /// <summary>
        /// 标记控件为禁用属性
        /// </summary>
        /// <param name="strHtml">控件HTML</param>
        /// <param name="IsDisable">默认true，false则取消禁用状态</param>
        /// <returns></returns>
        public static MvcHtmlString Disable(this IHtmlString strHtml, bool IsDisable = true)
        {
            // The logic mirrors ReadOnly, but works on the disabled attribute; by the HTML
            // standard a disabled control is not submitted with its form.
            return ReplaceByFun(strHtml, (control) =>
            {
                string tag = control;
                // Any non-empty disabled value matches, and the match ignores case.
                Match m = Regex.Match(control, @"disabled=""(?<name>[^""]+)""", RegexOptions.IgnoreCase);
                if (!m.Success)
                {
                    if (IsDisable)
                    {
                        // The attribute is inserted before name= in the same way as readonly.
                        tag = control.Replace("name=", string.Format("{0} name=", "disabled=\"true\""));
                    }
                }
                else
                {
                    if (!IsDisable)
                    {
                        // Disable(false) removes the whole disabled attribute that was matched.
                        tag = control.Replace(m.Groups[0].Value, "");
                    }
                }
                return tag;
            });
        }

        /// <summary>
        /// 添加控件说明文字，此算法是拼接alt属性
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="altText"></param>
        /// <returns></returns>
        public static MvcHtmlString Alt(this IHtmlString strHtml, string altText)
        {
            // alt is written through replaceAttribute, so an existing alt value is replaced and a
            // missing one is added.
            return replaceAttribute(strHtml, "alt", altText);
        }

        /// <summary>
        /// 添加最大长度字符串验证，此算法是拼接maxlength属性
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static MvcHtmlString MaxLength(this IHtmlString strHtml, int length)
        {
            // Writes maxlength="n"; calling MaxLength again replaces the earlier number rather
            // than adding a second attribute.
            return replaceAttribute(strHtml, "maxlength", length.ToString());
        }

        /// <summary>
        /// 添加最小长度字符串验证，此算法是拼接minlength属性
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static MvcHtmlString MinLength(this IHtmlString strHtml, int length)
        {
            // Writes minlength="n" in the same way.
            return replaceAttribute(strHtml, "minlength", length.ToString());
        }

        /// <summary>
        /// 添加规则验证，值等于控件ID 的值，此算法是拼接equalto属性
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="controlId"></param>
        /// <returns></returns>
        public static MvcHtmlString EqualTo(this IHtmlString strHtml, string controlId)
        {
            // The id gets a "#" in front, so EqualTo("Password") yields equalto="#Password"; GetID
            // gives the id that MVC rendered for a property.
            return replaceAttribute(strHtml, "equalto", "#" + controlId);
        }

        /// <summary>
        /// 添加规则验证，值最小范围是多少 此算法是拼接min属性
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="number"></param>
        public static MvcHtmlString Min(this IHtmlString strHtml, double number)
        {
            // double.ToString uses the current culture, so 1.5 is written as "1,5" under a culture
            // that uses a comma as its decimal separator.
            return replaceAttribute(strHtml, "min", number.ToString());
        }

        /// <summary>
        /// 添加规则验证，值最大范围是多少 此算法是拼接max属性
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="number"></param>
        public static MvcHtmlString Max(this IHtmlString strHtml, double number)
        {
            // The max value is formatted with the current culture, the same as Min.
            return replaceAttribute(strHtml, "max", number.ToString());
        }

        /// <summary>
        /// 添加规则远程ajax验证 “，”分开后台字段与方法名。此算法是拼接remote属性
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static MvcHtmlString Remote(this IHtmlString strHtml, string url)
        {
            // The url string is written unchanged as the remote attribute.
            return replaceAttribute(strHtml, "remote", url);
        }

        /// <summary>
        /// 添加验证成功后执行请求获取到数据后执行的方法,“，”分开后台字段与方法名。此算法是拼接Ajax方法，和回调方法
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="url"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static MvcHtmlString AjaxTodo(this IHtmlString strHtml, string url, string callback)
        {
            // The first pass records its result in the cache, which is what lets the second pass
            // find and edit the updated control.
            MvcHtmlString html = replaceAttribute(strHtml, "ajaxTodo", url);
            return replaceAttribute(html, "callback", callback);
        }

        /// <summary>
        /// 范围时间以该时间为准小的时间验证，此算法是拼接CompareDate方法
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="controlId"></param>
        /// <returns></returns>
        public static MvcHtmlString CompareDate(this IHtmlString strHtml, string controlId)
        {
            // As with EqualTo, the id gets a "#" in front.
            return replaceAttribute(strHtml, "compareDate", "#" + controlId);
        }

        /// <summary>
        /// 页面输入框如果显示混乱加此属性使该输入框换行后强制为原来长度
        /// </summary>
        /// <param name="strHtml"></param>
        /// <returns></returns>
        public static MvcHtmlString Line(this IHtmlString strHtml)
        {
            // This replaces every "200px" in the fragment, which widens the lookup box, but the
            // cached control keeps "200px", so cache-based modifiers must run before Line or they
            // will no longer find the recorded text.
            string tag = strHtml.ToHtmlString().Replace("<p>", "<p style=\"width: 760px\">").Replace("200px", "580px");
            return MvcHtmlString.Create(tag);
        }

        /// <summary>
        /// 值不换行，标签与控件同行
        /// </summary>
        /// <param name="strHtml"></param>
        /// <returns></returns>
        public static MvcHtmlString nowrap(this IHtmlString strHtml,bool isLongInput = true)
        {
            // Only the wrapper's opening tag changes here, so the cached control still matches the
            // fragment.
            string tag = strHtml.ToHtmlString().Replace("<p>", "<p class=\"nowrap\">");
            if (isLongInput)
                return replaceClass(MvcHtmlString.Create(tag), "longtextInput");
            else
                return MvcHtmlString.Create(tag);
        }


        /// <summary>
        /// 替换或添加控件的属性和属性值
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="propName">控件的属性名，如alt</param>
        /// <param name="propValue">控件属性值，如要描述文本框的用途的文本</param>
        /// <returns></returns>
        private static MvcHtmlString replaceAttribute(IHtmlString strHtml, string propName, string propValue)
        {
            // For a match on an existing attribute only the value changes; otherwise the new
            // attribute goes in before name=.
            return ReplaceByFun(strHtml, (control) =>
            {
                string tag = control;
                // propName is placed into the pattern unescaped and the match ignores case; an
                // attribute with an empty value does not match because the value needs at least
                // one character.
                Match m = Regex.Match(control, string.Format("{0}=\"(?<name>[^\"]+)\"", propName), RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    // For maxlength="10" and propValue "20", the matched text maxlength="10"
                    // becomes maxlength="20".
                    string newValue = m.Groups[0].Value.Replace(m.Groups[1].Value, propValue);
                    tag = control.Replace(m.Groups[0].Value, newValue);
                }
                else
                {
                    // With no existing attribute, name="A" becomes maxlength="20" name="A".
                    tag = control.Replace("name=", string.Format("{0} name=", string.Format("{0}=\"{1}\"", propName, propValue)));
                }
                return tag;
            });
        }

        /// <summary>
        /// 替换html控件元素的class属性，增加或替换属性值，如添加验证必要条件
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="className"></param>
        /// <returns></returns>
        private static MvcHtmlString replaceClass(IHtmlString strHtml, string className)
        {
            // Adds to the first class attribute found; class names already present are not
            // checked, so duplicates can appear.
            return ReplaceByFun(strHtml, (control) =>
            {
                string tag = control;
                // Unlike the attribute helpers, this match is case-sensitive.
                Match m = Regex.Match(control, "class=\"(?<name>[^\"]+)\"");
                if (m.Success)
                {
                    // For class="textInput" and className "required", the result is
                    // class="textInput required".
                    string newClass = m.Groups[0].Value.Replace(m.Groups[1].Value, m.Groups[1].Value + " " + className);
                    tag = control.Replace(m.Groups[0].Value, newClass);
                }
                else
                {
                    // A control with no class attribute gets class="required" placed before its
                    // name attribute.
                    tag = control.Replace("name=", string.Format("{0} name=", "class=\"" + className + "\""));
                }
                return tag;
            });
        }


        /// <summary>
        /// 将字符串标签用对应的效果标签进行替换
        /// </summary>
        /// <param name="strHtml"></param>
        /// <param name="replaceExpression"></param>
        /// <returns></returns>
        private static MvcHtmlString ReplaceByFun(IHtmlString strHtml, Func<string, string> replaceExpression)
        {
            string html = strHtml.ToHtmlString();
            // Only the first name="..." in the fragment is used as the cache key. In a lookup
            // field that is the visible text box, cached under its "dwz." name.
            Match m = Regex.Match(html, @"name=""(?<name>[^""]+)""");
            if (m.Success)
            {
                // This name is the HTML name attribute as rendered, so it has to equal the key
                // nbInputHelper stored for the control.
                string controlName = m.Groups[1].Value;
                string cachedControl = GetCacheControl(controlName);
                // On a cache miss GetCacheControl returns an empty string, and the fragment is
                // returned untouched.
                if (!string.IsNullOrEmpty(cachedControl))
                {
                    string replacedControl = replaceExpression.Invoke(cachedControl);
                    // The swap works only if the fragment still contains the cached text exactly;
                    // any earlier change made to the control outside the cache stops the match.
                    html = html.Replace(cachedControl, replacedControl);
                    // The edited control becomes the new cache entry, so the next modifier in a
                    // chain starts from this result.
                    AddCacheControl(controlName, replacedControl);
                }
            }
            // The fragment is rebuilt as an MvcHtmlString, so Razor does not encode it again.
            return new MvcHtmlString(html);
        }

        /// <summary>
        /// 获取控件的唯一标识，避免输入框与标签名称相混乱
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="helper"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static string GetID<TModel,TProperty>(this HtmlHelper<TModel> helper,Expression<Func<TModel, TProperty>> expression)
        {
            string name = ExpressionHelper.GetExpressionText(expression);
            // Adds the template prefix and turns dots into underscores, so "Address.City" in a
            // nested template gives an id such as "Prefix_Address_City".
            return helper.ViewContext.ViewData.TemplateInfo.GetFullHtmlFieldId(name);
        }

        /// <summary>
        /// 获取控件的对象属性名
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="helper"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public static string GetName<TModel, TProperty>(this HtmlHelper<TModel> helper, Expression<Func<TModel, TProperty>> expression)
        {
            string name = ExpressionHelper.GetExpressionText(expression);
            // Returns the full field name with the template prefix, such as "Prefix.Address.City",
            // which is what MVC writes in the name attribute.
            return helper.ViewContext.ViewData.TemplateInfo.GetFullHtmlFieldName(name);
        }
        

        /// <summary>
        /// Sets an attribute while keeping a present value that already contains propValue as a
        /// substring; a value that does not contain it is overwritten, not merged.
        /// </summary>
        private static void AddAttribute(IDictionary<string, object> htmlAttributes, string propName, string propValue)
        {
            if (htmlAttributes.Keys.Contains(propName))
            {
                // The check calls ToString on the present value, so a key that maps to null throws
                // here.
                if (htmlAttributes[propName].ToString().IndexOf(propValue) < 0)
                {
                    htmlAttributes[propName] = propValue;
                }
            }
            else
            {
                htmlAttributes.Add(propName, propValue);
            }
        }

        private static void AddClass(IDictionary<string, object> htmlAttributes, string className)
        {
            if (htmlAttributes.ContainsKey("class"))
            {
                // The combined string always contains the old value, so AddAttribute below
                // overwrites the key with it: "wide" plus "textInput" gives "wide textInput".
                className = htmlAttributes["class"] + " " +  className;
            }
            AddAttribute(htmlAttributes, "class", className);
        }

        /// <summary>
        /// Adds one style rule unless the present style text already mentions the property name
        /// anywhere.
        /// </summary>
        private static void AddStyle(IDictionary<string, object> htmlAttributes, string styleName, string styleValue)
        {
            if (htmlAttributes.Keys.Contains("style"))
            {
                // The check is a substring test, so a style that contains "min-width" counts as
                // already having a width.
                if (htmlAttributes["style"].ToString().IndexOf(styleName) < 0)
                {
                    // The new rule goes in front of the present style: "color:red" becomes
                    // "width:200px;color:red".
                    htmlAttributes["style"] = string.Format("{0}:{1};", styleName, styleValue) + htmlAttributes["style"];
                }
            }
            else
            {
                // A fresh style is written without a trailing semicolon, such as "width:200px".
                htmlAttributes.Add("style", string.Format("{0}:{1}", styleName, styleValue));
            }
        }

        private static MvcHtmlString nbInputHelper(HtmlHelper htmlHelper,
            MvcHtmlString label,
            MvcHtmlString control,
            string controlName,
            MvcHtmlString button = null,
            Func<object,object> format = null)
        {
            //保存输入控件，省略对同一个控件添加效果验证进行多次替换的操作
            AddCacheControl(controlName, control.ToHtmlString());

            TagBuilder tb = new TagBuilder("p");
            // Label and control are placed as raw HTML, not encoded text, in that order.
            tb.InnerHtml = label.ToHtmlString() + control.ToHtmlString();
            if (button != null)
            {
                // Extra markup always follows the control inside the same <p>.
                tb.InnerHtml += button.ToHtmlString();
            }
            // The wrapper is rendered in full with its closing </p>, which Required relies on when
            // it adds the asterisk.
            return MvcHtmlString.Create(tb.ToString(TagRenderMode.Normal));
        }


        /// <summary>
        /// Adds or overwrites an entry, so when two fields share a name in one request, the later
        /// one replaces the earlier entry.
        /// </summary>
        private static void AddCacheControl(string key, string html)
        {
            Dictionary<string, string> cacheDic = GetCacheDic();
            if (!cacheDic.ContainsKey(key))
            {
                cacheDic.Add(key, html);
            }
            else
            {
                // Overwriting here is also how ReplaceByFun stores each edited version of a
                // control.
                cacheDic[key] = html;
            }
        }

        /// <summary>
        /// Returns the recorded HTML, or an empty string when the name was never recorded in this
        /// request.
        /// </summary>
        private static string GetCacheControl(string key)
        {
            Dictionary<string, string> cacheDic = GetCacheDic();
            if (cacheDic.ContainsKey(key))
            {
                return cacheDic[key];
            }
            return string.Empty;
        }

        /// <summary>
        /// The dictionary lives in HttpContext.Current.Items, so it is made fresh for each request
        /// and dropped when that request ends.
        /// </summary>
        private static Dictionary<string, string> GetCacheDic()
        {
            Dictionary<string, string> dic = null;
            // HttpContext.Current must not be null, so these helpers can run only while a request
            // is being served.
            if (HttpContext.Current.Items.Contains("__CacheControl"))
            {
                dic = HttpContext.Current.Items["__CacheControl"] as Dictionary<string,string>;
            }
            else
            {
                dic = new Dictionary<string, string>();
                // The new dictionary is stored at once, so every later lookup in the same request
                // gets this same instance.
                HttpContext.Current.Items.Add("__CacheControl", dic);
            }
            return dic;
        }

    }
}
