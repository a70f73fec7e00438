using System.ComponentModel;

namespace System.Web.Mvc.Html
{
    /// <summary>
    /// 表格控件类型
    /// </summary>
    public enum GridControlType
    {
        /// <summary>
        /// Cell editor kinds for grid columns.
        /// </summary>
        DropDownList,
        Date,//默认yyyy-mm-dd
        TextBox,
        Label
    }

    /// <summary>
    /// 按钮类型
    /// </summary>
    public enum GridButtonType
    {
        /// <summary>
        /// Normal is 0, default(GridButtonType): a button whose type was never set is a plain button.
        /// </summary>
        Normal=0,
        Add=1,
        Edit=2,
        Delete=3,
        Import=4,
        Query=5,
        Cancel=6,
    }

    /// <summary>
    /// grid
    /// </summary>
    public enum GridDataType
    {
        [Description("JSON")]
        JSON,
        [Description("XML")]
        XML
    }

    /// <summary>
    /// easyUI datagrid排序方式
    /// </summary>
    public enum GridSortOrder
    {
        [Description("升序")]
        Asc,
        [Description("降序")]
        Desc
    }

    /// <summary>
    /// DateBlock and NumberBlock take a from-to range rather than a single value.
    /// </summary>
    public enum SearchControlType
    {
        DropDownList,
        DateBlock,//范围
        Date,//默认yyyy-mm-dd
        TextBox,
        NumberBlock//范围
    }


    /// <summary>
    /// 对齐方式
    /// </summary>
    public enum GridAlign
    {
        [Description("靠左")]
        Left,
        [Description("居中")]
        Center,
        [Description("靠右")]
        Right
    }

    /// <summary>
    /// Kind of aggregate shown in a grid summary row.
    /// </summary>
    public enum SummaryType
    {
        /// <summary>
        /// 总计
        /// </summary>
        [Description("总计")] 
        Sum,
        /// <summary>
        /// 平均值
        /// </summary>
        [Description("平均值")] 
        Average,
        /// <summary>
        /// 最小值
        /// </summary>
        [Description("最小值")] 
        Min,
        /// <summary>
        /// 最大值
        /// </summary>
        [Description("最大值")] 
        Max
    }
}
