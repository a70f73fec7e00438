/*
 * Renders groups of checkbox or radio inputs bound to an MVC model property, with every overload
 * narrowing to one private builder, InputListInternal. The enum-based checkbox path gets its items
 * from the IEnumService resolved through DependencyResolver, while the radio path takes items from
 * the caller. Both mark an item selected when its Value appears in the property's current value
 * split on commas. Expression overloads turn the lambda into a field name, and anonymous attribute
 * objects become dictionaries. InputListInternal emits one input per item and wraps each through a
 * format callback into one concatenated HTML string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web;
using System.Linq.Expressions;
using System.Text;
using NBlock.Core;

namespace NBlock.MVCControl
{
    public static class CheckBoxListExtension
    {
        /// <summary>
        /// 使用enumtype来绑定
        /// </summary>
        /// <typeparam name="TProperty"></typeparam>
        /// <typeparam name="TModel"></typeparam>
        /// <param name="html"></param>
        /// <param name="expression"></param>
        /// <param name="enumType"></param>
        /// <param name="format"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString SCheckBoxListFor<TModel, TProperty>(this HtmlHelper<TModel> html, Expression<Func<TModel, TProperty>> expression, string enumType, Func<object, object> format = null, object htmlAttributes = null) {
            //按数据类型进行绑定
            return SCheckBoxListFor<TModel, TProperty>(html, expression, enumType, format, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        /// <summary>
        /// 使用enumtype来绑定
        /// </summary>
        /// <typeparam name="TProperty"></typeparam>
        /// <typeparam name="TModel"></typeparam>
        /// <param name="html"></param>
        /// <param name="expression"></param>
        /// <param name="enumType"></param>
        /// <param name="format"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString SCheckBoxListFor<TModel, TProperty>(this HtmlHelper<TModel> html, Expression<Func<TModel, TProperty>> expression, string enumType, Func<object, object> format, IDictionary<string, object> htmlAttributes) {
            //按数据类型进行绑定
            IList<SelectListItem> selectedItemsCollection = DependencyResolver.Current.GetService<IEnumService>()
                .GetEnumDataSource(enumType);

            // Reads the bound property's current value from the view's model through the lambda; a
            // null value leaves every item's Selected flag as the service returned it.
            var metadata = ModelMetadata.FromLambdaExpression(expression, html.ViewData);
            if (metadata.Model != null)
            {
                var rightValStr = metadata.Model.ToString();
                // Example: a model value "1,3" splits into ["1","3"], so items with Value "1" and
                // "3" get checked. A value without commas gives a one-element array, so
                // single-valued properties work too. Matching is exact string equality, so "1, 3"
                // would leave an item with Value "3" unchecked because " 3" differs.
                var arr = rightValStr.Split(",".ToCharArray());
                foreach (var item in selectedItemsCollection)
                {
                    //检测有没有选中的
                    if (arr.Contains(item.Value))
                    {
                        // Flags are only ever set to true, and the items are changed in place on
                        // the list the service returned, so items it already marked selected stay
                        // checked.
                        item.Selected = true;
                    }
                }
            }
            // Hands the marked list on; that overload derives the field name from the same
            // expression.
            return CheckBoxListFor<TModel, TProperty>(html, expression, selectedItemsCollection, format,htmlAttributes);
        }

        public static MvcHtmlString CheckBoxListFor<TModel, TProperty>(this HtmlHelper<TModel> html, Expression<Func<TModel, TProperty>> expression, IEnumerable<SelectListItem> selectList, Func<object, object> format, object htmlAttributes) {
            // Converts the anonymous attribute object to a dictionary, so that the dictionary
            // overload handles the rest.
            return CheckBoxListFor<TModel, TProperty>(html, expression, selectList, format, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString CheckBoxListFor<TModel, TProperty>(this HtmlHelper<TModel> html, Expression<Func<TModel, TProperty>> expression, IEnumerable<SelectListItem> selectList, Func<object, object> format = null, IDictionary<string, object> htmlAttributes = null) {
            // GetName throws ArgumentNullException for a null expression; otherwise m => m.Roles
            // becomes the input name "Roles".
            return CheckBoxList(html, GetName(expression), selectList, format, htmlAttributes);
        }

        public static MvcHtmlString CheckBoxList(this HtmlHelper html, string name, IEnumerable<SelectListItem> selectList, Func<object, object> format, object htmlAttributes) {
            return CheckBoxList(html, name, selectList, format, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString CheckBoxList(this HtmlHelper html, string name, IEnumerable<SelectListItem> selectList, Func<object, object> format = null, IDictionary<string, object> htmlAttributes = null) {
            // Passing true makes every input a checkbox, so several values can be posted under one
            // name.
            return InputListInternal(html, name, selectList, true, format, htmlAttributes);
        }
        #region RadioButton
        /// <summary>
        /// 使用选项列表来绑定
        /// </summary>
        /// <typeparam name="TProperty"></typeparam>
        /// <typeparam name="TModel"></typeparam>
        /// <param name="html"></param>
        /// <param name="expression"></param>
        /// <param name="items"></param>
        /// <param name="format"></param>
        /// <param name="htmlAttributes"></param>
        /// <returns></returns>
        public static MvcHtmlString SRadioListFor<TModel, TProperty>(this HtmlHelper<TModel> html, Expression<Func<TModel, TProperty>> expression, IList<SelectListItem> items, Func<object, object> format = null, object htmlAttributes = null)
        {
            return SRadioListFor(html, expression, items, format, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString SRadioListFor<TModel, TProperty>(this HtmlHelper<TModel> html, Expression<Func<TModel, TProperty>> expression, IList<SelectListItem> items, Func<object, object> format, IDictionary<string, object> htmlAttributes)
        {
            // The caller's list is not copied, so Selected flags set here stay on those
            // SelectListItem objects after the call.
            IList<SelectListItem> selectedItemsCollection = items;
            var metadata = ModelMetadata.FromLambdaExpression(expression, html.ViewData);
            if (metadata.Model != null)
            {
                var rightValStr = metadata.Model.ToString();
                var arr = rightValStr.Split(",".ToCharArray());
                foreach (var item in selectedItemsCollection)
                {
                    //检测有没有选中的
                    if (arr.Contains(item.Value))
                    {
                        item.Selected = true;
                    }
                }
            }
            // Because the attributes are already a dictionary, this resolves to the dictionary
            // overload of RadioButtonListFor.
            return RadioButtonListFor(html, expression, selectedItemsCollection, format,htmlAttributes);
        }
        public static MvcHtmlString RadioButtonList(this HtmlHelper html, string name, IEnumerable<SelectListItem> selectList, Func<object, object> format, object htmlAttributes) {
            return RadioButtonList(html, name, selectList, format, HtmlHelper.AnonymousObjectToHtmlAttributes(htmlAttributes));
        }

        public static MvcHtmlString RadioButtonList(this HtmlHelper html, string name, IEnumerable<SelectListItem> selectList, Func<object, object> format = null, IDictionary<string, object> htmlAttributes = null) {
            // Passing false makes every input a radio button sharing one name.
            return InputListInternal(html, name, selectList, false, format,htmlAttributes);
        }

        public static MvcHtmlString RadioButtonListFor<TModel, TProperty>(this HtmlHelper<TModel> html, Expression<Func<TModel, TProperty>> expression, IEnumerable<SelectListItem> selectList, Func<object, object> format, object htmlAttributes) {
            // Passes the attributes as object, so RadioButtonList's object overload converts them
            // to a dictionary.
            return RadioButtonList(html, GetName(expression), selectList, format, htmlAttributes);
        }

        public static MvcHtmlString RadioButtonListFor<TModel, TProperty>(this HtmlHelper<TModel> html, Expression<Func<TModel, TProperty>> expression, IEnumerable<SelectListItem> selectList, Func<object, object> format = null, IDictionary<string, object> htmlAttributes = null) {
            return RadioButtonList(html, GetName(expression), selectList, format, htmlAttributes);
        }

        #endregion

        #region 内部实现
        private static MvcHtmlString InputListInternal(HtmlHelper html, string name, IEnumerable<SelectListItem> selectList, bool allowMultiple, Func<object, object> format, IDictionary<string, object> htmlAttributes) {
            // Adds the template's HtmlFieldPrefix to the name, e.g. prefix "Order" and name
            // "Status" give "Order.Status"; if both are empty the result is empty and an
            // ArgumentException is thrown.
            string fullName = html.ViewContext.ViewData.TemplateInfo.GetFullHtmlFieldName(name);
            if (string.IsNullOrEmpty(fullName)) {
                throw new ArgumentException("filed can't be null or empty !", "name");
            }
            // The default layout puts the input markup and then the item text inside a label with
            // class CheckBox; it reads InputHTML and Text through dynamic, and a custom format
            // receives the same InputListItem as object.
            if (format == null) format = i => "<label class=\"CheckBox\">" + ((dynamic)i).InputHTML + ((dynamic)i).Text + "</label>";
            var strBuilder = new StringBuilder();
            foreach (var item in selectList) {
                var typeBuilder = new TagBuilder("input");
                if (allowMultiple) {
                    typeBuilder.MergeAttribute("type", "checkbox", true);
                } else {
                    typeBuilder.MergeAttribute("type", "radio", true);
                }
                // type, value, checked and name are merged with replace set to true before the
                // caller's attributes.
                typeBuilder.MergeAttribute("value", item.Value, true);
                if (item.Selected) typeBuilder.MergeAttribute("checked", "checked", true);
                typeBuilder.MergeAttribute("name", fullName, true);
                // MergeAttributes is called without the replace flag, so caller attributes cannot
                // override type, value, checked or name that are already set; they can only add
                // others such as class.
                typeBuilder.MergeAttributes(htmlAttributes);
                var input = new InputListItem { InputHTML = new MvcHtmlString(typeBuilder.ToString()), Text = item.Text };
                // Whatever the format returns is turned into a string with ToString and appended
                // as it is.
                string formatHtml = format(input).ToString();
                strBuilder.Append(formatHtml);
            }

            // An empty selectList yields an empty MvcHtmlString.
            return new MvcHtmlString(strBuilder.ToString());
        }

        private static string GetName(LambdaExpression expression) {
            if (expression == null) {
                throw new ArgumentNullException("expression");
            }
            // Gives the dotted member path of the lambda, e.g. m => m.Address.City yields
            // "Address.City".
            return ExpressionHelper.GetExpressionText(expression);
        }
        #endregion
    }

    /// <summary>
    /// The input item.
    /// </summary>
    public class InputListItem {
        /// <summary>
        /// Gets or sets the input HTML.
        /// </summary>
        public MvcHtmlString InputHTML { get; set; }
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text { get; set; }
    }
}
