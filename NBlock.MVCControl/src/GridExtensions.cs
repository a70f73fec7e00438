/*
 * Builds grid HTML for Razor views and shapes paged query results into grid JSON data. All three
 * HTML helpers follow the same order: create the settings, run the caller's delegate, convert the
 * grid and button action URLs with ConvertActionUrl, enable the footer when any column has a
 * summary, then render through ToString. nbFormListFor and nbDetailFor preset the ID "detail" and
 * turn off row-click select before the delegate, so the caller can override those. After the
 * delegate they force unsortable columns, no checkbox and no pager, which the caller cannot
 * override. The ToGridData overloads wrap a page of rows in a PagedList and convert it using the
 * column key and column list carried by nbPageInfo.
 */
using System;
using System.Web.Mvc;
using System.Collections.Generic;
using System.Web.Mvc.Html;
using System.Linq.Expressions;
using System.Linq;
using NBlock.Core;
using NBlock.Core.ORM;

namespace NBlock.MVCControl
{
    public static class GridExtensions
    {

        /// <summary>
        /// 生成表格所有HTML
        /// </summary>
        public static MvcHtmlString nbGridFor<TModel>(this HtmlHelper helper, Action<Grid.GridSettings<TModel>> settings)
            where TModel : class
        {
            // A new settings object per call, so nothing carries over between grids on the same
            // view.
            Grid.GridSettings<TModel> gridSettings = new Grid.GridSettings<TModel>(helper);

            //获取配置信息
            settings.Invoke(gridSettings);

            //转换请求路径
            var urlHelper = new UrlHelper(helper.ViewContext.RequestContext);
            // This runs after the delegate so it converts the URL the caller set; the converted
            // value replaces the original.
            gridSettings.Action(urlHelper.ConvertActionUrl(gridSettings.ActionUrl));
            foreach (var button in gridSettings.GridButtons)
            {
                // Each button's URL is converted the same way as the grid's, against the current
                // request context.
                button.Action(urlHelper.ConvertActionUrl(button.ButtonActionUrl));
            }

            //统计列判断
            var summaryColCount = gridSettings.GridColumns.Count(c => c.ColumnSettings.ColumnSummary.HasValue);
            // The footer is only ever switched on here, never off, so a caller's ShowFooter(true)
            // survives even when no column has a summary.
            if (summaryColCount > 0)
            {
                gridSettings.ShowFooter();
            }

            //输出表格HTML
            return MvcHtmlString.Create(gridSettings.ToString());
        }


        /// <summary>
        /// 快速编辑列表输出 NBForm
        /// </summary>
        public static MvcHtmlString nbFormListFor<TModel>(this HtmlHelper helper
            , Action<Grid.GridSettings<TModel>> settings)
            where TModel : class
        {
            Grid.GridSettings<TModel> gridSettings = new Grid.GridSettings<TModel>(helper);
            // These presets come before the delegate, so a caller's ID or SelectedOnClick call
            // still takes effect.
            gridSettings.SelectedOnClick(false).ID("detail");

            //获取配置信息
            settings.Invoke(gridSettings);

            //转换请求路径
            var urlHelper = new UrlHelper(helper.ViewContext.RequestContext);
            gridSettings.Action(urlHelper.ConvertActionUrl(gridSettings.ActionUrl));
            foreach (var button in gridSettings.GridButtons)
            {
                button.Action(urlHelper.ConvertActionUrl(button.ButtonActionUrl));
            }

            //统计列判断
            var summaryColCount = gridSettings.GridColumns.Count(c => c.ColumnSettings.ColumnSummary.HasValue);
            if (summaryColCount > 0)
            {
                gridSettings.ShowFooter();
            }

            // Applied after the delegate, so any Sortable(true) a caller sets on a column is
            // overridden.
            foreach (var col in gridSettings.GridColumns)
            {
                col.ColumnSettings.Sortable(false);
            }

            // These come after the delegate as well, so the form list never shows a checkbox or a
            // pager, whatever the caller chose.
            gridSettings.ShowCheckBox(false);
            gridSettings.UsePager(false);

            //输出表格HTML
            return MvcHtmlString.Create(gridSettings.ToString());
        }


        /// <summary>
        /// 表单详细数据显示
        /// </summary>
        public static MvcHtmlString nbDetailFor<TModel>(this HtmlHelper helper
            , Action<Grid.GridSettings<TModel>> settings, IEnumerable<TModel> dataSource = null)
            where TModel : class
        {
            // Same presets as the form list; the default ID "detail" also sets the ViewData key
            // used below.
            Grid.GridSettings<TModel> gridSettings = new Grid.GridSettings<TModel>(helper);
            gridSettings.SelectedOnClick(false).ID("detail");

            //获取配置信息
            settings.Invoke(gridSettings);

            //转换请求路径
            var urlHelper = new UrlHelper(helper.ViewContext.RequestContext);
            gridSettings.Action(urlHelper.ConvertActionUrl(gridSettings.ActionUrl));
            foreach (var button in gridSettings.GridButtons)
            {
                button.Action(urlHelper.ConvertActionUrl(button.ButtonActionUrl));
            }

            //统计列判断
            var summaryColCount = gridSettings.GridColumns.Count(c => c.ColumnSettings.ColumnSummary.HasValue);
            if (summaryColCount > 0)
            {
                gridSettings.ShowFooter();
            }
            foreach (var col in gridSettings.GridColumns)
            {
                col.ColumnSettings.Sortable(false);
            }

            gridSettings.ShowCheckBox(false);
            gridSettings.UsePager(false);

            // Precedence: an explicit dataSource argument first, then the ViewData entry keyed by
            // GridId, for example ViewData["detail"] when the ID is left unchanged; otherwise no
            // local rows are bound and auto-load keeps its setting.
            if (dataSource != null)
                gridSettings.DataSource(dataSource);
            else if (helper.ViewData[gridSettings.GridId] != null)
            {
                dataSource = helper.ViewData[gridSettings.GridId] as IEnumerable<TModel>;
                gridSettings.DataSource(dataSource);
            }

            //输出表格HTML
            return MvcHtmlString.Create(gridSettings.ToString());
        }


        /// <summary>
        /// 分页结果转换为表格数据
        /// </summary>
        public static JsonGridData ToGridData<T>(this nbPageInfo pageInfo, Pageable<T> data)
            where T : class
        {
            // The page is materialized with ToList, and its total and summary are passed on
            // unchanged.
            return ToGridData<T>(pageInfo, data.Page.ToList(), data.Total, data.Summary);
        }


        /// <summary>
        /// 数据列表转换为表格数据
        /// </summary>
        public static JsonGridData ToGridData<T>(this nbPageInfo pageInfo, IEnumerable<T> list, int total, IDictionary<string, object> summary = null)
            where T : class
        {
            // PageIndex comes from the binder, which stores it zero-based.
            var pagedList = new PagedList<T>
            {
                DataList = list,
                Total = total,
                PageIndex = pageInfo.PageIndex,
                PageSize = pageInfo.PageSize
            };
            // The column key and column labels sent by the client decide how the rows are
            // converted.
            var gridData = JsonGridData.ConvertFromPagedList<T>(pagedList, pageInfo.ColKey, pageInfo.ColsInfo);

            //汇总统计
            if (summary != null && summary.Count > 0)
            {
                gridData.summary = summary;
            }
            else
            {
                // An empty dictionary stands in for a null or empty summary, so gridData.summary
                // is never left null.
                gridData.summary = new Dictionary<string, object>();
            }
            return gridData;
        }
    }
}
