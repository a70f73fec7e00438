/*
 * Renders a flexigrid table for an MVC view as one HTML string: a hidden table element plus a
 * jQuery ready script that passes an options object to flexigrid(). When any column is marked for
 * advanced search, an advanced-query form with its own positioning script comes first. Render
 * writes the markup and GenerateGridOptions builds the options script from GridSettings. The
 * helpers supply column templates, search controls, auto-column widths, extra parameters and
 * inline JSON data. GenerateGridOptions changes the settings it is given: it may set the grid
 * width and it inserts derived enum text columns into GridColumns, so later steps see the changed
 * column list.
 */
namespace NBlock.MVCControl.Grid
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.UI;
    using System.IO;
    using System.Web.Mvc.Html;
    using System.Web.Script.Serialization;
    using NBlock.Core;
    using EfSearchModel;
    using EfSearchModel.Model;
    using EfSearchModel.Extensions;

    /// <summary>
    /// Produces the markup and script for one GridSettings&lt;T&gt;; the HtmlHelper is used only to
    /// build the advanced-search input controls.
    /// </summary>
    public class GridRenderer<T> : IGridRenderer<GridSettings<T>> where T : class
    {
        /// <summary>
        /// Used by GetSearchControl to call the MVC DropDownList and TextBox helpers.
        /// </summary>
        private readonly HtmlHelper htmlHelper;

        public GridRenderer(HtmlHelper htmlHelper)
        {
            this.htmlHelper = htmlHelper;
        }

        /// <summary>
        /// Writes up to three blocks in order: the advanced-query panel and its script (only when a
        /// column has advanced search), the empty hidden table the grid attaches to, and the
        /// initialization script.
        /// </summary>
        public string Render(GridSettings<T> data)
        {
            // grid outer div defaults
            var gridId = string.IsNullOrEmpty(data.GridId) ? string.Format("FlexiGrid_{0}", Guid.NewGuid().ToString("N")) : data.GridId;

            using (var stringWriter = new StringWriter())
            using (var writer = new HtmlTextWriter(stringWriter))
            {
                // The query is lazy, so it is enumerated once by Count() and again inside
                // GenerateAdvanceQueryPanel.
                var searchColumns = data.GridColumns.Where(col => col.ColumnSettings.ColumnIsAdvancedSearch);
                if (searchColumns.Count() > 0)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, "advQueryPanel");
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "advQuery");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);
                    writer.Write(GenerateAdvanceQueryPanel(searchColumns));
                    writer.RenderEndTag();
                    writer.WriteLine();

                    // The panel has the fixed id advQueryPanel, which the positioning script looks
                    // up.
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
                    writer.RenderBeginTag(HtmlTextWriterTag.Script);
                    writer.Write(SetAdvanceQueryPanelTopScript());
                    writer.RenderEndTag();
                    writer.WriteLine();
                }

                // create a container div; this div is required for the grid
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                writer.AddAttribute(HtmlTextWriterAttribute.Id, gridId);
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "flexigrid");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);
                writer.RenderEndTag();
                writer.WriteLine();

                // now render the grid intialization code
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
                writer.RenderBeginTag(HtmlTextWriterTag.Script);
                // The script uses gridId to select the table written just above, so both must use
                // the same value.
                writer.Write(GenerateGridOptions(data, gridId));
                writer.RenderEndTag();
                writer.WriteLine();
                
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Builds a JavaScript object literal line by line. Keys are added only when their setting
        /// is present. Closing keys that end with a comma are followed by colModel, which is always
        /// emitted last and has no trailing comma, so the literal stays well-formed.
        /// </summary>
        private string GenerateGridOptions(GridSettings<T> data, string gridId)
        {
            var gridOptions = new StringBuilder();
            gridOptions.AppendLine("$(document).ready(function () { ");
            // The id of this grid's table, given or generated, so other grids on the page are left
            // alone.
            gridOptions.AppendLine("var grid = $(\"#" + gridId + "\").flexigrid({");
            // The id option is sent only when the caller set GridId; a generated id is used only
            // for the selector.
            if (!string.IsNullOrEmpty(data.GridId))
                gridOptions.AppendFormat("id: '{0}',", data.GridId).AppendLine();
            if (!string.IsNullOrEmpty(data.ActionUrl))
                gridOptions.AppendFormat("url: '{0}',", data.ActionUrl).AppendLine();
            if (!string.IsNullOrEmpty(data.FormActionUrl))
                gridOptions.AppendFormat("formurl: '{0}',", data.FormActionUrl).AppendLine();
            
            //是否使用分页条
            if (data.EnablePager)
                gridOptions.AppendLine("usepager: true,");
            //显示表尾
            if (data.EnableShowFooter)
                gridOptions.AppendLine("showFooter: true,");
            //禁用自动加载机制
            if (!data.EnableAutoLoad)
                gridOptions.AppendLine("autoload: false,");

            //表格高
            if (string.IsNullOrWhiteSpace(data.GridHeight))
            {
                // Height is a JavaScript expression evaluated in the browser; with GridlayoutH 0
                // it becomes "getTotalHeight()-86".
                if (data.GridlayoutH > 0)
                {
                    gridOptions.AppendFormat("height: getTotalHeight()-{0},", data.GridlayoutH).AppendLine();
                }
                else
                {
                    gridOptions.AppendFormat("height: getTotalHeight()-{0},", 86).AppendLine();
                }
            }
            else
                gridOptions.AppendFormat("height: {0},", data.GridHeight).AppendLine();
            //表格宽
            if (string.IsNullOrWhiteSpace(data.GridWidth))
            {
                if (data.GridlayoutW > 0)
                {
                    // Unlike height, the default width is passed back through data.Width rather
                    // than written directly. The line below then emits data.GridWidth, and
                    // GetAutoColumnWidth also starts from data.GridWidth.
                    data.Width(string.Format("getTotalWidth()-{0}", data.GridlayoutW));
                }
                else
                {
                    data.Width(string.Format("getTotalWidth()-{0}", 2));
                }
            }
            // Always emitted; with GridlayoutW 0 and no width given, the expression is
            // "getTotalWidth()-2".
            gridOptions.AppendFormat("width: {0},", data.GridWidth).AppendLine();

            //表格标题
            if (!string.IsNullOrEmpty(data.GridTitle))
                gridOptions.AppendFormat("title: '{0}',", data.GridTitle).AppendLine();
            //数据类型
            if (data.GridDataType != GridDataType.JSON)
                gridOptions.AppendLine("dataType: 'xml',");
            
            //是否显示每页记录数量选择
            if (data.EnableRecordsPerPage)
                gridOptions.AppendLine("useRp: true,");

            //其它初始化参数
            if (data.EnableTableToggleButton)
                gridOptions.AppendLine("showTableToggleBtn: true,");
            if (data.EnableShowCheckBox)
                gridOptions.AppendLine("showcheckbox: true,");
            if (data.EnableSelectedOnClick)
                gridOptions.AppendLine("selectedonclick: true,");
            if (data.PageSize > 0)
                gridOptions.AppendFormat("rp: {0},", data.PageSize).AppendLine();
            // Handlers such as onrowchecked, rowhandler and onSuccess are inserted unquoted, so
            // they must be JavaScript function names or function expressions.
            if (!string.IsNullOrEmpty(data.GridRowChecked))
                gridOptions.AppendFormat("onrowchecked: {0},", data.GridRowChecked).AppendLine();
            if (!string.IsNullOrEmpty(data.GridOnRowBindHandler))
                gridOptions.AppendFormat("rowhandler: {0},", data.GridOnRowBindHandler).AppendLine();
            // See GetExtParams for how each value is quoted or left as an expression.
            if (data.GridExtParam != null && data.GridExtParam.Count > 0)
                gridOptions.AppendFormat("extParam: {0},", GetExtParams(data.GridExtParam)).AppendLine();
            if (!string.IsNullOrEmpty(data.GridOnSuccess))
                gridOptions.AppendFormat("onSuccess: {0},", data.GridOnSuccess).AppendLine();
            gridOptions.AppendLine("rowbinddata: true,");

            // handle grid sorting, set default sorting order if present
            GridColumn actualColumn;
            // An explicit sort field wins. Otherwise the fallback order is a "seqno" column
            // ascending, then an "updatedate" column descending, then the first key column
            // ascending. If none of these exists, no sort options are written. Field names are
            // matched without regard to case.
            if (!string.IsNullOrEmpty(data.DefaultSortField))
            {
                gridOptions.AppendFormat("sortname:'{0}',", data.DefaultSortField).AppendLine();

                //default sort order
                gridOptions.AppendFormat("sortorder:'{0}',",data.DefaultSortOrder.ToString().ToLower()).AppendLine();
            }
            else
            {//设置默认排序列
                actualColumn = data.GridColumns.FirstOrDefault(col => col.FieldName.ToLower() == "seqno");
                if (actualColumn != null)
                {
                    gridOptions.AppendFormat("sortname:'{0}',", actualColumn.FieldName).AppendLine();
                    //default sort order
                    gridOptions.AppendFormat("sortorder:'{0}',", GridSortOrder.Asc.ToString().ToLower()).AppendLine();
                }
                else
                {
                    actualColumn = data.GridColumns.FirstOrDefault(col => col.FieldName.ToLower() == "updatedate");
                    if (actualColumn != null)
                    {
                        gridOptions.AppendFormat("sortname:'{0}',", actualColumn.FieldName).AppendLine();
                        //default sort order
                        gridOptions.AppendFormat("sortorder:'{0}',", GridSortOrder.Desc.ToString().ToLower()).AppendLine();
                    }
                    else
                    {
                        actualColumn = data.GridColumns.FirstOrDefault(col => col.ColumnSettings.ColumnIsKey);
                        if (actualColumn != null)
                        {
                            gridOptions.AppendFormat("sortname:'{0}',", actualColumn.FieldName).AppendLine();
                            //default sort order
                            gridOptions.AppendFormat("sortorder:'{0}',", GridSortOrder.Asc.ToString().ToLower()).AppendLine();
                        }
                    }
                }
            }

            //快捷查询
            List<GridColumn> searchColumns = data.GridColumns.Where(col => col.ColumnSettings.ColumnIsQuickSearch).ToList();
            // The prompt lists the quick-search titles with the enumeration comma between them and
            // the word for "or" before the last. For titles A, B, C the loop gives A followed by a
            // comma (0 < 1), B followed by "or" (1 == 1), then C. A single title gets neither.
            int searchColumnsCount = searchColumns.Count;
            if (searchColumnsCount > 0)
            {
                string searchText = "请输入";
                for (int i = 0; i < searchColumnsCount; i++)
                {
                    searchText += searchColumns[i].ColumnSettings.ColumnTitle;
                    if (i == searchColumnsCount - 2)
                    {
                        searchText += "或者";
                    }
                    else if (i < searchColumnsCount - 2)
                    {
                        searchText += "、";
                    }

                }
                gridOptions.AppendFormat("searchtext:'{0}',", searchText).AppendLine();
                // qtype lists the quick-search field names, joined by commas in column order.
                string qtype = string.Join(",", (from col in searchColumns select col.FieldName).ToArray());
                gridOptions.AppendFormat("qtype:'{0}',", qtype).AppendLine();
            }

            //render summary
            if (!string.IsNullOrEmpty(data.GridSummaryTemplate))
            {
                // A template supplied by the caller replaces the generated one entirely.
                gridOptions.AppendFormat("summaryTemplate:'{0}',", data.GridSummaryTemplate).AppendLine();
            }
            else
            {
                var summaryColumns = data.GridColumns.Where(s => s.ColumnSettings.ColumnSummary != null);
                if (summaryColumns.Count() > 0)
                {
                    var summaryTemplate = new StringBuilder();
                    foreach (var item in summaryColumns)
                    {
                        // Each entry is the title, the summary description, then $[Field] followed
                        // by four non-breaking spaces.
                        summaryTemplate.AppendFormat("{0}{1}:$[{2}]&nbsp;&nbsp;&nbsp;&nbsp;", item.ColumnSettings.ColumnTitle, item.ColumnSettings.ColumnSummary.GetDescription(), item.FieldName);
                    }
                    // Square brackets become braces only after the whole template is built, so
                    // $[Amount] becomes the jQuery template placeholder ${Amount}. Brackets inside
                    // titles are converted as well.
                    gridOptions.AppendFormat("summaryTemplate:'{0}',", summaryTemplate.Replace("[", "{").Replace("]", "}")).AppendLine();
                }
            }

            //快速查询和高级查询
            
            //render searching columns
            gridOptions.AppendLine("searchitems:[");
            int itemIndex = 0;
            // searchitems is always written, even as an empty array. Commas go only between items:
            // itemIndex is compared to the total count.
            var advSearchColumns = data.GridColumns.Where(col => col.ColumnSettings.ColumnIsAdvancedSearch);
            int advSearchColumnsCount = advSearchColumns.Count();
            foreach (var col in advSearchColumns)
            {
                actualColumn = col;
                itemIndex++;
                gridOptions.AppendFormat("{{ display: '{0}', name: '{1}' }}", actualColumn.ColumnSettings.ColumnTitle, actualColumn.FieldName);
                if (itemIndex < advSearchColumnsCount)
                {
                    gridOptions.AppendLine(",");
                }
            }
            gridOptions.AppendLine();
            gridOptions.AppendLine("],");

            //render grid buttons
            gridOptions.AppendLine("buttons:[");
            itemIndex = 0;
            // Each button object ends with its name key, which has no trailing comma, so every
            // optional key before it can keep its comma.
            int buttonsCount = data.GridButtons.Count();
            foreach (var btn in data.GridButtons)
            {
                itemIndex++;
                gridOptions.Append("{");
                if (!string.IsNullOrEmpty(btn.ButtonTitle))
                    gridOptions.AppendFormat("displayname:'{0}',", btn.ButtonTitle);//displayname: '增加', 
                if (!string.IsNullOrEmpty(btn.ButtonToolTip))//title: '增加新记录',
                    gridOptions.AppendFormat("title:'{0}',", btn.ButtonToolTip);
                // The enum name of any non-Normal button type is used as the CSS class.
                if (btn.ButtonType != GridButtonType.Normal)//, bclass: 'Add',
                    gridOptions.AppendFormat("bclass:'{0}',", btn.ButtonType.ToString());
                // The action URL is URL-decoded before being placed in single quotes.
                if (!string.IsNullOrEmpty(btn.ButtonActionUrl))//url:'./categoryform',
                    gridOptions.AppendFormat("url:'{0}',", HttpUtility.UrlDecode(btn.ButtonActionUrl));
                // Options are serialized to JSON by JavaScriptSerializer and inserted as an object
                // literal.
                if (btn.ButtonOptions != null)
                    gridOptions.AppendFormat("options:{0},", new JavaScriptSerializer().Serialize(btn.ButtonOptions));
                if (!string.IsNullOrEmpty(btn.ButtonOnPress))//onpress:clickformAdd
                    gridOptions.AppendFormat("onpress:{0},", btn.ButtonOnPress);
                gridOptions.AppendFormat("name:'{0}'", btn.ButtonName).Append("}");
                if (itemIndex < buttonsCount)
                {
                    gridOptions.AppendLine(",");
                }
            }
            gridOptions.AppendLine();
            gridOptions.AppendLine("],");

            // handle enum column
            for (int i = data.GridColumns.Count - 1; i >= 0; i--)
            {
                // The loop walks from the end because Insert(i, ...) pushes the enum column to
                // i+1. Going forward would meet that same column again and insert endlessly. Going
                // backward moves on to i-1, which the insert does not touch.
                var col = data.GridColumns.ElementAt(i);
                if (!string.IsNullOrEmpty(col.ColumnSettings.ColumnEnumKey))
                {
                    // The derived text column goes in just before its enum column. This happens
                    // before the inline data JSON and the colModel are built, so both include the
                    // new columns.
                    data.GridColumns.Insert(i, GetEnumTextColumn(col));
                }
            }

            //data renderer
            if (data.GridDataSource != null)
                gridOptions.AppendLine("onInit: function () { var data = {data}; grid.flexAddData(data); },".Replace("{data}", GetDataSourceJson(data)));

            // render columns
            gridOptions.AppendLine("colModel:[");
            itemIndex = 0;
            int columnsCount = data.GridColumns.Count;
            foreach (var column in data.GridColumns)
            {
                actualColumn = column;
                itemIndex++;
                gridOptions.Append("{");
                if (!string.IsNullOrEmpty(actualColumn.FieldName))
                    gridOptions.AppendFormat("name:'{0}',", actualColumn.FieldName);

                // An auto column's width is an expression computed by GetAutoColumnWidth. A column
                // with no width emits no width key.
                if (IsAutoColumn(actualColumn))
                    gridOptions.AppendFormat("width:{0},", GetAutoColumnWidth(data));
                else
                {
                    if (!string.IsNullOrEmpty(actualColumn.ColumnSettings.ColumnWidth))
                    {
                        gridOptions.AppendFormat("width:{0},", actualColumn.ColumnSettings.ColumnWidth);
                    }
                }

                if (actualColumn.ColumnSettings.ColumnIsKey)
                    gridOptions.Append("iskey:true,");
                if (actualColumn.ColumnSettings.ColumnSortable)
                    gridOptions.Append("sortable:true,");
                // align is the header alignment and contentalign the cell alignment, both as enum
                // names.
                gridOptions.AppendFormat("align:'{0}',", actualColumn.ColumnSettings.ColumnHeaderAlignment.ToString());
                gridOptions.AppendFormat("contentalign:'{0}',", actualColumn.ColumnSettings.ColumnAlignment.ToString());
                // The raw enum value of the summary kind is emitted here, not its description.
                if (actualColumn.ColumnSettings.ColumnSummary != null)
                    gridOptions.AppendFormat("summary:'{0}',", actualColumn.ColumnSettings.ColumnSummary.Value);
                // Both a hidden column and a toggle column start hidden.
                if (actualColumn.ColumnSettings.ColumnHidden)
                    gridOptions.Append("hide:true,");
                if (actualColumn.ColumnSettings.ColumnToggle)
                    gridOptions.Append("hide:true,");

                // 处理列显示函数
                if (!string.IsNullOrEmpty(actualColumn.ColumnSettings.ColumnTemplate) ||
                    !string.IsNullOrEmpty(actualColumn.ColumnSettings.ColumnJavascript) ||
                    actualColumn.ColumnSettings.ColumnLinkTemplates != null)
                {

                    // The generated process function wraps the raw value in a span. It then
                    // replaces the span's content with a rendered template and/or the result of
                    // the column JavaScript.
                    gridOptions.AppendLine("process:function(value,id,row){");
                    gridOptions.AppendLine("var cell = $('<span>'+value+'</span>');");

                    StringBuilder templateBuilder = new StringBuilder();

                    // Quotes already written as \' are first reduced to ', then every ' becomes
                    // \\\'. Inside the single-quoted JavaScript string this leaves \' in the
                    // template text. The return line below turns \' back into '.
                    if (!string.IsNullOrEmpty(actualColumn.ColumnSettings.ColumnTemplate))
                    {
                        //template
                        templateBuilder.Append(
                            GetColumnTemplateControl(actualColumn).Replace(@"\'", "'").Replace("'", @"\\\'")
                            );
                    }

                    //operation links
                    if (actualColumn.ColumnSettings.ColumnLinkTemplates != null)
                    {
                        foreach (var template in actualColumn.ColumnSettings.ColumnLinkTemplates)
                        {
                            // Each link template is called with the field name. Its HTML is
                            // trimmed, its newlines are removed so it fits in one string literal,
                            // and its quotes are escaped the same way as the column template.
                            templateBuilder.Append(
                                template(actualColumn.FieldName).ToHtmlString().Trim().Replace(System.Environment.NewLine, "").Replace(@"\'", "'").Replace("'", @"\\\'")
                                );
                        }
                    }

                    // The combined template is rendered against the row with $.tmpl, so ${Field}
                    // placeholders take that row's values.
                    if (templateBuilder.Length > 0)
                        gridOptions.AppendFormat("cell.empty().append($.tmpl('{0}',row));", templateBuilder.ToString());

                    //column javascript
                    gridOptions.AppendFormat(";cell.html({0});", actualColumn.ColumnSettings.ColumnJavascript);
                    // In the output JavaScript the regex is /\\'/g, which matches backslash plus
                    // quote and restores the plain quote.
                    gridOptions.AppendLine("; return cell.html().replace(/\\\\'/g,\"'\");");
                    gridOptions.AppendLine("},");
                }
                // If ColumnProcess is set as well as a template, a second process key is written;
                // in a JavaScript object literal the later key is the one kept.
                if (!string.IsNullOrEmpty(actualColumn.ColumnSettings.ColumnProcess))//render js process function
                    gridOptions.AppendFormat("process:{0},", actualColumn.ColumnSettings.ColumnProcess);

                // display is written last with no trailing comma; commas between columns follow
                // the same itemIndex rule as above.
                gridOptions.AppendFormat("display:'{0}'", actualColumn.ColumnSettings.ColumnTitle).Append("}");

                if (itemIndex < columnsCount)
                {
                    gridOptions.AppendLine(",");
                }
            }

            gridOptions.AppendLine();
            gridOptions.AppendLine("]");

            // The first close ends the flexigrid options call and the second ends the
            // document-ready function.
            gridOptions.AppendLine("});").AppendLine("});");
            return gridOptions.ToString();
        }

        /// <summary>
        /// Builds the text column shown in place of an enum value. It copies width, sorting,
        /// alignment, toggle, template, script, title and process. Key, hidden, summary and
        /// enum-key settings are not copied.
        /// </summary>
        private GridColumn GetEnumTextColumn(GridColumn column)
        {
            // The new field name is the original field name, the separator constant and the enum
            // key.
            var col = new GridColumn(column.FieldName + nbConstant.GRID_COLUMN_ENUM_KEY_SEPARATOR + column.ColumnSettings.ColumnEnumKey);
            col.ColumnSettings.Width(column.ColumnSettings.ColumnWidth);
            col.ColumnSettings.Sortable(column.ColumnSettings.ColumnSortable);
            col.ColumnSettings.HeaderAlign(column.ColumnSettings.ColumnHeaderAlignment);
            col.ColumnSettings.Align(column.ColumnSettings.ColumnAlignment);
            col.ColumnSettings.Toggle(column.ColumnSettings.ColumnToggle);
            col.ColumnSettings.Template(column.ColumnSettings.ColumnTemplate);
            col.ColumnSettings.Javascript(column.ColumnSettings.ColumnJavascript);
            col.ColumnSettings.Title(column.ColumnSettings.ColumnTitle);
            col.ColumnSettings.Process(column.ColumnSettings.ColumnProcess);

            return col;

        }

        /// <summary>
        /// Builds a JavaScript array of name/value objects. Entries with null values are skipped. A
        /// value containing ' or $ is written unquoted as a JavaScript expression. Any other value
        /// is quoted as a string literal.
        /// </summary>
        private string GetExtParams(IDictionary<string, object> dic)
        {
            var sb = new StringBuilder("[");
            foreach (var key in dic.Keys)
            {
                if (dic[key] == null)
                    continue;

                sb.Append("{");
                // For example, status "1" gives value: '1', while "$('#d').val()" is written as is
                // and runs in the browser.
                if (dic[key].ToString().Contains("'") || dic[key].ToString().Contains("$"))
                {
                    sb.AppendFormat(" name: '{0}', value: {1} ", key, dic[key]);
                }
                else
                {
                    sb.AppendFormat(" name: '{0}', value: '{1}' ", key, dic[key]);
                }
                sb.Append("},");
            }
            // Drops the comma after the last object. If every value was null the result is "[]".
            return sb.ToString().TrimEnd(',') + "]";
        }

        /// <summary>
        /// Returns a JavaScript expression, not a number. It starts from the grid width and
        /// subtracts each counted non-auto column's width plus 10 for each. Then it subtracts 55
        /// when checkboxes are shown, 30 otherwise. Example: with a grid width of
        /// "getTotalWidth()-2", columns of 100 and 80, and no checkbox, the result is
        /// "getTotalWidth()-2-100-10-80-10-30".
        /// </summary>
        private string GetAutoColumnWidth(GridSettings<T> data)
        {
            string width = data.GridWidth;
            int autoColumnCount = data.GridColumns.Where(c => IsAutoColumn(c)).Count();
            // At most one column may be auto width; a second throws while the options script is
            // being built.
            if (autoColumnCount > 1)
                throw new Exception("自适应列只能有一列，请设置列宽！");
            
            foreach (var col in data.GridColumns)
            {
                // A column counts if it is visible or has an enum key, so a hidden enum column
                // still takes width.
                if ((!col.ColumnSettings.ColumnHidden || !string.IsNullOrEmpty(col.ColumnSettings.ColumnEnumKey)) && !IsAutoColumn(col))
                {
                    width += "-" + col.ColumnSettings.ColumnWidth + "-10";
                }
            }
            if (data.EnableShowCheckBox)
            {
                width += "-55";
            }
            else
            {
                width += "-30";
            }
            return width;
        }

        /// <summary>
        /// Width "auto" is matched without regard to case.
        /// </summary>
        private bool IsAutoColumn(GridColumn column)
        {
            return column.ColumnSettings.ColumnWidth.ToLower() == "auto";
        }

        /// <summary>
        /// Fills the {0} slot of the form with one block per search column. The confirm and cancel
        /// links have fixed ids, btnAdvQuery and btnAdvCancel. With no controls the form is left
        /// empty.
        /// </summary>
        private string GenerateAdvanceQueryPanel(IEnumerable<GridColumn> searchColumns)
        {
            var model = @"<form class=""pageFormContent"">
                            {0}
                        </form>
                        <div style=""padding-left: 40%;"">
                            <a href=""javascript:;"" class=""button"" id=""btnAdvQuery""><span>确&#12288;定</span></a>
                            <a href=""javascript:;"" class=""button"" id=""btnAdvCancel""><span>取&#12288;消</span></a>
                        </div>";

            var sb = new StringBuilder();

            foreach (var column in searchColumns)
            {
                sb.AppendLine(GetSearchControl(column));
            }

            if (sb.Length > 0)
            {
                model = string.Format(model, sb.ToString());
            }
            else
            {
                model = string.Format(model, "");
            }

            return model;
        }

        /// <summary>
        /// Returns a labeled paragraph, or two paragraphs for range controls. A column with no
        /// search control type gives an empty string.
        /// </summary>
        private string GetSearchControl(GridColumn column)
        {
            string result = string.Empty;
            string searchFieldTemplate = @"<p>
                    <label for=""{0}"">{1}</label>
                    {2}</p>";

            if (column.ColumnSettings.ColumnSearchControlType != null)
            {
                // A drop-down needs an enum key. A DropDownList column without one falls through
                // to the plain text box at the end.
                if (column.ColumnSettings.ColumnSearchControlType == SearchControlType.DropDownList && !string.IsNullOrEmpty(column.ColumnSettings.ColumnEnumKey))
                {
                    // Items come from the IEnumService registered with the MVC DependencyResolver.
                    var enumListItem = DependencyResolver.Current.GetService<IEnumService>().GetEnumDataSource(column.ColumnSettings.ColumnEnumKey);
                    // The first item has an empty value, so nothing is selected at the start.
                    enumListItem.Insert(0, new SelectListItem() { Text = "<请选择>", Value = "" });
                    result = this.htmlHelper.DropDownList(column.FieldName, enumListItem).ForSearch(QueryMethod.Equal).ToHtmlString();
                    result = string.Format(searchFieldTemplate, column.FieldName, column.ColumnSettings.ColumnTitle, result);
                }
                else if (column.ColumnSettings.ColumnSearchControlType == SearchControlType.DateBlock)
                {
                    // Both range boxes share the field name and differ only in the query method
                    // given to ForSearch: greater-or-equal for the start box, less-or-equal for
                    // the end box.
                    string startDate = this.htmlHelper.TextBox(column.FieldName, string.Empty, new { @class = "textInput formatdate" }).ForSearch(QueryMethod.GreaterThanOrEqual).ToHtmlString();

                    startDate = string.Format(searchFieldTemplate, column.FieldName, column.ColumnSettings.ColumnTitle + "开始", startDate);

                    string endDate = this.htmlHelper.TextBox(column.FieldName, string.Empty, new { @class = "textInput formatdate" }).ForSearch(QueryMethod.LessThanOrEqual).ToHtmlString();
                    // The end box's id is changed by text replacement to FieldName + "End", so the
                    // two ids differ and the label's for attribute matches.
                    endDate = string.Format(searchFieldTemplate, column.FieldName + "End", column.ColumnSettings.ColumnTitle + "结束", endDate.Replace(@"id=""" + column.FieldName, @"id=""" + column.FieldName + "End"));

                    result = startDate + Environment.NewLine + endDate;
                }
                else if (column.ColumnSettings.ColumnSearchControlType == SearchControlType.NumberBlock)
                {
                    string numStart = this.htmlHelper.TextBox(column.FieldName, string.Empty, new { @class = "textInput textNumber" }).ForSearch(QueryMethod.GreaterThanOrEqual).ToHtmlString();

                    numStart = string.Format(searchFieldTemplate, column.FieldName, column.ColumnSettings.ColumnTitle + "大于", numStart);

                    string numEnd = this.htmlHelper.TextBox(column.FieldName, string.Empty, new { @class = "textInput textNumber" }).ForSearch(QueryMethod.LessThanOrEqual).ToHtmlString();
                    numEnd = string.Format(searchFieldTemplate, column.FieldName + "End", column.ColumnSettings.ColumnTitle + "小于", numEnd.Replace(@"id=""" + column.FieldName, @"id=""" + column.FieldName + "End"));

                    result = numStart + Environment.NewLine + numEnd;
                }
                else
                {
                    // Any other control type gives a single text box using a Like query.
                    result = this.htmlHelper.TextBox(column.FieldName, string.Empty, new { @class = "textInput" }).ForSearch(QueryMethod.Like).ToHtmlString();
                    result = string.Format(searchFieldTemplate, column.FieldName, column.ColumnSettings.ColumnTitle, result);
                }
            }

            // Adds the nowrap class to every paragraph in the result, including both halves of a
            // range.
            if (column.ColumnSettings.ColumnSearchControlNowrap)
            {
                result = result.Replace("<p>", "<p class=\"nowrap\">");
            }

            return result;
        }

        /// <summary>
        /// The script waits 100 ms. Then, if #advquerybutton is on the page, it places the panel
        /// just below that button: its top offset plus its height.
        /// </summary>
        private string SetAdvanceQueryPanelTopScript()
        {
            string script = @"
            setTimeout(function () {
                var advquerybutton = $(""#advquerybutton"");
                if(advquerybutton.length > 0)
                    $(""#advQueryPanel"").css(""top"", advquerybutton.offset().top + advquerybutton.height());
            }, 100);";
            return script;
        }

        /// <summary>
        /// The keywords TextBox and Label expand to fixed markup with ${Field} template
        /// placeholders; any other value is used unchanged as the template text.
        /// </summary>
        private string GetColumnTemplateControl(GridColumn column)
        {
            string result = column.ColumnSettings.ColumnTemplate;
            switch (result)
            {
                case "TextBox":
                    result = @"<input type=""text"" name=""[FieldName]"" value=""${[FieldName]}"" style=""text-align:[Align]; width:[Width];"" class=""control"" >";
                    result = result.Replace("[FieldName]", column.FieldName).Replace("[Align]", column.ColumnSettings.ColumnAlignment.ToString().ToLower()).Replace("[Width]", column.ColumnSettings.ColumnWidth + "px");
                    break;

                case "Label":
                    result = @"<input type=""hidden"" name=""[FieldName]"" value=""${[FieldName]}"" /><span>${[FieldName]}</span>";
                    // This markup has no [Align] or [Width] marker, so only the field name is
                    // replaced.
                    result = result.Replace("[FieldName]", column.FieldName).Replace("[Align]", column.ColumnSettings.ColumnAlignment.ToString().ToLower()).Replace("[Width]", column.ColumnSettings.ColumnWidth + "px");
                    break;
            }
            return result.Trim();
        }

        /// <summary>
        /// Serializes GridDataSource for the onInit option, which passes it to grid.flexAddData
        /// when the grid starts. It runs after the enum text columns are inserted, so their field
        /// names are included.
        /// </summary>
        private string GetDataSourceJson(GridSettings<T> s)
        {
            // One page of up to 10000 rows starting at index 0. The key is the first key column's
            // field name, or empty when there is none.
            nbPageInfo pageInfo = new nbPageInfo() { PageIndex = 0, PageSize = 10000, ColKey = s.GridColumns.FirstOrDefault(c => c.ColumnSettings.ColumnIsKey)?.FieldName ?? string.Empty, ColsInfo = s.GridColumns.Select(c => c.FieldName).ToArray() };
            JsonGridData jsonData = pageInfo.ToGridData<T>(s.GridDataSource, s.GridDataSource.Count(), null);
            JavaScriptSerializer jsonSz = new JavaScriptSerializer();
            return jsonSz.Serialize(jsonData);
        }
    }
}
