using System.Collections.Generic;
using System.Web.Mvc;

namespace NBlock.Core
{
    /// <summary>
    /// 枚举服务：key 为枚举类型的完整名称
    /// </summary>
    public interface IEnumService
    {
        /// <summary>
        /// 枚举的选项列表，每次调用返回新的列表
        /// </summary>
        IList<SelectListItem> GetEnumDataSource(string key);

        /// <summary>
        /// 枚举值对应的显示文本，找不到时返回 null
        /// </summary>
        string GetEnumText(string key, string value);

        /// <summary>
        /// 显示文本对应的枚举值，找不到时返回 null
        /// </summary>
        string GetEnumValue(string key, string text);
    }
}
