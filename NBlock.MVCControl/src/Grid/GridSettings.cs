/*
 * Collects the settings for one data grid through a fluent builder, where each public method
 * stores a value in an internal property and returns the same instance so calls can be chained.
 * The constructor sets the defaults: pager, checkbox, row-click select and auto-load are on, and
 * the records-per-page and table-toggle options are off. It also creates empty column and button
 * collections and a renderer bound to the given HtmlHelper. Columns and Buttons pass those
 * collections to a caller delegate, which fills them in place. ToString hands the whole object to
 * the renderer, so every setter must run before it; a later change only shows up in a later
 * ToString call.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.ComponentModel;
using System.Web.Mvc.Html;

namespace NBlock.MVCControl.Grid
{
    /// <summary>
    /// 列表配置
    /// 方法说明：
    /// GetGridSettings--获取列表配置
    /// Render,ToString--生成列表Html标记
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class GridSettings<T>
        where T : class
    {
        /// <summary>
        /// Created once in the constructor and used only by ToString, so every render of this
        /// instance goes through the same HtmlHelper.
        /// </summary>
        private IGridRenderer<GridSettings<T>> _renderer;

        /// <summary>
        /// Defaults are set here, before any fluent call, so each setter below overrides exactly
        /// one of them; properties with no default stay null, false or 0.
        /// </summary>
        public GridSettings(HtmlHelper htmlHelper)
        {
            this.EnableRecordsPerPage = false;
            this.EnableTableToggleButton = false;
            this.EnablePager = true;
            this.EnableShowCheckBox = true;
            this.EnableSelectedOnClick = true;
            this.EnableAutoLoad = true;
            // The collections are created up front so the Columns and Buttons delegates always
            // receive a non-null target to add to.
            this.GridColumns = new GridColumnCollection<T>();
            this.GridButtons = new GridButtonCollection<T>();
            this._renderer = new GridRenderer<T>(htmlHelper);
        }

        #region Properties

        /// <summary>
        /// 客户端设置属性
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string GridHeight { get; private set; }
        /// <summary>
        /// Set only through layoutH, which raises anything below 25 to 25; it stays 0 if layoutH is
        /// never called.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal int GridlayoutH { get; private set; }
        /// <summary>
        /// Kept as a string so both a plain number and a free-form value can be stored; Width(300)
        /// stores "300" and Width("100%") stores the text unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string GridWidth { get; private set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal int GridlayoutW { get; private set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal GridSortOrder DefaultSortOrder { get; private set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string DefaultSortField { get; private set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool EnablePager { get; private set; }
        /// <summary>
        /// Stays 0 unless SetPageSize is called; no range check is applied here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal int PageSize { get; private set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool EnableTableToggleButton { get; private set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool EnableRecordsPerPage { get; private set; }
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string GridTitle { get; private set; }//标题
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal GridDataType GridDataType { get; private set; }//获取数据类型
        /// <summary>
        /// 请求数据路径
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string ActionUrl { get; private set; }
        /// <summary>
        /// form表单提交的url
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string FormActionUrl { get; private set; }

        /// <summary>
        /// Also used by nbDetailFor as the ViewData key when it looks up local rows.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string GridId { get; private set; }//gridid
        /// <summary>
        /// 是否加载时请求数据
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool EnableAutoLoad { get; private set; }


        /// <summary>
        /// On by default; the form-list and detail helpers force it off after the caller's delegate
        /// runs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool EnableShowCheckBox { get; private set; }
        /// <summary>
        /// 是否启用行单击选中
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool EnableSelectedOnClick { get; private set; }
        /// <summary>
        /// 选择一行勾选复选框
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string GridRowChecked { get; private set; }
        /// <summary>
        /// 数据请求扩展参数
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal IDictionary<string, object> GridExtParam { get; private set; }


        /// <summary>
        /// 列设置
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal GridColumnCollection<T> GridColumns { get; private set; }
        /// <summary>
        /// 设置Button
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal GridButtonCollection<T> GridButtons { get; private set; }
        /// <summary>
        /// 获取数据成功后触发事件
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string GridOnSuccess { get; private set; }
        //统计
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool EnableShowFooter { get; private set; }
        /// <summary>
        /// 统计模板
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string GridSummaryTemplate { get; private set; }

        /// <summary>
        /// Set only by DataSource, which also turns auto-load off.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal IEnumerable<T> GridDataSource { get; private set; }

        /// <summary>
        /// Holds the given text verbatim; nothing here checks what it refers to.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string GridOnRowBindHandler { get; private set; }

        #endregion

        /// <summary>
        /// 绑定Row时的处理函数设置
        /// </summary>
        public GridSettings<T> OnRowBindHandler(string function)
        {
            this.GridOnRowBindHandler = function;
            // Returning this lets the call chain continue on the same instance.
            return this;
        }

        /// <summary>
        /// //选择一行勾选复选框
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        public GridSettings<T> OnRowChecked(string function)
        {
            this.GridRowChecked = function;
            return this;
        }

        /// <summary>
        /// 成功后操作
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        public GridSettings<T> OnSuccess(string function)
        {
            this.GridOnSuccess = function;
            return this;
        }

        /// <summary>
        /// 设置Grid名称
        /// </summary>
        /// <returns></returns>
        public GridSettings<T> ID(string elementId)
        {
            this.GridId = elementId;
            return this;
        }

        /// <summary>
        /// 设置数据获取路径
        /// </summary>
        /// <param name="actionUrl"></param>
        /// <returns></returns>
        public GridSettings<T> Action(string actionUrl)
        {
            this.ActionUrl = actionUrl;
            return this;
        }

        /// <summary>
        /// 表单提交路径
        /// </summary>
        /// <param name="actionUrl"></param>
        /// <returns></returns>
        public GridSettings<T> FormAction(string actionUrl)
        {
            this.FormActionUrl = actionUrl;
            return this;
        }

        /// <summary>
        /// 数据类型
        /// </summary>
        public GridSettings<T> DataType(GridDataType dataType)
        {
            // The value is stored as is, and nothing else in this class reads it.
            this.GridDataType = dataType;
            return this;
        }

        /// <summary>
        /// Grid标题
        /// </summary>
        public GridSettings<T> Title(string title)
        {
            this.GridTitle = title;
            return this;
        }

        /// <summary>
        /// 每页获取数据
        /// </summary>
        public GridSettings<T> SetPageSize(int pageSize)
        {
            // Any int is accepted, including zero or a negative number.
            this.PageSize = pageSize;
            return this;
        }

        /// <summary>
        /// 启用表格视图切换
        /// </summary>
        public GridSettings<T> ShowTableToggleButton(bool show)
        {
            this.EnableTableToggleButton = show;
            return this;
        }

        /// <summary>
        /// 启用复选框
        /// </summary>
        public GridSettings<T> ShowCheckBox(bool show = true)
        {
            this.EnableShowCheckBox = show;
            return this;
        }

        /// <summary>
        /// 启用行点击选中
        /// </summary>
        public GridSettings<T> SelectedOnClick(bool enable = true)
        {
            this.EnableSelectedOnClick = enable;
            return this;
        }

        /// <summary>
        /// 启用分页
        /// </summary>
        public GridSettings<T> UsePager(bool enable = true)
        {
            this.EnablePager = enable;
            return this;
        }

        /// <summary>
        /// 启用默认排序
        /// </summary>
        public GridSettings<T> DefaultSortOption(string fieldName, GridSortOrder order = GridSortOrder.Desc)
        {
            // If order is omitted, the sort defaults to Desc; the field name is stored as given,
            // with no check against the columns.
            this.DefaultSortField = fieldName;
            this.DefaultSortOrder = order;
            return this;
        }

        /// <summary>
        /// 设置Column列
        /// </summary>
        public GridSettings<T> Columns(Action<GridColumnCollection<T>> action)
        {
            // The delegate runs immediately against the shared collection, so columns added here
            // already exist when the extension helpers later loop over them.
            action(this.GridColumns);
            return this;
        }


        /// <summary>
        /// 设置Button按钮扩展
        /// </summary>
        public GridSettings<T> Buttons(Action<GridButtonCollection<T>> action)
        {
            // Buttons added here are visited afterwards by the extension helpers, which rewrite
            // each ButtonActionUrl.
            action(this.GridButtons);
            return this;
        }

        /// <summary>
        /// 客户端宽度
        /// </summary>
        public GridSettings<T> Width(int width)
        {
            // The int is turned into its digit text, so Width(300) and Width("300") store the same
            // value.
            this.GridWidth = width.ToString();
            return this;
        }
        public GridSettings<T> Width(string width)
        {
            this.GridWidth = width;
            return this;
        }
        public GridSettings<T> layoutW(int width)
        {
            // Unlike layoutH, this width has no lower bound.
            this.GridlayoutW = width;
            return this;
        }

        /// <summary>
        /// 客户端高度
        /// </summary>
        public GridSettings<T> Height(int height)
        {
            this.GridHeight = height.ToString();
            return this;
        }
        public GridSettings<T> Height(string height)
        {
            this.GridHeight = height;
            return this;
        }
        public GridSettings<T> layoutH(int height)
        {
            // Enforces a minimum of 25: layoutH(10) and layoutH(25) both store 25, while
            // layoutH(300) stores 300.
            this.GridlayoutH = height <= 25 ? 25 : height;
            return this;
        }

        /// <summary>
        /// 数据请求参数
        /// </summary>
        public GridSettings<T> ExtParam(IDictionary<string, object> dicParams)
        {
            // The caller's dictionary is kept by reference, and a later ExtParam call replaces it
            // completely.
            this.GridExtParam = dicParams;
            return this;
        }
        public GridSettings<T> ExtParam(object param)
        {
            // RouteValueDictionary reads the public properties of the object, so new { deptId = 5
            // } becomes the single entry "deptId" = 5.
            this.GridExtParam = new System.Web.Routing.RouteValueDictionary(param);
            return this;
        }

        /// <summary>
        /// 启用统计
        /// </summary>
        public GridSettings<T> ShowFooter(bool show = true)
        {
            // The extension helpers also call this automatically when any column has a summary
            // set.
            this.EnableShowFooter = show;
            return this;
        }

        /// <summary>
        /// 是用统计模板
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public GridSettings<T> SummaryTemplate(string template)
        {
            this.GridSummaryTemplate = template;
            return this;
        }

        /// <summary>
        /// 本地数据源
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public GridSettings<T> DataSource(IEnumerable<T> data)
        {
            // Rows supplied locally mean no request is needed on load, so auto-load is switched
            // off.
            this.GridDataSource = data;
            this.EnableAutoLoad = false;
            return this;
        }

        /// <summary>
        /// 是否自动加载
        /// </summary>
        /// <param name="isAutoLoad"></param>
        /// <returns></returns>
        public GridSettings<T> AutoLoad(bool isAutoLoad = true)
        {
            // Calling this after DataSource switches auto-load back on; the later call wins.
            this.EnableAutoLoad = isAutoLoad;
            return this;
        }



        /// <summary>
        /// 输出HTML
        /// </summary>
        public override string ToString()
        {
            // Each call renders again from the current settings.
            return _renderer.Render(this);
        }
    }
}
