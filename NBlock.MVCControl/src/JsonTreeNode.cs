/*
 * Node shape for the JSON a tree view reads. The isexpand, hasChildren and complete flags each
 * fall back to whether the node has children when they are not set, so a node built only from
 * ChildNodes describes itself. Setting a flag to null restores that fallback.
 */
using System.Collections.Generic;

namespace NBlock.MVCControl {
    public class JsonTreeNode {

        public string id { get; set; }
        public string text { get; set; }
        public string value { get; set; }
        public bool showcheck { get; set; }
        /// <summary>
        /// When unset, this reads true for a node with one or more children and false for a leaf,
        /// so the getter never returns null.
        /// </summary>
        public bool? isexpand {
            get {
                if (!_isexpand.HasValue) {
                    return _ChildNodes.Count > 0;
                }
                return _isexpand;
            }
            set { _isexpand = value; }
        }

        

        public byte checkstate { get; set; }

        public bool? hasChildren {
            get {
                if (!_hasChildren.HasValue) {
                    return _ChildNodes.Count > 0;
                }
                return _hasChildren;
            }
            set { _hasChildren = value; }
        }

        public bool? complete {
            get {
                if (!_complete.HasValue) {
                    return _ChildNodes.Count > 0;
                }
                return _complete;
            }
            set { _complete = value; }
        }
        public string classes { get; set; }
        public Dictionary<string, string> data { get; set; }

        private bool? _isexpand = null;
        private bool? _hasChildren = null;
        private bool? _complete = null;


        /// <summary>
        /// Starts as an empty list, so the flag getters can count children without a null check. A
        /// list assigned through the setter becomes the source for that count.
        /// </summary>
        private List<JsonTreeNode> _ChildNodes = new List<JsonTreeNode>();
        public List<JsonTreeNode> ChildNodes {
            get {
                return _ChildNodes;
            }
            set {
                _ChildNodes = value;
            }
        }
    }
}
