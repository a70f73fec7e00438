/*
 * Builds search conditions from request parameters. The binder collects every parameter whose key
 * starts with "[" and passes each non-empty one to AddSearchItem. That method parses the key into
 * an operator, a field and an Or-group and appends one item. When no such key exists, the binder
 * falls back to a quick search: one Like item per field listed in qtype, each with the keywords
 * value and all in the QuickQuery Or-group.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web.Mvc;
using NBlock.Core.ORM;

namespace NBlock.MVCControl
{
    [ModelBinder(typeof(nbSearchConditionBinder))]
    public class nbSearchCondition : SearchCondition
    {
        public void AddSearchItem(string controlName, string val)
        {
            string fieldName = "";
            string dataType = "";
            string orGroup = "";
            string operatorType = "";

            // "(" starts a segment of its own, and empty segments, such as the one after a
            // trailing delimiter, are dropped.
            string[] segments = controlName.Replace("(", ")(").Split(new[] { ']', ')', '}' }, StringSplitOptions.RemoveEmptyEntries);
            // For "[Like]Name(str){g1}" the segments are "[Like", "Name", "(str" and "{g1", giving
            // operator Like, field Name and group g1; a later segment of the same kind overwrites
            // an earlier one.
            foreach (var item in segments)
            {
                if (char.IsLetterOrDigit(item[0]))
                    fieldName = item;

                string content = item.Substring(1);

                if (item[0] == '(')
                    dataType = content;

                if (item[0] == '[')
                    operatorType = content;

                if (item[0] == '{')
                    orGroup = content;
            }

            // Without an operator or a field name, the key adds nothing.
            if (string.IsNullOrEmpty(operatorType)) return;
            if (!string.IsNullOrEmpty(fieldName))
            {
                SearchConditionItem searchItem = new SearchConditionItem
                {
                    Field = fieldName,
                    Value = val.Trim(),
                    OrGroup = orGroup,
                    OP = operatorType
                };
                this.Items.Add(searchItem);
            }
        }
    }

    class nbSearchConditionBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var model = bindingContext.Model as nbSearchCondition ?? new nbSearchCondition();
            // Request.Params merges query string, form, cookies and server variables, so the keys
            // may come from any of them.
            NameValueCollection formPost = controllerContext.HttpContext.Request.Params;

            // Structured fields are keys beginning with "[". A null key, such as a value posted
            // without a name, is skipped.
            var allFormKeyName = formPost.AllKeys.Where(c => c != null && c.StartsWith("["));

            if (allFormKeyName.Count() == 0)
            {
                if (!string.IsNullOrEmpty(formPost["qtype"]) && !string.IsNullOrEmpty(formPost["keywords"]))
                {
                    // A qtype of "Name,Code" with keywords "ab" yields two Like items on Name and
                    // Code sharing the QuickQuery group; the keywords value is not trimmed here.
                    foreach (var item in formPost["qtype"].Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                    {
                        model.Items.Add(new SearchConditionItem
                        {
                            Field = item,
                            OP = "Like",
                            Value = formPost["keywords"],
                            OrGroup = "QuickQuery"
                        });
                    }
                }
            }
            else
            {
                foreach (var key in allFormKeyName)
                {
                    if (!key.StartsWith("[")) continue;
                    string value = formPost[key];
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }
                    model.AddSearchItem(key, value);
                }
            }

            return model;
        }
    }
}
