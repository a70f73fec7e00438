/*
 * Builds the JSON payload for a paged grid from plain objects. ConvertFromList and
 * ConvertFromPagedList both turn each item into a GridRow: the id comes from the key property, and
 * the cell values follow the order of the column names. Both read values by reflection through
 * getValue. Enum columns are first resolved to display text through the IEnumService from the
 * dependency resolver. PagedList is the input shape for the paged variant, and GridError is the
 * slot for reporting a failure.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using NBlock.Core;
using NBlock.MVCControl.Grid;

namespace NBlock.MVCControl {
    public class JsonGridData {

        public JsonGridData() {}
        public JsonGridData(int pageIndex, int totalCount, IList<GridRow> data) {
            page = pageIndex;
            total = totalCount;
            rows = data;
        }

        /// <summary>
        /// 网格展示的页面号，第几页，必须大于等于1，如果用于排序，或筛选查询时，这个应该为1
        /// 当排序或查询切换时，这个传递那个 1
        /// </summary>
        public int page { get; set; }
        /// <summary>
        /// 网格展示数据总数
        /// </summary>
        public int total { get; set; }

        /// <summary>
        /// Not filled by either converter, so it stays null unless the caller sets it.
        /// </summary>
        public IDictionary<string, object> summary { get; set; }
        /// <summary>
        /// 网格数据
        /// </summary>
        public IList<GridRow> rows { get; set; }
        /// <summary>
        /// Column names in the same order as each row's cell values; only ConvertFromPagedList sets
        /// it.
        /// </summary>
        public IList<string> keys { get; set; }
        public GridError error { get; set; }

        /// <summary>
        /// Always reports page 1 with the whole list as one page. A null list gives total 0 and
        /// leaves rows null instead of an empty list.
        /// </summary>
        public static JsonGridData ConvertFromList<T>(List<T> list, string key, string[] cols) where T : class {
            var jData = new JsonGridData();
            jData.page = 1;
            if (list != null) {
                jData.total = list.Count;
                jData.rows = new List<GridRow>();
                GridRow item;
                foreach (var t in list) {
                    // The key property is read through getValue like any column, so a missing key
                    // property gives an empty id.
                    item = new GridRow { id = getValue(t, key), cell = new List<string>() };
                    foreach (var s in cols) {
                        item.cell.Add(getValue(t, s));
                    }
                    jData.rows.Add(item);
                }
            }
            else {
                jData.total = 0;
            }
            return jData;
        }

        /// <summary>
        /// Returns the value of a column as display text, and never returns null. An enum column
        /// reads its field value through a recursive call, then looks up the text by the column's
        /// enum key; missing text becomes an empty string. Any other name is looked up as a public
        /// property of the object's runtime type, and a missing property or a null value gives an
        /// empty string.
        /// </summary>
        private static string getValue<T>(T t, string pname) where T : class {
            if (GridColumn.IsEnumColumn(pname)) {
                var typeValue = getValue(t, GridColumn.GetEnumColumnField(pname));
                var typeDesc = DependencyResolver.Current.GetService<IEnumService>().GetEnumText(GridColumn.GetEnumColumnKey(pname), typeValue);
                return typeDesc ?? string.Empty;
            }
            var tType = t.GetType();
            var tProperty = tType.GetProperty(pname);
            if (tProperty != null) {
                var tValue = tProperty.GetValue(t, null);
                if (tValue != null) {
                    // Both decimal and nullable decimal properties are matched, since the declared
                    // type, not the boxed value, is checked.
                    if (tProperty.PropertyType == typeof(decimal) || tProperty.PropertyType == typeof(decimal?))
                        return decimal.Parse(tValue.ToString()).ToString("g0");//去掉小数点后面为零的部分
                    return tValue.ToString();
                }
                return "";
            }
            return "";
        }

        public static JsonGridData ConvertFromPagedList<T>(PagedList<T> pagelist, string key, string[] cols) where T : class {
            var jData = new JsonGridData();
            // PageIndex is zero-based while page is one-based, so PageIndex 0 is sent as page 1.
            jData.page = pagelist.PageIndex + 1;
            // Total is copied as given, so it is the full count of matching items, not the number
            // of rows on this page.
            jData.total = pagelist.Total;
            jData.rows = new List<GridRow>();
            GridRow item;
            foreach (var t in pagelist.DataList) {
                item = new GridRow {
                    id = getValue(t, key),
                    cell = new List<string>()
                };
                foreach (var s in cols) {
                    item.cell.Add(getValue(t, s));
                }
                jData.rows.Add(item);
            }
            jData.keys = cols;
            return jData;
        }
    }

    /// <summary>
    /// One grid row: the row id and its cell texts, in the order of the requested columns.
    /// </summary>
    public class GridRow {
        public string id { get; set; }
        public List<string> cell { get; set; }
    }

    public class GridError {
        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// One page of data: DataList holds only this page's items, PageIndex counts from zero, and
    /// Total counts all items.
    /// </summary>
    public class PagedList<T> where T : class {
        public IEnumerable<T> DataList { get; set; }
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        public int Total { get; set; }
    }
}
