/*
 * Lists template cells read once at their own row and column. GetTemplate adds annotated cells
 * with empty text here.
 */
using System.Collections.Generic;

namespace NBlock.Components.Excel
{
    /// <summary>
    /// 单次数据定义
    /// </summary>
    public class OnceImport
    {
        private IList<CellInfo> cells;

        public OnceImport()
        {
            this.cells = new List<CellInfo>();
        }
        public IList<CellInfo> Cells
        {
            get { return this.cells; }
            set
            {
                this.cells = value;
            }
        }
    }
}
