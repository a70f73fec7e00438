using System.Collections.Generic;
using System.Linq;

namespace NBlock.Core.ORM
{
    /// <summary>
    /// 分页结果
    /// </summary>
    public class Pageable<T>
    {
        /// <summary>
        /// 当前页数据
        /// </summary>
        public IQueryable<T> Page { get; set; }

        /// <summary>
        /// 总记录数
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// 汇总统计，键为字段名
        /// </summary>
        public IDictionary<string, object> Summary { get; set; }
    }
}
