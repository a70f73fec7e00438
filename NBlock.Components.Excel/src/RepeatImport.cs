/*
 * Describes one repeating block of a template: the header cells that give its columns, the first
 * data row, the column checked for an end marker and the block's name. GetTemplate sets the start
 * row and column from the header cells. Import reads rows from StartRowIndex until the start
 * column's text equals EndCode or the sheet ends.
 */
using System.Collections.Generic;

namespace NBlock.Components.Excel
{
    /// <summary>
    /// 数据体
    /// </summary>
    public class RepeatImport
    {
        private IList<CellInfo> cells;
        private int startRowIndex;

        private int startColIndex;

        /// <summary>
        /// Compared with the start column's text, ignoring case. A null value never matches, so
        /// reading continues to the last row.
        /// </summary>
        private string endCode;

        private string detailName;

        public RepeatImport()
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

        /// <summary>
        /// 起始行（基于0）
        /// >0
        /// </summary>
        public int StartRowIndex
        {
            get { return this.startRowIndex; }
            set
            {
                this.startRowIndex = value;
            }
        }

        /// <summary>
        /// 起始列
        /// >0
        /// </summary>
        public int StartColIndex
        {
            get { return this.startColIndex; }
            set
            {
                this.startColIndex = value;
            }
        }

        /// <summary>
        /// 数据结束标志码
        /// 用于解析的时候更简单,提高解析性能。
        /// </summary>
        public string EndCode
        {
            get { return this.endCode; }
            set
            {
                this.endCode = value;
            }
        }

        /// <summary>
        /// Key of this block's table in ExcelData.RepeatDatas, and "default" for unprefixed header
        /// cells.
        /// </summary>
        public string DetailName
        {
            get { return this.detailName; }
            set
            {
                this.detailName = value;
            }
        }
    }
}
