using System.Collections.Generic;

namespace NBlock.Core.ORM
{
    /// <summary>
    /// 查询条件
    /// </summary>
    public class SearchCondition
    {
        public SearchCondition()
        {
            Items = new List<SearchConditionItem>();
        }

        public IList<SearchConditionItem> Items { get; private set; }
    }

    /// <summary>
    /// 查询条件项：同一 OrGroup 的条件以 OR 连接，其余以 AND 连接
    /// </summary>
    public class SearchConditionItem
    {
        public string Field { get; set; }

        /// <summary>
        /// 比较方式，如 Equal、Like、GreaterThanOrEqual
        /// </summary>
        public string OP { get; set; }

        public object Value { get; set; }

        public string OrGroup { get; set; }
    }
}
