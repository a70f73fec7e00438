/*
 * Fluent builder for a tree view. Each setter stores one option and returns the same instance, so
 * calls can be chained. ToString checks that an action url was given, then renders a div and a
 * script block. The script starts the tree view plugin on document ready, can click a default node
 * after a short delay, and with Grid() defines a click handler that reloads a flexigrid for the
 * chosen node. TreeExtensions fills the builder, converts its urls, and then calls ToString.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web.Mvc;

namespace NBlock.MVCControl.Tree {
    public class TreeSettings {
        /// <summary>
        /// An empty id makes the other constructor generate one.
        /// </summary>
        public TreeSettings() : this(string.Empty) {}

        public TreeSettings(string Id) {
            // A generated id is "Tree_" followed by a Guid in "N" format, 32 hex digits with no
            // dashes, so each tree without an id gets its own element id.
            TreeId = (!string.IsNullOrEmpty(Id)) ? Id : string.Format("Tree_{0}", Guid.NewGuid().ToString("N"));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TreeId { get; private set; }

        internal object options { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TreeActionUrl { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool TreeShowCheck { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TreeOnCheckboxClick { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TreeOnNodeClick { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool TreeCascadeCheck { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal TreeTheme? TreeTheme { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TreeWidth { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TreeHeight { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal int TreelayoutH { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TreeDefaultNodeId { get; private set; }

        /// <summary>
        /// The setter is internal rather than private so TreeExtensions can replace it with the
        /// converted url.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TreeGridActionUrl { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TreeGridId { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TreeOnParseData { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool TreeSync { get; private set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal string TreeGridParamName { get; private set; }

        /// <summary>
        /// Sets the id as given, with no fallback to a generated id for an empty value.
        /// </summary>
        public TreeSettings ID(string id) {
            TreeId = id; return this;
        }

        public TreeSettings OnNodeClick(string function) {
            TreeOnNodeClick = function; return this;
        }

        /// <summary>
        /// Function names passed to these handlers are written into the script without quotes, so
        /// they must name functions visible from the ready callback.
        /// </summary>
        public TreeSettings OnCheckboxClick(string function) {
            TreeOnCheckboxClick = function; return this;
        }

        public TreeSettings OnParseData(string function) {
            TreeOnParseData = function; return this;
        }

        public TreeSettings CascadeCheck(bool enabled = true) {
            TreeCascadeCheck = enabled; return this;
        }

        public TreeSettings Action(string actionUrl) {
            TreeActionUrl = actionUrl; return this;
        }

        public TreeSettings ShowCheck(bool show = true) {
            TreeShowCheck = show; return this;
        }

        public TreeSettings Theme(TreeTheme? theme) {
            this.TreeTheme = theme; return this;
        }

        /// <summary>
        /// The number is written as is, so the script receives a plain number.
        /// </summary>
        public TreeSettings Width(int width) {
            TreeWidth = width.ToString(); return this;
        }

        /// <summary>
        /// The string is placed in .width(...) unquoted, so it must be a valid script expression; a
        /// percentage needs its own quotes.
        /// </summary>
        public TreeSettings Width(string width) {
            TreeWidth = width; return this;
        }

        public TreeSettings Height(int height) {
            TreeHeight = height.ToString(); return this;
        }

        /// <summary>
        /// As with Width, the string is inserted as a script expression; a non-empty value replaces
        /// the computed default height.
        /// </summary>
        public TreeSettings Height(string height) {
            TreeHeight = height; return this;
        }

        /// <summary>
        /// A positive value is also rendered as the div's layoutH attribute and, when no Height is
        /// set, is subtracted from getTotalHeight().
        /// </summary>
        public TreeSettings layoutH(int height) {
            TreelayoutH = height; return this;
        }

        public TreeSettings DefaultNodeId(string nodeId) {
            TreeDefaultNodeId = nodeId; return this;
        }

        /// <summary>
        /// Links the tree to a grid: each node click runs TreeNode_Click, which Render defines only
        /// because TreeGridId is set here. An empty gridId selects "table.flexigrid", and any other
        /// value becomes "#" plus that id. The defaults also click the first node on load.
        /// </summary>
        public TreeSettings Grid(string gridParamName = "ParentId", string defaultNodeId = "FirstNode", string gridActionUrl = "List", string gridId = "") {
            TreeDefaultNodeId = defaultNodeId;
            TreeGridParamName = gridParamName;
            TreeOnNodeClick = "TreeNode_Click";
            TreeGridId = string.IsNullOrEmpty(gridId) ? "table.flexigrid" : "#" + gridId;
            TreeGridActionUrl = gridActionUrl;
            return this;
        }

        public TreeSettings Sync(bool isSync = true) {
            TreeSync = isSync; return this;
        }

        /// <summary>
        /// Throws InvalidOperationException when no action url was set; otherwise returns the
        /// markup for both the div and the script.
        /// </summary>
        public override string ToString() {

            ValidateSettings();
            return Render(this);
        }

        private void ValidateSettings() {
            if (string.IsNullOrWhiteSpace(TreeActionUrl)) {
                throw new InvalidOperationException("请调用Url方法来设置异步请求的地址！");
            }
        }

        /// <summary>
        /// Reads options mostly through data, but reads the default node and grid settings from
        /// this; ToString passes this, so both refer to the same object.
        /// </summary>
        private string Render(TreeSettings data) {
            TagBuilder tagBuilder = new TagBuilder("div");
            tagBuilder.AddCssClass("treeview");
            tagBuilder.GenerateId(data.TreeId);
            // Written from bool.ToString, so the attribute value is "True" or "False".
            tagBuilder.Attributes.Add("sync", this.TreeSync.ToString());
            if (data.TreelayoutH > 0) {
                tagBuilder.Attributes.Add("layoutH", data.TreelayoutH.ToString());
            }

            TagBuilder scriptTag = new TagBuilder("script");
            scriptTag.Attributes.Add("type", "text/javascript");

            StringBuilder strJs = new StringBuilder();
            strJs.AppendLine().AppendLine("$(document).ready(function () { ");
            strJs.AppendLine(@"$(""#" + data.TreeId + @""").treeview({");

            // Each optional entry ends with a comma, and url is always written last without one,
            // so the options object stays well formed whatever is left out.
            if (data.TreeCascadeCheck)
                strJs.AppendLine("cascadecheck: true,");
            if (data.TreeShowCheck)
                strJs.AppendLine("showcheck: true,");
            if (!string.IsNullOrEmpty(data.TreeOnCheckboxClick))
                strJs.AppendFormat("oncheckboxclick: {0},", data.TreeOnCheckboxClick).AppendLine();
            if (!string.IsNullOrEmpty(data.TreeOnNodeClick))
                strJs.AppendFormat("onnodeclick: {0},", data.TreeOnNodeClick).AppendLine();
            if (!string.IsNullOrEmpty(data.TreeOnParseData))
                strJs.AppendFormat("parsedata: {0},", data.TreeOnParseData).AppendLine();
            // Written as the enum member's name in single quotes.
            if (data.TreeTheme != null)
                strJs.AppendFormat("theme:'{0}',", data.TreeTheme.Value).AppendLine();
            strJs.AppendFormat("url:'{0}'", data.TreeActionUrl).AppendLine();
            string height = string.Empty;
            // Without an explicit height it is computed in the browser: with layoutH 50 it is
            // "getTotalHeight() - 50", and without layoutH the fixed offset 111 is used.
            if (string.IsNullOrWhiteSpace(data.TreeHeight)) {
                if (data.TreelayoutH > 0) {
                    height = string.Format("getTotalHeight() - {0}", data.TreelayoutH);
                }
                else {
                    height = string.Format("getTotalHeight() - {0}", 111);
                }
            }
            else {
                height = data.TreeHeight;
            }
            strJs.Append("})").AppendFormat(".height({0})", height);
            if (!string.IsNullOrEmpty(data.TreeWidth)) {
                strJs.AppendFormat(".width({0})", data.TreeWidth);
            }
            strJs.AppendLine(";");

            // "FirstNode" clicks the first root node 10 ms after setup, and only if the tree data
            // has at least one node. Any other non-null id is clicked directly. With a null id,
            // which is the case unless DefaultNodeId or Grid was called, no node is clicked.
            if (this.TreeDefaultNodeId == "FirstNode") {
                strJs.AppendLine("setTimeout(function () { ");
                strJs.AppendLine(@"var treeData = $(""#" + data.TreeId + @""").getTreeData();");
                strJs.AppendLine("if(treeData && treeData[0]){ ");
                strJs.AppendLine(@"     $(""#" + data.TreeId + @""").clickTreeNode($(""#" + data.TreeId + @""").getTreeData()[0].id); ");
                strJs.AppendLine("} ");
                strJs.AppendLine("}, 10);");
            }
            else if (this.TreeDefaultNodeId != null) {
                strJs.AppendLine("setTimeout(function () { ");
                strJs.AppendFormat(@"$(""#" + data.TreeId + @""").clickTreeNode('{0}'); ", this.TreeDefaultNodeId).AppendLine();
                strJs.AppendLine("}, 10);");
            }

            // The handler sets #rightTitle to the node text and reloads the grid with the node id
            // as a query parameter. For example, url "List", parameter "ParentId" and node 5 give
            // "List?ParentId=5". A url that already contains '?' gets "&ParentId=5" appended
            // instead.
            if (!string.IsNullOrEmpty(this.TreeGridId)) {
                strJs.AppendLine("function TreeNode_Click(item) {");
                strJs.AppendLine("$('#rightTitle').text(item.text);");
                strJs.AppendFormat("var url = '{0}' + '{2}{1}=' + item.id;", this.TreeGridActionUrl, this.TreeGridParamName, this.TreeGridActionUrl.Contains('?') ? "&" : "?").AppendLine();
                strJs.AppendLine("$('" + this.TreeGridId + "').flexOptions({ url: url }).flexReload();");
                strJs.AppendLine("}");
            }

            // TreeNode_Click is declared inside the ready callback, and function declarations are
            // hoisted, so the onnodeclick reference written earlier still resolves to it.
            strJs.AppendLine("});");
            scriptTag.InnerHtml = strJs.ToString();

            // The div is rendered by TagBuilder with its attributes and an empty body, followed on
            // a new line by the script tag.
            return tagBuilder + Environment.NewLine + scriptTag;
        }
    }
}
