/*
 * Collects the column definitions of a grid over model type T, in the order they are bound. Each
 * Bind variant appends one GridColumn and returns its settings object, so the caller can chain
 * further options. The expression overloads take the member name from the lambda. Unless a title
 * is given, they look up its display name through ModelMetadata against a throwaway T instance
 * created once in the constructor; lookup failures are swallowed and leave the title as passed.
 * The plain ICollection members work on the same list and add columns without any of these
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web.Mvc.Html;

namespace NBlock.MVCControl.Grid
{
    public class GridColumnCollection<T> : ICollection<GridColumn> where T : class
    {
        private readonly IList<GridColumn> _columns = null;

        /// <summary>
        /// Empty instance of T, used only as the model for metadata lookups.
        /// </summary>
        private readonly object _ModelInstance = null;

        public GridColumnCollection()
        {
            // Activator needs T to have a public parameterless constructor; without one,
            // constructing the collection throws.
            _ModelInstance = Activator.CreateInstance(typeof(T));
            _columns = new List<GridColumn>();
        }

        /// <summary>
        ///     访问属性方式绑定列
        /// </summary>
        /// <param name="action"></param>
        /// <param name="title"></param>
        /// <param name="width"></param>
        /// <param name="sortable"></param>
        /// <returns></returns>
        public GridColumnSettings Bind(Expression<Func<T, object>> action, string title = null, int width = 100,
                                       bool sortable = true)
        {
            // Only the last member is used: x => x.Dept.Name binds the field "Name", and a method
            // call or a constant is rejected here.
            var body = action.Body.RemoveUnary() as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("非法的使用Bind方法，当前表达式不可解析");
            }
            try
            {
                var metaData = ModelMetadata.FromStringExpression(body.Member.Name
                                                                  , new ViewDataDictionary(_ModelInstance));

                // An explicit title wins; otherwise the metadata DisplayName is used, then the
                // bare property name.
                title = title ?? metaData.DisplayName ?? metaData.PropertyName;
            }
            catch (Exception)
            {
                //屏蔽寻找DisplayName失败异常                
            }
            return Bind(body.Member.Name, title, width, sortable);
        }

        /// <summary>
        ///     字符串方式绑定列
        /// </summary>
        /// <param name="bindField"></param>
        /// <param name="title"></param>
        /// <param name="width"></param>
        /// <param name="sortable"></param>
        /// <returns></returns>
        public GridColumnSettings Bind(string bindField, string title = null, int width = 100, bool sortable = true)
        {
            var gridColumn = new GridColumn(bindField);
            // The column is added before its settings are applied, so it is already in the list
            // even if a setter throws.
            _columns.Add(gridColumn);
            gridColumn.ColumnSettings.Title(title);
            gridColumn.ColumnSettings.Width(width);
            gridColumn.ColumnSettings.Sortable(sortable);
            return gridColumn.ColumnSettings;
        }

        public GridColumnSettings BindEnum(Expression<Func<T, object>> action, string enumKey, int width = 70)
        {
            // The 100 passed to Bind is immediately overridden by width, and the title always
            // comes from metadata.
            return Bind(action, null, 100, true).Width(width).EnumKey(enumKey);
        }

        public GridColumnSettings BindEnum<TEnum>(Expression<Func<T, TEnum>> action, int width = 60)
        {
            // Starts empty rather than null, so a failed metadata lookup leaves an empty title
            // instead of a null one.
            string title = string.Empty;
            var body = action.Body.RemoveUnary() as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("非法的使用Bind方法，当前表达式不可解析");
            }
            try
            {
                var metaData = ModelMetadata.FromStringExpression(body.Member.Name
                                                                  , new ViewDataDictionary(_ModelInstance));
                title = metaData.DisplayName ?? metaData.PropertyName;
            }
            catch (Exception) { }
            var gridColumn = Bind(body.Member.Name, title, width, true);
            gridColumn.EnumKey<TEnum>();
            return gridColumn;
        }

        public GridColumnSettings BindDateTime(Expression<Func<T, object>> action, int width = 70)
        {
            // Date columns show year-month-day and get a date search control in place of the
            // default one.
            var gridColumn = Bind(action, null, 100, true).Width(width)
                .DateFormat("yyyy-MM-dd");
            gridColumn.ColumnSearchControlType = SearchControlType.DateBlock;

            return gridColumn;
        }

        public GridColumnSettings BindControl(Expression<Func<T, object>> action, GridControlType type = GridControlType.TextBox)
        {
            return Bind(action, null, 100, true).Template(type);
        }

        public GridColumnSettings BindControl(string bindField, GridControlType type = GridControlType.TextBox)
        {
            return Bind(bindField, null, 100, true).Template(type);
        }

        /// <summary>
        ///     绑定模板列
        /// </summary>
        /// <param name="width"></param>
        /// <param name="title"></param>
        /// <param name="bindField"></param>
        /// <returns></returns>
        public GridColumnSettings BindTemplate(int width = 120, string title = "操作", string bindField = "Id",
                                               bool sortable = false)
        {
            // The defaults suit a non-sortable operations column bound to the Id field.
            return Bind(bindField, title, width, sortable);
        }

        public IEnumerator<GridColumn> GetEnumerator()
        {
            return _columns.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Add and Insert take a prepared column as is; no title, width or sort defaults are
        /// applied.
        /// </summary>
        public void Add(GridColumn item)
        {
            _columns.Add(item);
        }

        public void Insert(int index, GridColumn item)
        {
            _columns.Insert(index, item);
        }

        public void Clear()
        {
            _columns.Clear();
        }

        public bool Contains(GridColumn item)
        {
            return _columns.Contains(item);
        }

        public void CopyTo(GridColumn[] array, int arrayIndex)
        {
            _columns.CopyTo(array, arrayIndex);
        }

        public bool Remove(GridColumn item)
        {
            return _columns.Remove(item);
        }

        public int Count
        {
            get { return _columns.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }
    }
}
