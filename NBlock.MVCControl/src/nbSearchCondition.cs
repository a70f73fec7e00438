using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web.Mvc;
using NBlock.Core.ORM;

namespace NBlock.MVCControl
{
    /// <summary>
    /// Form posts are turned into conditions by nbSearchConditionBinder instead of default binding.
    /// </summary>
    [ModelBinder(typeof(nbSearchConditionBinder))]
    public class nbSearchCondition : SearchCondition
    {
        /// <summary>
        /// Parses names like "[Eq]Name(x){g}". "[...]" supplies OP, "{...}" the or-group, and bare
        /// text the field. "(...)" is read but not stored.
        /// </summary>
        public void AddSearchItem(string controlName, string val)
        {
            string fieldName = "";
            string OperaterType = "";
            string OrGroupType = "";
            string DataType = "";

            // "(" starts a segment of its own, and empty segments, such as the one after a
            // trailing delimiter, are dropped.
            string[] controlType = controlName.Replace("(", ")(").Split(new[] { ']', ')', '}' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in controlType)
            {
                if (char.IsLetterOrDigit(item[0]))
                    fieldName = item;

                string v = item.Substring(1);

                if (item[0] == '(')
                    OperaterType = v;

                if (item[0] == '[')
                    DataType = v;

                if (item[0] == '{')
                    OrGroupType = v;
            }

            // Items with no "[" part are ignored, since OP is required.
            if (string.IsNullOrEmpty(DataType)) return;
            if (!string.IsNullOrEmpty(fieldName))
            {
                SearchConditionItem searchItem = new SearchConditionItem
                {
                    Field = fieldName,
                    Value = val.Trim(),
                    OrGroup = OrGroupType,
                    OP = DataType
                };
                this.Items.Add(searchItem);
            }
        }
    }

    class nbSearchConditionBinder : IModelBinder
    {
        public object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            var Model = bindingContext.Model as nbSearchCondition ?? new nbSearchCondition();
            NameValueCollection formPost = controllerContext.HttpContext.Request.Params;

            // Structured fields are keys beginning with "[". A null key, such as a value posted
            // without a name, is skipped.
            var allFormKeyName = formPost.AllKeys.Where(c => c != null && c.StartsWith("["));

            // Quick-search mode is used only when no structured fields were posted. Each listed
            // field gets a Like on the same keywords, and they share one OR group.
            if (allFormKeyName.Count() == 0)
            {
                if (!string.IsNullOrEmpty(formPost["qtype"]) && !string.IsNullOrEmpty(formPost["keywords"]))
                {
                    foreach (var item in formPost["qtype"].Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                    {
                        Model.Items.Add(new SearchConditionItem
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
                    string Val = formPost[key];
                    // Fields left blank add no condition.
                    if (string.IsNullOrEmpty(Val))
                    {
                        continue;
                    }
                    (Model as nbSearchCondition).AddSearchItem(key, Val);
                }
            }

            return Model;
        }
    }
}
