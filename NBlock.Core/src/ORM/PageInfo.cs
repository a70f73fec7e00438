using System.Collections.Generic;

namespace NBlock.Core.ORM
{
    /// <summary>
    /// 分页信息
    /// </summary>
    public class PageInfo
    {
        public PageInfo()
        {
            SummaryItems = new List<SummaryItem>();
        }

        /// <summary>
        /// 页码，从0开始
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 每页记录数
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 排序字段
        /// </summary>
        public string SortName { get; set; }

        /// <summary>
        /// 排序方向 asc/desc
        /// </summary>
        public string SortOrder { get; set; }

        /// <summary>
        /// 汇总统计项
        /// </summary>
        public IList<SummaryItem> SummaryItems { get; private set; }
    }

    /// <summary>
    /// 汇总统计项：Method 为 Sum、Average、Min 或 Max
    /// </summary>
    public class SummaryItem
    {
        public string Member { get; set; }

        public string Method { get; set; }
    }
}
