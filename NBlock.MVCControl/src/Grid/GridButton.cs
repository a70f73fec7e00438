/*
 * Describes one grid toolbar button through a fluent builder. The constructor takes the name and
 * title. Every other setting is set through a chainable method that stores one value and returns
 * the same instance. The properties are internal with private setters, so code outside the
 * assembly can only write them through these methods, and only code inside the assembly can read
 * them.
 */
using System;
using System.Web.Mvc.Html;

namespace NBlock.MVCControl.Grid
{
    public class GridButton
    { 
        string buttonName;
        internal string ButtonName { get => buttonName; private set => buttonName = value; }
        string buttonTitle;
        internal string ButtonTitle { get => buttonTitle; private set => buttonTitle = value; }
        string buttonToolTip;
        internal string ButtonToolTip { get => buttonToolTip; private set => buttonToolTip = value; }
        GridButtonType buttonType;
        internal GridButtonType ButtonType { get => buttonType; private set => buttonType = value; }
        string buttonOnPress;
        internal string ButtonOnPress { get => buttonOnPress; private set => buttonOnPress = value; }
        string buttonActionUrl;
        internal string ButtonActionUrl { get => buttonActionUrl; private set => buttonActionUrl = value; }
        object buttonOptions;
        internal object ButtonOptions { get => buttonOptions; private set => buttonOptions = value; }

        /// <summary>
        /// Tooltip, type, click handler, action URL and options stay at their defaults until the
        /// matching method is called.
        /// </summary>
        public GridButton(string buttonName,string buttonTitle)
        {
            this.ButtonName = buttonName;
            this.ButtonTitle = buttonTitle;
        }
        public GridButton ToolTip(string title)
        {
            this.ButtonToolTip = title; return this;
        }
        public GridButton Type(GridButtonType type)
        {
            this.ButtonType = type;
            return this;
        }
        public GridButton OnClick(string function)
        {
            this.ButtonOnPress = function; return this;
        }
        public GridButton Action(string actionUrl)
        {
            this.ButtonActionUrl = actionUrl; return this;
        }
        /// <summary>
        /// The object is kept as given, with no conversion or check.
        /// </summary>
        public GridButton Options(object opts)
        {
            this.ButtonOptions = opts; return this;
        }
    }
}
