// Stand-in for EfSearchModel, which no registry here serves: the query model that search forms are
// bound into. Only the members NBlock's code names.
using System.Collections.Generic;

namespace EfSearchModel.Model
{
    /// <summary>How a condition compares its field with its value.</summary>
    public enum QueryMethod
    {
        Equal,
        Like,
        GreaterThanOrEqual,
        LessThanOrEqual
    }

    /// <summary>One condition: Field compared with Value by Method; items of one OrGroup are joined with OR.</summary>
    public class ConditionItem
    {
        public string Field { get; set; }
        public QueryMethod Method { get; set; }
        public object Value { get; set; }
        public string OrGroup { get; set; }
    }

    public class QueryModel
    {
        public QueryModel()
        {
            Items = new List<ConditionItem>();
        }

        public List<ConditionItem> Items { get; private set; }
    }
}
