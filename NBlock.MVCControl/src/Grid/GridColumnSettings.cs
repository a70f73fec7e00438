/*
 * Holds how one grid column is shown and searched, built through chainable methods that each
 * change settings and return the same instance. The constructor sets the defaults: width "60",
 * centred header and cell, sortable. Some methods set several settings at once. IsKey hides the
 * column and turns off sorting, and EnumKey hides it and picks a drop-down search control. Because
 * later calls overwrite earlier ones, the order of calls matters, except for the search control
 * type, which AsSearch only fills when it is still empty. The Template overloads add to the
 * template text instead of replacing it.
 */
using System;
using System.Web.Mvc;
using System.Collections.Generic;
using System.Web.Mvc.Html;
using System.Web.WebPages;

namespace NBlock.MVCControl.Grid
{
    public class GridColumnSettings
    {
        GridAlign columnAlignment;
        internal GridAlign ColumnAlignment { get => columnAlignment; private set => columnAlignment = value; }
        GridAlign columnHeaderAlignment;
        internal GridAlign ColumnHeaderAlignment { get => columnHeaderAlignment; private set => columnHeaderAlignment = value; }
        string columnFieldName;
        internal string ColumnFieldName { get => columnFieldName; private set => columnFieldName = value; }
        bool columnSortable;
        internal bool ColumnSortable { get => columnSortable; private set => columnSortable = value; }
        string columnTitle;
        internal string ColumnTitle { get => columnTitle; private set => columnTitle = value; }
        string columnWidth;
        internal string ColumnWidth { get => columnWidth; private set => columnWidth = value; }
        bool columnHidden;
        internal bool ColumnHidden { get => columnHidden; private set => columnHidden = value; }
        string columnTemplate;
        internal string ColumnTemplate { get => columnTemplate; private set => columnTemplate = value; }
        string columnJavascript;
        internal string ColumnJavascript { get => columnJavascript; private set => columnJavascript = value; }
        string columnProcess;
        internal string ColumnProcess { get => columnProcess; private set => columnProcess = value; }
        bool columnToggle;
        internal bool ColumnToggle { get => columnToggle; private set => columnToggle = value; }
        bool columnIsKey;
        internal bool ColumnIsKey { get => columnIsKey; private set => columnIsKey = value; }
        bool columnIsQuickSearch;
        internal bool ColumnIsQuickSearch { get => columnIsQuickSearch; private set => columnIsQuickSearch = value; }
        bool columnIsAdvancedSearch;
        internal bool ColumnIsAdvancedSearch { get => columnIsAdvancedSearch; private set => columnIsAdvancedSearch = value; }
        string columnEnumKey;
        internal string ColumnEnumKey { get => columnEnumKey; private set => columnEnumKey = value; }
        SearchControlType? columnSearchControlType;
        /// <summary>
        /// Nullable so AsSearch can tell whether EnumKey has already chosen a control; null means
        /// none has been chosen yet.
        /// </summary>
        internal SearchControlType? ColumnSearchControlType { get => columnSearchControlType; set => columnSearchControlType = value; }
        bool columnSearchControlNowrap;
        internal bool ColumnSearchControlNowrap { get => columnSearchControlNowrap; set => columnSearchControlNowrap = value; }
        /// <summary>
        /// Null means the column has no summary.
        /// </summary>
        SummaryType? columnSummary;
        internal SummaryType? ColumnSummary { get => columnSummary; set => columnSummary = value; }

        public GridColumnSettings(string fieldName)
        {
            this.ColumnFieldName = fieldName;
            this.ColumnWidth = "60";
            this.ColumnHeaderAlignment = GridAlign.Center;
            this.ColumnAlignment = GridAlign.Center;
            this.ColumnSortable = true;
        }
        /// <summary>
        /// Stored as text, so Width(80) and Width("80") give the same setting.
        /// </summary>
        public GridColumnSettings Width(int width)
        {
            this.ColumnWidth = width.ToString();
            return this;
        }
        public GridColumnSettings Width(string width)
        {
            this.ColumnWidth = width;
            return this;
        }
        public GridColumnSettings Title(string title)
        {
            this.ColumnTitle = title;
            return this;
        }
        public GridColumnSettings Sortable(bool sortable=true)
        {
            this.ColumnSortable = sortable;
            return this;
        }
        /// <summary>
        /// 列对齐
        /// </summary>
        /// <param name="align"></param>
        /// <returns></returns>
        public GridColumnSettings Align(GridAlign align)
        {
            this.ColumnAlignment = align;
            return this;
        }
        /// <summary>
        /// Only the first character is read, and only when the string has at least two characters.
        /// For example, "right" gives Right, "center" gives Center and "left" gives Left. A
        /// one-character or empty string leaves the alignment as it was.
        /// </summary>
        public GridColumnSettings Align(string align)
        {
            if (align.Length > 1)
            {
                switch (align[0])
                {
                    case 'r': ColumnAlignment = GridAlign.Right; break;
                    case 'c': ColumnAlignment = GridAlign.Center; break;
                    // Any first character other than 'r' or 'c' falls back to Left, so "xyz" gives
                    // Left.
                    default:ColumnAlignment = GridAlign.Left;break;
                }
            } 
            return this;
        }
        /// <summary>
        /// 列头对齐
        /// </summary>
        /// <param name="align"></param>
        /// <returns></returns>
        public GridColumnSettings HeaderAlign(GridAlign align)
        {
            this.ColumnHeaderAlignment = align;
            return this;
        }
        public GridColumnSettings Hide()
        {
            ColumnHidden = true; return this;
        }
        /// <summary>
        /// The default argument is false, so a call with no argument sets toggling off.
        /// </summary>
        public GridColumnSettings Toggle(bool toggle=false)
        {
            ColumnToggle = toggle; return this;
        }
        /// <summary>
        /// 设置为快速搜索列
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        public GridColumnSettings AsQuery(bool enable = true)
        {
            ColumnIsQuickSearch = enable;
            return this;
        }
        /// <summary>
        /// 设置为高级搜索列
        /// </summary>
        /// <param name="type"></param>
        /// <param name="nowrap"></param>
        /// <param name="enable"></param>
        /// <returns></returns>
        public GridColumnSettings AsSearch(SearchControlType type= SearchControlType.TextBox, bool nowrap = false,bool enable = true)
        {
            // A control type chosen earlier, such as the drop-down set by EnumKey, survives. For
            // example, EnumKey("k").AsSearch() keeps DropDownList rather than TextBox, and the
            // type argument only counts when no type is set yet.
            if (!ColumnSearchControlType.HasValue)
                this.ColumnSearchControlType = type;
            // Nowrap and enable are always overwritten, unlike the control type.
            this.ColumnSearchControlNowrap = nowrap;
            this.ColumnIsAdvancedSearch = enable;
            return this;
        }
        /// <summary>
        /// 在处理时执行js片断
        /// function(value,row){return '';return row.Id;},
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public GridColumnSettings Javascript(string content)
        {
            ColumnJavascript = content;
            return this;
        }
        /// <summary>
        /// 在处理时执行js方法
        /// </summary>
        /// <param name="jsFunction"></param>
        /// <returns></returns>
        public GridColumnSettings Process(string jsFunction)
        {
            ColumnProcess = jsFunction;
            return this;
        }
        /// <summary>
        /// 将该列设置为索引列
        /// </summary>
        /// <returns></returns>
        public GridColumnSettings IsKey()
        {
            // A key column is kept for identification, not display. It is hidden, its width is
            // emptied in place of the default "60", and sorting is turned off.
            this.ColumnIsKey = true;
            this.ColumnHidden = true;
            this.ColumnWidth = "";
            this.ColumnSortable = false;
            return this;
        }
        public GridColumnSettings EnumKey(string enumKey)
        {
            // Setting an enum key also hides the column and forces a drop-down search control.
            // That overrides any type an earlier AsSearch set, and a later AsSearch keeps it.
            this.ColumnEnumKey = enumKey;
            this.ColumnHidden = true;
            this.ColumnSearchControlType = SearchControlType.DropDownList;
            return this;
        }
        public GridColumnSettings EnumKey<TEnum>()
        {
            // The enum type's full name, namespace included, is used as the key, so it matches a
            // string key only if that string is the same full name.
            this.ColumnEnumKey = typeof(TEnum).FullName;
            this.ColumnHidden = true;
            this.ColumnSearchControlType = SearchControlType.DropDownList;
            return this;
        }
        /// <summary>
        /// 日期格式化 例如{yyyy-MM-dd}
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public GridColumnSettings DateFormat(string format)
        {
            // Replaces any script set by Javascript, and a later Javascript call replaces this
            // one. For example, DateFormat("yyyy-MM-dd") stores FormatDate(value,'yyyy-MM-dd').
            ColumnJavascript = string.Format("FormatDate(value,'{0}')",format);
            return this;
        }
        /// <summary>
        /// 模板
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public GridColumnSettings Template(string template)
        {
            // Adds to the existing template, so two calls concatenate their text in call order.
            ColumnTemplate += template; return this;
        }
        public GridColumnSettings Template(GridControlType type = GridControlType.TextBox)
        {
            // Adds the enum member's name as text, for example "TextBox" with the default
            // argument.
            ColumnTemplate += type.ToString();
            return this;
        }
        /// <summary>
        /// 文本链接
        /// </summary>
        /// <param name="linkTemplate"></param>
        /// <returns></returns>
        public GridColumnSettings Template(Func<string, HelperResult> linkTemplate)
        {
            if (linkTemplate != null)
            {
                // The helper is called with this column's field name, and its rendered HTML has
                // line breaks removed before it is added to the template.
                string contentHtml = linkTemplate.Invoke(ColumnFieldName).ToHtmlString().Replace(Environment.NewLine, "");
                this.ColumnTemplate += contentHtml;
            }
            return this;
        }
        List<Func<string, HelperResult>> columnLinkTemplates;
        internal List<Func<string, HelperResult>> ColumnLinkTemplates { get => columnLinkTemplates; private set => columnLinkTemplates = value; }
        /// <summary>
        /// 小计
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public GridColumnSettings Summary(SummaryType type)
        {
            // Overwrites any earlier summary type; a column holds at most one.
            this.ColumnSummary = type;
            return this;
        }
    }
}
