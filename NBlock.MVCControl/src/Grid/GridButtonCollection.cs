/*
 * Collects toolbar buttons for a grid. Each preset Bind helper creates a GridButton, adds it to
 * the list and returns it for further fluent setup. The helpers funnel into Bind(name, title),
 * which sets the tooltip to the title before the button is appended; the ICollection members
 * expose that same list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Html = System.Web.Mvc.Html;

namespace NBlock.MVCControl.Grid
{
    /// <summary>
    /// 数表格按钮集合
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class GridButtonCollection<T> : ICollection<GridButton> where T : class
    {
        /// <summary>
        /// Buttons are enumerated in the order they were bound or added.
        /// </summary>
        private readonly IList<GridButton> _buttons = new List<GridButton>();

        public GridButton Bind(Html.GridButtonType type, string title = "新建", string actionUrl = "Edit")
        {
            // The name is the enum member name, e.g. GridButtonType.Edit gives "Edit"; the click
            // handler is "AddNewTwo" whatever the type.
            return Bind(type.ToString(), title).Type(type).Action(actionUrl).OnClick("AddNewTwo");
        }

        public GridButton BindAddButton(string title = "新建",
            Html.GridButtonType type = Html.GridButtonType.Add, string actionUrl = "Edit")
        {
            return Bind(type.ToString(), title).Type(type).Action(actionUrl).OnClick("AddNewTwo");
        }

        public GridButton BindDeleteButton(string actionUrl = "DeleteAll", string title = "批量删除",
            Html.GridButtonType type = Html.GridButtonType.Delete)
        {
            return Bind(type.ToString(), title).Type(type).Action(actionUrl).OnClick("DeleteBatchRecord");
        }

        public GridButton BindSelectButton(string title = "选择", Html.GridButtonType type = Html.GridButtonType.Add)
        {
            // Select and cancel buttons set no Action; they only name a client click function.
            return Bind(type.ToString(), title).Type(type).OnClick("GridSelectedRow");
        }

        public GridButton BindCancelButton(string title = "取消", Html.GridButtonType type = Html.GridButtonType.Cancel)
        {
            return Bind(type.ToString(), title).Type(type).OnClick("CloseDialog");
        }

        public GridButton Bind(string name, string title, Html.GridButtonType type, string onPressFunction,
            string toolTip = null)
        {
            // Replaces the tooltip set by Bind(name, title) with toolTip when one is given, and
            // otherwise with the title again.
            return
                Bind(name, title).Type(type).OnClick(onPressFunction).ToolTip(toolTip ?? title);
        }

        public GridButton Bind(string name, string title, Html.GridButtonType type)
        {
            return Bind(name, title).Type(type);
        }

        public GridButton Bind(string title, Html.GridButtonType type)
        {
            return Bind(type.ToString(), title).Type(type);
        }

        public GridButton Bind(string name, string title)
        {
            var b = new GridButton(name, title);
            // Every bound button starts with its tooltip equal to its title, and later ToolTip
            // calls override it.
            b.ToolTip(title);
            _buttons.Add(b);
            return b;
        }

        public IEnumerator<GridButton> GetEnumerator()
        {
            return _buttons.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Unlike Bind, Add does not set a default tooltip.
        /// </summary>
        public void Add(GridButton item)
        {
            _buttons.Add(item);
        }

        public void Clear()
        {
            _buttons.Clear();
        }

        public bool Contains(GridButton item)
        {
            return _buttons.Contains(item);
        }

        public void CopyTo(GridButton[] array, int arrayIndex)
        {
            _buttons.CopyTo(array, arrayIndex);
        }

        public bool Remove(GridButton item)
        {
            return _buttons.Remove(item);
        }

        public int Count
        {
            get { return _buttons.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }
    }
}
